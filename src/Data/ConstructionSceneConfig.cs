/*
 * Holds the construction settings asset: layer numbers and masks, an instant-build tilt limit,
 * tool item categories, per-tier hammer yields, visualizer materials, Wwise sound events,
 * per-material effects, and deconstruction options. Callers read each setting through a read-only
 * property. Two lookup methods answer per-case questions: items gained per hammer hit for a tier,
 * and effect data for a material type. HammerTiersInfluence and ConstructionMaterialData are the
 * serializable rows behind those lookups, filled in the inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AK.Wwise;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using UnityEngine.Localization;
using Event = AK.Wwise.Event;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Configs/Construction/Construction Scene Config")]
    public class ConstructionSceneConfigSO : ScriptableObject
    {
        public int VisualizerLayer => _visualizerLayer;
        public int ConstructionLayer => _constructionLayer;
        public int ConstructionAreaLayer => _constructionAreaLayer;
        public LayerMask ConstructionElementsStaticLayerMask => _constructionElementsStaticLayerMask;
        public LayerMask ConstructionCollideLayerMask => _contructionCollideLayerMask;
        public LayerMask ConstructionRemovalLayerMask => _constructionRemovalLayerMask;
        public float MaxInstantConstructionsTiltAngle => _maxInstantConstructionsTiltAngle;
        public ConstructionBlueprintSO[] LockedConstructionsOnStartup => _lockedConstructionsOnStartup;
        public EquipmentSlotDefinitionSO Tool1SlotDefinition => _tool1SlotDefinition;

        /// <summary>
        /// Range(0, 31) keeps these to Unity's 32 layer indices. These hold single layer numbers,
        /// while the LayerMask fields below are bit sets.
        /// </summary>
        [SerializeField, Range(0, 31)] private int _visualizerLayer = 10;
        [SerializeField, Range(0, 31)] private int _constructionLayer = 8;
        [SerializeField, Range(0, 31)] private int _constructionAreaLayer = 20;
        /// <summary>
        /// The default 1 &lt;&lt; 28 sets only bit 28, so the mask starts out matching layer 28
        /// alone.
        /// </summary>
        [SerializeField] private LayerMask _constructionElementsStaticLayerMask = 1 << 28;
        [SerializeField] private LayerMask _contructionCollideLayerMask;
        [SerializeField] private LayerMask _constructionRemovalLayerMask;
        [SerializeField] private float _maxInstantConstructionsTiltAngle = 25f;
        [SerializeField] private EquipmentSlotDefinitionSO _tool1SlotDefinition;
        [SerializeField] private ConstructionBlueprintSO[] _lockedConstructionsOnStartup;
        [SerializeField] private ItemCategorySO _hammersCategory;
        [SerializeField] private ItemCategorySO _shovelsCategory;
        [SerializeField] private ItemCategorySO _hoesCategory;
        [SerializeField] private List<HammerTiersInfluence> _hammerTiersInfluences;
        [SerializeField] private Material _visualizationGreenMat;
        [SerializeField] private Material _visualizationRedMat;

        /// <summary>
        /// Event resolves to AK.Wwise.Event through the alias at the top, which avoids a clash with
        /// UnityEngine.Event.
        /// </summary>
        [SerializeField] private Event _constructionSfxEvent;
        [SerializeField] private Event _destructionSfxEvent;
        [SerializeField] private Event _largeResourceConstructionSfxEvent;
        [SerializeField] private ConstructionMaterialData[] _constructionMaterialDatas;

        [SerializeField] private bool _useConstructionArea;
        [SerializeField, Range(0,1)] private float _deconstructioRecoveredResourcePercentage;
        [SerializeField] private LocalizedString _deconstructionUnavailableLargeResource;
        [SerializeField] private LocalizedString _deconstructionUnavailableByGameProgress;

        [SerializeField] private TutorialNoteSO _moduleRadialNote;

        public LocalizedString DeconstructionUnavailableLargeResource => _deconstructionUnavailableLargeResource;
        public LocalizedString DeconstructionUnavailableByGameProgress => _deconstructionUnavailableByGameProgress;

        public ItemCategorySO HammersCategory => _hammersCategory;

        public ItemCategorySO ShovelsCategory => _shovelsCategory;

        public ItemCategorySO HoesCategory => _hoesCategory;

        /// <summary>
        /// This is internal rather than public because HammerTiersInfluence is internal, and a
        /// public member cannot expose a less accessible type.
        /// </summary>
        internal List<HammerTiersInfluence> HammerTiersInfluences => _hammerTiersInfluences;

        public Material VisualizationGreenMat => _visualizationGreenMat;
        public Material VisualizationRedMat => _visualizationRedMat;

        public Event ConstructionSfxEvent => _constructionSfxEvent;
        public Event DestructionSfxEvent => _destructionSfxEvent;
        public Event LargeResourceConstructionSfxEvent => _largeResourceConstructionSfxEvent;
        public bool UseConstructionArea => _useConstructionArea;
        public float DeconstructionRecoveredResourcePercentage => _deconstructioRecoveredResourcePercentage;
        public TutorialNoteSO ModuleRadialNote => _moduleRadialNote;

        /// <summary>
        /// Scans the list in order and returns ItemsPerHit of the first entry whose Tier matches,
        /// so any later duplicate is ignored. For example, with rows (A, 2) and (B, 4), tier B
        /// yields 4. When no row matches, it logs an error and falls back to 1.
        /// </summary>
        public int GetItemsPerHammerHit(ToolData.Tier p_hammerTier)
        {
            foreach (HammerTiersInfluence influence in _hammerTiersInfluences)
            {
                if (influence.Tier == p_hammerTier)
                {
                    return influence.ItemsPerHit;
                }
            }

            Debug.LogError($"Failed to get config for \"{p_hammerTier}\" hammer tier!");
            return 1;
        }

        public ConstructionMaterialData GetMaterialData(ConstructionMaterialType p_matType)
        {
            // Returns the first row with a matching MaterialType, or null when none matches, since
            // ConstructionMaterialData is a class.
            return _constructionMaterialDatas.FirstOrDefault(x => x.MaterialType == p_matType);
        }
    }

    /// <summary>
    /// One inspector row that pairs a hammer tier with the number of items each hit gives.
    /// </summary>
    [Serializable]
    internal class HammerTiersInfluence
    {
        public ToolData.Tier Tier => _tier;
        public int ItemsPerHit => _itemsPerHit;

        [SerializeField] private ToolData.Tier _tier;
        [SerializeField] private int _itemsPerHit;

        /// <summary>
        /// A row built in code starts at zero items per hit until its value is edited.
        /// </summary>
        public HammerTiersInfluence(ToolData.Tier p_tier)
        {
            _tier = p_tier;
            _itemsPerHit = 0;
        }
    }

    /// <summary>
    /// Per-material row holding hit, construction and destruction effects plus a Wwise surface
    /// switch. GetMaterialData selects a row by MaterialType.
    /// </summary>
    [Serializable]
    public class ConstructionMaterialData
    {
        [SerializeField] public ConstructionMaterialType MaterialType;
        public UnityEngine.VFX.VisualEffect HitVfx;
        public UnityEngine.VFX.VisualEffect ConstructionVfx;
        public UnityEngine.VFX.VisualEffect DestructionVfx;
        public AK.Wwise.Switch SurfaceSwitch;
    }
}
