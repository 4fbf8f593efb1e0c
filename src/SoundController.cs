using UnityEngine;

/// <summary>
/// One per scene. Plays the game's short sounds through a single AudioSource; the static Play goes
/// through the instance of the current scene.
/// </summary>
public class SoundController : MonoBehaviour
{
    [SerializeField] private AudioClip _towerBuildClip;
    [SerializeField] private AudioClip _enemyEndClip;
    [SerializeField] private AudioClip _crystalCollectedClip;
    [SerializeField] private AudioClip _bigLightningClip;

    private static SoundController s_instance;
    private AudioSource _audioSource;

    void Awake()
    {
        s_instance = this;
        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.playOnAwake = false;
    }

    public static void Play(SoundTypes type)
    {
        switch (type)
        {
            case SoundTypes.CrystallCollected:
                s_instance.PlayClip(s_instance._crystalCollectedClip);
                break;
            case SoundTypes.BigLightning:
                s_instance.PlayClip(s_instance._bigLightningClip);
                break;
        }
    }

    public void PlayTowerBuild()
    {
        PlayClip(_towerBuildClip);
    }

    public void PlayEnemyEnd()
    {
        PlayClip(_enemyEndClip);
    }

    private void PlayClip(AudioClip clip)
    {
        // PlayOneShot lets sounds overlap on the one source.
        _audioSource.PlayOneShot(clip, 1f);
    }
}
