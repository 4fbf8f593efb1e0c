/*
 * Drives the in-game HUD: gold, lives and wave text, the buy-tower panel, the selected-tower
 * panel, tutorial hints, pause, and the win and lose screens. Button handlers forward player
 * actions to the IInterfaceControllerDelegate given to SetDelegate, so SetDelegate must be called
 * before any button is used. Game code pushes state back through SetGold, SetLives, SetWave and
 * SetTowerOpened. SetTowerOpened has to run before SetGold, because SetGold walks the price
 * dictionary that SetTowerOpened builds, and that dictionary is null until then. Gold and the
 * shown tower's upgrade price are kept together so that the upgrade button can be re-enabled when
 * gold changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Implements IDragButtonsDelegate so the DragButton on each tower button reports drag start and
/// end through ButtonSelected and ButtonDeselected.
/// </summary>
public class InterfaceController : MonoBehaviour, IDragButtonsDelegate
{
	[SerializeField]
	private Text _goldText;
	[SerializeField]
	private Text _livesText;
	[SerializeField]
	private Text _wavesText;
	[SerializeField]
	private NewWavePanelController _newWavePanelController;

	[SerializeField]
	private Text _sellTowerButtonPriceText;

	[SerializeField]
	private Text _attackDamageTowerText;
	[SerializeField]
	private Text _attackDelayTowerText;

	[SerializeField]
	private Text _starsPauseText;

	[SerializeField]
	private GameObject _buyTowerPanel;
	[SerializeField]
	private Animator _bottomPanelAnimator;
	[SerializeField]
	private Animator _cancelActionPanelAnimator;
	[SerializeField]
	private SelectedTowerPanel _currentTowerPanel;
	[SerializeField]
	private GameObject _pausePanel;
	[SerializeField]
	private GameObject _startGameHint;
	[SerializeField]
	private GameObject _tutorialNode;
	[SerializeField]
	private GameObject _tutorialWorldSpaceHandPrefab;
	[SerializeField]
	private GameObject _winGameScreen;
	[SerializeField]
	private GameObject _looseGameScreen;

	[SerializeField]
	private Sprite _enemyIconSimple;
	[SerializeField]
	private Sprite _enemyIconFast;
	[SerializeField]
	private Sprite _enemyIconSlow;

	[SerializeField]
	private Sprite[] _speedButtonsSprites;

	[SerializeField]
	private GameObject[] _towerButtons;

	
	/// <summary>
	/// Receives every forwarded action; it stays null until SetDelegate is called.
	/// </summary>
	private IInterfaceControllerDelegate _delegate;
	
	
	/// <summary>
	/// Maps each opened tower button to its level-1 price. SetGold uses it to toggle which buttons
	/// are interactable.
	/// </summary>
	private Dictionary<GameButton, int> _buttonPricesDictionary;
	/// <summary>
	/// Last value passed to SetGold, compared with the upgrade price when the tower panel opens.
	/// </summary>
	private int _currentGold;
	/// <summary>
	/// Upgrade price of the tower in the panel. A negative value means the upgrade is locked, and 0
	/// shows a price but keeps the button disabled.
	/// </summary>
	private int _upgradePrice;

	/// <summary>
	/// Visible world-space width and height, computed in Start and used to clamp the buy panel.
	/// </summary>
	private Vector2 _screenSize;

	/// <summary>
	/// Set by the win and lose screens so that Escape no longer toggles pause.
	/// </summary>
	private bool _gameOver;

	/// <summary>
	/// Created lazily from the prefab at hint step 3, then reused by toggling it active.
	/// </summary>
	private GameObject _tutorialWorldSpaceHand;

	private Color _buttonDefaultColor;
	private Color _buttonSelectedColor;
	private Color _buttonRedColor;

	/// <summary>
	/// The first tap on sell only arms it; the second tap sells.
	/// </summary>
	private bool _sellButtonClicked;

	
	void Start () 
	{
		_buttonDefaultColor = Color.white;
		_buttonSelectedColor = new Color(0.66f, 0.92f, 0.93f);
		_buttonRedColor = new Color(1f, 0.58f, 0.58f);

		_gameOver = false;

		// For example, orthographicSize 5 on a 1920x1080 screen gives a height of 10 and a width
		// of 10 / 1080 * 1920 ≈ 17.78 units.
		float height = Camera.main.orthographicSize * 2;
		float width = height / Screen.height * Screen.width;
		_screenSize = new Vector2(width, height);
	}
	
	void Update ()
	{
		if (!_gameOver && Input.GetKeyDown(KeyCode.Escape))
		{
			if (_pausePanel.activeInHierarchy)
			{
				ResumeButton();
			}
			else
			{
				PauseButton();
			}
		}
	}

	/// <summary>
	/// Activates the one of HintText to HintText6 that matches number; values outside 0 to 6 leave
	/// the texts as they are. On level 1 the tutorial node is always shown. On other levels the
	/// world-space hand is hidden except at step 3, and the node is hidden except at steps 0 and 4.
	/// </summary>
	public void ShowHintNumber(int number = 0)
	{
		// Null once RemoveHintAboutStartGame has run, which turns every later call into a no-op.
		if (_startGameHint != null)
		{
			_startGameHint.SetActive(true);
			if (GameController.SelectedLevel == 1)
			{
				_tutorialNode.SetActive(true);
			}
			else
			{
				if (number != 3 && _tutorialWorldSpaceHand != null)
				{
					_tutorialWorldSpaceHand.SetActive(false);
				}

				if (number != 0 && number != 4)
				{
					_tutorialNode.SetActive(false);
				}
			}

			var hintTransform = _startGameHint.transform;
			
			if (number == 0)
			{
				hintTransform.Find("HintText").gameObject.SetActive(true);
				hintTransform.Find("HintText1").gameObject.SetActive(false);
				hintTransform.Find("HintText2").gameObject.SetActive(false);
				hintTransform.Find("HintText3").gameObject.SetActive(false);
				hintTransform.Find("HintText4").gameObject.SetActive(false);
				hintTransform.Find("HintText5").gameObject.SetActive(false);
				hintTransform.Find("HintText6").gameObject.SetActive(false);
			}
			else if (number == 1)
			{
				hintTransform.Find("HintText").gameObject.SetActive(false);
				hintTransform.Find("HintText1").gameObject.SetActive(true);
				hintTransform.Find("HintText2").gameObject.SetActive(false);
				hintTransform.Find("HintText3").gameObject.SetActive(false);
				hintTransform.Find("HintText4").gameObject.SetActive(false);
				hintTransform.Find("HintText5").gameObject.SetActive(false);
				hintTransform.Find("HintText6").gameObject.SetActive(false);
			}
			else if (number == 2)
			{
				hintTransform.Find("HintText").gameObject.SetActive(false);
				hintTransform.Find("HintText1").gameObject.SetActive(false);
				hintTransform.Find("HintText2").gameObject.SetActive(true);
				hintTransform.Find("HintText3").gameObject.SetActive(false);
				hintTransform.Find("HintText4").gameObject.SetActive(false);
				hintTransform.Find("HintText5").gameObject.SetActive(false);
				hintTransform.Find("HintText6").gameObject.SetActive(false);
			}
			else if (number == 3)
			{
				// The hand is instantiated only once; later step-3 calls reactivate it.
				if (_tutorialWorldSpaceHand == null)
				{
					_tutorialWorldSpaceHand = Instantiate(_tutorialWorldSpaceHandPrefab);
				}
				else
				{
					_tutorialWorldSpaceHand.SetActive(true);
				}

				hintTransform.Find("HintText").gameObject.SetActive(false);
				hintTransform.Find("HintText1").gameObject.SetActive(false);
				hintTransform.Find("HintText2").gameObject.SetActive(false);
				hintTransform.Find("HintText3").gameObject.SetActive(true);
				hintTransform.Find("HintText4").gameObject.SetActive(false);
				hintTransform.Find("HintText5").gameObject.SetActive(false);
				hintTransform.Find("HintText6").gameObject.SetActive(false);
			}
			else if (number == 4)
			{
				_tutorialNode.SetActive(true);
				// Needs an Animator under the tutorial node that has this state name.
				_tutorialNode.GetComponentInChildren<Animator>().Play("TutorialHandClick");
				
				hintTransform.Find("HintText").gameObject.SetActive(false);
				hintTransform.Find("HintText1").gameObject.SetActive(false);
				hintTransform.Find("HintText2").gameObject.SetActive(false);
				hintTransform.Find("HintText3").gameObject.SetActive(false);
				hintTransform.Find("HintText4").gameObject.SetActive(true);
				hintTransform.Find("HintText5").gameObject.SetActive(false);
				hintTransform.Find("HintText6").gameObject.SetActive(false);
			}
			else if (number == 5)
			{
				_tutorialNode.SetActive(true);
				_tutorialNode.GetComponentInChildren<Animator>().Play("TutorialHandDragSkill");
				
				hintTransform.Find("HintText").gameObject.SetActive(false);
				hintTransform.Find("HintText1").gameObject.SetActive(false);
				hintTransform.Find("HintText2").gameObject.SetActive(false);
				hintTransform.Find("HintText3").gameObject.SetActive(false);
				hintTransform.Find("HintText4").gameObject.SetActive(false);
				hintTransform.Find("HintText5").gameObject.SetActive(true);
				hintTransform.Find("HintText6").gameObject.SetActive(false);
			}
			else if (number == 6)
			{
				hintTransform.Find("HintText").gameObject.SetActive(false);
				hintTransform.Find("HintText1").gameObject.SetActive(false);
				hintTransform.Find("HintText2").gameObject.SetActive(false);
				hintTransform.Find("HintText3").gameObject.SetActive(false);
				hintTransform.Find("HintText4").gameObject.SetActive(false);
				hintTransform.Find("HintText5").gameObject.SetActive(false);
				hintTransform.Find("HintText6").gameObject.SetActive(true);
			}
		}
	}

	private void ShowHintAboutStartGame()
	{
		_startGameHint.SetActive(true);
		if (GameController.SelectedLevel == 1)
		{
			_tutorialNode.SetActive(true);
		}
	}

	public void HideHintAboutStartGame()
	{
		_startGameHint.SetActive(false);
		// The tutorial node is hidden on levels 1 and 5 only.
		if (GameController.SelectedLevel == 1 || GameController.SelectedLevel == 5)
		{
			_tutorialNode.SetActive(false);
		}
	}

	public void RemoveHintAboutStartGame()
	{
		// Removes the hints permanently. The null checks on _startGameHint in ShowHintNumber and
		// the drag callbacks then skip all hint work.
		Destroy(_startGameHint);
		Destroy(_tutorialNode);

		_startGameHint = null;
		_tutorialNode = null;
		_tutorialWorldSpaceHandPrefab = null;

		if (_tutorialWorldSpaceHand != null)
		{
			Destroy(_tutorialWorldSpaceHand);
			_tutorialWorldSpaceHand = null;
		}
	}

	/// <summary>
	/// Swaps the buy panel for the selected-tower panel and disarms sell, so a tap left armed on an
	/// earlier tower never sells this one.
	/// </summary>
	private void ShowCurrentTowerPanel(int sellPrice, float damage, float attackDelay, float slowRatio, Vector2 position)
	{
		_currentTowerPanel.gameObject.SetActive(true);
		_buyTowerPanel.SetActive(false);
		SetSellButtonActive(false);
		_currentTowerPanel.SetSellPrice(sellPrice);
		_currentTowerPanel.SetTowerParameters(damage, attackDelay, slowRatio);
		if (_currentTowerPanel.InWorldSpace)
		{
			_currentTowerPanel.gameObject.transform.position = position;
			// A world-space panel near an edge flips so it stays on screen. With orthographicSize
			// 5, y > 3 uses the bottom view and y < -3 uses the top view.
			if (position.y > Camera.main.orthographicSize - 2)
			{
				_currentTowerPanel.SetBottomView();
			}
			else if (position.y < -Camera.main.orthographicSize + 2)
			{
				_currentTowerPanel.SetTopView();
			}
			else
			{
				_currentTowerPanel.SetDefaultView();
			}
		}
	}

	public void ShowCurrentTowerPanelWithUpgradePrice(Vector2 position, int upgradePrice, int sellPrice, float damage, float attackDelay, float slowRatio)
	{
		ShowCurrentTowerPanel(sellPrice, damage, attackDelay, slowRatio, position);
		_upgradePrice = upgradePrice;
		// A negative price locks the upgrade. A positive price is enabled only when current gold
		// covers it.
		if (_upgradePrice >= 0)
		{
			_currentTowerPanel.SetUpgradePrice(upgradePrice);
			_currentTowerPanel.SetUpgradeEnabled(upgradePrice > 0 && upgradePrice <= _currentGold);
		}
		else
		{
			_currentTowerPanel.SetUpgradeLocked();
		}
	}

	public void ShowCurrentTowerPanelWithUpgradePrice(int upgradePrice, int sellPrice, float damage, float attackDelay, float slowRatio)
	{
		// Keeps the panel at its current position, so its contents refresh in place, for example
		// after an upgrade.
		ShowCurrentTowerPanelWithUpgradePrice(_currentTowerPanel.gameObject.transform.position, upgradePrice, sellPrice, damage, attackDelay, slowRatio);
	}

	public void ShowTowersPanel(bool show)
    {
	    _buyTowerPanel.SetActive(show);
    }

	public void ShowTowersPanel(Vector2 position)
	{
		// Passing 0 clears all button highlights.
		HighlightTowerButton(0);
		float yOffset = 0.0f;
		// With a screen height of 10 the threshold is 5 - 2.35 = 2.65, so a tap at y = 3 puts the
		// panel at 0.35. X is kept 3.2 units inside each edge: for a width of 17.78, x is clamped
		// to ±5.69.
		if (position.y > _screenSize.y / 2 - 2.35f)
		{
			yOffset = -2.65f;
		}
		Vector2 towerPanelPosition = new Vector2(Mathf.Min(Mathf.Max(-_screenSize.x / 2 + 3.2f, position.x), _screenSize.x / 2 - 3.2f), position.y + yOffset);
		_buyTowerPanel.transform.position = towerPanelPosition;
		_buyTowerPanel.SetActive(true);
	}

	public void HideCurrentTowerPanel()
	{
		_currentTowerPanel.gameObject.SetActive(false);
		_sellButtonClicked = false;
	}

	public void HighlightTowerButton(int buttonNumber)
	{
		// buttonNumber is 1-based; any value out of range resets every button to the default
		// color.
		if (buttonNumber > 0 && buttonNumber <= _towerButtons.Length)
		{
			for (int i = 0; i < _towerButtons.Length; i++)
			{
				Image image = _towerButtons[i].GetComponent<Image>();
				if (buttonNumber == i + 1)
				{
					image.color = _buttonSelectedColor;
				}
				else
				{
					image.color = _buttonDefaultColor;
				}
			}
		}
		else
		{
			for (int i = 0; i < _towerButtons.Length; i++)
			{
				Image image = _towerButtons[i].GetComponent<Image>();
				image.color = _buttonDefaultColor;
			}
		}
	}

	private void SetSellButtonActive(bool active)
	{
		// Updates both the arming flag and the sell button's red or default tint.
		_sellButtonClicked = active;
		if (active)
		{
			_currentTowerPanel.HighlightSellButton(_buttonRedColor);
		}
		else
		{
			_currentTowerPanel.HighlightSellButton(_buttonDefaultColor);
		}
	}
	
	
	public void BuyTowerButton()
	{
		_delegate.BuyTower();
	}

	public void SelectBuyTowerButton(int type)
	{
		// PreviewTower returns true when a second tap on the same button bought the previewed
		// tower, so the build panel is closed.
		bool bought = _delegate.PreviewTower(type);
		if (bought)
		{
			CancelBuildButton();
		}
	}

	public void CancelBuildButton()
	{
		_delegate.DeselectTower();
	}

	public void DeselectCurrentTowerButton()
	{
		_delegate.DeselectTower();
	}
	
	public void UpgradeButton()
	{
		_delegate.UpgradeTower();
		// An upgrade disarms sell, so the next sell tap only arms it again.
		SetSellButtonActive(false);
	}

	public void SellButton()
	{
		if (_sellButtonClicked)
		{
			_delegate.SellTower();
		}
		else
		{
			SetSellButtonActive(true);
		}
	}

	public void PauseButton()
    {
	    _pausePanel.SetActive(true);
	    _delegate.PauseGame(true);
	    // Shows the total stars saved in GameData on the pause panel.
	    _starsPauseText.text = GameData.GetData(DataKey.TotalStars).ToString();
    }

	public void SpeedButton(Image buttonImage)
	{
		// ChangeSpeed returns a 1-based level that indexes the sprites. The height stays the same
		// and the width follows the sprite's aspect: a height of 80 with a 100x50 sprite gives a
		// scale of 1.6 and a size of 160x80.
		int speedLevel = _delegate.ChangeSpeed();
		buttonImage.sprite = _speedButtonsSprites[speedLevel - 1];
		float originalHeight = buttonImage.rectTransform.sizeDelta.y;
		float spriteHeight = buttonImage.sprite.rect.size.y;
		float scale = originalHeight / spriteHeight;
		buttonImage.rectTransform.sizeDelta = buttonImage.sprite.rect.size * scale;
	}
    
	public void RestartButton()
    {
	    _delegate.RestartGame();
    }
	
	public void MainMenuButton()
    {
	    _delegate.MainMenuClicked();
    }

    public void ResumeButton()
    {
	    _pausePanel.SetActive(false);
	    _delegate.PauseGame(false);
    }
	
	
	public void NextLevelButton()
	{
		_delegate.NextLevelClicked();
	}

	public void ShowWinScreen(int stars, int level)
	{
		// Ends Escape handling and deselects any tower that is being built or selected.
		_gameOver = true;
		CancelBuildButton();
		_winGameScreen.SetActive(true);
		_winGameScreen.GetComponent<WinGameScreenController>().Setup(stars, level);
	}

	public void ShowLooseScreen()
	{
		_gameOver = true;
		CancelBuildButton();
		_looseGameScreen.SetActive(true);
	}

	public void SetDelegate(IInterfaceControllerDelegate newDelegate)
	{
		_delegate = newDelegate;
	}

	public void SetGold(int gold)
	{
		_currentGold = gold;
        _goldText.text = gold.ToString();
		// A tower button is interactable only when its price is at most the gold.
		foreach(KeyValuePair<GameButton, int> pair in _buttonPricesDictionary)
		{
			bool interactable = pair.Value <= gold;
			pair.Key.SetInteractable(interactable);
		}
		// Re-checks the upgrade button only while the panel is visible and the price is positive.
		if (_upgradePrice > 0 && _currentTowerPanel.gameObject.activeInHierarchy)
		{
			_currentTowerPanel.SetUpgradeEnabled(_upgradePrice <= gold);
		}
    }

    public void SetLives(int lives)
    {
        _livesText.text = lives.ToString();
    }
	
	public void SetTowerOpened(int towersOpened)
	{
		// Rebuilt on each call, so only buttons for towers 1 to towersOpened keep prices; button index i
		// maps to tower type i+1 at level 1.
		_buttonPricesDictionary = new Dictionary<GameButton, int>();
		for (int i = 0; i < _towerButtons.Length; i++)
		{
			int towerType = i + 1;
			GameButton button = _towerButtons[i].GetComponent<GameButton>();
			bool opened = towerType <= towersOpened;
			button.SetEnabled(opened);
			if (opened)
			{
				int price = TowersHelper.GetPrice((TowerTypes)towerType, 1);
				button.SetPrice(price);
				_buttonPricesDictionary.Add(button, price);
			}

			// Buttons without a DragButton get no drag callbacks.
			DragButton dragButton = _towerButtons[i].GetComponent<DragButton>();
			if (dragButton != null)
			{
				dragButton.Delegate = this;
			}
		}
	}

	public void SetWave(int waveNumber, int maxWaveNumber, int health1, EnemyType type1, int health2, EnemyType type2)
	{
		_wavesText.text = waveNumber + " / " + maxWaveNumber;
		// The panel receives each enemy type before its health, in a different order from this
		// method's parameters.
		_newWavePanelController.SetEnemies(waveNumber, maxWaveNumber, type1, health1, type2, health2);
	}

	/// <summary>
	/// Returns null for any enemy type without an icon.
	/// </summary>
	private Sprite GetEnemyIconByType(EnemyType type)
	{
		switch (type)
		{
			case EnemyType.Normal:
				return _enemyIconSimple;
			case EnemyType.Fast:
				return _enemyIconFast;
			case EnemyType.Slow:
				return _enemyIconSlow;
			default:
				return null;
		}
	}

	public void ButtonSelected(int number)
	{
		// While a tower is dragged, the bottom panel hides, the cancel panel shows, and the start
		// hint is hidden.
		_delegate.TowerDragStarted(number);
		_bottomPanelAnimator.SetBool("visible", false);
		_cancelActionPanelAnimator.SetBool("visible", true);
		if (_startGameHint != null)
		{
			HideHintAboutStartGame();
		}
	}

	public void ButtonDeselected(int number)
	{
		// Restores the panels and shows the start hint again if it has not been removed.
		_bottomPanelAnimator.SetBool("visible", true);
		_cancelActionPanelAnimator.SetBool("visible", false);
		if (_startGameHint != null)
		{
			ShowHintAboutStartGame();
		}
	}

	public void DragMovedTo(Vector2 position)
	{
	}
}
