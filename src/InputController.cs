using System;
using UnityEngine;

/// <summary>
/// Turns the mouse or touch into press and release events and gives the pointer in world space.
/// </summary>
public class InputController : SingletonMono<InputController>
{
    public event Action onMouseDown;
    public event Action onMouseUp;
    public event Action<bool> onClick;

    public Vector3 position {
        get { return Camera.main.ScreenToWorldPoint(Input.mousePosition); }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) {
            if (onMouseDown != null) onMouseDown();
            if (onClick != null) onClick(true);
        }
        if (Input.GetMouseButtonUp(0)) {
            if (onMouseUp != null) onMouseUp();
            if (onClick != null) onClick(false);
        }
    }

    /// <summary>
    /// The colliders under the pointer.
    /// </summary>
    public RaycastHit2D[] GetClickRaycast()
    {
        return Physics2D.RaycastAll(position, Vector2.zero);
    }
}
