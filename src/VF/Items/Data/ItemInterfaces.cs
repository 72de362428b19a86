/*
 * Contracts and an enum shared by item kinds; the only value defined here is the efficiency
 * statistic ID that sharpening uses.
 */
using System;
using ElleLia.Core.Architecture.Data;
using UnityEngine;
using UnityEngine.Analytics;

namespace ElleLia.VF.Items.Data
{
    public enum DurabilityType
    {
        None = 0,
        Full = 1,
        Unbreakable = 2,
    }

    public interface IDurableItem
    {
        UlongID ID { get; }
        Guid GUID { get; }
    }

    public interface IDurableItemScheme
    {
    }

    public interface ISharpenableItem
    {
        /// <summary>
        /// Statistic whose first modifier sharpening boosts.
        /// </summary>
        public static readonly UintID EfficiencyStatisticID = 1u;
    }

    public interface IPrefabItemData
    {
        /// <summary>
        /// EquippableItemData has a method of the same shape, and it returns one prefab for every
        /// argument.
        /// </summary>
        GameObject GetPrefab(Gender p_gender, bool p_forPlayer);
    }
}
