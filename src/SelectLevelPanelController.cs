using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The level-select screen: button i shows level i + 1, locked or unlocked by progress and stars.
/// </summary>
public class SelectLevelPanelController : MonoBehaviour
{
    [SerializeField] private LevelButtonController[] _levelButtons;

    void Start()
    {
        int levelFinished = GameData.GetData(DataKey.LevelFinished);
        int totalStars = GameData.GetData(DataKey.TotalStars);

        for (int i = 0; i < _levelButtons.Length; i++)
        {
            int level = i + 1;
            int starsNeeded = Constants.GetStarsNeededForLevel(level);

            // Reasons for Lock: 3 no level file yet, 2 an earlier level is not finished, 1 not
            // enough stars.
            if (Resources.Load("Levels/" + level) == null)
            {
                _levelButtons[i].Lock(level, 0, 3);
            }
            else if (level > levelFinished + 1)
            {
                _levelButtons[i].Lock(level, 0, 2);
            }
            else if (totalStars < starsNeeded)
            {
                _levelButtons[i].Lock(level, starsNeeded, 1);
            }
            else
            {
                _levelButtons[i].Unlock(level, GameData.GetData(DataKey.LevelStars, level));
            }
        }
    }

    public void LevelClicked(int level)
    {
        GameController.SelectedLevel = level;
        SceneManager.LoadScene(1);
    }
}
