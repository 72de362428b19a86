using UnityEngine;

namespace ElleLia.VF.Visualization.Logic
{
    public static class VisualizationUtils
    {
        /// <summary>
        /// Spawns the effect at the position and scale and destroys it after the lifetime in seconds.
        /// </summary>
        public static void SpawnVfx(GameObject p_prefab, Vector3 p_position, Vector3 p_scale, float p_lifetime)
        {
            GameObject vfx = Object.Instantiate(p_prefab, p_position, Quaternion.identity);
            vfx.transform.localScale = p_scale;
            Object.Destroy(vfx, p_lifetime);
        }
    }
}
