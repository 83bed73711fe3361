// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (components, activation, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_LiveActive;          // activation has been processed (OnEnable side of the lifecycle)
        internal Runtime.SceneData m_Scene;  // null: a prefab (no scene, no lifecycle)
        internal float m_OneShot;            // > 0: switches itself off that long after it becomes active
        internal int m_OneShotToken;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            m_Scene = Runtime.SceneForNewObject();
            // Every GameObject gets a RectTransform here, where Unity's constructor adds a plain
            // Transform.
            m_Transform = (RectTransform)Runtime.AttachComponent(this, typeof(RectTransform));
            Runtime.Register(this);
            Runtime.Refresh(this);
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, Runtime.SceneData scene)
        {
            m_Name = name ?? "";
            m_Scene = scene;
            m_Transform = (RectTransform)Runtime.AttachComponent(this, typeof(RectTransform));
            Runtime.Register(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_Scene != null && !m_Destroyed && ActiveChain;
        internal bool ActiveChain => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.ActiveChain);
        public SceneManagement.Scene scene => new SceneManagement.Scene(m_Scene);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Runtime.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Runtime.AddComponent(this, type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Runtime.Tree(this).Where(g => includeInactive || g.ActiveChain).SelectMany(g => g.GetComponents<T>()).ToArray();
        /// <summary>
        /// Walks up through inactive parents too and returns the first match there, while Unity's
        /// overload without includeInactive skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                var c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name) => Runtime.FindByPath(name);
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_Attaching;
        internal GameObject m_GameObject;
        internal bool m_Filled;

        public Component() { m_GameObject = s_Attaching; }

        internal override string GetName() => m_GameObject != null ? m_GameObject.m_Name : m_Name;
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.m_Name = value ?? ""; else m_Name = value ?? ""; }
        internal override bool IsDead => m_Destroyed || (m_GameObject != null && m_GameObject.m_Destroyed);

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Runtime.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_EnabledCalled, m_Started;
        internal int m_Seq;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutine(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutine(this, null, routine);
        public void StopAllCoroutines() => Runtime.StopCoroutine(this, null, null);
        public static void print(object message) => Debug.Log(message);
    }
}
