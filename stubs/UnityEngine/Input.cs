// Stand-in for Unity's UnityEngine.Input: keys, mouse buttons, mouse position and named axes, all fed
// by the host through Host.KeyDown/KeyUp/PressKey, Host.SetMousePosition, Host.MouseButton*, Host.SetAxis.
// This file also holds the Host frame hook and the reset the input/application/UI stand-ins need.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), releaseNext = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>(), buttonsReleaseNext = new HashSet<int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // The axes of Unity's default Input Manager; any other name is not set up.
        static readonly HashSet<string> known = new HashSet<string> { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel" };
        static readonly string[] frameAxes = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        public static float GetAxis(string axisName)
        {
            if (!known.Contains(axisName)) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            float v;
            if (axes.TryGetValue(axisName, out v) && v != 0) return v;
            // Without a host value, the axis keys give the raw direction (Unity smooths it; this is plain).
            if (axisName == "Horizontal") return Dir(KeyCode.RightArrow, KeyCode.D) - Dir(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Dir(KeyCode.UpArrow, KeyCode.W) - Dir(KeyCode.DownArrow, KeyCode.S);
            return 0f;
        }

        static float Dir(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

        internal static void AfterFrame()
        {
            down.Clear(); up.Clear(); buttonsDown.Clear(); buttonsUp.Clear();
            foreach (KeyCode k in releaseNext) { held.Remove(k); up.Add(k); }
            foreach (int b in buttonsReleaseNext) { buttons.Remove(b); buttonsUp.Add(b); }
            releaseNext.Clear(); buttonsReleaseNext.Clear();
            foreach (string a in frameAxes) axes.Remove(a);
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); releaseNext.Clear();
            buttons.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); buttonsReleaseNext.Clear();
            axes.Clear(); mousePosition = Vector3.zero;
        }
    }

    public static partial class Host
    {
        // Edges set here show during the next frame only.
        public static void KeyDown(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
        public static void KeyUp(KeyCode key) { if (Input.held.Remove(key)) Input.up.Add(key); }
        // Down during the next frame, up during the frame after.
        public static void PressKey(KeyCode key) { KeyDown(key); Input.releaseNext.Add(key); }

        public static void MouseButtonDown(int button) { if (Input.buttons.Add(button)) Input.buttonsDown.Add(button); }
        public static void MouseButtonUp(int button) { if (Input.buttons.Remove(button)) Input.buttonsUp.Add(button); }
        public static void ClickMouse(int button = 0) { MouseButtonDown(button); Input.buttonsReleaseNext.Add(button); }

        // Moves the pointer; "Mouse X"/"Mouse Y" get the movement as Unity's default axes do (pixels x 0.1).
        public static void SetMousePosition(Vector3 position)
        {
            Vector3 d = position - Input.mousePosition;
            Input.mousePosition = position;
            AddAxis("Mouse X", d.x * 0.1f);
            AddAxis("Mouse Y", d.y * 0.1f);
        }

        // "Horizontal"/"Vertical" keep their value until set again; the mouse axes last one frame.
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
        static void AddAxis(string axisName, float value) { float v; Input.axes.TryGetValue(axisName, out v); Input.axes[axisName] = v + value; }

        static partial void OnAfterFrame() { Input.AfterFrame(); }

        // Clears the statics of Input, PlayerPrefs, Resources and EventSystem. Host.Reset must call it:
        // OnReset already has its one implementation (Physics.cs).
        internal static void ResetInputAndServices()
        {
            Input.Reset();
            PlayerPrefs.DeleteAll();
            ResetResources();
            UnityEngine.EventSystems.EventSystem.ResetCurrent();
        }
    }
}
