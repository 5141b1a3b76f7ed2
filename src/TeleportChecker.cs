/*
 * Tracks whether this trigger overlaps a collider on the Minulost or Soucasnost layer and exposes
 * the result as CollidesInOtherTimeline.
 */
using UnityEngine;

public class TeleportChecker : MonoBehaviour
{
    public bool CollidesInOtherTimeline { get; private set; }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Minulost") ||
            other.gameObject.layer == LayerMask.NameToLayer("Soucasnost"))
        {
            CollidesInOtherTimeline = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Minulost") ||
            other.gameObject.layer == LayerMask.NameToLayer("Soucasnost"))
        {
            // This is one flag, not a count: leaving any one such collider clears it until the
            // next OnTriggerStay2D for a remaining overlap sets it again.
            CollidesInOtherTimeline = false;
        }
    }
}
