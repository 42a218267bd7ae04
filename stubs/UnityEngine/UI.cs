// Stand-in for the Unity engine's UI classes (UnityEngine.UI: Graphic, Image, Text, Selectable, Button,
// ColorBlock, InputField, ScrollRect), UnityEngine.Events.UnityEvent and TouchScreenKeyboardType, written
// for this project's scripts; not the engine's code. Nothing is drawn: the classes keep the state the
// scripts set and read, and Button.Click() stands for a player's click on the button.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A list of calls, run in the order they were added.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void RemoveListener(UnityAction call) { calls.Remove(call); }

        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            // A copy, so that a call may add or remove listeners.
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }
}

namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    /// <summary>Base of the drawn UI elements: only the colour is kept.</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
                    disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    /// <summary>Base of the UI elements a player can use.</summary>
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        /// <summary>The selectable that has the focus, or null.</summary>
        public static Selectable current { get; private set; }

        public virtual bool IsInteractable() { return interactable; }

        public virtual void Select()
        {
            if (IsInteractable() && enabled && gameObject.activeInHierarchy)
                current = this;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// A player's click on the button: nothing happens unless the button is enabled, on an active
        /// object and interactable; otherwise its onClick listeners are called.
        /// </summary>
        public void Click()
        {
            if (!enabled || !gameObject.activeInHierarchy || !IsInteractable())
                return;
            onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        private string value = string.Empty;
        private int limit;

        public TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;

        /// <summary>The typed text, cut to characterLimit when that is above 0.</summary>
        public string text
        {
            get { return value; }
            set
            {
                string s = value ?? string.Empty;
                if (limit > 0 && s.Length > limit)
                    s = s.Substring(0, limit);
                this.value = s;
            }
        }

        public int characterLimit
        {
            get { return limit; }
            set
            {
                limit = value;
                text = this.value;
            }
        }

        public bool isFocused { get { return current == this; } }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity;
    }
}
