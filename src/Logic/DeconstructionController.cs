/*
 * Drives deconstruction of a placed construction: it watches the player's construction mode and
 * the construction's state, swaps object layers and tints to show ghost elements or make the
 * object selectable, and when a deconstruction interaction starts it refunds resources and
 * destroys the object. The mode handler runs on construction state changes, site stage setup,
 * Refresh and the player's mode changes; hooking the player is deferred when no player exists yet.
 * Every layer change is recorded in _originalLayers and undone before the next mode is applied.
 * TryCreateInteraction must come before AssignToInteraction, and Dispose removes the player
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Audio.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;
namespace ElleLia.VF.Construction.Logic
{
    internal class DeconstructionController
    {
        private readonly IObjectContainer _container;
        private readonly InteractionSceneConfigSO _interactionConfig;
        private readonly ConstructionSceneConfigSO _sceneConfig;
        private readonly ConstructionObjectManager _constructionManager;
        private readonly ISceneAudioManager _audioManager;
        /// <summary>
        /// Null until a player exists and is initialized; the mode handler does nothing while it is
        /// null.
        /// </summary>
        private ConstructionPlayerManager _constructionPlayerManager;

        /// <summary>
        /// Optional site; when absent, resources are refunded from the blueprint's
        /// instant-construction requirements instead.
        /// </summary>
        [CanBeNull] private readonly ConstructionSite _siteManager;
        /// <summary>
        /// Set by TryCreateInteraction and cleared once deconstruction has finished.
        /// </summary>
        private DeconstructionInteraction _interaction;
        /// <summary>
        /// Hooks the player once it is set; kept so Dispose can unsubscribe it.
        /// </summary>
        private Action _setPlayerHandler;

        /// <summary>
        /// Every object whose layer was changed, with the layer it had, so RestoreLayers can put
        /// each one back.
        /// </summary>
        private readonly List<(GameObject gameObject, int originalLayer)> _originalLayers = new List<(GameObject, int)>();

        #region Constructor

        public DeconstructionController(IObjectContainer p_container)
        {
            _container = p_container;
            _interactionConfig = _container.Scene.GetElement<IInteractionSceneManager>().Config;
            _sceneConfig = _container.Scene.GetElement<IConstructionSceneManager>().Config;
            _constructionManager = _container.GetElement<ConstructionObjectManager>();
            // Passing false lets this lookup return null, which every later use of _siteManager
            // checks.
            _siteManager = _container.GetElement<ConstructionSite>(false);
            _audioManager = _container.Scene.GetElement<ISceneAudioManager>();
            // Any construction state change re-applies layers, tint and selectability for the
            // current player mode.
            _constructionManager.OnStateChanged += _ => { Refresh(); };
            if (_siteManager != null)
            {
                _siteManager.OnStageSetup += _ =>
                {
                    Refresh();
                };
            }

            // With a player already present, hook its mode changes now and apply the current mode
            // immediately.
            if (_container.Scene.Project.Player != null)
            {
                _constructionPlayerManager = _container.Scene.Project.Player.GetElement<ConstructionPlayerManager>();
                _constructionPlayerManager.OnModeChange += PlayerChangeConstructModeHandler;
                PlayerChangeConstructModeHandler();
                return;
            }
            // Otherwise wait for a player to be set, then wait again for its container to finish
            // initializing before reading its construction manager; the outer handler is kept so
            // Dispose can remove it.
            _container.Scene.Project.OnSetPlayer += _setPlayerHandler = () =>
            {
                var playerContainer = (ObjectContainer)_container.Scene.Project.Player;
                playerContainer.OnInitializedElement += () =>
                {
                    _constructionPlayerManager = playerContainer.GetElement<ConstructionPlayerManager>();
                    _constructionPlayerManager.OnModeChange += PlayerChangeConstructModeHandler;
                    PlayerChangeConstructModeHandler();
                };
            };
        }
        #endregion
        #region Public - Methods
        public void Refresh()
        {
            PlayerChangeConstructModeHandler();
        }
        public void Dispose()
        {
            // When the player existed at construction time, _setPlayerHandler is null and this
            // removal leaves the event unchanged.
            _container.Scene.Project.OnSetPlayer -= _setPlayerHandler;
            if (_constructionPlayerManager != null)
            { _constructionPlayerManager.OnModeChange -= PlayerChangeConstructModeHandler; }
        }

        public IDeconstructAvailabilityResult GetDeconstructAvailability()
        {
            // A blueprint flagged as not deconstructible wins over whatever the implementer would
            // report.
            if (_constructionManager.Blueprint.CannotDeconstruct)
            {
                return new UnavailableDeconstruction();
            }

            var result = _constructionManager.Implementer.GetDeconstructAvailability();
            // An implementer that returns null means no objection, so deconstruction is treated as
            // available.
            result ??= new AvailableDeconstruction();
            return result;
        }

        public bool TryCreateInteraction(IInteractionObjectManager p_insitgator, RaycastHit p_hitData, out Interaction.Logic.Interaction p_interaction)
        {
            p_interaction = null;
            if (!GetDeconstructAvailability().CanDeconstruct)
            { return false; }
            // The new interaction is kept in _interaction so AssignToInteraction and the start
            // handler can reach it.
            _interaction = new DeconstructionInteraction(p_insitgator, _constructionManager);
            p_interaction = _interaction;
            return true;
        }

        /// <summary>
        /// Requires a prior successful TryCreateInteraction; otherwise _interaction is null.
        /// </summary>
        public void AssignToInteraction()
        {
            _interaction.OnStartInteraction += HandleDeconstructInteraction;
        }

        #endregion

        #region Private - Methods

        private void HandleDeconstructInteraction()
        {
            // The sound is posted on the interactable's object before that object is destroyed
            // further down.
            _audioManager.Post(_sceneConfig.DestructionSfxEvent, _interaction.Interactable.Container.GameObject);
            // Refunded items go into the inventory of whoever started the interaction.
            var inventory = _interaction.Instigator.Container.GetElement<IInventoryObjectManager>();
            if (_siteManager != null)
            {
                _siteManager.RecoverResources(inventory);
            }
            else
            {
                foreach (var reference in _constructionManager.Blueprint.InstantConstructionRequirements)
                {
                    // Refund is rounded up per item: a requirement of 5 at a 0.5 recovery
                    // percentage gives 2.5, so 3 are returned; a percentage of 0 returns 0.
                    var amount = Mathf.CeilToInt(reference.GetAmount() * _sceneConfig.DeconstructionRecoveredResourcePercentage);
                    inventory.Add(reference.ItemScheme, string.Empty, amount);
                }
            }
            // The interaction is finished and released, the implementer and contained objects are
            // notified, and the container is destroyed last so the earlier steps still see the
            // object.
            _interaction.FinishInteraction();
            _interaction = null;
            _constructionManager.Implementer.OnConstructionDeconstruct();
            _constructionManager.EnableObjectsFromInside();
            Object.Destroy(_container.GameObject);
        }

        /// <summary>
        /// Called on Player change Construction mode
        /// </summary>
        private void PlayerChangeConstructModeHandler()
        {
            // Without a player manager nothing is applied, not even the interactable update below.
            if (_constructionPlayerManager == null)
            { return; }
            // The site, when present, gets both the current and previous mode before this object's
            // own handling.
            _siteManager?.PlayerChangeConstructModeHandler(_constructionPlayerManager.CurrentMode, _constructionPlayerManager.PrevMode);
            switch (_constructionManager.State)
            {
                case ConstructionState.Site:
                case ConstructionState.Built:
                    // Layers and tint are reset first, so switching between modes never stacks one
                    // mode's changes on another's, and selection is off unless deconstruct mode
                    // turns it on.
                    RestoreLayers();
                    ResetColor();
                    _constructionManager.CanBeSelected = false;
                    switch (_constructionPlayerManager.CurrentMode)
                    {
                        case PlayerConstructionMode.CONSTRUCT:
                            ChangeLayersToGhostInteraction();
                            break;
                        case PlayerConstructionMode.DECONSTRUCT:
                            // In deconstruct mode, only deconstructible blueprints become
                            // selectable, move to the interaction layer and get the red tint;
                            // others stay in their reset look.
                            if (!_constructionManager.Blueprint.CannotDeconstruct)
                            {
                                _constructionManager.CanBeSelected = true;
                                ChangeLayersToInteraction();
                                SetDeconstructionColor();
                            }
                            break;
                    }
                    break;
            }
            // Runs for every construction state, including ones outside Site and Built that left
            // layers and tint untouched.
            _constructionManager.PublishInteractableUpdate();
        }
        private void ChangeLayersToGhostInteraction()
        {
            // Blueprints built instantly and without a site have no stage elements to show as
            // ghosts.
            if (_constructionManager.Blueprint.InstantConstruction && _constructionManager.Site == null)
            { return; }
            foreach (var stage in _constructionManager.Site.Stages)
            {
                foreach (var stageElement in stage.Elements)
                {
                    // Only elements still unbuilt move to the ghost layer; constructed ones keep
                    // their layers.
                    if (stageElement.IsConstructed)
                    { continue; }
                    // Finds the scene object for the element through the site's stage and element
                    // indices.
                    var elementRef = _constructionManager.Site.References.StagesRefs[stageElement.StageIndex].ElementsRefs[stageElement.Index];
                    ChangeAndSaveObjectLayers(elementRef.Object, _interactionConfig.InteractionGhostLayerMask);
                }
            }
        }
        private void ChangeLayersToInteraction()
        {
            ChangeAndSaveObjectLayers(_container.GameObject, _interactionConfig.InteractionLayerMask);
        }
        private void ChangeAndSaveObjectLayers(GameObject p_gameObject, int p_layer)
        {
            // Walks the hierarchy depth first with a list used as a stack instead of recursion.
            var stack = new List<GameObject>(64);
            stack.Add(p_gameObject);
            while (stack.Count > 0)
            {
                var current = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                // Tests the object's layer bit in the static mask; for layer 9 that is bit 512. A
                // matching object is skipped together with all its children, since they are never
                // pushed.
                if ((_sceneConfig.ConstructionElementsStaticLayerMask & 1 << current.layer) > 0)
                { continue; }
                var originalLayer = current.layer;
                // Recorded before the change, so RestoreLayers can undo it.
                _originalLayers.Add((current, originalLayer));
                current.layer = p_layer;
                // An object whose original layer is 18 keeps that layer, though it is still
                // recorded and its children are still visited.
                if (originalLayer == 18)
                { current.layer = originalLayer; }
                for (var i = 0; i < current.transform.childCount; i++)
                {
                    stack.Add(current.transform.GetChild(i).gameObject);
                }
            }
        }
        private void RestoreLayers()
        {
            // Objects destroyed since they were recorded compare equal to null in Unity and are
            // skipped; the list is emptied either way.
            foreach (var (go, layer) in _originalLayers)
            {
                if (go != null)
                { go.layer = layer; }
            }
            _originalLayers.Clear();
        }
        /// <summary>
        /// Writes whichever of the two colour properties the material's shader has; a material with
        /// neither is left unchanged.
        /// </summary>
        private void SetMaterialColor(Material p_material, Color p_color)
        {
            if (p_material.HasColor("_ColorMultiply"))
            { p_material.SetColor("_ColorMultiply", p_color); }
            if (p_material.HasColor("_BaseColor"))
            { p_material.SetColor("_BaseColor", p_color); }
        }
        private void SetDeconstructionColor()
        {
            var color = new Color(0.96f, 0.03f, 0.03f);
            // Reading .materials gives each renderer its own material instances, so the shared
            // material assets are not tinted.
            var meshes = _container.GameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in meshes)
            {
                var materials = meshRenderer.materials;
                foreach (var material in materials)
                {
                    SetMaterialColor(material, color);
                }
            }

            var skinnedMeshes = _container.GameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var skinedMeshRenderer in skinnedMeshes)
            {
                var materials = skinedMeshRenderer.materials;
                foreach (var material in materials)
                {
                    SetMaterialColor(material, color);
                }
            }
        }
        private void ResetColor()
        {
            var defaultColor = Color.white;
            var meshes = _container.GameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in meshes)
            {
                var materials = meshRenderer.materials;
                foreach (var material in materials)
                {
                    SetMaterialColor(material, defaultColor);
                }
                // Slots whose instance differs from the shared material have that instance
                // destroyed and are pointed back at the shared material.
                for (var i = 0; i < meshRenderer.materials.Length; i++)
                {
                    if (meshRenderer.materials[i] != meshRenderer.sharedMaterials[i])
                    {
                        Object.Destroy(meshRenderer.materials[i]);
                        materials[i] = meshRenderer.sharedMaterials[i];
                    }
                }
                // .materials gives a copy, so the changed slots are written back.
                meshRenderer.materials = materials;
            }

            var skinnedMeshes = _container.GameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var skinedMeshRenderer in skinnedMeshes)
            {
                var materials = skinedMeshRenderer.materials;
                foreach (var material in materials)
                {
                    SetMaterialColor(material, defaultColor);
                }
                for (var i = 0; i < skinedMeshRenderer.materials.Length; i++)
                {
                    if (skinedMeshRenderer.materials[i] != skinedMeshRenderer.sharedMaterials[i])
                    {
                        Object.Destroy(skinedMeshRenderer.materials[i]);
                        materials[i] = skinedMeshRenderer.sharedMaterials[i];
                    }
                }
                // .materials gives a copy, so the changed slots are written back.
                skinedMeshRenderer.materials = materials;
            }
        }
        #endregion
    }
}
