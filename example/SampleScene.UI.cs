/*
 * Builds the sample scene's UI objects and construction-menu assets in code. Small helpers create
 * RectTransform objects and wire named references into UiElement and PanelReferences components.
 * The Create methods use them for the HUD, the interaction prompts, the radial construction menu,
 * the upgrade panel and the quest nodes. Templates that are copied at runtime are moved under the
 * inactive prefab holder with Prefab. CreateRadialMenu reads the blueprints and sets FenceBlocker,
 * so it runs after CreateBlueprints and before CreateQuest, which uses FenceBlocker, House, Tower
 * and StorageUpgrade.
 */
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Items.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace Example
{
    public partial class SampleScene
    {
        /// <summary>
        /// Every UI object starts here. A null parent leaves the object at the root, which Panel
        /// and the prefab templates rely on.
        /// </summary>
        private static GameObject Rect(GameObject p_parent, string p_name)
        {
            GameObject rect = new GameObject(p_name, typeof(RectTransform));
            // With worldPositionStays set to false, the object keeps its local transform values
            // instead of being moved to hold its world position.
            rect.transform.SetParent(p_parent?.transform, false);
            return rect;
        }

        private static TextMeshProUGUI Label(GameObject p_parent, string p_name, string p_text = "")
        {
            TextMeshProUGUI label = Rect(p_parent, p_name).AddComponent<TextMeshProUGUI>();
            label.text = p_text;
            return label;
        }

        private static Image Picture(GameObject p_parent, string p_name) => Rect(p_parent, p_name).AddComponent<Image>();

        /// <summary>
        /// The event gets its string reference from the given table and entry. AddStringTables
        /// fills those tables.
        /// </summary>
        private static LocalizeStringEvent Localized(GameObject p_parent, string p_name, string p_table, string p_entry)
        {
            return Rect(p_parent, p_name).Add<LocalizeStringEvent>().Set("_stringReference", Text(p_table, p_entry));
        }

        /// <summary>
        /// A UI part with its named references.
        /// </summary>
        private static UiElement Part(GameObject p_parent, string p_name, params (string name, Object reference)[] p_references)
        {
            // The pairs are split into two parallel arrays of equal length, so index i of
            // "_referenceNames" names index i of "_references".
            return Rect(p_parent, p_name).Add<UiElement>("_referenceNames", p_references.Select(x => x.name).ToArray(),
                "_references", p_references.Select(x => x.reference).ToArray());
        }

        /// <summary>
        /// Makes a root-level panel whose CanvasGroup starts at the given alpha, then reparents
        /// each part under it. The HUD, radial and upgrade panels start at 0, so PrintScreen skips
        /// their texts until that alpha rises.
        /// </summary>
        private static PanelReferences Panel(string p_name, float p_alpha = 1f, params UiElement[] p_parts)
        {
            GameObject panel = Rect(null, p_name);
            CanvasGroup canvasGroup = panel.AddComponent<CanvasGroup>();
            canvasGroup.alpha = p_alpha;
            foreach (UiElement part in p_parts)
            {
                part.transform.SetParent(panel.transform, false);
            }
            return panel.Add<PanelReferences>("_canvasGroup", canvasGroup, "_panelElements", p_parts);
        }

        /// <summary>
        /// This one-argument overload is used for the UI root and gives full alpha.
        /// </summary>
        private static PanelReferences Panel(string p_name) => Panel(p_name, 1f);

        private PanelReferences CreateHud()
        {
            // The info content is built first and then moved under its part. "Progress" sits
            // inside its own CanvasGroup, so its visibility can be set apart from the
            // "Outside_Area" text.
            GameObject info = Rect(null, "Construction_Info");
            CanvasGroup progressCanvas = Rect(info, "Progress_Canvas").AddComponent<CanvasGroup>();
            Image progress = Picture(progressCanvas.gameObject, "Progress");
            // This label gets its text at creation, so PrintScreen lists it once its panel and
            // groups are visible.
            TextMeshProUGUI outside = Label(info, "Outside_Area", "Outside the construction area");
            UiElement infoPart = Part(null, "Info", ("Progress_Canvas", progressCanvas), ("Progress", progress), ("Text", outside));
            info.transform.SetParent(infoPart.transform, false);
            return Panel("HUD", 0f, Part(null, "Main"), infoPart);
        }

        private UiElement[] CreateInteractionPanels()
        {
            // The interaction panels hang under the world's "Interaction_UI" object, not under a
            // canvas panel. This needs World to exist, so CreateWorld calls this method.
            GameObject root = World.Child("Interaction_UI");
            GameObject row = Rect(null, "Resource");
            // Each row setting is named through nameof. Sufficient and equal amounts are both
            // green, insufficient ones red, and the standard number color is white.
            row.Add<ConstructionResourceElement>(nameof(ConstructionResourceElement.Icon), Picture(row, "Icon"), nameof(ConstructionResourceElement.Frame), Picture(row, "Frame"),
                nameof(ConstructionResourceElement.ResourceName), Label(row, "Name"), nameof(ConstructionResourceElement.ResourceAmounts), Label(row, "Amounts"),
                nameof(ConstructionResourceElement.StandardNumberColor), Color.white, nameof(ConstructionResourceElement.InsufficientNumberColor), Color.red,
                nameof(ConstructionResourceElement.SufficientNumberColor), Color.green, nameof(ConstructionResourceElement.EqualNumberColor), Color.green,
                nameof(ConstructionResourceElement.DeliveredFrame), new Sprite { name = "Delivered" }, nameof(ConstructionResourceElement.NotDeliveredFrame), new Sprite { name = "Not_Delivered" });
            // The row becomes a template under the inactive holder. The element part takes it
            // below as "_runtimeElementPrefab".
            Prefab(row);

            GameObject element = Rect(root, "Element_Panel");
            // Each reference name is paired with a label or localized event inside
            // "Element_Panel". Build and deconstruct prompts share the "action_text" and
            // "action_localize_text" names.
            UiElement elementPart = Part(root, "Element", ("Construction Name", Label(element, "Construction_Name")), ("Requirements", Label(element, "Requirements")),
                ("Requirements_Localized_String", Localized(element, "Requirements_Localized", "UI", "element")), ("action_text", Label(element, "Action")),
                ("action_localize_text", Localized(element, "Action_Localized", "UI", "build_action")));
            element.transform.SetParent(elementPart.transform, false);
            elementPart.Set("_runtimeElementPrefab", row);

            GameObject deconstruct = Rect(root, "Deconstruction_Panel");
            UiElement deconstructPart = Part(root, "Deconstruction", ("header_text", Label(deconstruct, "Header")), ("action_text", Label(deconstruct, "Action")),
                ("unavailable_text", Label(deconstruct, "Unavailable")), ("action_localize_text", Localized(deconstruct, "Action_Localized", "UI", "deconstruct_action")),
                ("progress_fill_image", Picture(deconstruct, "Progress")));
            deconstruct.transform.SetParent(deconstructPart.transform, false);

            // The array has 12 slots. Only index 1 (the build element) and index 11
            // (deconstruction) are filled; the others stay null.
            UiElement[] panels = new UiElement[12];
            panels[1] = elementPart;
            panels[11] = deconstructPart;
            return panels;
        }

        private ConstructionUIControllerSchemeSO CreateRadialMenu()
        {
            GameObject radial = Rect(null, "Radial");
            GameObject pool = Rect(radial, "Radial_Elements");
            // Puts four slot objects in the pool, each with background, icon and lock images.
            for (int i = 0; i < 4; i++)
            {
                GameObject slot = Rect(pool, "Slot_" + i);
                slot.AddComponent<LayoutElement>();
                Picture(slot, "Background");
                Picture(slot, "Icon");
                Picture(slot, "Lock_Icon");
            }
            GameObject section = Rect(radial, "Section_Group");
            GameObject texts = Rect(section, "Resources_Texts");
            GameObject images = Rect(section, "Resources_Images");
            // Each pass adds a resource row to the text group and one to the image group. Each
            // image row's "_iconImage" is an image created directly under the image group, next to
            // that row.
            for (int i = 0; i < 3; i++)
            {
                GameObject text = Rect(texts, "Resource_" + i);
                Picture(text, "Icon");
                Label(text, "Text");
                Rect(images, "Resource_" + i).Add<ConstructionRadialResourceReferences>("_iconImage", Picture(images, "Icon_" + i));
            }
            // The references mix types: transforms for the pointer and the groups, labels for the
            // texts. Two labels get fixed titles, "Description" and "Resources".
            UiElement part = Part(null, "Radial_Part", ("Radial_Pointer", Rect(radial, "Radial_Pointer").transform), ("Section_Group", section.transform),
                ("Section_Name", Label(section, "Section_Name")), ("Description_Title", Label(section, "Description_Title", "Description")),
                ("Description_Text", Label(section, "Description_Text")), ("Resources_Title", Label(section, "Resources_Title", "Resources")),
                ("Resources_Texts_Group", texts.transform), ("Resources_Images_Group", images.transform), ("Radial_Elements", pool.transform));
            radial.transform.SetParent(part.transform, false);

            // FenceBlocker is stored on the scene because the fence entry and the unlock quest
            // node both refer to this one asset.
            FenceBlocker = Serialized.Asset<ConstructionMenuBlockerDefinitionSO>("Fence_Blocker", "_elementID", new UintID(1), "_blockedReasonText", Text("UI", "fence_blocked"));
            _databases.Add(Serialized.Asset<ConstructionMenuBlockerDatabaseSO>("Menu Blockers", "Elements", new[] { FenceBlocker }));

            // The basic group holds campfire, tower and an "exit" tab whose "_exitTab" is true.
            ConstructionUIGroupSO basic = Group("Basic_Group", Entry<ConstructionUIBlueprintSO>("campfire", "_blueprint", Campfire),
                Entry<ConstructionUIBlueprintSO>("tower", "_blueprint", Tower), Entry<ConstructionUITabSO>("exit", "_exitTab", true));
            // The root group is the menu's top level: a tab into the basic group, the house, and
            // the fence, whose entry carries FenceBlocker as its blocker.
            ConstructionUIGroupSO root = Group("Root_Group", Entry<ConstructionUITabSO>("basic", "_relatedGroup", basic),
                Entry<ConstructionUIBlueprintSO>("house", "_blueprint", House),
                Entry<ConstructionUIBlueprintSO>("fence", "_blueprint", Fence, "availabilityBlockerDefinition", FenceBlocker));
            // The wall module entries form a group of their own. ModuleGroups below ties that
            // group to ModuleType.Wall3x2, the module type both wall blueprints get in
            // CreateBlueprints.
            ConstructionUIGroupSO walls = Group("Walls_Group", Entry<ConstructionModuleUIBlueprintSO>("wall_plain", "_blueprint", WallPlain, "_description", Text("Constructions", "wall_plain_description")),
                Entry<ConstructionModuleUIBlueprintSO>("wall_window", "_blueprint", WallWindow, "_description", Text("Constructions", "wall_window_description")));

            // Background sprites are keyed by Fraction 2 and 3 and named "Radial_2" and
            // "Radial_3". The grey set is named the same way with "Grey".
            RadialElementSprite[] sprites = new[] { 2, 3 }.Select(x => new RadialElementSprite { Fraction = x, Background = new Sprite { name = $"Radial_{x}" } }).ToArray();
            RadialElementSprite[] greySprites = new[] { 2, 3 }.Select(x => new RadialElementSprite { Fraction = x, Background = new Sprite { name = $"Radial_Grey_{x}" } }).ToArray();
            ConstructionUIData data = new ConstructionUIData
            {
                ConstructionRadialMenuGroup = root, ModuleGroups = new[] { new ModuleGroup { Module = ModuleType.Wall3x2, UiGroup = walls } },
                RadialIconAnimTime = 0.2f, RadialIconScaleX = 1.2f, RadialIconSelectionY = 10, BlockedbyTechText = Text("UI", "blocked_by_tech"),
                RadialElementSprites = sprites, RadialGreyElementSprites = greySprites
            };
            // The panel prefab wraps the radial part in a panel that starts at alpha 0 and is
            // moved under the prefab holder.
            return Serialized.Asset<ConstructionUIControllerSchemeSO>("Radial", "_panelPrefab", Prefab(Panel("Radial_Panel", 0f, part)), "_constructionUiData", data,
                "_saveRef", Serialized.Asset<SaveContainerElementRefSO>("Radial Save", "_guid", "4f6f2b0e-radial-blockers"),
                "_sfxCollection", new ConstructionUISFXCollection { SelectButtonSFX = new AK.Wwise.Event("Select"), CancelButtonSFX = new AK.Wwise.Event("Cancel"),
                    HoverButtonSFX = new AK.Wwise.Event("Hover") },
                "_ignoredItemSchemes", new ItemSchemeSO[0]);
        }

        /// <summary>
        /// Every entry takes its guid and localized name from the same key, and gets a blank icon
        /// and an empty description. The extra pairs are applied after that, so a "_description"
        /// pair, as the walls pass, replaces the empty one.
        /// </summary>
        private T Entry<T>(string p_entry, params object[] p_fieldsAndValues) where T : ConstructionUIElementSO
        {
            T entry = Serialized.Asset<T>(p_entry, "_guid", p_entry, "_icon", _blank, "_localizedString", Text("Constructions", p_entry), "_description", new LocalizedString());
            return entry.Set(p_fieldsAndValues);
        }

        private static ConstructionUIGroupSO Group(string p_name, params ConstructionUIElementSO[] p_elements)
        {
            // The group's name also serves as its guid.
            return Serialized.Asset<ConstructionUIGroupSO>(p_name, "_guid", p_name, "_elements", p_elements);
        }

        private PanelReferences CreateUpgradePanel()
        {
            // The cost template is built apart from the row and moved to the prefab holder. Its
            // component is passed to the row as "_costPrefab".
            GameObject row = Rect(null, "Upgrade_Row");
            GameObject cost = Rect(null, "Cost");
            ConstrictionUpgradeCostRef costRef = cost.Add<ConstrictionUpgradeCostRef>("_icon", Picture(cost, "Icon"), "_amount", Label(cost, "Amount"));
            Prefab(cost);
            CanvasGroup costs = Rect(row, "Costs").AddComponent<CanvasGroup>();
            // Each visual state has its own CanvasGroup. The row's own CanvasGroup is the
            // "_mainCanvasGroup", and the cost layout group sits inside the costs group.
            row.Add<ConstructionUpgradeUiController>("_activeImage", Rect(row, "Active").AddComponent<CanvasGroup>(),
                "_inactiveImage", Rect(row, "Inactive").AddComponent<CanvasGroup>(), "_activeIconImage", Rect(row, "Active_Icon").AddComponent<CanvasGroup>(),
                "_inactiveIconImage", Rect(row, "Inactive_Icon").AddComponent<CanvasGroup>(), "_mainCanvasGroup", row.AddComponent<CanvasGroup>(),
                "_costsCanvasGroup", costs, "_upgradeButton", Rect(row, "Button").AddComponent<Button>(),
                "_name", Label(row, "Name"), "_costGroup", Rect(costs.gameObject, "Cost_Group").AddComponent<HorizontalLayoutGroup>(), "_costPrefab", costRef,
                "_selectButtonSFX", new AK.Wwise.Event("Select"));
            Prefab(row);
            // The rows part gets the row template as "_runtimeElementPrefab", the same field name
            // the interaction element part uses. The panel starts at alpha 0.
            return Panel("Upgrade_Panel", 0f, Part(null, "Rows").Set("_runtimeElementPrefab", row));
        }

        private Node[] CreateQuest()
        {
            // Nodes are listed as: build one house and check it on the scene, unlock the tower,
            // unlock the fence blocker, build one storage upgrade. The tower unlock matters
            // because the scene config locks Tower on startup.
            return new Node[]
            {
                Serialized.Asset<ConstructionQuestNode>("Build a house", "_blueprint", House, "_amount", 1, "_checkConstructionOnScene", true),
                Serialized.Asset<ConstructionBlueprintUnlockLogicNode>("Unlock the tower", "_blueprint", Tower),
                Serialized.Asset<UnlockRadialBlockerLogicNode>("Unlock fences", "_blockersToUnlock", new[] { FenceBlocker }),
                Serialized.Asset<ConstructionUpgradeQuestNode>("Build the storage", "_upgradeName", Text("Constructions", "storage"), "_upgradeConfig", StorageUpgrade,
                    "_amount", 1, "_objectiveText", Text("Quests", "upgrade"))
            };
        }
    }
}
