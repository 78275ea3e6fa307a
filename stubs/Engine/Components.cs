// Stand-in for the Unity engine: renderers, particles, audio source, canvas and canvas group (state only, nothing drawn or heard).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        /// <summary>
        /// Same object as material, with no copy made; Unity's material gives each renderer its own
        /// copy of the shared one.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        /// <summary>
        /// One entry at most; setting keeps only the first element, where Unity keeps every
        /// material.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
        public bool receiveShadows { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public bool useLightProbes { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// A zero-size box at the position; Unity measures the drawn geometry.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        // The sprite's bounds, scaled and placed by the transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(b.size, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
                // Rotation is ignored, unlike Unity's bounds, which enclose the rotated sprite.
                return new Bounds(transform.position + Vector3.Scale(b.center, s), size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, where Unity's mesh makes a copy for this filter.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    /// <summary>Plays for its duration from Play (or from creation: play on awake); loops only when loop is set.</summary>
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized] double startedAt = EngineHost.now;
        [System.NonSerialized] bool playing = true;

        public float duration { get; set; } = 1f;
        public bool loop { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 1f;

        float Elapsed { get { return (float)(EngineHost.now - startedAt); } }
        public bool isPlaying { get { return playing && (loop || Elapsed < duration); } }
        public bool isStopped { get { return !isPlaying; } }
        public float time { get { return isPlaying ? (loop ? Elapsed % duration : Elapsed) : 0f; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!isPlaying) startedAt = EngineHost.now;
            playing = true;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
        }
        /// <summary>
        /// Does nothing here; Unity removes the live particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }

        ParticleSystem[] Children() { return GetComponentsInChildren<ParticleSystem>(true); }
    }

    public sealed class AudioSource : Behaviour
    {
        double startedAt;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get { return playing && clip != null && (loop || EngineHost.now - startedAt < clip.length); } }

        public void Play() { startedAt = EngineHost.now; playing = true; }
        /// <summary>
        /// Makes no sound and leaves isPlaying unchanged; Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
