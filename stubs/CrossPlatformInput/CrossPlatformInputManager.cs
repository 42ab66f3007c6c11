// Small working replacement of Unity Standard Assets' CrossPlatformInputManager (virtual axes and buttons over the engine Input), written from the calls in src.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        private static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();

        // A virtual axis of the same name hides the engine Input axis; registering twice replaces.
        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            axes[axis.name] = axis;
        }

        public static void RegisterVirtualButton(VirtualButton button)
        {
            buttons[button.name] = button;
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            axes.Remove(name);
        }

        public static void UnRegisterVirtualButton(string name)
        {
            buttons.Remove(name);
        }

        // Forgets every virtual axis and button (a new run).
        public static void Reset()
        {
            axes.Clear();
            buttons.Clear();
        }

        // The live virtual axis of that name: one whose owner (a Joystick) is gone or disabled
        // counts as absent, as Unity's joystick removes its axes when disabled.
        public static VirtualAxis VirtualAxisReference(string name)
        {
            VirtualAxis axis;
            if (!axes.TryGetValue(name, out axis)) return null;
            if (axis.owner is object && !axis.owner) { axes.Remove(name); return null; }
            return axis.owner is object && !axis.owner.isActiveAndEnabled ? null : axis;
        }

        public static bool AxisExists(string name)
        {
            return VirtualAxisReference(name) != null;
        }

        public static bool ButtonExists(string name)
        {
            return buttons.ContainsKey(name);
        }

        public static float GetAxis(string name)
        {
            return GetAxis(name, false);
        }

        public static float GetAxisRaw(string name)
        {
            return GetAxis(name, true);
        }

        public static float GetAxis(string name, bool raw)
        {
            VirtualAxis axis = VirtualAxisReference(name);
            if (axis != null) return raw ? axis.GetValueRaw : axis.GetValue;
            try
            {
                return raw ? Input.GetAxisRaw(name) : Input.GetAxis(name);
            }
            catch (ArgumentException)
            {
                return 0f;   // not an engine axis either: a joystick axis that is not on screen
            }
        }

        public static bool GetButton(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) ? button.GetButton : EngineButton(name, 0);
        }

        public static bool GetButtonDown(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) ? button.GetButtonDown : EngineButton(name, 1);
        }

        public static bool GetButtonUp(string name)
        {
            VirtualButton button;
            return buttons.TryGetValue(name, out button) && button.GetButtonUp;   // the engine stand-in's Input has no GetButtonUp
        }

        private static bool EngineButton(string name, int which)
        {
            try
            {
                return which == 0 ? Input.GetButton(name) : Input.GetButtonDown(name);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        // For the player: holds a virtual axis at a value until changed (registers it if needed).
        public static void SetAxis(string name, float value)
        {
            VirtualAxis axis;
            if (!axes.TryGetValue(name, out axis) || (axis.owner is object && !axis.owner))
            {
                axis = new VirtualAxis(name);
                RegisterVirtualAxis(axis);
            }
            axis.Update(value);
        }

        public static void SetAxisPositive(string name) { SetAxis(name, 1f); }
        public static void SetAxisNegative(string name) { SetAxis(name, -1f); }
        public static void SetAxisZero(string name) { SetAxis(name, 0f); }

        // For the player: presses or releases a virtual button (registers it if needed).
        public static void SetButtonDown(string name)
        {
            VirtualButton button;
            if (!buttons.TryGetValue(name, out button)) RegisterVirtualButton(button = new VirtualButton(name));
            button.Pressed();
        }

        public static void SetButtonUp(string name)
        {
            VirtualButton button;
            if (!buttons.TryGetValue(name, out button)) RegisterVirtualButton(button = new VirtualButton(name));
            button.Released();
        }

        public class VirtualAxis
        {
            public string name { get; private set; }
            public bool matchWithInputManager { get; private set; }
            public Behaviour owner;   // when set, the axis is live only while the owner is active and enabled
            private float value;

            public VirtualAxis(string name) : this(name, true)
            {
            }

            public VirtualAxis(string name, bool matchToInputSettings)
            {
                this.name = name;
                matchWithInputManager = matchToInputSettings;
            }

            public void Update(float value)
            {
                this.value = value;
            }

            public float GetValue { get { return value; } }

            public float GetValueRaw { get { return value; } }

            public void Remove()
            {
                VirtualAxis current;
                if (axes.TryGetValue(name, out current) && current == this) axes.Remove(name);
            }
        }

        // A button's down (and up) lasts for the first frame in which it is read after the press.
        public class VirtualButton
        {
            public string name { get; private set; }
            public bool matchWithInputManager { get; private set; }
            private bool pressed, downPending, upPending;
            private int downFrame = -1, upFrame = -1;

            public VirtualButton(string name) : this(name, true)
            {
            }

            public VirtualButton(string name, bool matchToInputSettings)
            {
                this.name = name;
                matchWithInputManager = matchToInputSettings;
            }

            public void Pressed()
            {
                if (pressed) return;
                pressed = true;
                downPending = true;
                downFrame = -1;
            }

            public void Released()
            {
                if (!pressed) return;
                pressed = false;
                upPending = true;
                upFrame = -1;
            }

            public bool GetButton { get { return pressed; } }

            public bool GetButtonDown
            {
                get
                {
                    if (downPending) { downPending = false; downFrame = Time.frameCount; }
                    return downFrame == Time.frameCount;
                }
            }

            public bool GetButtonUp
            {
                get
                {
                    if (upPending) { upPending = false; upFrame = Time.frameCount; }
                    return upFrame == Time.frameCount;
                }
            }

            public void Remove()
            {
                VirtualButton current;
                if (buttons.TryGetValue(name, out current) && current == this) buttons.Remove(name);
            }
        }
    }
}
