/*
 * Component for a construction-site post that can snap its own position onto the terrain below it.
 */
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public class ConstructionSitePost : MonoBehaviour
    {
        private const string TERRAIN_LAYER_NAME = "Terrain";

        public void AlignToGround()
        {
            var ground = LayerMask.GetMask(TERRAIN_LAYER_NAME);
            // Casts from one unit above the post straight down for 10 units against the "Terrain"
            // layer only, so ground more than 9 units below the current position is not found and
            // a miss leaves the post where it is.
            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out var hit, 10f, ground))
            {
                // Sinks the post 0.1 below the hit; a second call casts again from one unit above
                // this spot and lands on the same point, so repeated alignment is stable.
                transform.position = hit.point - new Vector3(0f, 0.1f, 0f);
            }
        }
    }
}
