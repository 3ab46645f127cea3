// Stand-in for the Unity engine's built-in components (UnityEngine): 2D colliders and Physics2D queries
// (real), the camera's orthographic conversions (real), the Animator driven by the clips the host gives it,
// and renderers, materials, textures, audio and WWW that keep their state and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal abstract bool ContainsLocal(Vector2 local);
        internal abstract Vector2[] LocalOutline();
        public bool OverlapPoint(Vector2 point) => ContainsLocal((Vector2)transform.InverseTransformPoint(point) - offset);
        internal IEnumerable<Vector2> WorldOutline() => LocalOutline().Select(p => (Vector2)transform.TransformPoint(p + offset));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool ContainsLocal(Vector2 p) => Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2;
        internal override Vector2[] LocalOutline()
        {
            float x = size.x / 2, y = size.y / 2;
            return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        public Vector2[] GetPath(int index) => (Vector2[])points.Clone();
        internal override Vector2[] LocalOutline() => points;
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) &&
                    p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var best = new RaycastHit2D { distance = float.MaxValue };
            Vector2 d = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled))
            {
                if (c.OverlapPoint(origin)) return new RaycastHit2D { collider = c, point = origin, distance = 0 };
                var outline = c.WorldOutline().ToArray();
                for (int i = 0; i < outline.Length; i++)
                {
                    Vector2 a = outline[i], e = outline[(i + 1) % outline.Length] - a;
                    float den = d.x * e.y - d.y * e.x;
                    if (Math.Abs(den) < 1e-9f) continue;
                    Vector2 w = a - origin;
                    float t = (w.x * e.y - w.y * e.x) / den, u = (w.x * d.y - w.y * d.x) / den;
                    if (t >= 0 && t <= distance && u >= 0 && u <= 1 && t < best.distance)
                        best = new RaycastHit2D { collider = c, point = origin + d * t, distance = t };
                }
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * HalfWidth, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * HalfWidth) + 0.5f) * Screen.width, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }

        /// <summary>
        /// Draws nothing here; in Unity it renders the camera's view into its target at once.
        /// </summary>
        public void Render() { }
    }

    /// <summary>What the host gives an animator in place of a clip: the state a trigger enters, its length,
    /// the animation event sent at its end, and the state after it.</summary>
    [Serializable]
    public class AnimatorClip
    {
        public string trigger, state, animationEvent, next = "idle";
        public float length;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public List<AnimatorClip> clips = new List<AnimatorClip>();
        [NonSerialized] Dictionary<string, int> integers = new Dictionary<string, int>();
        string state = "idle";
        AnimatorClip playing;
        float left;

        public void AddClip(string trigger, string state, float length, string animationEvent = null, string next = "idle") =>
            clips.Add(new AnimatorClip { trigger = trigger, state = state, length = length, animationEvent = animationEvent, next = next });

        public void SetTrigger(string name)
        {
            var clip = clips.FirstOrDefault(c => c.trigger == name);
            if (clip == null) return;
            playing = clip; state = clip.state; left = clip.length;
        }

        /// <summary>
        /// Stored but never read, so states change only through SetTrigger and clip ends; a Unity
        /// animator controller can transition on such parameters.
        /// </summary>
        public void SetInteger(string name, int value) => integers[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };

        internal void Tick()
        {
            if (playing == null || !enabled) return;
            left -= Time.deltaTime;
            if (left > 0) return;
            var clip = playing;
            playing = null;
            state = clip.next;
            if (!string.IsNullOrEmpty(clip.animationEvent)) gameObject.SendMessage(clip.animationEvent);
        }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        /// <summary>
        /// Width, height and depth are ignored and the texture holds no pixels, while Unity hands
        /// back a pooled texture of that size.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture();
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class GL
    {
        /// <summary>
        /// Clears nothing here, unlike Unity's GL.Clear on the active render target.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing here; Unity draws source into dest through the material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var v in source.values) values[v.Key] = v.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureScale { get => values.TryGetValue("_MainTex_ST", out var v) ? (Vector2)v : Vector2.one; set => values["_MainTex_ST"] = value; }
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) ? (float)v : 0;
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>As in Unity, the renderer's own instance of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        public List<Vector3> positions = new List<Vector3>();
        public float startWidth, endWidth;
        public int numCapVertices, numCornerVertices;

        public int positionCount
        {
            get => positions.Count;
            set { while (positions.Count < value) positions.Add(Vector3.zero); if (positions.Count > value) positions.RemoveRange(value, positions.Count - value); }
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public int GetPositions(Vector3[] destination) { positions.CopyTo(0, destination, 0, Math.Min(destination.Length, positions.Count)); return positions.Count; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1, pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets the flag, which stays true until Stop; in Unity isPlaying turns false when a
        /// clip that does not loop ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>No network here: a request never downloads anything.</summary>
    public class WWW
    {
        public WWW(string url) { }
        public int bytesDownloaded => 0;
    }
}
