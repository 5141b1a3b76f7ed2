/*
 * Shakes camTransform while shakeDuration is positive by placing it at a random point within
 * shakeAmount of the position recorded in OnEnable, then returns it there. Setting shakeDuration
 * above zero, for example through the static instance, starts a shake that lasts shakeDuration /
 * decreaseFactor seconds.
 */
using UnityEngine;

public class ShakeScreen : MonoBehaviour
{
    public Transform camTransform;
    public float shakeDuration;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    private Vector3 originalPos;
    public static ShakeScreen instance;

    private void Awake() {
        if (camTransform == null) {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }

        instance = this;
    }
    
    private void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shakeDuration > 0) {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else {
            shakeDuration = 0f;
            camTransform.localPosition = originalPos;
        }
    }
}
