/// <summary>
/// Numbering starts at 1, so zero, and default(EnemyType), matches no member.
/// </summary>
public enum EnemyType
{
    Normal = 1,
    Fast = 2,
    Slow = 3,
    SlowResist = 4,
    Strong = 5,
    Boss = 6
}
