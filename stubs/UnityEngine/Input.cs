// Stand-in for the Unity engine: device input (touches, mouse, keys, axes, gyroscope), Event.current, SystemInfo and the device camera.
// Host setters (the Player calls them before a frame; what they set is read during that frame):
//   Input.SetTouches(params Touch[] touches)  the touches of the next frame; after it, Ended/Canceled ones are dropped
//                                             and the others stay as Stationary with zero delta
//   Input.SetMouse(Vector2 position, bool button0, float axisX, float axisY, float scroll)
//                                             the position and button persist; the three axes last one frame
//   Input.PressKey(KeyCode key)               GetKeyDown and GetKey true for the next frame, GetKeyUp on the frame after
//   Input.SetGyroAttitude(Quaternion attitude)
//   SystemInfo.supportsGyroscope, WebCamTexture.devices are settable fields.
// EngineHost.Init resets all of it (ResetSurface below).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
        public float deltaTime;
    }

    /// <summary>
    /// KeyCode holds only None and Escape here. Unity's enum names every key, so no other key can
    /// be named in this stub.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseDrag = 3,
        Repaint = 7,
        Layout = 8
    }

    public class Event
    {
        private static Event s_current;

        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;

        public static Event current
        {
            // This never returns null: a fresh Event is made on demand. In Unity, Event.current is
            // null outside OnGUI calls.
            get { return s_current ?? (s_current = new Event()); }
            set { s_current = value; }
        }
    }

    public class Gyroscope
    {
        public bool enabled;
        public Quaternion attitude = Quaternion.identity;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a settable field that defaults to true. In Unity it is a read-only property that
        /// reports the device.
        /// </summary>
        public static bool supportsGyroscope = true;
    }

    public static partial class EngineHost
    {
        static partial void ResetSurface()
        {
            Input.Reset();
            EventSystem.Reset();
            Event.current = null;
            SystemInfo.supportsGyroscope = true;
            WebCamTexture.devices = new WebCamDevice[0];
            RenderTexture.active = null;
        }
    }

    public static class Input
    {
        private static Touch[] s_touches = new Touch[0];
        private static Vector3 s_mousePosition;
        private static readonly bool[] s_buttons = new bool[3];
        private static readonly bool[] s_lastButtons = new bool[3];
        private static float s_axisX, s_axisY, s_scroll;
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly Gyroscope s_gyro = new Gyroscope();

        public static bool multiTouchEnabled = true;

        internal static void Reset()
        {
            s_touches = new Touch[0];
            s_mousePosition = Vector3.zero;
            Array.Clear(s_buttons, 0, 3);
            Array.Clear(s_lastButtons, 0, 3);
            s_axisX = s_axisY = s_scroll = 0f;
            s_down.Clear();
            s_held.Clear();
            s_up.Clear();
            s_gyro.enabled = false;
            s_gyro.attitude = Quaternion.identity;
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_touches = (Touch[])(touches ?? new Touch[0]).Clone();
        }

        public static void SetMouse(Vector2 position, bool button0, float axisX, float axisY, float scroll)
        {
            s_mousePosition = new Vector3(position.x, position.y, 0f);
            s_buttons[0] = button0;
            s_axisX = axisX;
            s_axisY = axisY;
            s_scroll = scroll;
        }

        public static void PressKey(KeyCode key)
        {
            s_down.Add(key);
            s_held.Add(key);
        }

        public static void SetGyroAttitude(Quaternion attitude)
        {
            s_gyro.attitude = attitude;
        }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static Gyroscope gyro { get { return s_gyro; } }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is ever set, by SetMouse, so buttons 1 and 2 always read false here.
            // Unity reports the right and middle buttons.
            return s_buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_buttons[button] && !s_lastButtons[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !s_buttons[button] && s_lastButtons[button];
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return s_axisX;
                case "Mouse Y": return s_axisY;
                case "Mouse ScrollWheel": return s_scroll;
                // An unknown axis name gives 0 in this stub. Unity throws an ArgumentException for
                // an axis that is not set up.
                default: return 0f;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_up.Contains(key);
        }

        // The touch with this fingerId, else the mouse.
        internal static Vector2 PointerPosition(int pointerId)
        {
            foreach (Touch t in s_touches)
            {
                if (t.fingerId == pointerId)
                {
                    return t.position;
                }
            }
            return new Vector2(s_mousePosition.x, s_mousePosition.y);
        }

        internal static void OnFrameStart()
        {
            Event e = Event.current;
            e.type = EventType.Repaint;
            Vector2 pos = new Vector2(s_mousePosition.x, s_mousePosition.y);
            if (s_touches.Length > 0)
            {
                pos = s_touches[0].position;
                foreach (Touch t in s_touches)
                {
                    if (t.phase == TouchPhase.Began)
                    {
                        e.type = EventType.MouseDown;
                    }
                    else if (t.phase == TouchPhase.Moved && e.type != EventType.MouseDown)
                    {
                        e.type = EventType.MouseDrag;
                    }
                    else if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && e.type == EventType.Repaint)
                    {
                        e.type = EventType.MouseUp;
                    }
                }
            }
            else if (GetMouseButtonDown(0))
            {
                e.type = EventType.MouseDown;
            }
            else if (GetMouseButtonUp(0))
            {
                e.type = EventType.MouseUp;
            }
            else if (s_buttons[0] && (s_axisX != 0f || s_axisY != 0f))
            {
                e.type = EventType.MouseDrag;
            }
            // GUI coordinates: origin at the top left.
            e.mousePosition = new Vector2(pos.x, Screen.height - pos.y);
            EventSystem.UpdatePointer();
        }

        internal static void OnFrameEnd()
        {
            var kept = new List<Touch>();
            foreach (Touch t in s_touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                {
                    Touch s = t;
                    s.phase = TouchPhase.Stationary;
                    s.deltaPosition = Vector2.zero;
                    kept.Add(s);
                }
            }
            s_touches = kept.ToArray();
            s_axisX = s_axisY = s_scroll = 0f;
            s_buttons.CopyTo(s_lastButtons, 0);
            s_up.Clear();
            s_up.UnionWith(s_held);
            s_held.Clear();
            s_down.Clear();
        }
    }

    public struct WebCamDevice
    {
        public string name;
        public bool isFrontFacing;

        public WebCamDevice(string name, bool isFrontFacing)
        {
            this.name = name;
            this.isFrontFacing = isFrontFacing;
        }
    }

    public class WebCamTexture : Texture
    {
        /// <summary>
        /// This is a settable field. In Unity, devices is a read-only property that lists the real
        /// cameras.
        /// </summary>
        public static WebCamDevice[] devices = new WebCamDevice[0];

        public string deviceName;
        public float requestedFPS;
        public bool isPlaying;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            this.requestedFPS = requestedFPS;
            SetSize(requestedWidth, requestedHeight);
        }

        public void Play()
        {
            // Play only sets the flag: no camera is opened and no frames arrive. In Unity, Play
            // starts the device.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
