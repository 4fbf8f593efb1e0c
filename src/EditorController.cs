/*
 * Runs a level editor. Start loads a numbered level or builds an empty one of _levelSize, creates
 * the editor grid and a LevelBuilder2d, and builds the scene from _levelData. Update turns keys
 * into a build mode and a selected BlockType. The grid calls back into GridClicked, which edits
 * the scene objects and _levelData together. Decorations and towers are kept in lists that run
 * parallel to _levelData.objects and _levelData.towers, so the undo keys can drop the last entry
 * of each. Save writes _levelData as JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorController : MonoBehaviour, ILevelGridDelegate
{
  [SerializeField] GameObject _editorGridPrefab;
  [SerializeField] GameObject _levelBuilderPrefab;
  [SerializeField] GameObject _temporaryObjectPrefab;
  [SerializeField] TowersHelper _towersHelper; 

  [SerializeField] int _level;
  [SerializeField] Vector2Int _levelSize;
  [SerializeField] bool _autocompleteLevel;


  private LevelData _levelData;
  private LevelBuilder2d _builder;
  private BlockType _currentBlockType;
  private int _buildMode; //0 no build, 1 cell, 2 path
  /// <summary>
  /// Chooses which of path1 to path4 GridClicked appends to in path mode; PathButtonClicked sets
  /// it.
  /// </summary>
  private int _pathNumber;
  /// <summary>
  /// Scene object for each field cell, indexed [row, column] like _levelData.field. BuildLevel
  /// fills it, and painting a cell replaces one slot at a time.
  /// </summary>
  private GameObject[,] _gameObjectsGrid;
  /// <summary>
  /// Path markers shown while a path is being recorded; they are destroyed whenever the build mode
  /// changes.
  /// </summary>
  private List<GameObject> _temporaryObjects;
  /// <summary>
  /// Kept in the same order as _levelData.objects, so the last scene object matches the last data
  /// entry.
  /// </summary>
  private List<GameObject> _decorationObjects;
  /// <summary>
  /// Kept in the same order as _levelData.towers, for the same reason.
  /// </summary>
  private List<GameObject> _towerObjects;



  void Start()
  {
    _temporaryObjects = new List<GameObject>();
    _decorationObjects = new List<GameObject>();
    _towerObjects = new List<GameObject>();

    Vector2Int gridSize;
    // A nonzero _level loads that level; zero starts a blank level of _levelSize.
    if (_level != 0) {
      _levelData = LevelReader.GetLevelData(_level);
      // Width is the length of the first row and height is the number of rows, so the loaded field
      // needs at least one row.
      gridSize = new Vector2Int(_levelData.field[0].cells.Length, _levelData.field.Length);
    }
    else {
      gridSize = _levelSize;
      _levelData = new LevelData(gridSize.x, gridSize.y);
      // Rows run over y and columns over x, so a 5x3 _levelSize gives 3 rows of 5 cells, all set
      // to 0.
      for (int i = 0; i < gridSize.y; i++) {
        for (int j = 0; j < gridSize.x; j++) {
          _levelData.field[i].cells[j] = 0;
        }
      }
    }
    GameObject editorGridObject = Instantiate(_editorGridPrefab);
    EditorGrid editorGrid = editorGridObject.GetComponent<EditorGrid>();
    editorGrid.SetDelegate(this);
    editorGrid.AddLineRendererPermanent(gridSize);
    // With no finger offset, clicks and cursor positions map to the cell directly under the
    // pointer.
    Constants.FingerOffset = Vector3.zero;

    GameObject builderObject = Instantiate(_levelBuilderPrefab);
    _builder = builderObject.GetComponent<LevelBuilder2d>();
    // The builder is given the grid before BuildLevel runs.
    _builder.LevelGrid = editorGrid;

    if (_autocompleteLevel) {
      // Autocomplete rewrites the field before anything is built, so the scene and any later Save
      // both reflect the completed field.
      _levelData.field = LevelAutoComplete.AutoComplete(_levelData.field);
    }
    _builder.BuildTowersHelper = _towersHelper;
    _builder.SetAdditionalFakeCellsCount(0);
    // The same decoration and tower lists that the Q and W keys later empty are passed in with the
    // level data.
    _gameObjectsGrid = _builder.BuildLevel(_levelData, _decorationObjects, _towerObjects);
  }

  void Update()
  {
    // Shift combinations are tested before the plain Q and W keys because GetKeyDown(Q) is also
    // true while Shift is held. Each of these branches returns, so only one save or removal
    // happens per frame.
    if (Input.GetKeyDown(KeyCode.S) && Input.GetKey(KeyCode.LeftShift)) {
      Save();
      return;
    }
    else if (Input.GetKeyDown(KeyCode.Q) && Input.GetKey(KeyCode.LeftShift)) {
      RemoveAllDecorationObjects();
      return;
    }
    else if (Input.GetKeyDown(KeyCode.Q)) {
      RemoveLastDecorationObject();
      return;
    }
    else if (Input.GetKeyDown(KeyCode.W) && Input.GetKey(KeyCode.LeftShift)) {
      RemoveAllTowers();
      return;
    }
    else if (Input.GetKeyDown(KeyCode.W)) {
      RemoveLastTower();
      return;
    }

    // Space selects cell mode with BlockType.None, so clicks clear cells.
    if (Input.GetKeyDown(KeyCode.Space)) {
      ChangeBuildMode(1);
      _currentBlockType = BlockType.None;
    }
    // Z, X, C and V restart recording of paths 1 to 4.
    if (Input.GetKeyDown(KeyCode.Z)) {
      PathButtonClicked(1);
    }
    if (Input.GetKeyDown(KeyCode.X)) {
      PathButtonClicked(2);
    }
    if (Input.GetKeyDown(KeyCode.C)) {
      PathButtonClicked(3);
    }
    if (Input.GetKeyDown(KeyCode.V)) {
      PathButtonClicked(4);
    }
    if (Input.GetKeyDown(KeyCode.Alpha1)) {
      ChangeBuildMode(1);
      // While the selection is inside this tower's range, each press steps to the next enum value.
      // The modulo wraps the integer value, and if it lands on None the selection restarts at the
      // first tier. Any other current selection jumps straight to TowerSimple1. Keys 2 to 5 below
      // do the same for their own tower ranges.
      if (_currentBlockType >= BlockType.TowerSimple1 && _currentBlockType <= BlockType.TowerSimple3) {
        _currentBlockType = (BlockType)(((int)_currentBlockType + 1) % 214);
        if (_currentBlockType == BlockType.None) {
          _currentBlockType = BlockType.TowerSimple1;
        }
      }
      else {
        _currentBlockType = BlockType.TowerSimple1;
      }
      Debug.Log("Selected " + _currentBlockType);
    }
    if (Input.GetKeyDown(KeyCode.Alpha2)) {
      ChangeBuildMode(1);
      if (_currentBlockType >= BlockType.TowerBig1 && _currentBlockType <= BlockType.TowerBig3) {
        _currentBlockType = (BlockType)(((int)_currentBlockType + 1) % 224);
        if (_currentBlockType == BlockType.None) {
          _currentBlockType = BlockType.TowerBig1;
        }
      }
      else {
        _currentBlockType = BlockType.TowerBig1;
      }
      Debug.Log("Selected " + _currentBlockType);
    }
    if (Input.GetKeyDown(KeyCode.Alpha3)) {
      ChangeBuildMode(1);
      if (_currentBlockType >= BlockType.TowerFrost1 && _currentBlockType <= BlockType.TowerFrost3) {
        _currentBlockType = (BlockType)(((int)_currentBlockType + 1) % 234);
        if (_currentBlockType == BlockType.None) {
          _currentBlockType = BlockType.TowerFrost1;
        }
      }
      else {
        _currentBlockType = BlockType.TowerFrost1;
      }
      Debug.Log("Selected " + _currentBlockType);
    }
    if (Input.GetKeyDown(KeyCode.Alpha4)) {
      ChangeBuildMode(1);
      if (_currentBlockType >= BlockType.TowerLightning1 && _currentBlockType <= BlockType.TowerLightning3) {
        _currentBlockType = (BlockType)(((int)_currentBlockType + 1) % 244);
        if (_currentBlockType == BlockType.None) {
          _currentBlockType = BlockType.TowerLightning1;
        }
      }
      else {
        _currentBlockType = BlockType.TowerLightning1;
      }
      Debug.Log("Selected " + _currentBlockType);
    }
    if (Input.GetKeyDown(KeyCode.Alpha5)) {
      ChangeBuildMode(1);
      if (_currentBlockType >= BlockType.TowerSniper1 && _currentBlockType <= BlockType.TowerSniper3) {
        _currentBlockType = (BlockType)(((int)_currentBlockType + 1) % 254);
        if (_currentBlockType == BlockType.None) {
          _currentBlockType = BlockType.TowerSniper1;
        }
      }
      else {
        _currentBlockType = BlockType.TowerSniper1;
      }
      Debug.Log("Selected " + _currentBlockType);
    }
  }

  /// <summary>
  /// Selects any block type directly and switches to placement mode, with none of the cycling the
  /// number keys do.
  /// </summary>
  public void ChooseObjectType(BlockType type)
  {
    Debug.Log("Choose: " + type);
    ChangeBuildMode(1);
    _currentBlockType = type;
  }

  void ChangeBuildMode(int mode)
  {
    // Markers are cleared only on an actual change. Switching from one path key to another keeps
    // the earlier path's markers on screen, and its data stays recorded.
    if (_buildMode != mode) {
      _buildMode = mode;
      RemoveTemporaryObjects();
    }
  }

  public void PathButtonClicked(int number)
  {
    ChangeBuildMode(2);
    _pathNumber = number;
    // The chosen path is emptied so the following clicks record it from scratch. Any other number
    // clears nothing, and later clicks add to no path.
    switch (number) {
      case 1:
        _levelData.path1.Clear();
        break;
      case 2:
        _levelData.path2.Clear();
        break;
      case 3:
        _levelData.path3.Clear();
        break;
      case 4:
        _levelData.path4.Clear();
        break;
      default:
        break;
    }
  }

  //ILevelGridDelegate
  public void GridClicked(Vector3 cellPosition, Vector3 clickPosition, Vector2Int gridPosition, BlockType type)
  {
    // Mode 1 sorts the selected type by enum range: decorations from Tree up to just before
    // TowerSimple1, towers from TowerSimple1 to TowerSniper3. Everything else, None included, is
    // treated as a field cell.
    if (_buildMode == 1) {
      //Add decoration object
      if (_currentBlockType >= BlockType.Tree && _currentBlockType < BlockType.TowerSimple1) {
        // Decorations go at the exact click point rather than a cell center, and that point is
        // what gets saved.
        var obj = _builder.AddLevelObject(_currentBlockType, clickPosition);
        _decorationObjects.Add(obj);

        LevelData.LevelObject levelObject = new LevelData.LevelObject();
        levelObject.position = clickPosition;
        levelObject.type = (int)_currentBlockType;

        _levelData.objects.Add(levelObject);
      }
      //Add tower
      else if (_currentBlockType >= BlockType.TowerSimple1 && _currentBlockType <= BlockType.TowerSniper3) {
        // The integer value above 200 is split into tens and units. A value of 213 would give (213
        // - 200) / 10 = 1 as the TowerTypes index and 213 % 10 = 3 as the level.
        TowerTypes towerType = (TowerTypes)(((int)_currentBlockType - 200) / 10);
        int towerLevel = ((int)_currentBlockType) % 10;
        var obj = _builder.AddTower(towerType, towerLevel, gridPosition, true).gameObject;
        _towerObjects.Add(obj);

        LevelData.TowerObject towerObject = new LevelData.TowerObject();
        towerObject.position = gridPosition;
        towerObject.type = towerType;
        _levelData.towers.Add(towerObject);
      }
      //Add cell
      else {
        // The old cell object is destroyed before the data is overwritten. gridPosition.x picks
        // the row and gridPosition.y the column in both arrays.
        Destroy(_gameObjectsGrid[gridPosition.x, gridPosition.y]);
        _levelData.field[gridPosition.x].cells[gridPosition.y] = (int)_currentBlockType;
        // None leaves the slot empty instead of building an object.
        if (_currentBlockType == BlockType.None) {
          _gameObjectsGrid[gridPosition.x, gridPosition.y] = null;
          return;
        }
        _gameObjectsGrid[gridPosition.x, gridPosition.y] = _builder.BuildCell((int)_currentBlockType, gridPosition);
      }
    }
    else if (_buildMode == 2) {
      Debug.Log("Grid clicked " + _currentBlockType.ToString() + " " + gridPosition.ToString());
      // Each click drops a marker at the cell center and appends the cell to the current path. The
      // saved path therefore follows click order, and clicking a cell twice adds it twice.
      GameObject pathMarker = Instantiate(_temporaryObjectPrefab);
      pathMarker.transform.position = cellPosition;
      _temporaryObjects.Add(pathMarker);
      switch (_pathNumber) {
        case 1:
          _levelData.path1.Add(gridPosition);
          break;
        case 2:
          _levelData.path2.Add(gridPosition);
          break;
        case 3:
          _levelData.path3.Add(gridPosition);
          break;
        case 4:
          _levelData.path4.Add(gridPosition);
          break;
        default:
          break;
      }
    }
    else {
      // Mode 0 is the starting value before any key is pressed, and it accepts no clicks.
      Debug.LogError("Wrong");
    }
  }

  /// <summary>
  /// Clicks outside the grid or on a rejected spot are ignored.
  /// </summary>
  public void GridClickedOutside()
  {
  }

  /// <summary>
  /// Every cell reports empty, so EditorGrid's placement check depends only on the grid's own cell
  /// types.
  /// </summary>
  public bool IsCellEmpty(Vector2Int gridPosition)
  {
    return true;
  }


  public void Save()
  {
    // JsonUtility serializes the serializable fields of _levelData. The file under the project's
    // Resources/Levels folder is overwritten on every save.
    string json = JsonUtility.ToJson(_levelData);
    Debug.Log(json);
    System.IO.File.WriteAllText(Application.dataPath + "/Resources/Levels/new.json", json);
  }


  void RemoveTemporaryObjects()
  {
    // Destroys each marker, then empties the list.
    var objs = _temporaryObjects.ToArray();
    for (int i = 0; i < objs.Length; i++) {
      Destroy(objs[i]);
    }
    _temporaryObjects.Clear();
  }

  void RemoveAllDecorationObjects()
  {
    // Data and scene objects are cleared together so the two lists stay parallel.
    _levelData.objects.Clear();
    foreach (var obj in _decorationObjects) {
      Destroy(obj);
    }
    _decorationObjects.Clear();
  }

  void RemoveLastDecorationObject()
  {
    // The guard checks only the data list, so this relies on _decorationObjects holding one object
    // per data entry.
    if (_levelData.objects.Count == 0) {
      return;
    }
    _levelData.objects.RemoveAt(_levelData.objects.Count - 1);
    Destroy(_decorationObjects[_decorationObjects.Count - 1]);
    _decorationObjects.RemoveAt(_decorationObjects.Count - 1);
  }

  void RemoveAllTowers()
  {
    _levelData.towers.Clear();
    foreach (var obj in _towerObjects) {
      Destroy(obj);
    }
    _towerObjects.Clear();
  }

  void RemoveLastTower()
  {
    // Same pairing as for decorations: the last data entry and the last tower object are removed
    // together.
    if (_levelData.towers.Count == 0) {
      return;
    }
    _levelData.towers.RemoveAt(_levelData.towers.Count - 1);
    Destroy(_towerObjects[_towerObjects.Count - 1]);
    _towerObjects.RemoveAt(_towerObjects.Count - 1);
  }
}
