using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.Core.Detection.Logic;
using ElleLia.Core.Extensions;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Compass.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Terrain.Logic;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ElleLia.VF.Construction.Logic
{
    public partial class ConstructionObjectManager : LogicManager<IObjectContainer>, IConstruction
    {
        /// <summary>
        /// Blueprint holding all the data about the construction.
        /// </summary>
        public ConstructionBlueprintSO Blueprint { get; }
        public IConstructionSite Site { get; private set; }
        public IConstructionImplementer Implementer { get; private set; }
        public ConstructionState State { get; private set; }

        public string InteractableName => Blueprint.Name;
        public bool CanBeSelected { get; internal set; }
        public InteractionDefinitionSO InteractionDefinition { get; }

        [CanBeNull]
        public GameObject InstantConstructionGo { get; }
        [CanBeNull]
        public ConstructionSnapGroup[] SnapGroups { get; }
        [CanBeNull] 
        public NavigationObject NavigationObject { get; }
        
        public bool ForceConstruct { get; }
        
        /// <summary>
        /// Checks whether or not the object can be placed in the world - whether or not it passed ALL the build conditions.
        /// </summary>
        public bool CanBePlaced => _passedBuildConditions == ConstructionBuildCondition.ALL;
        public ConstructionBuildCondition PassedBuildConditions => _passedBuildConditions;
        public ConstructionVisualizerReferences VisualizerReferences => _visualizerReferences;

        public GameObject GameObject => Container.GameObject;
        public Transform Transform => GameObject.transform;
        public Transform DetectableTransform => Transform;

        /// <summary>
        /// Event to subscribe to when interacting with state. Triggers every time the state of the
        /// construction changes.
        /// </summary>
        public event Action<IConstruction> OnStateChanged;

        public event Action OnInteractableUpdate; 

        // Managers
        private readonly ISaveProjectManager _saveProjectManager;
        private readonly ITerrainSceneManager _terrainManager;
        private readonly IConstructionSceneManager _constructionSceneManager;
        private readonly IDetectionSceneManager _detectionManager;

        // References
        private readonly ConstructionVisualizerReferences _visualizerReferences;
        private ConstructionBuildCondition _passedBuildConditions;
        private ConstructionBuildCondition _prevPassedConditions;
        private bool _addedToDetection;

        // Controllers
        private readonly VisualizerController _visualizerController;
        private readonly FoundationController _foundationController;
        private readonly RequirementsController _requirementsController;
        private readonly SiteObjectsController _siteObjectsController;
        private DeconstructionController _deconstructionController;
        private readonly List<IConstructUpgradeListener> _upgradeListeners = new List<IConstructUpgradeListener>(64);

        internal DeconstructionController DeconstructionController => _deconstructionController;
        internal FoundationController Debug_FoundationController => _foundationController;
        internal ConstructionBuildCondition Debug_PassedBuildConditions => _passedBuildConditions;

        public string SaveRegisterID => "5efaba96-aada-478d-bf22-069c47569af6";
        public bool CanSaveObject => State != ConstructionState.Visualizer;

        // Covered gameobjects for disable / enable logic
        private List<GameObject> _coveredGameObjects; 

        /// <summary>
        /// Controllers are created here, but the deconstruction controller waits for
        /// InitializeElement because it may need container elements that only exist after every
        /// element is constructed.
        /// </summary>
        public ConstructionObjectManager(IObjectContainer p_container, ConstructionBlueprintSO p_blueprint,
            ConstructionVisualizerReferences p_visualizerReferences, GameObject p_instantConstructionGo, ConstructionSnapGroup[] p_snapGroups, bool p_forceConstruct)
            : base(p_container)
        {
            InstantConstructionGo = p_instantConstructionGo;
            SnapGroups = p_snapGroups;
            ForceConstruct = p_forceConstruct;
            
            Blueprint = p_blueprint;
            _visualizerReferences = p_visualizerReferences;

            NavigationObject = Container.GameObject.GetComponentInChildren<NavigationObject>();

            // Managers
            _constructionSceneManager = Container.Scene.GetElement<IConstructionSceneManager>();
            _saveProjectManager = Container.Scene.Project.GetElement<ISaveProjectManager>();
            _detectionManager = Container.Scene.GetElement<IDetectionSceneManager>();
            _terrainManager = Container.Scene.GetElement<ITerrainSceneManager>();
            
            InteractionDefinition = Container.Scene.Project.Databases.GetDatabaseElement<InteractionDefinitionSO>(458785u);

            // Controllers
            _visualizerController = new VisualizerController(this, _constructionSceneManager.Config);
            _foundationController = new FoundationController(Container, this);
            _requirementsController = new RequirementsController(Container, this, _visualizerController, p_blueprint);
            _siteObjectsController = new SiteObjectsController(Container, this);

            // Starting from None keeps the visualizer shown and any navigation point off until
            // placement begins.
            SetState(ConstructionState.None);
        }

        //
        // --- CONTROLLING LIFECYCLE ---
        //

        public void InitializeElement()
        {
            // Created before auto placement and force construction so that the Refresh at the end
            // of this method, and later interactions, always have a controller.
            _deconstructionController = new DeconstructionController(Container);
            
            // Check if this is a multi-stage construction 
            if (!Blueprint.InstantConstruction)
            {
                // Only multi-stage blueprints have a site; for instant constructions Site stays
                // null, and every later use of Site must allow for that.
                Site = Container.GetElement<IConstructionSite>();
                Site.OnUpgradeConstructed += UpgradeConstructedHandler;
                Site.OnAllStagesCompleted += AllStagesCompletedHandler;
            }

            // Handle auto placement
            if (Blueprint.AutoPlaceConstruction)
                AutoPlaceConstruction();

            // Force construction
            if (ForceConstruct)
                Container.Scene.GetElement<ICoroutinesSceneManager>().StartCoroutine(HandleForceConstruction(), this);

            // Resolved after the auto placement and the forced-construction coroutine start, so
            // neither of them can read Implementer.
            Implementer = Container.GetElement<IConstructionImplementer>();
            _constructionSceneManager.AddConstruction(this);
            _deconstructionController.Refresh();
        }
        /// <summary>
        /// Waits one frame so that every element of the container is initialized before the state
        /// chain runs.
        /// </summary>
        private IEnumerator HandleForceConstruction()
        {
            yield return new WaitForEndOfFrame();
            
            // Each state is set in turn because SetState returns early on a repeat and each
            // transition has its own side effects (obstacles, detail cutout, NavMesh).
            SetState(ConstructionState.Visualizer);
            SetState(ConstructionState.Site);

            if (Blueprint.InstantConstruction)
                SetState(ConstructionState.Built);
            else
                Site.BuildAllStages();
        }

        /// <summary>
        /// Listeners are dropped first so no upgrade callback can reach a construction that is
        /// being torn down.
        /// </summary>
        public void DisposeElement()
        {
            _upgradeListeners.Clear();
            
            // Restore terrain
            if (Blueprint.CutDetails)
                _terrainManager.RestorePublisherOriginalDetails(this);

            _constructionSceneManager.RemoveConstruction(this);
            _constructionSceneManager.OnChangedLockedBlueprints -= AutoPlaceConstruction;

            // Controllers
            _foundationController.Dispose();
            _deconstructionController.Dispose();
        }

        /// <summary>
        /// The flag keeps repeated enables from registering the same detectable twice.
        /// </summary>
        public void EnableElement()
        {
            // Add to detection manager
            if (!_addedToDetection)
            {
                _detectionManager.AddDetectableElement<IConstruction>(this);
                _addedToDetection = true;
            }
        }
        public void DisableElement()
        {
            // Remove from detection manager
            if (_addedToDetection)
            {
                _detectionManager.RemoveDetectableElement<IConstruction>(this);
                _addedToDetection = false;
            }
        }

        /// <summary>
        /// Conditions are recomputed from scratch on every late tick only while placing; other
        /// states keep the last result.
        /// </summary>
        public void LateTickElement()
        {
            // If it is in placing stage - calculate all the conditions
            if (State == ConstructionState.Visualizer)
            {
                _foundationController.TickPlacing();
                _requirementsController.TickPlacing();

                // Start with none - we need to accumulate all the passed build conditions
                _passedBuildConditions = ConstructionBuildCondition.NONE;
                
                // Each controller contributes its own bits. If a bit is set by neither,
                // CanBePlaced stays false.
                _passedBuildConditions |= _requirementsController.GetBuildConditions();
                _passedBuildConditions |= _foundationController.GetBuildConditions();

                _visualizerController.SetValid(_passedBuildConditions == ConstructionBuildCondition.ALL);

                // Print debug on why we cannot build
                if (_passedBuildConditions != ConstructionBuildCondition.ALL && _prevPassedConditions != _passedBuildConditions)
                {
                    _prevPassedConditions = _passedBuildConditions;

                    // The missing bits are the reasons: for example, if ALL were 0b111 and 0b101
                    // passed, the log would show 0b010.
                    var reasons = ConstructionBuildCondition.ALL & ~_passedBuildConditions; 
                    Debug.Log($"Cannot build! Reason: {reasons}");
                }
            }
        }

        //
        // --- PRIVATE FUNCTIONALITY ---
        //

        /// <summary>
        /// Wake up all the objects that have been covered by this construction.
        /// </summary>
        internal void EnableObjectsFromInside()
        {
            // Nothing to wake if the covered objects were never collected.
            if (_coveredGameObjects == null)
            {
                return;
            }

            foreach (var obj in _coveredGameObjects)
            {
                // In case it was deleted!
                if (obj == null) continue;

                var cont = obj.GetContainer();
                if (cont != null)
                {
                    // it removes for all flags that were applied to this object!
                    cont.GetElement<ILimitterObjectManager>(false)?.Remove();
                    cont.Enable();
                }
                else
                {
                    obj.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Disable all the objects that are covered by this construction.
        /// </summary>
        internal void DisableObjectsFromInside()
        {
            // The covered list is recollected each time, so EnableObjectsFromInside later wakes
            // exactly the objects disabled here.
            SaveObjectsFromInside();
            
            // Unlike EnableObjectsFromInside, destroyed entries are not skipped here.
            foreach (var obj in _coveredGameObjects)
            {
                var cont = obj.GetContainer();
                if (cont != null)
                {
                    cont.GetElement<ILimitterObjectManager>(false)?.Add(ObjectLimitterFlags.Sleep);
                    cont.Disable();
                }
                else
                {
                    obj.SetActive(false);
                }
            }
        }
        private void SaveObjectsFromInside() => _coveredGameObjects = _visualizerController.GetObjectsToRemove();
        
        public void SetState(ConstructionState p_state)
        {
            // Repeating the current state does nothing, so no side effects and no OnStateChanged
            // event.
            if (p_state == State)
                return;
            
            // State triggers
            switch (p_state)
            {
                // Setup the obstacles when we transition from the placing state to the site place.
                case ConstructionState.Site:
                    // Height is frozen before obstacles are built, so obstacles match the final
                    // foundation.
                    _foundationController.DisableChangingHeight();
                    _foundationController.SetupObstacles();

                    if (Blueprint.CutDetails)
                        CutoutTerrainDetails();

                    break;
                
                // Setup the NavMesh in case it was built
                case ConstructionState.Built:
                    // The NavMesh is set up only when the construction is fully built, so a site
                    // under construction never carves navigation.
                    _foundationController.SetupNavMesh();

                    // Enable the navigation point if there is one!
                    if (NavigationObject != null)
                        NavigationObject.Enabled = true;
                    
                    break;
            }

            // Visualizer is visible in none and visualizer placement stage
            if (p_state == ConstructionState.None || p_state == ConstructionState.Visualizer)
            {
                _visualizerController.SetVisualizerVisibility(true);
                if (NavigationObject != null) NavigationObject.Enabled = false;
            }
            else _visualizerController.SetVisualizerVisibility(false);
            
            // Set the state and publish
            State = p_state;
            OnStateChanged?.Invoke(this);
        }
        private void CutoutTerrainDetails()
        {
            // Collect the info about all the objects that we want to place
            var objects = _visualizerReferences.VisualizerGO.GetComponentsInChildren<BoxCollider>();
            // Details are cut from the visualizer's box colliders, so a visualizer without them
            // keeps all terrain details.
            if (objects == null || objects.Length <= 0)
            {
                Debug.LogError("Can't cut details - there are no box colliders within visualizer and its children");
                return;
            }
            
            // Cutoff terrain details
            _terrainManager.CutoffDetails(this, objects, Blueprint.CutDetailsScale);
        }

        private void AllStagesCompletedHandler()
        {
            SetState(ConstructionState.Built);
            // Unsubscribes after building so a later completion event cannot set the state again.
            Site.OnAllStagesCompleted -= AllStagesCompletedHandler;
        }

        internal void PublishInteractableUpdate() => OnInteractableUpdate?.Invoke();

        /// <summary>
        /// Also used as the handler for OnChangedLockedBlueprints, so it re-runs whenever locks
        /// change.
        /// </summary>
        private void AutoPlaceConstruction()
        {
            // Check if we have to wait for BP unlock
            if (Blueprint.WaitAutoplaceUntilBpUnlocked && _constructionSceneManager.IsBlueprintLocked(Blueprint))
            {
                // Removing before adding keeps exactly one subscription however many times this
                // runs while locked.
                _constructionSceneManager.OnChangedLockedBlueprints -= AutoPlaceConstruction;
                _constructionSceneManager.OnChangedLockedBlueprints += AutoPlaceConstruction;
                return;
            }

            _constructionSceneManager.OnChangedLockedBlueprints -= AutoPlaceConstruction;
            
            SetState(ConstructionState.Visualizer);
            SetState(ConstructionState.Site);
            // Instant constructions have no site to set up.
            Site?.SetupSite();
        }

        //
        // --- INTERACTION LOGIC PART ---
        //
        /// <summary>
        /// Create interaction based on deconstruction of this Construction or it's stage - depends on
        /// whether or not it was fully built or not.
        /// </summary>
        /// <param name="p_insitgator">Object that will interact with this construction</param>
        /// <param name="p_hitData">Raycast hit to determine the precise hit point if needed</param>
        /// <param name="p_interaction">Output argument to store created interaction</param>
        /// <returns>Interaction operation has succesfully completed</returns>
        public bool TryCreateInteraction(IInteractionObjectManager p_insitgator, RaycastHit p_hitData, out Interaction.Logic.Interaction p_interaction)
            => _deconstructionController.TryCreateInteraction(p_insitgator, p_hitData, out p_interaction);

        /// <summary>
        /// Create and assign interaction right away.
        /// </summary>
        public void AssignToInteraction() => _deconstructionController.AssignToInteraction();

        //
        // --- LISTENERS ---
        //

        public ConstructUpgradeListener<T> AddBuiltUpgradeListener<T>(Action<T> p_callback) where T : UpgradeDefinitionSO
        {
            // The list is never pruned except on dispose, so the returned listener stays
            // registered for the life of this construction.
            var listener = new ConstructUpgradeListener<T>(p_callback);
            _upgradeListeners.Add(listener);
            return listener;
        }
        
        private void UpgradeConstructedHandler(UpgradeConfigSO p_config)
        {
            // Each listener gets every definition of the config; its generic type decides which
            // definitions it reacts to.
            foreach (var listener in _upgradeListeners)
            foreach (var definition in p_config.Definitions)
                listener.UpgradeBuiltHandler(definition);
        }

        //
        // --- SAVE LOGIC ---
        //
        public void Save(ISaveRegisterController p_register)
        {
            // Instant constructions save nothing; this SetState call changes the live object
            // during saving.
            if (Blueprint.InstantConstruction)
            {
                SetState(ConstructionState.Built);
                return;
            }
            
            var savablesMap = new Dictionary<Guid, Guid>();        // [Savable Guid, Register Guid]
            var stageElementMap = new Dictionary<string, Guid>();  // [Stage Element Guid, Register Guid]
            
            // Runtime registers are rebuilt on every save, so register ids from a previous save
            // are never reused.
            p_register.RemoveAllRuntimeElements();

            // Maintain site save
            if (Site != null)
            {
                // Save site current stage!
                if (!Site.SiteCompleted && Site.IsSetup)
                {
                    var stage = Site.Stages[Site.CurrentStageIndex];
                    for (var i = 0; i < stage.Elements.Count; i++)
                    {
                        var element = stage.Elements[i];

                        // Upgrades are saved separatedly!
                        if (element.Blueprint.IsUpgrade)
                            continue;
                        
                        var def = _saveProjectManager.SaveElementsDatabase.GuidToRegister[new Guid("1653c8bd-3dc0-4090-a17f-de4d74c5393a")];
                        var id = p_register.CreateRuntimeRegister(def);
                        
                        stageElementMap.Add(element.Guid, id);
                        
                        // Copies the index so the callback, which runs later, reads the element
                        // for this pass.
                        var ii = i;
                        p_register.SubscribeRuntimeRegisterSaveCallback(id, (register) =>
                        {
                            // not the UPGRADE
                            stage.Elements[ii].Save(register, Container);
                        });
                    }
                }
                
                // Save upgrades
                foreach (var stage in Site.Stages)
                foreach (var element in stage.Elements)
                {
                    if (!element.Blueprint.IsUpgrade)
                        continue;

                    var def = _saveProjectManager.SaveElementsDatabase.GuidToRegister[new Guid("1653c8bd-3dc0-4090-a17f-de4d74c5393a")];
                    var id = p_register.CreateRuntimeRegister(def);
                    
                    stageElementMap.Add(element.Guid, id);

                    p_register.SubscribeRuntimeRegisterSaveCallback(id, (register) =>
                    {
                        // UPGRADE
                        element.Save(register, Container);
                    });
                }

                // Save built objects
                foreach (var obj in Site.FunctionalObjects)
                {
                    var savable = obj.Savable;
                    if (savable == null)
                        continue;

                    var objectRegister = p_register.CreateRuntimeRegister("d1fd362d-c2f2-4d09-a873-d55c55b34f03");
                    p_register.SubscribeRuntimeRegisterSaveCallback(objectRegister, (register) => { obj.Savable.SaveSceneObjectHandler(register); });
                    // Keyed by the element guid so Load can match the object again after the site
                    // rebuilds it.
                    savablesMap[new Guid(obj.Element.Guid)] = objectRegister;
                }
            }

            // Save the state
            p_register.SetValue(0u, (int) State);
            
            // Save the dictionary
            p_register.SetValue(1u, savablesMap);
            
            // Save the SITE stage index
            p_register.SetValue(2u, Site?.CurrentStageIndex ?? 0);
            
            // Save the STAGE ELEMENTS map
            p_register.SetValue(3u, stageElementMap);
            
            // Save if site was set up or not
            p_register.SetValue(4u, Site?.IsSetup ?? false);
        }

        public void Load(ILoadRegisterController p_register)
        {
            // first of all - define whether or not we are loading!
            _visualizerController.IsLoading = true;
            
            // Handle an instant construction separate and leave - constructions will be handled in start
            if (Blueprint.InstantConstruction)
            {
                // Replays the full chain instead of jumping, so every transition's setup runs.
                SetState(ConstructionState.Visualizer);
                SetState(ConstructionState.Site);
                SetState(ConstructionState.Built);

                _deconstructionController.Refresh();
                
                FinalizeLoading();
                return;
            }

            // Load construction state
            var state = p_register.GetValue<int>(0u);

            // Load the dictionary
            var elementSavableMap = p_register.GetValue<Dictionary<Guid, Guid>>(1u);

            // Load the current stages index and setup if needed
            var stageIndex = p_register.GetValue<int>(2u);
            
            // Load the stage instantiated elements
            var constructedStageElements = p_register.GetValue<Dictionary<string, Guid>>(3u);

            // Load whether or not the site was set up
            var siteSetup = p_register.GetValue<bool>(4u);

            // set the state to the needed step
            for (var i = 0; i <= state; i++)
            {
                SetState((ConstructionState) i);
            }

            if (Site == null)
            {
                FinalizeLoading();
                return;
            }
            
            // Setup site again if it was set up when saved
            if (!Site.IsSetup && siteSetup)
                Site.SetupSite();

            // Setup the stages
            if (siteSetup)
            {
                // Clamped so an index saved beyond the stage count cannot overrun the array.
                for (var i = 0; i < Math.Min(stageIndex, Site.Stages.Length); i++)
                {
                    foreach (var element in Site.Stages[i].Elements)
                    {
                        // Do not instantiate upgrades here!
                        if (element.Blueprint.IsUpgrade)
                            continue;
                        
                        element.ConstructElement();
                    }
                }
            }
            
            // Wait for the loading queue to complete before subscribing to other stuff
            p_register.OnCanProceed += () => Site.DelayedFunctionalObjectsCount == 0;
            
            // Handle site that was not set up
            if (!siteSetup)
            {
                // Subscribe to all the functional object load
                foreach (var obj in Site.FunctionalObjects)
                    SubscribeFunctionalObjectLoad(obj, p_register, elementSavableMap);

                // Subscribe to all the elements that are are being built in the future
                Site.OnFunctionalElementInstantiated += (funcObj) => { SubscribeFunctionalObjectLoad(funcObj, p_register, elementSavableMap); };
                FinalizeLoading();
                return;
            }

            // Subscribe to all stage elements load
            foreach (var map in constructedStageElements)
            {
                // Try find the element
                var element = Site.Stages
                    .SelectMany(stage => stage.Elements)
                    .FirstOrDefault(x => x.Guid == map.Key);

                if (element == null)
                {
                    Debug.LogError($"Failed to find stage element \"{map.Key}\" in {Container.GameObject.name}");
                    continue;
                }

                p_register.SubscribeRuntimeRegisterLoadCallback(map.Value, (register) =>
                {
                    element.Load(register, Container);
                });
            }
            
            // Subscribe to all the functional object load
            foreach (var obj in Site.FunctionalObjects)
                SubscribeFunctionalObjectLoad(obj, p_register, elementSavableMap);

            // Subscribe to all the elements that are are being built in the future
            Site.OnFunctionalElementInstantiated += (funcObj) => { SubscribeFunctionalObjectLoad(funcObj, p_register, elementSavableMap); };
            _deconstructionController.Refresh();
            FinalizeLoading();
        }

        /// <summary>
        /// A functional object's savable loads from the register saved under its element's guid.
        /// </summary>
        private void SubscribeFunctionalObjectLoad(FunctionalObject p_object, ILoadRegisterController p_register, Dictionary<Guid, Guid> p_map)
        {
            if (p_object.Savable != null && p_map.TryGetValue(new Guid(p_object.Element.Guid), out Guid register))
            {
                p_register.SubscribeRuntimeRegisterLoadCallback(register, p_object.Savable.LoadSceneObjectHandler);
            }
        }

        /// <summary>
        /// Last minute refreshes and stuff before we start actually running!
        /// </summary>
        private void FinalizeLoading()
        {
            _visualizerController.IsLoading = false;
            _visualizerController.SetVisualizerVisibility(true);
            
            // refresh the construction in case there are places where we did not pass the final check!
            Container.Scene.GetElement<ICoroutinesSceneManager>(true).StartCoroutine(CoroutineFinalizeLoading(), this);
        }

        private IEnumerator CoroutineFinalizeLoading()
        {
            // Waits a frame so objects restored during loading exist before covered objects are
            // collected and disabled.
            yield return new WaitForEndOfFrame();
            DisableObjectsFromInside();
            _visualizerController.RefreshConstructionState();
        }
    }
}
