// Stand-in for the Unity engine: the player's UI input (click, tap, slider, IMGUI press). Written from the callers in src and Unity's documented behaviour.
using System;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// What a user's finger does to the UI, for the player. Objects are named by their hierarchy path, as GameObject.Find
    /// takes it ("Canvas/PausePanel/Resume"), and must be active. A failure prints one plain line and returns false.
    /// </summary>
    public static class UiInput
    {
        /// <summary>Presses the Button at <paramref name="path"/>: the EventSystem selects it, then its onClick runs.</summary>
        public static bool Click(string path)
        {
            GameObject go = Find("click", path);
            if (!go)
                return false;
            Button button = go.GetComponent<Button>();
            if (!button)
                return Fail("click", "\"" + path + "\" has no Button");
            if (!button.enabled)
                return Fail("click", "the Button at \"" + path + "\" is disabled");
            if (!button.IsInteractable())
                return Fail("click", "the Button at \"" + path + "\" is not interactable");
            EventSystem.current.SetSelectedGameObject(go);
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        /// <summary>
        /// A finger down and up on the object at <paramref name="path"/>: OnPointerDown goes to the nearest object at or above it
        /// that handles it, OnPointerUp to that same object, and OnPointerClick too if it also handles clicks (so a Button is pressed).
        /// An object that a raycast filter (OVRIgnoreRaycast, a CanvasGroup not blocking raycasts) hides cannot be tapped.
        /// </summary>
        public static bool Tap(string path)
        {
            GameObject target = Find("tap", path);
            if (!target)
                return false;
            Vector3 p = target.transform.position;
            Vector2 at = new Vector2(p.x, p.y);
            if (!Hittable(target, at))
                return Fail("tap", "\"" + path + "\" lets taps through (a raycast filter rejects them)");

            EventSystem es = EventSystem.current;
            PointerEventData ev = new PointerEventData(es)
            {
                pointerId = 0, position = at, pressPosition = at, delta = Vector2.zero,
                button = PointerEventData.InputButton.Left, eligibleForClick = true, clickCount = 1, pointerEnter = target
            };
            // A press outside the selected control clears the selection; a Selectable then selects itself on pointer down.
            if (es.currentSelectedGameObject != SelectableAbove(target))
                es.SetSelectedGameObject(null, ev);
            GameObject press = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(ev));
            if (!press)
                press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (!press)
                return Fail("tap", "nothing at \"" + path + "\" takes a tap");
            ev.pointerPress = press;
            ExecuteEvents.Execute<IPointerUpHandler>(press, h => h.OnPointerUp(ev));
            if (press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute<IPointerClickHandler>(press, h => h.OnPointerClick(ev));
            return true;
        }

        /// <summary>Drags the Slider at <paramref name="path"/> to <paramref name="value"/> (clamped; onValueChanged runs if it changed).</summary>
        public static bool SetSlider(string path, float value)
        {
            GameObject go = Find("slider", path);
            if (!go)
                return false;
            Slider slider = go.GetComponent<Slider>();
            if (!slider)
                return Fail("slider", "\"" + path + "\" has no Slider");
            if (!slider.IsActive() || !slider.IsInteractable())
                return Fail("slider", "the Slider at \"" + path + "\" is disabled or not interactable");
            EventSystem.current.SetSelectedGameObject(go);
            try { slider.value = value; }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        /// <summary>
        /// Queues a press of the IMGUI button or SelectionGrid entry labelled <paramref name="label"/> for an OnGUI pass
        /// (one queued press a frame); a label that no control takes in its pass is reported.
        /// </summary>
        public static void Gui(string label) { GuiSystem.Queue(label); }

        /// <summary>Gives a Text its text as a scene's inspector would, without printing it.</summary>
        public static void Preset(Text text, string value) { text.Preset(value); }

        /// <summary>The hierarchy path of an object, "Root/Child/Object".</summary>
        public static string PathOf(GameObject go)
        {
            if (!go)
                return "(none)";
            StringBuilder sb = new StringBuilder(go.name);
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                sb.Insert(0, t.gameObject.name + "/");
            return sb.ToString();
        }

        internal static string OneLine(string s)
        {
            return s.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        static GameObject Find(string what, string path)
        {
            GameObject go = string.IsNullOrEmpty(path) ? null : GameObject.Find(path);
            if (go && !go.activeInHierarchy)
                go = null;
            if (!go)
                Fail(what, "no active object \"" + path + "\"");
            return go;
        }

        static bool Fail(string what, string message)
        {
            Engine.Out("[" + what + "] " + message);
            return false;
        }

        static GameObject SelectableAbove(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Selectable s = t.gameObject.GetComponent<Selectable>();
                if (s && s.isActiveAndEnabled)
                    return t.gameObject;
            }
            return null;
        }

        // As a graphic raycast: every enabled filter on the object and above must accept the point; CanvasGroups
        // above one that ignores its parents do not count.
        static bool Hittable(GameObject go, Vector2 at)
        {
            bool ignoreGroups = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    ICanvasRaycastFilter filter = c as ICanvasRaycastFilter;
                    Behaviour b = c as Behaviour;
                    if (filter == null || (b != null && !b.enabled))
                        continue;
                    CanvasGroup group = c as CanvasGroup;
                    if (group != null && ignoreGroups)
                        continue;
                    if (!filter.IsRaycastLocationValid(at, null))
                        return false;
                    if (group != null && group.ignoreParentGroups)
                        ignoreGroups = true;
                }
            }
            return true;
        }
    }
}
