/*
 * A trolley-tagged collider inside this trigger sets a flag that makes every TimeShift abort at
 * its threshold. Leaving the trigger clears the flag.
 */
using UnityEngine;

public class TeleportBlockerFinal : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Trolley"))
        {
            FinalManager.disableTeleport = true;
        }

    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Trolley"))
        {
            FinalManager.disableTeleport = false;
        }

    }
}
