/*
 * Runs one tower that, once activated, counts down a cooldown each frame and then fires in one of
 * four ways: chain lightning for Electro, one bullet at every enemy in range for the area types
 * Big and Frost, a random enemy in range, or the enemy in range that is furthest along. Damage,
 * range, fire delay and slow ratio come from TowersHelper by type and level; CheckAndSetup loads
 * them once, and Upgrade loads them again. Until Activate is called, the tower is drawn at 0.75
 * alpha and blinks. Shot sounds are limited through a static counter shared by every tower: each
 * sound adds one and takes it away again 0.4 s later.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerController : MonoBehaviour, ITower
{
    /// <summary>
    /// Seconds a played sound stays in the shared count before its scheduled decrement runs.
    /// </summary>
    const float cShowLastMomentDelay = 0.4f;
    /// <summary>
    /// Cap on the shared count: once three sounds are counted, TryToPlayShotSound plays nothing.
    /// </summary>
    public const int cMaximumShotsWithSoundCount = 3;
    /// <summary>
    /// Static, so it is one counter for all TowerController instances.
    /// </summary>
    public static int sShotsWithSoundWhileLastMoment = 0;
    // This tower's sounds still in the shared count.
    int _shotsWithSoundCounted;

    [SerializeField] private GameObject _bullet;
    [SerializeField] private GameObject _rangeCircle1UnitSize;
    /// <summary>
    /// Indexed by _level - 1; its length is also the highest level that CanUpgrade allows.
    /// </summary>
    [SerializeField] private UnityEngine.Sprite[] sprites;
    [SerializeField] private TowerTypes _type;
    [SerializeField] private AudioClip _shotSound;
    /// <summary>
    /// Only takes effect when the tower is neither Electro nor an area type, because Update checks
    /// those first.
    /// </summary>
    [SerializeField] private bool _randomTargetEveryShot;
    [SerializeField] private GameObject _headPrefab;
    private TowerHeadController _head;
    private bool _isActivated;

    private Transform _tr;
    private Transform _target;
    private float _fireDelay = 1;
    private float _range = 2;
    private float _damage = 1;
    /// <summary>
    /// Can go slightly below zero within a frame. Shoot and SplashShoot add _fireDelay to it, so
    /// the overshoot carries over: -0.02 plus a delay of 0.8 gives 0.78.
    /// </summary>
    private float _cooldown;
    private bool _selected;
    private int _level = 1;
    private GameObject _rangeCircle;

    /// <summary>
    /// Lets setup run exactly once, whichever of Start or SetSelected reaches CheckAndSetup first.
    /// </summary>
    private bool _isSettedUp;
    private bool _areaShooting;
    private float _slowRatio;
    private ITowerBlock _block;
    private AudioSource _audioSource;

    //energy
    private float _energy;
    private float _maxEnergy;
    private float _energyRegeneration;
    private Transform _energyBall;
    /// <summary>
    /// The Energy tower regenerates 1.5 per second up to 20. With a fire delay of 0.1 it can spend
    /// a full store in about 2 s of firing, and after that it manages about 1.5 shots per second.
    /// </summary>
    private const float _energyToShot = 1f;


    public void Activate()
    {
        _isActivated = true;
        CancelBlink();

        // Shots are only fired from Update after _isActivated is set, so PlayShotSound runs only
        // once this source exists.
        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.clip = _shotSound;
        _audioSource.playOnAwake = false;
    }

    public bool IsActivated()
    {
        return _isActivated;
    }

    // The transform is taken on Awake: SetSelected and Upgrade can run before Start (a preview,
    // a level's tower).
    void Awake()
    {
        _tr = transform;
    }

    void Start()
    {
        // Loads the stats before the sprite and head are chosen by level.
        CheckAndSetup();

        var sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            sr = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
        if (sr != null)
            sr.sprite = sprites[_level - 1];

        if (_headPrefab != null)
        {
            // The head is spawned as a child of this tower and given the current level.
            _head = Instantiate(_headPrefab, _tr).GetComponent<TowerHeadController>();
            _head.SetLevel(_level);
        }

        if (!_isActivated)
        {
            sr.color = new Color(1, 1, 1, 0.75f);
            float blinkTime = 0.3f;
            // Toggles visibility every 0.3 s, starting after 0.5 s, until CancelBlink stops it.
            InvokeRepeating("Blink", 0.5f, blinkTime);
        }
    }

    void Blink()
    {
        var sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            sr = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
        // Flips the current state, so successive calls hide and then show the sprite.
        sr.enabled = !sr.enabled;

        if (_head != null)
        {
            var headRenderer = _head.GetComponent<SpriteRenderer>();
            headRenderer.enabled = !headRenderer.enabled;
        }
    }

    void CancelBlink()
    {
        // Stops the repeating Blink first. The renderer is then forced visible and set back to
        // full white, because Blink may have left it hidden and Start set its alpha to 0.75.
        CancelInvoke("Blink");
        var sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            sr = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
        if (sr != null)
        {
            sr.enabled = true;
            sr.color = Color.white;
        }

        if (_head != null)
        {
            var headRenderer = _head.GetComponent<SpriteRenderer>();
            headRenderer.enabled = true;
        }
    }

    void CheckAndSetup()
    {
        if (_isSettedUp) //чтоб можно было не устанавливать тип и вызывать в любом месте, например во время выделения выделять без отрисовки атаки до выбора
        {
            return;
        }

        _isSettedUp = true;

        // Big and Frost hit every enemy in range. Energy starts with an empty pool; every other
        // type keeps _energyRegeneration at 0, which turns off the energy code in Update and
        // Shoot.
        switch (_type)
        {
            case TowerTypes.Big:
            case TowerTypes.Frost:
                _areaShooting = true;
                break;
            case TowerTypes.Energy:
                _energy = 0;
                _maxEnergy = 20;
                _energyRegeneration = 1.5f;
                _energyBall = transform.Find("EnergyBall");
                UpdateEnergyBall();
                break;

            default:
                break;
        }

        UpdateParameters();
    }

    void UpdateEnergyBall()
    {
        // Scales the ball from 0 up to 0.3; for example, 10 of 20 energy gives 0.15.
        var scale = 0.3f * _energy / _maxEnergy;
        _energyBall.localScale = new Vector3(scale, scale, scale);
    }

    public void SetSelected(bool selected)
    {
        // Repeating the current selection does nothing, so there is never more than one range
        // circle at a time.
        if (selected == _selected)
        {
            return;
        }

        CheckAndSetup();

        _selected = selected;
        if (_rangeCircle1UnitSize != null)
        {
            if (_selected)
            {
                _rangeCircle = Instantiate(_rangeCircle1UnitSize, _tr);
                // The prefab is a 1-unit circle, so its scale is the diameter; a range of 1.6
                // gives a scale of 3.2.
                var scale = _range * 2f;
                _rangeCircle.transform.localScale = Vector3.one * scale;
            }
            else
            {
                Destroy(_rangeCircle);
            }
        }
    }

    void Update()
    {
        if (!_isActivated)
            return;

        if (_cooldown > 0)
        {
            _cooldown -= Time.deltaTime;
        }

        // Only a tower with regeneration, the Energy type, builds up energy, and the value is
        // clamped at _maxEnergy.
        if (_energyRegeneration > 0 && _energy < _maxEnergy)
        {
            _energy += _energyRegeneration * Time.deltaTime;
            if (_energy > _maxEnergy)
            {
                _energy = _maxEnergy;
            }

            UpdateEnergyBall();
        }

        // The order sets priority: the Electro type comes first, then area shooting, then random
        // targeting, and last the leading target.
        if (_cooldown <= 0)
        {
            if (_type == TowerTypes.Electro)
            {
                UpdateTarget();
                LightningShoot(_target);
            }
            else if (_areaShooting)
            {
                SplashShoot();
            }
            else if (_randomTargetEveryShot)
            {
                RandomShoot();
            }
            else
            {
                UpdateTarget();
                if (_target != null)
                {
                    Shoot();
                }
            }
        }
    }

    /// <summary>
    /// With a bullet prefab, this spawns a projectile that carries the damage, target and slow
    /// ratio. Without one, the damage and slow are applied at once to the target's EnemyController.
    /// </summary>
    void CreateBullet(float damage, Transform target)
    {
        if (_bullet != null)
        {
            GameObject bulletObject = Instantiate(_bullet);
            // The bullet starts at the tower's position on the z = 0 plane.
            bulletObject.transform.position = new Vector3(transform.position.x, _tr.position.y, 0);
            var bullet = bulletObject.GetComponent<BulletController>();
            bullet.Damage = damage;
            bullet.SetTarget(target);
            bullet.SlowRatio = _slowRatio;
        }
        else
        {
            var enemy = target.GetComponent<EnemyController>();
            if (enemy != null)
            {
                enemy.SetDamage(_damage, _slowRatio);
            }
        }
    }

    /// <summary>
    /// Removes one sound from both this tower's count and the shared count; the shared value is
    /// clamped at 0.
    /// </summary>
    void DescreaseShotsWithSoundCount()
    {
        _shotsWithSoundCounted--;
        sShotsWithSoundWhileLastMoment--;
        if (sShotsWithSoundWhileLastMoment < 0)
            sShotsWithSoundWhileLastMoment = 0;
    }

    void Shoot()
    {
        if (_target == null)
        {
            return;
        }
        if (_energyRegeneration > 0)
        {
            // When there is not enough energy, the method returns without touching the cooldown,
            // so Update tries again on the next frame.
            if (_energy < _energyToShot)
            {
                return;
            }

            _energy -= _energyToShot;
            UpdateEnergyBall();
        }

        CreateBullet(_damage, _target);
        // Uses += rather than =, so any overshoot below zero shortens the next wait.
        _cooldown += _fireDelay;

        TryToPlayShotSound();

        if (_head != null)
        {
            _head.Shot();
        }
    }

    /// <summary>
    /// If no enemy is in range, the target becomes null and Shoot returns without setting a
    /// cooldown. If the current target is the only one in range, it is kept and shot again.
    /// </summary>
    void RandomShoot()
    {
        FindRandomTarget();
        Shoot();
    }

    bool IsPositionInsideShotRange(Vector2 position)
    {
        // Measures distance in 2D, ignoring z, and the edge counts as inside.
        var dist = Vector2.Distance(position, _tr.position);
        if (dist <= _range)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs _bullet to carry a Lightning component. The jump count comes from TowersHelper (4 for
    /// Electro). Unlike Shoot, this sets the cooldown to the full delay and drops any overshoot.
    /// </summary>
    void LightningShoot(Transform target)
    {
        if (target == null)
        {
            return;
        }

        GameObject lightningObject = Instantiate(_bullet);
        lightningObject.transform.position = new Vector3(transform.position.x, _tr.position.y, 0);
        var lightning = lightningObject.GetComponent<Lightning>();
        lightning.Damage = _damage;
        lightning.Jumps = TowersHelper.GetLightsCount(_type, _level);
        lightning.SetTarget(target, _tr.position);
        _cooldown = _fireDelay;

        TryToPlayShotSound();
    }

    private void SplashShoot()
    {
        bool wasShot = false;
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (var enemy in enemies)
        {
            if (IsPositionInsideShotRange(enemy.transform.position))
            {
                CreateBullet(_damage, enemy.transform);
                wasShot = true;
            }
        }

        if (wasShot)
        {
            _cooldown += _fireDelay;
            TryToPlayShotSound();
        }
        else
        {
            // When nothing was hit, the tower checks again in 0.1 s instead of waiting its full
            // fire delay.
            _cooldown = 0.1f;
        }
    }

    void TryToPlayShotSound()
    {
        if (_shotSound != null)
        {
            // When no sound is counted, there is a 50% chance of full volume. Otherwise, while the
            // count is below 3, a quieter sound always plays: 0.9 (10%), 0.6 (25%) or 0.4 (65%).
            // Starting from a count of 0, that works out to 50% full, 5% at 0.9, 12.5% at 0.6 and
            // 32.5% at 0.4.
            if (sShotsWithSoundWhileLastMoment == 0 && Random.value < 0.5f)
            {
                PlayShotSound();
            }
            else if (sShotsWithSoundWhileLastMoment < cMaximumShotsWithSoundCount)
            {
                float val = Random.value;
                if (val < 0.1f)
                {
                    PlayShotSound(0.9f);
                }
                else if (val < 0.35f)
                {
                    PlayShotSound(0.6f);
                }
                else
                {
                    PlayShotSound(0.4f);
                }
            }
        }
    }

    void PlayShotSound(float volume = 1)
    {
        _audioSource.PlayOneShot(_shotSound, volume);
        ++sShotsWithSoundWhileLastMoment;
        ++_shotsWithSoundCounted;

        // Schedules the matching decrement by method name, cShowLastMomentDelay seconds from now.
        Invoke("DescreaseShotsWithSoundCount", cShowLastMomentDelay);
    }

    void OnDestroy()
    {
        // Destroying the tower cancels its pending decrements, so its sounds leave the count here.
        while (_shotsWithSoundCounted > 0)
            DescreaseShotsWithSoundCount();
    }

    void UpdateTarget()
    {
        if (!_isActivated)
            return;

        // Keeps the current target while it stays in range, and searches again only once it is
        // gone or has left range.
        if (_target == null || !IsPositionInsideShotRange(_target.position))
        {
            _target = FindLeadingTarget();
        }
    }

    /// <summary>
    /// Picks the in-range enemy with the greatest passed distance, the one furthest along.
    /// maxPassedDistance starts at 0 and the comparison is strict, so an enemy with passed distance
    /// 0 is never picked. Returns null when nothing qualifies.
    /// </summary>
    Transform FindLeadingTarget()
    {
        Transform leadingEnemy = null;

        var maxPassedDistance = 0f;
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (var enemy in enemies)
        {
            var enemyController = enemy.GetComponent<EnemyController>();
            // The result is used without a null check, so every object tagged Enemy must carry an
            // EnemyController.
            var passedDistance = enemyController.GetPassedDistance();

            if (passedDistance > maxPassedDistance)
            {
                if (IsPositionInsideShotRange(enemy.transform.position))
                {
                    leadingEnemy = enemy.transform;

                    maxPassedDistance = passedDistance;
                }
            }
        }

        return leadingEnemy;
    }

    void FindRandomTarget()
    {
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");
        var availableTargets = new List<GameObject>();
        foreach (var enemy in enemies)
        {
            if (IsPositionInsideShotRange(enemy.transform.position))
            {
                availableTargets.Add(enemy);
            }
        }

        if (availableTargets.Count > 0)
        {
            if (_target != null)
            {
                // Takes the current target out so that a different enemy is picked whenever
                // another one is in range.
                availableTargets.Remove(_target.gameObject);
            }

            if (availableTargets.Count > 0)
            {
                _target = availableTargets[Random.Range(0, availableTargets.Count)].transform;
            }
        }
        else
        {
            _target = null;
        }
    }

    public int GetLevel()
    {
        return _level;
    }

    public TowerTypes GetTowerType()
    {
        return _type;
    }

    public float GetAttackDamage()
    {
        return _damage;
    }

    public float GetAttackDelay()
    {
        return _fireDelay;
    }

    public float GetSlowRatio()
    {
        return _slowRatio;
    }

    public bool CanUpgrade()
    {
        // Valid levels run from 1 to sprites.Length.
        return _level < sprites.Length;
    }

    public void Upgrade(int level = 0)
    {
        // A level of 0 means step up one level, and does nothing at the cap. Any other value is
        // set directly and then used to index sprites.
        if (level == 0)
        {
            if (CanUpgrade())
            {
                _level++;
            }
            else
            {
                return;
            }
        }
        else
        {
            _level = level;
        }

        var sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            sr = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
        sr.sprite = sprites[_level - 1];

        // Stats are reloaded before the head's level is updated.
        UpdateParameters();
        if (_head != null)
        {
            _head.SetLevel(_level);
        }
    }

    void UpdateParameters()
    {
        _damage = TowersHelper.GetDamage(_type, _level);
        _range = TowersHelper.GetRange(_type, _level);
        _fireDelay = TowersHelper.GetFireDelay(_type, _level);
        _slowRatio = TowersHelper.GetSlowRatio(_type, _level);

        if (_type == TowerTypes.Frost)
        {
            // The Frost particle loop is scaled to half the range; a range of 2.5 gives 1.25.
            var scale = _range / 2;
            _tr.Find("CircleLoopParticle").localScale = new Vector3(scale, scale, scale);
        }
    }

    public void Destroy()
    {
        // Calls UnityEngine.Object.Destroy on the whole tower object, which removes it at the end
        // of the frame.
        Destroy(gameObject);
    }

    public bool IsGameObjectActive()
    {
        return gameObject != null;
    }

    public Vector3 GetPosition()
    {
        return _tr.position;
    }
}
