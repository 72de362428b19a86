/*
 * Unity installer that builds a ConstructionPlayerManager from the container and the serialized
 * player config when installation runs. In the editor it also draws a green ray showing how far
 * the placement raycast reaches.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public class ConstructionPlayerInstaller : ObjectContainerInstaller
    {
        [SerializeField]
        private ConstructionPlayerConfigSO _config;
        
        public override void Install()
        {
            new ConstructionPlayerManager(Container, _config);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            // Nothing is drawn without a main camera.
            if (Camera.main == null) return;
            // The ray starts at the main camera and follows its forward direction, scaled to the
            // config's PlaceBuildingRaycastDistance.
            Gizmos.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * _config.PlaceBuildingRaycastDistance);
        }
    }
}
