/*
 * Drives what radial-menu entries show and do when they refer to construction blueprints or
 * construction modules. Initialize must run first. It stores the close-menu callback and the
 * ignore list, and it resolves the player construction, scene construction, coroutine and
 * inventory managers that later calls use. SetupBlueprintDescription fills the description panel
 * according to the entry type. HandleUIBlueprintClick either starts placing mode one frame later
 * or swaps the module of the selected element. IsAvailable checks blueprint locks. The player
 * inventory sits in a static field so the static resource-row helpers can read stack amounts; the
 * latest Initialize call sets it for every instance.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Management.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using System.Collections;
using System;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    public class ConstructionUIBlueprintController : IConstructionRadialMenuController
    {
        private ISceneContainer _sceneContainer;
        private ConstructionPlayerManager _playerConstruction;
        private ConstructionSceneManager _sceneManager;

        private ICoroutinesProjectManager _coroutinesManager;
        private Action _hideRadialMenu;
        private ItemSchemeSO[] _ignoreItemSchemes;
        private static IInventoryObjectManager _playerInventory;

        public void Initialize(ISceneContainer p_container, Action p_hideRadialMenu, ItemSchemeSO[] p_ignoreItemSchemes)
        {
            _sceneContainer = p_container;
            _hideRadialMenu = p_hideRadialMenu;
            _ignoreItemSchemes = p_ignoreItemSchemes;
            _playerConstruction = _sceneContainer.Project.Player.GetElement<ConstructionPlayerManager>(true);
            _sceneManager = _sceneContainer.GetElement<ConstructionSceneManager>(true);
            _coroutinesManager = _sceneContainer.Project.GetElement<ICoroutinesProjectManager>(true);
            _playerInventory = _sceneContainer.Project.Player.GetElement<IInventoryObjectManager>(true);
        }

        /// <summary>
        /// Returns true when the entry type is handled; for any other type it returns false and
        /// changes nothing. Instant blueprints list their fixed item references in the text rows
        /// group, while other blueprints list their required item schemes, minus the ignore list,
        /// in the image group.
        /// </summary>
        public bool SetupBlueprintDescription(IConstructionUIElement p_uiBlueprint, TextMeshProUGUI p_resourceTitle,
            Transform p_resourcesTextsGroup, Transform p_resourcesImagesGroup, TextMeshProUGUI p_descriptionTitle, TextMeshProUGUI p_descriptionText)
        {
            switch (p_uiBlueprint)
            {
                case ConstructionUIBlueprintSO cb:
                    if (cb.Blueprint.InstantConstruction)
                        SetupDescriptionWithRequirements(p_resourceTitle, p_resourcesTextsGroup,
                            p_descriptionTitle, p_descriptionText, cb.Blueprint.InstantConstructionRequirements);
                    else
                        SetupDescriptionWithRequirements(p_resourceTitle, p_resourcesImagesGroup,
                            p_descriptionTitle, p_descriptionText, cb.Blueprint.GetRequiredItemSchemes(true, _ignoreItemSchemes));
                    return true;
                case ConstructionModuleUIBlueprintSO cmub:
                    SetupConstructionModuleDescription(p_resourceTitle, p_resourcesTextsGroup, p_descriptionTitle, p_descriptionText, cmub);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Hides the description title and text. With an empty array it also hides the resource
        /// title and group and returns; otherwise it shows both and fills the rows.
        /// </summary>
        private static void SetupDescriptionWithRequirements(TextMeshProUGUI p_resourceTitle, Transform p_descResourceGroup,
            TextMeshProUGUI p_descriptionTitle, TextMeshProUGUI p_descriptionText, ItemReference[] p_items)
        {
            p_descriptionTitle.transform.gameObject.SetActive(false);
            p_descriptionText.transform.gameObject.SetActive(false);
            if (p_items.Length == 0)
            {
                p_resourceTitle.transform.gameObject.SetActive(false);
                p_descResourceGroup.transform.gameObject.SetActive(false);
                return;
            }
            p_resourceTitle.transform.gameObject.SetActive(true);
            p_descResourceGroup.transform.gameObject.SetActive(true);
            SetupResourcesRequirements(p_descResourceGroup, p_items);
        }
        
        /// <summary>
        /// Follows the same flow as the ItemReference overload, but for item schemes, whose rows
        /// are filled through ConstructionRadialResourceReferences components.
        /// </summary>
        private static void SetupDescriptionWithRequirements(TextMeshProUGUI p_resourceTitle, Transform p_descResourceGroup,
            TextMeshProUGUI p_descriptionTitle, TextMeshProUGUI p_descriptionText, ItemSchemeSO[] p_items)
        {
            p_descriptionTitle.transform.gameObject.SetActive(false);
            p_descriptionText.transform.gameObject.SetActive(false);
            if (p_items.Length == 0)
            {
                p_resourceTitle.transform.gameObject.SetActive(false);
                p_descResourceGroup.transform.gameObject.SetActive(false);
                return;
            }
            p_resourceTitle.transform.gameObject.SetActive(true);
            p_descResourceGroup.transform.gameObject.SetActive(true);
            SetupResourcesRequirements(p_descResourceGroup, p_items);
        }

        /// <summary>
        /// Module entries never show resources. The description title and text appear only when the
        /// entry has a non-empty localized description, and the text is then set to it.
        /// </summary>
        private static void SetupConstructionModuleDescription(TextMeshProUGUI p_resourceTitle, Transform p_descResourceGroup,
            TextMeshProUGUI p_descriptionTitle, TextMeshProUGUI p_descriptionText, ConstructionModuleUIBlueprintSO p_constructionModuleUIBlueprint)
        {
            p_resourceTitle.transform.gameObject.SetActive(false);
            p_descResourceGroup.transform.gameObject.SetActive(false);
            if (p_constructionModuleUIBlueprint.HasDescription)
            {
                p_descriptionTitle.transform.gameObject.SetActive(true);
                p_descriptionText.transform.gameObject.SetActive(true);
                p_descriptionText.text = p_constructionModuleUIBlueprint.Description;
                return;
            }
            p_descriptionTitle.transform.gameObject.SetActive(false);
            p_descriptionText.transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns false when the click has no effect: an instant blueprint the player cannot pay
        /// for, a module change the player construction manager refuses, or an unknown entry type.
        /// Resources are checked only for instant blueprints; other blueprints go to placing mode
        /// regardless.
        /// </summary>
        public bool HandleUIBlueprintClick(IConstructionUIElement p_uiBlueprint)
        {
            switch (p_uiBlueprint)
            {
                case ConstructionUIBlueprintSO cb:

                    if (cb.Blueprint.InstantConstruction && !CheckResources(cb.Blueprint.InstantConstructionRequirements))
                        return false;

                    // Placing mode starts through a coroutine, so hiding the menu and entering
                    // placing mode both happen one frame after the click rather than during it.
                    _coroutinesManager.StartCoroutine(DelayedEnterPlacingMode(cb.Blueprint), this);
                    return true;

                case ConstructionModuleUIBlueprintSO cmb:

                    // The menu closes only after the module change succeeds; on failure it stays
                    // open.
                    if (!_playerConstruction.ChangeModuleForSelectedElement(cmb.Blueprint))
                        return false;
                    _hideRadialMenu();
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only blueprint entries can be unavailable, which happens when the scene manager reports
        /// the blueprint locked; modules and every other type count as available.
        /// </summary>
        public bool IsAvailable(IConstructionUIElement p_uiBlueprint)
        {
            switch (p_uiBlueprint)
            {
                case ConstructionUIBlueprintSO cb:
                    return !_sceneManager.IsBlueprintLocked(cb.Blueprint);
                case ConstructionModuleUIBlueprintSO cmb: return true;
            }
            return true;
        }

        private bool CheckResources(ItemReference[] p_items)
        {
            return _playerInventory.HasItems(p_items);
        }

        /// <summary>
        /// Shows one child row per item reference, in sibling order, and hides the remaining
        /// children. When there are more references than children, an error is logged and the extra
        /// references are not shown.
        /// </summary>
        public static void SetupResourcesRequirements(Transform p_descResourceGroup, ItemReference[] p_itemRefs)
        {
            int maxChildren = p_descResourceGroup.childCount;
            int childActiveCount = p_itemRefs.Length;

            if (childActiveCount > maxChildren)
                Debug.LogError("There are more resources in the blueprint than the UI contains elements!");

            int refIndex = 0;
            foreach (Transform child in p_descResourceGroup)
            {
                // A child is active when its sibling index is below the reference count; with 3
                // references, indices 0 to 2 show. Because foreach visits children in sibling
                // order, refIndex stays equal to the sibling index of each active child.
                child.gameObject.SetActive(child.GetSiblingIndex() <= childActiveCount - 1);
                if (child.gameObject.activeSelf)
                {
                    ItemReference itemRef = p_itemRefs[refIndex];
                    // A missing stack counts as zero owned.
                    int inventoryAmount = _playerInventory.GetStack(itemRef)?.Amount ?? 0;

                    Sprite sprite = itemRef.ItemScheme.Data.Icon;
                    int itemRefAmount = itemRef.GetAmount();
                    // Each row reads "Name owned/required", green when the player has enough and
                    // red otherwise. Owned is capped at the required amount, so 7 owned of 5
                    // needed shows 5/5 in green, and 2 of 5 shows 2/5 in red.
                    string text = inventoryAmount >= itemRefAmount
                        ? $"{itemRef.ItemScheme.Data.Name} <color=green>{Mathf.Min(itemRefAmount, inventoryAmount)}/{itemRefAmount}</color>\n"
                        : $"{itemRef.ItemScheme.Data.Name} <color=red>{Mathf.Min(itemRefAmount, inventoryAmount)}/{itemRefAmount}</color>\n";

                    // Takes the first Image and the first TMP text found on the row or under it.
                    UnityEngine.UI.Image icon = child.GetComponentInChildren<UnityEngine.UI.Image>();
                    TextMeshProUGUI text_TMP = child.GetComponentInChildren<TextMeshProUGUI>();
                    icon.sprite = sprite;
                    text_TMP.text = text;
                    refIndex++;
                }
            }
        }

        /// <summary>
        /// Rows are found as ConstructionRadialResourceReferences components anywhere under the
        /// group, inactive ones included, so rows hidden by an earlier call are reused.
        /// </summary>
        public static void SetupResourcesRequirements(Transform p_descResourceGroup, ItemSchemeSO[] p_itemSchemes)
        {
            ConstructionRadialResourceReferences[] resourceReferences =
                p_descResourceGroup.GetComponentsInChildren<ConstructionRadialResourceReferences>(true);

            int childActiveCount = p_itemSchemes.Length;

            if (childActiveCount > resourceReferences.Length)
                Debug.LogError("There are more resources in the blueprint than the UI contains elements!");

            int refIndex = 0;
            for (int i = 0; i < resourceReferences.Length; i++)
            {
                ConstructionRadialResourceReferences refs = resourceReferences[i];
                // The first N rows found, N being the scheme count, are shown and set up, and the
                // rest are hidden; with 2 schemes and 4 rows, rows 0 and 1 show.
                refs.gameObject.SetActive(i <= childActiveCount - 1);
                if (refs.gameObject.activeSelf)
                {
                    refs.Setup(p_itemSchemes[refIndex]);
                    refIndex++;
                }
            }
        }
        
        /// <summary>
        /// Waits one frame through yield return null, then closes the menu before entering placing
        /// mode with the blueprint.
        /// </summary>
        private IEnumerator DelayedEnterPlacingMode(ConstructionBlueprintSO p_blueprint)
        {
            yield return null;
            _hideRadialMenu();
            _playerConstruction.EnterPlacingMode(p_blueprint);
        }
    }
}
