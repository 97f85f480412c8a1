/*
 * Marks a trigger that Ball treats as a scoring zone.
 */
using UnityEngine;

namespace Dalmevan
{
    public class PointZone : MonoBehaviour
    {
        [SerializeField] private int m_points;

        public int Points
        {
            get { return m_points; }
        }
    }
}
