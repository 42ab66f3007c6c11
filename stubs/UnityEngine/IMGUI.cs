// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUIStyle, GUISkin). Written from the callers in src and Unity's documented behaviour.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>How an IMGUI control looks; kept, never drawn.</summary>
    [Serializable]
    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other) { if (other != null) name = other.name; }

        public string name { get; set; } = string.Empty;

        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }

    /// <summary>A set of IMGUI styles, as a scene's inspector gives it; customStyles is empty until filled.</summary>
    [Serializable]
    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
    }

    /// <summary>
    /// Immediate-mode controls. They draw nothing: Button and SelectionGrid answer the press that the player
    /// queued (UiInput.Gui) for this frame's OnGUI pass.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Box(Rect position, string text) { }

        public static void Box(Rect position, string text, GUIStyle style) { }

        public static void Label(Rect position, string text) { }

        public static void Label(Rect position, string text, GUIStyle style) { }

        /// <summary>True once when the press queued for this pass has this label.</summary>
        public static bool Button(Rect position, string text) { return GuiSystem.Take(text); }

        public static bool Button(Rect position, string text, GUIStyle style) { return GuiSystem.Take(text); }

        /// <summary>The index of the queued label if it is one of the entries, else <paramref name="selected"/>.</summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            if (texts != null)
                for (int i = 0; i < texts.Length; i++)
                    if (GuiSystem.Take(texts[i]))
                        return i;
            return selected;
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
        {
            return SelectionGrid(position, selected, texts, xCount);
        }
    }

    /// <summary>
    /// The presses queued by the player, one per OnGUI pass. Its step (before LateUpdate and OnGUI) offers the next
    /// queued label to the coming pass, after reporting the label that the last pass did not take.
    /// </summary>
    internal static class GuiSystem
    {
        static readonly Queue<string> queued = new Queue<string>();
        static string offered;

        internal static void Register()
        {
            queued.Clear();
            offered = null;
            GUI.color = Color.white;
            GUI.matrix = Matrix4x4.identity;
            Engine.AddSystem(400, Step);
        }

        internal static void Queue(string label) { queued.Enqueue(label ?? string.Empty); }

        static void Step()
        {
            if (offered != null)
                Engine.Out("[gui] nothing took \"" + offered + "\" (no IMGUI button or grid entry with that label)");
            offered = queued.Count > 0 ? queued.Dequeue() : null;
        }

        internal static bool Take(string label)
        {
            if (offered == null || label != offered)
                return false;
            offered = null;
            return true;
        }
    }
}
