// Stand-in for the Unity engine: Canvas, CanvasGroup and ICanvasRaycastFilter. Written from the callers in src and Unity's documented behaviour.

namespace UnityEngine
{
    /// <summary>Lets a UI element reject pointer hits at some locations (OVRIgnoreRaycast rejects them all).</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>The root of a UI; draws nothing.</summary>
    public sealed class Canvas : Behaviour { }

    /// <summary>Fades and blocks the UI below it: alpha is kept; interactable gates Selectables, blocksRaycasts gates taps.</summary>
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
    }
}
