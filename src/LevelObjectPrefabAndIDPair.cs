/*
 * A serializable record pairing a BlockType with a prefab and a flip flag.
 */
using UnityEngine;

[System.Serializable]
public class LevelObjectPrefabAndIDPair
{
    public BlockType type;
    public GameObject prefab;
    public bool isFlipped;
}
