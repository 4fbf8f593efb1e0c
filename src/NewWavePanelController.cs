/*
 * Shows a wave banner with the wave counter and one or two enemy portraits with their health, then
 * hides itself three seconds after the latest update. SetEnemy is the one-enemy form of
 * SetEnemies. Deactivate runs only through the timed Invoke, which names it as a string, so
 * renaming it would stop the banner from hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewWavePanelController : MonoBehaviour {
    [SerializeField] private Text _waveText;
    [SerializeField] private Text _health1Text;
    [SerializeField] private Text _health2Text;
    [SerializeField] private Image _image1;
    [SerializeField] private Image _image2;
    [SerializeField] private Sprite[] _enemySprites;
    [SerializeField] private GameObject _block1;
    [SerializeField] private GameObject _block2;

    private void Start() {
    }

    public void SetEnemy(int waveNumber, int maxWaveNumber, EnemyType type, int health) {
        SetEnemies(waveNumber, maxWaveNumber, type, health, EnemyType.none, 0);
    }

    public void SetEnemies(int waveNumber, int maxWaveNumber, EnemyType type1, int health1, EnemyType type2, int health2) {
        // Without a first enemy the call is ignored, and the banner keeps whatever it showed
        // before.
        if (type1 == EnemyType.none) {
            return;
        }

        _waveText.text = waveNumber + " / " + maxWaveNumber;
        gameObject.SetActive(true);
        // The pending hide is replaced, so the banner stays 3 seconds after the latest call.
        CancelInvoke("Deactivate");
        Invoke("Deactivate", 3);
        // A zero health also counts as no second enemy. In that case the single block is centred
        // at x 0.
        if (type2 == EnemyType.none || health2 == 0) {
            _block2.SetActive(false);
            _block1.transform.localPosition = new Vector2(0, _block1.transform.localPosition.y);
        } else {
            _block2.SetActive(true);
            // With two enemies, the blocks sit symmetrically at x -70 and x 70, and each keeps its
            // own y.
            float x = 70;
            _block1.transform.localPosition = new Vector2(-x, _block1.transform.localPosition.y);
            _block2.transform.localPosition = new Vector2(x, _block2.transform.localPosition.y);
            _health2Text.text = health2.ToString();
            _image2.sprite = _enemySprites[(int)type2 - 1];
        }

        _health1Text.text = health1.ToString();
        // Sprites are picked by the enum value minus one, so a type whose value is 1 uses the
        // first sprite.
        _image1.sprite = _enemySprites[(int)type1 - 1];
    }

    private void Deactivate() {
        gameObject.SetActive(false);
    }
}
