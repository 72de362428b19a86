/*
 * Construction type definition whose display name comes from its asset name.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Definitions/Construction/Construction Type")]
    public class ConstructionTypeSO : DatabaseElementSO
    {
        /// <summary>
        /// For example, "ConstructionType_Wall" becomes "Type_Wall", then "_Wall", then " Wall",
        /// and finally "Wall".
        /// </summary>
        public override string ElementName =>
            TextUtility.RemoveWhitespaces(name).Replace("Construction", "").Replace("Type", "").Replace("_", " ").Trim();
    }
}
