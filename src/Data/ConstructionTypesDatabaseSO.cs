/*
 * Database asset holding construction type definitions, assigned in the inspector through the
 * serialized Elements property.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Databases/Construction/Construction Types Database")]
    public class ConstructionTypesDatabaseSO : DatabaseSO<ConstructionTypeSO>
    {
        [field: SerializeField] public override ConstructionTypeSO[] Elements { get; set; }
    }
}
