/*
 * Pairs a mesh renderer with the materials it normally shows.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [Serializable]
    public struct ElementReference
    {
        public MeshRenderer Mesh;
        public Material[] DefaultMaterials;
    }
}
