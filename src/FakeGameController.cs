/*
 * Runs a demo level with no economy or tower interaction. Start builds the grid and a fixed level
 * with four extra fake cells. When the builder reports LevelBuildingFinished, StartGame gives
 * every EnemySpawner this object as its delegate and begins the waves. StartNextWave sends the
 * same wave to all spawners and reschedules itself every 18 seconds, while the interface, tower
 * and enemy callbacks do nothing.
 */
using UnityEngine;

public class FakeGameController : MonoBehaviour, ILevelBuilderDelegate, IEnemyDelegate, IInterfaceControllerDelegate {

	[SerializeField] TowersHelper _towersHelper;
	
	EnemySpawner[] _enemySpawners;
	
	IWavesBuilder _waveBuilder;
	
	[SerializeField] GameObject _levelGridPrefab;
	[SerializeField] GameObject _levelBuilderPrefab;
	
    // Start is called before the first frame update
    void Start() {
		
		// Sets the normal rate so Invoke timers and deltaTime-based movement run at full speed.
		Time.timeScale = 1;
		
		GameObject levelGridObj = Instantiate(_levelGridPrefab);
		EditorGrid levelGrid = levelGridObj.GetComponent<EditorGrid>();
		
		GameObject levelBuilderObj = Instantiate(_levelBuilderPrefab);
		LevelBuilder2d levelBuilder = levelBuilderObj.GetComponent<LevelBuilder2d>();
		
		// The delegate, helper and grid are assigned before SetLevelData, which is called last.
		levelBuilder.Delegate = this;
		levelBuilder.BuildTowersHelper = _towersHelper;
		levelBuilder.LevelGrid = levelGrid;
		
		levelBuilder.SetAdditionalFakeCellsCount(4);
		
		LevelData levelData = LevelReader.GetLevelData(99);
		levelData.field = LevelAutoComplete.AutoComplete(levelData.field);
		
		
		
		levelBuilder.SetLevelData(levelData);
		
    }
	
	public void StartGame() {
		
		// Only spawners that exist at this moment are found, so any created later get no delegate
		// and no waves.
		_enemySpawners = FindObjectsOfType<EnemySpawner>();
		
		foreach (EnemySpawner enemySpawner in _enemySpawners) {
			enemySpawner.SetEnemyDelegate(this);
			enemySpawner.RemoveArrow();
		}
		
		_waveBuilder = new WavesBuilder(1);
		
		// The spawners start (and can take a wave) only after this frame's Start calls.
		Invoke("StartNextWave", 0f);
		
	}
	
	public void SelectTower(ITower tower, bool firstTime) {
	}
	
	public bool PreviewTower(int type) {
		return false;
	}
	
	public void BuyTower() {
	}
	
	void ChangeGold(int value) {
	}
    
    //IEnemyDelegate
    
    public void EnemyGone(int damage) {
    }
    
    public void EnemyDead(Vector3 position, int price) {
    }

	void StartNextWave() {
    	
    	// Resets this static counter on TowerController at the start of every wave.
    	TowerController.sShotsWithSoundWhileLastMoment = 0;
    	
    	if (_enemySpawners != null) {
    	
    		// Always asks for wave 1, so every wave is identical.
    		Wave currentWave = _waveBuilder.CreateWave(1);
    	
    		foreach (EnemySpawner enemySpawner in _enemySpawners) {
	    		enemySpawner.SetWave(currentWave, 1.0f);
    		}
    		// Reschedules without a stop condition, so waves repeat for as long as this object
    		// stays active.
    		Invoke("StartNextWave", 18.0f);
    	}
    	
    }
    
    public int ChangeSpeed() {
	    return 0;
    }

	public int GetGold() {
		return 0;
	}
	
	public void UpgradeTower() {
	}
	
	public void SellTower() {
	}
	
	public void DeselectTower() {
	}
	
	public void PauseGame(bool pause) {
	}
	
	public void MainMenuClicked() {
	}
	
	public void NextLevelClicked() {
	}
	
	public void RestartGame() {
	}
    
    //LevelBuilder2d
    public void LevelBuildingFinished() {
    	StartGame();
    }
    
    public void TowerWasBuilt(ITower tower, Vector2Int gridPosition) {
    }
    
    public void TowerDragStarted(int type) {
    }
    
    public void TowerDragEnded(int type) {
    }
    
}
