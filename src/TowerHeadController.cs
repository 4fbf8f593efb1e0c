/*
 * Drives a tower's head sprite. It shows the sprite for the tower's level, and can rotate at 45°
 * per second, reversing direction after a random 3 to 8 s. On Shot it fires the "shot" animator
 * trigger and can recoil 0.03 units along local down, snapping back after 0.12 s.
 */
using UnityEngine;

public class TowerHeadController : MonoBehaviour
{
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] private bool _rotating;
    [SerializeField] private bool _recoil;
    private Animator _animator;
    private Transform _tr;
    private float _changeDirectionTime;
    private bool _rotateLeft;
    private int _level = 1;
    private Vector3 _startPosition;//для отдачи

    void Start()
    {
        // Applies the stored level again, in case an earlier SetLevel call arrived while the head
        // was inactive and skipped the sprite.
        SetLevel(_level);
        _animator = GetComponent<Animator>();
        _tr = transform;

        if (_rotating)
        {
            _rotateLeft = Random.value < 0.5f;
            _changeDirectionTime = Random.Range(3f, 8f);
        }

        if (_recoil)
        {
            // BringBack returns to this world position recorded at Start.
            _startPosition = _tr.position;
        }
    }

    void Update()
    {
        if (_rotating)
        {
            if (_rotateLeft)
            {
                _tr.Rotate(0, 0, -45 * Time.deltaTime);
            }
            else
            {
                _tr.Rotate(0, 0, 45 * Time.deltaTime);
            }

            _changeDirectionTime -= Time.deltaTime;

            if (_changeDirectionTime <= 0)
            {
                _rotateLeft = !_rotateLeft;
                _changeDirectionTime = Random.Range(3f, 8f);
            }
        }
    }

    public void Shot()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("shot");
        }

        if (_recoil)
        {
            _tr.Translate(new Vector2(0, -0.03f), Space.Self);
            Invoke("BringBack", 0.12f);
        }
    }

    void BringBack()
    {
        _tr.position = _startPosition;
    }

    public void SetLevel(int level)
    {
        _level = level;
        // When the head is inactive, only the level is stored; Start applies the sprite later.
        if (isActiveAndEnabled)
        {
            GetComponent<SpriteRenderer>().sprite = _sprites[level - 1];
        }
    }
}
