/*
 * A ball counts the hits it takes from anything other than another ball or an "OuterWalls" object,
 * and each counted hit raises the pitch of its sound. When it enters a PointZone trigger, or
 * Collect is called on it, it passes that count plus one to the callback given to Init and then
 * starts again from zero. Init must run before Collect, or the delegate it invokes is unset.
 */
using UnityEngine;

namespace Dalmevan
{
    public class Ball : MonoBehaviour
    {
        [SerializeField] private Transform m_transform;
        [SerializeField] private Rigidbody2D m_rigidbody;
        [SerializeField] private AudioSource m_audioSource;
        [SerializeField] private TrailRenderer m_trailRenderer;
        [SerializeField] private ParticleSystem m_particleSystem;

        private delegate void OnPointZoneEntered(Ball ball, int points);
        private OnPointZoneEntered m_onPointZoneEntered;

        private int m_points;

        public Rigidbody2D Rigidbody
        {
            get { return m_rigidbody; }
        }

        public TrailRenderer TrailRenderer
        {
            get { return m_trailRenderer; }
        }

        public void Init(System.Action<Ball, int> callback)
        {
            m_onPointZoneEntered = callback.Invoke;
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            // Effects are skipped only when the ball is at or below y -35 while its particles are
            // still playing, so a ball resting low does not restart them on every contact.
            if (m_transform.position.y >= -35f || !m_particleSystem.isPlaying)
            {
                m_particleSystem.Play();
                m_audioSource.Play();
            }

            // Ball-on-ball hits still play effects above but do not add to the count.
            if(other.gameObject.GetComponent<Ball>())
            {
                return;
            }

            if(other.gameObject.CompareTag("OuterWalls"))
            {
                return;
            }

            m_points++;
            // Each counted hit adds 0.05 to the pitch: after four hits it is 0.6 + 4 × 0.05 = 0.8.
            m_audioSource.pitch = 0.6f + m_points * 0.05f;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.GetComponent<PointZone>()) { return; }
            Collect();
        }

        /// <summary>
        /// The extra point is added before reporting, so a ball with three counted hits reports 4
        /// and then resets to zero for its next run.
        /// </summary>
        public void Collect()
        {
            m_points++;
            m_onPointZoneEntered(this, m_points);
            m_points = 0;
        }
    }
}
