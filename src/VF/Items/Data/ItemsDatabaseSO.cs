/*
 * Asset listing every item scheme; the inventory fetches it from the project databases to rebuild
 * saved stacks.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    [CreateAssetMenu(menuName = "Databases/Items Database")]
    public class ItemsDatabaseSO : DatabaseSO<ItemSchemeSO>
    {
        [field: SerializeField]
        public override ItemSchemeSO[] Elements { get; set; }
    }
}
