// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, kept in one scene. The engine is a host and is not rebuilt; this
// holds what the scripts look up and calls their messages the way the player does (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_bDestroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null and tests false, as in Unity.
        public static implicit operator bool(Object obj) => !(obj is null) && !obj.m_bDestroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame, when OnDestroy is sent.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                EngineLoop.s_lstToDestroy.Add(obj);
        }

        public static Object FindObjectOfType(Type type) =>
            EngineLoop.s_lstObjects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_lstComponents).FirstOrDefault(c => c && type.IsInstanceOfType(c));

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_lstComponents = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_lstComponents.Add(transform);
            EngineLoop.s_lstObjects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>"/A/B/C" from a root object; like Unity, an inactive object is not found.</summary>
        public static GameObject Find(string name)
        {
            string[] arrParts = name.TrimStart('/').Split('/');
            Transform pFound = EngineLoop.s_lstObjects.Select(g => g.transform).FirstOrDefault(t => t.parent == null && t.name == arrParts[0]);
            for (int i = 1; pFound != null && i < arrParts.Length; ++i)
                pFound = pFound.Find(arrParts[i]);
            return pFound != null && pFound.gameObject.activeInHierarchy ? pFound.gameObject : null;
        }

        public Component GetComponent(Type type) => m_lstComponents.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public T GetComponent<T>() => m_lstComponents.Where(c => c).OfType<T>().FirstOrDefault();

        /// <summary>Adds the components named by RequireComponent first, then sends Awake and OnEnable.</summary>
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent pRequire in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(pRequire.requiredType) == null)
                    AddComponent(pRequire.requiredType);

            Component pComponent = (Component)Activator.CreateInstance(type, true);
            pComponent.gameObject = this;
            m_lstComponents.Add(pComponent);
            EngineLoop.Send(pComponent, "Awake");
            if (pComponent is Behaviour pBehaviour && pBehaviour.enabled)
                EngineLoop.Send(pComponent, "OnEnable");
            return pComponent;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Like Unity, only components on active objects are returned.
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.m_lstComponents.Where(c => c).OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        private bool m_bEnabled = true;

        /// <summary>Sends OnEnable or OnDisable when the value changes.</summary>
        public bool enabled
        {
            get => m_bEnabled;
            set
            {
                if (m_bEnabled == value)
                    return;
                m_bEnabled = value;
                EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bStarted;
        private readonly List<IEnumerator> m_lstCoroutines = new List<IEnumerator>();

        /// <summary>Runs to the first yield now, then one step a frame after Update.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                m_lstCoroutines.Add(routine);
        }

        public void StopCoroutine(IEnumerator routine) => m_lstCoroutines.Remove(routine);

        internal void StepCoroutines()
        {
            foreach (IEnumerator pRoutine in m_lstCoroutines.ToArray())
                if (m_lstCoroutines.Contains(pRoutine) && !pRoutine.MoveNext())
                    m_lstCoroutines.Remove(pRoutine);
        }
    }

    public class Transform : Component
    {
        private Transform m_pParent;
        internal readonly List<Transform> m_lstChildren = new List<Transform>();

        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get => m_pParent;
            set
            {
                m_pParent?.m_lstChildren.Remove(this);
                m_pParent = value;
                m_pParent?.m_lstChildren.Add(this);
            }
        }

        /// <summary>A direct child by name, active or not.</summary>
        public Transform Find(string n) => m_lstChildren.FirstOrDefault(t => t.name == n);

        internal IEnumerable<Transform> SelfAndDescendants() => new[] { this }.Concat(m_lstChildren.SelectMany(t => t.SelfAndDescendants()));
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
        public Type requiredType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>
    /// Stand-in for the player loop: each Step is one frame. Start before a behaviour's first
    /// Update, then Update, coroutine steps, LateUpdate, and the destroys asked for in the frame.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_lstObjects = new List<GameObject>();
        internal static readonly List<Object> s_lstToDestroy = new List<Object>();

        public static void Step()
        {
            Input.NextFrame();
            MonoBehaviour[] arrLive = s_lstObjects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_lstComponents).OfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

            foreach (MonoBehaviour pBehaviour in arrLive)
                if (pBehaviour && !pBehaviour.m_bStarted)
                {
                    pBehaviour.m_bStarted = true;
                    Send(pBehaviour, "Start");
                }
            foreach (MonoBehaviour pBehaviour in arrLive)
                if (pBehaviour)
                    Send(pBehaviour, "Update");
            foreach (MonoBehaviour pBehaviour in arrLive)
                if (pBehaviour)
                    pBehaviour.StepCoroutines();
            foreach (MonoBehaviour pBehaviour in arrLive)
                if (pBehaviour)
                    Send(pBehaviour, "LateUpdate");

            while (s_lstToDestroy.Count > 0)
            {
                Object pObj = s_lstToDestroy[0];
                s_lstToDestroy.RemoveAt(0);
                if (pObj is GameObject pGO)
                    DestroyGameObject(pGO);
                else if (pObj is Component pComponent && pObj)
                {
                    pComponent.m_bDestroyed = true;
                    Send(pComponent, "OnDestroy");
                    pComponent.gameObject.m_lstComponents.Remove(pComponent);
                }
            }
        }

        private static void DestroyGameObject(GameObject pGO)
        {
            if (!pGO)
                return;
            foreach (Transform pChild in pGO.transform.m_lstChildren.ToArray())
                DestroyGameObject(pChild.gameObject);
            pGO.m_bDestroyed = true;
            foreach (Component pComponent in pGO.m_lstComponents.Where(c => c).ToArray())
            {
                pComponent.m_bDestroyed = true;
                Send(pComponent, "OnDestroy");
            }
            pGO.transform.parent = null;
            s_lstObjects.Remove(pGO);
        }

        /// <summary>
        /// Calls the script message of that name, public or not, as the engine does (a renderer
        /// sends OnRenderImage this way). An exception is logged, not thrown, as in Unity.
        /// </summary>
        public static void Send(Object target, string message, params object[] args)
        {
            MethodInfo pMethod = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                pMethod?.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.Write(LogType.Exception, ex.InnerException.GetType().Name + ": " + ex.InnerException.Message, ex.InnerException.StackTrace);
            }
        }
    }
}
