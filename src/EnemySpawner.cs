/*
 * Turns a Wave into a queue of enemy types and spawns one enemy per timer tick through an
 * IEnemyBuilder placed at the spawner's position. The keeper has to be set before Start, because
 * Start creates the builder only when a keeper exists. SetWave refills the queue, stops the
 * previous repeating spawn and schedules SpawnEnemy again. Once the queue is empty, ticks do
 * nothing until the next SetWave.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour {

	IMovePointsKeeper _movePointsKeeper;
	
	Wave _currentWave;
	
	IEnemyBuilder _enemyBuilder;
	IEnemyDelegate _enemyDelegate;
		
	List<EnemyType> _enemiesToSpawnList;
	
	void Start() {
		
		_enemiesToSpawnList = new List<EnemyType>();
		
		if (_movePointsKeeper != null) {
			_enemyBuilder = new EnemyBuilder(_movePointsKeeper, new Vector3(transform.position.x, transform.position.y, 0));
		}	
		
	}
	
	// Update is called once per frame
	void Update() {
			
	}
	
	EnemyType GetNextEnemyType() {
		if (_enemiesToSpawnList.Count > 0) {
			EnemyType enemyType = _enemiesToSpawnList[0];
			_enemiesToSpawnList.RemoveAt(0);
			return enemyType;
		}
		return EnemyType.Normal;
	}
	
	void SpawnEnemy() {
		if (_enemiesToSpawnList.Count > 0) {
			EnemyType enemyType = GetNextEnemyType();
			// Multiplies the wave's base health by the type multiplier and truncates the result to
			// an int.
			int health = (int)(_currentWave.enemyHealth * Constants.GetEnemyHealthMultipler(enemyType, _currentWave.defaultEnemiesCount));
			int price = _currentWave.enemyPrice;
			_enemyBuilder.CreateEnemy(enemyType, health, price, false, _enemyDelegate);
		}
	}
	
	void FillEnemiesArrayFromWave(Wave wave) {
	
		_enemiesToSpawnList.Clear();
		
		switch (wave.type) {
		
		case WaveType.Normal:
			for (int i = 0; i < wave.enemiesCount; i++) {
				_enemiesToSpawnList.Add(EnemyType.Normal);
			}
			break;
			
		case WaveType.Fast:
			for (int i = 0; i < wave.enemiesCount; i++) {
				_enemiesToSpawnList.Add(EnemyType.Fast);
			}
			break;
			
		case WaveType.Slow:
			for (int i = 0; i < wave.enemiesCount; i++) {
				_enemiesToSpawnList.Add(EnemyType.Slow);
			}
			break;
			
		case WaveType.SlowResist:
			for (int i = 0; i < wave.enemiesCount; i++) {
				_enemiesToSpawnList.Add(EnemyType.SlowResist);
			}
			break;

		case WaveType.Boss:
			_enemiesToSpawnList.Add(EnemyType.Boss);
			// Puts one boss first, then enemiesCount − 1 strong enemies. The boss is added even
			// when the count is 0.
			for (int i = 1; i < wave.enemiesCount; i++) {
				_enemiesToSpawnList.Add(EnemyType.Strong);
			}
			break;
			
		case WaveType.NormalAndFast:
			for (int i = 0; i < wave.enemiesCount; i++) {
				// Example: with 10 enemies, indices 0–5 are normal and 6–9 are fast, and the
				// shuffle then mixes them.
				if (i < 0.6 * wave.enemiesCount) {
					_enemiesToSpawnList.Add(EnemyType.Normal);
				}
				else {
					_enemiesToSpawnList.Add(EnemyType.Fast);
				}
			}
			Shuffler.Shuffle(_enemiesToSpawnList);
			break;
			
		}
		
	}
	
	public void SetWave(Wave wave, float delayRate) {
		
		_currentWave = wave;
		
		FillEnemiesArrayFromWave(_currentWave);
		
		// Stops the previous wave's repeating call so that two spawn timers don't run at once.
		CancelInvoke();
		
		float spawnDelay = 0.6f;
		
		// Example: a speed multiplier of 2 gives a 0.3 s interval, with the first spawn after 0.3
		// × delayRate seconds.
		spawnDelay /= Constants.GetWaveTypeSpeedMultipler(wave.type);
		
		InvokeRepeating("SpawnEnemy", spawnDelay * delayRate, spawnDelay);
		
	}
	
	public void SetEnemyDelegate(IEnemyDelegate enemyDelegate) {
		_enemyDelegate = enemyDelegate;
	}
	
	public void SetMovePointsKeeper(IMovePointsKeeper movePointsKeeper) {
		
		_movePointsKeeper = movePointsKeeper;
		
	}
	
	public void RemoveArrow() {
	}
	
}
