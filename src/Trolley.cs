/*
 * Each frame casts the past object's Rigidbody2D straight down against the Soucasnost layer. The
 * present object is then moved onto the first listed hit that isn't its own collider, so it sits
 * on whatever lies below the past one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trolley : MonoBehaviour
{
    [SerializeField] private GameObject present;
    [SerializeField] private GameObject past;
    private Collider2D presentCollider;

    private void Start()
    {
        presentCollider = present.GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        List<RaycastHit2D> hits = new List<RaycastHit2D>();
        Rigidbody2D pastRigidbody = past.GetComponent<Rigidbody2D>();
        ContactFilter2D contactFilter = new ContactFilter2D();
        contactFilter.useLayerMask = true;
        contactFilter.layerMask = LayerMask.GetMask("Soucasnost");
        pastRigidbody.Cast(Vector2.down, contactFilter, hits, Mathf.Infinity);

        for (int i = 0; i < hits.Count; i++)
        {
            Debug.Log(hits[i].collider.name);
            if (hits[i].collider == presentCollider)
                continue;

            // Moving down by the hit distance places the present object where the past body's
            // shape would first touch that surface.
            present.transform.position = past.transform.position + Vector3.down * hits[i].distance;
            return;
        }
    }
}
