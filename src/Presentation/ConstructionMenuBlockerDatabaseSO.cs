/*
 * Database asset holding the construction menu blocker definitions, with its element array
 * serialized through the property's backing field.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "Databases/Construction/Construction Menu Blockers Database")]
    public class ConstructionMenuBlockerDatabaseSO : DatabaseSO<ConstructionMenuBlockerDefinitionSO>
    {
        [field:SerializeField] public override ConstructionMenuBlockerDefinitionSO[] Elements { get; set; }
    }
}
