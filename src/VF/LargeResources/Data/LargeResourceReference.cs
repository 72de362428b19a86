/*
 * A large resource type with a count, serializable and editable at runtime through Amount.
 */
using System;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.LargeResources.Data
{
    [Serializable]
    public class LargeResourceReference
    {
        [SerializeField] private LargeResourceTypeSO _type;
        [SerializeField] private int _amount;

        public LargeResourceTypeSO Type => _type;
        /// <summary>
        /// Reads the element ID of the type, so a null type throws.
        /// </summary>
        public UintID ID => _type.ElementID;

        public int Amount
        {
            get => _amount;
            set => _amount = value;
        }

        public LargeResourceReference(LargeResourceTypeSO p_type, int p_amount)
        {
            _type = p_type;
            _amount = p_amount;
        }
    }
}
