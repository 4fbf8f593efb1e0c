/*
 * Builds a grid-based 2D level in the scene from a LevelData description. Each field cell becomes
 * a sprite object placed around the world origin, each route becomes a PathFinder list of move
 * points handed to enemy spawners, and decorations and towers are added afterwards. BuildLevel
 * drives the whole pass: it copies the serialized prefab pairs into a lookup dictionary, stores
 * the field's top-left world corner in _levelPosition, and sends each cell code through
 * CreateObjectAtPosition, which checks that dictionary before a large switch of fixed codes. The
 * grid-to-world conversions, world-to-grid conversions and the prefab lookup all depend on state
 * that BuildLevel sets, so BuildLevel has to run before BuildCell or AddTower. LevelGrid receives
 * the grid size and every real cell's code, and Delegate, when set, is told about each tower and
 * about the end of the build.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cell codes are plain ints compared against BlockType values; code 0 means an empty cell and
/// produces no object.
/// </summary>
public class LevelBuilder2d : MonoBehaviour
{
    /// <summary>
    /// Optional per-code prefab overrides with a flip flag. Each entry's type must be unique,
    /// because BuildLevel adds them with Dictionary.Add, which throws on a repeated key.
    /// </summary>
    [SerializeField] private LevelObjectPrefabAndIDPair[] _gameObjectPrefabs;

    /// <summary>
    /// Tile prefabs used by the fixed codes in CreateObjectAtPosition's switch. Several codes share
    /// one prefab and differ only by a z rotation in 90-degree steps or by a horizontal flip.
    /// </summary>
    [Space(20)] [SerializeField] private GameObject _ground;

    [SerializeField] private GameObject _groundCorner;
    [SerializeField] private GameObject _groundDoubleCorner;
    [SerializeField] private GameObject _groundAllCorner;

    [SerializeField] private GameObject _green;

    [SerializeField] private GameObject _road;

    [SerializeField] private GameObject _roadCorner;
    [SerializeField] private GameObject _bridge;

    [SerializeField] private GameObject _borderTop1x2Left;
    [SerializeField] private GameObject _borderTop1x2Right;

    [SerializeField] private GameObject _borderTop2x1Left;
    [SerializeField] private GameObject _borderTop2x1Right;

    [SerializeField] private GameObject _borderCornerTop1x1Right;
    [SerializeField] private GameObject _borderCornerTop2x2Right;
    [SerializeField] private GameObject _borderCornerTop2x3Right;
    [SerializeField] private GameObject _borderCornerTop3x2Right;
    [SerializeField] private GameObject _borderCornerTop3x3Right;
    [SerializeField] private GameObject _borderCornerTop3x5Right;
    [SerializeField] private GameObject _borderCornerTop4x6Right;

    [SerializeField] private GameObject _borderCornerBottom1x1Right;
    [SerializeField] private GameObject _borderCornerBottom1x2Left;
    [SerializeField] private GameObject _borderCornerBottom1x2Right;
    [SerializeField] private GameObject _borderCornerBottom2x1Left;
    [SerializeField] private GameObject _borderCornerBottom2x1Right;
    [SerializeField] private GameObject _borderCornerBottom2x2Right;
    [SerializeField] private GameObject _borderCornerBottom3x2Right;
    [SerializeField] private GameObject _borderCornerBottom3x3Right;
    [SerializeField] private GameObject _borderCornerBottom4x2Right;
    [SerializeField] private GameObject _borderCornerBottom6x3Right;
    [SerializeField] private GameObject _borderCornerBottom6x4Right;

    [SerializeField] private GameObject _borderMiddle1x2;
    [SerializeField] private GameObject _borderMiddle1x3;
    [SerializeField] private GameObject _borderMiddle2x4;
    [SerializeField] private GameObject _borderMiddle2x5;

    [SerializeField] private GameObject _borderTop2x1;
    [SerializeField] private GameObject _borderTop3x1;
    [SerializeField] private GameObject _borderTop4x2;
    [SerializeField] private GameObject _borderTop5x2;
    [SerializeField] private GameObject _borderTop6x2;
    [SerializeField] private GameObject _borderTop7x2;
    [SerializeField] private GameObject _borderTop8x2;
    [SerializeField] private GameObject _borderTop9x2;
    [SerializeField] private GameObject _borderTop10x2;

    [SerializeField] private GameObject _borderBottom3x1;
    [SerializeField] private GameObject _borderBottom4x1;
    [SerializeField] private GameObject _borderBottom4x2;
    [SerializeField] private GameObject _borderBottom5x2;
    [SerializeField] private GameObject _borderBottom6x2;
    [SerializeField] private GameObject _borderBottom7x2;
    [SerializeField] private GameObject _borderBottom8x2;
    [SerializeField] private GameObject _borderBottom9x2;
    [SerializeField] private GameObject _borderBottom10x2;

    [SerializeField] private GameObject _borderInside2x2;
    [SerializeField] private GameObject _borderInside3x3;
    [SerializeField] private GameObject _borderInside4x4;
    [SerializeField] private GameObject _borderInsideTop2x2;
    [SerializeField] private GameObject _borderInsideTop2x3;
    [SerializeField] private GameObject _borderInsideTop2x4;
    [SerializeField] private GameObject _borderInsideBottom2x2;
    [SerializeField] private GameObject _borderInsideBottom4x2;

    [SerializeField] private GameObject movePoint;
    /// <summary>
    /// Must carry an EnemySpawner component, because the spawner case reads it with GetComponent
    /// and uses it without a null check.
    /// </summary>
    [SerializeField] private GameObject startPoint;
    [SerializeField] private GameObject endPoint;
    [SerializeField] private GameObject dot;

    /// <summary>
    /// Decoration prefabs, used only through AddLevelObject.
    /// </summary>
    [SerializeField] private GameObject _tree;
    [SerializeField] private GameObject _smallTree;
    [SerializeField] private GameObject _stone;
    [SerializeField] private GameObject _smallIsland;
    [SerializeField] private GameObject _mediumIsland;
    [SerializeField] private GameObject _trainingTarget;

    /// <summary>
    /// Must be assigned before BuildLevel, which calls GenerateGrid and FillCell on it without a
    /// null check.
    /// </summary>
    [System.NonSerialized] public ILevelGridGeneratable LevelGrid;
    /// <summary>
    /// Optional listener; every call on it is guarded by a null check.
    /// </summary>
    [System.NonSerialized] public ILevelBuilderDelegate Delegate;

    /// <summary>
    /// World position of the top-left corner of the real (non-fake) field, set in BuildLevel and
    /// read by both grid/world conversions. Until BuildLevel runs it is (0, 0), so conversions made
    /// before then are off by the field's half size.
    /// </summary>
    private Vector2 _levelPosition;

    /// <summary>
    /// Built at the start of BuildLevel. CreateObjectAtPosition reads it for every non-zero code,
    /// so BuildCell only works after BuildLevel has created it.
    /// </summary>
    private Dictionary<BlockType, LevelObjectPrefabWithSettings> _gameObjectPrefabsDictionary;

    /// <summary>
    /// Source of tower prefabs for the private AddTower, so it must be set before any tower code or
    /// tower entry is built. Tower sizes come from the static TowersHelper.GetSize instead.
    /// </summary>
    [System.NonSerialized] public TowersHelper BuildTowersHelper;

    /// <summary>
    /// Width of the ring of fake cells visited on each side of the real field; see
    /// SetAdditionalFakeCellsCount.
    /// </summary>
    private int _additionalCellsCount = 2;

    /// <summary>
    /// Returns the real cells' objects indexed [row, column], and cells with code 0 stay null. The
    /// optional lists, when given, receive the decorations and the tower GameObjects; they are
    /// appended to and not cleared first.
    /// </summary>
    public GameObject[,] BuildLevel(LevelData levelData, List<GameObject> decorationObjectsList = null, List<GameObject> towerObjectsList = null)
    {
        _gameObjectPrefabsDictionary = new Dictionary<BlockType, LevelObjectPrefabWithSettings>();
        foreach (var item in _gameObjectPrefabs)
        {
            var obj = new LevelObjectPrefabWithSettings();
            obj.prefab = item.prefab;
            obj.isFlipped = item.isFlipped;
            // The flip flag travels with the prefab so CreateObjectAtPosition can mirror the
            // instance after creating it.
            _gameObjectPrefabsDictionary.Add(item.type, obj);
        }

        // After the copy, prefab lookups go through the dictionary only.
        _gameObjectPrefabs = null;

        // The field is row-major as field[row].cells[column]. The column count comes from row 0,
        // so at least one row is required and every row is read as having that width.
        var field = levelData.field;
        Vector2Int levelField = new Vector2Int(field[0].cells.Length, field.Length);
        LevelGrid.GenerateGrid(levelField);
        // The array is [rows, columns], the reverse of levelField, which holds (columns, rows).
        var buildingObjects = new GameObject[levelField.y, levelField.x];

        // Centres the field on the world origin with y pointing up. Example: 6 columns by 4 rows
        // gives (-3, 2), and the centre of cell (row 0, column 0) is then (-2.5, 1.5).
        _levelPosition = new Vector2(-levelField.x / 2f, levelField.y / 2f);
        Debug.Log(3);

        // Four fixed route slots, each a list of grid points with x as the row and y as the
        // column.
        Vector2Int[][] paths = new Vector2Int[4][];
        paths[0] = levelData.path1.ToArray();
        paths[1] = levelData.path2.ToArray();
        paths[2] = levelData.path3.ToArray();
        paths[3] = levelData.path4.ToArray();

        var routesCount = 0;
        if (paths[0].Length > 0)
        {
            routesCount++;
        }
        if (paths[1].Length > 0)
        {
            routesCount++;
        }
        if (paths[2].Length > 0)
        {
            routesCount++;
        }
        if (paths[3].Length > 0)
        {
            routesCount++;
        }
        Debug.Log("Routes = " + routesCount);
        
        // Only the first routesCount slots are read below, so non-empty routes are expected to
        // fill the slots from path1 upward without gaps. With path1 and path2 filled, routesCount
        // is 2 and slots 0 and 1 are used.
        PathFinder[] pathFinders = new PathFinder[routesCount];
        
        for(int i = 0; i < routesCount; i++) {
            pathFinders[i] = new PathFinder();
        }
        
        for(int j = 0; j < routesCount; j++) {
            for(int i = 0; i < paths[j].Length; i++)
              {
                  // Uses the same mapping as ConvertGridPositionToWorld with a zero offset. Move
                  // point indices start at 1, which matches the GetMovePoint(1) call in the
                  // spawner case.
                  Vector3 currentPosition = new Vector3(_levelPosition.x + paths[j][i].y + 0.5f,
                         _levelPosition.y - paths[j][i].x - 0.5f, 0);
                  pathFinders[j].AddMovePoint(currentPosition, i + 1);
              } 
        }

        // The loop bounds add the fake margin on both sides. Example: 4 rows, 6 columns and a
        // margin of 2 visit rows -2 to 5 and columns -2 to 7, which is 8 by 10 positions.
        int rowEnd = levelField.y + _additionalCellsCount;
        int columnEnd = levelField.x + _additionalCellsCount;
        
        for (int j = -_additionalCellsCount; j < rowEnd; j++)
        {
            for (int i = -_additionalCellsCount; i < columnEnd; i++)
            {
                var currentPosition = new Vector3(_levelPosition.x + i + 0.5f,
                    _levelPosition.y - j - 0.5f, 0);

                // Fake cells always get code 0, which CreateObjectAtPosition turns into null, so
                // they add no objects and are kept out of buildingObjects and LevelGrid.
                var isFakeCell = j < 0 || i < 0 || j >= levelField.y || i>=levelField.x;
                int blockType = !isFakeCell ? field[j].cells[i] : 0;

                GameObject cellObject;
                // Codes in the StartPoint1 to EndPoint range get a route, chosen by the code's
                // last decimal digit. For example, a code of 11 picks pathFinders[1], so that
                // digit must be below routesCount.
                if (blockType >= (int)BlockType.StartPoint1 && blockType <= (int)BlockType.EndPoint)
                {
                    cellObject = CreateObjectAtPosition(blockType, currentPosition, pathFinders[blockType % 10],
                        false);
                }
                else
                {
                    cellObject = CreateObjectAtPosition(blockType, currentPosition, null, false);
                }

                // Only real cells are stored, and LevelGrid receives them as (row, column).
                if (!isFakeCell)
                {
                    buildingObjects[j, i] = cellObject;
                    LevelGrid.FillCell(new Vector2Int(j, i), blockType);
                }
            }
        }

        // Each decoration's stored position goes straight to AddLevelObject, which uses it as a
        // world position and not as a grid cell.
        var objects = levelData.objects.ToArray();
        for (int i = 0; i < objects.Length; i++)
        {
            var currentObject = AddLevelObject((BlockType) objects[i].type, objects[i].position);
            if (decorationObjectsList != null)
            {
                decorationObjectsList.Add(currentObject);    
            }
        }

        var towers = levelData.towers.ToArray();
        for (int i = 0; i < towers.Length; i++)
        {
            var towerPos = towers[i].position;
            // Tower entries are built at level 1, so AddTower skips Upgrade, and each tower is
            // activated.
            var currentTower = AddTower(towers[i].type, 1, towerPos, true);
            if (Delegate != null)
            {
                // The delegate receives the position exactly as stored in the level data.
                Delegate.TowerWasBuilt(currentTower, towerPos);
            }
            if (towerObjectsList  != null)
            {
                towerObjectsList.Add(currentTower.gameObject);
            }            
        }

        // Fired once, after all cells, decorations and towers exist.
        if (Delegate != null)
        {
            Delegate.LevelBuildingFinished();
        }

        return buildingObjects;
    }

    /// <summary>
    /// Maps (row, column) to the cell centre, then shifts it by the offset, with x subtracted and y
    /// added. Example on the 6 by 4 field: cell (1, 2) gives (-0.5, 0.5), and an offset of (0.5,
    /// 0.5) moves it to (-1, 1), the corner shared by that cell and its neighbours to the left,
    /// above and above-left.
    /// </summary>
    private Vector3 ConvertGridPositionToWorld(Vector2Int gridPosition, Vector2 offset)
    {

      var  worldPosition = new Vector3(_levelPosition.x + gridPosition.y + 0.5f,
           _levelPosition.y - gridPosition.x - 0.5f, 0);

      worldPosition += new Vector3(-offset.x,offset.y,0);
      return worldPosition;
    }
   
    
    /// <summary>
    /// This is the reverse of the grid-to-world mapping and returns (row, column) for a cell
    /// centre. The origin is cast to int, which truncates toward zero, so a field with an odd size
    /// has a half-cell origin that gets cut off and whole-number cell centres.
    /// </summary>
    public Vector2Int ConvertWorldPositionToGridPositionInCells(Vector3 worldPoint)
    {
        Debug.Log("Level pos = " + _levelPosition);
        // On an even field the centres are halves: x is floored and y, whose rows run downward,
        // is taken up. For example x 1.5 gives 1 and y -1.5 gives -1.
        int floorX = Mathf.FloorToInt(worldPoint.x);
        int ceilY = Mathf.CeilToInt(worldPoint.y);
        // Example on an odd field of 5 columns by 3 rows: _levelPosition (-2.5, 1.5) truncates to
        // (-2, 1). The centre of cell (0, 0) is (-2, 1), which gives a floor of -2 and a ceiling
        // of 1, so the result is (1 - 1, -2 - (-2)) = (0, 0).
        Vector2Int cellPos = new Vector2Int((int)_levelPosition.y-ceilY, floorX - (int)_levelPosition.x);
        return cellPos;
    }

    /// <summary>
    /// Creates the object for one cell code and returns it. The prefab's own position acts as an
    /// offset inside the cell, because near the end currentPosition is added to localPosition,
    /// which equals the world position for an object with no parent. pathFinder is only read by
    /// spawner codes, and mergeToOneCell parents spawner, end point and tower objects to the tile
    /// made for the same cell.
    /// </summary>
    GameObject CreateObjectAtPosition(int objectType, Vector3 currentPosition, PathFinder pathFinder = null, bool mergeToOneCell = false)
    {
        if (objectType == 0) {
            return null;
        }
        GameObject currentObject = null;
        // Dictionary entries are checked first, so a configured pair replaces the fixed switch
        // case for the same code.
        if (_gameObjectPrefabsDictionary.ContainsKey((BlockType) objectType))
        {
            currentObject = Instantiate(_gameObjectPrefabsDictionary[(BlockType) objectType].prefab);
            // Flipping mirrors the sprite and negates the prefab's x offset, so the art and its
            // place in the cell mirror together around the cell centre.
            if (_gameObjectPrefabsDictionary[(BlockType) objectType].isFlipped)
            {
                currentObject.GetComponent<SpriteRenderer>().flipX = !currentObject.GetComponent<SpriteRenderer>().flipX;
                currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                    currentObject.transform.position.y, currentObject.transform.position.z);
            }
        }
        else
        {
            switch (objectType)
            {
                // Codes 304 and 1 both produce the plain road.
                case 304:
                case 1:
                    currentObject = Instantiate(_road);
                    break;
                case 305:
                {
                    currentObject = Instantiate(_road);
                    currentObject.transform.Rotate(0, 0, 90);
                }
                    break;
                case 306:
                {
                    currentObject = Instantiate(_roadCorner);
                    currentObject.transform.Rotate(0, 0, 270);
                }
                    break;
                case 307:
                {
                    currentObject = Instantiate(_roadCorner);
                    currentObject.transform.Rotate(0, 0, 180);
                }
                    break;
                case 308:
                {
                    currentObject = Instantiate(_roadCorner);
                }
                    break;
                case 309:
                {
                    currentObject = Instantiate(_roadCorner);
                    currentObject.transform.Rotate(0, 0, 90);
                }
                    break;
                case 2:
                    currentObject = Instantiate(_ground);
                    break;
                case 300:
                {
                    currentObject = Instantiate(_groundCorner);
                    currentObject.transform.Rotate(0, 0, 90);
                }
                    break;
                // In each such pair, the first code is the mirrored variant of the shared prefab
                // and the second is the plain one.
                case 301:
                {
                    currentObject = Instantiate(_groundCorner);
                }
                    break;
                case 302:
                {
                    currentObject = Instantiate(_groundCorner);
                    currentObject.transform.Rotate(0, 0, 180);
                }
                    break;
                case 303:
                {
                    currentObject = Instantiate(_groundCorner);
                    currentObject.transform.Rotate(0, 0, 270);
                }
                    break;
                case 396:
                {
                    currentObject = Instantiate(_groundDoubleCorner);

                }
                    break;
                case 397:
                {
                    currentObject = Instantiate(_groundDoubleCorner);
                    currentObject.transform.Rotate(0, 0, 180);

                }
                    break;
                case 398:
                {
                    currentObject = Instantiate(_groundDoubleCorner);
                    currentObject.transform.Rotate(0, 0, 90);
                }
                    break;
                case 399:
                {
                    currentObject = Instantiate(_groundDoubleCorner);
                    currentObject.transform.Rotate(0, 0, 270);
                }
                    break;
                case 400:
                {
                    currentObject = Instantiate(_groundAllCorner);

                }
                    break;
                case 3:
                    currentObject = Instantiate(_green);
                    break;
                case 318:
                    currentObject = Instantiate(_borderCornerTop1x1Right);
                    currentObject.GetComponent<SpriteRenderer>().flipX = true;
                    break;
                case 319:
                {
                    currentObject = Instantiate(_borderCornerTop1x1Right);

                }
                    break;
                case 320:
                case 321:
                    currentObject = Instantiate(_borderCornerTop2x2Right);
                    if (objectType == 320)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                    
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 403:
                case 404:   
                    currentObject = Instantiate(_borderCornerTop2x3Right);
                    if (objectType == 403)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 407:
                case 408: 
                    currentObject = Instantiate(_borderCornerTop3x2Right);
                    if (objectType == 407)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 324:
                {
                    currentObject = Instantiate(_borderCornerTop3x3Right);
                    currentObject.GetComponent<SpriteRenderer>().flipX = !currentObject.GetComponent<SpriteRenderer>().flipX;
                    currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                        currentObject.transform.position.y, currentObject.transform.position.z);

                }
                    break;
                case 325:
                {
                    currentObject = Instantiate(_borderCornerTop3x3Right);

                }
                    break;
                case 326:
                    currentObject = Instantiate(_borderCornerTop3x5Right);
                    currentObject.GetComponent<SpriteRenderer>().flipX = !currentObject.GetComponent<SpriteRenderer>().flipX;
                    break;
                case 327:
                {
                    currentObject = Instantiate(_borderCornerTop3x5Right);

                }
                    break;      
                case 405:
                case 406:
                    currentObject = Instantiate(_borderCornerTop4x6Right);
                    if (objectType == 405)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 340:
                {
                    currentObject = Instantiate(_borderCornerBottom1x1Right);
                    currentObject.GetComponent<SpriteRenderer>().flipX = true;
                }
                    break;
                case 341:
                {
                    currentObject = Instantiate(_borderCornerBottom1x1Right);

                }
                    break;
                case 322:
                case 323:
                    currentObject = Instantiate(_borderCornerBottom2x2Right);
                    if (objectType == 322)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                    
                        // This variant mirrors with a shift: the new x is -2x - 0.5, so a prefab
                        // offset of 0.25 becomes -1.0.
                        currentObject.transform.position = new Vector3(-2 * currentObject.transform.position.x - 0.5f,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 342:
                case 343:
                    currentObject = Instantiate(_borderCornerBottom4x2Right);
                    if (objectType == 342)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 344:
                case 345:
                    currentObject = Instantiate(_borderCornerBottom6x3Right);
                    if (objectType == 344)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                    
                        currentObject.transform.position = new Vector3(-2 * currentObject.transform.position.x - 0.5f,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 346:
                case 347:
                {
                    currentObject = Instantiate(_borderCornerBottom6x4Right);
                    if (objectType == 346) {
                        currentObject.GetComponent<SpriteRenderer>().flipX = !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-2 * currentObject.transform.position.x - 0.5f,
                           currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                }
                break;
                case 338:
                case 339:
                    currentObject = Instantiate(_borderCornerBottom3x2Right);
                    if (objectType == 338)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        
                        // Here the shift is a whole unit: x becomes -2x - 1, so an offset of 0.5
                        // becomes -2.0.
                        currentObject.transform.position = new Vector3(-2 * currentObject.transform.position.x - 1,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 336:
                {
                    currentObject = Instantiate(_borderCornerBottom3x3Right);
                    currentObject.GetComponent<SpriteRenderer>().flipX = !currentObject.GetComponent<SpriteRenderer>().flipX;
                }
                    break;
                case 337:
                {
                    currentObject = Instantiate(_borderCornerBottom3x3Right);

                }
                    break;
                case 352:
                    currentObject = Instantiate(_borderTop1x2Left);
                    break;
                case 353:
                    currentObject = Instantiate(_borderTop1x2Right);
                    break;
                case 354:
                case 355:
                	currentObject = Instantiate(_borderMiddle1x2);
                	if (objectType == 354)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                    
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 356:
                case 357:
                	currentObject = Instantiate(_borderMiddle1x3);
                	if (objectType == 356)
                	{
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 358:
                case 359:
                	currentObject = Instantiate(_borderMiddle2x4);
                	if (objectType == 358)
                    {
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;   
                case 409:
                case 410:
                	currentObject = Instantiate(_borderMiddle2x5);
                	if (objectType == 409)
                	{
                        currentObject.GetComponent<SpriteRenderer>().flipX =
                            !currentObject.GetComponent<SpriteRenderer>().flipX;
                        currentObject.transform.position = new Vector3(-currentObject.transform.position.x,
                            currentObject.transform.position.y, currentObject.transform.position.z);
                    }
                    break;
                case 362:
                    currentObject = Instantiate(_borderCornerBottom1x2Left);
                    break;
                case 363:
                    currentObject = Instantiate(_borderCornerBottom1x2Right);
                    break;
                case 350 :
                    currentObject = Instantiate(_borderTop2x1Left);
                    break;
                case 351:
                    currentObject = Instantiate(_borderTop2x1Right);
                    break;
                case 360:
                    currentObject = Instantiate(_borderCornerBottom2x1Left);
                    break;
                case 361:
                    currentObject = Instantiate(_borderCornerBottom2x1Right);
                    break;
                case 364:
                    currentObject = Instantiate(_borderBottom3x1);
                    break;   
                case 365:
                    currentObject = Instantiate(_borderBottom4x1);
                    break; 
                case 366:
                    currentObject = Instantiate(_borderBottom4x2);
                    break; 
                case 367:
                    currentObject = Instantiate(_borderBottom5x2);
                    break; 
                case 368:
                    currentObject = Instantiate(_borderBottom6x2);
                    break; 
                case 369:
                    currentObject = Instantiate(_borderBottom7x2);
                    break; 
                case 370:
                    currentObject = Instantiate(_borderBottom8x2);
                    break; 
                case 371:
                    currentObject = Instantiate(_borderBottom9x2);
                    break; 
                case 372:
                    currentObject = Instantiate(_borderBottom10x2);
                    break;
                case 401:
                    currentObject = Instantiate(_borderTop2x1);
                    break;
                case 373:
                    currentObject = Instantiate(_borderTop3x1);
                    break; 
                case 402:
                    currentObject = Instantiate(_borderTop4x2);
                    break; 
                case 374:
                    currentObject = Instantiate(_borderTop5x2);
                    break; 
                case 375:
                    currentObject = Instantiate(_borderTop6x2);
                    break; 
                case 376:
                    currentObject = Instantiate(_borderTop7x2);
                    break; 
                case 377:
                    currentObject = Instantiate(_borderTop8x2);
                    break; 
                case 378:
                {
                    Debug.Log("KEK = " + currentPosition);
                    currentObject = Instantiate(_borderTop9x2);
                }
                
                    break; 
                case 379:
                    currentObject = Instantiate(_borderTop10x2);
                    break;
                case 380:
                    currentObject = Instantiate(_borderInside2x2);
                    break; 
                case 381:
                    currentObject = Instantiate(_borderInside3x3);
                    break; 
                case 382:
                    currentObject = Instantiate(_borderInside4x4);
                    break;         
                case 383:
                    currentObject = Instantiate(_borderInsideTop2x2);
                    break;  
                case 384:
                    currentObject = Instantiate(_borderInsideTop2x3);
                    break;   
                case 385:
                    currentObject = Instantiate(_borderInsideTop2x4);
                    break; 
                case 386:
                    currentObject = Instantiate(_borderInsideBottom2x2);
                    break; 
                case 387:
                    currentObject = Instantiate(_borderInsideBottom4x2);
                    break;                                
                // Spawner codes. A road tile is built under the spawner through this same method,
                // and the spawner receives the route's PathFinder, which is null when the call
                // comes from BuildCell.
                case 10:
                case 11:
                    int dir = 0;
                    if (pathFinder != null)
                    {
                        Vector2 firstMovePoint = (Vector2) pathFinder.GetMovePoint(1);
                        if (firstMovePoint.x == currentPosition.x)
                        {
                            if (firstMovePoint.y < currentPosition.y)
                            {
                                dir = 0;
                            }
                            else
                            {
                                dir = 2;
                            }
                        }
                        else if (firstMovePoint.x > currentPosition.x)
                        {
                            dir = 1;
                        }
                        else
                        {
                            dir = 3;
                        }
                    }

                    // The road object is not returned. Unless mergeToOneCell parents the spawner
                    // to it, BuildLevel keeps only the spawner in its grid while the road stays in
                    // the scene on its own.
                    var spawnerRoad = CreateObjectAtPosition((int)BlockType.Road, currentPosition, pathFinder,false);
                    currentObject = Instantiate(startPoint);
                    var enemySpawner = currentObject.GetComponent<EnemySpawner>();
                  
                    enemySpawner.SetMovePointsKeeper(pathFinder);
                    
                    
                    if (mergeToOneCell)
                    { 
                        currentObject.transform.SetParent(spawnerRoad.transform);
                    }
                    break;
                case 20:
                    int endDir = 0;
                    if (pathFinder != null)
                    {
                        Vector2 lastMovePoint = (Vector2)pathFinder.GetLastMovePoint();
                        if (lastMovePoint.x == currentPosition.x)
                        {
                            if (lastMovePoint.y < currentPosition.y)
                            {
                                endDir = 0;
                            }
                            else
                            {
                                endDir = 2;
                            }
                        }
                        else if (lastMovePoint.x > currentPosition.x)
                        {
                            endDir = 1;
                        }
                        else
                        {
                            endDir = 3;
                        }
                    }

                    // As with spawners, a road is built under the end point and is linked to it
                    // only when mergeToOneCell is set.
                    var endPointRoad = CreateObjectAtPosition((int)BlockType.Road, currentPosition, pathFinder,false);
                    currentObject = Instantiate(endPoint);
                  

                    if (mergeToOneCell)
                    { 
                        currentObject.transform.SetParent(endPointRoad.transform);
                    }    
                    break;
                // Any code not matched above is treated as a tower code. A build-place tile goes
                // under it, the tens digit after subtracting 200 selects the tower type, and the
                // last digit sets the level. For example, 231 gives type index 3 and level 1.
                default:
                    Debug.LogError("Towers not allowed");
                    Debug.Log("Trying to build tower. Object Type = " + (BlockType)objectType);
                    var towerGround = CreateObjectAtPosition((int)BlockType.PlaceToBuild, currentPosition, pathFinder, false);
                    var towerType = (TowerTypes)((objectType - 200) / 10);
                    var towerLevel = (objectType % 10);
                    // Moves right and up from the cell centre by half of (size - 1), so a 2 by 2
                    // tower sits 0.5 to the right of and 0.5 above the cell centre.
                    Vector2 towerPosition = new Vector2(currentPosition.x, currentPosition.y) +
                        ((Vector2) TowersHelper.GetSize(towerType) - Vector2.one) / 2f;
                    var tower = AddTower(towerType, towerLevel, towerPosition, true);
                    
                    currentObject = tower.gameObject;
                    
                    if (Delegate != null)
                    {
                        // The reported grid cell is computed from the cell centre, not from the
                        // shifted tower position.
                        Delegate.TowerWasBuilt(tower, ConvertWorldPositionToGridPositionInCells(currentPosition));
                    }
                    
                    if (mergeToOneCell)
                    { 
                        currentObject.transform.SetParent(towerGround.transform);
                    }
                    break;
            }   
        }

        // Towers already have a world position from AddTower, so codes in the tower range do not
        // get the cell position added a second time.
        if (!(objectType >= (int)BlockType.TowerSimple1 && objectType <= (int)BlockType.TowerSniper3)) {
          currentObject.transform.localPosition += currentPosition;  
        }
        
        return currentObject;
    }

    /// <summary>
    /// Single-cell variant: no route is passed, and the cell's parts are merged into one hierarchy.
    /// </summary>
    GameObject CreateObjectInsideCellAtPosition(int objectType, Vector3 currentPosition)
    {
        return CreateObjectAtPosition(objectType, currentPosition, null, true);
    }

    /// <summary>
    /// Builds one cell after the level exists, with gridPosition given as (row, column). The result
    /// is not written to LevelGrid or to the array that BuildLevel returned.
    /// </summary>
    public GameObject BuildCell(int objectType, Vector2Int gridPosition)
    {
        Vector3 position = ConvertGridPositionToWorld(gridPosition,Vector2.zero);
        return CreateObjectInsideCellAtPosition(objectType, position);
    }

    /// <summary>
    /// The grid position is the tower's anchor cell. The offset of half of size - (1,1) centres a
    /// tower larger than one cell over its footprint.
    /// </summary>
    public TowerController AddTower(TowerTypes towerType, int level, Vector2Int gridPosition, bool activate)
    {
        // Example: a 3 by 3 tower at cell (2, 2) on the 6 by 4 field has a cell centre of (-0.5,
        // -0.5) and an offset of (1, 1), so it lands at (-1.5, 0.5), the centre of rows 0 to 2 and
        // columns 0 to 2.
        Vector2Int towerSize = TowersHelper.GetSize(towerType);
        Vector3 position = ConvertGridPositionToWorld(gridPosition, ((Vector2)towerSize - Vector2.one) / 2f);
        return AddTower(towerType, level, (Vector2)position,  activate);
    }

    /// <summary>
    /// Places the copy at the given world position. Levels above 1 go through Upgrade(level), so a
    /// level of 1 or less skips it. The prefab must carry a TowerController, which is read without
    /// a null check.
    /// </summary>
    private TowerController AddTower(TowerTypes towerType, int level, Vector2 position, bool activate)
    {
        var tower = Instantiate(BuildTowersHelper.GetTowerPrefab(towerType));
        tower.transform.position = position;
        TowerController towerController = tower.GetComponent<TowerController>();
        if (level > 1)
        {
            towerController.Upgrade(level);
        }

        if (activate)
        {
            towerController.Activate();
        }
        return towerController;
    }

    /// <summary>
    /// The position is used as a world position. Only these six types are handled; any other leaves
    /// currentObject null, and the position assignment below throws a NullReferenceException.
    /// </summary>
    public GameObject AddLevelObject(BlockType type, Vector2 position)
    {
        GameObject currentObject = null;
        switch (type)
        {
            case BlockType.Tree:
                currentObject = Instantiate(_tree);
                break;
            case BlockType.SmallTree:
                currentObject = Instantiate(_smallTree);
                break;
            case BlockType.Stone:
                currentObject = Instantiate(_stone);
                break;
            case BlockType.SmallIsland:
                currentObject = Instantiate(_smallIsland);
                break;
            case BlockType.MediumIsland:
                currentObject = Instantiate(_mediumIsland);
                break;
            case BlockType.TrainingTarget:
                currentObject = Instantiate(_trainingTarget);
                break;
        }

        currentObject.transform.position = position;
        return currentObject;
    }

    /// <summary>
    /// Builds without collecting decorations or towers, and the returned grid is discarded.
    /// </summary>
    public void SetLevelData(LevelData levelData)
    {
        BuildLevel(levelData);
    }

    /// <summary>
    /// Takes effect on the next BuildLevel; a count of 0 visits only the real field.
    /// </summary>
    public void SetAdditionalFakeCellsCount(int count)
    {
        _additionalCellsCount = count;
    }
}
