/*
 * Describes a foundation's footprint and vertical extent around its own transform. It gives world
 * heights for the top and bottom and a grid of world-space points over the footprint.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{

    [Serializable]
    internal class FoundationReferences : MonoBehaviour
    {
        #region FUNCTIONS

        public float GetTopHeight() => transform.position.y + _top;
        public float GetBottomHeight() => transform.position.y + _bottom;

        /// <summary>
        /// Uses local rather than world y, so this is the offset from the parent.
        /// </summary>
        public float GetConstructionOffset() => transform.localPosition.y;

        public Vector3[] GetWorldSpaceSamplePoints()
        {
            // A resolution of (10, 10) gives 11 × 11 = 121 points, stored row by row along x.
            Vector3[] points = new Vector3[(_sampleResolution.x + 1) * (_sampleResolution.y + 1)];
            // Starts at the footprint's corner. For the default 5 × 5 size this is (-2.5, 0,
            // -2.5), with steps of 5 / 10 = 0.5.
            Vector3 startPoint = new Vector3(_size.x, 0, _size.y) * (-0.5f);

            for (int i = 0; i <= _sampleResolution.y; i++)
            for (int j = 0; j <= _sampleResolution.x; j++)
            {
                Vector3 point = startPoint;

                point += new Vector3(
                    (1f * j / _sampleResolution.x) * _size.x,
                    0,
                    (1f * i / _sampleResolution.y) * _size.y);

                points[i * (_sampleResolution.x + 1) + j] = point;
            }

            // Converts the local grid into world space in place, applying the object's position,
            // rotation and scale.
            gameObject.transform.TransformPoints(points);

            return points;
        }
        #endregion

        #region FIELDS

        [SerializeField]
        private Vector2 _size = new Vector2(5f, 5f);

        [SerializeField]
        private Vector2Int _sampleResolution = new Vector2Int(10, 10);

        [SerializeField]
        private float _top;

        [SerializeField]
        private float _bottom;

        #endregion
    }
}
