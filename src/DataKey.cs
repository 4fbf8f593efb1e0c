/// <summary>
/// Keys start at 1, so default(DataKey), which is zero, names no key.
/// </summary>
public enum DataKey
{
    LevelFinished = 1,
    LevelStars = 2,
    TotalStars = 3,
    TowerOpened = 4,
    UpgradeOpened = 5,
    DeveloperRateUsShowed = 6,
    DeveloperCommunityJoinShowed = 7,
    NoAd = 8,
    CrystalsCount = 9,
}
