/*
 * Builds a rectangular field mesh, adds stars and balls scaled by level, and trims the field each
 * time a slicer reports a cut. HandlePoints splits the current polygon at the two cut points.
 * HandleOverlap then fills two object lists for the two pieces. The piece holding more balls is
 * kept, or the larger piece when there are none, while the other piece's stars are collected and
 * its balls switched off. CheckProgress compares the remaining area with the area measured in
 * Start and completes the level once the removed share reaches the level's target.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : SingletonMono<LevelController>
{
    [SerializeField]
    private Draw2D _gameField;
    [SerializeField]
    private Draw2D _backField;

    #region Borders
    [SerializeField]
    private float sizeX;
    [SerializeField]
    private float sizeY;
    #endregion
    [SerializeField]
    private Transform _slicer;
    /// <summary>
    /// Area of the untouched rectangle, measured once in Start; every progress value and label
    /// percentage divides by it.
    /// </summary>
    private float _areaFull;
    private float _progress;

    #region Areas
    //progress depends by lvl
    //target area to cover, set by %
    //for example 0.5 - to slice 50% of field
    [SerializeField]
    private int _levelsEstimated;
    [SerializeField]
    [Range(0f, 1f)]
    private float _areaToCoverMin;
    [SerializeField]
    [Range(0f, 1f)]
    private float _areaToCoverMax;
    [SerializeField]
    private AnimationCurve _areaCover;
    #endregion
    #region Stars
    [SerializeField]
    private GameObject _starPrefab;
    private const float _spawnBorder = 0.4f;
    #endregion
    #region Level way
    [SerializeField]
    private Color[] _levelColors;
    #endregion
    #region AreaSlicedText
    [SerializeField]
    private RectTransform _canvasAreaSliced;
    [SerializeField]
    private Text _textAreaSliced;
    #endregion 
    /// <summary>
    /// Cleared in every LateUpdate, so any value set during a frame lasts only until that frame
    /// ends.
    /// </summary>
    private bool _isOverlapThisFrame = false;
    /// <summary>
    /// Slicer held between a press and the next release; while it is set, a press cannot pick
    /// another one.
    /// </summary>
    private Slicer _pickedSlicer;
    /// <summary>
    /// Share of the full field that must be removed to finish; Start always overwrites this 0.7.
    /// </summary>
    private float _areaTargetPercent = 0.7f;

    /// <summary>
    /// Stars passed to the latest HandlePoints call; HandleOverlap adds them to both overlap lists,
    /// so they are collected whichever piece is removed.
    /// </summary>
    private List<GameObject> _starsOnEdge;

    #region Balls
    [SerializeField]
    private int _ballsMinCount = 1;
    [SerializeField]
    private int _levelsToIncreaseBallCount = 15; //count of ball will increase each X levels
    [SerializeField]
    private float _ballSpeedPerLevel = 20f;
    [SerializeField]
    private float _ballSpeedMin = 150f;
    #endregion

    #region Stars
    [SerializeField]
    private int _starsCount = 3;
    #endregion

    #region Overlap
    /// <summary>
    /// Objects inside the box built from the cut, refilled by each HandleOverlap call.
    /// </summary>
    private List<GameObject> _overlappedInner = new List<GameObject>();
    /// <summary>
    /// Objects inside the whole field rectangle but not in the inner box.
    /// </summary>
    private List<GameObject> _overlappedOuter = new List<GameObject>();
    [SerializeField]
    private float _starsOffset = 0.5f;
    #endregion

    /// <summary>
    /// Helper for polygon area, vertex lookup and float comparison, fetched once when the component
    /// is created.
    /// </summary>
    private GameFieldHelper gfh = Singleton<GameFieldHelper>.instance;

    /// <summary>
    /// Runs a scene-wide search on every read and returns balls on active objects only.
    /// </summary>
    public Ball[] SpawnedBalls { get { return FindObjectsOfType<Ball>(); } }

    private void Start()
    {
        var gc = GameplayController.instance;
        int level = gc.levelCurrent;
        // The field must exist before its area is measured below.
        GenerateField(ref _gameField);
        // Stars appear only on the newest opened level, not when an earlier level is replayed.
        if (gc.levelOpened == level)
            SpawnStars(_starsCount);

        if (level == 0)
        {
            // The first level spawns no balls and uses a fixed 65% target.
            _areaTargetPercent = 0.65f;
        }
        else
        {
            int ballCount = _ballsMinCount + level/ _levelsToIncreaseBallCount;
            float ballSpeed = _ballSpeedMin + (level%_levelsToIncreaseBallCount) * _ballSpeedPerLevel;

            // With the default field values (minimum 1 ball, a step every 15 levels), level 17
            // gives 2 balls at speed 150 + 2*20 = 190 and a target of (40 + (17 - 15)*3)/100 =
            // 0.46, so each added ball resets the target to 40%.
            _areaTargetPercent = (40f + (level - _levelsToIncreaseBallCount * (ballCount - 1))*3)/100f;
            SpawnBalls(ballCount, ballSpeed);
        }

        _areaFull = gfh.CalcArea(_gameField.vertices);
        // Passing the full area makes the progress display start at the whole target.
        CheckProgress(_areaFull);
        // Mathf.Repeat wraps the level into the palette; with five colors, level 7 uses index 2.
        _gameField.GetComponent<MeshRenderer>().material.SetColor("_Color", _levelColors[(int)Mathf.Repeat(level, _levelColors.Length)]);
        SingletonMono<UIController>.instance.SetLevel(level);

        // These handlers are removed again in OnDestroy.
        InputController.instance.onMouseDown += OnClickDown;
        InputController.instance.onMouseUp += OnClickUp;
        InputController.instance.onClick += OnClick;
    }

    private int GetEstimatedValue(int min, int max, AnimationCurve curve, int level)
    {
        return (int)GetEstimatedValue((float)min, (float)max, curve, level);
    }
    private float GetEstimatedValue(float min, float max, AnimationCurve curve, int level)
    {
        float value = min + max * curve.Evaluate((float)level / _levelsEstimated);
        value += (level / _levelsEstimated) * curve.Evaluate((float)(level % _levelsEstimated) / _levelsEstimated);
        return value;
    }

    private void OnDestroy()
    {
        // Unsubscribing is skipped when InputController no longer exists.
        if (InputController.instance)
        {
            InputController.instance.onMouseDown -= OnClickDown;
            InputController.instance.onMouseUp -= OnClickUp;
            InputController.instance.onClick -= OnClick;
        }
    }

    private void LateUpdate()
    {
        _isOverlapThisFrame = false;
    }

    private void OnClick(bool state)
    {
        
    }

    private void OnClickDown()
    {
        // Presses are ignored while a slicer is held or after the level is completed; the first
        // raycast hit tagged Slicer is taken.
        if( _pickedSlicer == null && GameplayController.instance.state != states.COMPLETED)
        {
            RaycastHit2D[] hits = InputController.instance.GetClickRaycast();
            RaycastHit2D hit = hits.FirstOrDefault(x => x.collider.CompareTag("Slicer"));
            if(hit)
            {
                _pickedSlicer = hit.collider.gameObject.GetComponent<Slicer>();
                _pickedSlicer.PickUp(InputController.instance.position);
            }
        }
    }

    private void OnClickUp()
    {
        // A release ends any drag before anything else happens.
        if(_pickedSlicer != null)
        {
            _pickedSlicer.Drop();
            _pickedSlicer = null;
        }
        // The field is null here on every path, so any release, including one that ends a drag,
        // also rotates a slicer found under the pointer.
        if( _pickedSlicer == null)
        {
            RaycastHit2D[] hits = InputController.instance.GetClickRaycast();
            RaycastHit2D hit = hits.FirstOrDefault(x => x.collider.CompareTag("Slicer"));
            if (hit)
            {
                hit.collider.gameObject.GetComponent<Slicer>().Rotate();
            }
        }
    }

    void GenerateField(ref Draw2D d2d)
    {
        // The rectangle is centered on the local origin and spans 2*sizeX by 2*sizeY, with corners
        // in the order bottom-left, top-left, top-right, bottom-right.
        d2d.CleanVertices();
        d2d.vertices.Add(new Vector2(-sizeX, -sizeY));
        d2d.vertices.Add(new Vector2(-sizeX, sizeY));
        d2d.vertices.Add(new Vector2(sizeX, sizeY));
        d2d.vertices.Add(new Vector2(sizeX, -sizeY));

        d2d.MakeMesh();
    }

    public void HandlePoints(Vector3 p1, Vector3 p2, Vector3 emitter, ref List<GameObject> stars)
    {
        _starsOnEdge = stars;
        // Cut points arrive in world space; subtracting the controller position puts them in the
        // local space the vertices use.
        p1 -= transform.position;
        p2 -= transform.position;
        emitter -= transform.position;

        int targetVert1 = 0;
        int targetVert2 = 0;
        // Nothing changes unless both cut points can be placed after a vertex of the current
        // polygon.
        if (gfh.FindLastVertBeforePoint(_gameField.vertices, p1, ref targetVert1)
            && gfh.FindLastVertBeforePoint(_gameField.vertices, p2, ref targetVert2))
        {

            // The two calls differ only in the final flag and return the pieces on either side of
            // the cut.
            List<Vector3> finalShape1 = gfh._GetVerts(_gameField.vertices, targetVert1, p1, targetVert2, p2, emitter, true);
            List<Vector3> finalShape2 = gfh._GetVerts(_gameField.vertices, targetVert1, p1, targetVert2, p2, emitter, false);
            // Each label shows the removed piece's share of the full field.
            float area2 = gfh.CalcArea(finalShape2);
            float area1 = gfh.CalcArea(finalShape1);

            // This must run before the counts below, which read the lists it fills; finalShape1 is
            // paired with the inner list and finalShape2 with the outer list.
            HandleOverlap(p1, p2, emitter, targetVert1, targetVert2);
            int ballsInside = CountObjectsOverlapped("Ball", true);
            int ballsOutside = CountObjectsOverlapped("Ball", false);
            // With balls present, the piece holding more balls stays and a tie keeps finalShape2;
            // only the removed side loses its stars and balls.
            if (ballsInside + ballsOutside > 0)
            {
                if (ballsInside > ballsOutside)
                {
                    _gameField.vertices = finalShape1;
                    ShowAreaSlicedText(finalShape2, area2 / _areaFull);
                    CollectStars(false);
                    if (ballsInside > 0)
                        _TurnOffBalls(false);
                }
                else
                {
                    _gameField.vertices = finalShape2;
                    ShowAreaSlicedText(finalShape1, area1 / _areaFull);
                    CollectStars(true);
                    if (ballsOutside > 0)
                        _TurnOffBalls(true);
                }
            }
            else if (area2 >= area1)
            {
                // Without balls, the larger piece stays and equal areas keep finalShape2.
                _gameField.vertices = finalShape2;
                ShowAreaSlicedText(finalShape1, area1 / _areaFull);
                CollectStars(true);
            }
            else
            {
                _gameField.vertices = finalShape1;
                ShowAreaSlicedText(finalShape2, area2 / _areaFull);
                CollectStars(false);
            }

            // Progress reads the new vertex list before the mesh is rebuilt from it.
            CheckProgress(gfh.CalcArea(_gameField.vertices));
            _gameField.MakeMesh();
        }
    }

    void CollectStars(bool isInner)
    {
        List<GameObject> starsGOOverlapped = GetObjectsOverlapped("Star", isInner);

        foreach (var starTemp in starsGOOverlapped)
        {
            starTemp.SetActive(false);
            PlaceStarInfo(starTemp.transform.position);
            // Each star adds one to the gameplay total.
            GameplayController.instance.CollectStar(1);
        }
    }
    void _TurnOffBalls(bool isInner)
    {
        List<GameObject> ballsGO = GetObjectsOverlapped("Ball", isInner);
        foreach (var ball in ballsGO)
        {
            ball.SetActive(false);
        }
    }

    public void PlaceStarInfo(Vector2 pos)
    {
        // A pooled effect marks where the star was taken.
        GameObject star = PoolManager.Get(_starCollectPrefab);
        star.transform.position = pos;
        star.SetActive(true);
    }

    void HandleOverlap(Vector2 va, Vector2 vb, Vector2 emitter, int i1, int i2)
    {
        //detect two collider into area

        ///swap
        if (i1 > i2)
        {
            // Orders the pair so that va belongs to the lower vertex index; each point moves
            // together with its index.
            int t = i2;
            i2 = i1;
            i1 = t;

            Vector3 t2 = vb;
            vb = va;
            va = t2;
        }

        // When a cut point lines up with the emitter on one axis, that coordinate is pushed to the
        // border away from the emitter; for example, an emitter above va on the same x sends va.y
        // to -sizeY.
        if (gfh.CompareFloats(emitter.x, va.x))
        {
            va.y = emitter.y > va.y ? -sizeY : sizeY;
        }
        if (gfh.CompareFloats(emitter.x, vb.x))
        {
            vb.y = emitter.y > vb.y ? -sizeY : sizeY;
        }
        if (gfh.CompareFloats(emitter.y, va.y))
        {
            va.x = emitter.x > va.x ? -sizeX : sizeX;
        }
        if (gfh.CompareFloats(emitter.y, vb.y))
        {
            vb.x = emitter.x > vb.x ? -sizeX : sizeX;
        }

        //shift points by position
        emitter += (Vector2)transform.position;
        // Physics2D queries work in world space, so the points are shifted back.
        va += (Vector2)transform.position;
        vb += (Vector2)transform.position;
        // A vertical pair would give a zero-width box, so va moves two field widths sideways. With
        // sizeX 3 at the origin, va (1,-3) and vb (1,3), va.x becomes -5 and the box covers
        // everything left of x=1. The else joins the next if, so the horizontal case is tried only
        // when x differs.
        if (gfh.CompareFloats(va.x, vb.x))
        {
            if (va.y < vb.y)
            {
                va.x += -sizeX * 2;
            } else
            {
                va.x += sizeX * 2;
            }
        } else
     

        if (gfh.CompareFloats(va.y, vb.y))
        {
            // For a horizontal pair, va moves two field heights up when it lies left of vb and
            // down otherwise.
            if (va.x < vb.x)
            {
                va.y -= -sizeY * 2;
            }
            else
            {
                va.y -= sizeY * 2;
            }
        }

        _overlappedInner.Clear();
        _overlappedOuter.Clear();
        // OverlapAreaAll treats the two points as opposite corners of an axis-aligned box, so the
        // inner side is that box, not the polygon.
        Collider2D[] overlappedInner = Physics2D.OverlapAreaAll(va,vb);
        for (int i = 0; i < overlappedInner.Length; i ++)
        {
            _overlappedInner.Add(overlappedInner[i].gameObject);
        }

        // The outer side is everything in the field rectangle that the inner box missed.
        Collider2D[] overlappedOuter = Physics2D.OverlapAreaAll(
            new Vector2(-sizeX+ transform.position.x, -sizeY + transform.position.y),
            new Vector2(sizeX + transform.position.x, sizeY + transform.position.y));
        for (int i = 0; i < overlappedOuter.Length; i++)
        {
            if(!_overlappedInner.Contains(overlappedOuter[i].gameObject))
                _overlappedOuter.Add(overlappedOuter[i].gameObject);
        }

        for (int i = 0; i < _starsOnEdge.Count; i ++)
        {
            if (!_overlappedInner.Contains(_starsOnEdge[i]))
                _overlappedInner.Add(_starsOnEdge[i]);
            if (!_overlappedOuter.Contains(_starsOnEdge[i]))
                _overlappedOuter.Add(_starsOnEdge[i]);
        }
    }
    int CountObjectsOverlapped(string tag, bool isInnerSlice)
    {
        int count = 0;
        // Reads the lists filled by the most recent HandleOverlap call.
        for(int i = 0; i < (isInnerSlice? _overlappedInner.Count: _overlappedOuter.Count); i++)
        {
            if ((isInnerSlice ? _overlappedInner : _overlappedOuter)[i].CompareTag(tag))
                count++;
        }

        return count;
    }
    List<GameObject> GetObjectsOverlapped(string tag, bool isInnerSlice)
    {
        List<GameObject> ret = new List<GameObject>();
        for (int i = 0; i < (isInnerSlice ? _overlappedInner.Count : _overlappedOuter.Count); i++)
        {
            if ((isInnerSlice ? _overlappedInner : _overlappedOuter)[i].CompareTag(tag))
                ret.Add((isInnerSlice ? _overlappedInner : _overlappedOuter)[i]);
        }

        return ret;
    }

    void SpawnStars(int stars)
    {
        Vector2 pos = Vector2.zero;
        // Positions are inset by _starsOffset; with sizeX 3 and offset 0.5, x falls in -2.5..2.5
        // around the controller.
        for (int i = 0; i < stars; i++)
        {
            pos.x = Random.Range(-sizeX + _starsOffset, sizeX - _starsOffset) + transform.position.x;
            pos.y = Random.Range(-sizeY + _starsOffset, sizeY - _starsOffset) + transform.position.y;

            GameObject temp = PoolManager.Get(_starPrefab);
            temp.transform.position = pos;
            temp.SetActive(true);
        }
    }
    void SpawnBalls(int count, float speed)
    {
        // Uses the ball prefab currently chosen in DataManager; every spawned ball gets the same
        // speed.
        var ball = DataManager.instance.GetBallsPrefabsCurrent().GetComponent<Ball>();
        Vector2 pos = Vector2.zero;
        for (int i = 0; i < count; i++)
        {
            pos.x = Random.Range(-sizeX + _spawnBorder, sizeX - _spawnBorder) + transform.position.x;
            pos.y = Random.Range(-sizeY + _spawnBorder, sizeY - _spawnBorder) + transform.position.y;

            var temp = PoolManager.Get(ball);
            temp.transform.position = pos;
            temp.speed = speed;

            temp.gameObject.SetActive(true);
        }
    }

    void CheckProgress(float areaCurrent)
    {
        // Example: with a target of 0.46 and 20% removed, _progress is about 0.43 and progressShow
        // is 0.26, shown as 26; the level completes once the removed share reaches 0.46.
        progressPercent = 1 - areaCurrent / _areaFull;

        _progress =  progressPercent/ _areaTargetPercent;

        progressShow = _areaTargetPercent - _progress * _areaTargetPercent;
        SingletonMono<UIController>.instance.SetProgress(Mathf.CeilToInt(100f * progressShow));

        if(_progress >= 1)
        {
            GameplayController.instance.LevelComplete();
        }
    }

    #region AreaSlicedText
    void ShowAreaSlicedText(List<Vector3> shape, float areaValue)
    {
        // The bounding box of the removed piece, in local space, sizes the label, which is
        // anchored at the box's top-left corner offset by the controller position.
        min = new Vector2(shape.Min(x => x.x), shape.Min(x => x.y));
        max = new Vector2(shape.Max(x => x.x), shape.Max(x => x.y));
        _canvasAreaSliced.anchoredPosition = new Vector3(min.x, max.y) + transform.position;
        _canvasAreaSliced.sizeDelta = new Vector2(max.x - min.x, max.y - min.y);

        // An areaValue of 0.234 becomes "23%".
        _textAreaSliced.text = (areaValue * 100f).ToString("0") + "%";
        _canvasAreaSliced.gameObject.SetActive(true);

        // Each slice refills the timer; a running coroutine keeps counting it down, so a second
        // one is not started.
        slicedAreaTimer = _slicedAreaShowTime;
        if (!isAreaSlicedShowing)
        {
            isAreaSlicedShowing = true;
            StartCoroutine(AreaSlicedShowing());
        }
    }
    IEnumerator AreaSlicedShowing()
    {
        // The label hides once the timer from the latest slice runs out.
        while (slicedAreaTimer > 0)
        {
            slicedAreaTimer -= Time.deltaTime;
            yield return null;
        }
        _canvasAreaSliced.gameObject.SetActive(false);
        isAreaSlicedShowing = false;
    }
    float progressPercent;
    float progressShow;
    Vector2 min;
    Vector2 max;
    float slicedAreaTimer;
    bool isAreaSlicedShowing;
    [SerializeField]
    float _slicedAreaShowTime = 1f;
    #endregion

    #region Stars
    [SerializeField]
    private GameObject _starCollectPrefab;
    #endregion
}
