using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.VF.Terrain.Logic
{
    public interface ITerrainSceneManager
    {
        UnityEngine.Terrain MainTerrain { get; }
        void CutoffDetails(object p_owner, BoxCollider[] p_colliders, float p_scale);
        void RestorePublisherOriginalDetails(object p_owner);
        bool HasDetailsAt(Vector3 p_point);
    }

    /// <summary>
    /// The scene's terrain and the areas whose details (grass and such) are cut away, per owner. The stand-in terrain
    /// has no detail layers, so the cut areas are recorded here and answer HasDetailsAt.
    /// </summary>
    public class TerrainSceneManager : LogicManager<ISceneContainer>, ITerrainSceneManager
    {
        private readonly Dictionary<object, Bounds[]> _cutAreas = new Dictionary<object, Bounds[]>();
        private UnityEngine.Terrain _mainTerrain;

        public UnityEngine.Terrain MainTerrain => _mainTerrain ? _mainTerrain : _mainTerrain = Object.FindObjectOfType<UnityEngine.Terrain>();

        public TerrainSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        /// <summary>
        /// Cuts the details under each collider's bounds, grown by the scale.
        /// </summary>
        public void CutoffDetails(object p_owner, BoxCollider[] p_colliders, float p_scale)
        {
            Bounds[] areas = new Bounds[p_colliders.Length];
            for (int i = 0; i < p_colliders.Length; i++)
            {
                areas[i] = new Bounds(p_colliders[i].bounds.center, p_colliders[i].bounds.size * p_scale);
            }
            _cutAreas[p_owner] = areas;
        }

        public void RestorePublisherOriginalDetails(object p_owner) => _cutAreas.Remove(p_owner);

        public bool HasDetailsAt(Vector3 p_point)
        {
            foreach (Bounds[] areas in _cutAreas.Values)
            {
                foreach (Bounds area in areas)
                {
                    if (area.Contains(new Vector3(p_point.x, area.center.y, p_point.z)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
