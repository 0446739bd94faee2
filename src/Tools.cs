using UnityEngine;

namespace XUtils
{
    public static class Tools
    {
        public static bool FloatEqual(float a, float b, float epsilon)
        {
            return Mathf.Abs(a - b) < epsilon;
        }
    }
}
