/*
 * Keeps one music player across scene loads. The first instance marks itself DontDestroyOnLoad,
 * and any later copy destroys its own GameObject. It starts mainMusic on Start, and other scripts
 * switch its clip through the static instance.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public AudioClip mainMusic;
    public AudioClip victoryMusic;
    public AudioClip explosionSound;

    public static MusicManager instance;
    public AudioSource source;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        PlayMusic(mainMusic);
    }

    public void PlayVictoryMusic()
    {
        source.clip = victoryMusic;
        source.Play();
    }
    
    public void PlayExplosion()
    {
        if (explosionSound)
        {
            source.PlayOneShot(explosionSound);
        }
    }

    public void PlayNothing()
    {
        source.clip = null;
    }

    public void PlayMusic(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }
}
