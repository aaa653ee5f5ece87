/*
 * Base shop asset: id matched against saved selections, inspector-set cost, and UI sprite.
 */
using UnityEngine;

public class ItemShop : ScriptableObject
{
    public string id;
    [SerializeField]
    int _cost;

    public Sprite spriteUI;

    public int cost {
        get { return _cost; }
    }
}
