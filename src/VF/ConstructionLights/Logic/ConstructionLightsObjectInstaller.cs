/*
 * When the object's installer runs, it creates a manager that holds a light type and a set of
 * lights. The manager switches every light off as it is built and switches them on again only
 * through Activate. Other code reaches the manager through the installer's Manager property and
 * can read LightType from it.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.ConstructionLights.Data;
using UnityEngine;

namespace ElleLia.VF.ConstructionLights.Logic
{
    [RequireComponent(typeof(ObjectInstaller))]
    public class ConstructionLightsObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private ConstructionLightType _lightType;
        [SerializeField] private Light[] _lights;

        /// <summary>
        /// Null until the object's installer has run.
        /// </summary>
        public ConstructionLightsObjectManager Manager { get; private set; }

        public override void Install()
        {
            Manager = new ConstructionLightsObjectManager(Container, _lightType, _lights);
        }
    }

    /// <summary>
    /// Keeps its lights off until activated.
    /// </summary>
    public class ConstructionLightsObjectManager : LogicManager<IObjectContainer>
    {
        private readonly Light[] _lights;

        public ConstructionLightType LightType { get; }

        public ConstructionLightsObjectManager(IObjectContainer p_container, ConstructionLightType p_lightType, Light[] p_lights) : base(p_container)
        {
            LightType = p_lightType;
            _lights = p_lights;
            // Lights start disabled whatever their state in the scene, so they stay dark until
            // Activate is called.
            SetLights(false);
        }

        public void Activate() => SetLights(true);

        /// <summary>
        /// Applies the same enabled state to every light in the array. An empty array does nothing.
        /// </summary>
        private void SetLights(bool p_enabled)
        {
            foreach (Light light in _lights)
            {
                light.enabled = p_enabled;
            }
        }
    }
}
