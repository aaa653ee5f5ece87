/*
 * Spawns one pooled slicer at a time at this object's position. Rotation controls are shown only
 * while the active slicer allows rotating. On level 0, slicers follow a fixed tutorial sequence;
 * on other levels they are drawn at random from the selected slicer set, which is read once in
 * Start.
 */
using UnityEngine;

public class SlicerSpawnerController : SingletonMono<SlicerSpawnerController>
{
    Slicer[] _slicers;

    [SerializeField]
    GameObject[] _rotationObjects;
    [SerializeField]
    Slicer[] _slicersTutor;

    short _slicerTutorCounter;
    bool _isSlicerRotate;

    void Start()
    {
        _slicers = DataManager.instance.GetSlicerPrefabsCurrent();

        SpawnNew();
        if (GameplayController.instance.levelCurrent == 0) {
            SingletonMono<UIController>.instance.SetTutorial();
        }
    }

    public void SpawnNew() {
        Slicer slicer;
        if (GameplayController.instance.levelCurrent == 0) {
            // Tutorial slicers follow the inspector order and wrap: with three entries the order
            // is 0, 1, 2, 0, and so on.
            slicer = PoolManager.Get<Slicer>(_slicersTutor[_slicerTutorCounter]);

            _slicerTutorCounter++;
            if (_slicerTutorCounter >= _slicersTutor.Length) {
                _slicerTutorCounter = 0;
            }
        } else {
            // The int overload of Random.Range excludes the upper bound, so every index from 0 to
            // Length-1 can come up; an empty set throws.
            slicer = PoolManager.Get<Slicer>(_slicers[Random.Range(0, _slicers.Length)]);
        }
        
        slicer.transform.position = transform.position;
        slicer.gameObject.SetActive(true);
        _isSlicerRotate = slicer.isRotateAllowed;
        SetRotationObjs(_isSlicerRotate);
    }


    public void SetSlicerPlaced(bool state) {
        // The controls appear only when both the passed state and the slicer's rotate permission
        // are true.
        SetRotationObjs(state & _isSlicerRotate);
    }
    void SetRotationObjs(bool state) {
        for (int i = 0; i < _rotationObjects.Length; i++) {
            _rotationObjects[i].SetActive(state);
        }
    }


    
}
