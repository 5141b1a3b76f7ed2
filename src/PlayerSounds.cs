/*
 * Plays startSound once, then glides the engine AudioSource pitch each frame toward a random
 * target picked by the static soundMode, which PlayerController sets from horizontal input.
 */
using System;
using UnityEngine;

public class PlayerSounds : MonoBehaviour
{
    public AudioClip startSound;
    public static PlayerSound soundMode { get; set; }
    private float currentSpeed;
    public float pitchShiftRate = 0.1f;
    private Rigidbody2D rb;
    private PlayerController playerController;
    private AudioSource carAudio;

    public float idlePitch;
    public float minPitch;
    public float maxPitch;

    private float pitchFromCar;
    
    public void Start()
    {
        carAudio = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody2D>();
        AudioManager.Play(startSound, 1.0f, 0.01f, 0.5f, 0.15f);
    }

    void Update()
    {
        EngineSound();
    }

    private void EngineSound() {
        float desiredPitch = soundMode switch {
            PlayerSound.Idle => UnityEngine.Random.Range(0.4f, 0.45f),
            PlayerSound.Moving => UnityEngine.Random.Range(0.8f, 1.2f),
            _ => throw new ArgumentOutOfRangeException()
        };
        // The step is tiny: rate 0.1 at 60 fps moves about 0.17% of the gap per frame, so pitch
        // changes slowly and the random targets average out.
        carAudio.pitch = Mathf.Lerp(carAudio.pitch, desiredPitch, pitchShiftRate * Time.deltaTime);
    }
}
