using UnityEngine;

/// <summary>
/// The live T of the scene; found again once the one it had is destroyed by a scene load.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;
    public static T instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}
