// Stand-in for Unity's engine (UnityEngine): Camera (orthographic projection, no drawing), placeholder
// art (Texture2D with pixels, Sprite, Font), renderers, particles, and audio and animators that record
// what they were asked to play in EngineHost.Played.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera cachedMain;

        public bool orthographic = true;
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                if (cachedMain != null && cachedMain.isActiveAndEnabled && cachedMain.CompareTag("MainCamera")) return cachedMain;
                cachedMain = null;
                foreach (var c in Engine.LiveComponents())
                    if (c is Camera cam && cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cachedMain = cam;
                return null;
            }
        }

        // Screen pixels (origin bottom left, z = distance in front of the camera) to world space.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // This always uses orthographic math, even when orthographic is false. For such
            // cameras Unity projects through the perspective frustum.
            float halfHeight = orthographicSize, halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / halfWidth + 1f) / 2f * Screen.width, (local.y / halfHeight + 1f) / 2f * Screen.height, local.z);
        }
    }

    public class Texture2D : Object
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }

        public int width { get; private set; }
        public int height { get; private set; }

        // New and loaded textures are opaque white until pixels are set.
        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }

        public Color GetPixel(int x, int y)
        {
            x = Math.Max(0, Math.Min(width - 1, x));
            y = Math.Max(0, Math.Min(height - 1, y));
            return pixels[y * width + x];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data");
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Empty in this stub. In Unity, Apply uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Takes the size of a PNG (IHDR) or JPEG (SOF) image; the pixels stay a placeholder.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G' && data[12] == 'I' && data[13] == 'H')
            {
                Resize(BigEndian(data, 16, 4), BigEndian(data, 20, 4));
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    Resize(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                    return true;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
            return false;
        }

        static int BigEndian(byte[] data, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | data[at + i];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // Pivot given as a fraction of the rect, kept in pixels as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture == null ? "" : texture.name
            };
        }

        public Bounds bounds
        {
            get
            {
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
            }
        }
    }

    public class Font : Object { }

    public class Renderer : Component
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSpeed = 5f;
        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        void Record(string what) { EngineHost.Played.Add("anim: " + name + " " + what); }

        public void Play(string stateName) { Record(stateName); }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop;
        public bool isPlaying { get; private set; }

        // A disabled or muted source, or one without a clip, plays nothing audible.
        void Record(AudioClip c)
        {
            if (c != null && !mute && isActiveAndEnabled) EngineHost.Played.Add("sound: " + c.name);
        }

        public void Play()
        {
            // isPlaying stays true until Stop, even after a non-looping clip would have ended.
            // Unity clears it when playback finishes.
            isPlaying = isActiveAndEnabled && clip != null;
            Record(clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { Record(clip); }

        public void Stop() { isPlaying = false; }
    }
}
