/*
 * Runs one level of a tower-defence match. Start reads the level data for the static
 * SelectedLevel, creates the grid and level builder, builds the level, wires the enemy spawners
 * and the camera, and may show one-off developer screens. When the builder reports
 * LevelBuildingFinished, StartGame sets tutorial hints, tower unlocks, gold and lives, and then
 * waits: the first bought or upgraded tower schedules StartFirstWave, and StartNextWave then
 * reschedules itself through Invoke until the last wave is cleared and the win screen shows a star
 * rating. Grid clicks, interface buttons and enemy events all arrive through the delegate
 * interfaces and share _gameObjectsGrid, _selectedTower, _towerTypeToBuild and _gold. Restarting
 * or moving to the next level reloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameController : MonoBehaviour, ILevelBuilderDelegate, IEnemyDelegate, IInterfaceControllerDelegate, ILevelGridDelegate
{
    /// <summary>
    /// Static, so it survives scene reloads; NextLevelClicked sets it before reloading, and every
    /// level-specific branch in this class reads it.
    /// </summary>
    public static int SelectedLevel = 1;

    /// <summary>
    /// Speed levels cycle through 1..MAX_SPEED_LEVEL; ChangeSpeed and PauseGame turn the level into
    /// a time scale.
    /// </summary>
    const int MAX_SPEED_LEVEL = 2;
    /// <summary>
    /// Chance, compared against Random.value, of showing an interstitial after a win or a loss on
    /// level 3 or later.
    /// </summary>
    static float s_AdChance = 0.3f;

    [SerializeField] GameObject _levelGridPrefab;
    [SerializeField] private TowersHelper _towersHelper;
    [SerializeField] GameObject _levelBuilderPrefab;
    [SerializeField] private GameObject _developerRateUsScreen;
    [SerializeField] private GameObject _developerCommunityJoinScreen;
    [SerializeField] private MoveByDrag _moveByDragCamera;
    [SerializeField] private GameObject _highlightCell;
    [Header("Build mode setting")]
    [SerializeField] private BuildMode _buildMode;
    /// <summary>
    /// Start hands these cursor transforms to the grid and then clears the fields, so afterwards
    /// only the grid refers to them.
    /// </summary>
    [SerializeField] private Transform _cursorTransform;
    [SerializeField] private Transform _towerTransform;
    [SerializeField] private Transform _cursorRangeTransform;

    /// <summary>
    /// TowerTypes.None means no tower is being previewed or dragged; DeselectTower resets the field
    /// to it.
    /// </summary>
    private TowerTypes _towerTypeToBuild;
    private int _gold, _lives;
    private int _currentWave, _maxWave;
    private int _gameSpeedLevel = 1;
    private ITower _selectedTower;
    /// <summary>
    /// The cell picked in ClickOnCellAndChoose mode; PreviewTower places its preview tower here.
    /// </summary>
    private Vector2Int _selectedGridCellPosition;
    private EnemySpawner[] _enemySpawners;
    private InterfaceController _interfaceController;
    private IWavesBuilder _waveBuilder;
    private SoundController _soundController;
    private AdMobHelper _admobHelper;

    private EditorGrid _gridController;
    private LevelBuilder2d _builder;
    private SpecialAbilitiesController _specialAbilitiesController;

    /// <summary>
    /// Occupancy grid, allocated from the field's row and column counts and indexed with
    /// gridPosition.x first. A tower that spans several cells is stored in each of them, and null
    /// marks a free cell.
    /// </summary>
    private ITower[,] _gameObjectsGrid;

    /// <summary>
    /// Set to true only in StartFirstWave. Before that, builds and upgrades reschedule the first
    /// wave, and on level 5 killing the pre-placed enemies starts it.
    /// </summary>
    private bool _gameStarted;
    /// <summary>
    /// Enemies still to be killed or to escape. Each wave adds its count and each dead or escaped
    /// enemy subtracts one, and reaching zero ends the wave early.
    /// </summary>
    private int _enemiesToKillToStartNewWave;

    private int _totalStars;
    /// <summary>
    /// Highest tower level that can be reached by upgrading. SetupTowers derives it from the level
    /// number, and level 5 holds it at 1 until its waves start.
    /// </summary>
    private int _towerUpgradeLevelOpened;
    /// <summary>
    /// Tutorial stage: 1 on level 1, 2 on level 2, 3 on level 5 and 0 otherwise. The hint logic
    /// reacts to stages 1 and 2, and StartFirstWave resets the stage to 0.
    /// </summary>
    private int _tutorialState;

    //Multipath
    private int _currentPathNumber;

    /// <summary>
    /// Limits the pause interstitial to one attempt per scene load.
    /// </summary>
    private bool _pauseAdWasShowed;

    private void Start()
    { 
        LevelData data = LevelReader.GetLevelData(SelectedLevel); 
        // Width comes from the first row's cell count and height from the number of rows, so every
        // row is taken to be as long as the first.
        Vector2Int size = new Vector2Int(data.field[0].cells.Length,data.field.Length);

        _gameObjectsGrid = new ITower[size.y, size.x];

        // Time.timeScale is global and outlives scene loads, so a level reloaded after a loss or a
        // pause would otherwise start frozen.
        Time.timeScale = 1f;

        GameObject gridObj = Instantiate(_levelGridPrefab);
        _gridController = gridObj.GetComponent<EditorGrid>();
        _gridController.SetDelegate(this);

        if (_cursorTransform != null)
        {
            _gridController.SetCursorTransform(_cursorTransform);
            _cursorTransform = null;
        }

        if (_towerTransform != null)
        {
            _gridController.SetTowerCursorTransform(_towerTransform);
            _towerTransform = null;
        }

        if (_cursorRangeTransform != null)
        {
            _gridController.SetCursorRangeTransform(_cursorRangeTransform);
            _cursorRangeTransform = null;
        }

        _specialAbilitiesController = FindObjectOfType<SpecialAbilitiesController>();
        _specialAbilitiesController.SetObjectToDisableWhileDraggingAbility(_gridController);

        GameObject levelBuilderObj = Instantiate(_levelBuilderPrefab);
        _builder = levelBuilderObj.GetComponent<LevelBuilder2d>();
        _builder.Delegate = this;
        _builder.BuildTowersHelper = _towersHelper;
        _builder.SetAdditionalFakeCellsCount(0);
        _builder.LevelGrid = _gridController;

        data.field = LevelAutoComplete.AutoComplete(data.field);

        // Builder callbacks come back through the delegate set above: TowerWasBuilt records
        // pre-placed towers, and LevelBuildingFinished calls StartGame.
        _builder.BuildLevel(data, null, null);
        // Spawners are collected after BuildLevel. The camera below starts on the first spawner,
        // so the level needs at least one.
        _enemySpawners = FindObjectsOfType<EnemySpawner>();

        foreach (EnemySpawner spawner in _enemySpawners)
        {
            spawner.SetEnemyDelegate(this);
        }

        _moveByDragCamera.transform.position = new Vector3(_enemySpawners[0].transform.position.x,
                                                               _enemySpawners[0].transform.position.y,
                                                               _moveByDragCamera.transform.position.z);

        // Bounds are centred on the origin and extend half the field size each way, using integer
        // division; a 15x9 field gives (-7,-4) to (7,4).
        _moveByDragCamera.SetBounds(new Vector2(-size.x / 2, -size.y / 2), new Vector2(size.x / 2, size.y / 2));

        // The ad helper is looked up only when NoAd is not 1. Every interstitial call first checks
        // _admobHelper for null, so this flag turns all of them off.
        if (GameData.GetData(DataKey.NoAd) != 1)
        {
            _admobHelper = GameObject.Find("AdMobHelper").GetComponent<AdMobHelper>();
        }

        int levelFinished = GameData.GetData(DataKey.LevelFinished);
        bool tenLevelsFinished = levelFinished >= 10;
        bool showRateUs = GameData.GetData(DataKey.DeveloperRateUsShowed) == 0;

        // The rate-us screen appears once after 10 finished levels. The community screen needs a
        // Russian system language and 30 finished levels, and it is only considered on loads where
        // rate-us is not shown. Each screen stores a flag of 1 so it is shown only once.
        if (tenLevelsFinished)
        {
            if (showRateUs)
            {
                _developerRateUsScreen.SetActive(true);
                GameData.SetData(DataKey.DeveloperRateUsShowed, 1);
            }
            else if (Application.systemLanguage == SystemLanguage.Russian)
            {
                bool thirtyLevelsFinished = levelFinished >= 30;
                bool showCommunity = GameData.GetData(DataKey.DeveloperCommunityJoinShowed) == 0;

                if (thirtyLevelsFinished && showCommunity)
                {
                    _developerCommunityJoinScreen.SetActive(true);
                    GameData.SetData(DataKey.DeveloperCommunityJoinShowed, 1);
                }
            }
        }

     
    }

    public void StartGame()
    {
        _soundController = FindObjectOfType<SoundController>();

        _interfaceController = FindObjectOfType<InterfaceController>();
        _interfaceController.SetDelegate(this);

        // Tower unlocks are set before the tutorial branches. Level 5 then overrides them with
        // SetTowerOpened(0) further down until its waves begin.
        SetupTowers();

        // Levels 1, 2 and 5 are tutorials: the tutorial state picks which hints follow the
        // player's clicks.
        if (SelectedLevel == 2)
        {
            _tutorialState = 2;
            _interfaceController.ShowHintNumber(3);
        }
        else if (SelectedLevel == 5)
        {
            _tutorialState = 3;
            _interfaceController.ShowHintNumber(5);

        }
        else
        {
            // Level 1 gets tutorial stage 1 and every other level stage 0; both start with hint 0.
            _tutorialState = SelectedLevel == 1 ? 1 : 0;
            _interfaceController.ShowHintNumber(0);
        }

        _waveBuilder = new WavesBuilder(SelectedLevel);

        // ResetValues reads the wave count from _waveBuilder, so the builder must be created
        // first.
        ResetValues();

        SetupInterfaceWavesPanel();

        AnalyticsHelper.LevelStart(SelectedLevel);

        // Level 5 begins with enemies already on the map. Each one is wired to this controller and
        // counted, so killing all of them, not a build, starts the waves. Until then lightning is
        // free, no towers are offered and upgrades are capped at level 1.
        if (SelectedLevel == 5)
        {
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Enemy");

            foreach (GameObject go in gos)
            {
                go.GetComponent<EnemyController>().SetDelegate(this);
            }

            _enemiesToKillToStartNewWave = gos.Length;
            _specialAbilitiesController.SetLightningPrice(0);
            _interfaceController.SetTowerOpened(0);
            _towerUpgradeLevelOpened = 1;
        }
        else
        {
            SetupTowers();
        }
    }

    /// <summary>
    /// Maps the level number to the number of tower buttons opened and the upgrade cap. Worked
    /// values: level 1 gets 2 towers, level 2 gets 0 (its first build opens 2), level 3 gets 3,
    /// levels 4–6 get 4, levels 7–9 get 5, and level 10 or above keeps 7.
    /// </summary>
    private void SetupTowers()
    {
        int towersOpened = 7;

        if (SelectedLevel == 2)
        {
            towersOpened = 0;
        }
        else if (SelectedLevel < 3)
        {
            towersOpened = 2;
        }
        else if (SelectedLevel < 4)
        {
            towersOpened = 3;
        }
        else if (SelectedLevel <= 6)
        {
            towersOpened = 4;
        }
        else if (SelectedLevel < 10)
        {
            towersOpened = 5;
        }
        else if (SelectedLevel < 10)
        {
            towersOpened = 6;
        }

        _interfaceController.SetTowerOpened(towersOpened);

        // Upgrade cap: level 1 allows tower level 1, levels 2–9 allow level 2, and later levels
        // allow level 3.
        if (SelectedLevel <= 1)
        {
            _towerUpgradeLevelOpened = 1;
        }
        else if (SelectedLevel <= 9)
        {
            _towerUpgradeLevelOpened = 2;
        }
        else
        {
            _towerUpgradeLevelOpened = 3;
        }
    }

    private void ResetValues()
    {
        _totalStars = GameData.GetData(DataKey.TotalStars);

        // Every level starts with 20 lives. The star rating in StartNextWave and the pause-ad
        // check both compare against this 20.
        _lives = 20;
        _gold = Constants.GetStartGold(SelectedLevel);
        _currentWave = 0;
        _maxWave = _waveBuilder.GetWavesCount();
        _gameStarted = false;

        _interfaceController.SetGold(_gold);
        _interfaceController.SetLives(_lives);
    }

    private void SelectTower(ITower tower)
    {
        tower.SetSelected(true);

        _selectedTower = tower;

        // In the level 2 upgrade tutorial, selecting an existing tower moves the hint on to number
        // 4.
        if (_tutorialState == 2)
        {
            _interfaceController.ShowHintNumber(4);
        }
    }

    private void CheckGameStartedAndInvokeFirstWaveAndHideHints()
    {
        // Only the first build or upgrade starts the waves, after a 0.5 s delay; _gameStarted
        // turns true only when StartFirstWave runs, so a pending start is replaced rather than
        // doubled by builds in between.
        if (!_gameStarted)
        {
            _interfaceController.RemoveHintAboutStartGame();

            // On level 2, the first build or upgrade opens two tower buttons and refreshes the
            // gold display.
            if (SelectedLevel == 2)
            {
                _interfaceController.SetTowerOpened(2);
                _interfaceController.SetGold(_gold);
            }

            CancelInvoke("StartFirstWave");
            Invoke("StartFirstWave", 0.5f);
        }
    }

    private void StartFirstWave()
    {
        foreach (EnemySpawner spawner in _enemySpawners)
        {
            spawner.RemoveArrow();
        }

        _gameStarted = true;

        if (_tutorialState != 0)
        {
            _tutorialState = 0;
        }

        // Lightning costs 25 once waves run; level 5 had it at 0 during its pre-placed enemies.
        _specialAbilitiesController.SetLightningPrice(25);
        StartNextWave();

        // Level 5 gets its normal tower unlocks only now, after its opening fight.
        if (SelectedLevel == 5)
        {
            SetupTowers();
            _interfaceController.SetGold(_gold);
        }
    }

    /// <summary>
    /// Returns true when this call bought a tower. A second click on the type already previewed
    /// buys it. Picking a different type destroys the unbought preview and places a new inactive
    /// level-1 tower at _selectedGridCellPosition. That preview is added to the grid, so its cells
    /// count as occupied.
    /// </summary>
    public bool PreviewTower(int type)
    {
        if (_selectedTower != null)
        {
            if ((int)_towerTypeToBuild == type)
            {
                BuyTower();
                return true;
            }

            RemoveTowerFromTowersArray(_selectedTower);
            _selectedTower.Destroy();
        }

        _towerTypeToBuild = (TowerTypes)type;
        _selectedTower = _builder.AddTower(_towerTypeToBuild, 1, _selectedGridCellPosition, false);

        _selectedTower.SetSelected(true);
        AddTowerToTowersArray(_selectedTower, _selectedGridCellPosition);

         _interfaceController.HighlightTowerButton(type);

        return false;
    }

    public void BuyTower()
    {
        // Only a balance that covers the price buys; otherwise the unbought preview is removed.
        int price = TowersHelper.GetPrice(_towerTypeToBuild, 1);
        if (price > _gold)
        {
            DeselectTower();
            return;
        }

        // The price is taken as soon as the balance covers it.
        ChangeGold(-price);

        if (_selectedTower != null)
        {
            // Activate turns the preview into a working tower. Its grid entry from PreviewTower is
            // kept, and activation is what DeselectTower and GridClicked use to tell it apart from
            // a preview.
            _selectedTower.Activate();
            _selectedTower.SetSelected(false);
            _selectedTower = null;

            _soundController.PlayTowerBuild();
            CheckGameStartedAndInvokeFirstWaveAndHideHints();
        }   
    }

    private void ChangeGold(int value)
    {
        _gold += value;
        _interfaceController.SetGold(_gold);
    }

    public void EnemyGone(int damage)
    {
        _soundController.PlayEnemyEnd();
        _lives -= damage;
        _interfaceController.SetLives(_lives);

        // Setting the time scale to 0 also holds back any pending Invoke, such as the next wave,
        // because Invoke runs on scaled time. A killing blow is therefore not counted in
        // DecreaseEnemiesCount.
        if (_lives <= 0)
        {
            Time.timeScale = 0;
            _interfaceController.ShowLooseScreen();

            if (_admobHelper != null && SelectedLevel >= 3 && Random.value <= s_AdChance)
            {
                _admobHelper.ShowInterstitial();
            }
        }
        else
        {
            DecreaseEnemiesCount();
        }
    }
    public void EnemyDead(Vector3 position, int price)
    {
        ChangeGold(price);
        DecreaseEnemiesCount();

        // Gold goes up before the count drops, so a kill that ends a wave is already paid when
        // WaveEnded runs.
        _specialAbilitiesController.TryDropChanceAndDropItem(position);
    }

    private void DecreaseEnemiesCount()
    {
        _enemiesToKillToStartNewWave--;

        // When the count reaches zero on level 5 before the start, it means the pre-placed enemies
        // are gone: hint 6 shows and the first wave starts 3.5 s later. Any other zero ends the
        // current wave.
        if (_enemiesToKillToStartNewWave <= 0)
        {
            if (SelectedLevel == 5 && !_gameStarted)
            {
                _specialAbilitiesController.SetLightningPrice(25);
                _interfaceController.ShowHintNumber(6);
                Invoke("StartFirstWave", 3.5f);
                Invoke("RemoveHintsAboutStartGame", 3.5f);
            }
            else
            {
                WaveEnded();
            }
        }
        else
        {
            // While pre-placed level 5 enemies remain, every kill hides the start hint again.
            if (SelectedLevel == 5 && !_gameStarted)
            {
                _interfaceController.HideHintAboutStartGame();
            }
        }
    }

    private void RemoveHintsAboutStartGame()
    {
        _interfaceController.RemoveHintAboutStartGame();
    }

    public void WaveEnded()
    {
        // Cancelling first means this 1 s start replaces the regular wave timer, so clearing a
        // wave brings the next one early.
        CancelInvoke("StartNextWave");
        Invoke("StartNextWave", 1);
    }

    private void SetupInterfaceWavesPanel()
    {
        _interfaceController.SetWave(0, _maxWave, 0, EnemyType.Normal, 0, EnemyType.Normal);
    }

    private void StartNextWave()
    {

        // Resets TowerController's static shot counter at the start of every wave.
        TowerController.sShotsWithSoundWhileLastMoment = 0;

        _currentWave++;

        // Passing _maxWave is the win condition. That branch is reached only through WaveEnded
        // once the last wave's enemies are gone, because the last wave schedules no timer.
        if (_currentWave <= _maxWave)
        {
            Wave wave = _waveBuilder.CreateWave(_currentWave);

            // Added rather than assigned, because a timed wave can arrive while enemies from the
            // previous one are still alive.
            _enemiesToKillToStartNewWave += wave.enemiesCount;

            // A single spawner receives every wave. With several, waves rotate: with 3 spawners,
            // waves 1, 2, 3 and 4 go to spawners 0, 1, 2 and 0.
            if (_enemySpawners.Length == 1)
            {
                foreach (EnemySpawner spawner in _enemySpawners)
                {
                    spawner.SetWave(wave, 1);
                }
            }
            else
            {
                _enemySpawners[_currentPathNumber].SetWave(wave, 1);
                _currentPathNumber++;

                if (_currentPathNumber >= _enemySpawners.Length)
                {
                    _currentPathNumber = 0;
                }
            }

            int currentWaveHealh = wave.enemyHealth;

            int currentWaveToShow = 0;
            int currentWaveSubPower = 0;

            EnemyType type = EnemyType.Normal;
            EnemyType subType = EnemyType.Normal;

            // Chooses the main and secondary enemy types shown in the interface. Normal and any
            // unlisted type keep Normal/Normal, NormalAndFast shows Normal with a Fast sub-type,
            // and Boss shows Boss with Strong.
            switch (wave.type)
            {
                case WaveType.Normal:
                    break;
                case WaveType.Fast:
                    type = EnemyType.Fast;
                    break;

                case WaveType.SlowResist:
                    type = EnemyType.SlowResist;
                    break;

                case WaveType.Slow:
                    type = EnemyType.Slow;
                    break;

                case WaveType.NormalAndFast:
                    subType = EnemyType.Fast;
                    break;

                case WaveType.Boss:
                    type = EnemyType.Boss;

                    subType = EnemyType.Strong;
                    break;
            }

            // The displayed power is the wave health times the type multiplier, truncated to an
            // int; with health 100 and a multiplier of 1.5 it shows 150.
            currentWaveToShow = (int)(currentWaveHealh * Constants.GetEnemyHealthMultipler(type, wave.defaultEnemiesCount));

            // The sub-power stays 0 when the wave has no secondary type.
            if (subType != EnemyType.Normal)
            {
                currentWaveSubPower = (int)(currentWaveHealh * Constants.GetEnemyHealthMultipler(subType, wave.defaultEnemiesCount));
            }

            

            _interfaceController.SetWave(_currentWave, _maxWave,
                                        currentWaveToShow, type,
                                        currentWaveSubPower, subType);

            // Lightning damage follows the raw wave health, not the displayed power.
            _specialAbilitiesController.SetLightningDamage(currentWaveHealh);


            // Every wave resets the timer. The next wave comes after 30 divided by the wave-type
            // speed multiplier seconds, so a multiplier of 2 gives 15 s, unless the wave is
            // cleared sooner.
            CancelInvoke("StartNextWave");

            if (_currentWave < _maxWave)
            {
                Invoke("StartNextWave", 30 / Constants.GetWaveSpeedMultipler(wave.type));
            }


        }
        else
        {
            Time.timeScale = 1;
            int starsCount = 1;

            // Stars: 19 or more lives give 3, 10 to 18 give 2 and fewer give 1; finishing with 15
            // lives earns 2.
            if (_lives >= 20 - 1)
            {
                starsCount = 3;
            }
            else if (_lives >= 20 - 10)
            {
                starsCount = 2;
            }

            AnalyticsHelper.LevelComplete(SelectedLevel, _lives, _gold);
            // Both setters only raise stored values, so replaying a level with fewer stars never
            // lowers progress.
            GameData.SetData(DataKey.LevelFinished, SelectedLevel);
            GameData.SetData(DataKey.LevelStars, SelectedLevel, starsCount);
            _interfaceController.ShowWinScreen(starsCount, SelectedLevel);

            if (_admobHelper != null && SelectedLevel >= 3 && Random.value <= s_AdChance)
            {
                _admobHelper.ShowInterstitial();
            }
        }
    }
   
    public int ChangeSpeed()
    {
        // Cycles the level 1→2→1, giving a time scale of 1 at level 1 and 4 at level 2.
        _gameSpeedLevel = _gameSpeedLevel % MAX_SPEED_LEVEL + 1;

        Time.timeScale = 1f + 3 * (_gameSpeedLevel - 1);

        return _gameSpeedLevel;
    }

    public int GetGold()
    {
        return _gold;
    }

    public void UpgradeTower()
    {
        if (_selectedTower == null)
        {
            return;
        }

        // A price of 0 is taken to mean no further level. The upgrade also requires the current
        // level to be below the cap.
        int upgradePrice = TowersHelper.GetPrice(_selectedTower.GetTowerType(), _selectedTower.GetLevel() + 1);

        if (upgradePrice != 0 && upgradePrice <= _gold && _selectedTower.GetLevel() < _towerUpgradeLevelOpened)
        {
            ChangeGold(-upgradePrice);

            _selectedTower.SetSelected(false);
            // Selection is switched off around Upgrade and back on afterwards, so the selected
            // state is shown again for the upgraded tower.
            _selectedTower.Upgrade(0);
            _selectedTower.SetSelected(true);

            // This is the level after the one just bought, so the panel shows the next upgrade
            // price, or -1 at the cap. With a cap of 2 and a tower going from 1 to 2, newLevel is
            // 3 and the panel shows -1.
            int newLevel = _selectedTower.GetLevel() + 1;

            float damage = _selectedTower.GetAttackDamage();
            float delay = _selectedTower.GetAttackDelay();
            float slowRatio = _selectedTower.GetSlowRatio();
            int sellPrice = TowersHelper.GetSellPrice(_selectedTower.GetTowerType(), _selectedTower.GetLevel());

            if (newLevel <= _towerUpgradeLevelOpened)
            {
                upgradePrice = TowersHelper.GetPrice(_selectedTower.GetTowerType(), newLevel);
            }
            else
            {
                upgradePrice = -1;
            }

            _interfaceController.ShowCurrentTowerPanelWithUpgradePrice(upgradePrice, sellPrice, damage, delay, slowRatio);

            // An upgrade completes the level 2 tutorial.
            if(_tutorialState == 2)
            {
                _tutorialState = 0;
            }

            CheckGameStartedAndInvokeFirstWaveAndHideHints();
        }
    }

    public void SellTower()
    {
        // Selling is blocked during the level 2 upgrade tutorial.
        if(_tutorialState == 2) { return; }

        ChangeGold(TowersHelper.GetSellPrice(_selectedTower.GetTowerType(), _selectedTower.GetLevel()));
        // The tower is cleared from the grid before it is destroyed, so no cell keeps a reference
        // to it.
        RemoveTowerFromTowersArray(_selectedTower);

        _selectedTower.Destroy();
        _selectedTower = null;

        DeselectTower();
    }
    
    public void DeselectTower()
    {
        _towerTypeToBuild = TowerTypes.None;

        _highlightCell.SetActive(false);
        if (_selectedTower != null)
        {
            // A bought tower is only unselected. An unbought preview is removed from the grid and
            // destroyed, which frees its cell again.
            if (_selectedTower.IsActivated())
            {
                _selectedTower.SetSelected(false);
                if (_tutorialState == 2)
                {
                    _interfaceController.ShowHintNumber(3);
                }
            }
            else
            {
                RemoveTowerFromTowersArray(_selectedTower);
                _selectedTower.Destroy();
                if(_tutorialState == 1)
                {
                    _interfaceController.ShowHintNumber(1);
                }
            }

            _selectedTower = null;
        }

        _interfaceController.HideCurrentTowerPanel();
        // The tower panel always closes, and the towers panel is shown only in DragFromUI mode.
        _interfaceController.ShowTowersPanel(_buildMode == BuildMode.DragFromUI);
    }

    #region Towers array
    /// <summary>
    /// Stores the tower in every cell of its footprint, counting down from arrayIndex on both axes.
    /// A 2x2 tower at (5,3) fills (5,3), (5,2), (4,3) and (4,2).
    /// </summary>
    private void AddTowerToTowersArray(ITower tower, Vector2Int arrayIndex)
    {
        Debug.Log("tower built at" + arrayIndex);
        Vector2Int towerSize = TowersHelper.GetSize(tower.GetTowerType());

        for (int row = 0; row < towerSize.y; row++)
        {
            for (int col = 0; col < towerSize.x; col++)
            {
                _gameObjectsGrid[arrayIndex.x - row, arrayIndex.y - col] = tower;
            }
        }
    }

    /// <summary>
    /// Scans the whole grid and clears every cell that holds this reference, so a footprint of any
    /// size is freed without knowing its anchor cell.
    /// </summary>
    private void RemoveTowerFromTowersArray(ITower towerToRemove)
    {
        int rows = _gameObjectsGrid.GetLength(0);
        int cols = _gameObjectsGrid.GetLength(1);

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                ITower tower = _gameObjectsGrid[i, j];
                if (towerToRemove == tower)
                {
                    _gameObjectsGrid[i, j] = null;
                }
            }
        }
    }
    #endregion

    private void CheckPauseAdToShow()
    {
        // Attempted only after the player has lost at least one life, once per scene load. The
        // flag is set even when no ad can show.
        if (!_pauseAdWasShowed && _lives < 20)
        {
            _pauseAdWasShowed = true;
            if (_admobHelper != null && SelectedLevel >= 3)
            {
                _admobHelper.ShowInterstitial();
            }
        }
    }

    public void PauseGame(bool pause)
    {
        if (pause)
        {
            Time.timeScale = 0;
            CheckPauseAdToShow();
        }
        else
        {
            // Resuming uses the same formula as ChangeSpeed, restoring 1x or 4x.
            Time.timeScale = 1 + 3 * (_gameSpeedLevel - 1);
        }

    }

    

    public void MainMenuClicked()
    {
        // Leaving for the menu is reported to analytics as a failed level.
        AnalyticsHelper.LevelFail(SelectedLevel, _currentWave, _lives);
        GoMainMenu();
    }

    public void NextLevelClicked()
    {
        int nextLevel = SelectedLevel + 1;

        // After level 9 the player always returns to level select. Otherwise the next level loads
        // only if the cached total stars meet its requirement; that total is recomputed after a
        // new star record.
        if (nextLevel > 9)
        {
            MainMenuController.s_ShouldOpenLevelSelect = true;
            GoMainMenu();
        }
        else
        {
            bool nextLevelAvailable = Constants.GetStarsNeededForLevel(nextLevel) <= GameData.GetData(DataKey.TotalStars);

            if (nextLevelAvailable)
            {
                SelectedLevel = nextLevel;
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            else
            {
                MainMenuController.s_ShouldOpenLevelSelect = true;
                GoMainMenu();
            }      
        }       
    }

    private void GoMainMenu()
    {
        // Scene build index 0 is treated as the main menu.
        SceneManager.LoadScene(0);
    }

    public void RestartGame()
    {
        AnalyticsHelper.LevelFail(SelectedLevel, _currentWave, _lives);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    #region ILevelGridDelegate    
    /// <summary>
    /// Handles a click on a grid cell in either build mode. In ClickOnCellAndChoose mode, a
    /// buildable block or a block type in the enum range TowerSimple1..TowerSniper3 counts as a
    /// valid target; any other block only deselects.
    /// </summary>
    public void GridClicked(Vector3 cellPosition, Vector3 clickPosition, Vector2Int gridPosition, BlockType type)
    {
        if(_buildMode == BuildMode.ClickOnCellAndChoose)
        {
            if (LevelAutoComplete.IsPlaceToBuild((int)type) ||
               (type >= BlockType.TowerSimple1 && type <= BlockType.TowerSniper3))
            {
                ITower tower = _gameObjectsGrid[gridPosition.x, gridPosition.y];
                if (tower != null && tower.IsGameObjectActive())
                {
                    // Clicking a bought tower selects it and shows its panel, with -1 as the
                    // upgrade price at the cap; clicking it again deselects it. Clicking an
                    // unbought preview calls PreviewTower with its own type, which buys it.
                    if (tower.IsActivated())
                    {
                        if (tower != _selectedTower)
                        {
                            DeselectTower();
                            int newLevel = tower.GetLevel() + 1;
                            int upgradePrice;

                            if (newLevel <= _towerUpgradeLevelOpened)
                            {
                                upgradePrice = TowersHelper.GetPrice(tower.GetTowerType(), newLevel);
                            }
                            else
                            {
                                upgradePrice = -1;
                            }

                            _interfaceController.ShowCurrentTowerPanelWithUpgradePrice((Vector2)cellPosition, upgradePrice,
                                TowersHelper.GetSellPrice(tower.GetTowerType(), tower.GetLevel()),
                                tower.GetAttackDamage(), tower.GetAttackDelay(), tower.GetSlowRatio());
                            // Selection happens after DeselectTower, which would otherwise clear
                            // _selectedTower again.
                            SelectTower(_gameObjectsGrid[gridPosition.x, gridPosition.y]);


                            HighlighTower(tower);
                        }
                        else
                        {
                            DeselectTower();
                        }
                    }
                    else
                    {
                        bool bought = PreviewTower((int)tower.GetTowerType());
                        if (bought)
                        {
                            _interfaceController.ShowTowersPanel(false);
                        }
                    }
                }
                else
                {
                    DeselectTower();

                    // An empty cell opens the towers panel, remembers the cell for PreviewTower
                    // and highlights it. During the level 2 tutorial, empty cells are ignored.
                    if (_tutorialState != 2)
                    {
                        _interfaceController.ShowTowersPanel((Vector2)cellPosition);
                        _selectedGridCellPosition = gridPosition;
                        _highlightCell.transform.position = cellPosition;
                        _highlightCell.SetActive(true);

                        if (_tutorialState == 1)
                        {
                            _interfaceController.ShowHintNumber(2);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                DeselectTower();
            }
        }
        else
        {
            //DragFromUI
            ITower tower = _gameObjectsGrid[gridPosition.x, gridPosition.y];
            
            //Use only UI state of game
            if(_towerTypeToBuild != TowerTypes.None)
            {
                // Dropping a dragged type on an empty cell builds it at once: the tower is
                // activated, recorded in the grid, the drag state is cleared and camera dragging
                // is restored. Dropping it on an occupied cell cancels the drag.
                if(tower ==null)
                {
                    ChangeGold(-TowersHelper.GetPrice(_towerTypeToBuild, 1));

                    _selectedTower = _builder.AddTower(_towerTypeToBuild, 1, gridPosition, false);
                    _selectedTower.Activate();
                    AddTowerToTowersArray(_selectedTower, gridPosition);
                    _selectedTower = null;

                    _soundController.PlayTowerBuild();
                    _towerTypeToBuild = TowerTypes.None;
                    _gridController.SetCursorActive(false);
                    _moveByDragCamera.SetActive(true);

                    CheckGameStartedAndInvokeFirstWaveAndHideHints();
                }
                else
                {
                    GridClickedOutside();
                }
            }
            else if (tower != null && tower.IsGameObjectActive())
            {
                // Without a drag, a bought tower's selection is toggled, and an unbought tower is
                // left as it is.
                if (tower.IsActivated())
                {
                    if (tower != _selectedTower)
                    {                
                        DeselectTower();
                        SelectTower(_gameObjectsGrid[gridPosition.x, gridPosition.y]);                        
                        HighlighTower(tower);
                        int newLevel = tower.GetLevel() + 1;
                        int upgradePrice;

                        if (newLevel <= _towerUpgradeLevelOpened)
                        {
                            upgradePrice = TowersHelper.GetPrice(tower.GetTowerType(), newLevel);
                        }
                        else
                        {
                            upgradePrice = -1;
                        }

                        _interfaceController.ShowCurrentTowerPanelWithUpgradePrice((Vector2)cellPosition, upgradePrice,
                            TowersHelper.GetSellPrice(tower.GetTowerType(), tower.GetLevel()),
                            tower.GetAttackDamage(), tower.GetAttackDelay(), tower.GetSlowRatio());
                    }
                    else
                    {  
                        _gridController.SetCursorActive(false);
                        DeselectTower();
                    }
                }
            }
            else
            {
                _gridController.SetCursorActive(false);
                DeselectTower();
            }
        }
    }

    public void GridClickedOutside()
    {
        DeselectTower();
        _gridController.SetCursorActive(false);
        _moveByDragCamera.SetActive(true);
    }

    public bool IsCellEmpty(Vector2Int gridPosition)
    {
        // Any stored tower, including an unbought preview, makes the cell count as occupied.
        return _gameObjectsGrid[gridPosition.x, gridPosition.y] == null; 
    }

    #endregion

    private void HighlighTower(ITower tower)
    {
        Vector2 place = TowersHelper.GetSize(tower.GetTowerType());

        _highlightCell.transform.position = tower.GetPosition();
        _highlightCell.SetActive(true);
        LineRenderer line = _highlightCell.GetComponent<LineRenderer>();

        // Moves the highlight onto the tower and draws a rectangle the size of its footprint
        // around that point. A 2x1 tower gives the corners (-1,0.5), (1,0.5), (1,-0.5) and
        // (-1,-0.5).
        line.SetPositions(new Vector3[] { new Vector3(-place.x / 2, place.y / 2, 0),
                                        new Vector3(place.x / 2, place.y / 2, 0),
                                        new Vector3(place.x / 2, -place.y / 2, 0),
                                        new Vector3(-place.x / 2, -place.y / 2, 0)});
    }

    #region Builder Delegate
    public void TowerWasBuilt(ITower tower, Vector2Int gridPosition)
    {
        // Records towers the builder places while building the level, so they occupy the grid like
        // bought ones.
        AddTowerToTowersArray(tower, gridPosition);
    }
    public void LevelBuildingFinished()
    {
        StartGame();
    }

    #endregion

    #region BuildMode.DragFromUI
    public void TowerDragStarted(int type)
    {

        _towerTypeToBuild = (TowerTypes)type;
        // Takes the sprite from the prefab's own SpriteRenderer, or else from one in its children.
        GameObject towerPrefab = _towersHelper.GetTowerPrefab(_towerTypeToBuild);
        SpriteRenderer sr = towerPrefab.GetComponent<SpriteRenderer>();
        if(sr == null)
        {
            sr = towerPrefab.GetComponentInChildren<SpriteRenderer>();
        }

        Sprite sprite = sr.sprite;

        _gridController.SetCursorActive(true);
        _gridController.SetCursorSizeAndRange(TowersHelper.GetSize(_towerTypeToBuild), TowersHelper.GetRange(_towerTypeToBuild, 1));
        _gridController.SetCursorSprite(sprite);

        // Camera dragging stays off until a drop or a click outside the grid turns it back on.
        _moveByDragCamera.SetActive(false);

    }
    public void TowerDragEnded(int type)
    {
    }
    #endregion


}
