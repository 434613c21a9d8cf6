// Stand-in for Unity's Input System and TextMeshPro packages: only what src/ calls, plus what the host in
// example/ needs to set the mouse and send actions. It is not Unity.
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            object value;

            public CallbackContext(InputActionPhase phase, object value)
            {
                this.phase = phase;
                this.value = value;
            }

            public InputActionPhase phase { get; }
            public T ReadValue<T>() where T : struct => (T)value;
        }
    }

    public class Mouse
    {
        public static Mouse current = new Mouse();
        public Vector2Control position = new Vector2Control();
    }

    public class Vector2Control
    {
        public Vector2 value;
        public Vector2 ReadValue() => value;
    }
}

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TextMeshProUGUI : Component
    {
        public string text = "";
        public TMP_FontAsset font;
        public Color color = new Color(1, 1, 1, 1);
        // Every character is taken as four units wide.
        public float preferredWidth => text.Length * 4;
    }
}
