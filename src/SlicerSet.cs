/*
 * Shop item asset carrying the slicer prefabs the spawner picks from.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SlicerSet", menuName = "SlicerSet", order = 1)]
public class SlicerSet : ItemShop
{
    public Slicer[] prefabs;
}
