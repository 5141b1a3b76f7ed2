/*
 * When a Player-layer collider enters the trigger, asks MultiverseManager to go to nextScene.
 * Empty names are skipped, and any exception from loading is logged instead of propagating.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Exit : MonoBehaviour
{
    public string nextScene;

    private void OnTriggerEnter2D(Collider2D other) {
        
        if (nextScene == string.Empty)
            return;
        
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            try {
                MultiverseManager.instance.NextLevel(nextScene);
            } catch (Exception) {
                Debug.Log("Exit couldn't load scene.");
            }
        }
    }
}
