// Stand-in for the engine API (headless): input set by the host through Engine, the screen and the orthographic camera.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        LeftShift, RightShift, LeftControl, RightControl
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        internal static Vector3 _mousePosition;
        internal static bool _held;
        internal static bool _pressed;
        internal static bool _released;
        internal static bool _down;
        internal static bool _up;
        internal static bool _button;
        internal static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
        internal static bool _pendingShift;
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static bool _shift;
        private static Vector3 _lastFrameMouse;
        private static Vector2 _delta;

        public static Vector3 mousePosition => _mousePosition;

        /// <summary>
        /// Only button 0 ever reads as pressed, where Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _button;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
        /// <summary>
        /// Reads the same one-frame key set as GetKeyDown, plus the one-frame shift flag for
        /// LeftShift, so unlike Unity a key does not stay held across frames.
        /// </summary>
        public static bool GetKey(KeyCode key) => _keys.Contains(key) || (_shift && key == KeyCode.LeftShift);

        // One touch while the mouse is held: position = the mouse; deltaPosition = its move since the last frame
        // (zero in the frame of the press).
        public static int touchCount => _button ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            return new Touch { position = _mousePosition, deltaPosition = _delta };
        }

        internal static void BeginFrame()
        {
            _down = _pressed;
            _up = _released;
            _button = _held || _pressed;
            _pressed = false;
            _released = false;
            _delta = _down ? Vector2.zero : (Vector2)(_mousePosition - _lastFrameMouse);
            _lastFrameMouse = _mousePosition;
            _keys.Clear();
            _keys.UnionWith(_pendingKeys);
            _pendingKeys.Clear();
            _shift = _pendingShift;
            _pendingShift = false;
        }

        internal static void Reset()
        {
            _mousePosition = Vector3.zero;
            _lastFrameMouse = Vector3.zero;
            _delta = Vector2.zero;
            _held = _pressed = _released = _down = _up = _button = false;
            _pendingKeys.Clear();
            _keys.Clear();
            _pendingShift = _shift = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, where Unity reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        // The first active camera.
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.Components)
                {
                    if (c is Camera camera && !camera._destroyed && camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public int scaledPixelHeight => Screen.height;

        /// <summary>
        /// Both conversions ignore the camera's rotation and treat it as orthographic, where Unity
        /// applies the camera's full transform and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            return new Vector3(camera.x + (position.x - pixelWidth / 2f) * unitsPerPixel,
                camera.y + (position.y - pixelHeight / 2f) * unitsPerPixel, camera.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float pixelsPerUnit = pixelHeight / (2 * orthographicSize);
            return new Vector3((position.x - camera.x) * pixelsPerUnit + pixelWidth / 2f,
                (position.y - camera.y) * pixelsPerUnit + pixelHeight / 2f, position.z - camera.z);
        }
    }
}
