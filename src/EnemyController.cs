/*
 * Moves a spawned enemy along path points from an IMovePointsKeeper, applies damage and short
 * slows, and reports its death or escape to an IEnemyDelegate. The setup calls (SetInitial,
 * SetMovePointsKeeper, SetDelegate, SetInitialMovePointPosition) fill in state that Start and
 * Update later read. Start creates the health bar and sets _activated, and SetDamage ignores hits
 * until then. Each Update spends speed × ratio × deltaTime of distance across as many path targets
 * as it reaches, choosing each next target through FindNextMovePoint. After ReachEndPoint the
 * enemy drifts along its last direction for _maxLastDistance, then reports and destroys itself.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour {
	
	[SerializeField] GameObject _hitEffect;
	[SerializeField] GameObject _deadEffect;
	
	[SerializeField] GameObject _healthBarPrefab;
	/// <summary>
	/// Vertical offset added to the health bar's position after the bar is created as a child of
	/// the enemy.
	/// </summary>
	[SerializeField] float _healthAdditionalY;
	
	Vector3 _moveVector;
	
	/// <summary>
	/// Index of the current path point. Zero means no point has been requested yet, so Update asks
	/// for the first one.
	/// </summary>
	int _currentMovePointNumber;
	Vector3 _targetMovePosition = Vector3.zero;
	
	float _speed;
	/// <summary>
	/// Multiplier on _speed. Slows lower it, and it goes back to 1 when _slowDuration runs out.
	/// </summary>
	float _speedRatio = 1;
	
	bool _slowResist;
	float _slowDuration;
	
	IMovePointsKeeper _movePointsKeeper;
	IEnemyDelegate _delegate;

	Transform _healthBar;
	SpineAnimationPlayer _animationPlayer;
	
	/// <summary>
	/// Scale that stands for full health: the bar's starting x scale when a bar exists, otherwise
	/// the enemy's own scale as set in Start.
	/// </summary>
	float _initialHealthScale = 0.65f;
	
	float _health = 1.0f;
	float _maxHealth = 1.0f;
		
	/// <summary>
	/// Grows by the whole move budget every frame, including frames where the enemy waits at the
	/// path's end.
	/// </summary>
	float _passedDistance = 0.0f;
	
	int _damage;
	int _price;
	
	/// <summary>
	/// Direction of the last partial step, reused for the drift after the end point.
	/// </summary>
	Vector3 _lastNormalizedMoveVector;
	
	const float _maxLastDistance = 1.0f;
	
	/// <summary>
	/// Distance left to drift after the end point. Update subtracts each frame's move, and the
	/// enemy is finished once this reaches zero or below.
	/// </summary>
	float _lastDistance = _maxLastDistance;
	
	bool _collidedWithEndPoint;
	
	float _moveShift = 0;
	
	Color _defaultColor;
	
	bool _simplePathFindingMode;
	
	bool _activated;
	
	Transform _tr;
	
	// Start is called before the first frame update
	void Start() {
		
		_tr = transform;
		
		_animationPlayer = GetComponent<SpineAnimationPlayer>();
		
		if (_healthBarPrefab != null) {
			_healthBar = Instantiate(_healthBarPrefab, _tr).transform;
			_healthBar.position += new Vector3(0, _healthAdditionalY, 0);
			_initialHealthScale = _healthBar.localScale.x;
		}
		else {
			_tr.localScale = new Vector3(_initialHealthScale, _initialHealthScale);
		}
		
		_activated = true;
		
	}
	
	// Update is called once per frame
	void Update() {
		
		// On the first frame that has a keeper, this moves the index from 0 to 1 and picks that
		// point's target.
		if (_movePointsKeeper != null && _currentMovePointNumber == 0) {
			FindNextMovePoint();
		}
		
		// Example: speed 2, ratio 0.5 and deltaTime 0.02 give 0.02 units of movement this frame.
		float deltaMove = _speed * _speedRatio * Time.deltaTime;
		
		_passedDistance += deltaMove;
		
		if (_collidedWithEndPoint) {
			_lastDistance -= deltaMove;
			if (_lastDistance > 0) {
				_tr.Translate(_lastNormalizedMoveVector * deltaMove, Space.World);
			}
			else {
				_delegate.EnemyGone(_damage);
				Destroy(gameObject);
			}
		}
		else {
			
			Vector3 moveVector = Vector3.zero;
				
			// Spends the whole budget. If the target is closer than the budget, the enemy lands on
			// it, subtracts that distance and carries on toward the next target. For example, a
			// budget of 0.3 with the target 0.1 away leaves 0.2 for the next leg.
			while (deltaMove > 0) {
				
				moveVector = _targetMovePosition - _tr.position;
				
				if (moveVector.magnitude >= deltaMove) {
					
					_lastNormalizedMoveVector = moveVector.normalized;
					
					_tr.Translate(_lastNormalizedMoveVector * deltaMove, Space.World);
					deltaMove = 0;
					
				}
				else {
					
					_tr.Translate(moveVector, Space.World);
					deltaMove -= moveVector.magnitude;
					
					FindNextMovePoint();
					// At the path's end the next target is the current position; the enemy waits
					// there for the end point instead of looping on zero-length steps.
					if (_targetMovePosition == _tr.position) {
						break;
					}
					
				}
				
			}
			
			// Facing follows the larger axis of the last move vector, and a tie goes to the
			// vertical animations. A zero vector leaves the current animation playing.
			if (_animationPlayer != null) {
				if (moveVector.x != 0 || moveVector.y != 0) {
					if (Mathf.Abs(moveVector.x) > Mathf.Abs(moveVector.y)) {
						if (moveVector.x < 0)
						{
							_animationPlayer.PlayAnimation(AnimationType.Left);
						}
						else {
							_animationPlayer.PlayAnimation(AnimationType.Right);
						}
					}
					else {
						if (moveVector.y < 0)
						{
							_animationPlayer.PlayAnimation(AnimationType.Bottom);
						}
						else {
							_animationPlayer.PlayAnimation(AnimationType.Top);
						}
					}
				}
			}
		}
		
		// Each hit that slows the enemy restarts a 0.1 s timer, so the slow lasts only while hits
		// keep arriving.
		if (_slowDuration > 0) {
			_slowDuration -= Time.deltaTime;
			if (_slowDuration <= 0) {
				_speedRatio = 1;
				if (_animationPlayer != null) {
					_animationPlayer.SetSpeedScale(_speedRatio);
				}
			}
		}
		
	}
	
	void FindNextMovePoint() {
		if (_simplePathFindingMode) {
			FindNextMovePointSimple();
		}
		else {
			FindNextMovePointUsingDeviation();
		}
	}
	
	/// <summary>
	/// Moves the corner target off the path point so the enemy keeps its offset from the path line.
	/// Example: with point (0,0), next point (0,5) and the enemy at (3,0.4), deflection is 0.4 and
	/// the target becomes (-0.4,0.4).
	/// </summary>
	void FindNextMovePointUsingDeviation() {
		
		_currentMovePointNumber++;
		
		Vector3 currentPosition = _tr.position;
		
		Vector3 movePoint = _movePointsKeeper.GetMovePoint(_currentMovePointNumber);
		Vector3 movePointNext = _movePointsKeeper.GetMovePoint(_currentMovePointNumber + 1);
		
		if (movePoint != movePointNext) {
			if (movePoint.x == movePointNext.x) {
				if (movePoint.y < movePointNext.y) {
					float deflection = currentPosition.y - movePoint.y;
					if (currentPosition.x > movePoint.x) {
						_targetMovePosition = new Vector3(movePoint.x - deflection, movePoint.y + deflection, 0);
					}
					else {
						_targetMovePosition = new Vector3(movePoint.x + deflection, movePoint.y + deflection, 0);
					}
				}
				else {
					float deflection = currentPosition.y - movePoint.y;
					if (currentPosition.x > movePoint.x) {
						_targetMovePosition = new Vector3(movePoint.x + deflection, movePoint.y + deflection, 0);
					}
					else {
						_targetMovePosition = new Vector3(movePoint.x - deflection, movePoint.y + deflection, 0);
					}
				}
			}
			else if (movePoint.x < movePointNext.x) {
				float deflection = currentPosition.x - movePoint.x;
				if (currentPosition.y > movePoint.y) {
					_targetMovePosition = new Vector3(movePoint.x + deflection, movePoint.y - deflection, 0);
				}
				else {
					_targetMovePosition = new Vector3(movePoint.x + deflection, movePoint.y + deflection, 0);
				}
			}
			else {
				float deflection = currentPosition.x - movePoint.x;
				if (currentPosition.y > movePoint.y) {
					_targetMovePosition = new Vector3(movePoint.x + deflection, movePoint.y + deflection, 0);
				}
				else {
					_targetMovePosition = new Vector3(movePoint.x + deflection, movePoint.y - deflection, 0);
				}
			}
		}
		else {
			// Applies when the point repeats. If the previous target's x lies within 0.5 of the
			// point, the enemy keeps its x and takes the point's y; otherwise it keeps its y and
			// takes the point's x.
			if (Mathf.Abs(_targetMovePosition.x - movePoint.x) < 0.5f) {
				_targetMovePosition = new Vector3(currentPosition.x, movePoint.y, 0);
			}
			else {
				_targetMovePosition = new Vector3(movePoint.x, currentPosition.y, 0);
			}
		}
	}
	
	void FindNextMovePointSimple() {
		_currentMovePointNumber++;
		_targetMovePosition = _movePointsKeeper.GetMovePoint(_currentMovePointNumber);
	}
	
	public void SetMovePointsKeeper(IMovePointsKeeper movePointsKeeper) {
		_movePointsKeeper = movePointsKeeper;
	}
	
	public void SetDamage(float damage, float slowRatio) {
		
		// Ignores hits on an enemy that is already dead, inactive or not yet started, so EnemyDead
		// fires at most once per enemy.
		if (_health <= 0 || gameObject == null || !gameObject.activeInHierarchy || !_activated) {
			return;
		}
		
		if (!_slowResist) {
			// A slowRatio of 0.3 gives a speed ratio of 0.7. A slowRatio of 0 gives 1, which
			// changes nothing.
			float newRatio = 1 - slowRatio;
			if (newRatio < 1) {
				ChangeSpeedRatio(newRatio);
			}
		}
		
		if (damage > 0) {
			_health -= damage;
			if (_health <= 0) {
				if (_delegate != null) {
					_delegate.EnemyDead(_tr.position, _price);
				}
				if (_deadEffect) {
					Instantiate(_deadEffect, _tr.position, _tr.rotation);
				}
				Destroy(gameObject);
			}
			else {
				if (_hitEffect) {
					Instantiate(_hitEffect, _tr);
				}
				if (_healthBar != null) {
					// Bar width scales with remaining health, so half health halves the starting
					// width.
					float scaleValue = _initialHealthScale * _health / _maxHealth;
					_healthBar.localScale = new Vector3(scaleValue, _healthBar.localScale.y);
				}
				else {
					// Without a bar the body shrinks instead. At half health sizeFactor = 1 - 0.5
					// × 0.6 = 0.7, and near zero health it approaches 0.4.
					float sizeFactor = 1 - (1 - _health / _maxHealth) * 0.6f;
					float scaleValue = _initialHealthScale * sizeFactor;
					_tr.localScale = new Vector3(scaleValue, scaleValue);
				}
			}
		}
		
	}
	
	void ChangeSpeedRatio(float newRatio) {
		// Only a stronger or equal slow is taken. A weaker one, such as 0.7 while at 0.5, neither
		// changes the ratio nor restarts the timer.
		if (newRatio <= _speedRatio) {
			_speedRatio = newRatio;
			_slowDuration = 0.1f;
			if (_animationPlayer != null) {
				_animationPlayer.SetSpeedScale(_speedRatio);
			}
		}
	}
	
	public void SetDelegate(IEnemyDelegate newDelegate) {
		_delegate = newDelegate;
	}
	
	public void SetInitialMovePointPosition(Vector3 position) {
		_targetMovePosition = position;
	}
	
	public void SetInitial(float health, float speed, bool slowResist, int damage, int price) {
		_health = health;
		_maxHealth = health;
		_speed = speed;
		_slowResist = slowResist;
		_damage = damage;
		_price = price;
	}

	public void ReachEndPoint() {
		_collidedWithEndPoint = true;
	}
	
	public float GetPassedDistance() {
		return _passedDistance;
	}
	
}
