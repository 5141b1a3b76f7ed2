/*
 * Shows tutorial text while the player is inside the trigger. The text written in the box is
 * captured at Start and the box is hidden. On entry the text is typed out at textSpeed times the
 * static textSpeedMultiplier letters per second, with a repeating writing sound. On exit it is
 * erased at textSpeed2 letters per second and the box is hidden again once empty.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TextTutorial : MonoBehaviour
{
    [FormerlySerializedAs("text")] [SerializeField] private TextMeshProUGUI textBox;
    public float textSpeed = 18f;
    public float textSpeed2 = 30f;
    [SerializeField] private float soundDelayTime = 0.4628f;
    
    private string text;
    private bool isVisible;
    private float textAmount;
    public static float textSpeedMultiplier = 1f;

    [SerializeField] private AudioClip writing;
    private float soundDelay;

    void Start()
    {
        text = textBox.text;
        DefaultState();
    }

    private void DefaultState() {
        isVisible = false;
        textBox.color = new Color(0, 0, 0, 0);
        textBox.text = "";
        textAmount = 0;
    }

    void Update()
    {
        if (isVisible)
        {
            // textAmount is a fractional letter count that the cast truncates: at 18 letters per
            // second and 60 fps a new letter shows about every third or fourth frame.
            textAmount = Mathf.Min(text.Length, textAmount + textSpeed * textSpeedMultiplier * Time.deltaTime);
            textBox.text = text.Substring(0, (int) textAmount);
            
            // The sound plays only while more than four frames' worth of letters remain, so it
            // stops just before typing ends.
            if (textAmount + textSpeed * textSpeedMultiplier * 4 * Time.deltaTime < text.Length)
            {
                if (soundDelay <= 0.0f)
                {
                    AudioManager.Play(writing, pitchRadius: 0f);
                    // Adding rather than assigning carries any overshoot below zero into the next
                    // interval.
                    soundDelay += soundDelayTime;
                }
                else
                {
                    soundDelay -= Time.deltaTime;
                }
            }
        }
        else
        {
            if (textAmount > 0)
            {
                textAmount = Mathf.Max(0, textAmount - textSpeed2 * Time.deltaTime);
                textBox.text = text.Substring(0, (int) textAmount);
            }
            else
            {
                DefaultState();
            }
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            textBox.color = new Color(0, 0, 0, 1);
            isVisible = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            isVisible = false;
        }
    }
}
