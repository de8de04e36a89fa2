// Stand-in for Unity's Input System package (UnityEngine.InputSystem), which no registry serves:
// action maps whose actions read the keys that host/ presses by control path ("<Keyboard>/w").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null) { }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            _actions.Add(action);
            return action;
        }

        public void Enable() { foreach (InputAction action in _actions) action.Enable(); }

        public void Disable() { foreach (InputAction action in _actions) action.Disable(); }
    }

    public class InputAction
    {
        private readonly List<string> _bindings = new List<string>();
        private readonly List<List<(string part, string path)>> _composites = new List<List<(string, string)>>();

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            if (binding != null) _bindings.Add(binding);
        }

        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.enabledActions.Add(this);
        }

        public void Disable()
        {
            enabled = false;
            InputSystem.enabledActions.Remove(this);
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var parts = new List<(string, string)>();
            _composites.Add(parts);
            return new CompositeSyntax(parts);
        }

        /// <summary>
        /// A button reads 1 while a bound key is down; a 2D vector reads up/down/left/right,
        /// normalised, from the composite that moves most.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (typeof(TValue) == typeof(Vector2))
            {
                Vector2 best = Vector2.zero;
                foreach (List<(string part, string path)> parts in _composites)
                {
                    float Axis(string part) => enabled && parts.Any(p => p.part == part && InputSystem.IsPressed(p.path)) ? 1 : 0;
                    var v = new Vector2(Axis("right") - Axis("left"), Axis("up") - Axis("down")).normalized;
                    if (v.magnitude > best.magnitude) best = v;
                }
                return (TValue)(object)best;
            }
            return (TValue)(object)(enabled && _bindings.Any(InputSystem.IsPressed) ? 1f : 0f);
        }

        internal bool Uses(string path) => _bindings.Contains(path) || _composites.Any(c => c.Any(p => p.path == path));

        internal void Perform() { performed?.Invoke(default); }

        public struct CallbackContext { }

        public struct CompositeSyntax
        {
            private readonly List<(string, string)> _parts;

            public CompositeSyntax(List<(string, string)> parts) { _parts = parts; }

            public CompositeSyntax With(string name, string binding)
            {
                _parts.Add((name.ToLowerInvariant(), binding));
                return this;
            }
        }
    }

    public class PlayerInput : MonoBehaviour { }

    /// <summary>
    /// The keyboard, as host/ drives it: a key going down performs the enabled actions bound to it.
    /// </summary>
    public static class InputSystem
    {
        private static readonly HashSet<string> _pressed = new HashSet<string>();
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        public static void Press(string path)
        {
            if (!_pressed.Add(path)) return;
            foreach (InputAction action in enabledActions.ToArray())
                if (action.Uses(path)) action.Perform();
        }

        public static void Release(string path) { _pressed.Remove(path); }

        internal static bool IsPressed(string path) => _pressed.Contains(path);
    }
}
