/*
 * Two enemy callbacks: EnemyDead passes position and price; EnemyGone passes damage.
 */
using UnityEngine;

public interface IEnemyDelegate
{
    void EnemyDead(Vector3 position, int price);
    void EnemyGone(int damage);
}
