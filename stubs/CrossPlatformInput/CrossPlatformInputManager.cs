// Stand-in for the Standard Assets' CrossPlatformInputManager: virtual axes and buttons that
// on-screen controls drive, falling back to UnityEngine.Input, which the console device feeds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// An axis answers its registered virtual axis while that is off zero, else Input's axis of the
    /// same name (the console device's `axis NAME VALUE`), so an idle on-screen stick does not hide the
    /// console. A button is held, pressed or released if its virtual button (SetButtonDown/Up) or
    /// Input's button (the console device's `key NAME`) is. A virtual press or release made during a
    /// frame, or between frames, reads as down or up for the whole of the next frame.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        public class VirtualAxis
        {
            public string name { get; private set; }
            public float GetValue { get; private set; }

            public VirtualAxis(string name) { this.name = name; }

            public void Update(float value) { GetValue = value; }
        }

        sealed class VirtualButton
        {
            public bool pressed;
            public int pressedFrame = -10, releasedFrame = -10;
        }

        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();

        static CrossPlatformInputManager()
        {
            Host.HostReset += () => { axes.Clear(); buttons.Clear(); };
        }

        /// <summary>A second axis under a name already taken is refused, as the first one still drives it.</summary>
        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name))
            {
                Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
                return;
            }
            axes[axis.name] = axis;
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            if (name != null) axes.Remove(name);
        }


        public static float GetAxis(string name) { return Axis(name, Input.GetAxis(name)); }

        public static float GetAxisRaw(string name) { return Axis(name, Input.GetAxisRaw(name)); }

        static float Axis(string name, float device)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) && axis.GetValue != 0f ? axis.GetValue : device;
        }

        static VirtualButton Button(string name)
        {
            VirtualButton b;
            if (!buttons.TryGetValue(name, out b))
            {
                b = new VirtualButton();
                buttons[name] = b;
            }
            return b;
        }

        public static void SetButtonDown(string name)
        {
            VirtualButton b = Button(name);
            if (b.pressed) return;
            b.pressed = true;
            b.pressedFrame = Time.frameCount;
        }

        /// <summary>A release of a button that is not held is ignored.</summary>
        public static void SetButtonUp(string name)
        {
            VirtualButton b = Button(name);
            if (!b.pressed) return;
            b.pressed = false;
            b.releasedFrame = Time.frameCount;
        }

        public static bool GetButton(string name)
        {
            VirtualButton b;
            return buttons.TryGetValue(name, out b) && b.pressed || Input.GetButton(name);
        }

        public static bool GetButtonDown(string name)
        {
            VirtualButton b;
            return buttons.TryGetValue(name, out b) && b.pressedFrame == Time.frameCount - 1 || Input.GetButtonDown(name);
        }

        public static bool GetButtonUp(string name)
        {
            VirtualButton b;
            return buttons.TryGetValue(name, out b) && b.releasedFrame == Time.frameCount - 1 || Input.GetButtonUp(name);
        }
    }
}

namespace UnitySampleAssets.CrossPlatformInput
{
    /// <summary>Marks the older sample assets' namespace, which the scripts import and don't use.</summary>
    internal static class NamespaceMarker { }
}
