/*
 * Checks each placing tick whether a construction may be built here: inside the allowed area, not
 * overlapping other triggers, and with the needed materials in the player's inventory for
 * instant-build blueprints. Results are kept as flags in _buildConditions and read through
 * GetBuildConditions.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Items.Inventory.Logic;

namespace ElleLia.VF.Construction.Logic
{
    internal class RequirementsController
    {
        private readonly ConstructionBlueprintSO _blueprint;
        private readonly VisualizerController _visualizerController;
        private readonly ConstructionSceneManager _sceneManager;
        private readonly IInventoryObjectManager _playerInventory;
        /// <summary>
        /// Holds the enum's default value until the first TickPlacing.
        /// </summary>
        private ConstructionBuildCondition _buildConditions;

        #region Constructor

        public RequirementsController(IObjectContainer p_container, ConstructionObjectManager p_construction, VisualizerController p_visualizerController, ConstructionBlueprintSO p_blueprint)
        {
            _blueprint = p_blueprint;
            _visualizerController = p_visualizerController;
            _sceneManager = p_container.Scene.GetElement<ConstructionSceneManager>();
            // The player's inventory is looked up only when construction is not forced and an
            // instant-construction object is set; otherwise it stays null, and it is also null
            // when no player exists.
            if (!p_construction.ForceConstruct && p_construction.InstantConstructionGo)
            {
                _playerInventory = p_container.Scene.Project.Player?.GetElement<IInventoryObjectManager>();
            }
        }

        #endregion

        #region Public - Methods

        public void TickPlacing()
        {
            // Each check sets its own flag and clears it on failure, so a failure from an earlier
            // tick does not stick and the other bits are left alone.
            CheckAreaCondition();
            CheckOverlappingCondition();
            CheckItemsCondition();
        }

        public ConstructionBuildCondition GetBuildConditions()
        {
            return _buildConditions;
        }

        #endregion
        #region Private - Methods
        private void CheckAreaCondition()
        {
            _buildConditions |= ConstructionBuildCondition.IN_AREA;
            // With construction areas off in the scene config, or not checked by this blueprint,
            // the area condition always passes.
            if (!_sceneManager.Config.UseConstructionArea || !_blueprint.CheckConstructionArea)
                return;
            if (!_visualizerController.IsAllTriggerInArea())
            {
                _buildConditions &= ~ConstructionBuildCondition.IN_AREA;
            }
        }
        private void CheckOverlappingCondition()
        {
            _buildConditions |= ConstructionBuildCondition.NON_OVERLAPPING;
            if (_visualizerController.IsAnyTriggerInOverlapping())
            {
                _buildConditions &= ~ConstructionBuildCondition.NON_OVERLAPPING;
            }
        }

        private void CheckItemsCondition()
        {
            _buildConditions |= ConstructionBuildCondition.HAS_MATERIALS;
            // Materials are only checked for instant-build blueprints and are skipped when any of
            // the three fast-construction cheat flags is on.
            if (!_blueprint.InstantConstruction || _sceneManager.Cheat_FastConstruction || _sceneManager.Cheat_SuperFastConstruction || _sceneManager.Cheat_SuperSuperFastConstruction)
            {
                return;
            }
            if (!_playerInventory.HasItems(_blueprint.InstantConstructionRequirements))
            {
                _buildConditions &= ~ConstructionBuildCondition.HAS_MATERIALS;
            }
        }
        #endregion
    }
}
