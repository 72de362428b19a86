/*
 * Database asset that lists the interaction definitions, with its elements array serialized
 * through the property's backing field.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Databases/Interaction/Interactions Database")]
    public class InteractionsDatabaseSO : DatabaseSO<InteractionDefinitionSO>
    {
        [field: SerializeField] public override InteractionDefinitionSO[] Elements { get; set; }
    }
}
