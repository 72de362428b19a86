/*
 * Asset listing every large resource type, filled in the inspector.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.LargeResources.Data
{
    [CreateAssetMenu(menuName = "Databases/Large Resources/Large Resources Database")]
    public class LargeResourcesDatabaseSO : DatabaseSO<LargeResourceTypeSO>
    {
        /// <summary>
        /// field: puts SerializeField on the backing field so Unity serializes the overridden
        /// property.
        /// </summary>
        [field: SerializeField] public override LargeResourceTypeSO[] Elements { get; set; }
    }
}
