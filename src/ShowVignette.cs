/*
 * Pulse starts a coroutine that advances t past 1 at speed per second and sets the Volume weight
 * from the curve each frame. With speed 2, a pulse lasts about half a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class ShowVignette : MonoBehaviour
{
    public static ShowVignette instance;
    [SerializeField] private Volume vol;
    [SerializeField] private AnimationCurve curve;

    public float speed = 2;

    private void Awake() {
        instance = this;
    }

    public void Pulse() {
        StartCoroutine(Pulsing());
    }

    IEnumerator Pulsing() {
        float t = 0;
        
        while (t < 1) {
            t += Time.deltaTime * speed;
            vol.weight = curve.Evaluate(t);
            yield return new WaitForEndOfFrame();
        }
    }
}
