/*
 * Moves the camera after the target each LateUpdate while keeping the camera's own z. Within
 * maxCameraDistance it eases by SmoothDamp toward a point shifted along x by the horizontal Move
 * input. Beyond that distance it jumps to the point maxCameraDistance from the target along the
 * current offset, which caps how far behind it can fall.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class FollowCamera : MonoBehaviour
{

    [SerializeField] private Transform target;
    [SerializeField] private float smoothingTime = 0.25f;
    private Vector3 cameraVelocity = new Vector3(0.0f, 0.0f, 0.0f);
    private InputAction moveAction;

    [SerializeField] float maxCameraLookahead = 5f;
    float maxCameraDistance = 8.5f;

    void Start()
    {
        moveAction = InputSystem.actions.FindAction("Move");
    }

    void LateUpdate()
    {
        if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(target.position.x, target.position.y)) < maxCameraDistance) {
            Vector2 currentInput = moveAction.ReadValue<Vector2>();

            //z od originalu
            Vector3 nextPosition = new Vector3(target.position.x, target.position.y, transform.position.z);
            // Example: full right input with lookahead 5 aims 5 units to the right of the target.
            nextPosition.x += currentInput.x * maxCameraLookahead;
            transform.position = Vector3.SmoothDamp(transform.position, nextPosition, ref cameraVelocity, smoothingTime);
        } else {
            Vector3 direction = transform.position - target.position;
            direction.z = 0;
            // The offset is flattened to the xy plane before normalizing, so the camera's depth
            // does not shorten the planar distance.
            direction = direction.normalized;
            Vector3 nextPosition = target.position + direction * maxCameraDistance;
            transform.position = new Vector3(nextPosition.x, nextPosition.y, transform.position.z);
        }
    }
}
