/*
 * Describes one buildable construction as a Unity asset. It holds a localized name, options for
 * placement and for cutting terrain details, a material, a type and a prefab. Its cost is either a
 * single instant-build item list or an ordered list of stages whose elements each carry their own
 * resource needs. Serialized fields are private and exposed through properties, some with internal
 * setters so code in the same assembly can change them. GetRequiredItemSchemes walks whichever
 * cost path the instant flag selects and reduces the item schemes to a distinct set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Localization.Logic;
using ElleLia.VF.Items.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Configs/Construction/Blueprint", order = 0)]
    public class ConstructionBlueprintSO : DatabaseElementSO
    {
        [SerializeField]
        private LocalizedString _constructionName;
        
        [Tooltip("Use visualizer colliders to cut details from the terrain. The colliders need to be BoxColliders to properly cut the details.")]
        [SerializeField]
        private bool _cutDetails = true;
        
        [SerializeField]
        private float _cutDetailsScale = 1;

        /// <summary>
        /// Chooses the cost path in GetRequiredItemSchemes: when set, only
        /// _instantConstructionRequirements is read and every stage is ignored; when clear, the
        /// reverse.
        /// </summary>
        [SerializeField]
        private bool _instantConstruction;

        [SerializeField]
        private bool _ignoreAlignToNormal;
        
        [SerializeField]
        private bool _checkConstructionArea = true;
        
        [SerializeField]
        private ConstructionMaterialType _materialType = ConstructionMaterialType.Generic;

        [SerializeField]
        private bool _autoPlaceConstruction;

        /// <summary>
        /// The serialized field name differs from the property that exposes it, and Unity stores
        /// values by field name, so renaming this field drops the value saved in existing assets.
        /// </summary>
        [SerializeField] 
        private bool waitAutoplaceUntilBpUnlocked;

        [SerializeField] 
        private bool _cannotDeconstruct;

        /// <summary>
        /// Same as above: the property is ChainConstructing, but saved data is keyed to this field
        /// name.
        /// </summary>
        [SerializeField] 
        private bool _chainConstucting;

        [SerializeField]
        private ConstructionTypeSO _constructionType;
        
        [SerializeField]
        private GameObject _constructionPrefab;

        [SerializeField]
        private InspectorItems _instantConstructionRequirements;

        /// <summary>
        /// Starts as an empty list, so a new asset yields no stage requirements instead of a null
        /// reference.
        /// </summary>
        [SerializeField]
        private List<ConstructionStage> _stages = new List<ConstructionStage>();

        /// <summary>
        /// These are public delegate fields rather than events, so any holder can assign or invoke
        /// them; HideInInspector keeps them out of the inspector.
        /// </summary>
        [HideInInspector]
        public Action<int> OnStageAdded;

        [HideInInspector] 
        public Action<int> OnStageRemoved;

        /// <summary>
        /// Resolves the localized string on every read rather than caching it.
        /// </summary>
        public string Name => _constructionName.GetLocalizedStringImmediateSafe();
        public bool CutDetails { get => _cutDetails; internal set => _cutDetails = value; }
        public float CutDetailsScale => _cutDetailsScale;
        public bool InstantConstruction { get => _instantConstruction; internal set => _instantConstruction = value; }
        public bool IgnoreAlignToNormal => _ignoreAlignToNormal;
        public bool CheckConstructionArea { get => _checkConstructionArea; internal set => _checkConstructionArea = value; }
        public bool AutoPlaceConstruction { get => _autoPlaceConstruction; internal set => _autoPlaceConstruction = value; }
        public bool WaitAutoplaceUntilBpUnlocked { get => waitAutoplaceUntilBpUnlocked; internal set => waitAutoplaceUntilBpUnlocked = value; }
        public bool ChainConstructing { get => _chainConstucting; internal set => _chainConstucting = value; }
        public bool CannotDeconstruct => _cannotDeconstruct;
        
        public GameObject Prefab { get => _constructionPrefab; internal set => _constructionPrefab = value; }
        public ConstructionTypeSO ConstructionType { get => _constructionType; internal set => _constructionType = value; }
        public IReadOnlyList<ConstructionStage> Stages => _stages;
        public ItemReference[] InstantConstructionRequirements => _instantConstructionRequirements.ItemsArray;
        /// <param name="p_ignoreSchemes">The item schemes, that should be ignored from the collection</param>
        public ItemSchemeSO[] GetRequiredItemSchemes(bool p_ignoreUpgrades = true, ItemSchemeSO[] p_ignoreSchemes = null)
        {
            // The capacity of 8 is only an initial size; the set grows as needed and removes
            // duplicate schemes.
            HashSet<ItemSchemeSO> results = new HashSet<ItemSchemeSO>(8);

            if (_instantConstruction)
            {
                foreach (ItemReference itemReference in _instantConstructionRequirements.ItemsArray)
                {
                    // A null ignore list means no filtering; otherwise Contains does a linear
                    // search of the array for each item.
                    if (p_ignoreSchemes == null || !p_ignoreSchemes.Contains(itemReference.ItemScheme))
                    {
                        results.Add(itemReference.ItemScheme);
                    }
                }
            }
            else
            {
                foreach (ConstructionStage stage in _stages)
                {
                    foreach (ConstructionStageElement element in stage.Elements)
                    {
                        StageElementBlueprintSO definition = element.Blueprint;

                        // With p_ignoreUpgrades true (the default), only elements whose blueprint
                        // is not an upgrade contribute; with false, every element contributes.
                        if (!p_ignoreUpgrades || !definition.IsUpgrade)
                        {
                            foreach (ItemReference itemReference in definition.NeededResources.ItemsArray)
                            {
                                if (p_ignoreSchemes == null || !p_ignoreSchemes.Contains(itemReference.ItemScheme))
                                {
                                    results.Add(itemReference.ItemScheme);
                                }
                            }
                        }
                    }
                }
            }

            // The array follows HashSet enumeration order, which is not defined, so callers should
            // not rely on it.
            return results.ToArray();
        }

        /// <summary>
        /// Derives a display name from the asset name. Example: "Stone_Wall_Scheme" becomes "Stone
        /// Wall Scheme" after the underscores are replaced, then "Stone Wall " with a trailing
        /// space once "Scheme" is removed.
        /// </summary>
        public override string ElementName => name.Replace("_", " ").Replace("Scheme", string.Empty).Replace("Definition", string.Empty);
    }
}
