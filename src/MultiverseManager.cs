/*
 * Runs the two-era time shift: a blend value `a` (1 shows the present tilemap, 0 the past) drives
 * tilemap alpha, post-processing weights and a sliding timer display. Keyboard input in Update
 * starts TimeShift coroutines for a full switch, a half-way peek or a return from a peek. Partway
 * through a full shift the coroutine checks the destination era's layers for overlap with the
 * player, then either aborts or flips `now` and the player's excluded layers. The static `now`,
 * `hasShifted` and `timer` persist across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Each value matches the `a` that fully shows that era, so `(int)now` is used directly as a
/// TimeShift target.
/// </summary>
public enum TimeEra
{
    present = 1,
    past = 0,
}

public class MultiverseManager : MonoBehaviour
{
    /// <summary>
    /// Total elapsed play time, added to every frame and shown by ShowTimeText.
    /// </summary>
    public static float timer;

    public static MultiverseManager instance;
    public TilemapRenderer present;
    public TilemapRenderer past;
    public LayerMask presentLayerMask;
    public LayerMask pastLayerMask;
    private static TimeEra _now = TimeEra.present;

    public static TimeEra now
    {
        get => _now;
        set
        {
            // Any assignment sets this, including the reset in ResetLevel and NextLevel, and it
            // reveals the timer.
            hasShifted = true;
            _now = value;
        }
    }

    public Collider2D playerBodyCollider;
    public Collider2D playerTeleportCheckCollider;

    // from 0 to 1... cus easier conversions
    public float a = 1f;
    public float speed = 1f;
    /// <summary>
    /// A peek leaves `a` at 0.5, so this stays true and blocks a toggle until UnPeek runs.
    /// </summary>
    public bool isSwitching => a > 0f && a < 1f;
    public float hitboxSwitchThreshold = 0.8f;
    public float aThreshold => now != TimeEra.present ? 0.9f : 0.1f;


    [SerializeField] private TextMeshProUGUI debugText;
    [SerializeField] private Volume presentEffect;
    [SerializeField] private Volume pastEffect;

    [SerializeField] private AudioClip failedTeleportSound;
    [SerializeField] private AudioClip successTeleportSound;
    [SerializeField] private AudioClip prepareTeleportSound;
    [SerializeField] private AudioClip unprepareTeleportSound;

    [SerializeField] private RectTransform timerRT;
    [SerializeField] private TextMeshProUGUI pastText;
    [SerializeField] private TextMeshProUGUI presentText;
    public static bool hasShifted = false;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        SetVisibility(1f);
        debugText.text = "";
        ShowTimeText();
    }

    private void Update()
    {
        Keyboard kb = Keyboard.current;

        if (kb.shiftKey.wasPressedThisFrame) ToggleTimeEra();

        if (kb.gKey.wasPressedThisFrame) Peek();
        if (kb.gKey.wasReleasedThisFrame) UnPeek();
        if (kb.rKey.wasPressedThisFrame)
        {
            // In the final state R quits the application; otherwise it reloads the scene.
            if (FinalManager.isFinal)
            {
                Application.Quit();
            }
            ResetLevel();
        }
        // The two volume weights always sum to 1, following the same blend as the tilemaps.
        pastEffect.weight = 1f - a;
        presentEffect.weight = a;

        timer += Time.deltaTime;
        ShowTimeText();
    }

    public void ResetLevel()
    {
        now = TimeEra.present;
        a = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void NextLevel(string sceneName)
    {
        now = TimeEra.present;
        a = 1f;
        SceneManager.LoadScene(sceneName);
    }

    private void Peek()
    {
        if (isSwitching)
            return;
        StartCoroutine(TimeShift(0.5f, () => { }));
    }

    private void UnPeek()
    {
        if (!isSwitching)
            return;
        // Returns from 0.5 to the value of the era that is still current, because a peek never
        // flips `now`.
        StartCoroutine(TimeShift((int)now, () => { }, true));
    }

    public void SetVisibility(float presentVisibilityRatio)
    {
        a = presentVisibilityRatio;
        // Changes the shared material, so every renderer using it fades together.
        present.sharedMaterial.color = new Color(1f, 1f, 1f, presentVisibilityRatio);
        past.sharedMaterial.color = new Color(1f, 1f, 1f, 1f - presentVisibilityRatio);
    }


    public IEnumerator TimeShift(float toA, System.Action onDone, bool invertSound = false)
    {
        AudioManager.Play(invertSound ? unprepareTeleportSound : prepareTeleportSound, 1f, 0.02f, 1f, 0.15f);
        float progress = 0f;
        float oldProgress = 0f;
        float fromA = a;
        // This rescales the threshold to the part of the blend this shift covers. For a full shift
        // from 1 to 0 it is 0.8/1 = 0.8. For a peek from 1 to 0.5 it is 1.6, which progress does
        // not reach, so a peek never changes eras. If fromA equals toA the threshold is infinite.
        float switchThreshold = hitboxSwitchThreshold / Mathf.Abs(fromA - toA);
        while (progress < 1f)
        {
            // The shift lasts `speed` seconds, so a speed of 1 takes one second.
            progress += 1f / speed * Time.deltaTime;
            // Comparing with the previous frame's progress makes the check fire on one frame only.
            if (progress > switchThreshold && oldProgress <= switchThreshold)
            {
                ContactFilter2D cf = new ContactFilter2D
                {
                    layerMask = now == TimeEra.present ? pastLayerMask : presentLayerMask,
                    useLayerMask = true,
                };
                List<Collider2D> results = new List<Collider2D>();
                // An overlap means the player would be inside geometry there. A blocked teleport
                // also aborts.
                if (playerTeleportCheckCollider.Overlap(cf, results) > 0 || FinalManager.disableTeleport)
                {
                    Teleabort();
                    // The blend snaps back to where it started. `onDone` is skipped on this path.
                    SetVisibility(fromA);
                    yield break;
                }
                AudioManager.Play(successTeleportSound, 1f, 0.02f, 0.5f, 0.15f);
                SwitchTimeEras(now == TimeEra.past ? TimeEra.present : TimeEra.past);
            }
            SetVisibility(Mathf.SmoothStep(fromA, toA, progress));

            debugText.text = $"{fromA} -[{a:f2}]-> {toA}";
            oldProgress = progress;
            yield return new WaitForEndOfFrame();
        }

        SetVisibility(toA);
        debugText.text = "";
        onDone();
    }

    private void Teleabort()
    {
        ShowVignette.instance.Pulse();
        ShakeScreen.instance.shakeDuration += 0.33f;
        AudioManager.Play(failedTeleportSound, 1f, 0.02f, 0.8f, 0.15f);
    }
    private void ShowTimeText()
    {
        if (FinalManager.isFinal)
        {
            timerRT.gameObject.SetActive(true);
            return;
        }

        timerRT.gameObject.SetActive(hasShifted);
        // As `a` goes from 0 to 1, the anchor range slides from x = -0.95..1 to 0..1.95.
        timerRT.anchorMin = Vector2.right * Mathf.SmoothStep(-0.95f, 0f, a);
        timerRT.anchorMax = Vector2.right * Mathf.SmoothStep(1f, 1.95f, a) + Vector2.up;

        presentText.text = hasShifted ? $"T+A+{timer:F2}" : "";
        pastText.text = hasShifted ? $"T-B+{timer:F2}" : "";
        presentText.color = new Color(1f, 1f, 1f, a);
        pastText.color = new Color(1f, 1f, 1f, 1f-a);
    }

    public void ToggleTimeEra()
    {
        if (isSwitching)
            return;
        if (now == TimeEra.present)
        {
            StartCoroutine(TimeShift(1 - (int)now, () => { }));
        }
        else if (now == TimeEra.past)
        {
            StartCoroutine(TimeShift(1 - (int)now, () => { }));            
        }
    }

    public void SwitchTimeEras(TimeEra newTimeEra)
    {
        // Flips the era by itself and ignores the argument. Only SwitchHitboxes uses `newTimeEra`.
        now = now == TimeEra.past ? TimeEra.present : TimeEra.past;
        SwitchHitboxes(newTimeEra);
    }

    public void SwitchHitboxes(TimeEra newTimeEra)
    {
        // The body collider ignores the other era's layers, so only the current era's colliders
        // block the player.
        if (newTimeEra == TimeEra.present)
            playerBodyCollider.excludeLayers = pastLayerMask;
        else if (newTimeEra == TimeEra.past)
            playerBodyCollider.excludeLayers = presentLayerMask;
    }

    public LayerMask GetCurrentLayerMask()
    {
        return now == TimeEra.present ? presentLayerMask : pastLayerMask;
    }

    public void GameOver()
    {
        // Shows the final time on the present text and hides the past text.
        presentText.text = $"Final time: {timer:F2}";
        presentText.color = new Color(1f, 1f, 1f, 1f);
        pastText.color = new Color(1f, 1f, 1f, 0f);
    }
}
