public interface IInterfaceControllerDelegate
{
    /// <summary>
    /// Returns true when the tap bought the previewed tower, so the build panel closes.
    /// </summary>
    bool PreviewTower(int type);
    void BuyTower();
    void DeselectTower();
    void UpgradeTower();
    void SellTower();
    void PauseGame(bool pause);
    /// <summary>
    /// Returns the new 1-based speed level.
    /// </summary>
    int ChangeSpeed();
    void RestartGame();
    void MainMenuClicked();
    void NextLevelClicked();
    void TowerDragStarted(int type);
}
