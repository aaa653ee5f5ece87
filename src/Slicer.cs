using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Dragged onto the field and let go, it runs two cuts from its emitter (its position) along its
/// directions to the field border. A ball touching a running cut loses the level; stars a cut
/// touches are collected with the slice.
/// </summary>
public class Slicer : MonoBehaviour
{
    public bool isRotateAllowed;
    // Opposite directions for a straight slicer, square ones for an L-slicer.
    public Vector2[] directions;
    [SerializeField]
    float _cutSpeed = 8f;

    Vector3 _pickedFrom;
    bool _isHeld;
    bool _isCutting;
    EdgeCollider2D _field;
    RaycastHit2D[] _borders;
    float[] _cutLengths;
    List<GameObject> _stars;

    void OnEnable()
    {
        _isHeld = false;
        _isCutting = false;
    }

    void Update()
    {
        if (_isHeld) {
            transform.position = InputController.instance.position;
        }
        if (_isCutting) {
            Cut();
        }
    }

    public void PickUp(Vector3 pointer)
    {
        if (_isCutting) return;
        _pickedFrom = transform.position;
        transform.position = pointer;
        _isHeld = true;
        SingletonMono<SlicerSpawnerController>.instance.SetSlicerPlaced(false);
    }

    public void Drop()
    {
        if (!_isHeld) return;
        _isHeld = false;
        _field = FindObjectOfType<EdgeCollider2D>();
        if (!IsOnField(transform.position)) {
            transform.position = _pickedFrom;
            SingletonMono<SlicerSpawnerController>.instance.SetSlicerPlaced(true);
            return;
        }
        _borders = directions.Select(d => Physics2D.RaycastAll(transform.position, d).First(x => x.collider == _field)).ToArray();
        _cutLengths = new float[2];
        _stars = new List<GameObject>();
        _isCutting = true;
    }

    public void Rotate()
    {
        if (isRotateAllowed && !_isCutting) {
            directions = directions.Select(d => new Vector2(d.y, -d.x)).ToArray();
        }
    }

    void Cut()
    {
        bool isDone = true;
        for (int i = 0; i < 2; i++) {
            _cutLengths[i] = Mathf.Min(_cutLengths[i] + _cutSpeed * Time.deltaTime, _borders[i].distance);
            isDone &= _cutLengths[i] >= _borders[i].distance;
            foreach (var hit in Physics2D.RaycastAll(transform.position, directions[i], _cutLengths[i])) {
                if (hit.collider.CompareTag("Ball")) {
                    GameplayController.instance.LevelLost();
                    gameObject.SetActive(false);
                    return;
                }
                if (hit.collider.CompareTag("Star") && !_stars.Contains(hit.collider.gameObject)) {
                    _stars.Add(hit.collider.gameObject);
                }
            }
        }
        if (isDone) {
            LevelController.instance.HandlePoints(_borders[0].point, _borders[1].point, transform.position, ref _stars);
            gameObject.SetActive(false);
            SingletonMono<SlicerSpawnerController>.instance.SpawnNew();
        }
    }

    /// <summary>
    /// Whether p lies inside the field's closed outline (crossing count).
    /// </summary>
    bool IsOnField(Vector2 p)
    {
        bool isInside = false;
        Vector2 offset = _field.transform.position;
        for (int i = 1; i < _field.points.Length; i++) {
            Vector2 a = _field.points[i - 1] + offset, b = _field.points[i] + offset;
            if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y)) {
                isInside = !isInside;
            }
        }
        return isInside;
    }
}
