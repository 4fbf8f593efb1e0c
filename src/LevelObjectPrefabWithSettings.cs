/*
 * A prefab with a flip flag; unlike the ID pair, it carries no BlockType.
 */
using UnityEngine;

public class LevelObjectPrefabWithSettings
{
    public GameObject prefab;
    public bool isFlipped;
}
