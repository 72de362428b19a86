/*
 * Drives the placement preview of one construction object. It sets up the child
 * ConstructionTriggers from the scene config, swaps the preview mesh between green and red
 * materials, and follows the object's state. The constructor subscribes to OnStateChanged, so each
 * transition runs RefreshConstructionState, which shows or hides the preview and destroys the
 * triggers in Site and Built. While IsLoading is true, entering those states leaves the triggers
 * in place. Callers query the triggers for area containment, overlaps and objects to remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    internal class VisualizerController
    {
        private readonly ConstructionObjectManager _construction;
        private readonly ConstructionSceneConfigSO _sceneConfig;
        private ConstructionTriggers[] _constructionTriggers;
        private Material[] _redMaterials;
        private Material[] _greenMaterials;
        /// <summary>
        /// Starts false, so the constructor's SetValid(true) sees a change and applies the green
        /// materials.
        /// </summary>
        private bool _canPlace;
        
        public bool IsLoading = false;

        public VisualizerController(ConstructionObjectManager p_construction, ConstructionSceneConfigSO p_sceneConfig)
        {
            _construction = p_construction;
            _sceneConfig = p_sceneConfig;

            _constructionTriggers = _construction.VisualizerReferences.VisualizerGO.GetComponentsInChildren<ConstructionTriggers>();
            foreach (var trigger in _constructionTriggers)
            {
                trigger.RemovalMask = _sceneConfig.ConstructionRemovalLayerMask;
                trigger.BlockingMask = _sceneConfig.ConstructionCollideLayerMask;
                trigger.ConstructionAreaLayer = _sceneConfig.ConstructionAreaLayer;

                //fix for phisiks under visualizer
                trigger.Rigidbody.isKinematic = false;
                trigger.Rigidbody.interpolation = RigidbodyInterpolation.None;
                var colliders = trigger.gameObject.GetComponentsInChildren<Collider>();
                foreach (var collider in colliders)
                {
                    // Every child collider becomes a trigger, so the preview reports contacts
                    // without pushing other bodies.
                    collider.isTrigger = true;
                }
            }

            _redMaterials = GenerateMaterialsArray(_sceneConfig.VisualizationRedMat);
            _greenMaterials = GenerateMaterialsArray(_sceneConfig.VisualizationGreenMat);
            
            SetValid(true);
            // The preview starts hidden even though its materials are already green.
            SetVisualizerVisibility(false);
            // The state argument is ignored, because RefreshConstructionState reads
            // _construction.State directly.
            _construction.OnStateChanged += (_) => RefreshConstructionState();
        }

        public void RefreshConstructionState()
        {
            if (_construction.State == ConstructionState.Disabled)
            {
                _construction.VisualizerReferences.VisualizerGO.SetActive(false);
            }
            else if (_construction.State == ConstructionState.Visualizer)
            {
                _construction.VisualizerReferences.Mesh.enabled = true;
                _construction.VisualizerReferences.VisualizerGO.SetActive(true);
            }
            else if(_construction.State == ConstructionState.Site)
            {
                // Site keeps the object active but hides the preview mesh, then drops the
                // triggers.
                _construction.VisualizerReferences.Mesh.enabled = false;
                _construction.VisualizerReferences.VisualizerGO.SetActive(true);
                DisposeTriggers();
            }
            else if (_construction.State == ConstructionState.Built)
            {
                _construction.VisualizerReferences.VisualizerGO.SetActive(false);
                DisposeTriggers();
            }
        }

        /// <summary>
        /// Merges every trigger's ToRemove list, keeping duplicates across triggers; after disposal
        /// the result is empty.
        /// </summary>
        public List<GameObject> GetObjectsToRemove()
        {
            var result = new List<GameObject>();
            foreach (var constructionTrigger in _constructionTriggers)
            {
                result.AddRange(constructionTrigger.ToRemove);
            }
            return result;
        }

        public bool IsAllTriggerInArea()
        {
            // All on an empty array is true, so after disposal this always reports in-area.
            return _constructionTriggers.All((trigger) => trigger.IsInArea);
        }

        public bool IsAnyTriggerInOverlapping()
        {
            // Any on an empty array is false, so after disposal nothing counts as overlapping.
            return _constructionTriggers.Any((trigger) => trigger.IsOverlapping);
        }

        public void SetVisualizerVisibility(bool p_show)
        {
            _construction.VisualizerReferences.VisualizerGO.SetActive(p_show);
        }

        private void DisposeTriggers()
        {
            if (IsLoading)
            {
                return;
            }
            
            foreach (var trigger in _constructionTriggers)
            {
                var rigidbody = trigger.Rigidbody;
                UnityEngine.Object.Destroy(trigger);
                UnityEngine.Object.Destroy(rigidbody);
            }

            // The empty array keeps later queries from touching destroyed components.
            _constructionTriggers = Array.Empty<ConstructionTriggers>();
        }

        public void SetValid(bool p_mode)
        {
            // Materials are reassigned only when the mode changes, so repeated calls with the same
            // value do nothing.
            if (_canPlace != p_mode)
            {
                _canPlace = p_mode;
                SetMaterials(_canPlace ? _greenMaterials : _redMaterials);
            }
        }
        
        private Material[] GenerateMaterialsArray(Material p_baseMaterial)
        {
            // Holds one entry per current material slot, all set to the same base material, so
            // assigning it recolors every submesh.
            var result = new Material[_construction.VisualizerReferences.Mesh.materials.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = p_baseMaterial;
            }
            return result;
        }
        
        private void SetMaterials(Material[] p_materials)
        {
            _construction.VisualizerReferences.Mesh.materials = p_materials;
        }
    }
}
