// Stand-in for the Unity engine: UnityEngine.VR (no headset here). Written from the callers in src and Unity's documented behaviour.

namespace UnityEngine.VR
{
    public static class InputTracking
    {
        /// <summary>Would make the headset's current pose the origin; there is no headset.</summary>
        public static void Recenter() { }
    }
}
