// Stand-in for Unity's UI, event system and Input System packages (see UnityEngine.cs): only what the
// code calls, plus the host-side calls marked "(host)".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke() => listeners.ToList().ForEach(listener => listener());
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Button : Component
    {
        public UnityEvent onClick { get; } = new();
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public class PointerEventData { }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public InputAction(string name) => this.name = name;

        public string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>(host) a control is actuated with this value: started, then performed.</summary>
        public void Press(object value = null)
        {
            var context = new CallbackContext(value);
            started?.Invoke(context);
            performed?.Invoke(context);
        }

        /// <summary>(host) the control goes back to rest: canceled.</summary>
        public void Release() => canceled?.Invoke(new CallbackContext(null));

        public readonly struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(object value) => this.value = value;

            /// <summary>
            /// A stored value of another type reads as default in this stub, where the Input System
            /// throws an InvalidOperationException when the requested type does not match the
            /// control.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct => value is TValue read ? read : default;
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly InputAction[] actions;

        /// <summary>(host) an asset holding one action per name.</summary>
        public InputActionAsset(params string[] actionNames) => actions = actionNames.Select(n => new InputAction(n)).ToArray();

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Names must match exactly in this stub; the Input System's FindAction ignores case
            // and also accepts "map/action" paths and action IDs.
            var action = actions.FirstOrDefault(a => a.name == actionNameOrId);
            if (action == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}'");
            return action;
        }
    }
}
