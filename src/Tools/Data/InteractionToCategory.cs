/*
 * Serializable pair linking an item category to interaction definitions; with a tool of that
 * category, the current input must match one of their inputs.
 */
using System;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Tools.Data
{
    [Serializable]
    public class InteractionToCategory
    {
        [SerializeField]
        private ItemCategorySO _category;

        [SerializeField]
        private InteractionDefinitionSO[] _interactions;

        public ItemCategorySO Category => _category;
        public InteractionDefinitionSO[] Interactions => _interactions;
    }
}
