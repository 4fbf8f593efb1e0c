/// <summary>
/// Enemy kinds are numbered from 1; none = 0, the default, stands for no enemy.
/// </summary>
public enum EnemyType
{
    none = 0,
    Normal = 1,
    Fast = 2,
    Slow = 3,
    SlowResist = 4,
    Strong = 5,
    Boss = 6
}
