// Stand-in for UnityEngine.Events (no rendering): UnityAction delegates and UnityEvent lists of
// listeners. Instantiate copies a UnityEvent with its listeners, as inspector wiring is copied.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();

        internal UnityEventBase Copy()
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            CopyTo(copy);
            return copy;
        }

        internal abstract void CopyTo(UnityEventBase target);
    }

    /// <summary>Listeners of one signature; Invoke calls a snapshot of them in the order added.</summary>
    [Serializable]
    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        [NonSerialized]
        internal List<TAction> m_Calls = new List<TAction>();

        public void AddListener(TAction call) => m_Calls.Add(call);

        public override void RemoveAllListeners() => m_Calls.Clear();

        internal override void CopyTo(UnityEventBase target) => ((UnityEventBase<TAction>)target).m_Calls = new List<TAction>(m_Calls);

        internal TAction[] Snapshot() => m_Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction call in Snapshot())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot())
                call(arg0);
        }
    }
}
