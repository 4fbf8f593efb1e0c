/// <summary>
/// Reports how many waves there are and builds a Wave from its number.
/// </summary>
public interface IWavesBuilder
{
    int GetWavesCount();
    Wave CreateWave(int waveNumber);
}
