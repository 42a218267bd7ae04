// Stand-in for the Unity engine's Input (keys down for one frame, mouse button 0 and position) and its mouse
// events on colliders (OnMouseDown/Drag/Up), written for this project's scripts; not the engine's code.
// Stand-in-only API: Input.PressKey, Input.SetMouse.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input is fed between frames through PressKey and SetMouse; BeginFrame makes those pending
    /// values what the getters read, and EndFrame clears the keys. SendMouseEvents sends
    /// OnMouseDown, OnMouseDrag and OnMouseUp to the object whose collider the press hit.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool pendingButton, button, previousButton;
        static Vector3 pendingPosition, position;
        static GameObject mouseTarget;

        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }
        public static void SetMouse(bool buttonDown, Vector3 screenPosition)
        {
            pendingButton = buttonDown;
            pendingPosition = screenPosition;
        }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read as up here, unlike Unity;
        /// touchCount is likewise always 0.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == 0 && button; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && button && !previousButton; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && !button && previousButton; }
        public static Vector3 mousePosition { get { return position; } }
        public static int touchCount { get { return 0; } }

        internal static void Reset()
        {
            pendingKeys.Clear(); keysDown.Clear();
            pendingButton = button = previousButton = false;
            pendingPosition = position = Vector3.zero;
            mouseTarget = null;
        }

        internal static void BeginFrame()
        {
            var k = keysDown; keysDown = pendingKeys; pendingKeys = k; pendingKeys.Clear();
            previousButton = button;
            button = pendingButton;
            position = pendingPosition;
        }

        internal static void EndFrame() { keysDown.Clear(); }

        // The engine's mouse events: the press picks the nearest collider under the mouse seen by Camera.main.
        internal static void SendMouseEvents()
        {
            if (GetMouseButtonDown(0))
            {
                mouseTarget = null;
                Camera cam = Camera.main;
                RaycastHit hit;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(position), out hit, float.PositiveInfinity, Physics.DefaultRaycastLayers))
                {
                    mouseTarget = hit.collider.gameObject;
                    mouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                }
            }
            else if (GetMouseButtonUp(0))
            {
                GameObject target = mouseTarget;
                mouseTarget = null;
                if (target != null) target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            }
            else if (button && mouseTarget != null)
            {
                mouseTarget.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
