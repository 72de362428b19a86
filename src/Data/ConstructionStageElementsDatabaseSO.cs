/*
 * Database asset listing stage element blueprints in Elements, plus a serialized array of upgrade
 * configs stored with the asset.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Databases/Construction/Elements Blueprints Database")]
    public class ConstructionStageElementsDatabaseSO : DatabaseSO<StageElementBlueprintSO>
    {
        [field: SerializeField] public override StageElementBlueprintSO[] Elements { get; set; }
        [SerializeField] private UpgradeConfigSO[] _upgrades;
    }
}
