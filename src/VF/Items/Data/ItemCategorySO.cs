/*
 * Empty asset type; item data points to one instance as its category.
 */
using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    [CreateAssetMenu(menuName = "Definitions/Items/Item Category")]
    public class ItemCategorySO : ScriptableObject
    {
    }
}
