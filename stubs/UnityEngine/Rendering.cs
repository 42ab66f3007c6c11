// Stand-in for the Unity engine: renderers, meshes, materials, shaders, textures, sprites, cameras and LOD groups (values kept, nothing drawn). Written from the callers in src and Unity's documented behaviour.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;
using UnityEngine.StandIn;

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = { new Material((Shader)null) { name = "Default-Material" } };
        bool instanced;

        public bool enabled = true;
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        // The object-space box that bounds is computed from (the player sets it; a unit box by default).
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>
        /// Unlike Unity, where isVisible is true only while some camera renders the renderer, this
        /// counts it visible whenever it is enabled and its object is active in the hierarchy, with
        /// no culling or bounds test.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        // World-space axis-aligned box of localBounds under the transform (position, rotation, lossyScale).
        public Bounds bounds { get { return WorldBox(transform, localBounds.center, localBounds.size); } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; else shared = (Material[])shared.Clone(); shared[0] = value; instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
        // As in Unity, the first access gives this renderer its own copies of the shared materials; later accesses return those.
        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = true; }
        }
        public Material material
        {
            get { Instance(); return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterial = value; instanced = true; }
        }
        void Instance()
        {
            if (instanced) return;
            shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
        protected internal override void OnCloned(Object source) { base.OnCloned(source); shared = (Material[])shared.Clone(); instanced = false; }

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> weights = new Dictionary<int, float>();
        public Mesh sharedMesh;
        public Transform rootBone;
        public bool updateWhenOffscreen;
        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
        public float GetBlendShapeWeight(int index) { return weights.TryGetValue(index, out var v) ? v : 0f; }
        protected internal override void OnCloned(Object source) { base.OnCloned(source); weights = new Dictionary<int, float>(weights); }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unlike Unity, where reading mesh gives the filter its own copy of the shared mesh on
        /// first access, this returns and sets sharedMesh itself, so changes reach every filter
        /// sharing it.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Mesh : Object
    {
        public Mesh() { name = ""; }
        // Read-only in Unity; settable here so that the player can describe a mesh.
        public int blendShapeCount { get; set; }
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public int vertexCount { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unlike Unity, which gives null for a shader name it does not know, every name here
        /// yields a new Shader, so two calls with one name never return the same object.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void WarmupAllShaders() { }
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
        /// <summary>
        /// Settable here, though read-only in Unity; isSupported below is always true whatever the
        /// shader.
        /// </summary>
        public int renderQueue { get; set; } = 2000;
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        /// <summary>
        /// Starts at 2000 and does not follow shader.renderQueue, unlike Unity, where a material
        /// takes its queue from its shader by default.
        /// </summary>
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            props = new Dictionary<string, object>(source.props);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// True only for a property set on this material, unlike Unity, which asks whether the
        /// shader declares it.
        /// </summary>
        public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
        public void SetTexture(string propertyName, Texture value) { props[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return props.TryGetValue(propertyName, out var v) ? v as Texture : null; }
        public void SetColor(string propertyName, Color value) { props[propertyName] = value; }
        public Color GetColor(string propertyName) { return props.TryGetValue(propertyName, out var v) && v is Color c ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
        public float GetFloat(string propertyName) { return props.TryGetValue(propertyName, out var v) && v is float f ? f : 0f; }
        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        /// <summary>
        /// Keywords are not recorded by either method, so nothing can tell later whether one was
        /// enabled.
        /// </summary>
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D white, black;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static Texture2D whiteTexture { get { return white ?? (white = new Texture2D(4, 4) { name = "UnityWhite" }); } }
        public static Texture2D blackTexture { get { return black ?? (black = new Texture2D(4, 4) { name = "UnityBlack" }); } }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public Vector2 pivot { get; set; }
        public float pixelsPerUnit { get; set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? aspectSet;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        // Normalized viewport rectangle; pixelRect is it in screen pixels.
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set
            {
                float w = Mathf.Max(1, Screen.width), h = Mathf.Max(1, Screen.height);
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect
        {
            get { if (aspectSet.HasValue) return aspectSet.Value; var r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
            set { aspectSet = value; }
        }
        public void ResetAspect() { aspectSet = null; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return Engine.Live<Camera>().Where(c => c.enabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
    }

    public class LODGroup : Component
    {
        public bool enabled = true;
        public float size = 1f;
        public Vector3 localReferencePoint;
        // Read-only in Unity; settable here so that the player can describe the group.
        public int lodCount { get; set; } = 1;
        // The level forced by ForceLOD, -1 when none.
        internal int forcedLevel = -1;
        public void ForceLOD(int index) { forcedLevel = index; }
        /// <summary>
        /// Does nothing here; in Unity it recomputes size and localReferencePoint from the group's
        /// renderers, so both keep whatever the player set.
        /// </summary>
        public void RecalculateBounds() { }
    }
}
