/*
 * Inspector attribute holding a min and max limit, defaulting to 0 and 1, plus two display flags.
 */
using UnityEngine;

public class MinMaxAttribute : PropertyAttribute
{
    public float MinLimit = 0f, MaxLimit = 1f;
    public bool ShowEditRange = false, ShowDebugValues = false;
    public MinMaxAttribute(int min, int max){
        MinLimit = min;
        MaxLimit = max;
    }
}
