/*
 * A database element that records which interaction input starts interactions of this definition.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Databases/Interaction/Interaction Definition")]
    public class InteractionDefinitionSO : DatabaseElementSO
    {
        [SerializeField] private InteractionInput _input;

        public InteractionInput Input => _input;
    }
}
