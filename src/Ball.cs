using UnityEngine;

/// <summary>
/// Starts fresh on every activation, pushed in a random direction with its speed.
/// </summary>
public class Ball : MonoBehaviour
{
    public float speed;

    void OnEnable()
    {
        var body = GetComponent<Rigidbody2D>();
        body.velocity = Vector2.zero;
        body.AddForce(Random.insideUnitCircle.normalized * speed);
    }
}
