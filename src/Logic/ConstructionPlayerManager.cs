/*
 * Drives the player's building: it shows a preview of a blueprint, moves and rotates it each fixed
 * tick, snaps chain blueprints to nearby copies, and commits it on input. EnableElement subscribes
 * to input, large-resource carrying, interaction and equipment events, and DisableElement removes
 * the same handlers; InitializeElement must run first because those player elements are fetched
 * there. Placing state is the pair _currentPlacingBlueprint and _placingConstruction: the
 * blueprint decides InPlacingMode, and the preview object is created, moved and destroyed around
 * it. A separate mode (NONE, CONSTRUCT, DECONSTRUCT) follows hammer equipping and carrying, and it
 * filters which interactions show. Two first-time tutorial flags are saved and loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.VF.Notification.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;

using ElleLia.Core.Detection.Logic;
using ElleLia.Helpers;

namespace ElleLia.VF.Construction.Logic
{
    /// <summary>
    /// This class manage all construction logic element
    /// </summary>
    internal class ConstructionPlayerManager : LogicManager<IObjectContainer>, IConstructionPlayerManager, IInitializeElement, ISwitchableElement, IFixedTickElement, ISavableObjectManager
    {
        #region FIELDS
        /// <summary>
        /// Tunables read throughout: the raycast reach, the rotation speed, the hammer item
        /// category and the tutorial notes to show.
        /// </summary>
        private readonly ConstructionPlayerConfigSO _config;
        
        /// <summary>
        /// Scene-wide services are fetched once in the constructor with the required flag set; the
        /// player-level managers below are fetched later, in InitializeElement.
        /// </summary>
        private readonly IInputSceneManager _inputSceneManager;
        private readonly IDetectionSceneManager _detectableSceneManager;
        private readonly INotificationSceneManager _notifications;
        private readonly ICoroutinesSceneManager _coroutines;
        private readonly TutorialNotesSceneManager _tutorialNotesManager;
        
        private IInteractionPlayerManager _playerInteraction;
        private ILargeResourceObjectManager _playerLargeResource;
        private IEquipmentPlayerManager _playerEq;
        /// <summary>
        /// The live preview object, non-null while a preview exists. Once placed it is handed off
        /// by setting this to null without destroying it, so the built object stays in the scene.
        /// </summary>
        private ConstructionObjectManager _placingConstruction;
        
        /// <summary>
        /// Non-null only while placing; InPlacingMode is derived from this field rather than from
        /// the preview object.
        /// </summary>
        private ConstructionBlueprintSO _currentPlacingBlueprint;
        /// <summary>
        /// Holds the mode from before the last actual change; HandleEqChange uses it to restore the
        /// mode when the hammer comes back into hand.
        /// </summary>
        private PlayerConstructionMode _prevMode;
        private PlayerConstructionMode _currentMode;
        
        private bool _hasEquipHammer;
        
        /// <summary>
        /// Target yaw of the preview in degrees, accumulated without wrapping; each tick the
        /// preview is turned to match it.
        /// </summary>
        private float _currentConstructionRot;
        
        /// <summary>
        /// Each of these flags lets its tutorial note appear once; both go through Save and Load so
        /// the note is not shown again after loading.
        /// </summary>
        private bool _firstTimePlacing = true;
        private bool _firstTimeWithHammerInHand = true;
        #endregion
        
        #region PROPERTIES
        /// <inheritdoc cref="ISavableObjectManager.SaveRegisterID"/>
        public string SaveRegisterID => "c09f8b79-358b-4555-a355-af31831495c5";
        /// <inheritdoc cref="ISavableObjectManager.CanSaveObject"/>
        public bool CanSaveObject => true;
        public Vector3 PlacePos { get; private set; }
        public ConstructionPlayerConfigSO Config => _config;
        public ConstructionBlueprintSO CurrentPlacingBlueprint => _currentPlacingBlueprint;
        public ConstructionObjectManager CurrentPlacingConstruction => _placingConstruction;

        public bool InPlacingMode => _currentPlacingBlueprint != null;
        public bool HasEquipHammer => _hasEquipHammer;

        public PlayerConstructionMode CurrentMode => _currentMode;
        public PlayerConstructionMode PrevMode => _prevMode;
        #endregion

        #region EVENTS
        public event Action OnBeginPlacing;
        public event Action OnFinishPlacing;
        public event Action OnRotateConstruction;
        public event Action OnModeChange;
        public event Action<float> OnChangeConstructionHeight;
        /// <summary>
        /// Raised each fixed tick while placing, with the candidate position; if the combined
        /// result is false, the preview is not moved that tick.
        /// </summary>
        public event BoolDelegate<Vector3> OnTickPlacing;
        #endregion

        #region INIT
        public ConstructionPlayerManager(IObjectContainer p_container, ConstructionPlayerConfigSO p_config) : base(p_container)
        {
            _config = p_config;
            
            _coroutines = base.Container.Scene.GetElement<ICoroutinesSceneManager>(true);
            _inputSceneManager = base.Container.Scene.GetElement<IInputSceneManager>(true);
            _detectableSceneManager = base.Container.Scene.GetElement<IDetectionSceneManager>(true);
            _notifications = base.Container.Scene.GetElement<INotificationSceneManager>(true);
            _tutorialNotesManager = base.Container.Scene.GetElement<TutorialNotesSceneManager>(true);
        }

        /// <inheritdoc cref="IContainerElement.InitializeElement()"/>
        public void InitializeElement()
        {
            // These player-level elements must be resolved here before EnableElement runs, because
            // that method subscribes to their events.
            _playerInteraction = this.Container.GetElement<IInteractionPlayerManager>(true);
            _playerLargeResource = base.Container.GetElement<ILargeResourceObjectManager>(true);
            _playerEq = Container.GetElement<IEquipmentPlayerManager>(true);
        }

        /// <inheritdoc cref="ISwitchableElement.EnableElement()"/>
        public void EnableElement()
        {
            // Each subscription here is mirrored by an unsubscription in DisableElement; adding a
            // new one means removing it there too.
            _inputSceneManager.GameplayInputLayout.ConstructionPlace.OnPerformed += HandlePlaceCommand;
            _inputSceneManager.GameplayInputLayout.ConstructionCancel.OnPerformed += HandleCancelCommand;
            _inputSceneManager.GameplayInputLayout.MouseScroll.OnPerformed += HandlerMouseScroll;
            _inputSceneManager.GameplayInputLayout.ToggleConstructMode.OnPerformed += HandleToggleConstructMode;
            
            _playerLargeResource.OnStartCarrying += HandleStartLargeResourceCarrying;
            _playerLargeResource.OnEndCarrying += HandleEndLargeResourceCarrying;
            
            _playerInteraction.CanInteract += CanInteract;
            _playerInteraction.OnCanShowInteraction += CanShowInteractionHandler;
            
            _playerEq.OnEquipped += EquipHandle;
            _playerEq.OnUnequipped += UnequipHandle;
        }

        /// <inheritdoc cref="ISwitchableElement.DisableElement()"/>
        public void DisableElement()
        {
            _inputSceneManager.GameplayInputLayout.ConstructionPlace.OnPerformed -= HandlePlaceCommand;
            _inputSceneManager.GameplayInputLayout.ConstructionCancel.OnPerformed -= HandleCancelCommand;
            _inputSceneManager.GameplayInputLayout.MouseScroll.OnPerformed -= HandlerMouseScroll;
            _inputSceneManager.GameplayInputLayout.ToggleConstructMode.OnPerformed -= HandleToggleConstructMode;
            
            _playerLargeResource.OnStartCarrying -= HandleStartLargeResourceCarrying;
            _playerLargeResource.OnEndCarrying -= HandleEndLargeResourceCarrying;
            
            _playerInteraction.CanInteract -= CanInteract;
            _playerInteraction.OnCanShowInteraction -= CanShowInteractionHandler;
            
            _playerEq.OnEquipped -= EquipHandle;
            _playerEq.OnUnequipped -= UnequipHandle;
        }

        /// <inheritdoc cref="IFixedTickElement.FixedTickElement()"/>
        public void FixedTickElement()
        {
            // Runs on the physics tick, so the Time.fixedDeltaTime used for rotation matches the
            // call rate.
            TickPlacingMode();
        }
        #endregion

        #region PUBLIC METHODS
        public void EnterPlacingMode(ConstructionBlueprintSO p_blueprint)
        {
            // A second call while placing is ignored, so the current preview and blueprint are
            // kept.
            if (InPlacingMode) { return; }

            if (_firstTimePlacing)
            {
                _firstTimePlacing = false;
                _tutorialNotesManager.CreateNote(_config.RotateTutorialNote);
            }

            _currentPlacingBlueprint = p_blueprint;
            // The blueprint must be set first, because SetupVisualization instantiates its prefab.
            SetupVisualization();

            OnBeginPlacing?.Invoke();
            // The preview starts at the player's heading, in degrees.
            _currentConstructionRot = base.Container.GameObject.transform.eulerAngles.y;

            // Placing always puts the mode in CONSTRUCT; if the mode is already CONSTRUCT, no
            // event is raised.
            ChangeConstructMode(PlayerConstructionMode.CONSTRUCT);
        }

        public void ExitPlacingMode()
        {
            if (InPlacingMode)
            {
                // The preview is destroyed only while placing; the rotation reset and the mode
                // update below run on every call.
                DestroyConstructionPrefab();
                _currentPlacingBlueprint = null;
                OnFinishPlacing?.Invoke();
            }
            
            _currentConstructionRot = 0;
            // Recomputes the mode from the item in hand, so leaving placement without a hammer
            // drops the mode to NONE.
            HandleEqChange();
        }

        public bool ChangeModuleForSelectedElement(ElleLia.VF.Construction.Data.StageElementBlueprintSO p_newModuleBlueprint)
        {
            // Module swaps are refused while a preview is active or when the new module is not
            // modular.
            if (InPlacingMode || !p_newModuleBlueprint.IsModular) { return false; }

            if (_playerInteraction.SelectedInteractable is IConstructionSite site)
            {
                // The element is found from the interaction's current hit, so the swap applies to
                // the stage element the player is pointing at.
                ConstructionStageElement constructionStageElement = site.GetElementFromHit(_playerInteraction.CurrentHit);
                return site.TryChangeModule(base.Container, constructionStageElement.StageIndex, constructionStageElement.Index, p_newModuleBlueprint);
            }

            return false;
        }
        #endregion

        #region PRIVATE METHODS
        private void TickPlacingMode()
        {
            if (!InPlacingMode) { return; }

            Vector3 constructionPos = GetConstructionPosition();
            // A listener can veto movement for this tick; with no listeners the check is skipped.
            if (OnTickPlacing != null && !OnTickPlacing.InvokeAllMembers(BoolDelegateOperation.NEGATIVE_ALL_RESULTS, constructionPos))
            { return; }
            
            // Chain blueprints try to snap first. When a snap succeeds, the preview is already
            // positioned and rotated, so the free movement and rotation below are skipped.
            if (this._currentPlacingBlueprint.ChainConstructing)
            { if(!TickChainPlacingMode(constructionPos)) { return; } }

            // Only x and z follow the aim point; the preview keeps its current height.
            _placingConstruction.Transform.position = new Vector3(constructionPos.x, _placingConstruction.Transform.position.y, constructionPos.z);

            float rot = _inputSceneManager.GameplayInputLayout.ConstructionRotate.Value;
            // An input value of 1, with fixedDeltaTime 0.02 and speed 0.5, adds 1 × 0.02 × 360 ×
            // 0.5 = 3.6 degrees this tick; a speed of 1 gives one full turn per second at full
            // input.
            _currentConstructionRot += rot * Time.fixedDeltaTime * 360 * _config.ConstructionRotationSpeed;
            
            // Turning by the difference from the current local yaw sets the yaw to the accumulated
            // angle, modulo 360, even when the stored angle has grown past 360.
            float deltaRot = _currentConstructionRot - _placingConstruction.Transform.localEulerAngles.y;
            _placingConstruction.Transform.Rotate(Vector3.up, deltaRot, Space.Self);

            // The visualizer and site children are reset to zero local rotation, so they follow
            // only the root's rotation.
            _placingConstruction.VisualizerReferences.VisualizerGO.transform.localEulerAngles = Vector3.zero;
            if (!_placingConstruction.Blueprint.InstantConstruction)
            { _placingConstruction.Site.References.SiteGO.transform.localEulerAngles = Vector3.zero; }
            
            if(rot != 0) { OnRotateConstruction?.Invoke(); }
        }

        private bool TickChainPlacingMode(Vector3 p_origin)
        {
            // An empty snap-group list on the preview means no snapping; returning true lets
            // normal placement continue.
            if(_placingConstruction.SnapGroups?.Length == 0) { return true; }
            
            // Only constructions detected within 3 units of the preview are candidates.
            List<IConstruction> constructions = _detectableSceneManager.GetAllDetectablesOfTypeInRange<IConstruction>(_placingConstruction.Transform, 3);
            if (constructions.Count <= 0) { return true; }

            // The index is -1 when no candidate uses the same blueprint, so chain snapping only
            // links copies of the current blueprint.
            int constructionIndex = GetClosestConstruction(p_origin, constructions);
            if(constructionIndex <= -1) { return true; }
            
            IConstruction closestConstruction = constructions[constructionIndex];
            if(closestConstruction.SnapGroups.Length == 0) { return true; }
            
            int closestConstructionSnapGroupIndex = GetClosestConstructionSnapGroup(p_origin, closestConstruction);
            if(closestConstructionSnapGroupIndex <= -1) { return true; }

            ConstructionSnapGroup closestConstructionSnapGroup = closestConstruction.SnapGroups[closestConstructionSnapGroupIndex];
            // The preview's group is taken mirrored from the end: with 4 groups, a closest group
            // at index 0 pairs with the preview's group 3, and index 1 pairs with group 2.
            ConstructionSnapGroup placingConstructionSnapGroup = _placingConstruction.SnapGroups[_placingConstruction.SnapGroups.Length - closestConstructionSnapGroupIndex - 1];
            
            // Snapping gives up when the chosen group is more than 3 units from the aim point.
            if (Vector3.Distance(closestConstructionSnapGroup.Transform.position, p_origin) > 3) { return true; }
            
            // The aim point in the group's local space decides the side: the larger of |x| and |z|
            // picks the axis, and its sign picks the side. For relative (2, 0, 0.5), |x| wins and
            // x > 0, so LeftSide is used.
            Vector3 relative = closestConstructionSnapGroup.Transform.InverseTransformPoint(p_origin);
            Transform target = null;

            // The comparison is strict, so ties go to the z branch; inside this branch |x| > |z| ≥
            // 0, so x is never zero.
            if (Mathf.Abs(relative.x) > Mathf.Abs(relative.z))
            {
                switch (relative.x)
                {
                    case > 0:
                    {
                        if(closestConstructionSnapGroup.LeftSide == null) { return true; }
                        target = closestConstructionSnapGroup.LeftSide;
                        break;
                    }
                    case < 0:
                    {
                        if(closestConstructionSnapGroup.RightSide == null) { return true; }
                        target = closestConstructionSnapGroup.RightSide;
                        break;
                    }
                }
            }
            else
            {
                switch (relative.z)
                {
                    // Negative z selects FrontSide and positive z selects BackSide; a side that is
                    // not set cancels the snap.
                    case < 0:
                    {
                        if(closestConstructionSnapGroup.FrontSide == null) { return true; }
                        target = closestConstructionSnapGroup.FrontSide;
                        break;
                    }
                    
                    case > 0:
                    {
                        if(closestConstructionSnapGroup.BackSide == null) { return true; }
                        target = closestConstructionSnapGroup.BackSide;
                        break;
                    }
                }
            }

            // The offset from the preview's snap group to its root is measured before the move and
            // then added to the neighbour's group position.
            Vector3 positionOffset = _placingConstruction.Transform.position - placingConstructionSnapGroup.Transform.position;
            
            // Rotation is copied from the chosen side transform, replacing the player's rotation
            // input.
            _placingConstruction.Transform.SetPositionAndRotation(closestConstructionSnapGroup.Transform.position + positionOffset, target.rotation);
            
            // Returning false tells TickPlacingMode that the preview is already positioned.
            return false;
        }

        /// <summary>
        /// Scans linearly for the nearest construction of the current blueprint by root position;
        /// other blueprints are skipped, and -1 means no match.
        /// </summary>
        private int GetClosestConstruction(Vector3 p_origin, List<IConstruction> p_constructions)
        {
            float minDistance = Single.MaxValue;
            int index = -1;

            for (int i = 0; i < p_constructions.Count; i++)
            {
                if(p_constructions[i].Blueprint != _currentPlacingBlueprint) { continue; }
                Vector3 constructionPos = p_constructions[i].Container.GameObject.transform.position;
                float distance = Vector3.Distance(p_origin, constructionPos);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    index = i;
                }
            }

            return index;
        }
        
        /// <summary>
        /// Finds the nearest snap group by world position; the result is -1 only for an empty
        /// array.
        /// </summary>
        private int GetClosestConstructionSnapGroup(Vector3 p_origin, IConstruction p_construction)
        {
            float minDistance = Single.MaxValue;
            int index = -1;

            for (int i = 0; i < p_construction.SnapGroups.Length; i++)
            {
                Vector3 snapPointPos = p_construction.SnapGroups[i].Transform.position;
                float distance = Vector3.Distance(p_origin, snapPointPos);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    index = i;
                }
            }

            return index;
        }
        
        private void SetupVisualization()
        {
            // Any previous preview is destroyed first, so only one preview exists at a time.
            DestroyConstructionPrefab();
            
            // The prefab is spawned at the aim point, and its ObjectContainer is read through the
            // ObjectInstaller component; the ConstructionObjectManager is required on it.
            IObjectContainer container = base.Container.Scene.InstantiatePrefab(_currentPlacingBlueprint.Prefab ,GetConstructionPosition(), Quaternion.identity, null).GetComponent<ObjectInstaller>().ObjectContainer;
            _placingConstruction = container.GetElement<ConstructionObjectManager>(true);
            // The preview is unparented while keeping its world position.
            _placingConstruction.Transform.SetParent(null, true);
            // The built look (instant) or the site (staged) is hidden, so only the visualizer
            // shows during placing.
            if (_placingConstruction.Blueprint.InstantConstruction)
            { _placingConstruction.InstantConstructionGo?.SetActive(false); }
            else
            { _placingConstruction.Site.SetSiteVisibility(false); }
            
            _placingConstruction.SetState(ConstructionState.Visualizer);
            
            // Faces the player horizontally by using the preview's own height as the target y. The
            // first placing tick then replaces this yaw with _currentConstructionRot, unless a
            // snap takes over.
            Vector3 rotTarget = new Vector3(Container.GameObject.transform.position.x, _placingConstruction.Transform.position.y, Container.GameObject.transform.position.z);
            _placingConstruction.Transform.LookAt(rotTarget);
        }
        
        private void DestroyConstructionPrefab()
        {
            if (_placingConstruction != null)
            {
                _placingConstruction.SetState(ConstructionState.None);
                UnityEngine.Object.Destroy(_placingConstruction.GameObject);
            }

            // The reference is cleared even when it was already null.
            _placingConstruction = null;
        }
        
        private void PlaceConstruction()
        {
            // The warning is printed for instant blueprints whose HAS_MATERIALS flag is not set,
            // whether or not placing then succeeds.
            if (_placingConstruction != null && _placingConstruction.Blueprint.InstantConstruction &&
                !_placingConstruction.PassedBuildConditions.HasFlag(ConstructionBuildCondition.HAS_MATERIALS))
            {
                _notifications.Print(new WarningNotification($"missing_materials", "UI"));
            }

            // The placing checks come after the warning; a repeated input after exit, with no
            // preview left, does nothing.
            if (!InPlacingMode || !_placingConstruction.CanBePlaced) { return; }

            if (_placingConstruction.Blueprint.InstantConstruction)
            {
                // For instant blueprints, the requirements are removed from the inventory here;
                // Site is set before Built, so both transitions run.
                if (CanPlaceInstantConstruction())
                {
                    _placingConstruction.DisableObjectsFromInside();
                    _placingConstruction.InstantConstructionGo?.SetActive(true);

                    _placingConstruction.SetState(ConstructionState.Site);
                    _placingConstruction.SetState(ConstructionState.Built);
                }
                // Without the requirements the preview stays and placing goes on.
                else
                { return; }
            }
            else
            {
                // Staged blueprints become a visible, set-up site and wait in the Site state.
                _placingConstruction.DisableObjectsFromInside();
                _placingConstruction.Site.SetSiteVisibility(true);
                _placingConstruction.Site.SetupSite();
                _placingConstruction.SetState(ConstructionState.Site);
            }
            
            // The blueprint is read before the references are cleared.
            ConstructionBlueprintSO blueprint = _placingConstruction.Blueprint;

            // Clearing the preview reference before a possible chain restart keeps
            // SetupVisualization from destroying the object just placed, which now stays in the
            // scene on its own.
            _placingConstruction = null;
            _currentPlacingBlueprint = null;
            
            // Chain blueprints start a new preview at once, so listeners get OnBeginPlacing before
            // this OnFinishPlacing, and InPlacingMode is already true when it fires.
            if (blueprint.ChainConstructing) { EnterPlacingMode(blueprint); }
            
            OnFinishPlacing?.Invoke();
            // Forces CONSTRUCT when the new chain preview is instant; otherwise it recomputes the
            // mode from the item in hand.
            HandleEqChange();
        }

        private bool CanPlaceInstantConstruction()
        {
            // Null or empty requirements allow placement without touching the inventory. Otherwise
            // the items are consumed only if Remove succeeds, and a failure blocks placement.
            if (CurrentPlacingBlueprint.InstantConstructionRequirements is { Length: > 0 })
            {
                if (!_playerEq.Inventory.Remove(CurrentPlacingBlueprint.InstantConstructionRequirements))
                { return false; }
            }
            return true;
        }

        private Vector3 GetConstructionPosition()
        {
            Vector3 res;
            // First try: an aim ray from the camera against the Terrain layer, limited to
            // PlaceBuildingRaycastDistance. The hit must also lie within that distance of the
            // player, because the ray starts at the camera.
            if (Physics.Raycast(Camera.main.transform.position,
                    Camera.main.transform.forward,
                    out RaycastHit raycastHit,
                    _config.PlaceBuildingRaycastDistance,
                    LayerMask.GetMask("Terrain")) &&
                Vector3.Distance(Container.GameObject.transform.position, raycastHit.point) <= _config.PlaceBuildingRaycastDistance)
            { res = raycastHit.point; }
            else
            {
                // Fallback: a point 1.01 times the reach ahead along the player's forward,
                // starting from the camera; with a reach of 10, that is 10.1 units. A downward ray
                // finds the ground beneath it; if there is none, that point itself is used.
                Vector3 origin = Camera.main.transform.position + Container.GameObject.transform.forward * (_config.PlaceBuildingRaycastDistance * 1.01f);
                res = Physics.Raycast(origin, Vector3.down , out raycastHit, 999, LayerMask.GetMask("Terrain")) ? raycastHit.point : origin;
            }
            return res;
        }
        
        /// <summary>
        /// PrevMode keeps the mode held before an actual change.
        /// </summary>
        private void ChangeConstructMode(PlayerConstructionMode p_mode)
        {
            // OnModeChange also fires only on an actual change.
            if(_currentMode == p_mode) { return; }
            _prevMode = _currentMode;
            _currentMode = p_mode;

            OnModeChange?.Invoke();
        }
        #endregion

        #region HANDLERS
        private void HandleCancelCommand()
        {
            if (InPlacingMode)
            { ExitPlacingMode(); }
        }
        
        private void HandlePlaceCommand()
        {
            // Placing is deferred to the end of the frame through a coroutine; PlaceConstruction
            // checks InPlacingMode again because a cancel can happen in between.
            if (InPlacingMode)
            { _coroutines.StartCoroutine(LateHandlePlaceRoutine(), this); }
        }
        
        private void HandleToggleConstructMode()
        {
            ToolItem heldItem = _playerEq.GetItemInHand<ToolItem>();
            
            // Only a tool whose category matches the hammer category can toggle the mode.
            if(heldItem == null || heldItem.ItemCategory != _config.HammerItemCategory) { return; }

            // CONSTRUCT goes to DECONSTRUCT; NONE or DECONSTRUCT goes to CONSTRUCT.
            PlayerConstructionMode newMode = _currentMode == PlayerConstructionMode.CONSTRUCT ? PlayerConstructionMode.DECONSTRUCT : PlayerConstructionMode.CONSTRUCT;
            ChangeConstructMode(newMode);
        }
        
        private IEnumerator LateHandlePlaceRoutine()
        {
            yield return new WaitForEndOfFrame();
            PlaceConstruction();
        }

        private void EquipHandle(EquipmentSlot p_slot)
        { HandleEqChange(); }
        
        private void UnequipHandle(EquipmentSlot p_slot, Item p_item)
        { HandleEqChange(); }
        
        private void HandleEqChange()
        {
            ToolItem heldItem = _playerEq.GetItemInHand<ToolItem>();
            _hasEquipHammer = heldItem != null && heldItem.ItemCategory == _config.HammerItemCategory;

            if (_hasEquipHammer && _firstTimeWithHammerInHand)
            {
                _firstTimeWithHammerInHand = false;
                _tutorialNotesManager.CreateNote(_config.ToggleConstructionModeNode);
            }
            
            // The radial note is enabled or disabled on every equipment change to match what is in
            // hand.
            if (_hasEquipHammer)
            { _tutorialNotesManager.EnableSpecialNote(_config.HammerRadialNote); }
            else
            { _tutorialNotesManager.DisableSpecialNote(_config.HammerRadialNote); }

            if (_placingConstruction != null)
            {
                // An instant preview always holds CONSTRUCT, whatever is in hand, and the rest of
                // the mode logic is skipped.
                if (_placingConstruction.Blueprint.InstantConstruction)
                {
                    ChangeConstructMode(PlayerConstructionMode.CONSTRUCT);
                    return;
                }
            }
            
            // Example: in DECONSTRUCT, unequipping the hammer gives NONE with PrevMode
            // DECONSTRUCT; equipping it again restores DECONSTRUCT. If PrevMode is NONE, CONSTRUCT
            // is used instead.
            if (_currentMode == PlayerConstructionMode.NONE)
            {
                if (_hasEquipHammer)
                {
                    if(_prevMode == PlayerConstructionMode.NONE) { _prevMode = PlayerConstructionMode.CONSTRUCT; }
                    ChangeConstructMode(_prevMode);
                }
            }
            else
            {
                if (!_hasEquipHammer)
                {
                    ChangeConstructMode(PlayerConstructionMode.NONE);
                }
            }
        }

        private bool CanShowInteractionHandler(InteractionDefinitionSO p_definition)
        {
            // In DECONSTRUCT, only the definition with this one element ID is shown; in the other
            // modes every interaction shows.
            if (_currentMode == PlayerConstructionMode.DECONSTRUCT)
            { return p_definition.ElementID.Value == 458785; }
            return true;
        }
        
        private void HandleStartLargeResourceCarrying()
        {
            // Carrying a large resource sets CONSTRUCT, whether or not a hammer is in hand.
            ChangeConstructMode(PlayerConstructionMode.CONSTRUCT);
        }
        
        private void HandleEndLargeResourceCarrying()
        {
            // Dropping to NONE first stores the old mode in PrevMode; HandleEqChange then restores
            // it if a hammer is in hand.
            ChangeConstructMode(PlayerConstructionMode.NONE);
            HandleEqChange();
        }
        
        /// <summary>
        /// Blocks all player interaction while a preview is active.
        /// </summary>
        private bool CanInteract()
        { return !InPlacingMode; }

        /// <summary>
        /// The scroll value is only forwarded; this class does not apply the height itself.
        /// </summary>
        private void HandlerMouseScroll(float p_value)
        { OnChangeConstructionHeight?.Invoke(p_value); }
        #endregion

        #region SAVE
        /// <summary> This method save the status of this object </summary>
        public void Save(ISaveRegisterController p_register)
        {
            // Keys 0 and 1 must match the ones read in Load.
            p_register.SetValue<bool>(0u, _firstTimePlacing, true);
            p_register.SetValue<bool>(1u, _firstTimeWithHammerInHand, true);
        }
      
        /// <summary> This method load the status of this object </summary>
        public void Load(ILoadRegisterController p_register)
        {
            _firstTimePlacing = p_register.GetValue<bool>(0u, true);
            _firstTimeWithHammerInHand = p_register.GetValue<bool>(1u, true);
        }
        #endregion
    }
}
