/// <summary>
/// A plain singleton, made on first use; it lives on across scene loads.
/// </summary>
public class Singleton<T> where T : new()
{
    static T _instance;
    public static T instance {
        get {
            if (_instance == null) {
                _instance = new T();
            }
            return _instance;
        }
    }
}
