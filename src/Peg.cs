/*
 * Each collision thins the peg by GameManager.PegDamage. The thickness lives in the material's
 * _Thickness value, the collider shrinks with it, and below 0.11 the peg is destroyed.
 */
using UnityEngine;

namespace Dalmevan
{
    public class Peg : MonoBehaviour
    {
        [SerializeField] private Transform m_transform;
        [SerializeField] private CircleCollider2D m_collider;
        [SerializeField] private Renderer m_renderer;
        private Material m_material;
        private float m_thickness;
        private int m_thicknessId;

        void Start()
        {
            // Reading renderer.material gives this peg its own material instance, so thinning it
            // leaves other pegs unchanged.
            m_material = m_renderer.material;
            m_thicknessId = Shader.PropertyToID("_Thickness");
            m_thickness = m_material.GetFloat(m_thicknessId);
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            m_thickness -= GameManager.PegDamage;

            if (m_thickness < 0.11f)
            {
                Destroy(gameObject);
                return;
            }

            m_material.SetFloat(m_thicknessId, m_thickness);
            // Example: at scale 2 and thickness 0.3, the radius is 0.5 - (0.5 - 0.3) / 2 = 0.4.
            m_collider.radius = 0.5f - (0.5f - m_thickness) / m_transform.localScale.x;
        }
    }
}
