/*
 * Serializable pair linking an item category to the interaction inputs that a held tool of that
 * category allows; CheckInput uses the first entry matching the category.
 */
using System;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Tools.Data
{
    [Serializable]
    public class InputToCategory
    {
        [SerializeField]
        private ItemCategorySO _category;

        [SerializeField]
        private InteractionInput[] _inputs;

        public ItemCategorySO Category => _category;
        public InteractionInput[] Inputs => _inputs;
    }
}
