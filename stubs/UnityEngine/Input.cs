// Stand-in for the Unity engine: the Input System. The host presses keys (KeyControl.Press) and gives
// action values (InputAction.SetValue) through the stand-in's own members; a frame delivers them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public sealed class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl eKey { get; } = new KeyControl("e");
        public KeyControl nKey { get; } = new KeyControl("n");
        public KeyControl mKey { get; } = new KeyControl("m");

        private IEnumerable<KeyControl> Keys => new[] { eKey, nKey, mKey };

        /// <summary>A key pressed for the frame is down for that frame alone and performs the actions bound to it.</summary>
        internal void Deliver()
        {
            foreach (KeyControl key in Keys)
            {
                key.wasPressedThisFrame = key.pending;
                key.pending = false;
                if (key.wasPressedThisFrame)
                {
                    InputAction.Perform($"<Keyboard>/{key.name}");
                }
            }
        }

        internal void Reset()
        {
            foreach (KeyControl key in Keys)
            {
                key.pending = false;
                key.wasPressedThisFrame = false;
            }
            InputAction.enabledActions.Clear();
        }
    }

    public sealed class KeyControl
    {
        internal bool pending;

        internal KeyControl(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public bool wasPressedThisFrame { get; internal set; }

        /// <summary>Stand-in's own: presses the key for the next frame.</summary>
        public void Press() => pending = true;
    }

    public enum InputActionType
    {
        Value,
        Button
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        private readonly string binding;
        private object value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.binding = binding;
        }

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (!enabledActions.Contains(this))
            {
                enabledActions.Add(this);
            }
        }

        public void Disable() => enabledActions.Remove(this);

        public TValue ReadValue<TValue>() where TValue : struct =>
            enabledActions.Contains(this) && value is TValue given ? given : default;

        /// <summary>Stand-in's own: the value the device gives the action until it is set again.</summary>
        public void SetValue(object given) => value = given;

        internal static void Perform(string path)
        {
            foreach (InputAction action in enabledActions.Where(action => action.binding == path).ToArray())
            {
                action.performed?.Invoke(new CallbackContext());
            }
        }

        public struct CallbackContext
        {
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }
}
