/*
 * Steps through a cutscene of text blocks (the past lines, one explosion line, then the present
 * lines) and loads nextLevelName after the last one. Each block is revealed letter by letter:
 * ShrinkText turns the shared textRunningTime clock into a letter count, and setting the clock to
 * 1000 shows a block in full. A press first completes a partly shown block, and only a press on a
 * fully shown block advances. The explosion block ignores input until ExplosionWaiting advances it
 * automatically.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class CutsceneManager : MonoBehaviour
{
    public string[] textPast;
    public string textExplosion;
    public string[] textPresent;
    public string nextLevelName;
    
    public float explosionTime = 1f;
    public float textPerSecond = 3;
    private float textRunningTime = 1000f;

    public Animator animator;
    public TextMeshProUGUI text;
    public AudioClip explosionClip;
    private AudioSource audioSource;
    //Indexing individual text blocks (textPast + 1 + textPresent)
    private int currentText;
    private static readonly int AnimatorExplosionProperty = Animator.StringToHash("Explosion");
    private bool explosionRunning;
    
    private void Awake() {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        // Index -1 maps to the empty block, which counts as fully shown, so this call moves
        // straight to block 0.
        currentText = -1;
        NextText();
    }

    void Update()
    {
        Keyboard kb = Keyboard.current;
        Mouse mouse = Mouse.current;
        if (kb.spaceKey.wasPressedThisFrame || kb.enterKey.wasPressedThisFrame || kb.backspaceKey.wasPressedThisFrame || mouse.leftButton.wasPressedThisFrame) {
            NextText();
        }

        text.text = ShrinkText(GetCurrentText(), textRunningTime);
        textRunningTime += Time.deltaTime;
    }

    IEnumerator ExplosionWaiting() {
        yield return new WaitForSeconds(explosionTime);
        // Clearing the flag comes first, because NextText returns early while it is set. Setting
        // the clock to 1000 makes the explosion text count as complete, so NextText advances
        // instead of finishing it.
        explosionRunning = false;
        textRunningTime = 1000f;
        // A start time of -1 delays the next block: at 3 letters per second its first letter
        // appears about 1.33 s later.
        NextText(-1);
    }
    
    private string ShrinkText(string text, float time) {
        // Example: 0.5 s at 3 letters per second gives floor(1.5) = 1 letter. Negative times clamp
        // to 0 letters.
        int letterCount = Mathf.Clamp(Mathf.FloorToInt(time * textPerSecond), 0, text.Length);
        return text.Substring(0, letterCount);
    }

    private string GetCurrentText() {
        if (currentText < 0)
            return "";
        if (currentText < textPast.Length)
            return textPast[currentText];
        if (currentText == textPast.Length)
            return textExplosion;
        // Present blocks sit after the past blocks and the single explosion block, so their index
        // is offset by textPast.Length + 1.
        if (currentText - textPast.Length - 1 < textPresent.Length)
            return textPresent[currentText - textPast.Length - 1];

        return "";
    }

    private void NextText(float startTime = 0) {
        if (explosionRunning)
            return;
        
        string blockText = GetCurrentText();
        string shownText = ShrinkText(blockText, textRunningTime);
        // The block is not fully shown yet, so this press only completes it.
        if (shownText != blockText)
        {
            textRunningTime = 1000f;
            return;
        }
        
        currentText++;
        textRunningTime = startTime;
        
        if (currentText < textPast.Length)
        {
            animator.SetBool(AnimatorExplosionProperty, false);
        }
        else if (currentText == textPast.Length)
        {
            animator.SetBool(AnimatorExplosionProperty, true);
            explosionRunning = true;
            audioSource.PlayOneShot(explosionClip);
            StartCoroutine(ExplosionWaiting());
        }
        else if (currentText - textPast.Length - 1 < textPresent.Length)
        {
            animator.SetBool(AnimatorExplosionProperty, true);
        }
        else
        {
            SceneManager.LoadScene(nextLevelName);
        }
    }
}
