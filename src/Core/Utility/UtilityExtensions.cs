using UnityEngine;

namespace ElleLia.Utility
{
    public static class UtilityExtensions
    {
        /// <summary>
        /// The ground-plane projection (x, z).
        /// </summary>
        public static Vector2 ToVector2(this Vector3 p_vector) => new Vector2(p_vector.x, p_vector.z);

        /// <summary>
        /// RRGGBBAA, as rich-text colour tags take it after '#'.
        /// </summary>
        public static string ToHex(this Color p_color)
        {
            return $"{ToByte(p_color.r):X2}{ToByte(p_color.g):X2}{ToByte(p_color.b):X2}{ToByte(p_color.a):X2}";
        }

        private static int ToByte(float p_channel) => Mathf.RoundToInt(Mathf.Clamp01(p_channel) * 255);
    }
}
