/*
 * Component that copies an item scheme's icon onto its serialized image when Setup is called.
 */
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    public class ConstructionRadialResourceReferences : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;

        public void Setup(ItemSchemeSO p_itemScheme)
        {
            _iconImage.sprite = p_itemScheme.Data.Icon;
        }
    }
}
