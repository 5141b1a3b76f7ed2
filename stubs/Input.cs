// Stand-in for Unity's Input System: buttons and actions that the host sets each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }

        /// <summary>Stand-in only: the host holds the button down, or not, for this frame.</summary>
        public void Hold(bool down)
        {
            wasPressedThisFrame = down && !isPressed;
            wasReleasedThisFrame = isPressed && !down;
            isPressed = down;
        }
    }

    public class Keyboard
    {
        public static Keyboard current = new Keyboard();
        public readonly ButtonControl spaceKey = new ButtonControl(), enterKey = new ButtonControl(), backspaceKey = new ButtonControl(),
            shiftKey = new ButtonControl(), gKey = new ButtonControl(), rKey = new ButtonControl(),
            leftArrowKey = new ButtonControl(), rightArrowKey = new ButtonControl();
    }

    public class Mouse
    {
        public static Mouse current = new Mouse();
        public readonly ButtonControl leftButton = new ButtonControl();
    }

    public class InputAction
    {
        public struct CallbackContext { }

        public event Action<CallbackContext> started, canceled;

        /// <summary>Stand-in only: the value that the host feeds.</summary>
        public Vector2 value;

        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)value;

        /// <summary>Stand-in only: the host raises the action's events.</summary>
        public void Start() => started?.Invoke(default);
        public void Cancel() => canceled?.Invoke(default);
    }

    public class InputActionAsset
    {
        readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        public InputAction FindAction(string actionNameOrId) =>
            actions.TryGetValue(actionNameOrId, out var action) ? action : actions[actionNameOrId] = new InputAction();
    }

    public static class InputSystem
    {
        public static InputActionAsset actions = new InputActionAsset();
    }
}
