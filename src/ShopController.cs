/*
 * Tracks which shop items are selected and unlocked, and spends coins to unlock them. The selected
 * id for each item type is stored through DataManager under KEY_CURRENT plus the type name, with
 * NAME_DEFAULT as the fallback. Unlock flags live in _items, keyed "TYPE_name", loaded lazily on
 * first use and written back as an ItemData array after each purchase. UseItem selects an unlocked
 * item or hands off to UnlockItem, which on success calls UseItem again to select it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ShopController : Singleton<ShopController> {
    private const string KEY_CURRENT = "itemCurrent";
    private const string KEY_SKINDATA = "skinData";


    private const string NAME_DEFAULT = "0_default";
    private Dictionary<string, bool> _items;


    public string GetCurrentItemId(ItemType type) {
        
        // For BALL the key is itemCurrent_BALL; if nothing is saved, Load gives null, and the
        // default id is used.
        var s = DataManager.instance.Load<string>(KEY_CURRENT+"_"+type.ToString());
        if (string.IsNullOrEmpty(s)) {
            s = NAME_DEFAULT;
        }
        return s;
    }

    void SetCurrentItemId(ItemType type, string name) {
        DataManager.instance.Save(name,KEY_CURRENT+"_"+type.ToString());
    }

    public event Action<ItemType> onCurrentItemChanged;
    public event Action<ItemType> onItemUnlocked;
    void LoadData() {
        var items = DataManager.instance.LoadArray<ItemData>(KEY_SKINDATA);
        if (_items == null) {
            _items = new Dictionary<string, bool>();
        } else {
            _items.Clear();
        }
        for (int i = 0; i < items.Length; i++) {
            // Add throws on a repeated id, so the saved array must hold each key once; SaveData
            // writes dictionary keys, so its output meets this.
            _items.Add(items[i].id, items[i].value);
        }
    }
    void SaveData() {
        var items = new ItemData[_items.Count];

        int i = 0;
        foreach (var kvp in _items) {
            items[i].id = kvp.Key;
            items[i].value = kvp.Value;
            ++i;
        }
        DataManager.instance.SaveArray<ItemData>(items, KEY_SKINDATA);
    }
    

    public void UseItem(ItemType type, string name) {
        if (_items == null) {
            LoadData();
        }
        string skid = GenerateKey(type,name);
        // A missing key counts as locked.
        bool isAlreadyUnlocked = _items.ContainsKey(skid) ? _items[skid] : false;

        if (isAlreadyUnlocked) {
            SetCurrentItemId(type, name);
            if (onCurrentItemChanged != null) {
                onCurrentItemChanged(type);
            }
            SingletonMono<ShopPanel>.instance.onHardwareBackButtonClick.Invoke();
        } else {
            UnlockItem(type, name);
        }
    }

    string GenerateKey(ItemType type, string name) {
        return type.ToString()+"_"+name;
    }

    public bool isUnlocked(ItemType type, string name) {
        if (_items == null) {
            LoadData();
        }
        string skid = GenerateKey(type, name);

        return _items.ContainsKey(skid) ? _items[skid] : false;
        
    }
    public bool UnlockItem(ItemType type, string name) {
        if (_items == null) {
            LoadData();
        }

        string skid = GenerateKey(type, name);
        var item = DataManager.instance.GetItemShop(type, name);

        bool isAlreadyUnlocked = _items.ContainsKey(skid) ? _items[skid] : false;

        if (!isAlreadyUnlocked) {
            // item must not be null, so name has to match an asset id. Coins are spent before the
            // flag is stored, and the flag is saved before listeners hear of the unlock.
            if (GameplayController.instance.coins >= item.cost) {
                GameplayController.instance.ConsumeCoins(item.cost);
                if (_items.ContainsKey(skid)) {
                    _items[skid] = true;
                } else {
                    _items.Add(skid, true);
                }
                SaveData();
                if (onItemUnlocked != null) {
                    onItemUnlocked(type);
                }
                // The flag is now true, so UseItem takes its select branch: a purchase also equips
                // the item and fires onCurrentItemChanged.
                UseItem(type, name);
                return true;
            } else {
                Debug.Log("Not enough coins");
            }
            
        } else {
            Debug.Log("Skin already unlocked");
        }

        // False covers both too few coins and an item that was already unlocked.
        return false;
    }
}
