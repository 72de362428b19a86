/*
 * Builds the whole sample scene in code, then starts it. It sets up string tables, item and
 * blueprint assets, menu and scene configs, the project and scene containers with their
 * installers, and the world objects. Build calls the steps in an order the code depends on: items,
 * then blueprints, then the radial menu and configs that refer to them, then the installers that
 * take those configs. Each asset database goes into _databases, which the ProjectContainer
 * receives. Templates sit under an inactive "Prefabs" object, while World stays inactive as
 * CreateWorld fills it. Get, Action and Objects give Program access to player services, input
 * actions and named world objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Detection.Logic;
using ElleLia.Core.Input.Data;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.Core.UI.Presentation;
using ElleLia.VF.Achievements.Data;
using ElleLia.VF.Achievements.Logic;
using ElleLia.VF.Compass.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Construction.Tools.Data;
using ElleLia.VF.Construction.Tools.Logic;
using ElleLia.VF.ConstructionLights.Data;
using ElleLia.VF.ConstructionLights.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Notification.Logic;
using ElleLia.VF.Save.Data;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Terrain.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// An upgrade that adds storage; the sample upgrade config's definition.
    /// </summary>
    public class StorageUpgradeDefinitionSO : UpgradeDefinitionSO
    {
    }

    /// <summary>
    /// The sample scene, built in code from blank art as Unity's scene loading would build it from its assets.
    /// </summary>
    public partial class SampleScene
    {
        /// <summary>
        /// Build gives this name to layer slot 6, and CreateWorld puts the terrain on it.
        /// </summary>
        public const string TERRAIN_LAYER = "Terrain";

        public ProjectContainer Project;
        public SceneContainer Scene;
        public GameObject Player;
        public IObjectContainer PlayerContainer;
        public GameObject World;
        public InputSceneConfigSO Input;
        public InteractionSceneConfigSO InteractionConfig;
        public ConstructionSceneConfigSO Config;
        public ResourceSchemeSO Wood;
        public ResourceSchemeSO Stone;
        public ToolSchemeSO Hammer;
        public ToolSchemeSO Axe;
        public ItemCategorySO HammersCategory;
        public LargeResourceTypeSO LogType;
        public ConstructionBlueprintSO House;
        public ConstructionBlueprintSO Campfire;
        public ConstructionBlueprintSO Fence;
        public ConstructionBlueprintSO Tower;
        public ConstructionBlueprintSO Well;
        public StageElementBlueprintSO WallPlain;
        public StageElementBlueprintSO WallWindow;
        public UpgradeConfigSO StorageUpgrade;
        public ConstructionMenuBlockerDefinitionSO FenceBlocker;
        /// <summary>
        /// Named world objects that commands such as "look" find by key. CreateWorld and Place fill
        /// it with Player, Log, Bush, Tower and Well.
        /// </summary>
        public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

        /// <summary>
        /// Inactive holder that every template is parented to.
        /// </summary>
        private GameObject _prefabs;
        /// <summary>
        /// One empty sprite, shared as the icon of every item, menu entry and large resource.
        /// </summary>
        private readonly Sprite _blank = new Sprite();
        /// <summary>
        /// The Create methods add to this list before Build hands it to the ProjectContainer.
        /// CreateWorld also reads the interactions database back from it.
        /// </summary>
        private readonly List<DatabaseSO> _databases = new List<DatabaseSO>();

        /// <summary>
        /// Builds the scene and starts it; frames are run by the caller.
        /// </summary>
        public static SampleScene Start(string p_savePath)
        {
            SampleScene scene = new SampleScene();
            scene.Build(p_savePath);
            return scene;
        }

        /// <summary>
        /// PlayerContainer is set only near the end of Build, so Get works once Start has returned.
        /// </summary>
        public T Get<T>() => PlayerContainer.GetElement<T>(true);

        /// <summary>
        /// Scene input actions are searched first. The interaction inputs "Interact" and
        /// "HoldInteract" are then found by action name, and an unknown name throws
        /// InvalidOperationException from First.
        /// </summary>
        public InputAction Action(string p_name) => Input.GetAction(p_name) ?? InteractionConfig.Inputs.First(x => x.Action.name == p_name).Action;

        private void Build(string p_savePath)
        {
            EngineLoop.Reset();
            // Layer names are set by position, so each name's index is its layer number. Terrain
            // is 6, Player 7, Construction 8, Removable 12, ConstructionArea 20 and
            // ConstructionStatic 28; the empty strings hold those positions.
            LayerMask.SetLayerNames("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", TERRAIN_LAYER, "Player", "Construction",
                "Interaction", "Visualizer", "InteractionGhost", "Removable", "", "", "", "", "", "", "", "ConstructionArea", "", "", "", "", "", "", "",
                "ConstructionStatic");
            // The string tables are registered before any asset or component refers to them.
            AddStringTables();
            // The holder is made before the Create methods, which parent templates to it, and it
            // is switched off at once.
            _prefabs = new GameObject("Prefabs");
            _prefabs.SetActive(false);

            // CreateItems runs first because the blueprints' needed resources use Wood and Stone.
            // CreateRadialMenu reads the blueprints, and CreateConfigs locks Tower.
            CreateItems();
            CreateBlueprints();
            ConstructionUIControllerSchemeSO radialScheme = CreateRadialMenu();
            CreateConfigs();

            // Three save registers, each using its string both as asset name and as "_guid".
            SaveRegisterDefinitionSO[] registers = new[] { "1653c8bd-3dc0-4090-a17f-de4d74c5393a", "451e793c-5952-4aeb-a1de-0c97e9f911ef", "d1fd362d-c2f2-4d09-a873-d55c55b34f03" }
                .Select(x => Serialized.Asset<SaveRegisterDefinitionSO>(x, "_guid", x)).ToArray();
            // The project container receives every database gathered so far, then installs the
            // coroutine, save and animation services.
            Project = new ProjectContainer(_databases);
            Project.Install(
                Serialized.Asset<CoroutinesProjectInstallerSO>("Coroutines"),
                Serialized.Asset<SaveProjectInstallerSO>("Save", "_database", Serialized.Asset<SaveElementsDatabaseSO>("Save Elements", "_registers", registers)),
                Serialized.Asset<AnimationProjectInstallerSO>("Animation", "_config",
                    Serialized.Asset<AnimationProjectConfigSO>("Animation Config", "_defaultActionEvent", Serialized.Asset<AnimationEventSO>("Action"))));
            // The project is initialized before the scene container is built on top of it.
            Project.Initialize();

            Scene = new SceneContainer(Project);
            // Installers are passed in this order. Input, InteractionConfig and Config come from
            // CreateConfigs. Only House, Campfire and Fence are listed as spawnable save prefabs,
            // while Tower and Well are placed by CreateWorld.
            Scene.Install(
                Serialized.Asset<InputSceneInstallerSO>("Input", "_config", Input),
                Serialized.Asset<CoroutinesSceneInstallerSO>("Coroutines"),
                Serialized.Asset<DetectionSceneInstallerSO>("Detection"),
                Serialized.Asset<TerrainSceneInstallerSO>("Terrain"),
                Serialized.Asset<NotificationSceneInstallerSO>("Notification"),
                Serialized.Asset<AudioSceneInstallerSO>("Audio"),
                Serialized.Asset<InteractionSceneInstallerSO>("Interaction", "_config", InteractionConfig),
                Serialized.Asset<SaveSceneInstallerSO>("Save", "_config", Serialized.Asset<SaveConfigSO>("Save Config", "_savePath", p_savePath,
                    "_spawnablePrefabs", new[] { House.Prefab, Campfire.Prefab, Fence.Prefab })),
                Serialized.Asset<TutorialNotesSceneInstallerSO>("Notes", "_startNotes", new TutorialNoteSO[] { Note<RadialMenuTutorialNoteSO>("radial_menu") }),
                Serialized.Asset<ConstructionSceneInstallerSO>("Construction", "_config", Config),
                Serialized.Asset<UiSceneInstallerSO>("UI", "_uiRootPrefab", Prefab(Panel("UI_Root")), "_panelSchemes", new PanelControllerSchemeSO[]
                {
                    Serialized.Asset<HUDPanelControllerSchemeSO>("HUD", "_panelPrefab", Prefab(CreateHud()),
                        "_subpanelSchemes", new PanelControllerSchemeSO[] { Serialized.Asset<ConstructionInfoUiControllerScheme>("Construction Info") }),
                    radialScheme,
                    Serialized.Asset<ConstructionUpgradePanelSchemeSO>("Upgrades", "_panelPrefab", Prefab(CreateUpgradePanel()),
                        "_openAction", Input.GetAction("UpgradePanel"))
                }),
                Serialized.Asset<QuestSceneInstallerSO>("Quest", "_quest", CreateQuest()),
                Serialized.Asset<AchievementsSceneInstallerSO>("Achievements", "_achievements", new AchievementSchemeSO[]
                {
                    Serialized.Asset<BuildConstructionsAchievementsSchemeSO>("Builder", "_displayName", Text("Achievements", "builder"),
                        "_constructionBlueprints", new[] { House, Campfire })
                }));

            // World is built inactive, so nothing that CreateWorld adds or places becomes active
            // until the single switch on the next lines.
            World = new GameObject("World");
            World.SetActive(false);
            CreateWorld();
            World.SetActive(true);
            // The player container is read from the project after World is active and before the
            // scene is initialized.
            PlayerContainer = Project.Player;
            Scene.Initialize();
        }

        private static void AddStringTables()
        {
            // Entries with {0} or {1} are format strings whose values are supplied where they are
            // shown, such as "[{0}] Build".
            LocalizationSettings.StringDatabase.AddTable("UI", new Dictionary<string, string>
            {
                ["missing_materials"] = "Missing materials!",
                ["warning_exit_stage_to_build"] = "Outside the construction area",
                ["outside_area"] = "Outside the construction area",
                ["blocked_by_tech"] = "Blocked by tech",
                ["element"] = "Element:",
                ["build_action"] = "[{0}] Build",
                ["deconstruct_action"] = "Hold [{0}] to deconstruct",
                ["cannot_deconstruct_large"] = "Take out {0} first",
                ["cannot_deconstruct_progress"] = "Cannot be deconstructed yet",
                ["fence_blocked"] = "Finish the first quest to build fences"
            });
            // These keys match the entry names passed to Blueprint, Element and Entry, which take
            // their localized names from this table.
            LocalizationSettings.StringDatabase.AddTable("Constructions", new Dictionary<string, string>
            {
                ["house"] = "House", ["campfire"] = "Campfire", ["fence"] = "Fence", ["tower"] = "Tower", ["well"] = "Well",
                ["floor"] = "Floor", ["wall_plain"] = "Plain wall", ["wall_window"] = "Wall with window", ["log_pile"] = "Log pile",
                ["roof"] = "Roof", ["lamp"] = "Lamp", ["storage"] = "Storage", ["walls"] = "Walls",
                ["basic"] = "Basic", ["exit"] = "Back", ["storage_description"] = "More room for your things",
                ["wall_plain_description"] = "A plain wall", ["wall_window_description"] = "A wall with a window"
            });
            LocalizationSettings.StringDatabase.AddTable("Notes", new Dictionary<string, string>
            {
                ["rotate"] = "Rotate the construction with [{0}] and [{1}]",
                ["toggle_mode"] = "Hold [{0}] to switch between building and deconstructing",
                ["hammer_radial"] = "Open the construction menu with the hammer in hand",
                ["module"] = "Open the menu on this element to change its module",
                ["radial_menu"] = "Hold [{0}] to open the construction menu"
            });
            LocalizationSettings.StringDatabase.AddTable("Quests", new Dictionary<string, string>
            {
                ["construction"] = "Build {0}: {1}/{2}",
                ["upgrade"] = "Build the {0} upgrade: {1}/{2}"
            });
            LocalizationSettings.StringDatabase.AddTable("Achievements", new Dictionary<string, string> { ["builder"] = "Builder" });
        }

        /// <summary>
        /// Only builds a reference from table and key; the lookup happens wherever the string is
        /// used.
        /// </summary>
        private static LocalizedString Text(string p_table, string p_entry) => new LocalizedString(p_table, p_entry);

        /// <summary>
        /// The note asset is named after its entry, and its "_format" text comes from the "Notes"
        /// table under the same key.
        /// </summary>
        private T Note<T>(string p_entry) where T : TutorialNoteSO => Serialized.Asset<T>(p_entry, "_format", Text("Notes", p_entry));

        /// <summary>
        /// A prefab asset: it keeps its own active state, under an inactive holder, so it never wakes.
        /// </summary>
        private GameObject Prefab(GameObject p_object)
        {
            p_object.transform.SetParent(_prefabs.transform, false);
            return p_object;
        }

        /// <summary>
        /// Moves the component's whole GameObject under the holder and returns the component, so
        /// calls can be chained.
        /// </summary>
        private T Prefab<T>(T p_component) where T : Component
        {
            Prefab(p_component.gameObject);
            return p_component;
        }

        /// <summary>
        /// A material of a lit shader, which gives it a white _BaseColor.
        /// </summary>
        private static Material Lit(string p_name)
        {
            // Uses the shader found by the name "Standard" and sets _BaseColor to white.
            Material material = new Material(Shader.Find("Standard")) { name = p_name };
            material.SetColor("_BaseColor", Color.white);
            return material;
        }

        /// <summary>
        /// The box is a child at the given local position and layer. It gets a collider of size
        /// p_size centered on the object, and a renderer with one material, a new "Blank" one when
        /// none is given. Callers lift the position by half the height so the box rests on its
        /// base.
        /// </summary>
        private static GameObject Box(GameObject p_parent, string p_name, Vector3 p_position, Vector3 p_size, int p_layer = 0, Material p_material = null)
        {
            GameObject box = p_parent.Child(p_name, p_position, p_layer);
            box.Add<BoxCollider>().size = p_size;
            box.Add<MeshRenderer>().sharedMaterials = new[] { p_material ?? Lit("Blank") };
            return box;
        }

        private void CreateItems()
        {
            // HammersCategory is stored on the scene because the construction config, player
            // config and tools config all use it.
            HammersCategory = Serialized.Asset<ItemCategorySO>("Hammers");
            ItemCategorySO resources = Serialized.Asset<ItemCategorySO>("Resources");
            ItemCategorySO axes = Serialized.Asset<ItemCategorySO>("Axes");
            // Item IDs are Wood 1, Stone 2, Hammer 3 and Axe 4, and all four go into one items
            // database.
            Wood = Serialized.Asset<ResourceSchemeSO>("Wood", "_elementID", new UintID(1),
                "_resourceData", Serialized.Value<ResourceData>("_name", "Wood", "_icon", _blank, "_category", resources, "_canBeStacked", true));
            Stone = Serialized.Asset<ResourceSchemeSO>("Stone", "_elementID", new UintID(2),
                "_resourceData", Serialized.Value<ResourceData>("_name", "Stone", "_icon", _blank, "_category", resources, "_canBeStacked", true));
            // The hammer is copper tier, the tier of the only HammerTiersInfluence in
            // CreateConfigs, which sets "_itemsPerHit" to 2.
            Hammer = Tool("Hammer", 3, HammersCategory, ToolData.Tier.COPPER);
            Axe = Tool("Axe", 4, axes, ToolData.Tier.STONE);
            _databases.Add(Serialized.Asset<ItemsDatabaseSO>("Items", "Elements", new ItemSchemeSO[] { Wood, Stone, Hammer, Axe }));

            // The log's ID is 1 in the large-resources database, separate from the items database
            // where Wood is also 1.
            LogType = Serialized.Asset<LargeResourceTypeSO>("Log", "_elementID", new UintID(1), "_name", "Log", "_icon", _blank);
            _databases.Add(Serialized.Asset<LargeResourcesDatabaseSO>("Large Resources", "Elements", new[] { LogType }));
        }

        private ToolSchemeSO Tool(string p_name, uint p_id, ItemCategorySO p_category, ToolData.Tier p_tier)
        {
            // Every tool gets a max durability of 50, empty equippable data and a hit event named
            // after the tool, such as "Hammer_Hit".
            return Serialized.Asset<ToolSchemeSO>(p_name, "_elementID", new UintID(p_id), "_data", Serialized.Value<ToolData>("_name", p_name, "_icon", _blank,
                "_category", p_category, "_toolTier", p_tier, "_maxDurability", (ushort)50, "_equippableData", new EquippableItemData(),
                "_surfaceHitEvent", new AK.Wwise.Event(p_name + "_Hit")));
        }

        private static ItemReference[] Items(params (ItemSchemeSO scheme, int amount)[] p_items)
        {
            // Each pair becomes one ItemReference with its scheme and amount, in the order given.
            return p_items.Select(x => Serialized.Value<ItemReference>("_itemScheme", x.scheme, "_amount", x.amount)).ToArray();
        }

        /// <summary>
        /// Needs() with no pairs gives an empty requirement list, used by log_pile and as the
        /// blueprint default.
        /// </summary>
        private static InspectorItems Needs(params (ItemSchemeSO scheme, int amount)[] p_items) => Serialized.Value<InspectorItems>("_itemsArray", Items(p_items));

        private StageElementBlueprintSO Element(string p_entry, uint p_id, GameObject p_prefab, InspectorItems p_needs, ElementOptions p_options = 0,
            params object[] p_fieldsAndValues)
        {
            // Defaults come first, and the extra pairs are applied afterwards with Set. A later
            // pair therefore replaces a default, as log_pile does with "_neededLargeResources".
            StageElementBlueprintSO element = Serialized.Asset<StageElementBlueprintSO>(p_entry, "_elementID", new UintID(p_id), "_prefab", p_prefab,
                "_localizedName", Text("Constructions", p_entry), "_neededResources", p_needs, "_options", p_options,
                "_neededLargeResources", new LargeResourceReference[0]);
            return element.Set(p_fieldsAndValues);
        }

        private GameObject ElementPrefab(string p_name, Vector3 p_size)
        {
            GameObject prefab = _prefabs.Child(p_name);
            // The mesh is raised by half its height so the element's origin sits at its base. A
            // wall 2 high has its box center at y 1.
            Box(prefab, "Mesh", new Vector3(0, p_size.y / 2, 0), p_size, LayerMask.NameToLayer("Construction"), Lit("Wood"));
            return Prefab(prefab);
        }

        private void CreateBlueprints()
        {
            // Buildings are construction type 1 and fences type 2.
            ConstructionTypeSO buildings = Serialized.Asset<ConstructionTypeSO>("Building_ConstructionType", "_elementID", new UintID(1));
            ConstructionTypeSO fences = Serialized.Asset<ConstructionTypeSO>("Fence_ConstructionType", "_elementID", new UintID(2));
            _databases.Add(Serialized.Asset<ConstructionTypesDatabaseSO>("Construction Types", "Elements", new[] { buildings, fences }));

            // The storage upgrade config has one definition. The same config goes to the storage
            // element and to the upgrade quest node.
            StorageUpgrade = Serialized.Asset<UpgradeConfigSO>("Storage Upgrade", "_definitions", new UpgradeDefinitionSO[] { Serialized.Asset<StorageUpgradeDefinitionSO>("Storage") });
            // Element IDs 1 to 7 follow the order floor, wall_plain, wall_window, log_pile, roof,
            // lamp, storage, the same order as the database below.
            StageElementBlueprintSO floor = Element("floor", 1, ElementPrefab("Floor", new Vector3(4, 0.2f, 4)), Needs((Wood, 4), (Stone, 2)));
            // Both walls are modules of type Wall3x2, which ties them to the Walls_Group entries
            // of the radial menu.
            WallPlain = Element("wall_plain", 2, ElementPrefab("Wall_Plain", new Vector3(4, 2, 0.2f)), Needs((Wood, 3)), ElementOptions.Module, "_moduleType", ModuleType.Wall3x2);
            WallWindow = Element("wall_window", 3, ElementPrefab("Wall_Window", new Vector3(4, 2, 0.2f)), Needs((Wood, 2), (Stone, 1)), ElementOptions.Module,
                "_moduleType", ModuleType.Wall3x2);
            // log_pile costs no items but needs one Log large resource.
            StageElementBlueprintSO logPile = Element("log_pile", 4, ElementPrefab("Log_Pile", new Vector3(1, 0.5f, 1)), Needs(),
                0, "_neededLargeResources", new[] { new LargeResourceReference(LogType, 1) });
            StageElementBlueprintSO roof = Element("roof", 5, ElementPrefab("Roof", new Vector3(4, 0.2f, 4)), Needs((Wood, 2)));
            // The lamp element also carries the functional prefab that CreateLampPrefab builds.
            StageElementBlueprintSO lamp = Element("lamp", 6, ElementPrefab("Lamp", new Vector3(0.3f, 1, 0.3f)), Needs((Stone, 1)), ElementOptions.FunctionalObject,
                "_functionalPrefab", CreateLampPrefab());
            StageElementBlueprintSO storage = Element("storage", 7, ElementPrefab("Storage", new Vector3(1, 1, 1)), Needs((Wood, 1)), ElementOptions.Upgrade,
                "_upgradeConfig", StorageUpgrade);
            _databases.Add(Serialized.Asset<ConstructionStageElementsDatabaseSO>("Stage Elements", "Elements",
                new[] { floor, WallPlain, WallWindow, logPile, roof, lamp, storage }));

            // Only the house checks the construction area. CreateWorld places an 8 by 8 area at
            // the origin for it.
            House = Blueprint("house", 1, buildings, false, "_checkConstructionArea", true);
            // Two stages: stage 0 holds floor, plain wall and log pile, and stage 1 holds roof,
            // lamp and storage. Positions are local to each stage object.
            House.Prefab = SitePrefab(House, new[]
            {
                new[] { (floor, new Vector3(0, 0, 0)), (WallPlain, new Vector3(0, 0.2f, 2)), (logPile, new Vector3(2.5f, 0, -2.5f)) },
                new[] { (roof, new Vector3(0, 2.2f, 0)), (lamp, new Vector3(1.5f, 0.2f, 1.5f)), (storage, new Vector3(-1.5f, 0.2f, -1.5f)) }
            });
            // An instant blueprint's cost is its "_instantConstructionRequirements": 2 wood and 1
            // stone for a campfire, 1 wood for a fence.
            Campfire = Blueprint("campfire", 2, buildings, true, "_instantConstructionRequirements", Needs((Wood, 2), (Stone, 1)));
            Campfire.Prefab = InstantPrefab(Campfire, new Vector3(1, 0.5f, 1));
            // The fence has "_chainConstucting" set, and its prefab is built with snap groups.
            Fence = Blueprint("fence", 3, fences, true, "_chainConstucting", true, "_instantConstructionRequirements", Needs((Wood, 1)));
            Fence.Prefab = InstantPrefab(Fence, new Vector3(2, 1, 0.2f), true);
            // The tower has auto-placement set to wait until it is unlocked. Config locks it at
            // startup, and the "Unlock the tower" quest node unlocks it.
            Tower = Blueprint("tower", 4, buildings, false, "_autoPlaceConstruction", true, "waitAutoplaceUntilBpUnlocked", true);
            Tower.Prefab = SitePrefab(Tower, new[] { new[] { (floor, Vector3.zero) } });
            // The well has "_cannotDeconstruct" set, and CreateWorld places a copy with
            // "_forceConstruct" on its installer.
            Well = Blueprint("well", 5, buildings, false, "_cannotDeconstruct", true);
            Well.Prefab = SitePrefab(Well, new[] { new[] { (roof, Vector3.zero) } });
            _databases.Add(Serialized.Asset<ConstructionBlueprintsDatabaseSO>("Blueprints", "Elements", new[] { House, Campfire, Fence, Tower, Well }));

            // One ghost material entry pairs a default "Wood" material with a "Wood_Ghost" one.
            _databases.Add(Serialized.Asset<GhostMaterialsDatabaseSO>("Ghost Materials", "Elements", new[]
            {
                Serialized.Asset<GhostMaterialSO>("Wood Ghost", "_default", Lit("Wood"),
                    "_ghost", Lit("Wood_Ghost"))
            }));
        }

        private ConstructionBlueprintSO Blueprint(string p_entry, uint p_id, ConstructionTypeSO p_type, bool p_instant, params object[] p_fieldsAndValues)
        {
            // The area check starts false and the instant requirements start empty. Extra pairs
            // override them, so House's pair turns the area check on.
            ConstructionBlueprintSO blueprint = Serialized.Asset<ConstructionBlueprintSO>(p_entry, "_elementID", new UintID(p_id),
                "_constructionName", Text("Constructions", p_entry), "_constructionType", p_type, "_instantConstruction", p_instant,
                "_checkConstructionArea", false, "_instantConstructionRequirements", Needs());
            return blueprint.Set(p_fieldsAndValues);
        }

        private GameObject CreateLampPrefab()
        {
            GameObject lamp = _prefabs.Child("Lamp_Functional");
            lamp.Add<ObjectInstaller>();
            Box(lamp, "Mesh", new Vector3(0, 0.5f, 0), new Vector3(0.3f, 1, 0.3f), 0, Lit("Wood"));
            GameObject light = lamp.Child("Light", new Vector3(0, 1, 0));
            // The Light component is made on the "Light" child, one unit up, and passed as the
            // lights installer's only light.
            lamp.Add<ConstructionLightsObjectInstaller>("_lightType", ConstructionLightType.Constructor, "_lights", new[] { light.Add<Light>() });
            lamp.Add<SaveObjectInstaller>();
            return Prefab(lamp);
        }

        /// <summary>
        /// The parts every construction prefab holds: visualizer with its trigger, foundation and navigation point. It is
        /// built active, as in the editor, and made a prefab before its installers are added.
        /// </summary>
        private GameObject ConstructionRoot(ConstructionBlueprintSO p_blueprint, Vector3 p_size)
        {
            GameObject root = new GameObject(p_blueprint.name);
            // The visualizer and its trigger both sit on the "Visualizer" layer, which the
            // construction collide mask includes.
            GameObject visualizer = root.Child("Construction_Visualizer", Vector3.zero, LayerMask.NameToLayer("Visualizer"));
            // The trigger is 0.1 smaller than the construction in x and z. For the 6 by 3 by 6
            // site size it is 5.9 by 3 by 5.9, centered 1.5 up.
            GameObject trigger = Box(visualizer, "Trigger", new Vector3(0, p_size.y / 2, 0), p_size - new Vector3(0.1f, 0, 0.1f), LayerMask.NameToLayer("Visualizer"));
            trigger.Add<ConstructionTriggers>();
            // The foundation covers the x and z footprint, such as 6 by 6 for a site, with a 2 by
            // 2 sample resolution.
            root.Child("Foundation").Add<FoundationReferences>("_size", new Vector2(p_size.x, p_size.z), "_sampleResolution", new Vector2Int(2, 2),
                "_top", 0.5f, "_bottom", -0.5f);
            // The navigation point sits one full depth behind the origin, at minus p_size.z: -6
            // for a site, -0.2 for a fence.
            root.Child("Navigation_Point", new Vector3(0, 0, -p_size.z)).Add<NavigationObject>();
            return root;
        }

        private static ConstructionVisualizerReferences Visualizer(GameObject p_root)
        {
            GameObject visualizer = p_root.transform.Find("Construction_Visualizer").gameObject;
            // Finds the visualizer by the child name ConstructionRoot gives it. Mesh is the first
            // MeshRenderer below it, including inactive ones, which is the trigger box's renderer.
            return new ConstructionVisualizerReferences { VisualizerGO = visualizer, Mesh = visualizer.GetComponentInChildren<MeshRenderer>(true) };
        }

        private GameObject InstantPrefab(ConstructionBlueprintSO p_blueprint, Vector3 p_size, bool p_snaps = false)
        {
            GameObject root = ConstructionRoot(p_blueprint, p_size);
            // "Built" sits on the Construction layer and is passed as "_instantConstrictionGO".
            GameObject built = Box(root, "Built", new Vector3(0, p_size.y / 2, 0), p_size, LayerMask.NameToLayer("Construction"));
            ConstructionSnapGroup[] snapGroups = null;
            if (p_snaps)
            {
                // One snap group at each end: a new piece snaps its opposite end to the nearest end.
                snapGroups = new[] { -1, 1 }.Select(x => root.Child("Snap", new Vector3(x * p_size.x / 2, 0, 0)).transform)
                    .Select(x => Serialized.Value<ConstructionSnapGroup>("_transform", x, "_leftSide", x, "_rightSide", x, "_forwardSide", x, "_backSide", x)).ToArray();
            }
            Prefab(root);
            root.Add<ConstructionObjectInstaller>("_blueprint", p_blueprint, "_instantConstrictionGO", built, "_visualizerReferences", Visualizer(root),
                "_snapGroups", snapGroups);
            root.Add<ConstructionDefaultImplementerInstaller>();
            root.Add<SaveObjectInstaller>();
            return root;
        }

        /// <summary>
        /// A staged construction: its stages under the site object, each element placed from its blueprint's prefab.
        /// </summary>
        private GameObject SitePrefab(ConstructionBlueprintSO p_blueprint, (StageElementBlueprintSO element, Vector3 position)[][] p_stages)
        {
            // Every site uses a fixed 6 by 3 by 6 root size, whatever its stages hold.
            GameObject root = ConstructionRoot(p_blueprint, new Vector3(6, 3, 6));
            GameObject site = root.Child("Site");
            ConstructionSiteReferences references = new ConstructionSiteReferences { SiteGO = site, StagesRefs = new List<ConstructionStageReferences>() };
            // The blueprint's own "_stages" list is filled in place; stages are appended, not
            // replaced.
            List<ConstructionStage> stages = (List<ConstructionStage>)p_blueprint.Get("_stages");
            for (int i = 0; i < p_stages.Length; i++)
            {
                GameObject stageObject = site.Child("Stage_" + i);
                ConstructionStage stage = new ConstructionStage(i);
                ConstructionStageReferences stageReferences = new ConstructionStageReferences { StageGO = stageObject, ElementsRefs = new List<StageElementReferences>() };
                for (int ii = 0; ii < p_stages[i].Length; ii++)
                {
                    (StageElementBlueprintSO element, Vector3 position) = p_stages[i][ii];
                    // Each element is a copy of its blueprint's prefab. Renaming the copy to the
                    // prefab's name removes the "(Clone)" suffix.
                    GameObject elementObject = Object.Instantiate(element.Prefab, stageObject.transform);
                    elementObject.name = element.Prefab.name;
                    elementObject.transform.localPosition = position;
                    // The element's id is a Guid built from blueprint ID, stage index and element
                    // index, with zero trailing bytes. House (ID 1), stage 1, element 2 gives
                    // "00000001-0001-0002-0000-000000000000".
                    stage.Elements.Add(new ConstructionStageElement(i, ii, new Guid((int)p_blueprint.ElementID.Value, (short)i, (short)ii, new byte[8]).ToString(), element, position, Quaternion.identity, Vector3.one));
                    stageReferences.ElementsRefs.Add(new StageElementReferences(elementObject));
                }
                // Stages are added in order, so stage i ends up at index i of "_stages" and of
                // StagesRefs.
                stages.Add(stage);
                references.StagesRefs.Add(stageReferences);
            }
            // After the stages: an element's stage is its stage object's sibling index under the site.
            site.Child("Post").Add<ConstructionSitePost>();
            site.Child("Decal").Add<ConstructionSiteDecal>();

            Prefab(root);
            root.Add<ConstructionObjectInstaller>("_blueprint", p_blueprint, "_siteReferences", references, "_visualizerReferences", Visualizer(root));
            root.Add<ConstructionDefaultImplementerInstaller>();
            root.Add<SaveObjectInstaller>();
            return root;
        }

        private void CreateConfigs()
        {
            // One equipment slot, shared through _hand by the construction config, the tools
            // config and the player's equipment installer.
            EquipmentSlotDefinitionSO hand = Serialized.Asset<EquipmentSlotDefinitionSO>("Hand");
            // Actions are known by these names. Program's press, release, hold and value commands
            // look them up, and the upgrade panel takes "UpgradePanel".
            Input = Serialized.Asset<InputSceneConfigSO>("Input Config", "_actions", new[]
            {
                new InputAction("ConstructionPlace", "<Mouse>/leftButton"), new InputAction("ConstructionCancel", "<Mouse>/rightButton"),
                Composite("ConstructionRotate", "<Keyboard>/q", "<Keyboard>/e"), new InputAction("MouseScroll", "<Mouse>/scroll"),
                new InputAction("ToggleConstructMode", "<Keyboard>/r"), new InputAction("ConstructionPanelActivation", "<Keyboard>/tab"),
                new InputAction("ConstructionPanelNavigation", "<Mouse>/leftButton"), new InputAction("ConstructionPanelCancel", "<Mouse>/rightButton"),
                new InputAction("MousePosition", "<Mouse>/position"), new InputAction("UpgradePanel", "<Keyboard>/u")
            });

            // Build and Pick Up use the primary input and Deconstruct the secondary one.
            // CreateWorld looks up the Pick Up ID again for the log.
            InteractionDefinitionSO build = Serialized.Asset<InteractionDefinitionSO>("Build", "_elementID", new UintID(0x70002), "_input", InteractionInput.Primary);
            InteractionDefinitionSO deconstruct = Serialized.Asset<InteractionDefinitionSO>("Deconstruct", "_elementID", new UintID(458785), "_input", InteractionInput.Secondary);
            InteractionDefinitionSO pickUp = Serialized.Asset<InteractionDefinitionSO>("Pick Up", "_elementID", new UintID(0x70010), "_input", InteractionInput.Primary);
            _databases.Add(Serialized.Asset<InteractionsDatabaseSO>("Interactions", "Elements", new[] { build, deconstruct, pickUp }));
            // Interaction reach is 6. Raycasts hit the Default, Construction, Interaction and
            // InteractionGhost layers. The primary input on the left mouse button repeats, and the
            // secondary one is a hold on F for one second.
            InteractionConfig = Serialized.Asset<InteractionSceneConfigSO>("Interaction Config", "_interactionDistance", 6f,
                "_raycastMask", (LayerMask)LayerMask.GetMask("Default", "Construction", "Interaction", "InteractionGhost"),
                "_interactionLayer", LayerMask.NameToLayer("Interaction"), "_interactionGhostLayer", LayerMask.NameToLayer("InteractionGhost"),
                "_interactionAnimDefinition", Serialized.Asset<AnimationDefinitionSO>("Hit", "_stateName", "Hit",
                    "_actionEvent", Serialized.Asset<AnimationEventSO>("Action")),
                "_inputs", new[]
                {
                    Serialized.Value<InteractionInputConfig>("_input", InteractionInput.Primary, "_action", new InputAction("Interact", "<Mouse>/leftButton"), "_isRepeatable", true),
                    Serialized.Value<InteractionInputConfig>("_input", InteractionInput.Secondary, "_action", new InputAction("HoldInteract", "<Keyboard>/f", "hold"),
                        "_holdDuration", 1f)
                });

            // The config locks Tower at startup, uses the hand slot and hammer category, turns on
            // the construction area, and sets the recovered-resource fraction on deconstruction to
            // 0.5. Its removal mask is the Removable layer, where the bush sits.
            Config = Serialized.Asset<ConstructionSceneConfigSO>("Construction Scene Config",
                "_constructionElementsStaticLayerMask", (LayerMask)LayerMask.GetMask("ConstructionStatic"),
                "_contructionCollideLayerMask", (LayerMask)LayerMask.GetMask("Construction", "Player", "Visualizer"),
                "_constructionRemovalLayerMask", (LayerMask)LayerMask.GetMask("Removable"),
                "_tool1SlotDefinition", hand, "_lockedConstructionsOnStartup", new[] { Tower },
                "_hammersCategory", HammersCategory, "_hammerTiersInfluences", new List<HammerTiersInfluence> { new HammerTiersInfluence(ToolData.Tier.COPPER).Set("_itemsPerHit", 2) },
                "_visualizationGreenMat", Lit("Visualizer_Green"),
                "_visualizationRedMat", Lit("Visualizer_Red"),
                "_constructionSfxEvent", new AK.Wwise.Event("Construct"), "_destructionSfxEvent", new AK.Wwise.Event("Destruct"),
                "_largeResourceConstructionSfxEvent", new AK.Wwise.Event("Construct_Large"),
                "_constructionMaterialDatas", new[] { new ConstructionMaterialData { MaterialType = ConstructionMaterialType.Generic, SurfaceSwitch = new AK.Wwise.Switch("Generic") },
                    new ConstructionMaterialData { MaterialType = ConstructionMaterialType.Wood, SurfaceSwitch = new AK.Wwise.Switch("Wood") } },
                "_deconstructioRecoveredResourcePercentage", 0.5f, "_useConstructionArea", true,
                "_deconstructionUnavailableLargeResource", Text("UI", "cannot_deconstruct_large"),
                "_deconstructionUnavailableByGameProgress", Text("UI", "cannot_deconstruct_progress"),
                "_moduleRadialNote", Note<TutorialNoteSO>("module"));

            // Buildings are placed by a raycast of distance 8. The player config's tutorial notes
            // come from the "Notes" table.
            _playerConfig = Serialized.Asset<ConstructionPlayerConfigSO>("Construction Player Config", "_placeBuildingRaycastDistance", 8f,
                "_rotateTutorialNote", Note<RotateConstructionTutorialNoteSO>("rotate"), "_hammerItemCategory", HammersCategory,
                "_toggleConstructionModeNode", Note<ToggleConstractionModeTutorialNoteSO>("toggle_mode"), "_hammerRadialNote", Note<TutorialNoteSO>("hammer_radial"));
            // Hammers map to both inputs and to the build and deconstruct interactions. Axes map
            // to the primary input only, with no interactions.
            _toolsConfig = Serialized.Asset<ToolsSceneConfigSO>("Tools Config", "_toolsSlots", new[] { hand },
                "_inputToCategoryMap", new[]
                {
                    Serialized.Value<InputToCategory>("_category", HammersCategory, "_inputs", new[] { InteractionInput.Primary, InteractionInput.Secondary }),
                    Serialized.Value<InputToCategory>("_category", Axe.Data.Category, "_inputs", new[] { InteractionInput.Primary })
                },
                "_categoriesToInteractionMap", new[]
                {
                    Serialized.Value<InteractionToCategory>("_category", HammersCategory, "_interactions", new[] { build, deconstruct }),
                    Serialized.Value<InteractionToCategory>("_category", Axe.Data.Category, "_interactions", new InteractionDefinitionSO[0])
                });
            // Stored so CreateWorld can give the player's equipment installer the same slot.
            _hand = hand;
        }

        /// <summary>
        /// Set by CreateConfigs and read by CreateWorld, so CreateConfigs must run first.
        /// </summary>
        private ConstructionPlayerConfigSO _playerConfig;
        private ToolsSceneConfigSO _toolsConfig;
        private EquipmentSlotDefinitionSO _hand;

        private static InputAction Composite(string p_name, string p_negative, string p_positive)
        {
            InputAction action = new InputAction(p_name);
            // One 1D axis composite: Q is the negative side and E the positive.
            action.AddCompositeBinding("1DAxis").With("Negative", p_negative).With("Positive", p_positive);
            return action;
        }

        private void CreateWorld()
        {
            // The corner at -50 centers the 100 by 100 terrain on the origin. The terrain is 10
            // high with a 33 heightmap resolution.
            GameObject terrain = World.Child("Terrain", new Vector3(-50, 0, -50), LayerMask.NameToLayer(TERRAIN_LAYER));
            TerrainData terrainData = new TerrainData { heightmapResolution = 33, size = new Vector3(100, 10, 100) };
            terrain.Add<Terrain>().terrainData = terrainData;
            terrain.Add<TerrainCollider>().terrainData = terrainData;

            // The player starts at z -8, outside the construction area, which ends at z -4.
            Player = World.Child("Player", new Vector3(0, 0, -8), LayerMask.NameToLayer("Player"));
            BoxCollider body = Player.Add<BoxCollider>();
            body.size = new Vector3(0.6f, 1.8f, 0.6f);
            body.center = new Vector3(0, 0.9f, 0);
            // The camera sits 1.7 up on the player and is tagged MainCamera.
            GameObject camera = Player.Child("Camera", new Vector3(0, 1.7f, 0));
            camera.tag = "MainCamera";
            camera.Add<Camera>();
            Player.Add<ObjectInstaller>("_isPlayer", true);
            // Starting inventory: 30 wood, 15 stone, one hammer and one axe.
            Player.Add<InventoryObjectInstaller>("_startingItems", Items((Wood, 30), (Stone, 15), (Hammer, 1), (Axe, 1)));
            Player.Add<EquipmentPlayerInstaller>("_slots", new[] { _hand });
            Player.Add<MovementPlayerInstaller>();
            Player.Add<InteractionPlayerInstaller>();
            Player.Add<LargeResourcePlayerInstaller>("_carryPoint", Player.Child("Carry_Point", new Vector3(0, 1.2f, 0.5f)).transform);
            Player.Add<AnimatorObjectInstaller>("_animator", Player.Add<Animator>());
            Player.Add<ConstructionPlayerInstaller>("_config", _playerConfig);
            Player.Add<ToolsPlayerInstaller>("_config", _toolsConfig);
            // The interaction panels are built here because they are placed under a World child.
            // Build and deconstruct each get a UI subcontroller.
            Player.Add<InteractionUIInstaller>("_panels", CreateInteractionPanels(),
                "_subcontrollers", new IInteractionSubcontroller[] { new ConstructionInteractionUISubcontroller(), new DeconstructionInteractionUISubcontroller() });
            Player.Add<SaveObjectInstaller>();
            Objects["Player"] = Player;

            Place(Tower.Prefab, "Tower", new Vector3(-12, 0, 6));
            // Set acts on the placed copy's installer, so only the placed well is forced built,
            // not the prefab.
            Place(Well.Prefab, "Well", new Vector3(12, 0, 6)).GetComponent<ConstructionObjectInstaller>().Set("_forceConstruct", true);

            GameObject log = World.Child("Log", new Vector3(3, 0.25f, -6));
            Box(log, "Mesh", Vector3.zero, new Vector3(2, 0.5f, 0.5f));
            log.Add<ObjectInstaller>();
            // Looks up the Pick Up interaction by its ID in the interactions database gathered in
            // _databases.
            log.Add<LargeResourceObjectInstaller>("_type", LogType, "_interactionDefinition", _databases.OfType<InteractionsDatabaseSO>().First().GetElementByID(0x70010));
            Objects["Log"] = log;

            // The bush sits on the Removable layer, which the construction config's removal mask
            // includes.
            GameObject bush = Box(World, "Bush", new Vector3(-4, 0.5f, 6), Vector3.one, LayerMask.NameToLayer("Removable"));
            bush.Add<ObjectInstaller>();
            bush.Add<LimitterObjectInstaller>();
            Objects["Bush"] = bush;

            // The construction area: a house must overlap it (x and z from -4 to 4).
            Box(World, "Construction_Area", Vector3.zero, new Vector3(8, 4, 8), LayerMask.NameToLayer("ConstructionArea")).GetComponent<MeshRenderer>().enabled = false;
        }

        private GameObject Place(GameObject p_prefab, string p_name, Vector3 p_position)
        {
            // Copies are parented to World, which is still inactive here, so they only wake when
            // Build activates it.
            GameObject placed = Object.Instantiate(p_prefab, p_position, Quaternion.identity, World.transform);
            placed.name = p_name;
            Objects[p_name] = placed;
            return placed;
        }
    }
}
