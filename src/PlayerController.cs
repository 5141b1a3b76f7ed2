/*
 * Platformer movement on a Rigidbody2D driven by the Move and Jump actions. Update reads input,
 * updates the animator and decides jumps from two countdowns: a jump buffer refilled on press and
 * a coyote window refilled while grounded. A jump fires while both countdowns are positive.
 * FixedUpdate accelerates horizontal speed toward the input target and then damps it. Releasing
 * Jump early cuts upward speed once per jump. Ground checks use
 * MultiverseManager.GetCurrentLayerMask.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 10f;

    public float jumpForce = 10f;
    public float jumpInputDuration = 0.1f;
    public float lowerJumpVelocityAmount = 0.5f;
    public float coyoteTime = 0.1f;

    public float acceleration = 25f;
    public float airAcceleration = 20f;

    public float damping = 0.5f;
    public float damping_stopping = 5f;
    public float damping_changing_direction = 7.5f;
    
    private InputAction moveAction;
    private InputAction jumpAction;
    
    private Rigidbody2D rigidbody2d;

    private Vector2 inputVector;

    private float jumpInputDecay;
    private float groundDecay;
    private bool wasGroundedLastFrame;

    [SerializeField] private Transform groundCheck;

    [SerializeField] private Animator visualAnimator;
    [SerializeField] private Transform directionFlip;
    private static readonly int AnimationSpeedProperty = Animator.StringToHash("Speed");
    private static readonly int AnimationGroundedProperty = Animator.StringToHash("Grounded");
    private static readonly int AnimationJumpingProperty = Animator.StringToHash("Jumping");

    private bool canLowerJumpVelocity;

    void Start()
    {
        rigidbody2d = GetComponent<Rigidbody2D>();
        moveAction = InputSystem.actions.FindAction("Move");
        jumpAction = InputSystem.actions.FindAction("Jump");
        
        // These handlers are removed again in OnDestroy so the shared actions stop calling into a
        // destroyed player.
        jumpAction.started += OnJumpPressed;
        jumpAction.canceled += OnJumpReleased;
    }

    private void OnDestroy() {
        jumpAction.started -= OnJumpPressed;
        jumpAction.canceled -= OnJumpReleased;
    }

    void Update() {
        UpdateAnimations();
        bool isGrounded = IsGrounded();
        inputVector = moveAction.ReadValue<Vector2>();

        // Idle / Moving
        PlayerSounds.soundMode =  (Mathf.Abs(inputVector.x) > 0.001f) ? PlayerSound.Moving : PlayerSound.Idle; 
        
        if (jumpInputDecay > 0) {
            // This is the jump buffer: with jumpInputDuration 0.1, a press up to 0.1 s before
            // landing still jumps.
            jumpInputDecay = Mathf.Max(jumpInputDecay - Time.deltaTime, 0);
        }
        if (isGrounded) {
            groundDecay = coyoteTime;
            if (!wasGroundedLastFrame) {
                // Landing clears any short-hop cut left over from the previous jump.
                canLowerJumpVelocity = false;
            }
        } else if (groundDecay > 0) {
            // This is the coyote window: for coyoteTime seconds after leaving the ground a jump is
            // still allowed.
            groundDecay = Mathf.Max(groundDecay - Time.deltaTime, 0);
        }

        if (groundDecay > 0 && jumpInputDecay > 0) {
            Jump();
        }

        wasGroundedLastFrame = isGrounded;
    }
    
    private void FixedUpdate() {
        float accel = IsGrounded() ? acceleration : airAcceleration;
        // MoveTowards caps the change per physics step: acceleration 25 at a 0.02 s step changes
        // speed by at most 0.5.
        rigidbody2d.linearVelocityX = Mathf.MoveTowards(rigidbody2d.linearVelocityX,
                                       inputVector.x * moveSpeed,
                                       accel * Time.fixedDeltaTime);
        // Stopping or reversing uses a stronger damping. Example: at a 0.02 s step,
        // damping_changing_direction 7.5 keeps 1 - 7.5*0.02 = 85% of the speed each step.
        float damp;
        if (inputVector.x == 0) {
            damp = damping_stopping;
        } else if (Mathf.Sign(inputVector.x) == Mathf.Sign(rigidbody2d.linearVelocityX)) { 
            damp = damping;
        } else {
            damp = damping_changing_direction;
        }
        
        rigidbody2d.linearVelocityX *= 1 - damp * Time.fixedDeltaTime;
    }

    private void Jump() {
        rigidbody2d.linearVelocityY = jumpForce;
        canLowerJumpVelocity = true;
        // Clears the coyote window and the press, so one press cannot jump twice.
        groundDecay = 0;
        jumpInputDecay = 0;

        visualAnimator.SetBool(AnimationJumpingProperty, true);
    }

    private bool IsGrounded() {
        return Physics2D.OverlapCircle(groundCheck.position, 0.1f, MultiverseManager.instance.GetCurrentLayerMask());
    }

    private void OnJumpPressed(InputAction.CallbackContext context) {
        jumpInputDecay = jumpInputDuration;
    }

    private void OnJumpReleased(InputAction.CallbackContext context) {
        if (canLowerJumpVelocity) {
            if (rigidbody2d.linearVelocityY > 0) {
                // Example: with lowerJumpVelocityAmount 0.5, releasing at 8 units/s upward cuts
                // the speed to 4 for a lower hop. Falling speed is left unchanged.
                rigidbody2d.linearVelocityY = rigidbody2d.linearVelocityY * lowerJumpVelocityAmount;
            }

            canLowerJumpVelocity = false;
        }
    }

    private void UpdateAnimations()
    {
        var x = rigidbody2d.linearVelocityX;

        if (x > 0.1f)
        {
            directionFlip.localScale = new Vector3(1, 1, 1);
        }
        else if (x < -0.1f)
        {
            directionFlip.localScale = new Vector3(-1, 1, 1);
        }

        // Speed is normalized by moveSpeed and capped at 1. Leftward motion stays negative, and
        // the value is set to 0 while airborne.
        x = Mathf.Min(x / moveSpeed, 1);

        if (!IsGrounded())
        {
            x = 0;
            visualAnimator.SetBool(AnimationGroundedProperty, false);
        }
        else
        {
            visualAnimator.SetBool(AnimationGroundedProperty, true);
            visualAnimator.SetBool(AnimationJumpingProperty, false);
        }
        
        visualAnimator.SetFloat(AnimationSpeedProperty, x);
    }
}
