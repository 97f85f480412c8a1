/*
 * A generic state machine for an owner of type T. Initialise sets and enters the first state. Each
 * Update then follows only the first transition in list order whose condition is true, calling
 * Exit then Enter, and runs Execute on the current state. Update does nothing before Initialise.
 */
namespace Dalmevan
{
    public class FSM<T>
    {
        private readonly T m_owner;
        private State<T> m_currentState;

        public State<T> CurrentState
        {
            get { return m_currentState; }
        }

        public FSM(T owner)
        {
            m_owner = owner;
            m_currentState = null;
        }

        public void Initialise(State<T> state)
        {
            m_currentState = state;
            m_currentState.Enter(m_owner);
        }

        public void Update()
        {
            if (m_currentState == null)
            {
                return;
            }

            foreach (Transition<T> transition in m_currentState.Transitions)
            {
                if (transition.Condition())
                {
                    m_currentState.Exit(m_owner);

                    m_currentState = transition.NextState;
                    m_currentState.Enter(m_owner);
                    break;
                }
            }

            m_currentState.Execute(m_owner);
        }
    }
}
