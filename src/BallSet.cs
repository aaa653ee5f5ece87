/*
 * Shop item asset whose extra data is the ball prefab to spawn.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BallSet", menuName = "BallSet", order = 1)]
public class BallSet : ItemShop
{

    public GameObject prefab;
}
