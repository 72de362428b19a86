/*
 * Holds one pair of materials, a default and its ghost counterpart, as a database element that the
 * ghost materials database searches by name.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Databases/Interaction/Ghost Material")]
    public class GhostMaterialSO : DatabaseElementSO
    {
        [SerializeField] private Material _default;
        [SerializeField] private Material _ghost;

        public Material Default => _default;
        public Material Ghost => _ghost;
    }
}
