/*
 * Tracks which construction blueprints have been built and unlocks an achievement once every
 * blueprint in a configured set is built. Each built event from the scene manager adds that
 * construction's blueprint to a set, then checks the set against the required array. The set is
 * saved as element IDs and rebuilt from them on load. Initialize must run before AttachEvents,
 * because the scene manager reference is fetched in Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Achievements.Logic;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    internal class BuildConstructionsAchievementController : AchievementController
    {
        /// <summary>
        /// A hash set, so building the same blueprint twice, or building one that was already
        /// loaded, keeps a single entry.
        /// </summary>
        private readonly HashSet<ConstructionBlueprintSO> _builtConstructions = new HashSet<ConstructionBlueprintSO>();
        /// <summary>
        /// The required blueprints. If this array is empty, the condition is already met, so the
        /// first built construction unlocks the achievement.
        /// </summary>
        private readonly ConstructionBlueprintSO[] _constructionBlueprints;

        private IConstructionSceneManager _constructionSceneManager;


        public BuildConstructionsAchievementController(AchievementControllerArgs p_args, ConstructionBlueprintSO[] p_constructionBlueprints) : base(p_args)
        {
            _constructionBlueprints = p_constructionBlueprints;
        }

        public override void Initialize()
        {
            _constructionSceneManager = Container.GetElement<IConstructionSceneManager>();
        }

        public override void Dispose() { }

        public override void AttachEvents()
        {
            _constructionSceneManager.OnConstructionBuilt += ConstructionBuiltHandler;
        }

        public override void DetachEvents()
        {
            _constructionSceneManager.OnConstructionBuilt -= ConstructionBuiltHandler;
        }


        public override string GetSaveRegisterID()
        {
            return "03e6d5c5-2b62-4984-9163-eaf556eb559f";
        }


        /// <summary>
        /// Writes the built set to slot 0 as an array of element IDs, which Load reads back from
        /// the same slot.
        /// </summary>
        public override void Save(ISaveRegisterController p_register)
        {
            p_register.SetValue(0, _builtConstructions.Select(x => x.ElementID).ToArray());
        }

        /// <summary>
        /// Turns the saved IDs back into blueprints through the database. An ID with no matching
        /// blueprint is logged and skipped, so the others still load. Load does not check the
        /// condition itself; only a later built event can unlock the achievement.
        /// </summary>
        public override void Load(ILoadRegisterController p_register)
        {
            var databaseSO = Container.Project.Databases.GetElement<ConstructionBlueprintsDatabaseSO>();
            var constructionIDs = p_register.GetValue<UintID[]>(0);
            foreach (var constructionID in constructionIDs)
            {
                var construction = databaseSO.GetElementByID(constructionID, false);

                if (construction == null)
                {
                    Debug.LogError($"Failed to load construction blueprint with ID {constructionID}!");
                    continue;
                }

                _builtConstructions.Add(construction);
            }
        }


        /// <summary>
        /// The blueprint is recorded before the check, so the construction that completes the set
        /// is the one that triggers Unlock.
        /// </summary>
        private void ConstructionBuiltHandler(IConstruction p_construction)
        {
            _builtConstructions.Add(p_construction.Blueprint);
            if (IsConditionMet())
            {
                Unlock();
            }
        }

        /// <summary>
        /// Stops at the first required blueprint that has not been built. For example, with
        /// required {A, B} and built {A} it returns false; once B is built it returns true.
        /// </summary>
        private bool IsConditionMet()
        {
            foreach (var constructionBlueprint in _constructionBlueprints)
            {
                if (!_builtConstructions.Contains(constructionBlueprint))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
