/*
 * Watches MultiverseManager.now and reconfigures this rigidbody when the era changes. Past2Future
 * stores the position, sets mass and gravity very high and switches to the Soucasnost layer.
 * Future2Past restores the stored position, sets mass and gravity to 1 and switches to the
 * Minulost layer.
 */
using UnityEngine;

public class VozikManager : MonoBehaviour
{
    private Rigidbody2D rb;
    private Transform pastImage;
    private TimeEra lastTimeEra;
    
    private Vector2 pastPos;
    void Start()
    {
        rb =  GetComponent<Rigidbody2D>();
        pastPos = rb.position;
        lastTimeEra = MultiverseManager.now;
    }

    private void Past2Future() {
        Debug.Log("Past2Future");
        rb.mass = 100;
        rb.gravityScale = 1000000;

        pastPos = rb.position;
        gameObject.layer = LayerMask.NameToLayer("Soucasnost");
    }

    private void Future2Past() {
        Debug.Log("Future2Past");
        rb.mass = 1;
        rb.gravityScale = 1;
        
        rb.position = pastPos;
        gameObject.layer = LayerMask.NameToLayer("Minulost");
    }
    

    // Update is called once per frame
    void Update()
    {
        // Comparing against lastTimeEra makes each switch run once per change rather than every
        // frame.
        if (MultiverseManager.now != lastTimeEra) {
            if (MultiverseManager.now == TimeEra.past)
                Future2Past();
            else 
                Past2Future();
        }

        lastTimeEra = MultiverseManager.now;
    }
}
