/*
 * A tower seen from outside: its type, level, attack figures, position and state, with calls to
 * activate, select, upgrade or destroy it.
 */
using UnityEngine;

public interface ITower
{
    TowerTypes GetTowerType();
    int GetLevel();
    float GetAttackDamage();
    float GetAttackDelay();
    float GetSlowRatio();
    Vector3 GetPosition();
    bool IsActivated();
    bool IsGameObjectActive();
    void Activate();
    void SetSelected(bool selected);
    void Upgrade(int level);
    void Destroy();
}
