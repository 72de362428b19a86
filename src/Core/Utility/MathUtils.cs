using UnityEngine;

namespace ElleLia.Utility
{
    public static class MathUtils
    {
        /// <summary>
        /// The vector turned toward or away from the reference so that the angle between them lies
        /// within [min, max] degrees (a NaN bound is not applied); a vector within them is returned as is.
        /// </summary>
        public static Vector3 ClampAngle(Vector3 p_vector, Vector3 p_reference, float p_maxAngle, float p_minAngle)
        {
            float angle = Vector3.Angle(p_reference, p_vector);
            float clamped = angle > p_maxAngle ? p_maxAngle : angle < p_minAngle ? p_minAngle : angle;
            Vector3 axis = Vector3.Cross(p_reference, p_vector);
            if (clamped == angle || axis == Vector3.zero)
            {
                return p_vector;
            }
            return Quaternion.AngleAxis(clamped, axis.normalized) * p_reference.normalized * p_vector.magnitude;
        }

        /// <summary>
        /// The direction's angle in degrees on the XY plane, counter-clockwise from +X, in [0, 360).
        /// </summary>
        public static float GetAngleFromVectorFloat(Vector3 p_direction)
        {
            float angle = Mathf.Atan2(p_direction.y, p_direction.x) * Mathf.Rad2Deg;
            return angle < 0 ? angle + 360 : angle;
        }
    }
}
