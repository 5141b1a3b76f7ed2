/*
 * Resets the level through MultiverseManager whenever a Player-layer collider enters this trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Killzone : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            MultiverseManager.instance.ResetLevel();
        }
    }
}
