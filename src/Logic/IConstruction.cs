/*
 * Contract for a placed construction. It exposes its blueprint, snap groups, implementer, site,
 * current state and scene objects, and plugs into the shared initialize, dispose, switch, late
 * tick, detection, save and interaction systems. Listeners can follow state changes and register
 * typed callbacks for built upgrades.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Save.Logic;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public interface IConstruction : ILogicManager<IObjectContainer>, IInitializeElement, IDisposeElement, ISwitchableElement,
        ILateTickElement, IDetectable, ISavableObjectManager, IInteractableObjectManager
    {
        public ConstructionBlueprintSO Blueprint { get; }
        
        public ConstructionSnapGroup[] SnapGroups { get; }
        public IConstructionImplementer Implementer { get; }
        public IConstructionSite Site { get; }
        public ConstructionState State { get; }
        
        public ConstructionVisualizerReferences VisualizerReferences { get; }
        public Transform Transform { get; }
        public GameObject GameObject { get; }
        
        public bool ForceConstruct { get; }

        public event System.Action<IConstruction> OnStateChanged;

        public ConstructUpgradeListener<T> AddBuiltUpgradeListener<T>(System.Action<T> p_callback) where T : UpgradeDefinitionSO;
    }
}
