// Small working replacement of Unity Standard Assets' on-screen Joystick, written from the calls in src: it feeds two virtual axes.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour
    {
        public enum AxisOption { Both, OnlyHorizontal, OnlyVertical }

        public int MovementRange = 100;
        public AxisOption axesToUse = AxisOption.Both;
        public string horizontalAxisName = "Horizontal";
        public string verticalAxisName = "Vertical";

        private CrossPlatformInputManager.VirtualAxis horizontal, vertical;

        // Registers the axes (Unity does it in OnEnable). They count only while this joystick is
        // active and enabled, and go with it when destroyed: otherwise CrossPlatformInputManager
        // falls back to the engine Input.
        void Start()
        {
            Register();
        }

        private void Register()
        {
            if (axesToUse != AxisOption.OnlyVertical && (horizontal == null || CrossPlatformInputManager.VirtualAxisReference(horizontalAxisName) != horizontal))
            {
                horizontal = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName) { owner = this };
                CrossPlatformInputManager.RegisterVirtualAxis(horizontal);
            }
            if (axesToUse != AxisOption.OnlyHorizontal && (vertical == null || CrossPlatformInputManager.VirtualAxisReference(verticalAxisName) != vertical))
            {
                vertical = new CrossPlatformInputManager.VirtualAxis(verticalAxisName) { owner = this };
                CrossPlatformInputManager.RegisterVirtualAxis(vertical);
            }
        }

        // For the player: the stick pushed to (x, y), each -1..1 (a drag of MovementRange pixels is 1).
        public void Move(float x, float y)
        {
            Register();
            if (horizontal != null) horizontal.Update(System.Math.Clamp(x, -1f, 1f));
            if (vertical != null) vertical.Update(System.Math.Clamp(y, -1f, 1f));
        }

        // For the player: the stick let go.
        public void Release()
        {
            Move(0f, 0f);
        }

        // A copy made by Instantiate registers axes of its own.
        protected internal override void OnCloned(Object source)
        {
            base.OnCloned(source);
            horizontal = null;
            vertical = null;
        }
    }
}
