// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (no rendering): script
// messages (Awake, Start, Update, LateUpdate, OnGUI, OnEnable, OnDisable, OnDestroy) found by name as
// Unity does, StartCoroutine/StopCoroutine/StopAllCoroutines, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation and nested coroutines. The player loop that drives them is in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A MonoBehaviour finds its script messages once per type by reflection and calls them,
    /// logging their exceptions; StartCoroutine runs a routine to its first yield and hands it to
    /// the player loop, which resumes it through Ready and Step according to what it last yielded.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool m_Started;

        [NonSerialized]
        private Messages m_Messages;

        internal Messages MessageTable => m_Messages ??= Messages.For(GetType());

        /// <summary>
        /// Runs the routine at once up to its first yield, then from the player loop. An inactive
        /// object cannot start one (logged, null returned), as in Unity.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            PlayerLoop.s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, this))
                routine.m_Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in PlayerLoop.s_Coroutines)
            {
                if (ReferenceEquals(c.m_Owner, this))
                    c.m_Done = true;
            }
        }

        internal void Send(Messages.Kind kind)
        {
            MethodInfo m = MessageTable.Get(kind);
            if (m == null)
                return;
            try
            {
                object result = m.Invoke(this, null);
                if (result is IEnumerator routine && !m_Destroyed && m_GameObject.activeInHierarchy)
                    StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
            catch (Exception e)
            {
                Debug.LogException(e, this);
            }
        }
    }

    /// <summary>The script messages a MonoBehaviour type declares (private or public, own or inherited).</summary>
    internal sealed class Messages
    {
        internal enum Kind
        {
            Awake,
            Start,
            Update,
            LateUpdate,
            OnGUI,
            OnEnable,
            OnDisable,
            OnDestroy,
        }

        private static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        private readonly MethodInfo[] m_Methods = new MethodInfo[Enum.GetValues(typeof(Kind)).Length];

        internal MethodInfo Get(Kind kind) => m_Methods[(int)kind];

        internal static Messages For(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out Messages found))
                    return found;
                Messages m = new Messages();
                foreach (Kind kind in Enum.GetValues(typeof(Kind)))
                {
                    // Only script types are searched: the stand-in's own behaviours use engine hooks.
                    for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
                    {
                        MethodInfo mi = t.GetMethod(kind.ToString(), BindingFlags.Instance | BindingFlags.Public |
                            BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        if (mi != null)
                        {
                            m.m_Methods[(int)kind] = mi;
                            break;
                        }
                    }
                }
                s_Cache[type] = m;
                return m;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A background operation (scene load, web request) a coroutine can wait on.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool m_IsDone;

        public bool isDone
        {
            get => m_IsDone;
            internal set => m_IsDone = value;
        }

        /// <summary>
        /// This stub reports only 0 or 1, unlike Unity, where progress also takes values in between
        /// while the operation is still running.
        /// </summary>
        public float progress => m_IsDone ? 1f : 0f;
    }

    /// <summary>
    /// A running coroutine: a stack of routines (a yielded IEnumerator runs nested) and what the top
    /// one waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private int m_WaitFrame;
        private float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Whether the coroutine may go on at this point of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            switch (m_Wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= m_WaitUntil && Time.frameCount > m_WaitFrame;
                case Coroutine c:
                    return c.m_Done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone && Time.frameCount > m_WaitFrame;
                default:
                    return !endOfFrame && Time.frameCount > m_WaitFrame;
            }
        }

        internal void Step()
        {
            while (!m_Done)
            {
                if (Object.IsNull(m_Owner) || !m_Owner.m_GameObject.activeInHierarchy)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    m_Done = true;
                    return;
                }
                if (m_Done)
                    return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        m_Done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_WaitFrame = Time.frameCount;
                if (current is WaitForSeconds w)
                    m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
