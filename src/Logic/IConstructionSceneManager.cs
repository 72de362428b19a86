/*
 * Declares the scene-wide construction registry: its config, the blueprint, stage-element and type
 * databases, and lookups of constructions by type and of module blueprints by module type. It
 * offers queries by type, by implementer, by range and for the nearest match. It also keeps locked
 * blueprints for both whole constructions and stage elements, with events for added, removed and
 * built constructions, built upgrades and lock changes.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public interface IConstructionSceneManager : ILogicManager<ISceneContainer>
    {
        event Action<IConstruction> OnConstructionAdded;
        event Action<IConstruction> OnConstructionRemoved;
        event Action<IConstruction> OnConstructionBuilt;
        event Action<UpgradeConfigSO> OnConstructionUpgradeBuilt;
        event Action OnChangedLockedBlueprints;
        event FloatDelegate OnGetConstructSpeedModifier;

        ConstructionSceneConfigSO Config { get; }
        ConstructionBlueprintsDatabaseSO ConstructionsDatabase { get; }
        ConstructionStageElementsDatabaseSO ConstructionElementsDatabase { get; }
        ConstructionTypesDatabaseSO ConstructionTypesDatabase { get; }

        IReadOnlyDictionary<ConstructionTypeSO, List<IConstruction>> ConstructionsLookup { get; }
        IReadOnlyDictionary<ModuleType, StageElementBlueprintSO[]> ModulesLookup { get; }

        /// <summary>
        /// Three cheat flags that can be set at run time, kept beside the query members.
        /// </summary>
        public bool Cheat_FastConstruction { get; set; }
        public bool Cheat_SuperFastConstruction { get; set; }
        public bool Cheat_SuperSuperFastConstruction { get; set; }

        IConstruction[] GetAll(ConstructionTypeSO p_type);
        List<T> GetWithImplementer<T>() where T : IConstructionImplementer;

        IConstruction[] GetInRange(ConstructionTypeSO p_type, Vector3 p_pos, bool p_includeHeight, float p_radius);

        /// <summary>
        /// The nearest match's distance comes back through p_distance along with the returned
        /// construction.
        /// </summary>
        IConstruction GetNearest(ConstructionTypeSO p_type, Vector3 p_pos, bool p_includeHeight, out float p_distance);

        void SetTogglingConstructionPanel(bool p_mode);

        /// <summary>
        /// Each lock call is overloaded for construction blueprints and for stage-element
        /// blueprints, so both kinds are locked, unlocked and checked through the same method
        /// names.
        /// </summary>
        void AddBlueprintToLocked(ConstructionBlueprintSO p_blueprint);
        void AddBlueprintToLocked(StageElementBlueprintSO p_blueprint);
        void RemoveBlueprintFromLocked(ConstructionBlueprintSO p_blueprint);
        void RemoveBlueprintFromLocked(StageElementBlueprintSO p_blueprint);

        bool IsBlueprintLocked(ConstructionBlueprintSO p_blueprint);
        bool IsBlueprintLocked(StageElementBlueprintSO p_blueprint);
        
        void AddConstruction(IConstruction p_construction);
        void RemoveConstruction(IConstruction p_construction);
        
        float GetConstructSpeedModifier();
    }
}
