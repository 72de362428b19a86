/*
 * Works with the NavMeshLink on the same object, also in edit mode. It samples points along the
 * link in world space and stretches NavMesh obstacles to match the link's current horizontal
 * length.
 */
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;

namespace ElleLia.VF.Construction.Data
{
    [RequireComponent(typeof(NavMeshLink))]
    [ExecuteInEditMode]
    public class LinkReference : MonoBehaviour
    {
        #region PROPERTIES

        public NavMeshLink NavMeshLink => GetComponent<NavMeshLink>();

        #endregion

        #region FUNCTIONS
        
        public  Vector3[] GetPointsInWorld()
        {
            Vector3[] points = new Vector3[_resolution];
            var start = transform.TransformPoint(NavMeshLink.startPoint);
            var end = transform.TransformPoint(NavMeshLink.endPoint);

            int i;
            float factor;

            for (i = 0; i < _resolution; i++)
            {
                // Factors run from 0 up to _offset × (_resolution - 1) / _resolution. With the
                // defaults 5 and 0.5 they are 0, 0.1, 0.2, 0.3 and 0.4, so the points cover only
                // the first part of the link.
                factor = i * _offset / _resolution;

                points[i] = Vector3.Lerp(start, end, factor);
            }

            return points;
        }

        public void FitObstacle(float p_originFlatDistance)
        {
            if (_obstacles == null || _obstacles.Length == 0)
            {
                return;
            }

            var link = NavMeshLink;

            var start = new Vector3(link.startPoint.x, 0, link.startPoint.z);
            var end = new Vector3(link.endPoint.x, 0, link.endPoint.z);

            // This is the link's current flat length, ignoring y, divided by the given original
            // length. A ratio of 1 leaves the obstacle sizes unchanged.
            var ratio = Vector3.Distance(start, end) / p_originFlatDistance;

            foreach (NavMeshObstacle obstacle in _obstacles)
            {
                Vector3 scale = obstacle.size;
                Vector3 center = obstacle.center;

                float z = scale.z * ratio;
                float modifiedZ = scale.z - z;
                scale.z = z;

                // Shifting the center by half the removed length keeps the obstacle's -z end in
                // place. For example, a 4-long obstacle at ratio 0.5 becomes 2 long and its center
                // moves 1 toward -z.
                obstacle.center = new Vector3(center.x, center.y, center.z - (modifiedZ / 2));
                obstacle.size = scale;
                obstacle.gameObject.SetActive(true);
            }
        }

        #endregion

        #region FIELDS

        [SerializeField]
        private int _resolution = 5;

        [SerializeField]
        private float _offset = 0.5f;

        [SerializeField]
        private NavMeshObstacle[] _obstacles;

        #endregion
    }
}
