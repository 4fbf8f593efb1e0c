using UnityEngine;

/// <summary>
/// Flies to its target and hits it on arrival. If the target is destroyed in flight, the bullet
/// still flies to the target's last position and vanishes there without damage.
/// </summary>
public class BulletController : MonoBehaviour
{
    [System.NonSerialized]
    public float Damage;
    [System.NonSerialized]
    public float SlowRatio;

    [SerializeField] private BulletMoveType _moveType;
    /// <summary>
    /// Units per second; a Rocket starts at this speed and gains _acceleration every second.
    /// </summary>
    [SerializeField] private float _speed = 8f;
    [SerializeField] private float _acceleration = 16f;

    private Transform _target;
    private Vector3 _targetPosition;

    public void SetTarget(Transform target)
    {
        _target = target;
        _targetPosition = target.position;
    }

    void Update()
    {
        bool targetAlive = _target != null;
        if (targetAlive)
        {
            _targetPosition = _target.position;
        }

        if (_moveType == BulletMoveType.Rocket)
        {
            _speed += _acceleration * Time.deltaTime;
        }

        Vector3 toTarget = _targetPosition - transform.position;
        float step = _speed * Time.deltaTime;
        if (toTarget.magnitude > step)
        {
            transform.position += toTarget.normalized * step;
            return;
        }

        transform.position = _targetPosition;
        if (targetAlive)
        {
            var enemy = _target.GetComponent<EnemyController>();
            if (enemy != null)
            {
                enemy.SetDamage(Damage, SlowRatio);
            }
        }

        Destroy(gameObject);
    }
}
