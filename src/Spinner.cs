/*
 * Every frame sets angular velocity to the spin speed times the shared GameManager.SpinnerSpeed,
 * so upgrades apply immediately. Start may randomly reverse the direction.
 */
using UnityEngine;

namespace Dalmevan
{
    public class Spinner : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D m_rigidbody;
        [SerializeField] private bool m_randomiseDirection;
        [SerializeField] private float m_spinSpeed;

        void Start()
        {
            if(m_randomiseDirection && Random.value > 0.5f)
            {
                m_spinSpeed = -m_spinSpeed;
            }
        }

        void Update()
        {
            m_rigidbody.angularVelocity = m_spinSpeed * GameManager.SpinnerSpeed;
        }
    }
}
