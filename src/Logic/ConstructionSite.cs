/*
 * Runs a staged building site. It keeps per-stage copies of the blueprint's stages and shows one
 * stage at a time, with ghost materials on its unbuilt elements. Player hits made with a tool, or
 * while carrying a large resource, become construction interactions that deliver resources to one
 * stage element. When an element reports it is constructed, its real materials come back or a
 * functional prefab replaces it. Once every non-upgrade element of the stage is built, the site
 * sets up the next stage or completes. A hit runs as TryCreateInteraction, then
 * AssignToInteraction, then the interaction's start: that plays the tool animation, applies the
 * hit on the action event and finishes the interaction when the animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.ConstructionLights.Data;
using ElleLia.VF.ConstructionLights.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.VF.Notification.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Visualization.Logic;
using Sirenix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ElleLia.VF.Construction.Logic {
    /// <summary>
    /// Stage and element indices are shared by Stages, the StagesRefs scene references and the
    /// sibling order of the stage and element transforms under the site object. GetElementFromHit
    /// and SetupStage rely on all three staying aligned.
    /// </summary>
    internal class ConstructionSite : LogicManager<IObjectContainer>, IConstructionSite {
        /// <summary>
        /// Scene objects for the site, each stage and each stage element, indexed in parallel with
        /// Stages.
        /// </summary>
        private readonly ConstructionSiteReferences _references;

        private readonly ConstructionSceneConfigSO _sceneConfig;
        private readonly InteractionSceneConfigSO _interactionConfig;
        private readonly ConstructionBlueprintSO _blueprint;
        private readonly GhostMaterialsDatabaseSO _ghostMatsDb;
        private readonly ICoroutinesProjectManager _coroutines;
        private readonly IAnimationProjectManager _animation;
        private readonly IInteractionSceneManager _interactionSceneManager;
        private readonly INotificationSceneManager _notificationSceneManager;
        /// <summary>
        /// Supplies the cheat flags that skip resource checks and the speed modifier for the
        /// construct animation.
        /// </summary>
        private readonly IConstructionSceneManager _constrictionSceneManager;
        private readonly ISceneAudioManager _audioManager;
        /// <summary>
        /// Constructor-type lights gathered from set-up stages and built elements; all of them are
        /// activated when the whole site completes.
        /// </summary>
        private readonly List<ElleLia.VF.ConstructionLights.Logic.ConstructionLightsObjectInstaller> _lights = new();
        /// <summary>
        /// One entry per functional prefab spawned in place of a constructed element, in spawn
        /// order.
        /// </summary>
        private readonly List<FunctionalObject> _functionalObjects;

        /// <summary>
        /// Resolved in InitializeElement rather than in the constructor; GetDeconstructAvailability
        /// reads it, so that method must not run before initialization.
        /// </summary>
        private IConstructionImplementer _constructionImplementer;

        /// <summary>
        /// Index of the stage being built. CompleteStage can push it past the last stage, and
        /// SetupStage returns early in that case.
        /// </summary>
        private int _currentStageIndex;

        private bool _isSetup;
        private bool _siteCompleted;
        /// <summary>
        /// Raised before DelayedInstantiateFunctionalElement runs and lowered at its end, with a
        /// floor of zero.
        /// </summary>
        private int _delayedFunctionalObjectsCount;

        /// <summary>
        /// The interaction created by the latest successful hit. It is cleared by
        /// FinishConstructInteraction, and the presentation helpers skip their work while it is
        /// null.
        /// </summary>
        private ConstructionInteraction _constructionInteraction;
        /// <summary>
        /// RefreshConstructionMode tears down the previous mode before it applies the current one.
        /// </summary>
        private PlayerConstructionMode _prevConstructionMode;
        private PlayerConstructionMode _currentConstructionMode;

        public ConstructionStage[] Stages { get; }
        public ConstructionSiteReferences References => _references;
        public IReadOnlyList<FunctionalObject> FunctionalObjects => _functionalObjects;
        public int DelayedFunctionalObjectsCount => _delayedFunctionalObjectsCount;
        public int CurrentStageIndex => _currentStageIndex;
        public bool IsSetup => _isSetup;
        public bool SiteCompleted => _siteCompleted;
        public Transform DetectableTransform => Container.GameObject.transform;
        public bool IgnoreFunctionalObjectPlacementDelay { get; set; }

        #region IConstructionSite Members...

        public event Action<int> OnStageCompleted;
        public event Action<int> OnStageSetup;
        public event Action<int, int> OnElementConstructed;
        public event Action<UpgradeConfigSO> OnUpgradeConstructed;
        public event Action<FunctionalObject> OnFunctionalElementInstantiated;
        public event Action OnAllStagesCompleted;

        #endregion

        #region IInteractionObjectManager Members...

        public InteractionDefinitionSO InteractionDefinition { get; }
        public string InteractableName => _blueprint.Name;
        /// <summary>
        /// Selectable whenever the player is in any construction mode other than NONE.
        /// </summary>
        public bool CanBeSelected => CanInteract();
        public event Action OnInteractableUpdate;

        #endregion

        #region CONSTRUCTORS...

        /// <summary>
        /// Gathers the databases and managers from the container's scene and project, fills Stages
        /// from each blueprint stage's Copy(), and deactivates the site and every stage object
        /// until SetupSite shows them.
        /// </summary>
        public ConstructionSite(
            IObjectContainer p_container,
            ConstructionSiteReferences p_references,
            ConstructionSceneConfigSO p_sceneConfig,
            ConstructionBlueprintSO p_blueprint
        ) : base(p_container) {
            _blueprint = p_blueprint;
            _references = p_references;
            _sceneConfig = p_sceneConfig;

            _functionalObjects = new List<FunctionalObject>();
            _ghostMatsDb = Container.Scene.Project.Databases.GetElement<GhostMaterialsDatabaseSO>();
            _coroutines = Container.Scene.Project.GetElement<ICoroutinesProjectManager>();
            _animation = Container.Scene.Project.GetElement<IAnimationProjectManager>();

            _interactionSceneManager = Container.Scene.GetElement<IInteractionSceneManager>();

            // Reads the interaction manager a second time only to keep its Config.
            _interactionConfig = Container.Scene.GetElement<IInteractionSceneManager>().Config;
            _notificationSceneManager = Container.Scene.GetElement<INotificationSceneManager>();

            _constrictionSceneManager = Container.Scene.GetElement<IConstructionSceneManager>();
            _audioManager = Container.Scene.GetElement<ISceneAudioManager>();

            Stages = p_blueprint.Stages.Select(stage => stage.Copy()).ToArray();

            // Every stage object starts inactive; SetupStage activates stages one at a time as
            // each becomes current.
            _references.SiteGO.SetActive(false);
            for (var index = 0; index < _references.StagesRefs.Count; index++) _references.StagesRefs[index].StageGO.SetActive(false);
            _currentStageIndex = 0;

            InteractionDefinition = Container.Scene.Project.Databases.GetDatabaseElement<InteractionDefinitionSO>(0x70002);
        }

        #endregion

        #region IInitializeElement Members...

        /// <summary>
        /// Fetched here instead of in the constructor, since the container hands out its elements
        /// through GetElement only after construction.
        /// </summary>
        public void InitializeElement() {
            _constructionImplementer = Container.GetElement<IConstructionImplementer>();
        }

        #endregion

        #region SETUP...

        public void SetupSite() {
            // Shown first: BuildAllStages builds functional elements during SetupStage, and their
            // prefabs only wake under a visible site.
            SetSiteVisibility(true);
            SetupStage();

            // With this set, a later BuildAllStages builds the current stage in place instead of
            // running SetupSite again.
            _isSetup = true;
        }

        /// <summary>
        /// Adds a handler that constructs every element of a stage as soon as that stage is set up.
        /// After this call, each stage set up for as long as the site lives is built immediately.
        /// The current stage is built directly if the site is already set up; otherwise SetupSite
        /// sets it up, which fires the handler.
        /// </summary>
        public void BuildAllStages() {
            OnStageSetup += p_stageIndex => {
                foreach(var element in Stages[p_stageIndex].Elements) element.ConstructElement();
            };

            // A site already set up builds its current stage instead of setting it up again.
            if(_isSetup) foreach(var element in Stages[_currentStageIndex].Elements) element.ConstructElement();
            else SetupSite();
        }

        public void SetSiteVisibility(bool p_show) {
            _references.SiteGO.SetActive(p_show);
        }

        #endregion

        #region CONSTRUCTION HANDLING...

        /// <summary>
        /// Past the last stage this does nothing. Otherwise it prepares the current stage: it
        /// initializes the stage with the container, subscribes to each element's events, collects
        /// its lights, activates it, gives each element its starting visibility and ghost materials
        /// and reapplies the construction mode. OnStageSetup fires last, so listeners see a fully
        /// prepared stage.
        /// </summary>
        private void SetupStage() {
            if(_currentStageIndex >= Stages.Length) return;

            Stages[_currentStageIndex].InitializeStage(Container);

            foreach(var stageElement in Stages[_currentStageIndex].Elements) {
                stageElement.OnResourcesUpdate += ConstructionElementResourcesUpdateHandler;
                stageElement.OnElementConstructed += ElementConstructedHandler;
                stageElement.OnChangedAvailability += ElementToggledAvailabilityHandler;
                stageElement.OnChangedVisibility += ElementToggledVisibilityHandler;
            }

            // The inactive flag is needed because the stage object is still inactive at this
            // point; without it, no lights would be found.
            var lights = _references.StagesRefs[_currentStageIndex].StageGO.GetComponentsInChildren<ConstructionLightsObjectInstaller>(true);
            InitializeLights(lights);

            _references.StagesRefs[_currentStageIndex].StageGO.SetActive(true);

            // Loops over the scene references, so each stage's ElementsRefs count must match its
            // Elements count.
            for(var stageElementIdx = 0; stageElementIdx < _references.StagesRefs[_currentStageIndex].ElementsRefs.Count; stageElementIdx++) SetupElement(_currentStageIndex, stageElementIdx);

            // Re-hides or re-shows unbuilt elements according to the player's mode, after
            // SetupElement has set their default visibility.
            RefreshConstructionMode();

            OnStageSetup?.Invoke(_currentStageIndex);
        }

        /// <summary>
        /// Collects upgrade elements from the current stage and all earlier stages. An upgrade that
        /// upgrades another element is included only once that other element, found by its Guid, is
        /// constructed. For example, an upgrade pointing at an unbuilt wall is left out until the
        /// wall is built.
        /// </summary>
        public ConstructionStageElement[] GetUpgradesElements()
        {
            return Stages.Where(stage => stage.Index <= CurrentStageIndex).SelectMany(stage => stage.Elements.Where(element =>
            {
                return element.Blueprint.IsUpgrade && (!element.IsUpgradingElement || GetElementByGuid(element.UpgradingElementID).IsConstructed);
            })).ToArray();
        }

        /// <summary>
        /// Accepts a module swap only on an unbuilt modular element of the current stage whose
        /// blueprint has the same ModuleType as p_newModule. It returns true even when p_newModule
        /// is already the element's blueprint, in which case nothing changes. The swap itself runs
        /// a frame later in ChangeModuleRoutine.
        /// </summary>
        public bool TryChangeModule(IObjectContainer p_instigator, int p_stageIndex, int p_elementIndex, StageElementBlueprintSO p_newModule) {
            if(SiteCompleted) return false;

            // Elements of other stages are refused, since only the current stage has scene objects
            // set up and subscribed.
            if(p_stageIndex != _currentStageIndex
               || p_elementIndex < 0
               || p_elementIndex >= Stages[p_stageIndex].Elements.Count
              ) return false;

            var element = Stages[p_stageIndex].Elements[p_elementIndex];

            if(element.IsConstructed) return false;

            if(!element.Blueprint.IsModular) return false;
            if(p_newModule is null) return false;
            if(element.Blueprint.ModuleType != p_newModule.ModuleType) return false;

            Debug.Log("New Element Blueprint: " + p_newModule.name);

            if(p_newModule != element.Blueprint) _coroutines.StartCoroutine(ChangeModuleRoutine(p_instigator, element, p_newModule), this);

            return true;
        }

        /// <summary>
        /// Swaps an element's scene object for the new module's prefab. The old object's parent and
        /// pose are captured first. Object.Destroy takes effect only at the end of the frame, so
        /// the routine waits one frame before spawning the replacement. Resources delivered to the
        /// old module go back to the instigator's inventory, if it has one, before the element
        /// switches blueprints.
        /// </summary>
        private IEnumerator ChangeModuleRoutine(IObjectContainer p_instigator, ConstructionStageElement p_elementToChange, StageElementBlueprintSO p_newModuleBlueprint) {
            var refs = _references.StagesRefs[p_elementToChange.StageIndex].ElementsRefs[p_elementToChange.Index];
            var eltPos = refs.Object.transform.position;
            var eltRot = refs.Object.transform.rotation;
            var parent = refs.Object.transform.parent;

            Object.Destroy(refs.Object);

            yield return null;

            var instInvManager = p_instigator.GetElement<IInventoryObjectManager>();

            if(instInvManager != null) {
                for(var resIndex = 0; resIndex < p_elementToChange.DeliveredResources.Length; resIndex++) {
                    // Empty slots are skipped so that no zero-amount stacks are added.
                    if(p_elementToChange.DeliveredResources[resIndex].Amount == 0) continue;

                    instInvManager.Add(p_elementToChange.DeliveredResources[resIndex]);
                }
            }

            var newEltGO = Container.Scene.InstantiatePrefab(p_newModuleBlueprint.Prefab, eltPos, eltRot, parent);
            // The sibling index must equal the element index, because GetElementFromHit maps a hit
            // back to its element through sibling order.
            newEltGO.transform.SetSiblingIndex(p_elementToChange.Index);

            p_elementToChange.ChangeElement(p_newModuleBlueprint);
            refs.ReassignRefs(newEltGO);

            // Reapplies visibility and ghost materials to the freshly spawned, unbuilt module.
            SetupElement(p_elementToChange.StageIndex, p_elementToChange.Index);
        }

        /// <summary>
        /// Only elements of the current stage are prepared. Upgrade elements start hidden and the
        /// others visible, and every element gets ghost materials.
        /// </summary>
        private void SetupElement(int p_stageIndex, int p_elementIndex) {
            if(p_stageIndex != _currentStageIndex) return;

            var element = Stages[_currentStageIndex].Elements[p_elementIndex];
            var elementReferences = _references.StagesRefs[p_stageIndex].ElementsRefs[p_elementIndex];

            elementReferences.Object.SetActive(!element.Blueprint.IsUpgrade);

            SetElementGhostMaterials(element, elementReferences);
        }

        /// <summary>
        /// Turns a built element's object tree into its finished look: construction layer plus real
        /// materials.
        /// </summary>
        private void BuildElement(ConstructionStageElement p_element, StageElementReferences p_elementReferences) {
            var eltRoot = p_elementReferences.Object.transform;

            SetElementLayers(eltRoot, _sceneConfig.ConstructionLayer);
            SetElementMaterials(p_element, p_elementReferences);
        }

        /// <summary>
        /// Walks the whole hierarchy and moves each object to p_layer unless its current layer is
        /// in the static mask. For example, an object on layer 8 has the bit 1 &lt;&lt; 8 = 256; if
        /// the mask contains 256, that object keeps layer 8.
        /// </summary>
        private void SetElementLayers(Transform p_transform, int p_layer) {
            if(((1 << p_transform.gameObject.layer) & _sceneConfig.ConstructionElementsStaticLayerMask) == 0) p_transform.gameObject.layer = p_layer;

            foreach(Transform transform in p_transform) SetElementLayers(transform, p_layer);
        }

        /// <summary>
        /// A constructed functional element takes default materials from the database for every
        /// MeshRenderer under its object. Any other element restores the DefaultMaterials stored in
        /// its references. In both branches the material instances returned by Renderer.materials
        /// are destroyed before being replaced, because reading that property creates per-renderer
        /// copies.
        /// </summary>
        private void SetElementMaterials(ConstructionStageElement p_element, StageElementReferences p_elementReferences) {
            if(p_element.IsConstructed && p_element.Blueprint.IsFunctionalObject) {
                var meshRenderers = p_elementReferences.Object.GetComponentsInChildren<MeshRenderer>();

                foreach(var mr in meshRenderers) {
                    var defaultMaterials = _ghostMatsDb.GetDefaultMaterials(mr);
                    mr.materials.ForEach(x => { Object.Destroy(x); });
                    mr.materials = defaultMaterials;
                }
            } else {
                for(var index = 0; index < p_elementReferences.Refs.Length; index++) {
                    var mr = p_elementReferences.Refs[index].Mesh;

                    mr.materials.ForEach(x => { Object.Destroy(x); });
                    mr.materials = p_elementReferences.Refs[index].DefaultMaterials;
                }
            }
        }

        /// <summary>
        /// Mirrors SetElementMaterials but fetches ghost materials from the database for both
        /// branches.
        /// </summary>
        private void SetElementGhostMaterials(ConstructionStageElement p_element, StageElementReferences p_elementReferences) {
            if(p_element.IsConstructed && p_element.Blueprint.IsFunctionalObject) {
                var meshRenderers = p_elementReferences.Object.GetComponentsInChildren<MeshRenderer>();

                foreach(var mr in meshRenderers) {
                    var ghostMaterials = _ghostMatsDb.GetGhostMaterials(mr);
                    mr.materials.ForEach(x => { Object.Destroy(x); });
                    mr.materials = ghostMaterials;
                }
            } else {
                for(var index = 0; index < p_elementReferences.Refs.Length; index++) {
                    var mr = p_elementReferences.Refs[index].Mesh;

                    var ghostMaterials = _ghostMatsDb.GetGhostMaterials(mr);
                    mr.materials.ForEach(x => { Object.Destroy(x); });
                    mr.materials = ghostMaterials;
                }
            }
        }

        /// <summary>
        /// Pushes the element's Progress into the _BuildingProgress float of every material on its
        /// referenced meshes, so the ghost shader can show delivery progress. It then notifies
        /// listeners that the interactable changed.
        /// </summary>
        private void ConstructionElementResourcesUpdateHandler(int p_stageIndex, int p_elementIndex) {
            foreach(var elementReference in _references.StagesRefs[p_stageIndex].ElementsRefs[p_elementIndex].Refs) {
                for(var index = 0; index < elementReference.Mesh.materials.Length; index++) {
                    var element = Stages[p_stageIndex].Elements[p_elementIndex];
                    elementReference.Mesh.materials[index].SetFloat("_BuildingProgress", element.Progress);
                }
            }

            OnInteractableUpdate?.Invoke();
        }

        /// <summary>
        /// When an upgrading element becomes available, the element it upgrades is hidden; when it
        /// becomes unavailable, that element is shown again.
        /// </summary>
        private void ElementToggledAvailabilityHandler(ConstructionStageElement p_element) {
            if(p_element.IsUpgradingElement) SetUpgradingElementVisibility(!p_element.IsAvailable, p_element.UpgradingElementID);

            RefreshConstructionMode();
        }

        /// <summary>
        /// Keeps the scene object's active state equal to the element's visibility flag.
        /// </summary>
        private void ElementToggledVisibilityHandler(ConstructionStageElement p_element) {
            _references.StagesRefs[p_element.StageIndex].ElementsRefs[p_element.Index].Object.SetActive(!p_element.IsHidden);
        }

        /// <summary>
        /// Handles an element reaching full construction. It unsubscribes the progress, constructed
        /// and availability handlers and shows the object whatever the mode is. Functional elements
        /// are then replaced by their functional prefab, while other elements keep their object,
        /// switch to the built layer and materials, and activate their lights. Finally it raises
        /// events, hides the element an upgrade replaces, and checks whether the stage is done.
        /// </summary>
        private void ElementConstructedHandler(int p_stageIndex, int p_elementIndex) {
            var element = Stages[p_stageIndex].Elements[p_elementIndex];
            var elementReferences = _references.StagesRefs[p_stageIndex].ElementsRefs[p_elementIndex];
            var elementBlueprint = element.Blueprint;

            element.OnResourcesUpdate -= ConstructionElementResourcesUpdateHandler;
            element.OnElementConstructed -= ElementConstructedHandler;
            element.OnChangedAvailability -= ElementToggledAvailabilityHandler;
            element.OnChangedVisibility += ElementToggledVisibilityHandler;

            elementReferences.Object.SetActive(true);

            if(elementBlueprint.IsFunctionalObject) {
                // Counted before the replacement starts; DelayedInstantiateFunctionalElement
                // lowers the count again at its end.
                _delayedFunctionalObjectsCount++;

                DelayedInstantiateFunctionalElement(elementBlueprint, p_stageIndex, p_elementIndex);
            } else {
                BuildElement(element, elementReferences);

                var lights = elementReferences.Object.GetComponentsInChildren<ConstructionLightsObjectInstaller>();
                InitializeLights(lights);
                ActivateLights(lights);

                HandlePresentationAfterElementConstructed();
            }

            OnElementConstructed?.Invoke(p_stageIndex, p_elementIndex);

            if(elementBlueprint.IsUpgrade) {
                if(element.IsUpgradingElement) SetUpgradingElementVisibility(false, element.UpgradingElementID);

                OnUpgradeConstructed?.Invoke(elementBlueprint.UpgradeConfig);
            }

            // Upgrades never block completion. For example, a stage with three walls and one
            // upgrade completes after the third wall, whether or not the upgrade is built.
            if(Stages[p_stageIndex].Elements.Where(x => !x.Blueprint.IsUpgrade).All(y => y.IsConstructed)) CompleteStage();
        }

        #endregion

        #region CONSTRUCTION MODE HANDLING...

        /// <summary>
        /// Tears down the previous mode, then applies the current one. Because
        /// PlayerChangeConstructModeHandler sets the previous mode to the current one afterwards,
        /// later calls from SetupStage or availability changes disable and re-enable the same mode.
        /// That brings newly set-up or newly available elements in line with it. NONE hides every
        /// unbuilt element.
        /// </summary>
        public void RefreshConstructionMode() {
            switch(_prevConstructionMode) {
                case PlayerConstructionMode.CONSTRUCT:
                    DisableConstructMode();

                    break;

                case PlayerConstructionMode.DECONSTRUCT:
                    DisableDeconstructMode();

                    break;
            }

            switch(_currentConstructionMode) {
                case PlayerConstructionMode.CONSTRUCT:
                    EnableConstructMode();

                    break;

                case PlayerConstructionMode.DECONSTRUCT:
                    EnableDeconstructMode();

                    break;

                case PlayerConstructionMode.NONE:
                    DisableConstructMode();
                    DisableDeconstructMode();

                    break;
            }
        }

        /// <summary>
        /// Receives the player's new and old modes, records both and applies the switch.
        /// </summary>
        internal void PlayerChangeConstructModeHandler(PlayerConstructionMode p_currentMode, PlayerConstructionMode p_prevMode) {
            _currentConstructionMode = p_currentMode;
            _prevConstructionMode = p_prevMode;

            RefreshConstructionMode();
            // The change is applied: later refreshes tear down and apply the current mode.
            _prevConstructionMode = _currentConstructionMode;
        }

        /// <summary>
        /// Shows unbuilt, available elements, the same set construct mode shows, unless the
        /// blueprint forbids deconstruction.
        /// </summary>
        private void EnableDeconstructMode() {
            if(_blueprint.CannotDeconstruct) return;

            foreach(var stage in Stages)
            foreach(var element in stage.Elements) {
                var eltReferences = References.StagesRefs[element.StageIndex].ElementsRefs[element.Index];
                if(element.IsConstructed) continue;
                if(!element.IsAvailable) continue;

                eltReferences.Object.SetActive(true);
            }
        }

        /// <summary>
        /// Hides only unbuilt, available elements; unavailable ones keep whatever state they had.
        /// </summary>
        private void DisableDeconstructMode() {
            foreach(var stage in Stages)
            foreach(var element in stage.Elements) {
                if(element.IsConstructed) continue;
                if(!element.IsAvailable) continue;

                References.StagesRefs[element.StageIndex].ElementsRefs[element.Index].Object.SetActive(false);
            }
        }

        private void EnableConstructMode() {
            foreach(var stage in Stages)
            foreach(var element in stage.Elements) {
                if(element.IsConstructed) continue;
                if(!element.IsAvailable) continue;

                References.StagesRefs[element.StageIndex].ElementsRefs[element.Index].Object.SetActive(true);
            }
        }

        /// <summary>
        /// Hides every unbuilt element, whether available or not, so unavailable elements do not
        /// stay visible outside construct mode.
        /// </summary>
        private void DisableConstructMode() {
            foreach(var stage in Stages)
            foreach(var element in stage.Elements) {
                if(element.IsConstructed) continue;

                References.StagesRefs[element.StageIndex].ElementsRefs[element.Index].Object.SetActive(false);
            }
        }

        /// <summary>
        /// The blueprint flag takes priority. Otherwise the implementer decides, and a null answer
        /// from it counts as available.
        /// </summary>
        public IDeconstructAvailabilityResult GetDeconstructAvailability() {
            if(_blueprint.CannotDeconstruct) return new UnavailableDeconstruction();

            var availabilityResult = _constructionImplementer.GetDeconstructAvailability();
            if(availabilityResult is null) availabilityResult = new AvailableDeconstruction();

            return availabilityResult;
        }

        #endregion

        #region FUNCTIONAL OBJECT HANDLING...

        /// <summary>
        /// Replaces a constructed element's placeholder with the blueprint's functional prefab
        /// during this same call. The new object keeps the placeholder's parent, pose, scale and
        /// sibling index. It then collects the prefab's constructor lights, save manager and
        /// interactables into a FunctionalObject, which is stored and announced through
        /// OnFunctionalElementInstantiated.
        /// </summary>
        private void DelayedInstantiateFunctionalElement(StageElementBlueprintSO p_blueprint, int p_stageIndex, int p_elementIndex) {
            var element = Stages[p_stageIndex].Elements[p_elementIndex];
            var references = _references.StagesRefs[p_stageIndex].ElementsRefs[p_elementIndex];
            var elementGO = references.Object;
            var parentTransform = elementGO.transform.parent;
            var position = elementGO.transform.position;
            var rotation = elementGO.transform.rotation;
            var localScale = elementGO.transform.localScale;

            // The destroyed object stays in the hierarchy until the end of the frame, so it is
            // moved out of the way first. That lets the new object take the element's sibling
            // index.
            elementGO.transform.SetAsLastSibling();
            Object.Destroy(elementGO);

            var functionalElementGO = Container.Scene.InstantiatePrefab(p_blueprint.FunctionalPrefab, position, rotation, parentTransform);
            functionalElementGO.transform.localScale = localScale;
            functionalElementGO.transform.SetSiblingIndex(p_elementIndex);

            // From here on, the references point at the functional prefab, so later visibility and
            // material calls act on it.
            references.Object = functionalElementGO;

            var objContainers = functionalElementGO.GetComponentsInChildren<ObjectInstaller>().Select(x => x.ObjectContainer).ToArray();

            var lights = functionalElementGO.GetComponentsInChildren<ConstructionLightsObjectInstaller>();
            InitializeLights(lights);
            ActivateLights(lights);

            var functionalObject = new FunctionalObject();
            // Saving is blocked on the first ObjectInstaller's save manager, if it has one.
            var saveComponent = functionalElementGO.GetComponentInChildren<ObjectInstaller>().ObjectContainer.GetElement<ISaveObjectManager>();
            saveComponent?.SetBlockSave(true);

            var interactables = new List<IInteractableObjectManager>();
            for(var index = 0; index < objContainers.Length; index++) {
                var interactableManager = objContainers[index].GetElement<IInteractableObjectManager>();

                if(interactableManager is not null) interactables.Add(interactableManager);
            }

            functionalObject.Savable = saveComponent;
            functionalObject.Interactables = interactables.ToArray();
            functionalObject.Element = Stages[p_stageIndex].Elements[p_elementIndex];
            functionalObject.References = References.StagesRefs[p_stageIndex].ElementsRefs[p_elementIndex];

            _functionalObjects.Add(functionalObject);

            if(_constructionInteraction is not null) ConstructionPresentation();

            references.Object.SetActive(!element.IsHidden);
            // Pre-decrements, then clamps: a count of 1 becomes 0, and a count already at 0
            // becomes -1 and is clamped back to 0.
            _delayedFunctionalObjectsCount = Math.Max(0, --_delayedFunctionalObjectsCount);

            OnFunctionalElementInstantiated?.Invoke(functionalObject);
        }

        #endregion

        #region STAGE COMPLETION HANDLING...

        /// <summary>
        /// Announces the finished stage with its index before advancing. Construction completes
        /// when no stage is left, or when the next stage holds only upgrades (an empty stage counts
        /// too, since All on no elements is true). For example, with three stages where the last is
        /// all upgrades, finishing stage 1 moves the index to 2 and completes the site without
        /// setting up stage 2.
        /// </summary>
        private void CompleteStage() {
            OnStageCompleted?.Invoke(_currentStageIndex);

            _currentStageIndex++;

            var completeConstruction = _currentStageIndex >= _references.StagesRefs.Count;

            if(!completeConstruction) // check wether futher upgrades are available or not.
                if(Stages[_currentStageIndex].Elements.All(x => x.Blueprint.IsUpgrade))
                    completeConstruction = true;

            if(!completeConstruction) {
                SetupStage();
            } else {
                CompleteConstruction();
            }
        }

        /// <summary>
        /// Marks the site complete and switches on every constructor light gathered during setup
        /// and construction. Instant-construction blueprints also play the construction sound and
        /// effect.
        /// </summary>
        private void CompleteConstruction() {
            Debug.Log("Construction completed!");
            _siteCompleted = true;

            ActivateLights(_lights.ToArray());

            if(_blueprint.InstantConstruction) ConstructionPresentation();

            OnAllStagesCompleted?.Invoke();
        }

        #endregion

        #region UPGRADES HANDLING...

        /// <summary>
        /// Linear search over every stage; the first element with a matching Guid wins, and null is
        /// returned when none matches.
        /// </summary>
        private ConstructionStageElement GetElementByGuid(string p_guid) {
            foreach(var stage in Stages)
            foreach(var element in stage.Elements) {
                if(element.Guid == p_guid) {
                    return element;
                }
            }

            return null;
        }

        private void SetUpgradingElementVisibility(bool p_visibility, string p_upgradingElementID) {
            GetElementByGuid(p_upgradingElementID).SetHidden(!p_visibility);
        }

        #endregion

        #region LIGHTS HANDLING...

        /// <summary>
        /// Only lights whose manager reports the Constructor type are kept; a light with no manager
        /// compares unequal and is skipped.
        /// </summary>
        private void InitializeLights(ConstructionLightsObjectInstaller[] p_lights) {
            foreach(var light in p_lights)
                if(light.Manager?.LightType == ConstructionLightType.Constructor)
                    _lights.Add(light);
        }

        private void ActivateLights(ConstructionLightsObjectInstaller[] p_lights) {
            foreach(var light in p_lights)
                if(light.Manager?.LightType == ConstructionLightType.Constructor)
                    light.Manager.Activate();
        }

        private void HandlePresentationAfterElementConstructed() {
            if(_constructionInteraction is null) return;

            ConstructionPresentation();
        }

        #endregion

        #region OTHER METHODS...

        /// <summary>
        /// Looks up the material data for the interacted element's blueprint. It posts the
        /// construction sound with that material's surface switch on the interactable's object, and
        /// spawns the material's effect, if any, at that object's position and scale.
        /// </summary>
        private void ConstructionPresentation() {
            var materialData = _sceneConfig.GetMaterialData(_constructionInteraction.Element.Blueprint.Material);

            _audioManager.PostAndSwitch(_sceneConfig.ConstructionSfxEvent, materialData.SurfaceSwitch, _constructionInteraction.Interactable.Container.GameObject);

            if(materialData.ConstructionVfx != null) {
                var position = _constructionInteraction.Interactable.Container.GameObject.transform.position;

                VisualizationUtils.SpawnVfx(materialData.ConstructionVfx.gameObject, position, _constructionInteraction.Interactable.Container.GameObject.transform.localScale,
                    5);
            }
        }

        /// <summary>
        /// Refunds resources into p_targetInventory, scaled by the deconstruction percentage and
        /// rounded up. A constructed element refunds its blueprint's needed resources, and an
        /// unbuilt element refunds what was delivered to it. For example, 7 units at 0.5 give 3.5,
        /// rounded up to 4, and 1 unit at 0.25 still gives 1.
        /// </summary>
        internal void RecoverResources(IInventoryObjectManager p_targetInventory) {
            foreach(var stage in Stages)
            foreach(var element in stage.Elements) {
                if(element.IsConstructed) {
                    foreach(var itemReference in element.Blueprint.NeededResources.ItemsArray) {
                        var amount = Mathf.CeilToInt(itemReference.GetAmount() * _sceneConfig.DeconstructionRecoveredResourcePercentage);
                        p_targetInventory.Add(itemReference.ItemScheme, "", amount);
                    }
                } else {
                    if(element.DeliveredResources is null) continue;

                    foreach(var item in element.DeliveredResources) {
                        var amount = Mathf.CeilToInt(item.Amount * _sceneConfig.DeconstructionRecoveredResourcePercentage);
                        p_targetInventory.Add(item.Item, amount);
                    }
                }
            }
        }

        private bool CanInteract() => _currentConstructionMode != PlayerConstructionMode.NONE;

        #endregion

        #region HIT DETECTION HANDLING...

        /// <summary>
        /// Interactions are created only in construct mode. The tool-and-item path is tried first,
        /// then the carried-large-resource path, which resets the out value before it tries.
        /// </summary>
        public bool TryCreateInteraction(IInteractionObjectManager p_insitgator, RaycastHit p_hit, out Interaction.Logic.Interaction p_interaction) {
            if(_currentConstructionMode == PlayerConstructionMode.CONSTRUCT)
                return TryCreateConstructInteractionForItemResource(p_insitgator, p_hit, out p_interaction) ||
                       TryCreateConstructInteractionForLargeResource(p_insitgator, p_hit, out p_interaction);

            p_interaction = null;

            return false;
        }

        /// <summary>
        /// Maps a hit to its element through sibling order. The stage root's index under the site
        /// is the stage index, and the element root's index under its stage is the element index.
        /// For example, a collider under the third child of the second stage resolves to
        /// Stages[1].Elements[2]. Indices outside Stages throw instead of returning null.
        /// </summary>
        public ConstructionStageElement GetElementFromHit(RaycastHit p_hit) {
            var hitTransform = p_hit.transform;
            var eltRootTransform = GetElementRootTransformFromHit(hitTransform);

            if(eltRootTransform == null) {
                return null;
            }

            var stageTransfIndex = eltRootTransform.parent.GetSiblingIndex();
            var stageElementIndex = eltRootTransform.GetSiblingIndex();

            if(stageTransfIndex >= Stages.Length || stageElementIndex >= Stages[stageTransfIndex].Elements.Count) throw new IndexOutOfRangeException("Stage or element index out of range!");

            return Stages[stageTransfIndex].Elements[stageElementIndex];
        }

        /// <summary>
        /// Requires that no large resource is carried, that a tool item is in hand, and that the
        /// hit lands on an unbuilt element. Unless a cheat flag is set, it locks part of a
        /// still-needed item. That item and amount are stored on the interaction, to be removed
        /// when the hit lands or unlocked if it is refused. With a cheat, the item stays null.
        /// </summary>
        private bool TryCreateConstructInteractionForItemResource(IInteractionObjectManager p_insitgator, RaycastHit p_hit, out Interaction.Logic.Interaction p_interaction) {
            p_interaction = null;

            var instLrManager = p_insitgator.Container.GetElement<ILargeResourceObjectManager>();

            if(instLrManager is not null && instLrManager.IsCarrying) return false;

            var insitgatorEquipmentManager = p_insitgator.Container.GetElement<ElleLia.VF.Items.Inventory.Equipment.Logic.IEquipmentObjectManager>();
            var tool = insitgatorEquipmentManager?.GetItemInHand<ToolItem>();
            if(tool == null) return false;

            var element = GetElementFromHit(p_hit);
            if(element is null || element.IsConstructed) return false;

            Item firstSuitableItem = null;
            var amount = 0;
            if(!_constrictionSceneManager.Cheat_FastConstruction
               && !_constrictionSceneManager.Cheat_SuperFastConstruction
               && !_constrictionSceneManager.Cheat_SuperSuperFastConstruction)
                if(!LockResource(insitgatorEquipmentManager.Inventory, element, tool, out firstSuitableItem, out amount)) // lock resources.
                    return false;

            _constructionInteraction = new ConstructionInteraction(p_insitgator, insitgatorEquipmentManager, this, element, tool, firstSuitableItem, amount, p_hit);
            p_interaction = _constructionInteraction;

            return true;
        }

        /// <summary>
        /// Requires a carried large resource and an unbuilt element under the hit. Without cheats,
        /// the carried type must still be needed by the element.
        /// </summary>
        private bool TryCreateConstructInteractionForLargeResource(IInteractionObjectManager p_insitgator, RaycastHit p_hit, out Interaction.Logic.Interaction p_interaction) {
            p_interaction = null;

            var instLrManager = p_insitgator.Container.GetElement<ILargeResourceObjectManager>();

            if(instLrManager is null) return false;
            if(!instLrManager.IsCarrying) return false;

            var element = GetElementFromHit(p_hit);
            if(element is null || element.IsConstructed) return false;

            var isLargeResourceRequired = IsLargeResourceRequired(element, instLrManager.CurrentType);

            if(isLargeResourceRequired) {
                var interactionPlayerManager = p_insitgator as InteractionPlayerManager;
                // A needed resource is refused when the player manager reports a repeatable
                // interaction that arrived through repetition.
                if(interactionPlayerManager != null && interactionPlayerManager.IsInteractionRepeatable && interactionPlayerManager.IsFromRepeating) {
                    return false;
                }
            }

            if(!_constrictionSceneManager.Cheat_FastConstruction
               && !_constrictionSceneManager.Cheat_SuperFastConstruction
               && !_constrictionSceneManager.Cheat_SuperSuperFastConstruction)
                if(!isLargeResourceRequired)
                    return false;

            _constructionInteraction = new ConstructionInteraction(p_insitgator, this, element, p_hit);
            p_interaction = _constructionInteraction;

            return true;
        }

        /// <summary>
        /// Walks the delivered and needed large-resource arrays with the same index. It reports a
        /// need when a slot of the carried type has delivered less than needed. For example,
        /// needing 3 of a type with 1 delivered gives true, and with 3 delivered gives false.
        /// </summary>
        private bool IsLargeResourceRequired(ConstructionStageElement p_element, LargeResourceTypeSO p_resourceType) {
            for(var j = 0; j < p_element.DeliveredLargeResources.Length; j++) {
                var neededLargeResource = p_element.NeededLargeResources[j];
                if(neededLargeResource.ID != p_resourceType.ElementID) continue;

                var deliveredLargeResource = p_element.DeliveredLargeResources[j];
                if(deliveredLargeResource.ID != p_resourceType.ElementID) continue;

                if(deliveredLargeResource.Amount < neededLargeResource.Amount) return true;
            }

            return false;
        }

        /// <summary>
        /// Runs when the interaction starts. Without an animator, the hit is applied and the
        /// interaction finished at once. When the start itself came from an animation event, the
        /// hit applies immediately. Otherwise the interaction animation is forced to play at the
        /// construct speed and the hit waits for its action event; if no state plays, the hit
        /// applies and finishes at once. Each handler is removed before being added, so repeated
        /// starts leave only one subscription.
        /// </summary>
        private void HandleConstructToolAnimation() {
            if(_constructionInteraction is null) return;

            var animatorManager = _constructionInteraction.Instigator.Container.GetElement<IAnimatorObjectManager>();

            if(animatorManager is null) {
                HandleConstructInteraction();
                FinishConstructInteraction();

                return;
            }

            if(_constructionInteraction.Instigator.FromAnimationEvent) {
                HandleConstructInteraction();
            } else {
                var state = animatorManager.Play(_interactionSceneManager.Config.InteractionAnimDefinition, new AnimationPlayConfiguration {
                    SpeedModifier = _constrictionSceneManager.GetConstructSpeedModifier(),
                    PlaySetMode = PlaySetMode.ForceTo
                });

                if(state is null) {
                    HandleConstructInteraction();
                    FinishConstructInteraction();

                    return;
                }

                _constructionInteraction.IsDelayed = true;

                animatorManager.Events.OnAnimationEvent -= InstigatorConstructActionHandler;
                animatorManager.Events.OnAnimationEvent += InstigatorConstructActionHandler;
            }

            animatorManager.OnAnimationEnded -= InstigatorConstructAnimationEnded;
            animatorManager.OnAnimationEnded += InstigatorConstructAnimationEnded;
        }

        /// <summary>
        /// Only the default action event applies the hit. The handler then removes itself, so later
        /// events in the same animation do not deliver again.
        /// </summary>
        private void InstigatorConstructActionHandler(string p_eventName) {
            if(p_eventName == _animation.DefaultActionEvent.Name) {
                _constructionInteraction.IsDelayed = false;

                HandleConstructInteraction();

                _constructionInteraction.Instigator.Container.GetElement<IAnimatorObjectManager>().Events.OnAnimationEvent -= InstigatorConstructActionHandler;
            }
        }

        /// <summary>
        /// The interaction is finished and cleared only when the animation ends, after the hit has
        /// been applied by the action event.
        /// </summary>
        private void InstigatorConstructAnimationEnded(string p_animationName) {
            _constructionInteraction.Instigator.Container.GetElement<IAnimatorObjectManager>().OnAnimationEnded -= InstigatorConstructAnimationEnded;

            FinishConstructInteraction();
        }

        /// <summary>
        /// Locks a share of the first needed resource that is still short and present in the
        /// inventory. The amount is the smallest of the stack size, the tool tier's per-hit count
        /// and the remainder still needed. For example, needing 10 with 7 delivered, a stack of 5
        /// and 4 per hit gives min(min(5, 4), 3) = 3. The result is the lock's own outcome, and no
        /// further resources are tried after the first candidate.
        /// </summary>
        private bool LockResource(IInventoryObjectManager p_invManager, ConstructionStageElement p_element, ToolItem p_tool, out Item p_firstPossibleItem, out int p_resourceAmount) {
            p_firstPossibleItem = null;
            p_resourceAmount = 0;

            for(var resourceIndex = 0; resourceIndex < p_element.NeededResources.Length; resourceIndex++) {
                var needed = p_element.NeededResources[resourceIndex].Amount;
                var delivered = p_element.DeliveredResources[resourceIndex].Amount;

                var stillNeeded = needed - delivered;

                if(stillNeeded <= 0) continue;

                var inventoryStack = p_invManager.GetStack(p_element.NeededResources[resourceIndex].Item.ID);

                if(inventoryStack is null) continue;
                if(inventoryStack.Item == null) continue;
                if(inventoryStack.Amount == 0) continue;

                var toolItemsPerHit = _sceneConfig.GetItemsPerHammerHit(p_tool.Tier);

                p_resourceAmount = Math.Min(Math.Min(inventoryStack.Amount, toolItemsPerHit), stillNeeded);
                p_firstPossibleItem = inventoryStack.Item;

                return p_invManager.LockItem(p_firstPossibleItem.ID, p_resourceAmount);
            }

            Debug.Log("You don't have required resources!");

            return false;
        }

        /// <summary>
        /// Climbs at most five levels from the hit transform. It stops at the transform whose
        /// parent's name contains "Stage" and whose grandparent is the site object, which is the
        /// element root. A collider two levels below the element root is found on the third pass. A
        /// deeper hit returns null.
        /// </summary>
        private Transform GetElementRootTransformFromHit(Transform p_hitObject) {
            var currentTransform = p_hitObject.transform;
            var found = false;
            for(var i = 0; i < 5; i++) {
                if(currentTransform.parent.name.Contains("Stage") && currentTransform.parent.parent == _references.SiteGO.transform) {
                    found = true;

                    break;
                }

                currentTransform = currentTransform.parent;
            }

            if(!found) return null;

            return currentTransform;
        }

        #endregion

        /// <summary>
        /// Needs a current interaction, so it must follow a successful TryCreateInteraction.
        /// </summary>
        public void AssignToInteraction() {
            _constructionInteraction.OnStartInteraction += HandleConstructToolAnimation;
        }

        /// <summary>
        /// Applies one construction hit. If the player's collider bounds contain the closest point
        /// of any active collider on the element, the hit is refused and its locked resource
        /// released. Otherwise a fully supplied element is built, or a cheat builds everything, the
        /// whole stage or just this element. Without cheats, one portion of item or large resource
        /// is delivered, and the element is built if that completes it.
        /// </summary>
        private void HandleConstructInteraction() {
            var materialData = _sceneConfig.GetMaterialData(_constructionInteraction.Element.Blueprint.Material);
            materialData.SurfaceSwitch?.SetValue(_constructionInteraction.Interactable.Container.GameObject);

            var plaerPos = Container.Scene.Project.Player.GameObject.transform.position;
            var collider = Container.Scene.Project.Player.GameObject.GetComponentInChildren<Collider>();
            var bounds = collider.bounds;

            foreach(var constructionCollider in _references.StagesRefs[_constructionInteraction.Element.StageIndex].ElementsRefs[_constructionInteraction.Element.Index].Colliders) {
                // ClosestPoint is not supported on non-convex mesh colliders, so mesh colliders
                // are left out of the overlap test.
                if(constructionCollider is MeshCollider) continue;
                if(!constructionCollider.gameObject.activeInHierarchy) continue;

                var closestPoint = constructionCollider.ClosestPoint(plaerPos);

                if(bounds.Contains(closestPoint)) {
                    Debug.DrawLine(closestPoint, plaerPos, Color.red, 5);

                    _notificationSceneManager.Print(new WarningNotification("warning_exit_stage_to_build", "UI"));
                    // The resource locked for this hit is released, as the hit delivers nothing.
                    if(_constructionInteraction.Resource != null) _constructionInteraction.InstigatorEq.Inventory.UnlockItem(_constructionInteraction.Resource.ID, _constructionInteraction.ResourceAmount);

                    return;
                }
            }

            if(_constructionInteraction.Element.AreAllResourcesDelivered())
                _constructionInteraction.Element.ConstructElement();
            else if(_constrictionSceneManager.Cheat_SuperSuperFastConstruction)
                BuildAllStages();
            else if(_constrictionSceneManager.Cheat_SuperFastConstruction) {
                var stageIndex = _constructionInteraction.Element.StageIndex;

                for(var index = 0; index < Stages[stageIndex].Elements.Count; index++) {
                    // Upgrades whose object is inactive are skipped, so the cheat builds only
                    // upgrades currently on show.
                    if(Stages[stageIndex].Elements[index].Blueprint.IsUpgrade && !References.StagesRefs[stageIndex].ElementsRefs[index].Object.activeSelf) continue;

                    Stages[stageIndex].Elements[index].ConstructElement();
                }
            } else if(_constrictionSceneManager.Cheat_FastConstruction)
                _constructionInteraction.Element.ConstructElement();
            else {
                if(_constructionInteraction.Resource != null)
                    HandleConstructInteractionWithItemResource();
                else
                    HandleConstructInteractionWithLargeResource();

                if(_constructionInteraction.Element.AreAllResourcesDelivered()) _constructionInteraction.Element.ConstructElement();
            }
        }

        /// <summary>
        /// The locked amount is delivered only when both the unlock and the removal from the
        /// inventory succeed. The tool loses one durability and the hit sound plays either way.
        /// </summary>
        private void HandleConstructInteractionWithItemResource() {
            if(_constructionInteraction.InstigatorEq.Inventory.UnlockItem(_constructionInteraction.Resource.ID, _constructionInteraction.ResourceAmount)
               && _constructionInteraction.InstigatorEq.Inventory.Remove(_constructionInteraction.Resource, _constructionInteraction.ResourceAmount))
                _constructionInteraction.Element.AddResource(_constructionInteraction.Resource, _constructionInteraction.ResourceAmount);

            if(_constructionInteraction.Tool.DurabilityType != DurabilityType.Unbreakable) _constructionInteraction.Tool.TakeDurability(1);

            _audioManager.Post(_constructionInteraction.Tool.SurfaceHitEvent, _constructionInteraction.Interactable.Container.GameObject);
        }

        /// <summary>
        /// Takes the carried large resource. Only if the element accepts it is it dropped, its
        /// sound posted and its object destroyed; a refused resource stays carried.
        /// </summary>
        private void HandleConstructInteractionWithLargeResource() {
            var lrInstManager = _constructionInteraction.Instigator.Container.GetElement<ILargeResourceObjectManager>();
            var largeResource = lrInstManager.GetResource();

            if(largeResource is null) return;

            if(_constructionInteraction.Element.AddResource(largeResource)) {
                lrInstManager.DropResource(largeResource);

                _audioManager.PostAndSwitch(_sceneConfig.LargeResourceConstructionSfxEvent, largeResource.Type.ItemSwitch, largeResource.GO);
                Object.Destroy(largeResource.Container.GameObject);
            }
        }

        /// <summary>
        /// After this, the presentation helpers skip their work until a new hit creates another
        /// interaction.
        /// </summary>
        private void FinishConstructInteraction() {
            _constructionInteraction.FinishInteraction();
            _constructionInteraction = null;
        }
    }
}
