/*
 * Adds frame time to a running total on each Execute and shows it through UiManager; Enter and
 * Exit do nothing.
 */
using UnityEngine;

namespace Dalmevan
{
    class StatePlaying : State<GameManager>
    {
        float m_playTime;

        public override void Enter(GameManager owner)
        {

        }

        public override void Execute(GameManager owner)
        {
            m_playTime += Time.deltaTime;
            owner.UiManager.SetTime(m_playTime);
        }

        public override void Exit(GameManager owner)
        {

        }
    }
}
