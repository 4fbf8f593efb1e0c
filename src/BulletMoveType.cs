/// <summary>
/// Two bullet movement kinds; Default is zero, hence the enum default.
/// </summary>
public enum BulletMoveType
{
    Default,
    Rocket
}
