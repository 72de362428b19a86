/*
 * Keeps the scene-wide registry of constructions. Its constructor loads the blueprint,
 * stage-element and type databases, makes one list per construction type, seeds the locked set
 * from the config and groups stage-element blueprints by module type. Constructions are added and
 * removed explicitly; while registered, their Built transitions and site upgrades are relayed as
 * manager events, which quest nodes listen to. It also answers nearest, in-range and all-of-type
 * queries, tracks locked construction and stage blueprints, and turns subscriber results into a
 * construct-speed multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.Utility;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Terrain.Logic;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    internal class ConstructionSceneManager : LogicManager<ISceneContainer>, IConstructionSceneManager, IInitializeElement
    {
        public event Action<IConstruction> OnConstructionAdded;
        public event Action<IConstruction> OnConstructionRemoved;
        public event Action<IConstruction> OnConstructionBuilt;
        public event Action<UpgradeConfigSO> OnConstructionUpgradeBuilt;
        public event Action OnChangedLockedBlueprints;
        /// <summary>
        /// Each subscriber returns a float; InvokeAllMembers combines their results, and
        /// GetConstructSpeedModifier adds 1 to that.
        /// </summary>
        public event FloatDelegate OnGetConstructSpeedModifier;
        
        public ConstructionSceneConfigSO Config { get; }
        public ConstructionBlueprintsDatabaseSO ConstructionsDatabase { get; }
        public ConstructionStageElementsDatabaseSO ConstructionElementsDatabase { get; }
        public ConstructionTypesDatabaseSO ConstructionTypesDatabase { get; }
        public bool TogglePanel { get; private set; }
        public bool Cheat_FastConstruction { get; set; }
        public bool Cheat_SuperFastConstruction { get; set; }
        public bool Cheat_SuperSuperFastConstruction { get; set; }
        
        public IReadOnlyDictionary<ConstructionTypeSO, List<IConstruction>> ConstructionsLookup => _constructions;
        public IReadOnlyDictionary<ModuleType, StageElementBlueprintSO[]> ModulesLookup => _modulesLookup;
        
        /// <summary>
        /// The keys are fixed in the constructor, one per entry in the types database.
        /// AddConstruction indexes this dictionary directly, so a blueprint whose type is not in
        /// that database makes the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ConstructionTypeSO, List<IConstruction>> _constructions;
        /// <summary>
        /// Every ModuleType enum value gets an entry, which may be an empty array.
        /// </summary>
        private readonly Dictionary<ModuleType, StageElementBlueprintSO[]> _modulesLookup;
        /// <summary>
        /// Seeded from the config, then changed only through AddBlueprintToLocked and
        /// RemoveBlueprintFromLocked.
        /// </summary>
        private readonly HashSet<ConstructionBlueprintSO> _lockedConstructionsBlueprints;
        private readonly HashSet<StageElementBlueprintSO> _lockedStageBlueprints;
        
        /// <summary>
        /// Stays null until InitializeElement runs.
        /// </summary>
        private ITerrainSceneManager _terrainManager;

        public ConstructionSceneManager(ISceneContainer p_container, ConstructionSceneConfigSO p_config) : base(p_container)
        {
            Config = p_config;
            _constructions = new Dictionary<ConstructionTypeSO, List<IConstruction>>();
            _lockedConstructionsBlueprints = new HashSet<ConstructionBlueprintSO>(64);
            _lockedStageBlueprints = new HashSet<StageElementBlueprintSO>(64);
            
            ConstructionsDatabase = p_container.Project.Databases.GetElement<ConstructionBlueprintsDatabaseSO>();
            ConstructionElementsDatabase = p_container.Project.Databases.GetElement<ConstructionStageElementsDatabaseSO>();
            ConstructionTypesDatabase = p_container.Project.Databases.GetElement<ConstructionTypesDatabaseSO>();
            
            // Dictionary.Add throws ArgumentException if a type appears twice in the database.
            for (var i = 0; i < ConstructionTypesDatabase.Elements.Length; i++)
            {
                _constructions.Add(ConstructionTypesDatabase.Elements[i], new List<IConstruction>());
            }

            foreach (ConstructionBlueprintSO definition in Config.LockedConstructionsOnStartup)
            {
                _lockedConstructionsBlueprints.Add(definition);
            }

            _modulesLookup = new Dictionary<ModuleType, StageElementBlueprintSO[]>();
            ModuleType[] moduleTypes = (ModuleType[])Enum.GetValues(typeof(ModuleType));
            for (int i = 0; i < moduleTypes.Length; i++)
            {
                // Scans the whole element database once per enum value, for example 40 elements
                // times 3 module types is 120 checks, all done once at startup.
                StageElementBlueprintSO[] modules = ConstructionElementsDatabase.Elements.Where(x => x.ModuleType == moduleTypes[i]).ToArray();
                _modulesLookup.Add(moduleTypes[i], modules);
            }
        }

        public void InitializeElement()
        {
            _terrainManager = Container.GetElement<ITerrainSceneManager>();
        }

        public void SetTogglingConstructionPanel(bool p_mode)
        {
            TogglePanel = p_mode;
        }

        public float GetConstructSpeedModifier()
        {
            // With no subscribers the term is 0 and the modifier is 1; a combined result of 0.25
            // gives 1.25.
            float value = OnGetConstructSpeedModifier?.InvokeAllMembers() ?? 0;

            return 1f + value;
        }

        public void AddConstruction(IConstruction p_construction)
        {
            // Null and already-registered constructions are silently ignored, so handlers are
            // never subscribed twice; the check walks every list across all types.
            if (p_construction == null || _constructions.Any(x => x.Value.Any(y => y == p_construction)))
            {
                return;
            }

            ConstructionTypeSO type = p_construction.Blueprint.ConstructionType;
            
            _constructions[type].Add(p_construction);
            p_construction.OnStateChanged += ConstructionStateChangedHandler;

            // Upgrade relaying is subscribed only when the construction has a site.
            if (p_construction.Site != null)
            {
                p_construction.Site.OnUpgradeConstructed += ConstructionUpgradeHandler;
            }
            
            OnConstructionAdded?.Invoke(p_construction);
            
            Debug.Log($"Construction Added: <color=red>{p_construction.Blueprint.name}</color> Type: {p_construction.Blueprint.ConstructionType.ElementName}");
        }

        public void RemoveConstruction(IConstruction p_construction)
        {
            if (p_construction == null)
            {
                return;
            }

            ConstructionTypeSO type = p_construction.Blueprint.ConstructionType;
            
            // Looks in the list for the blueprint's current type. If the construction is not
            // there, nothing is unsubscribed and no event fires.
            if (_constructions[type].Remove(p_construction))
            {
                p_construction.OnStateChanged -= ConstructionStateChangedHandler;
                
                if (p_construction.Site != null)
                {
                    p_construction.Site.OnUpgradeConstructed -= ConstructionUpgradeHandler;
                }
                
                OnConstructionRemoved?.Invoke(p_construction);
                
                Debug.Log($"Construction Removed: <color=red>{p_construction.Blueprint.name}</color>");
            }
        }

        private void ConstructionStateChangedHandler(IConstruction p_construction)
        {
            // Only the Built state is relayed; every other state change is ignored.
            if (p_construction.State == ConstructionState.Built)
            {
                OnConstructionBuilt?.Invoke(p_construction);
            }
        }
        
        private void ConstructionUpgradeHandler(UpgradeConfigSO p_upgradeConfig)
        {
            OnConstructionUpgradeBuilt?.Invoke(p_upgradeConfig);
        }

        public StageElementBlueprintSO GetModuleBlueprint(ModuleType p_type, int p_index)
        {
            StageElementBlueprintSO[] collection = _modulesLookup[p_type];
            
            // Returns null for an empty array or an index at or past the end; for example, with 3
            // modules, index 2 gives the third and index 3 gives null.
            return collection != null && collection.Length > 0 && _modulesLookup[p_type].Length > p_index ? _modulesLookup[p_type][p_index] : null;
        }

        public IConstruction GetNearest(ConstructionTypeSO p_type, Vector3 p_pos, bool p_includeHeight, out float p_distance)
        {
            // Stays at float.MaxValue when there is no construction to return.
            p_distance = float.MaxValue;
            
            if (ConstructionsLookup.TryGetValue(p_type, out List<IConstruction> constructions))
            {
                // An empty list returns null and leaves p_distance at float.MaxValue.
                if (constructions == null || constructions.Count <= 0)
                {
                    return null;
                }
            
                // When height is excluded, both positions pass through ToVector2 before the
                // distance is measured.
                Func<IConstruction, float> distance = x => p_includeHeight ? Vector3.Distance(x.Transform.position, p_pos) : Vector2.Distance(x.Transform.position.ToVector2(), p_pos.ToVector2());
                // Sorts the whole list to take the first entry; OrderBy is stable, so ties go to
                // the earliest registered construction.
                IConstruction nearest = constructions.OrderBy(distance).ToArray()[0];
                p_distance = distance(nearest);
                return nearest;
            }

            return null;
        }

        public IConstruction[] GetInRange(ConstructionTypeSO p_type, Vector3 p_pos, bool p_includeHeight, float p_radius)
        {
            if (ConstructionsLookup.TryGetValue(p_type, out List<IConstruction> constructions))
            {
                // An empty list gives null, but a non-empty list with nothing in range gives an
                // empty array, so callers must handle both.
                if (constructions == null || constructions.Count <= 0)
                {
                    return null;
                }

                // The radius is inclusive: a construction exactly p_radius away is returned.
                return constructions.Where(x =>
                    p_includeHeight
                        // Full Vector3.Distance
                        ? Vector3.Distance(x.Transform.position, p_pos) <= p_radius
                        // Use 2D Vector
                        : Vector2.Distance(x.Transform.position.ToVector2(), p_pos.ToVector2()) <= p_radius
                ).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Returns a new array, so callers can iterate it while constructions are added or removed;
        /// it returns null for an unknown type or an empty list.
        /// </summary>
        public IConstruction[] GetAll(ConstructionTypeSO p_type)
        {
            if (ConstructionsLookup.TryGetValue(p_type, out List<IConstruction> constructions))
            {
                if (constructions != null && constructions.Count > 0)
                {
                    return constructions.ToArray();
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Checks every registered construction of every type and keeps the implementers assignable
        /// to T; each call builds a new list.
        /// </summary>
        public List<T> GetWithImplementer<T>() where T : IConstructionImplementer
        {
            List<T> implementers = new List<T>(64);
            foreach (List<IConstruction> constructions in ConstructionsLookup.Values)
            {
                foreach (var construction in constructions)
                {
                    if (construction.Implementer is T implementer)
                    {
                        implementers.Add(implementer);
                    }
                }
            }

            return implementers;
        }

        /// <summary>
        /// The change event fires even when the set is unchanged, such as a duplicate add or the
        /// removal of an absent blueprint.
        /// </summary>
        public void AddBlueprintToLocked(ConstructionBlueprintSO p_blueprint)
        {
            _lockedConstructionsBlueprints.Add(p_blueprint);
            
            OnChangedLockedBlueprints?.Invoke();
        }

        public void RemoveBlueprintFromLocked(ConstructionBlueprintSO p_blueprint)
        {
            _lockedConstructionsBlueprints.Remove(p_blueprint);
            
            OnChangedLockedBlueprints?.Invoke();
        }
        
        /// <summary>
        /// Stage-element blueprints are tracked in their own set; the overload is chosen by the
        /// argument's static type.
        /// </summary>
        public void AddBlueprintToLocked(StageElementBlueprintSO p_blueprint)
        {
            _lockedStageBlueprints.Add(p_blueprint);
            
            OnChangedLockedBlueprints?.Invoke();
        }

        public void RemoveBlueprintFromLocked(StageElementBlueprintSO p_blueprint)
        {
            _lockedStageBlueprints.Remove(p_blueprint);
            
            OnChangedLockedBlueprints?.Invoke();
        }

        public bool IsBlueprintLocked(ConstructionBlueprintSO p_blueprint) => _lockedConstructionsBlueprints.Contains(p_blueprint);
        public bool IsBlueprintLocked(StageElementBlueprintSO p_blueprint) => _lockedStageBlueprints.Contains(p_blueprint);
    }
}
