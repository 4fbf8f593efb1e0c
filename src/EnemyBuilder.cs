/*
 * Builds enemies from prefabs under Resources/Enemies chosen by EnemyType, then sets their stats,
 * delegate and move points and spreads spawns across three lanes. The constructor compares move
 * point 1 with the spawn position to choose the spread axis, so the keeper must already hold that
 * point.
 */
using UnityEngine;

public class EnemyBuilder : IEnemyBuilder
{
  IMovePointsKeeper _movePointsKeeper;

  Vector3 _spawnPosition;
  bool _positionModeRandomRange = true;
  Vector3 _spawnRandomRange;

  public EnemyBuilder(IMovePointsKeeper movePointsKeeper, Vector3 spawnPosition)
  {
    _movePointsKeeper = movePointsKeeper;
    _spawnPosition = spawnPosition;
    CalculateSpawnRandomRange();
  }
  void CalculateSpawnRandomRange()
  {
    // Equal x means the first leg runs along y, so the lanes spread across it along x; otherwise
    // they spread along y.
    if (_movePointsKeeper.GetMovePoint(1).x == _spawnPosition.x) {
      _spawnRandomRange = new Vector3(0.5f, 0, 0);
    }
    else {
      _spawnRandomRange = new Vector3(0, 0.5f, 0);
    }
  }

  public GameObject CreateEnemy(EnemyType type, int health, int price, bool boss, IEnemyDelegate enemyDelegate)
  {
    string prefabName = null;
    // A multiplier of 1.5 gives a speed of 1.95.
    float speed = 1.3f * Constants.GetEnemySpeedMultipler(type);
    bool slowResist = false;
    int damage = Constants.GetEnemyDamage(type);

    switch (type) {
      case EnemyType.Normal:
        prefabName = "enemyNormal";
        break;
      case EnemyType.Fast:
        prefabName = "enemyFast";
        break;
      case EnemyType.Slow:
        prefabName = "enemySlow";
        break;
      case EnemyType.SlowResist:
        prefabName = "enemySlowResist";
        slowResist = true;
        break;
      case EnemyType.Strong:
        prefabName = "enemyStrong";
        break;
      case EnemyType.Boss:
        prefabName = "enemyBoss";
        break;
      default:
        break;
    }

    GameObject enemyPrefab = (GameObject)Resources.Load("Enemies/" + prefabName, typeof(GameObject));
    GameObject enemyObject = GameObject.Instantiate(enemyPrefab, GenerateSpawnPosition(), Quaternion.identity);

    EnemyController enemyController = enemyObject.GetComponent<EnemyController>();
    enemyController.SetInitial(health, speed, slowResist, damage, price);
    enemyController.SetDelegate(enemyDelegate);
    // The controller starts from the unshifted spawn point even when the object itself spawns in a
    // side lane.
    enemyController.SetInitialMovePointPosition(_spawnPosition);
    enemyController.SetMovePointsKeeper(_movePointsKeeper);

    return enemyObject;
  }

  Vector3 GenerateSpawnPosition()
  {
    if (_positionModeRandomRange) {
      // One draw picks each of the three lanes about a third of the time.
      float lane = Random.value;
      if (lane < 0.33f) {
        // The range is 0.5 on one axis, so the two side lanes sit 0.25 either side of the spawn
        // point.
        return _spawnPosition + _spawnRandomRange * -0.5f;
      }
      else if (lane < 0.66f) {
        return _spawnPosition + _spawnRandomRange * 0.5f;
      }
      else {
        return _spawnPosition;
      }
    }
    else {
      return _spawnPosition;
    }
  }
}
