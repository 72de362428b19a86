using System;
using System.Collections.Generic;
using UnityEngine;
using ElleLia.VF.Items;
using ElleLia.VF.Items.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Construction.Data
{
    /// <summary>
    /// Scene objects of a site: its visualizer and the built objects of each stage.
    /// </summary>
    [Serializable]
    public class ConstructionSiteReferences
    {
        // Visualizer of the construction site.
        public GameObject SiteGO;
        // References to the constructed objects.
        public List<ConstructionStageReferences> StagesRefs;

        private bool NullSiteGO => SiteGO == null;
    }

    [Serializable]
    public class ConstructionStageReferences
    {
        // Constructed object with children objects of elements.
        public GameObject StageGO;
        // Constructed objects of individual elements.
        public List<StageElementReferences> ElementsRefs;
    }

    [Serializable]
    public class StageElementReferences
    {
        // Game object of the element.
        public GameObject Object;
        // References of element's meshes.
        public ElementReference[] Refs;
        // Colliders that are added to element's meshes after build.
        public Collider[] Colliders;

        /// <summary>
        /// Collects every mesh renderer under the object and records its current shared materials
        /// as defaults.
        /// </summary>
        public StageElementReferences(GameObject p_object)
        {
            ReassignRefs(p_object);
        }

        /// <summary>
        /// Call again when the object's hierarchy changes, because meshes, default materials and
        /// colliders are all read again from the object.
        /// </summary>
        public void ReassignRefs(GameObject p_object)
        {
            Object = p_object;
            MeshRenderer[] meshes = Object.GetComponentsInChildren<MeshRenderer>();
            Refs = new ElementReference[meshes.Length];
            for (int i = 0; i < Refs.Length; i++)
            {
                Refs[i] = new ElementReference
                {
                    Mesh = meshes[i],
                    DefaultMaterials = meshes[i].sharedMaterials
                };
            }

            // Includes colliders on the root and on every child.
            Colliders = Object.GetComponentsInChildren<Collider>();
        }
    }
}
