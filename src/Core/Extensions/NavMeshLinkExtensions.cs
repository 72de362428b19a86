using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;

namespace ElleLia.Core.Extensions
{
    /// <summary>
    /// Moves a link's end onto the nearest NavMesh point within the distance; a miss leaves it as it is.
    /// </summary>
    public static class NavMeshLinkExtensions
    {
        public static void SampleStartPoint(this NavMeshLink p_link, float p_maxDistance)
        {
            p_link.startPoint = Sample(p_link, p_link.startPoint, p_maxDistance);
        }

        public static void SampleEndPoint(this NavMeshLink p_link, float p_maxDistance)
        {
            p_link.endPoint = Sample(p_link, p_link.endPoint, p_maxDistance);
        }

        private static Vector3 Sample(NavMeshLink p_link, Vector3 p_localPoint, float p_maxDistance)
        {
            Vector3 point = p_link.transform.TransformPoint(p_localPoint);
            return NavMesh.SamplePosition(point, out NavMeshHit hit, p_maxDistance, NavMesh.AllAreas)
                ? p_link.transform.InverseTransformPoint(hit.position)
                : p_localPoint;
        }
    }
}
