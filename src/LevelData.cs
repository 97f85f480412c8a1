/*
 * Editor-created per-level settings; GameManager reads BackgroundColor and LightColor for its
 * colour cycle.
 */
using UnityEngine;

namespace Dalmevan
{
    [CreateAssetMenu(fileName = "LevelData", menuName = "Level/Level Data", order = 1)]
    public class LevelData : ScriptableObject
    {
        public float GravityStrength;
        public float Bounciness;
        public Color BackgroundColor;
        public Color LightColor;
    }
}
