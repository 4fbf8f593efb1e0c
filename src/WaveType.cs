/// <summary>
/// Six kinds of wave, listed as named; Normal is the default value, 0.
/// </summary>
public enum WaveType
{
    Normal,
    Fast,
    Slow,
    SlowResist,
    Boss,
    NormalAndFast
}
