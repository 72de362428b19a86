using System;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    /// <summary>
    /// Pairs of default and ghost materials, matched by name so that renderer instances match too.
    /// </summary>
    [CreateAssetMenu(menuName = "Databases/Interaction/Ghost Materials Database")]
    public class GhostMaterialsDatabaseSO : DatabaseSO<GhostMaterialSO>
    {
        [field: SerializeField] public override GhostMaterialSO[] Elements { get; set; }

        /// <summary>
        /// The renderer's materials with each known one swapped for its ghost; unknown ones are kept.
        /// </summary>
        public Material[] GetGhostMaterials(Renderer p_renderer) => Map(p_renderer, x => x.Ghost);

        /// <summary>
        /// The renderer's materials with each known one swapped for its default; unknown ones are kept.
        /// </summary>
        public Material[] GetDefaultMaterials(Renderer p_renderer) => Map(p_renderer, x => x.Default);

        private Material[] Map(Renderer p_renderer, Func<GhostMaterialSO, Material> p_select)
            => p_renderer.sharedMaterials.Select(material =>
            {
                string materialName = material.name.Replace(" (Instance)", "");
                GhostMaterialSO pair = Elements.FirstOrDefault(x => x.Default.name == materialName || x.Ghost.name == materialName);
                return pair != null ? p_select(pair) : material;
            }).ToArray();
    }
}
