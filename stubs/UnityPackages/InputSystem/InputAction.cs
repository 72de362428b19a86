// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions are driven by the host, no devices.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    [Serializable]
    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1 << 0,
            DontOmitDevice = 1 << 1,
            DontIncludeInteractions = 1 << 2
        }

        public string name { get; set; }
        /// <summary>A control path such as "&lt;Keyboard&gt;/e", or a composite's type such as "1DAxis".</summary>
        public string path { get; set; }
        /// <summary>Such as "Hold" or "Hold(duration=0.5)".</summary>
        public string interactions { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        /// <summary>
        /// The control's name from the path: "&lt;Keyboard&gt;/e" gives "E", "&lt;Keyboard&gt;/leftShift" gives "Left Shift",
        /// "&lt;Mouse&gt;/leftButton" gives "LMB" ("Left Button" with DontUseShortDisplayNames); the device is prefixed
        /// with DontOmitDevice, the interaction ("Hold E") unless DontIncludeInteractions.
        /// </summary>
        public string ToDisplayString(DisplayStringOptions options)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string device = "";
            string control = path;
            if (path.StartsWith("<"))
            {
                int close = path.IndexOf('>');
                device = path.Substring(1, close - 1);
                control = path.Substring(close + 1).TrimStart('/');
            }
            bool useShort = (options & DisplayStringOptions.DontUseShortDisplayNames) == 0;
            string shortName = control switch
            {
                "leftButton" => "LMB",
                "rightButton" => "RMB",
                "middleButton" => "MMB",
                _ => null
            };
            string text = useShort && shortName != null ? shortName : Humanize(control);
            if ((options & DisplayStringOptions.DontOmitDevice) != 0 && device.Length > 0)
            {
                text = $"{text} [{device}]";
            }
            if ((options & DisplayStringOptions.DontIncludeInteractions) == 0 && !string.IsNullOrEmpty(interactions))
            {
                int paren = interactions.IndexOfAny(new[] { '(', ',', ';' });
                text = $"{(paren < 0 ? interactions : interactions.Substring(0, paren))} {text}";
            }
            return text;
        }

        private static string Humanize(string control)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < control.Length; i++)
            {
                char c = control[i];
                if (i == 0 || control[i - 1] == '/')
                {
                    builder.Append(char.ToUpperInvariant(c));
                }
                else if (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(control[i - 1])))
                {
                    builder.Append(' ').Append(c);
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly InputAction _action;

            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                _action = action;
                this.phase = phase;
            }

            public InputActionPhase phase { get; }
        }

        /// <summary>Adds the parts of a composite binding added with <see cref="AddCompositeBinding"/>.</summary>
        public class CompositeSyntax
        {
            private readonly InputAction _action;

            internal CompositeSyntax(InputAction action) => _action = action;

            public CompositeSyntax With(string name, string binding)
            {
                _action._bindings.Add(new InputBinding { name = name, path = binding, isPartOfComposite = true });
                return this;
            }
        }

        private readonly List<InputBinding> _bindings = new List<InputBinding>();
        private object _value;
        private bool _pressed;

        /// <summary>Like Unity's, a new action starts disabled; a disabled action ignores input.</summary>
        public InputAction(string name, string binding = null, string interactions = null)
        {
            this.name = name;
            if (binding != null)
            {
                AddBinding(binding, interactions);
            }
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name { get; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public void Enable()
        {
            if (!enabled)
            {
                enabled = true;
                phase = InputActionPhase.Waiting;
            }
        }

        public void AddBinding(string path, string interactions)
        {
            _bindings.Add(new InputBinding { path = path, interactions = interactions });
        }

        /// <summary>Adds a composite (such as "1DAxis" or "2DVector") whose parts follow with With(name, path).</summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            _bindings.Add(new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax(this);
        }

        /// <summary>The stored value converted to T; default(T) when there is none.</summary>
        public T ReadValue<T>() where T : struct
        {
            if (_value == null)
            {
                return default;
            }
            if (_value is T value)
            {
                return value;
            }
            return (T)Convert.ChangeType(_value, typeof(T));
        }

        public bool IsPressed() => _pressed;

        /// <summary>Every binding's display string, joined with " | "; a composite shows its parts joined with "/".</summary>
        public string GetBindingDisplayString(InputBinding.DisplayStringOptions options)
        {
            var parts = new List<string>();
            for (int i = 0; i < _bindings.Count; i++)
            {
                if (!_bindings[i].isPartOfComposite)
                {
                    parts.Add(GetBindingDisplayString(i, options));
                }
            }
            return string.Join(" | ", parts);
        }

        /// <summary>The binding's display string; for a composite, its parts' joined with "/".</summary>
        public string GetBindingDisplayString(int bindingIndex, InputBinding.DisplayStringOptions options)
        {
            if (bindingIndex < 0 || bindingIndex >= _bindings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Action '{name}' has {_bindings.Count} bindings");
            }
            if (!_bindings[bindingIndex].isComposite)
            {
                return _bindings[bindingIndex].ToDisplayString(options);
            }
            var parts = new List<string>();
            for (int i = bindingIndex + 1; i < _bindings.Count && _bindings[i].isPartOfComposite; i++)
            {
                parts.Add(_bindings[i].ToDisplayString(options));
            }
            return string.Join("/", parts);
        }

        // stand-in only: the host presses the bound control, as a device would: started, then performed, with the
        // value given (1f when none). Ignored (returns false) while the action is disabled.
        public bool HostPress(object value = null)
        {
            if (!enabled)
            {
                return false;
            }
            _pressed = true;
            _value = value ?? 1f;
            Raise(InputActionPhase.Started, started);
            Raise(InputActionPhase.Performed, performed);
            return true;
        }

        // stand-in only: the host releases the control: canceled, and the value goes back to its default.
        // Ignored (returns false) while the action is disabled.
        public bool HostRelease()
        {
            if (!enabled)
            {
                return false;
            }
            Reset(true);
            return true;
        }

        // stand-in only: the host moves the control to a value, as a value action sees it: started (when it was
        // waiting) and performed for a non-default value, canceled for null or the type's default (e.g. 0f,
        // Vector2.zero). Ignored (returns false) while the action is disabled.
        public bool HostSetValue(object value)
        {
            if (!enabled)
            {
                return false;
            }
            bool isDefault = value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));
            if (isDefault)
            {
                Reset(phase != InputActionPhase.Waiting);
                _value = value;
                return true;
            }
            _value = value;
            if (phase == InputActionPhase.Waiting)
            {
                Raise(InputActionPhase.Started, started);
            }
            Raise(InputActionPhase.Performed, performed);
            return true;
        }

        private void Reset(bool raiseCanceled)
        {
            _pressed = false;
            _value = null;
            if (raiseCanceled)
            {
                Raise(InputActionPhase.Canceled, canceled);
            }
            phase = InputActionPhase.Waiting;
        }

        private void Raise(InputActionPhase newPhase, Action<CallbackContext> handlers)
        {
            phase = newPhase;
            handlers?.Invoke(new CallbackContext(this, newPhase));
        }
    }
}
