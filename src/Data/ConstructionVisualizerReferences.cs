/*
 * Holds the visualizer object spawned before construction and its mesh renderer. Setup takes Mesh
 * from the object or its children, adds a renderer to the root when none is found, and does
 * nothing without an object.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [Serializable]
    public class ConstructionVisualizerReferences
    {
        // Visualizer object that is spawned before construction.
        public GameObject VisualizerGO;
        // Constrution visualizer mesh.
        public MeshRenderer Mesh;

        private void Setup()
        {
            if (VisualizerGO == null)
            {
                return;
            }

            Mesh = VisualizerGO.GetComponentInChildren<MeshRenderer>();
            if (Mesh == null)
            {
                Mesh = VisualizerGO.AddComponent<MeshRenderer>();
            }
        }
    }
}
