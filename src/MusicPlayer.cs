/*
 * Keeps a single music player alive across scene loads and plays its clips one after another,
 * looping through the array from a random start.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    [SerializeField] private AudioClip[] _backgroundMusic;

    static GameObject musicPlayer;
    private int _currentTrackNumber;
    private AudioSource _audioSource;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        StartRandom();
    }

    void Awake()
    {
        // The first instance is stored in the static field and kept across loads; any later copy
        // destroys its own object.
        if (musicPlayer == null)
        {
            musicPlayer = this.gameObject;
            DontDestroyOnLoad(musicPlayer);
        }
        else if (musicPlayer != this.gameObject)
        {
            Destroy(this.gameObject);
        }
    }

    private void Update()
    {
        if (!_audioSource.isPlaying)
        {
            PlayNext();
        }
    }

    private void StartRandom()
    {
        // The int overload of Random.Range excludes the upper bound, and PlayNext adds one before
        // playing, so with 3 clips a draw of 2 plays clip 0 first. At least one clip is needed for
        // the modulo.
        _currentTrackNumber = Random.Range(0, _backgroundMusic.Length);
        PlayNext();
    }

    private void PlayNext()
    {
        _currentTrackNumber++;
        _currentTrackNumber %= _backgroundMusic.Length;
        _audioSource.clip = _backgroundMusic[_currentTrackNumber];
        _audioSource.Play();
    }
}
