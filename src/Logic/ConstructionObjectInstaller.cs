/*
 * Installs a construction object. It creates the construction manager from the serialized
 * blueprint, visualizer references, instant-construction object, snap groups and force flag. For a
 * blueprint that is not instant, it also creates a construction site using the scene's
 * construction config, resolved through Zenject. Each snap group is a serialized transform with
 * left, right, front and back side transforms.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Construction.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Construction.Logic
{
    [RequireComponent(typeof(ObjectInstaller))]
    public class ConstructionObjectInstaller : ObjectContainerInstaller
    {
        private const string VISUALIZER_NAME = "Construction_Visualizer";
        private const string VISUALIZER_LAYER = "Visualizer";
        private const string TRIGGER_NAME = "Trigger";

        [SerializeField] private GameObject _instantConstrictionGO;
        [SerializeField] private ConstructionSiteReferences _siteReferences;
        [SerializeField] private ConstructionVisualizerReferences _visualizerReferences;
        /// <summary>
        /// Hidden in the inspector; the blueprint is assigned through the internal Blueprint
        /// setter.
        /// </summary>
        [HideInInspector]
        [SerializeField] private ConstructionBlueprintSO _blueprint;
        [SerializeField] private ConstructionSnapGroup[] _snapGroups;
        [SerializeField] private bool _forceConstruct;

        public ConstructionBlueprintSO Blueprint
        {
            get => _blueprint;
            internal set => _blueprint = value;
        }

        private bool InstantConstruction => Blueprint != null && Blueprint.InstantConstruction;

        public override void Install()
        {
            new ConstructionObjectManager(Container, _blueprint, _visualizerReferences, _instantConstrictionGO, _snapGroups, _forceConstruct);
            // The blueprint must be assigned before Install runs, because it is read here. Instant
            // blueprints get no construction site, so they do not need site references or the
            // scene config.
            if (!Blueprint.InstantConstruction)
            {
                var config = Container.Scene.ResolveFromZenject<ConstructionSceneConfigSO>();
                new ConstructionSite(Container, _siteReferences, config, _blueprint);
            }
        }
    }

    /// <summary>
    /// Marked serializable so the array of groups can be edited in the inspector. FrontSide returns
    /// the serialized _forwardSide field.
    /// </summary>
    [System.Serializable]
    public class ConstructionSnapGroup
    {
        [SerializeField] private Transform _transform;
        [SerializeField] private Transform _leftSide;
        [SerializeField] private Transform _rightSide;
        [SerializeField] private Transform _forwardSide;
        [SerializeField] private Transform _backSide;

        public Transform Transform => _transform;
        public Transform LeftSide => _leftSide;
        public Transform RightSide => _rightSide;
        public Transform FrontSide => _forwardSide;
        public Transform BackSide => _backSide;
    }
}
