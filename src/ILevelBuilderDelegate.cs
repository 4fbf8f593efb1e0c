/*
 * Receives each tower a level builder builds, with its grid cell, and notice when building
 * finishes.
 */
using UnityEngine;

public interface ILevelBuilderDelegate
{
    void TowerWasBuilt(ITower tower, Vector2Int gridPosition);
    void LevelBuildingFinished();
}
