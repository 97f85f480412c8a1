/*
 * Base class for FSM states. It keeps an ordered transition list that FSM.Update checks, plus
 * Enter, Execute and Exit hooks that receive the owner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevan
{
    public abstract class State<T>
    {
        /// <summary>
        /// List order decides priority, since FSM follows the first true condition.
        /// </summary>
        readonly List<Transition<T>> m_transitions = new List<Transition<T>>();
        public List<Transition<T>> Transitions
        {
            get { return m_transitions; }
        }

        public void AddTransition(Transition<T> transition)
        {
            m_transitions.Add(transition);
        }

        public abstract void Enter(T owner);
        public abstract void Execute(T owner);
        public abstract void Exit(T owner);
    }
}
