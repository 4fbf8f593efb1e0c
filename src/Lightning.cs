/*
 * Chain lightning that starts at a point and strikes its first target in Start. Every 0.1 seconds
 * it hops to a not-yet-hit object tagged Enemy within JumpDistance of the current target, damaging
 * each one. SetTarget must be called before Start, because Start draws the first bolt from the
 * stored start point. Two line renderers from the prefab draw two jittered copies of the bolt,
 * five points per segment. The component destroys itself and both lines when Jumps runs out or no
 * enemy is in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lightning : MonoBehaviour
{
    [System.NonSerialized]
    public float Damage;
    [System.NonSerialized]
    public int Jumps;
    [SerializeField]
    private GameObject _lightningPrefab;
    [SerializeField]
    private float JumpDistance = 1.5f;
    [SerializeField]
    private bool FromSky;

    private Transform _targetTransform;
    private Vector3 _targetPosition;
    /// <summary>
    /// Start of the newest segment, which is the previous target's position after each hop.
    /// </summary>
    private Vector3 _previousPosition;
    private EnemyController _targetController;
    private float _currentTime;

    private LineRenderer _lineRenderer1;
    private LineRenderer _lineRenderer2;

    private const float _jumpInterval = 0.1f;

    /// <summary>
    /// Every transform struck, the first one included, so a chain never strikes the same enemy
    /// twice.
    /// </summary>
    private List<Transform> _hitTargets;

    // Use this for initialization
    void Start()
    {
        _currentTime = 0;
        _lineRenderer1 = Instantiate(_lightningPrefab).GetComponent<LineRenderer>();
        _lineRenderer2 = Instantiate(_lightningPrefab).GetComponent<LineRenderer>();

        if (_targetTransform != null)
        {
            _targetPosition = _targetTransform.position;
        }

        StartLightning(_previousPosition, _targetPosition);
        // The first target is hit here without a hop, so Jumps counts only later hops.
        SetDamageToTarget();

        _hitTargets = new List<Transform>();
        _hitTargets.Add(_targetTransform);
    }

    // Update is called once per frame
    void Update()
    {
        _currentTime += Time.deltaTime;

        if (_targetTransform != null)
        {
            // Follows a moving target so the next search measures from where it is now. If the
            // target is gone, the last known position stays.
            _targetPosition = _targetTransform.position;
        }

        // A long frame can run several hops. For example, a deltaTime of 0.25 runs two hops and
        // leaves 0.05.
        while (_currentTime >= _jumpInterval)
        {
            _currentTime -= _jumpInterval;
            bool jumped = JumpNext();
            if (jumped)
            {
                // Only successful hops use up Jumps. For example, Jumps of 3 allows three hops
                // after the first hit.
                Jumps--;
                if (Jumps <= 0)
                {
                    RemoveSelfAndAllLightnings();
                    break;
                }
            }
            else
            {
                RemoveSelfAndAllLightnings();
                break;
            }
        }
    }

    private void RemoveSelfAndAllLightnings()
    {
        // The line objects were instantiated separately, so they are destroyed explicitly along
        // with this object.
        Destroy(_lineRenderer1.gameObject);
        Destroy(_lineRenderer2.gameObject);
        Destroy(gameObject);
    }

    private void SetDamageToTarget()
    {
        if (_targetController != null)
        {
            _targetController.SetDamage(Damage, 0.25f);
        }
    }

    /// <summary>
    /// On success FindNextTarget has already moved both positions, so the new segment runs from the
    /// old target to the new one.
    /// </summary>
    private bool JumpNext()
    {
        bool jumped = FindNextTarget();
        if (jumped)
        {
            SetDamageToTarget();
            ContinueLightning(_previousPosition, _targetPosition);
        }

        return jumped;
    }

    private bool FindNextTarget()
    {
        // The first eligible enemy in the returned order wins, not the nearest one.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemy in enemies)
        {
            Transform toCheck = enemy.transform;
            bool shouldContinue = toCheck == _targetTransform;
            if (shouldContinue)
            {
                continue;
            }

            foreach (var hit in _hitTargets)
            {
                if (hit == toCheck)
                {
                    shouldContinue = true;
                    break;
                }
            }
            if (shouldContinue)
            {
                continue;
            }

            bool inRange = Vector2.Distance(toCheck.position, _targetPosition) <= JumpDistance;
            if (inRange)
            {
                // The old target position is saved before it is overwritten, because it becomes
                // the new segment's start.
                _previousPosition = _targetPosition;
                _targetTransform = toCheck;
                _targetPosition = toCheck.position;
                _targetController = toCheck.gameObject.GetComponent<EnemyController>();
                _hitTargets.Add(_targetTransform);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The non-sky path begins with 0 points and gets 5. The sky path gets 1 top point, then 5 down
    /// to the start point, then 5 to the target, for 11 in all.
    /// </summary>
    private void StartLightning(Vector3 startPoint, Vector3 endPoint)
    {
        if (_lineRenderer1 != null)
        {
            // start from sky
            if (FromSky)
            {
                _lineRenderer1.positionCount = 1;
                _lineRenderer2.positionCount = 1;
                // Screen row scaledPixelHeight maps to the world y of the view's top edge. The x
                // and z values come from startPoint.
                _lineRenderer1.SetPosition(0, new Vector3(startPoint.x, 
                    Camera.main.ScreenToWorldPoint(new Vector2(0, Camera.main.scaledPixelHeight)).y,
                    startPoint.z));

                _lineRenderer2.SetPosition(0, new Vector3(startPoint.x, 
                    Camera.main.ScreenToWorldPoint(new Vector2(0, Camera.main.scaledPixelHeight)).y,
                    startPoint.z));

                ContinueLightning(new Vector3(startPoint.x, 
                    Camera.main.ScreenToWorldPoint(new Vector2(0, Camera.main.scaledPixelHeight)).y,
                    startPoint.z),
                    startPoint);
            }
            else
            {
                _lineRenderer1.positionCount = 0;
                _lineRenderer2.positionCount = 0;
            }
            ContinueLightning(startPoint, endPoint);
        }
    }

    /// <summary>
    /// Each call adds 5 points while there are fewer than 11. Otherwise it shifts the points left
    /// by 5, dropping the oldest, and rewrites the last 5. A non-sky bolt goes 5, 10, 15 and then
    /// stays at 15; a sky bolt stays at 11.
    /// </summary>
    private void ContinueLightning(Vector3 previousPoint, Vector3 nextPoint)
    {
        if (_lineRenderer1 != null)
        {
            // expand line if needed
            if (_lineRenderer1.positionCount < 11)
            {
                _lineRenderer1.positionCount += 5;
                _lineRenderer2.positionCount += 5;
            }
            else
            {
                for (int i = 5; i < _lineRenderer1.positionCount; i++)
                {
                    _lineRenderer1.SetPosition(i - 5, _lineRenderer1.GetPosition(i));
                    _lineRenderer2.SetPosition(i - 5, _lineRenderer2.GetPosition(i));
                }
            }


            // set new points
            for (int i = 1; i <= 5; i++)
            {
                // Points sit at fractions 0.2 to 1.0 of the segment, each moved by up to 0.15 at
                // random, with z reset to 0. The segment's own start point is the previous
                // segment's last point.
                _lineRenderer1.SetPosition(_lineRenderer1.positionCount - 5 + i - 1, Random.insideUnitCircle * 0.15f + Vector2.Lerp(previousPoint, nextPoint, i / 5f));
                _lineRenderer2.SetPosition(_lineRenderer1.positionCount - 5 + i - 1, Random.insideUnitCircle * 0.15f + Vector2.Lerp(previousPoint, nextPoint, i / 5f));
            }
        }
    }

    /// <summary>
    /// The start point also serves as the first target position. With a null target the first bolt
    /// has zero length, no damage is dealt, and the search starts from that point.
    /// </summary>
    public void SetTarget(Transform target, Vector3 startPoint)
    {
        _targetPosition = startPoint;
        _targetTransform = target;
        _previousPosition = startPoint;
        if (_targetTransform != null)
        {
            _targetController = target.gameObject.GetComponent<EnemyController>();
        }
    }
}
