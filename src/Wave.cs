/// <summary>
/// One wave as WavesBuilder makes it. enemyHealth is the base health, scaled per enemy type by
/// Constants.GetEnemyHealthMultipler.
/// </summary>
public class Wave
{
    public int number;
    public WaveType type;
    public int enemiesCount;
    public int defaultEnemiesCount;
    public int enemyHealth;
    public int enemyPrice;
    public int enemyDamage;
}
