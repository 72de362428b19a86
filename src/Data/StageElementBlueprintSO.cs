/*
 * Defines one buildable element as an asset: its prefab, localized name, material, required items
 * and large resources. Option flags mark it as a module, a functional object or an upgrade, each
 * with its extra settings. The file also declares the enums those settings use.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.LargeResources.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(
        menuName = "Configs/Construction/Element Blueprint",
        order = 1)]
    public class StageElementBlueprintSO : DatabaseElementSO
    {
        #region PROPERTIES

        /// <summary>
        /// Removes every "SO" and turns underscores into spaces, so an asset named "Wood_Wall_SO"
        /// shows as "Wood Wall " with a trailing space.
        /// </summary>
        public override string ElementName => name.Replace("SO", "").Replace("_", " ");
        /// <summary>
        /// Falls back to "-" when no localized name is set or the name is empty.
        /// </summary>
        public string Name => _localizedName == null || _localizedName.IsEmpty ? "-" : _localizedName.GetLocalizedString();
        public ConstructionMaterialType Material => _material;
        public GameObject Prefab => _prefab;
        public InspectorItems NeededResources => _neededResources;
        public LargeResourceReference[] NeededLargeResources => _neededLargeResources;

        /// <summary>
        /// Each flag is independent, so one element can be a module, a functional object and an
        /// upgrade at the same time.
        /// </summary>
        public bool IsModular => _options.HasFlag(ElementOptions.Module);

        public ModuleType ModuleType => _moduleType;

        public bool IsFunctionalObject => _options.HasFlag(ElementOptions.FunctionalObject);

        public GameObject FunctionalPrefab => _functionalPrefab;

        public bool IsUpgrade => _options.HasFlag(ElementOptions.Upgrade);

        public UpgradeConfigSO UpgradeConfig => _upgradeConfig;

        #endregion

        #region FIELDS

        [SerializeField]
        private GameObject _prefab;

        [SerializeField]
        private LocalizedString _localizedName;

        [SerializeField]
        private ConstructionMaterialType _material;

        [SerializeField]
        private InspectorItems _neededResources;

        [SerializeField]
        private LargeResourceReference[] _neededLargeResources;

        [SerializeField]
        private ElementOptions _options;

        [SerializeField]
        private ModuleType _moduleType;

        [SerializeField]
        private GameObject _functionalPrefab;

        [SerializeField]
        private UpgradeConfigSO _upgradeConfig;

        #endregion
    }

    public enum ConstructionMaterialType
    {
        Wood,
        Stone,
        Metal,
        Generic
    }

    /// <summary>
    /// No member is zero, so a value of 0 means no options are set.
    /// </summary>
    [Flags]
    public enum ElementOptions
    {
        FunctionalObject = 1,
        Upgrade = 2,
        Module = 4,
    }

    public enum ModuleType
    {
        Wall2x2,
        Wall3x2,
        Wall4x2,
        DoorForWall2x2,
        DoorForWall3x2,
        DoorForWall4x2,
        Warehouse_Site,
    }
}
