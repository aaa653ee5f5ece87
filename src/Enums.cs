/*
 * Enums for game state and shop item kind, plus a serializable id-and-flag record.
 */
using System;

public enum states { PLAY, COMPLETED, LOST }

public enum ItemType { BALL, SLICER }

[Serializable]
public struct ItemData
{
    public string id;
    public bool value;
}
