using System.Linq;
using ElleLia.Core.Statistics.Data;

namespace ElleLia.VF.Items.Data
{
    public static class ItemsUtils
    {
        /// <summary>
        /// Deep copy, so changing a copied modifier leaves the source untouched.
        /// </summary>
        public static StatModifiersReference[] CopyStatModifiers(StatModifiersReference[] p_source) =>
            p_source.Select(x => new StatModifiersReference(x.StatID,
                x.Modifiers.Select(m => new StatisticModifier(m.Value)).ToArray())).ToArray();
    }
}
