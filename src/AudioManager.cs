/*
 * Plays clips with randomized pitch and volume by adding a temporary AudioSource to the instance
 * stored in Awake, so the static Play works only after that Awake has run.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour {
    private static AudioManager instance;
    private void Awake() {
        instance = this;
    }

    public static void Play(AudioClip audioClip, float pitch = 1.0f, float pitchRadius = 0.2f, float volume = 1.0f, float volumeRadius = 0.15f) {
        // Radii are relative to the base value: pitch 1.0 with radius 0.2 picks a pitch between
        // 0.8 and 1.2.
        float pitchMin = pitch - pitchRadius*pitch;
        float pitchMax = pitch + pitchRadius*pitch;
        float volumeMin = volume - volumeRadius*volume;
        float volumeMax = volume + volumeRadius*volume;
        
        AudioSource newSource = instance.gameObject.AddComponent<AudioSource>();
        newSource.pitch = Random.Range(pitchMin, pitchMax);
        newSource.volume = Random.Range(volumeMin, volumeMax);
        
        newSource.clip = audioClip;
        newSource.Play();
        // The lifetime is divided by pitch because a source at pitch 2 finishes a 1 s clip in 0.5
        // s.
        Destroy(newSource, audioClip.length / Mathf.Abs(newSource.pitch));
    }
}
