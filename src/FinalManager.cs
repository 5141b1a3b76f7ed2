/*
 * Runs the final scene. Start toggles the era if it is present and clears the music clip. When an
 * object tagged Trolley enters the trigger, PlayEnd sets the static isFinal, plays the explosion
 * and victory music if a MusicManager exists, shows the future object hidden in Awake, and calls
 * MultiverseManager.GameOver.
 */
using UnityEngine;

public class FinalManager : MonoBehaviour {
    public static FinalManager instance;
    public static bool isFinal;

    [SerializeField] private GameObject future;
    public static bool disableTeleport;

    private void Awake() {
        instance = this;
        future.SetActive(false);
    }

    private void Start() {
        if (MultiverseManager.now == TimeEra.present) {
            MultiverseManager.instance.ToggleTimeEra();
        }

        if (MusicManager.instance != null) {
            MusicManager.instance.PlayNothing();
        }
    }

    public void PlayEnd()
    {
        isFinal = true;
        if (MusicManager.instance != null)
        {
            MusicManager.instance.PlayExplosion();
            MusicManager.instance.PlayVictoryMusic();
        }

        future.SetActive(true);
        MultiverseManager.instance.GameOver();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Trolley"))
        {
            PlayEnd();
        }
    }
}
