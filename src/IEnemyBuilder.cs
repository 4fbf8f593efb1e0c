/*
 * Builds an enemy GameObject from type, health, price, boss flag and delegate.
 */
using UnityEngine;

public interface IEnemyBuilder
{
    GameObject CreateEnemy(EnemyType type, int health, int price, bool boss, IEnemyDelegate enemyDelegate);
}
