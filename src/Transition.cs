/*
 * Pairs a target state with a condition that FSM polls on each Update.
 */
using System;

namespace Dalmevan
{
    public class Transition<T>
    {
        public readonly State<T> NextState;
        public readonly Func<bool> Condition;

        public Transition(State<T> nextState, Func<bool> condition)
        {
            NextState = nextState;
            Condition = condition;
        }
    }
}
