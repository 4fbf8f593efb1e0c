/// <summary>
/// Block codes 2X1..2X3 map to type X, and tower button i maps to type i + 1, so the numbers are
/// fixed.
/// </summary>
public enum TowerTypes
{
    None = 0,
    Simple = 1,
    Big = 2,
    Frost = 3,
    Electro = 4,
    Sniper = 5,
    Energy = 6,
    Artillery = 7
}
