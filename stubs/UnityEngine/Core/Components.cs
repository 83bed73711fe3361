// Stand-in for Unity's built-in components and assets (rendering, audio, animation, camera, colliders) and the Android bridge; calls are kept as state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class Sprite : Object { }
    public abstract class Texture : Object { }
    public sealed class Texture2D : Texture { }
    public sealed class Font : Object { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The first read creates a new blank Material named after this renderer plus "
        /// (Instance)", whereas Unity copies the renderer's shared material and names the copy
        /// after that material.
        /// </summary>
        public Material material { get => m_Material ??= new Material { name = name + " (Instance)" }; set => m_Material = value; }
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal static Collider Blank(GameObject target) => new Collider { m_GameObject = target, m_Filled = true };
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// If no enabled camera is tagged MainCamera, this falls back to the first enabled camera
        /// of any tag, where Unity returns null.
        /// </summary>
        public static Camera main
        {
            get
            {
                var cams = Runtime.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList();
                return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
            }
        }
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public float aspect { get; set; } = (float)Screen.width / Screen.height;

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * aspect;

        /// <summary>
        /// Uses the orthographic mapping of an unrotated camera whatever orthographic and the
        /// rotation hold, and ignores rect.x and rect.y, while Unity applies the camera's real
        /// projection; e.g. with size 5 and aspect 16:9, pixel (pixelWidth, pixelHeight / 2) lands
        /// about 8.89 units right of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - .5f) * 2 * HalfWidth, c.y + (p.y / pixelHeight - .5f) * 2 * HalfHeight, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2 * HalfWidth) + .5f) * pixelWidth, ((w.y - c.y) / (2 * HalfHeight) + .5f) * pixelHeight, w.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Keeps what plays as state: clip, volume, loop, playing/paused, the last one-shot.</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        double m_Start;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioClip lastOneShot { get; private set; }
        /// <summary>A blank clip has no length: it plays until stopped.</summary>
        public bool isPlaying => m_Playing && !m_Paused && clip != null && (loop || clip.length <= 0 || Time.s_Unscaled - m_Start < clip.length);
        public void Play() { m_Playing = true; m_Paused = false; m_Start = Time.s_Unscaled; }
        /// <summary>
        /// The delay is ignored and the clip starts at once, where Unity waits that many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;
        public void PlayOneShot(AudioClip c) => lastOneShot = c;
        public void PlayOneShot(AudioClip c, float volumeScale) => lastOneShot = c;
    }

    public sealed class AudioListener : Behaviour { }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        /// <summary>1: the blank clip has played to its end.</summary>
        public float normalizedTime => 1f;
        public bool IsName(string name) => m_Name == name || (m_Name != null && m_Name.EndsWith("." + name));
    }

    /// <summary>Keeps every call as state; its (blank) clips end at once.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        /// <summary>The state last played, and the trigger last set.</summary>
        public string state { get; private set; }
        public string lastTrigger { get; private set; }
        public void Play(string stateName) => state = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        public void SetTrigger(string name) => lastTrigger = name;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = state };
    }

    /// <summary>The Java bridge exists only on an Android device: here each use throws, as off-device,
    /// except the static calls of a Java class a test stands in for (Engine.JavaClasses).</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal Func<string, object[], object> m_Static;
        public AndroidJavaObject(string className, params object[] args) => throw Off(className);
        internal AndroidJavaObject() { }
        internal static Exception Off(string what) => new Exception("AndroidJavaObject/AndroidJavaClass is only available on an Android device: " + what);
        public T Call<T>(string methodName, params object[] args) => throw Off(methodName);
        public void Call(string methodName, params object[] args) => throw Off(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => m_Static != null ? (T)m_Static(methodName, args) : throw Off(methodName);
        public void CallStatic(string methodName, params object[] args) => _ = m_Static != null ? m_Static(methodName, args) : throw Off(methodName);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            if (!StandIn.Engine.JavaClasses.TryGetValue(className, out m_Static)) throw Off(className);
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
