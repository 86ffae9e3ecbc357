// Stand-in for UnityEngine's GameObject, Component and Behaviour (no rendering): name, tag, layer,
// SetActive/activeSelf/activeInHierarchy with Awake/OnEnable/OnDisable as Unity calls them,
// component lookup (self, children, parents), AddComponent, and GameObject.Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized]
        internal readonly List<Component> m_Components = new List<Component>();

        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;

        /// <summary>A registered Resources asset (prefab): outside the scene, never active.</summary>
        internal bool m_IsAsset;

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Attach(rectTransform ? new RectTransform() : new Transform());
            PlayerLoop.s_Objects.Add(this);
        }

        public Transform transform => (Transform)m_Components[0];

        public GameObject gameObject => this;

        public string tag
        {
            get => m_Tag;
            // In this stub any tag is accepted and a null or empty one becomes "Untagged", unlike
            // Unity, which throws when the tag is not defined in the tag manager.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public int layer
        {
            get => m_Layer;
            // Any int is stored here, while Unity logs an error and keeps the old layer when the
            // value lies outside 0 to 31.
            set => m_Layer = value;
        }

        public bool CompareTag(string t) => m_Tag == t;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (GameObject go = this; !(go is null); go = go.transform.m_Parent?.m_GameObject)
                {
                    if (!go.m_ActiveSelf || go.m_IsAsset)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            RefreshActivation(this);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb)
                PlayerLoop.s_Behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return transform;
            if (componentType == typeof(RectTransform))
            {
                MakeRectTransform();
                return transform;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required != null && GetComponent(required) is null)
                        AddComponent(required);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (PlayerLoop.s_SuspendActivation == 0)
                c.RefreshState(activeInHierarchy);
            return c;
        }

        /// <summary>
        /// Replaces the plain Transform by a RectTransform, as Unity does when UI is added.
        /// </summary>
        private void MakeRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform)
                return;
            RectTransform rt = new RectTransform
            {
                m_GameObject = this,
                m_LocalRotation = old.m_LocalRotation,
                m_LocalScale = old.m_LocalScale,
                m_Parent = old.m_Parent,
            };
            m_Components[0] = rt;
            if (!(old.m_Parent is null))
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            rt.localPosition = old.m_LocalPosition;
            old.m_Children.Clear();
            old.m_Destroyed = true;
        }

        /// <summary>
        /// Any T is accepted here and simply gives default when nothing matches, unlike Unity,
        /// which throws an ArgumentException when T is neither a Component type nor an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                    return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        /// <summary>
        /// Self first, then the children depth first; inactive objects only with includeInactive.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        private static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return false;
            foreach (Component c in go.m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    list.Add(t);
                    if (firstOnly)
                        return true;
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (CollectInChildren(child.m_GameObject, includeInactive, list, firstOnly) && firstOnly)
                    return true;
            }
            return false;
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            T[] all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy)
                    continue;
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (c is T found && !c.m_Destroyed)
                        list.Add(found);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// An active scene object by name; "A/B" walks from an object named A down to its child B,
        /// and a leading '/' requires A to be a root.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.name != parts[0] || !go.activeInHierarchy || (rootOnly && !(go.transform.m_Parent is null)))
                    continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && !(t is null); i++)
                {
                    Transform next = null;
                    foreach (Transform child in t.m_Children)
                    {
                        if (child.name == parts[i] && child.m_GameObject.activeInHierarchy)
                        {
                            next = child;
                            break;
                        }
                    }
                    t = next;
                }
                if (!(t is null))
                    return t.m_GameObject;
            }
            return null;
        }

        /// <summary>
        /// Brings every component of the object and its children in line with its active state:
        /// Awake once when first active, OnEnable/OnDisable when the state flips; coroutines stop
        /// when the object becomes inactive.
        /// </summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (PlayerLoop.s_SuspendActivation > 0 || go.m_Destroyed)
                return;
            foreach (Component c in go.m_Components.ToArray())
                c.RefreshState(go.activeInHierarchy);
            if (!go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour mb)
                        mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                RefreshActivation(child.m_GameObject);
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject m_GameObject;

        [NonSerialized]
        internal bool m_Awoken;

        [NonSerialized]
        internal bool m_EnabledState;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.transform;

        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set
            {
                if (m_GameObject is null)
                    base.name = value;
                else
                    m_GameObject.name = value;
            }
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string t) => m_GameObject.CompareTag(t);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);

        /// <summary>Engine-side hooks, called where Unity calls Awake/OnEnable/OnDisable/OnDestroy.</summary>
        internal virtual void EngineAwake()
        {
        }

        internal virtual void EngineEnable()
        {
        }

        internal virtual void EngineDisable()
        {
        }

        internal virtual void EngineDestroy()
        {
        }

        internal virtual bool WantsEnabled => true;

        internal void RefreshState(bool goActive)
        {
            if (m_Destroyed)
                return;
            if (goActive && !m_Awoken)
            {
                m_Awoken = true;
                PlayerLoop.Call(EngineAwake);
                (this as MonoBehaviour)?.Send(Messages.Kind.Awake);
                goActive = m_GameObject.activeInHierarchy;
            }
            bool want = goActive && WantsEnabled && m_Awoken && !m_Destroyed;
            if (want && !m_EnabledState)
            {
                m_EnabledState = true;
                PlayerLoop.Call(EngineEnable);
                (this as MonoBehaviour)?.Send(Messages.Kind.OnEnable);
            }
            else if (!want && m_EnabledState)
            {
                m_EnabledState = false;
                PlayerLoop.Call(EngineDisable);
                (this as MonoBehaviour)?.Send(Messages.Kind.OnDisable);
            }
        }

        /// <summary>OnDisable then OnDestroy, as for a destroyed object.</summary>
        internal void Kill()
        {
            if (m_Destroyed)
                return;
            if (m_EnabledState)
            {
                m_EnabledState = false;
                PlayerLoop.Call(EngineDisable);
                (this as MonoBehaviour)?.Send(Messages.Kind.OnDisable);
            }
            if (m_Awoken)
            {
                PlayerLoop.Call(EngineDestroy);
                (this as MonoBehaviour)?.Send(Messages.Kind.OnDestroy);
            }
            (this as MonoBehaviour)?.StopAllCoroutines();
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized]
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (PlayerLoop.s_SuspendActivation == 0 && !(m_GameObject is null))
                    RefreshState(m_GameObject.activeInHierarchy);
            }
        }

        internal override bool WantsEnabled => m_Enabled;

        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy;
    }
}
