/*
 * Persists values as encrypted JSON files in a data folder under the app's persistent data path,
 * and serves the shop's ball and slicer assets. Save, SaveArray, Load, LoadArray and LoadList wrap
 * values so Unity's JsonUtility can handle primitives and arrays. WriteFile and ReadTextFile then
 * encrypt or decrypt that JSON, using the device's unique identifier as the password. File names
 * are Base64-encoded on the way in. The asset arrays are loaded once from Resources and cached
 * until Dispose drops the instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

public class DataManager {
    [Serializable]
    private class Wrapper<T> {
        public T[] array;
    }

    [Serializable]
    private class WrapperPrimitive<T> {
        public T value;
    }

    static DataManager _instance;
    public static DataManager instance {
        get {
            if (_instance == null) {
                _instance = new DataManager();
            }

            return _instance;
        }
    }
    string pathData {
        get {
            return Path.Combine(Application.persistentDataPath, "data");
        }
    }

    public void Save<T>(T data, string filename) {
        filename = CryptographyManager.instance.ToBase64(filename);
        string json = Serialize(data);

        WriteFile(json, filename);
    }

    
    public void SaveArray<T>(object data, string filename) {
        filename = CryptographyManager.instance.ToBase64(filename);
        string json;
        // Arrays and List<T> go through the array wrapper, so LoadArray or LoadList can read them
        // back; the elements must be exactly of type T or the cast throws. Anything else is
        // written as its own JSON object, without a wrapper.
        if (data.GetType().IsArray) {
            json = SerializeArray<T>((T[])data);
        } else if (IsList(data)) {
            json = SerializeList<T>((List<T>)data);
        } else {
            json = JsonUtility.ToJson(data);
        }
        
        WriteFile(json, filename);
    }

    public T Load<T>(string filename) {
        filename = CryptographyManager.instance.ToBase64(filename);
        string json = ReadTextFile(filename);
        // A missing file reads as an empty string, so a key that was never saved loads as
        // default(T), e.g. null for string.
        if (string.IsNullOrEmpty(json)) {
            return default(T);
        }

        return Deserialize<T>(json);
    }

    public T[] LoadArray<T>(string filename) {
        filename = CryptographyManager.instance.ToBase64(filename);
        string json = ReadTextFile(filename);
        if (string.IsNullOrEmpty(json)) {
            return new T[0];
        }
        return DeserializeArray<T>(json);
    }

    public List<T> LoadList<T>(string filename) {
        filename = CryptographyManager.instance.ToBase64(filename);
        string json = ReadTextFile(filename);
        if (string.IsNullOrEmpty(json)) {
            return new List<T>();
        }

        return DeserializeList<T>(json);
    }

    string ReadTextFile(string filename) {
        // The name arrives already encoded by the public method and is encoded again here.
        // WriteFile does the same, so reads and writes reach the same file only while both keep
        // this double step.
        filename = CryptographyManager.instance.ToBase64(filename);
        var path = Path.Combine(pathData, filename);
        if (!Directory.Exists(pathData)) {
            Directory.CreateDirectory(pathData);
        }
        if (!File.Exists(path)) {
            return string.Empty;
        }
        var data = File.ReadAllText(path);
        
        // Files are bound to the device identifier, so a file from another device cannot be
        // decrypted here, and DecryptString then usually throws.
        data = CryptographyManager.instance.DecryptString(data, SystemInfo.deviceUniqueIdentifier);
        return data;
    }

    void WriteFile(string text, string filename) {
        filename = CryptographyManager.instance.ToBase64(filename);
        var path = Path.Combine(pathData, filename);
        if (!Directory.Exists(pathData)) {
            Directory.CreateDirectory(pathData);
        }

        text = CryptographyManager.instance.EncryptString(text, SystemInfo.deviceUniqueIdentifier);
        File.WriteAllText(path, text);
    }

    List<T> DeserializeList<T>(string json) {
        return DeserializeArray<T>(json).ToList();
    }
    string SerializeList<T>(List<T> list) {
        return SerializeArray(list.ToArray());
    }

    T[] DeserializeArray<T>(string json) {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.array;
    }
    string SerializeArray<T>(T[] array) {
        return JsonUtility.ToJson(new Wrapper<T> { array = array });
    }

    T Deserialize<T>(string value) {
        WrapperPrimitive<T> wrapper = JsonUtility.FromJson<WrapperPrimitive<T>>(value);
        return wrapper.value;
    }

    string Serialize<T>(T value) {
        return JsonUtility.ToJson(new WrapperPrimitive<T> { value = value });
    }

    bool IsList(object o) {
        if (o == null) return false;

        // Only List<T> itself passes, because the generic definition must be assignable from
        // List<>.
        return o is System.Collections.IList &&
               o.GetType().IsGenericType &&
               o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>));
    }

    bool IsDictionary(object o) {
        if (o == null) return false;

        return o is System.Collections.IDictionary &&
               o.GetType().IsGenericType &&
               o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(Dictionary<,>));
    }

    public void Dispose() {
        // Clearing the static makes the next access to instance build a new manager, whose asset
        // caches reload from Resources.
        _instance = null;
    }

    public ItemShop GetItemShop(ItemType type, string name) {
        switch (type) {
            
            case ItemType.BALL:
                // Matches ids exactly; callers get null when no asset has that id or the type is
                // neither BALL nor SLICER.
                return balls.FirstOrDefault(x => x.id == name);
            case ItemType.SLICER:
                return slicers.FirstOrDefault(x => x.id == name);
            default:
                return null;

        }
    }

    SlicerSet[] _slicers;
    
    public Slicer[] GetSlicerPrefabsCurrent() {
        // Matches by substring: the first set, in Resources load order, whose id contains the
        // stored id wins. With no match, set is null and reading prefabs throws.
        var set = slicers.FirstOrDefault(x => x.id.Contains(Singleton<ShopController>.instance.GetCurrentItemId(ItemType.SLICER)));
        return set.prefabs;
    }
    public SlicerSet[] slicers {
        get {
            if (_slicers == null) {
                // Loads every SlicerSet asset in a Resources folder named Slicers, once per
                // manager instance.
                _slicers = Resources.LoadAll<SlicerSet>("Slicers");
            }
            return _slicers;
        }
    }

    BallSet[] _balls;
    public GameObject GetBallsPrefabsCurrent() {
        // Uses the same substring rule as the slicers: the first BallSet whose id contains the
        // stored ball id.
        var set = balls.FirstOrDefault(x => x.id.Contains(Singleton<ShopController>.instance.GetCurrentItemId(ItemType.BALL)));
        return set.prefab;
    }
    public BallSet[] balls {
        get {
            if (_balls == null) {
                _balls = Resources.LoadAll<BallSet>("Balls");
            }
            return _balls;
        }
    }
}
