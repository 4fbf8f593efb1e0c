/*
 * A serializable level description: a grid of integer cell codes stored as rows, four lists of
 * grid positions, placed objects and towers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelData
{
    public CellsRow[] field;

    public List<Vector2Int> path1;
    public List<Vector2Int> path2;
    public List<Vector2Int> path3;
    public List<Vector2Int> path4;

    public List<LevelObject> objects;
    public List<TowerObject> towers;
    /// <summary>
    /// Creates sizeY rows of sizeX zeros and empty lists. CellsRow is a struct, but field[i] is an
    /// array element, so setting its cells changes the stored row.
    /// </summary>
    public LevelData(int sizeX, int sizeY)
    {
        field = new CellsRow[sizeY];
        for (int i = 0; i < field.Length; i++)
        {
            field[i].cells = new int[sizeX];
        }
        path1 = new List<Vector2Int>();
        path2 = new List<Vector2Int>();
        path3 = new List<Vector2Int>();
        path4 = new List<Vector2Int>();
        objects = new List<LevelObject>();
        towers = new List<TowerObject>();
    }

    /// <summary>
    /// The first index selects the row and the second the column within it.
    /// </summary>
    public int Get(int i, int j)
    {
        return field[i].cells[j];
    }

    [Serializable]
    public struct CellsRow
    {
        public int[] cells;
    }

    [Serializable]
    public struct LevelObject
    {
        public Vector2 position;
        public int type;
    }

    [Serializable]
    public struct TowerObject
    {
        public Vector2Int position;
        public TowerTypes type;
    }
}
