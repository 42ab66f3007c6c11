// Stand-in for the Unity engine: Animator, which runs an AnimatorController given as data, with root motion and IK values. Written from the callers in src and Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public class RuntimeAnimatorController : Object { }

    // A controller as data, built in code by the player, e.g.
    //   var c = new AnimatorController("Person");
    //   c.State("Idle", 1f, loop: true); c.State("Locomotion.WalkRun", 1f, loop: true);
    //   c.State("SitDown", 2f).Still();  c.State("TurnOnSpot", 1f).Root(0f, null);  c.State("SideStepRight", 1f).Moves(new Vector3(0.6f, 0f, 0f));
    //   c.Transition("Idle", "WalkRun").WhenGreater("Speed", 0.1f);
    //   c.Transition("SitDown", "Idle").AtEnd();          c.AnyTransition("Push").WhenTrigger("Push");
    //   c.Default("Idle");  c.Bool("Seated", true);        var layer2 = c.Layer("CrewSpecific");
    // A state's name may carry a sub-state-machine path ("Locomotion.Idle"): it answers to "Idle",
    // "Locomotion.Idle" and "Base Layer.Locomotion.Idle" (any dotted suffix of its full path) and to its aliases.
    // Parameters are declared by Bool/Float/Int/Trigger or implicitly by the conditions that use them.
    public class AnimatorController : RuntimeAnimatorController
    {
        public readonly List<AnimatorControllerLayer> layers = new List<AnimatorControllerLayer>();
        internal readonly Dictionary<string, AnimatorParam> parameters = new Dictionary<string, AnimatorParam>();
        // Root motion reads these float parameters: forward speed in m/s and turn rate in degrees/s.
        public string speedParameter = "Speed", directionParameter = "Direction";

        public AnimatorController() : this("AnimatorController") { }
        public AnimatorController(string name) { this.name = name; layers.Add(new AnimatorControllerLayer(this, "Base Layer")); }

        public AnimatorControllerLayer baseLayer { get { return layers[0]; } }
        // Gets or adds the layer of that name.
        public AnimatorControllerLayer Layer(string layerName)
        {
            var l = layers.FirstOrDefault(x => x.name == layerName);
            if (l == null) layers.Add(l = new AnimatorControllerLayer(this, layerName));
            return l;
        }
        public AnimatorState State(string stateName, float length = 1f, bool loop = false) { return baseLayer.State(stateName, length, loop); }
        public AnimatorStateTransition Transition(string from, string to) { return baseLayer.Transition(from, to); }
        public AnimatorStateTransition AnyTransition(string to) { return baseLayer.AnyTransition(to); }
        public AnimatorController Default(string stateName) { baseLayer.Default(stateName); return this; }

        public AnimatorController Bool(string p, bool value = false) { Declare(p, AnimatorControllerParameterType.Bool).b = value; return this; }
        public AnimatorController Float(string p, float value = 0f) { Declare(p, AnimatorControllerParameterType.Float).f = value; return this; }
        public AnimatorController Int(string p, int value = 0) { Declare(p, AnimatorControllerParameterType.Int).i = value; return this; }
        public AnimatorController Trigger(string p) { Declare(p, AnimatorControllerParameterType.Trigger); return this; }
        internal AnimatorParam Declare(string p, AnimatorControllerParameterType type)
        {
            if (!parameters.TryGetValue(p, out var v)) parameters[p] = v = new AnimatorParam { type = type };
            else if (type != AnimatorControllerParameterType.Float || v.type != AnimatorControllerParameterType.Int) v.type = type;
            return v;
        }
    }

    public class AnimatorControllerLayer
    {
        public readonly string name;
        public readonly AnimatorController controller;
        public readonly List<AnimatorState> states = new List<AnimatorState>();
        public readonly List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();
        public AnimatorState defaultState;
        public bool iKPass = true;  // OnAnimatorIK is sent for this layer

        internal AnimatorControllerLayer(AnimatorController controller, string name) { this.controller = controller; this.name = name; }

        // Adds a state, or returns the one of that name (its length and loop then updated).
        public AnimatorState State(string stateName, float length = 1f, bool loop = false)
        {
            var s = states.FirstOrDefault(x => x.name == stateName);
            if (s == null) { states.Add(s = new AnimatorState(this, stateName)); if (defaultState == null) defaultState = s; }
            s.length = length; s.loop = loop;
            return s;
        }
        public AnimatorStateTransition Transition(string from, string to)
        {
            var t = new AnimatorStateTransition(this, Get(from), Get(to));
            t.source.transitions.Add(t);
            return t;
        }
        public AnimatorStateTransition AnyTransition(string to)
        {
            var t = new AnimatorStateTransition(this, null, Get(to));
            anyStateTransitions.Add(t);
            return t;
        }
        public AnimatorControllerLayer Default(string stateName) { defaultState = Get(stateName); return this; }

        // The state that name finds (as Find does), else a new one of 1 s.
        AnimatorState Get(string stateName) { return Find(stateName) ?? State(stateName); }

        // Finds a state by name, full path, dotted suffix of the full path, or alias, exact names first.
        public AnimatorState Find(string stateName)
        {
            if (string.IsNullOrEmpty(stateName)) return null;
            return states.FirstOrDefault(s => s.name == stateName || s.fullPath == stateName)
                ?? states.FirstOrDefault(s => s.fullPath.EndsWith("." + stateName, StringComparison.Ordinal))
                ?? states.FirstOrDefault(s => s.aliases.Contains(stateName));
        }
    }

    public class AnimatorState
    {
        public readonly AnimatorControllerLayer layer;
        public readonly string name;           // may hold a sub-state-machine path, e.g. "Locomotion.Idle"
        public float length = 1f;              // seconds at speed 1
        public bool loop;
        public float speed = 1f;
        public string tag = "";
        public float? rootSpeed, rootTurn;     // root motion overrides (m/s, degrees/s); null reads the parameters
        public Vector3? rootVelocity;          // root motion in local space (m/s), e.g. a side step; replaces the forward speed
        public readonly List<string> aliases = new List<string>();
        public readonly List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();

        internal AnimatorState(AnimatorControllerLayer layer, string name) { this.layer = layer; this.name = name; }

        public string shortName { get { int i = name.LastIndexOf('.'); return i < 0 ? name : name.Substring(i + 1); } }
        public string fullPath { get { return layer.name + "." + name; } }

        public AnimatorState Alias(string other) { aliases.Add(other); return this; }
        public AnimatorState Tag(string t) { tag = t; return this; }
        public AnimatorState Speed(float s) { speed = s; return this; }
        // Root motion of this state: a fixed forward speed and/or turn rate in place of the parameters.
        public AnimatorState Root(float? forwardSpeed, float? turnRate) { rootSpeed = forwardSpeed; rootTurn = turnRate; return this; }
        public AnimatorState Still() { rootVelocity = null; return Root(0f, 0f); }
        // Root motion along a local-space velocity (m/s) for the whole state, e.g. (0.6, 0, 0) for a step to the right.
        public AnimatorState Moves(Vector3 localVelocity) { rootVelocity = localVelocity; return this; }

        internal bool Matches(string n)
        {
            if (string.IsNullOrEmpty(n)) return false;
            string full = fullPath;
            return n == name || n == full || full.EndsWith("." + n, StringComparison.Ordinal) || aliases.Contains(n);
        }
    }

    public class AnimatorStateTransition
    {
        public readonly AnimatorControllerLayer layer;
        public readonly AnimatorState source;          // null: from any state
        public readonly AnimatorState destination;
        public readonly List<AnimatorCondition> conditions = new List<AnimatorCondition>();
        public bool hasExitTime;
        public float exitTime = 1f;                    // normalized time of the source
        public float duration = 0.25f;                 // seconds of blend, IsInTransition meanwhile
        public float offset;                           // normalized start time of the destination
        public bool canTransitionToSelf;               // any-state only; false by default here (Unity: true), so a held condition does not restart its state

        internal AnimatorStateTransition(AnimatorControllerLayer layer, AnimatorState source, AnimatorState destination)
        {
            this.layer = layer; this.source = source; this.destination = destination;
        }

        AnimatorStateTransition Add(string p, AnimatorConditionMode mode, float threshold, AnimatorControllerParameterType type, bool trigger = false)
        {
            layer.controller.Declare(p, type);
            conditions.Add(new AnimatorCondition { parameter = p, mode = mode, threshold = threshold, trigger = trigger });
            return this;
        }
        public AnimatorStateTransition WhenBool(string p, bool value) { return Add(p, value ? AnimatorConditionMode.If : AnimatorConditionMode.IfNot, 0f, AnimatorControllerParameterType.Bool); }
        public AnimatorStateTransition WhenTrigger(string p) { return Add(p, AnimatorConditionMode.If, 0f, AnimatorControllerParameterType.Trigger, true); }
        public AnimatorStateTransition WhenGreater(string p, float value) { return Add(p, AnimatorConditionMode.Greater, value, AnimatorControllerParameterType.Float); }
        public AnimatorStateTransition WhenLess(string p, float value) { return Add(p, AnimatorConditionMode.Less, value, AnimatorControllerParameterType.Float); }
        public AnimatorStateTransition WhenInt(string p, int value) { return Add(p, AnimatorConditionMode.Equals, value, AnimatorControllerParameterType.Int); }
        public AnimatorStateTransition WhenIntNot(string p, int value) { return Add(p, AnimatorConditionMode.NotEqual, value, AnimatorControllerParameterType.Int); }
        public AnimatorStateTransition WhenIntGreater(string p, int value) { return Add(p, AnimatorConditionMode.Greater, value, AnimatorControllerParameterType.Int); }
        public AnimatorStateTransition WhenIntLess(string p, int value) { return Add(p, AnimatorConditionMode.Less, value, AnimatorControllerParameterType.Int); }
        // Leaves when the source reaches this normalized time (with the conditions, if any); below 1 it repeats each loop.
        public AnimatorStateTransition ExitTime(float normalizedTime) { hasExitTime = true; exitTime = normalizedTime; return this; }
        public AnimatorStateTransition AtEnd() { return ExitTime(1f); }
        public AnimatorStateTransition Duration(float seconds) { duration = seconds; return this; }
        public AnimatorStateTransition Offset(float normalizedTime) { offset = normalizedTime; return this; }
        public AnimatorStateTransition ToSelf(bool allowed = true) { canTransitionToSelf = allowed; return this; }
    }

    public class AnimatorCondition
    {
        public string parameter;
        public AnimatorConditionMode mode;
        public float threshold;
        public bool trigger;
    }

    internal sealed class AnimatorParam
    {
        public AnimatorControllerParameterType type;
        public float f, velocity;
        public int i;
        public bool b;
        public AnimatorParam Copy() { return (AnimatorParam)MemberwiseClone(); }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorState state;
        internal float time;
        public bool IsName(string name) { return state != null && state.Matches(name); }
        public bool IsTag(string tag) { return state != null && state.tag == tag; }
        public float normalizedTime { get { return state == null ? 0f : time / Animator.Len(state); } }
        public float length { get { return state == null ? 0f : state.length / Mathf.Max(0.0001f, Mathf.Abs(state.speed)); } }
        public float speed { get { return state == null ? 1f : state.speed; } }
        /// <summary>
        /// Fixed at 1 in this stub. Unity returns the value of the state's speed multiplier
        /// parameter when one is set.
        /// </summary>
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return state != null && state.loop; } }
        public int fullPathHash { get { return state == null ? 0 : Animator.StringToHash(state.fullPath); } }
        public int shortNameHash { get { return state == null ? 0 : Animator.StringToHash(state.shortName); } }
        public int nameHash { get { return fullPathHash; } }
        public int tagHash { get { return state == null ? 0 : Animator.StringToHash(state.tag); } }
    }

    public struct AnimatorTransitionInfo
    {
        internal AnimatorState from, to;
        internal bool fromAny;
        internal float progress;
        // "A -> B", each side a state name as AnimatorStateInfo.IsName takes it ("AnyState" for an any-state transition).
        public bool IsName(string name)
        {
            if (to == null || name == null) return false;
            int i = name.IndexOf(" -> ", StringComparison.Ordinal);
            if (i < 0) return false;
            string a = name.Substring(0, i), b = name.Substring(i + 4);
            bool fromOk = (from != null && from.Matches(a)) || (fromAny && (a == "AnyState" || a == "Any State"));
            return fromOk && to.Matches(b);
        }
        /// <summary>
        /// Always false in this stub. Unity compares the name against the name the user gave the
        /// transition.
        /// </summary>
        public bool IsUserName(string name) { return false; }
        public float normalizedTime { get { return progress; } }
        public int fullPathHash { get { return to == null ? 0 : Animator.StringToHash((fromAny ? "AnyState" : from?.fullPath) + " -> " + to.fullPath); } }
        public int nameHash { get { return fullPathHash; } }
        public bool anyState { get { return fromAny; } }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controllerAsset;
        Dictionary<string, AnimatorParam> parameters = new Dictionary<string, AnimatorParam>();
        LayerRun[] runs = new LayerRun[0];
        Dictionary<AvatarIKGoal, Vector3> ikPosition = new Dictionary<AvatarIKGoal, Vector3>();
        Dictionary<AvatarIKGoal, Quaternion> ikRotation = new Dictionary<AvatarIKGoal, Quaternion>();
        Dictionary<AvatarIKGoal, float> ikPositionWeight = new Dictionary<AvatarIKGoal, float>();
        Dictionary<AvatarIKGoal, float> ikRotationWeight = new Dictionary<AvatarIKGoal, float>();
        Vector3 rootPos, deltaPos;
        Quaternion rootRot = Quaternion.identity, deltaRot = Quaternion.identity;
        bool rootComputed;
        static readonly HashSet<string> warned = new HashSet<string>();

        public bool applyRootMotion = true;
        public float speed = 1f;
        /// <summary>
        /// No code here reads cullingMode, so every mode animates as AlwaysAnimate does. Unity
        /// culls animators that are not visible according to this mode.
        /// </summary>
        public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;
        /// <summary>
        /// No code here reads fireEvents, and no animation events are ever sent. In Unity this flag
        /// controls whether clip events are fired.
        /// </summary>
        public bool fireEvents = true;
        internal float lookAtWeight { get; private set; }
        internal Vector3 lookAtPosition { get; private set; }

        sealed class LayerRun
        {
            public AnimatorState state, next, from;
            public float time, nextTime, elapsed, duration;
            public bool fromAny, fresh;
            public AnimatorState pendingState;
            public float pendingTime, pendingFade;
            public bool pending;
            public LayerRun Copy() { return (LayerRun)MemberwiseClone(); }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controllerAsset; }
            set { controllerAsset = value; Rebind(); }
        }
        AnimatorController Controller { get { return controllerAsset as AnimatorController; } }

        protected internal override void OnCloned(Object source)
        {
            base.OnCloned(source);
            parameters = parameters.ToDictionary(kv => kv.Key, kv => kv.Value.Copy());
            runs = runs.Select(r => r.Copy()).ToArray();
            ikPosition = new Dictionary<AvatarIKGoal, Vector3>(ikPosition);
            ikRotation = new Dictionary<AvatarIKGoal, Quaternion>(ikRotation);
            ikPositionWeight = new Dictionary<AvatarIKGoal, float>(ikPositionWeight);
            ikRotationWeight = new Dictionary<AvatarIKGoal, float>(ikRotationWeight);
            rootComputed = false;
        }

        // Back to the controller's default states and parameter values.
        public void Rebind()
        {
            var c = Controller;
            parameters = c == null ? new Dictionary<string, AnimatorParam>() : c.parameters.ToDictionary(kv => kv.Key, kv => kv.Value.Copy());
            runs = c == null ? new LayerRun[0] : c.layers.Select(l => new LayerRun { state = l.defaultState, fresh = true }).ToArray();
            rootComputed = false;
        }

        public int layerCount { get { return runs.Length; } }
        public string GetLayerName(int layer) { var c = Controller; return c != null && layer >= 0 && layer < c.layers.Count ? c.layers[layer].name : null; }
        public int GetLayerIndex(string layerName) { var c = Controller; return c == null ? -1 : c.layers.FindIndex(l => l.name == layerName); }
        public bool isInitialized { get { return runs.Length > 0; } }
        /// <summary>
        /// Always true in this stub. Unity reports true only when the rig or its clips carry root
        /// motion.
        /// </summary>
        public bool hasRootMotion { get { return true; } }

        // ---- parameters ----
        AnimatorParam Param(string name, AnimatorControllerParameterType type)
        {
            if (name == null) return null;
            // An unknown name is added here as a new parameter of the requested type, and a type
            // mismatch is not checked. Unity instead warns that the parameter does not exist and
            // changes nothing.
            if (!parameters.TryGetValue(name, out var p)) parameters[name] = p = new AnimatorParam { type = type };
            return p;
        }
        public void SetBool(string name, bool value) { var p = Param(name, AnimatorControllerParameterType.Bool); if (p != null) p.b = value; }
        public bool GetBool(string name) { return name != null && parameters.TryGetValue(name, out var p) && p.b; }
        public void SetFloat(string name, float value) { var p = Param(name, AnimatorControllerParameterType.Float); if (p != null) { p.f = value; p.i = (int)value; p.velocity = 0f; } }
        // Damped: moves towards the value as Mathf.SmoothDamp does, with dampTime as the smoothing time.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            var p = Param(name, AnimatorControllerParameterType.Float);
            if (p == null) return;
            if (dampTime <= 0f) { p.f = value; p.i = (int)value; p.velocity = 0f; return; }
            float omega = 2f / dampTime, x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = p.f - value;
            float temp = (p.velocity + omega * change) * deltaTime;
            p.velocity = (p.velocity - omega * temp) * exp;
            p.f = value + (change + temp) * exp;
            p.i = (int)p.f;
        }
        public float GetFloat(string name) { return name != null && parameters.TryGetValue(name, out var p) ? (p.type == AnimatorControllerParameterType.Int ? p.i : p.f) : 0f; }
        public void SetInteger(string name, int value) { var p = Param(name, AnimatorControllerParameterType.Int); if (p != null) { p.i = value; p.f = value; } }
        public int GetInteger(string name) { return name != null && parameters.TryGetValue(name, out var p) ? p.i : 0; }
        public void SetTrigger(string name) { var p = Param(name, AnimatorControllerParameterType.Trigger); if (p != null) p.b = true; }
        public void ResetTrigger(string name) { if (name != null && parameters.TryGetValue(name, out var p)) p.b = false; }

        // ---- state queries ----
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var r = Run(layerIndex);
            return r == null ? new AnimatorStateInfo() : new AnimatorStateInfo { state = r.state, time = r.time };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            var r = Run(layerIndex);
            return r == null || r.next == null ? new AnimatorStateInfo() : new AnimatorStateInfo { state = r.next, time = r.nextTime };
        }
        public bool IsInTransition(int layerIndex) { var r = Run(layerIndex); return r != null && r.next != null; }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            var r = Run(layerIndex);
            if (r == null || r.next == null) return new AnimatorTransitionInfo();
            return new AnimatorTransitionInfo { from = r.from, to = r.next, fromAny = r.fromAny, progress = r.duration <= 0f ? 1f : Mathf.Clamp01(r.elapsed / r.duration) };
        }
        LayerRun Run(int layer) { return layer >= 0 && layer < runs.Length ? runs[layer] : null; }

        // ---- Play / CrossFade: they take effect at the animator's next update, as in Unity ----
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Request(stateName, layer, normalizedTime, -1f); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Request(NameOf(stateNameHash, layer), layer, normalizedTime, -1f); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { CrossFade(stateName, normalizedTransitionDuration, layer, float.NegativeInfinity); }
        // The duration is a fraction of the current state's length, as Unity's CrossFade takes it.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTime) { Request(stateName, layer, normalizedTime, Mathf.Max(0f, normalizedTransitionDuration)); }
        public void CrossFadeInFixedTime(string stateName, float fixedDuration, int layer = -1, float fixedTime = 0f)
        {
            int li = FindLayer(stateName, layer, out var s);
            if (s == null) return;
            float cur = runs[li].state == null ? 1f : Len(runs[li].state);
            Request(stateName, layer, fixedTime / Len(s), fixedDuration / cur);
        }
        // Sets the normalized time of the current state of the base layer at once.
        public void ForceStateNormalizedTime(float normalizedTime)
        {
            var r = Run(0);
            if (r != null && r.state != null) { r.time = normalizedTime * Len(r.state); r.fresh = true; }
        }

        void Request(string stateName, int layer, float normalizedTime, float fade)
        {
            int li = FindLayer(stateName, layer, out var s);
            if (s == null)
            {
                if (warned.Add((controllerAsset != null ? controllerAsset.name : "") + "/" + stateName))
                    Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName + " (" + name + ")");
                return;
            }
            var r = runs[li];
            r.pending = true; r.pendingState = s; r.pendingTime = normalizedTime; r.pendingFade = fade;
        }
        int FindLayer(string stateName, int layer, out AnimatorState found)
        {
            found = null;
            var c = Controller;
            if (c == null || runs.Length == 0) return -1;
            if (layer >= 0) { if (layer < c.layers.Count) found = c.layers[layer].Find(stateName); return layer; }
            for (int i = 0; i < c.layers.Count; i++) { found = c.layers[i].Find(stateName); if (found != null) return i; }
            return -1;
        }
        string NameOf(int hash, int layer)
        {
            var c = Controller;
            if (c == null) return null;
            foreach (var l in c.layers) foreach (var s in l.states)
                if (StringToHash(s.fullPath) == hash || StringToHash(s.shortName) == hash) return s.fullPath;
            return null;
        }

        // ---- IK and look-at: values only ----
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPosition[goal] = goalPosition; }
        public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPosition.TryGetValue(goal, out var v) ? v : Vector3.zero; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotation[goal] = goalRotation; }
        public Quaternion GetIKRotation(AvatarIKGoal goal) { return ikRotation.TryGetValue(goal, out var v) ? v : Quaternion.identity; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikPositionWeight[goal] = Mathf.Clamp01(value); }
        public float GetIKPositionWeight(AvatarIKGoal goal) { return ikPositionWeight.TryGetValue(goal, out var v) ? v : 0f; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { ikRotationWeight[goal] = Mathf.Clamp01(value); }
        public float GetIKRotationWeight(AvatarIKGoal goal) { return ikRotationWeight.TryGetValue(goal, out var v) ? v : 0f; }
        public void SetLookAtWeight(float weight) { lookAtWeight = Mathf.Clamp01(weight); }
        /// <summary>
        /// Only weight is kept; bodyWeight, headWeight, eyesWeight and clampWeight are ignored.
        /// Unity applies each of them to the look-at.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { lookAtWeight = Mathf.Clamp01(weight); }
        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }

        // ---- root motion ----
        public Vector3 rootPosition { get { return rootComputed ? rootPos : transform.position; } set { rootPos = value; rootComputed = true; } }
        public Quaternion rootRotation { get { return rootComputed ? rootRot : transform.rotation; } set { rootRot = value; rootComputed = true; } }
        public Vector3 deltaPosition { get { return deltaPos; } }
        public Quaternion deltaRotation { get { return deltaRot; } }
        public Vector3 velocity { get { float dt = Time.deltaTime; return dt > 0f ? deltaPos / dt : Vector3.zero; } }

        // Unity's hash: the CRC-32 of the string.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        internal static float Len(AnimatorState s) { return Mathf.Max(0.0001f, s.length); }

        // Advances the state machines by deltaTime (scaled by speed), then root motion, OnAnimatorMove and OnAnimatorIK.
        public void Update(float deltaTime)
        {
            var c = Controller;
            if (c == null || runs.Length == 0) return;
            if (runs.Length != c.layers.Count) Rebind();
            float dt = deltaTime * speed;
            for (int li = 0; li < runs.Length; li++) StepLayer(c, c.layers[li], runs[li], dt);
            RootMotion(c, dt);
            var go = gameObject;
            if (HasHandler(go, "OnAnimatorMove")) Engine.Send(go, "OnAnimatorMove");
            else if (applyRootMotion) { transform.rotation = rootRot; transform.position = rootPos; }
            // OnAnimatorIK is sent for each layer with iKPass set, whatever the rig. Unity calls
            // it only for humanoid avatars.
            if (HasHandler(go, "OnAnimatorIK"))
                for (int li = 0; li < runs.Length && Object.IsAlive(this); li++)
                    if (c.layers[li].iKPass) Engine.Send(go, "OnAnimatorIK", li);
        }

        static bool HasHandler(GameObject go, string message)
        {
            foreach (var m in go.GetComponents<MonoBehaviour>()) if (m.enabled && Engine.Has(m.GetType(), message)) return true;
            return false;
        }

        void StepLayer(AnimatorController c, AnimatorControllerLayer layer, LayerRun r, float dt)
        {
            if (r.pending)
            {
                r.pending = false;
                var s = r.pendingState;
                bool keep = float.IsNegativeInfinity(r.pendingTime) && s == (r.next ?? r.state);
                float t = float.IsNegativeInfinity(r.pendingTime) ? 0f : r.pendingTime * Len(s);
                if (r.pendingFade > 0f && r.state != null && !keep)
                {
                    // A cross-fade: a transition from the current state, lasting that fraction of its length.
                    if (r.next != null) { r.state = r.next; r.time = r.nextTime; }
                    r.from = r.state; r.next = s; r.nextTime = t; r.elapsed = 0f; r.fromAny = false;
                    r.duration = r.pendingFade * Len(r.state) / Mathf.Max(0.0001f, Mathf.Abs(r.state.speed));
                }
                else if (!keep) { r.state = s; r.time = t; r.next = null; r.fresh = true; }
            }
            if (r.state == null) return;
            if (r.next != null)
            {
                r.time += dt * r.state.speed;
                r.nextTime += dt * r.next.speed;
                r.elapsed += dt;
                if (r.elapsed >= r.duration) { r.state = r.next; r.time = r.nextTime; r.next = null; r.fresh = false; }
                return;
            }
            float prev = r.fresh ? -1e-6f : r.time / Len(r.state);
            r.fresh = false;
            r.time += dt * r.state.speed;
            float cur = r.time / Len(r.state);
            var tr = layer.anyStateTransitions.FirstOrDefault(x => (x.canTransitionToSelf || x.destination != r.state) && Ready(x, prev, cur))
                ?? r.state.transitions.FirstOrDefault(x => Ready(x, prev, cur));
            if (tr == null) return;
            foreach (var cond in tr.conditions)
                if (cond.trigger && parameters.TryGetValue(cond.parameter, out var p)) p.b = false;
            float startTime = tr.offset * Len(tr.destination);
            if (tr.duration <= 0f) { r.state = tr.destination; r.time = startTime; r.fresh = true; return; }
            r.from = r.state; r.fromAny = tr.source == null;
            r.next = tr.destination; r.nextTime = startTime; r.elapsed = 0f; r.duration = tr.duration;
        }

        bool Ready(AnimatorStateTransition t, float prev, float cur)
        {
            if (!t.hasExitTime && t.conditions.Count == 0) return false;
            if (t.hasExitTime)
            {
                float e = t.exitTime;
                if (e >= 1f) { if (cur < e) return false; }
                else if (e + Math.Max(0, (int)Math.Floor(prev - e) + 1) > cur) return false;  // no e + k (k >= 0) in (prev, cur]
            }
            foreach (var cond in t.conditions) if (!Holds(cond)) return false;
            return true;
        }

        bool Holds(AnimatorCondition cond)
        {
            parameters.TryGetValue(cond.parameter, out var p);
            switch (cond.mode)
            {
                case AnimatorConditionMode.If: return p != null && p.b;
                case AnimatorConditionMode.IfNot: return p == null || !p.b;
                case AnimatorConditionMode.Greater: return Number(p) > cond.threshold;
                case AnimatorConditionMode.Less: return Number(p) < cond.threshold;
                case AnimatorConditionMode.Equals: return p != null && p.type == AnimatorControllerParameterType.Int ? p.i == (int)cond.threshold : Number(p) == cond.threshold;
                case AnimatorConditionMode.NotEqual: return p != null && p.type == AnimatorControllerParameterType.Int ? p.i != (int)cond.threshold : Number(p) != cond.threshold;
            }
            return false;
        }
        static float Number(AnimatorParam p) { return p == null ? 0f : p.type == AnimatorControllerParameterType.Int ? p.i : p.f; }

        // Root motion rule: the base layer's state gives a forward speed v (m/s) and a turn rate w (degrees/s): its
        // rootSpeed/rootTurn when set, else the float parameters "Speed" and "Direction"; a state with rootVelocity
        // moves along that local-space velocity instead of v. During a transition the two states' motions are blended
        // by its progress. Per update of dt seconds:
        //   rootRotation = rotation * Euler(0, w*dt, 0);
        //   rootPosition = position + forward * v*dt   (or + rotation * rootVelocity * dt); a pitched person walks along its pitch, as in Unity.
        void RootMotion(AnimatorController c, float dt)
        {
            var r = runs[0];
            var tf = transform;
            Vector3 fwd = tf.forward;
            fwd = fwd.sqrMagnitude > 1e-8f ? fwd.normalized : Vector3.zero;
            Vector3 vel = Vector3.zero;
            float w = 0f;
            if (r.state != null)
            {
                float ps = GetFloat(c.speedParameter), pd = GetFloat(c.directionParameter);
                vel = Velocity(r.state, ps, fwd, tf.rotation); w = r.state.rootTurn ?? pd;
                if (r.next != null)
                {
                    float k = r.duration <= 0f ? 1f : Mathf.Clamp01(r.elapsed / r.duration);
                    vel = Vector3.Lerp(vel, Velocity(r.next, ps, fwd, tf.rotation), k);
                    w = Mathf.Lerp(w, r.next.rootTurn ?? pd, k);
                }
            }
            deltaPos = vel * dt;
            deltaRot = Quaternion.Euler(0f, w * dt, 0f);
            rootPos = tf.position + deltaPos;
            rootRot = tf.rotation * deltaRot;
            rootComputed = true;
        }
        static Vector3 Velocity(AnimatorState s, float speedParam, Vector3 fwd, Quaternion rot)
        {
            return s.rootVelocity.HasValue ? rot * s.rootVelocity.Value : fwd * (s.rootSpeed ?? speedParam);
        }
    }

    internal static class AnimatorSystem
    {
        internal static void Register() { Engine.AddSystem(100, Step); }
        static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var a in Engine.Live<Animator>().ToList())
                if (a.enabled && Object.IsAlive(a)) a.Update(dt);
        }
    }
}
