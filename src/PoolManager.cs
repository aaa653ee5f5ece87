using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hands out an inactive instance of a prefab, reusing one it made before; the caller places and activates it.
/// </summary>
public static class PoolManager
{
    static Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

    public static T Get<T>(T prefab) where T : Component
    {
        return Get(prefab.gameObject).GetComponent<T>();
    }

    public static GameObject Get(GameObject prefab)
    {
        if (!_pools.ContainsKey(prefab)) {
            _pools[prefab] = new List<GameObject>();
        }
        var pool = _pools[prefab];
        // Instances go with the scene that made them.
        pool.RemoveAll(x => x == null);
        var instance = pool.FirstOrDefault(x => !x.activeSelf);
        if (instance == null) {
            instance = Object.Instantiate(prefab);
            instance.SetActive(false);
            pool.Add(instance);
        }
        return instance;
    }
}
