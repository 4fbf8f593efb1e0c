/*
 * Runs the crystal currency and two drag-to-cast abilities, lightning and frost blast. Every
 * crystal change goes through SetCrystals: it updates the counter, saves the count to GameData and
 * sets whether the lightning button (the first skill button) can be pressed. Dragging a skill
 * button calls ButtonSelected, which shows a cursor and pauses camera dragging. Releasing calls
 * ButtonDeselected, which casts at the pointer and spends crystals. Only lightning then starts a
 * cooldown, which Update counts down through SetTimer. SetObjectToDisableWhileDraggingAbility must
 * be called before any drag, because both delegate callbacks set that script's enabled flag
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialAbilitiesController : MonoBehaviour, IDropItemDelegate, IDragButtonsDelegate {
    [SerializeField] private GameObject _itemPrefabToDrop;
    [SerializeField] private Text _crystalsCounterText;

    [SerializeField] private GameObject[] _skillsButtons;
    [SerializeField] private MoveByDrag _moveByDragCamera;

    [SerializeField] private GameObject _lightningPrefab;
    [SerializeField] private GameObject _lightningCursour;
    private float _lightningDamage = 1;
    [SerializeField] private GameObject _frostBlastPrefab;
    [SerializeField] private GameObject _frostBlastCursour;
    [SerializeField] private Text _lightningTimerText;

    [SerializeField] private GameObject _lightningPrice;
    /// <summary>
    /// The same price is charged for both abilities.
    /// </summary>
    private int _skillPrice = 25;

    private MonoBehaviour _scriptToDisableWhileDraggingAbility = null;

    private bool _magicUnlocked = true;

    /// <summary>
    /// 0 means no ability is being dragged, 1 is lightning and 2 is frost blast.
    /// </summary>
    private int _currentAbility = 0;
    private int _crystals = 0;
    /// <summary>
    /// Seconds of lightning cooldown left. Any value above zero means the lightning button is
    /// locked.
    /// </summary>
    private float _lightningTimer = 0.0f;
    /// <summary>
    /// Length of the cooldown. SetLightningPrice sets it to 2 seconds when lightning is free and 60
    /// seconds otherwise.
    /// </summary>
    private float _skillReload = 60.0f;

    private void Start() {
        SetCrystals(GameData.GetData(DataKey.CrystalsCount));

        // Abilities open from level 5. Below that the buttons are disabled, and Update,
        // SetLightningDamage, SetLightningPrice and the button refresh in SetCrystals all return
        // early.
        _magicUnlocked = GameController.SelectedLevel >= 5;
        for (int i = 0; i < _skillsButtons.Length; ++i) {
            DragButton button = _skillsButtons[i].GetComponent<DragButton>();
            if (button != null) {
                button.Delegate = this;
            }

            if (_magicUnlocked == false) {
                _skillsButtons[i].GetComponent<GameButton>().SetEnabled(false);
            }
        }
    }

    private void Update() {
        if (_magicUnlocked == false) {
            return;
        }
        // The frame that takes the timer to zero or below also runs SetTimer's end-of-cooldown
        // branch.
        if (_lightningTimer > 0) {
            SetTimer(_lightningTimer - Time.deltaTime);
        }
    }

    public void SetLightningDamage(float damage) {
        if (_magicUnlocked == false) {
            return;
        }

        _lightningDamage = damage;
    }

    public void SetLightningPrice(int price) {
        if (_magicUnlocked == false) {
            return;
        }

        _skillPrice = price;
        if (price == 0) {
            _lightningPrice.GetComponent<Text>().text = "Free";
            _skillReload = 2.0f;
        } else { 
            _lightningPrice.GetComponent<Text>().text = price.ToString();
            _skillReload = 60.0f;
        }
        // The button follows the new price.
        SetCrystals(_crystals);
    }

    public void TryDropChanceAndDropItem(Vector3 position) {
        // Each call has a 6% chance to drop a crystal.
        if (Random.value < 0.06f) {
            DropItem(position);
        }
    }

    private void DropItem(Vector3 position) {
        // The item is placed at z -1, whatever z was passed in.
        DropItem dropItem = Instantiate(_itemPrefabToDrop, new Vector3(position.x, position.y, -1), Quaternion.identity).GetComponent<DropItem>();
        // Collecting the item calls back into ItemCollected.
        dropItem.Delegate = this;
    }

    public void ItemCollected() {
        SetCrystals(_crystals + 1);
        SoundController.Play(SoundTypes.CrystallCollected);
    }

    public void SpendCrystals(int count) {
        SetCrystals(_crystals - count);
    }

    private void SetCrystals(int count) {
        _crystals = count;
        SyncCrystals();

        if (_magicUnlocked == false) {
            return;
        }

        // For example, with a price of 25 and 24 crystals the button stays off. It also stays off
        // while the cooldown runs, however many crystals there are.
        if (_lightningTimer <= 0 && _crystals >= _skillPrice) {
            _skillsButtons[0].GetComponent<GameButton>().SetInteractable(true);
        }
        else {
            _skillsButtons[0].GetComponent<GameButton>().SetInteractable(false);
        }
    }

    private void SyncCrystals() {
        UpdateCounterText(_crystals);

        GameData.SetData(DataKey.CrystalsCount, _crystals);
    }

    private void UpdateCounterText(int count) {
        _crystalsCounterText.text = count.ToString();
    }

    public void SetObjectToDisableWhileDraggingAbility(MonoBehaviour scriptToDisableWhileDraggingAbility) {
        _scriptToDisableWhileDraggingAbility = scriptToDisableWhileDraggingAbility;
    }

    // IDragButtonsDelegate

    public void ButtonSelected(int number) {
        // Released again in ButtonDeselected.
        _scriptToDisableWhileDraggingAbility.enabled = false;

        _currentAbility = number;
        _moveByDragCamera.SetActive(false);
        if (number == 1) {
            _lightningCursour.SetActive(true);
        } else if (number == 2) {
            _frostBlastCursour.SetActive(true);
        }

        // Moves the cursor to the pointer at once, before the first drag move arrives.
        DragMovedTo(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    public void ButtonDeselected(int number) {
        _scriptToDisableWhileDraggingAbility.enabled = true;

        _moveByDragCamera.SetActive(true);
        _lightningCursour.SetActive(false);
        _frostBlastCursour.SetActive(false);
        // A release casts only if an ability was selected and can be paid for. The target is the
        // pointer's world position plus the finger offset, with z set to 0.
        if (_currentAbility != 0 && _crystals >= _skillPrice) {
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + Constants.FingerOffset;
            position.z = 0;
            if (_currentAbility == 1) {
                CreateLightning(position);
                SpendCrystals(_skillPrice);
                SetTimer(_skillReload);
            } else if (_currentAbility == 2) {
                CreateFrostBlast(position);
                SpendCrystals(_skillPrice);
            }
            _currentAbility = 0;
        }

    }

    private void SetTimer(float newTime) {
        // The UI changes only at the edges of the cooldown. At the start, the timer text replaces
        // the price and the button is locked. At the end, the price comes back and the button
        // unlocks if it is affordable.
        if (_lightningTimer <= 0 && newTime > 0) {
            _skillsButtons[0].GetComponent<GameButton>().SetInteractable(false);
            _lightningTimerText.gameObject.SetActive(true);
            _lightningPrice.SetActive(false);
        }
        else if (_lightningTimer > 0 && newTime <= 0) {
            if (_crystals >= _skillPrice) {
                _skillsButtons[0].GetComponent<GameButton>().SetInteractable(true);
            }
            _lightningTimerText.gameObject.SetActive(false);
            _lightningPrice.SetActive(true);
        }

        _lightningTimer = newTime;
        // Rounding up gives, for example, 59.2 seconds as 60, shown as "1:00", and 65 seconds as
        // "1:05" through the zero-padded branch.
        int secondsLeft = Mathf.CeilToInt(_lightningTimer);

        if (_lightningTimer > 0) {
            int seconds = secondsLeft % 60;
            int minutes = secondsLeft / 60;
            if (seconds >= 10) {
                _lightningTimerText.text = minutes + ":" + seconds;
            }
            else {
                _lightningTimerText.text = minutes + ":0" + seconds;
            }
        }
    }

    private void CreateLightning(Vector3 position) {
        SoundController.Play(SoundTypes.BigLightning);
        // Finds the target before the strike is spawned. It may be null, and the drop position is
        // passed along with it.
        Transform target = FindFirstTargetInRange(position);
        GameObject lightning = Instantiate(_lightningPrefab);
        lightning.transform.position = new Vector3(position.x, position.y, 0);
        Lightning lightningScript = lightning.GetComponent<Lightning>();
        lightningScript.Damage = _lightningDamage;
        lightningScript.Jumps = 5;
        lightningScript.SetTarget(target, position);
    }

    private Transform FindFirstTargetInRange(Vector2 position) {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies) {
            // Returns the first tagged enemy closer than 2 units, in the order
            // FindGameObjectsWithTag returns them. The distance is in 2D, so z is ignored.
            if (Vector2.Distance(position, enemy.transform.position) < 2) {
                return enemy.transform;
            }
        }

        return null;
    }

    private void CreateFrostBlast(Vector3 position) {
        SoundController.Play(SoundTypes.BigLightning);
        GameObject frostBlast = Instantiate(_frostBlastPrefab);
        frostBlast.transform.position = new Vector3(position.x, position.y, 0);
        // The blast's TowerController is activated straight away, and the object is destroyed
        // after 4 seconds.
        Destroy(frostBlast, 4.0f);

        TowerController frostBlastController = frostBlast.GetComponent<TowerController>();
        frostBlastController.Activate();
    }

    public void DragMovedTo(Vector2 position) {
        // Each visible cursor follows the pointer, shifted by the x and y of the finger offset.
        if (_lightningCursour.activeInHierarchy) {
            _lightningCursour.transform.position = position + new Vector2(Constants.FingerOffset.x, Constants.FingerOffset.y);
        }

        if (_frostBlastCursour.activeInHierarchy) {
            _frostBlastCursour.transform.position = position + new Vector2(Constants.FingerOffset.x, Constants.FingerOffset.y);
        }
    }
}
