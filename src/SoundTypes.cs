/// <summary>
/// Two sound kinds: CrystallCollected is 0 and BigLightning is 1.
/// </summary>
public enum SoundTypes
{
    CrystallCollected,
    BigLightning
}
