/*
 * Declares the serialized settings and contracts of the construction radial menu. The settings
 * cover the root group, per-module groups, icon animation and selection values, the blocked text,
 * background sprites and a default exit tab. The interfaces cover the menu controller, its groups,
 * elements and tabs. The controller is initialized with a scene container, a hide callback and
 * item schemes to ignore, then answers availability, click and description requests for each
 * element.
 */
using System;
using ElleLia.Core.Architecture.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Construction.Data;
using UnityEngine.Localization;
using ElleLia.VF.Items;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;

namespace ElleLia.VF.Construction.Presentation
{
    [Serializable]
    public struct ConstructionUIData
    {
        public ConstructionUIGroupSO ConstructionRadialMenuGroup;
        public ModuleGroup[] ModuleGroups;
        
        /// <summary>
        /// Range attributes bound the inspector sliders: anim time 0 to 1, X scale 1 to 2,
        /// selection offset -100 to 100.
        /// </summary>
        [Range(0f, 1f)]
        public float RadialIconAnimTime;
        [Range(1f, 2f)]
        public float RadialIconScaleX;
        [Range(-100f, 100f)]
        public int RadialIconSelectionY;

        public LocalizedString BlockedbyTechText;
        /// <summary>
        /// Normal and greyed arrays hold the same kind of sprite entry, so each state has its own
        /// backgrounds.
        /// </summary>
        public RadialElementSprite[] RadialElementSprites;
        public RadialElementSprite[] RadialGreyElementSprites;

        public ConstructionUITabSO DefaultExitTab;
    }

    /// <summary>
    /// Pairs a background sprite with an integer Fraction value.
    /// </summary>
    [Serializable]
    public struct RadialElementSprite
    {
        public Sprite Background;
        public int Fraction;
    }
    [Serializable]
    public struct ModuleGroup
    {
        public ModuleType Module;
        public ConstructionUIGroupSO UiGroup;
    }

    public interface IConstructionRadialMenuController
    {
        void Initialize(ISceneContainer p_container, Action p_hideRadialMenu, ItemSchemeSO[] p_ignoreItemSchemes);
        
        bool IsAvailable(IConstructionUIElement p_uiBlueprint);

        bool HandleUIBlueprintClick(IConstructionUIElement p_uiBlueprint);

        /// <summary>
        /// Fills the given resource title, resource text and image groups, and description title
        /// and text for one element, returning a bool to the caller.
        /// </summary>
        bool SetupBlueprintDescription(IConstructionUIElement p_uiBlueprint, TextMeshProUGUI p_resourceTitle,
            Transform p_resourcesTextsGroup, Transform p_resourcesImagesGroup,
            TextMeshProUGUI p_descriptionTitle, TextMeshProUGUI p_descriptionText);
    }

    public interface IConstructionUIGroup
    {
        string GUID { get; }
        IConstructionUIElement[] Elements { get; }
    }

    public interface IConstructionUIElement
    {
        string GUID { get; }
        string Name { get; }
        Sprite Icon { get; }
        
        bool HasDescription { get; }
        string Description { get; }
        
        ConstructionMenuBlockerDefinitionSO AvailabilityBlockerDefinition { get; }
    }

    public interface IConstructionUITab
    {
        bool ExitTab { get; }
        ConstructionUIGroupSO RelatedGroup { get; }
    }
}
