// Stand-in for UnityEngine's Object and ScriptableObject (no rendering): identity, Unity's "== null" for
// destroyed objects, Destroy (deferred to the end of the frame) and Instantiate
// (a deep copy of a GameObject tree and its components, with references inside the tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        [NonSerialized]
        internal int m_InstanceID = Interlocked.Increment(ref s_NextId);

        [NonSerialized]
        internal bool m_Destroyed;

        [NonSerialized]
        private string m_Name = string.Empty;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? string.Empty;
        }

        internal static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && m_Destroyed;

        public override int GetHashCode() => m_InstanceID;

        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>
        /// The object goes at the end of the frame (or after t seconds); until then it stays usable.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!(obj is null))
                PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);

        /// <summary>
        /// Copy of a non-GameObject asset (material, texture, sprite...). Types with state that must
        /// not be shared override this.
        /// </summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false;
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// This stub only constructs the object; Unity's CreateInstance also sends Awake and
        /// OnEnable to the new ScriptableObject, and neither runs here.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    /// <summary>
    /// Instantiate's deep copy. User scripts get the fields Unity would serialize (public or
    /// [SerializeField], not readonly); the stand-in's own components get all their state. Values
    /// that reference objects of the copied tree are remapped to the copies.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Assembly s_Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? placement)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot is null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = new List<GameObject>();
            Collect(srcRoot, sources);
            PlayerLoop.s_SuspendActivation++;
            GameObject root;
            try
            {
                foreach (GameObject src in sources)
                {
                    GameObject dst = new GameObject(src.name, src.transform is RectTransform)
                    {
                        m_Tag = src.m_Tag,
                        m_Layer = src.m_Layer,
                        m_ActiveSelf = src.m_ActiveSelf,
                    };
                    map[src] = dst;
                    map[src.transform] = dst.transform;
                    for (int i = 1; i < src.m_Components.Count; i++)
                    {
                        Component sc = src.m_Components[i];
                        Component dc = (Component)Activator.CreateInstance(sc.GetType(), true);
                        dst.Attach(dc);
                        map[sc] = dc;
                    }
                }
                foreach (GameObject src in sources)
                {
                    Transform dt = ((GameObject)map[src]).transform;
                    if (!ReferenceEquals(src, srcRoot))
                        dt.Link((Transform)map[src.transform.m_Parent]);
                    foreach (Component sc in src.m_Components)
                        CopyFields(sc, map[sc], map);
                }
                root = (GameObject)map[srcRoot];
                root.name = srcRoot.name + "(Clone)";
                if (!(parent is null))
                {
                    Transform rt = root.transform;
                    Vector3 pos = rt.localPosition;
                    Quaternion rot = rt.localRotation;
                    Vector3 scale = rt.localScale;
                    rt.Link(parent);
                    if (worldStays)
                    {
                        rt.position = pos;
                        rt.rotation = rot;
                        rt.localScale = Transform.Divide(scale, parent.lossyScale);
                    }
                }
                if (placement.HasValue)
                {
                    root.transform.position = placement.Value.Item1;
                    root.transform.rotation = placement.Value.Item2;
                }
            }
            finally
            {
                PlayerLoop.s_SuspendActivation--;
            }
            GameObject.RefreshActivation(root);
            return original is Component ? map[original] : root;
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children)
                Collect(child.gameObject, list);
        }

        private static List<FieldInfo> FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out List<FieldInfo> list))
                    return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
#pragma warning disable SYSLIB0050
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0)
#pragma warning restore SYSLIB0050
                            continue;
                        bool engine = t.Assembly == s_Engine;
                        if (!engine && (f.IsInitOnly || f.Name.Contains('<') || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))))
                            continue;
                        list.Add(f);
                    }
                }
                s_Fields[type] = list;
                return list;
            }
        }

        private static void CopyFields(Component src, Object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map));
            if (src is Behaviour b)
                ((Behaviour)dst).m_Enabled = b.m_Enabled;
        }

        internal static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                // A delegate field is given to the clone as the same delegate, still bound to the
                // original's targets; Unity does not serialize delegates, so its copy keeps
                // whatever the constructor or field initializer set.
                case Delegate _:
                    return value;
                case Events.UnityEventBase e:
                    return e.Copy();
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
                // A dictionary field is copied entry by entry, with values remapped into the
                // copied tree; Unity does not serialize dictionaries, so its clone keeps the value
                // from the constructor or field initializer instead.
                case IDictionary d:
                    IDictionary nd = (IDictionary)Activator.CreateInstance(d.GetType());
                    foreach (DictionaryEntry entry in d)
                        nd[entry.Key] = CloneValue(entry.Value, map);
                    return nd;
                case IList l when value.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(l.GetType());
                    foreach (object item in l)
                        nl.Add(CloneValue(item, map));
                    return nl;
                default:
                    // A reference to a plain class instance, such as a [Serializable] class, is
                    // returned unchanged, so the original and the clone share one object; Unity
                    // serializes such fields by value and gives the clone its own copy.
                    return value;
            }
        }
    }
}
