/*
 * Turns pointer input over a rectangular grid of cell types into cell clicks for an
 * ILevelGridDelegate, and shows a placement cursor and a grid border. World positions are rounded
 * to the nearest integer and mapped to [row, column] around _gridCenter, which GenerateGrid sets
 * along with _grid. When a cursor is set and active, Update moves it while the left button is held
 * and tints it green or red by the build check, and the click fires on release; otherwise it fires
 * on press. Failed or outside clicks call GridClickedOutside and flash the border, which stays on
 * for good after AddLineRendererPermanent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receives grid clicks. IsCellEmpty lets the receiver veto cells in the placement check.
/// </summary>
public interface ILevelGridDelegate
{
  void GridClicked(Vector3 cellPosition, Vector3 clickPosition, Vector2Int cellPositionInGrid, BlockType type);
  void GridClickedOutside();
  bool IsCellEmpty(Vector2Int gridPosition);
}

/// <summary>
/// The three cursor setters must run before the cursor is used, since Update and SetCursorActive
/// read all three transforms.
/// </summary>
public interface ILevelGridGeneratable
{
  void SetDelegate(ILevelGridDelegate newDelegate);
  void GenerateGrid(Vector2Int size);
  void FillCell(Vector2Int position, int type);
  void ClearCell(Vector2Int position);

  void SetCursorTransform(Transform tr);
  void SetCursorRangeTransform(Transform tr);
  void SetTowerCursorTransform(Transform tr);
  void SetCursorActive(bool isActive);
  void SetCursorSprite(Sprite sprite);
  void SetCursorSizeAndRange(Vector2Int size, float range);
}

public class EditorGrid : MonoBehaviour, ILevelGridGeneratable
{
  Transform _cursorTransform;
  Transform _cursorTowerTransform;
  Transform _cursorTowerRangeCircleTransform;
  SpriteRenderer _cursorSpriteRenderer;
  SpriteRenderer _cursorTowerSpriteRenderer;
  Sprite _defaultTowerCursorSprite;

  Vector2Int _cursorSize;
  /// <summary>
  /// Cell types indexed [row, column]; GenerateGrid sets every cell to 1.
  /// </summary>
  int [,]    _grid;
  /// <summary>
  /// Half the grid size as (width/2, height/2). World (0,0) maps to row _gridCenter.y, column
  /// _gridCenter.x.
  /// </summary>
  Vector2Int _gridCenter;

  ILevelGridDelegate _delegate;

  LineRenderer _lineRenderer;
  /// <summary>
  /// Seconds left before the border hides. -1 marks it permanent, and 0 or less otherwise means no
  /// countdown is running.
  /// </summary>
  float _timeToHideLineRenderer;


  void Start()
  {
    // A 1x1 footprint makes the footprint offset zero, and the build check then covers just the
    // pointed cell.
    _cursorSize = Vector2Int.one; 
  }

  void Update()
  {
    if (_lineRenderer != null) {
      if (_timeToHideLineRenderer > 0) {
        // -1 never counts down because only positive values are decremented.
        _timeToHideLineRenderer -= Time.deltaTime;
        if (_timeToHideLineRenderer <= 0) {
          _lineRenderer.enabled = false;
        }
      }
    }

    if (_cursorTransform != null) {
      // The cursor follows the pointer only while the left button is held or on the frame it is
      // released.
      if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
        if (_cursorTransform.gameObject.activeInHierarchy) {
          // Shifts the pointer so rounding lands on the footprint's bottom-right cell. A 2x2
          // cursor gives (0.5, -0.5) and a 1x1 cursor gives (0, 0).
          Vector3 footprintOffset = new Vector3((_cursorSize.x - 1) / 2f, (1 - _cursorSize.y) / 2f, 0);
          Vector3 fingerWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition) + Constants.FingerOffset;
          Vector3 fingerPosition = fingerWorld + footprintOffset;
          Vector2Int cellPosition = ConvertWorldPositionToGridPositionInCells(fingerPosition);
          Vector2 centerCellPosition = ConvertWorldPositionToCenterCellPosition(fingerPosition);

          bool isMouseOverUI = IsPointerOverUIObject();
          if (!isMouseOverUI) {
            _cursorTransform.GetComponent<SpriteRenderer>().color = Color.white;
            _cursorTowerTransform.GetComponent<SpriteRenderer>().color = Color.white;
            _cursorTowerRangeCircleTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.39215687f);
            // Subtracting the offset again puts the cursor sprite at the footprint's center, while
            // the tower sprite follows the unsnapped pointer.
            Vector3 cursorPosition = centerCellPosition - new Vector2(footprintOffset.x, footprintOffset.y);
            _cursorTransform.position = cursorPosition;
            _cursorTowerTransform.position = new Vector3(fingerWorld.x, fingerWorld.y, 0);
            bool isCorrectPosition = IsCellsAvaliableForBuild(cellPosition, _cursorSize);

            // On the release frame the tint is left as it was.
            if (Input.GetMouseButtonUp(0)) {
            }
            else if (isCorrectPosition) {
              _cursorSpriteRenderer.color = new Color(Color.green.r, Color.green.g, Color.green.b, 0.5f);
            }
            else {
              _cursorSpriteRenderer.color = new Color(Color.red.r, Color.red.g, Color.red.b, 0.5f);
            }
          }
          else {
            // Over UI every cursor sprite is made transparent instead of being hidden.
            _cursorTransform.GetComponent<SpriteRenderer>().color = Color.clear;
            _cursorTowerTransform.GetComponent<SpriteRenderer>().color = Color.clear;
            _cursorTowerRangeCircleTransform.GetComponent<SpriteRenderer>().color = Color.clear;
            _cursorSpriteRenderer.color = Color.clear;
          }
        }
      }
    }
  }


  void OnMouseDown()
  {
    // Clicks fire on press only when there is no active cursor. With an active cursor, OnMouseUp
    // fires them instead, after the drag.
    if (!IsPointerOverUIObject()) {
      if (_cursorTransform == null || !_cursorTransform.gameObject.activeInHierarchy) {
        GridClicked();
      }
    }
  }

  void OnMouseUp()
  {
    if (_cursorTransform == null || !_cursorTransform.gameObject.activeInHierarchy) {
      return;
    }

    // Releasing over UI cancels the drag as an outside click.
    if (IsPointerOverUIObject()) {
      _delegate.GridClickedOutside();
      return;
    }

    GridClicked();
  }

  void GridClicked()
  {
    Vector3 footprintOffset = new Vector3((_cursorSize.x - 1) / 2f, (1 - _cursorSize.y) / 2f, 0);
    Vector3 pointerWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    Vector3 fingerPosition = pointerWorld + Constants.FingerOffset + footprintOffset;

    Vector2Int cellPosition = ConvertWorldPositionToGridPositionInCells(fingerPosition);
    // Two cells are worked out: one from the offset finger position for cursor placement, and one
    // straight under the pointer for plain clicks.
    Vector2Int pointerCell = ConvertWorldPositionToGridPositionInCells(pointerWorld);
    bool isFingerPositionInsideGrid = cellPosition.x >= 0 && cellPosition.y >= 0 && cellPosition.x < _grid.GetLength(0) && cellPosition.y < _grid.GetLength(1);
    bool isPointerCellInsideGrid = pointerCell.x >= 0 && pointerCell.y >= 0 && pointerCell.x < _grid.GetLength(0) && pointerCell.y < _grid.GetLength(1);


    if (_cursorTransform == null) {
      // With no cursor a click outside the grid is ignored.
      if (isFingerPositionInsideGrid) {
        _delegate.GridClicked(ConvertWorldPositionToCenterCellPosition(fingerPosition), fingerPosition, cellPosition, (BlockType)_grid[cellPosition.x, cellPosition.y]);
      }
    }
    else if (!_cursorTransform.gameObject.activeInHierarchy) {
      // An inactive cursor means a plain click: the cell under the pointer is sent with no offset
      // and no build check.
      if (isPointerCellInsideGrid) {
        _delegate.GridClicked(ConvertWorldPositionToCenterCellPosition(pointerWorld), pointerWorld, pointerCell, (BlockType)_grid[pointerCell.x, pointerCell.y]);
      }
      else {
        _delegate.GridClickedOutside();
        ShowLineRenderer();
      }
    }
    else if (isFingerPositionInsideGrid) {
      // With an active cursor, the whole footprint must pass the build check before the click
      // reaches the delegate.
      bool isPositionCorrect = IsCellsAvaliableForBuild(cellPosition, _cursorSize);
      if (isPositionCorrect) {
        _delegate.GridClicked(ConvertWorldPositionToCenterCellPosition(fingerPosition), fingerPosition, cellPosition, (BlockType)_grid[cellPosition.x, cellPosition.y]);
      }
      else {
        _delegate.GridClickedOutside();
        ShowLineRenderer();
      }
    }
    else {
      _delegate.GridClickedOutside();
      ShowLineRenderer();
    }
  }

  bool IsCellsAvaliableForBuild(Vector2Int position, Vector2Int size)
  {
    // Walks the footprint up and to the left of the given cell, with size.y spanning rows and
    // size.x spanning columns. For size (2,2) at row 5, column 5 it checks rows 4 to 5 and columns
    // 4 to 5. Any cell out of bounds, not buildable per LevelAutoComplete, or vetoed by the
    // delegate fails the whole footprint.
    for (int i = position.x - size.y + 1; i <= position.x; i++) {
      for (int j = position.y - size.x + 1; j <= position.y; j++) {
        //Position is outside of grid
        if (i < 0 || j < 0 || i >= _grid.GetLength(0) || j >= _grid.GetLength(1)) {
          return false;
        }
        bool isPlaceAvaliable = LevelAutoComplete.IsPlaceToBuild(_grid[i, j]);
        bool isEmptyFromDelegate = _delegate.IsCellEmpty(new Vector2Int(i, j));
        if (!isPlaceAvaliable || !isEmptyFromDelegate) {
          return false;
        }
      }
    }
    return true;
  }

  Vector2 ConvertWorldPositionToCenterCellPosition(Vector3 worldPoint)
  {
    // Rounds half away from zero: 1.4 gives 1, 1.5 gives 2, and -1.6 gives -2.
    int x = (worldPoint.x > 0 ? (int)(worldPoint.x + 0.5f) : (int)(worldPoint.x - 0.5f));
    int y = (worldPoint.y > 0 ? (int)(worldPoint.y + 0.5f) : (int)(worldPoint.y - 0.5f));
    Vector2 cellPosition = new Vector2(x, y);
    return cellPosition;
  }

  public Vector2Int ConvertWorldPositionToGridPositionInCells(Vector3 worldPoint)
  {
    int x = (worldPoint.x > 0 ? (int)(worldPoint.x + 0.5f) : (int)(worldPoint.x - 0.5f));
    int y = (worldPoint.y > 0 ? (int)(worldPoint.y + 0.5f) : (int)(worldPoint.y - 0.5f));
    // Row grows as world y falls, and column grows with world x. With _gridCenter (4,3), world
    // (1.2, 0.7) rounds to (1,1) and maps to row 2, column 5.
    Vector2Int cellPosition = new Vector2Int(_gridCenter.y - y, _gridCenter.x + x);
    return cellPosition;
  }

  bool IsPointerOverUIObject()
  {
    // Raycasts every EventSystem raycaster at the mouse position; any hit counts as the pointer
    // being over UI.
    PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
    eventDataCurrentPosition.position = Input.mousePosition;
    List<RaycastResult> results = new List<RaycastResult>();
    EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
    return results.Count > 0;
  }

  //ILevelGridGeneratable
  public void SetDelegate(ILevelGridDelegate newDelegate)
  {
    _delegate = newDelegate;
  }

  public void GenerateGrid(Vector2Int size)
  {
    // Rows come from size.y and columns from size.x, matching the [row, column] use everywhere
    // else.
    _grid = new int[size.y, size.x];
    for (int i = 0; i < _grid.GetLength(0); i++) {
      for (int j = 0; j < _grid.GetLength(1); j++) {
        _grid[i, j] = 1;
      }
    }
    _gridCenter = new Vector2Int(size.x / 2, size.y / 2);
  }

  void AddLineRenderer(Vector2Int size)
  {
    // Reuses a LineRenderer already on the object and adds one only if none exists.
    if (_lineRenderer == null) {
      _lineRenderer = GetComponent<LineRenderer>();
      if (_lineRenderer == null) {
        _lineRenderer = gameObject.AddComponent<LineRenderer>();
      }
    }

    _lineRenderer.positionCount = 4;
    // Four corners of a rectangle centered on the origin; size (8,6) gives (-4,3), (4,3), (4,-3)
    // and (-4,-3).
    _lineRenderer.SetPositions(new Vector3[] { new Vector3(-size.x / 2f, size.y / 2f, 0),
       new Vector3(size.x / 2f, size.y / 2f, 0),
       new Vector3(size.x / 2f, -size.y / 2f, 0),
       new Vector3(-size.x / 2f, -size.y / 2f, 0) });
  }

  public void AddLineRendererPermanent(Vector2Int size)
  {
    AddLineRenderer(size);
    ShowLineRenderer();
    // Set after ShowLineRenderer so the -1 permanent marker replaces the flash timer.
    _timeToHideLineRenderer = -1;
  }

  void ShowLineRenderer()
  {
    if (_lineRenderer != null) {
      _lineRenderer.enabled = true;
      // A temporary flash, hidden by Update after half a second; a permanent border stays.
      if (_timeToHideLineRenderer != -1) {
        _timeToHideLineRenderer = 0.5f;
      }
    }
  }

  public void ClearCell(Vector2Int position)
  {
    // Marks the cell with type 0; position is (row, column).
    _grid[position.x, position.y] = 0;
  }

  public void FillCell(Vector2Int position, int type)
  {
    _grid[position.x, position.y] = type;
  }

  public void SetCursorTransform(Transform tr)
  {
    _cursorTransform = tr;
    _cursorSpriteRenderer = _cursorTransform.GetComponent<SpriteRenderer>();
  }

  public void SetCursorRangeTransform(Transform tr)
  {
    _cursorTowerRangeCircleTransform = tr;
  }

  public void SetTowerCursorTransform(Transform tr)
  {
    _cursorTowerTransform = tr;
    _cursorTowerSpriteRenderer = _cursorTowerTransform.GetComponent<SpriteRenderer>();
    // The sprite present now is kept as the default that SetCursorActive(false) restores.
    _defaultTowerCursorSprite = _cursorTowerSpriteRenderer.sprite;
  }

  public void SetCursorActive(bool isActive)
  {
    _cursorTransform.gameObject.SetActive(isActive);
    _cursorTowerTransform.gameObject.SetActive(isActive);
    if (!isActive) {
      _cursorTowerSpriteRenderer.sprite = _defaultTowerCursorSprite;
    }
  }

  public void SetCursorSprite(Sprite sprite)
  {
    _cursorTowerSpriteRenderer.sprite = sprite;
  }
  
  public void SetCursorSizeAndRange(Vector2Int size, float range)
  {
    _cursorSize = size;
    _cursorTransform.localScale = new Vector3(_cursorSize.x, _cursorSize.y, 1);
    // The range is doubled to a diameter and divided by the footprint size on each axis. Range 3
    // with a 2x1 footprint gives a scale of (3, 6).
    float attackRange = range * 2;
    _cursorTowerRangeCircleTransform.localScale = new Vector3(attackRange / _cursorSize.x, attackRange / _cursorSize.y);
  }
}
