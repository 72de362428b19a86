/*
 * Database asset holding every construction blueprint; the backing field of Elements is serialized
 * so the array is edited in the inspector.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Databases/Construction/Construction Blueprints Database")]
    public class ConstructionBlueprintsDatabaseSO : DatabaseSO<ConstructionBlueprintSO>
    {
        [field: SerializeField]
        public override ConstructionBlueprintSO[] Elements { get; set; }
    }
}
