// Stand-in for ByTheTale.StateMachine (Unity plug-in, no registry serves it): a MonoBehaviour that runs states on frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByTheTale.StateMachine
{
    /// <summary>
    /// Holds one instance of each added state. ChangeState asks for a state; the change happens on the
    /// machine's next Update (Exit of the old state, Enter of the new one). Execute runs each Update
    /// while no change is pending.
    /// </summary>
    public abstract class MachineBehaviour : MonoBehaviour
    {
        readonly Dictionary<Type, State> m_States = new Dictionary<Type, State>();
        State m_Current;
        State m_Next;

        public abstract void AddStates();

        public virtual void Awake()
        {
            AddStates();
        }

        public virtual void Update()
        {
            if (m_Next != null)
            {
                State next = m_Next;
                m_Next = null;
                m_Current?.Exit();
                m_Current = next;
                m_Current.Enter();
            }
            else
            {
                m_Current?.Execute();
            }
        }

        public void AddState<T>() where T : State, new()
        {
            if (!m_States.ContainsKey(typeof(T)))
            {
                m_States[typeof(T)] = new T { machine = this };
            }
        }

        public void SetInitialState<T>() where T : State
        {
            m_Next = m_States[typeof(T)];
        }

        public void ChangeState<T>() where T : State
        {
            if (!m_States.TryGetValue(typeof(T), out State state))
            {
                throw new InvalidOperationException(GetType().Name + " has no state " + typeof(T).Name);
            }
            m_Next = state;
        }

        public bool IsCurrentState<T>() where T : State
        {
            return m_Current != null && m_Current.GetType() == typeof(T);
        }

        public bool IsChangingState<T>() where T : State
        {
            return m_Next != null && m_Next.GetType() == typeof(T);
        }
    }

    /// <summary>
    /// A state of a MachineBehaviour: Enter on entry, Execute every Update, Exit on leaving.
    /// </summary>
    public abstract class State
    {
        public MachineBehaviour machine;

        public T GetMachine<T>() where T : MachineBehaviour
        {
            return (T)machine;
        }

        public virtual void Enter() { }
        public virtual void Execute() { }
        public virtual void Exit() { }
    }
}
