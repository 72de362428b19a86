/*
 * Drives the construction radial menu and the upgrade panel with pointer positions and the
 * navigation input. It checks what the printed screen lists and whether placing mode starts.
 * Screen runs commands and then returns a fresh screen print, Submit presses and releases the
 * navigation input on the hovered entry, and Placing reads the player's placing flag. Tests that
 * need another slice layout give the pointer position inline.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Items.Inventory.Logic;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    public class RadialMenuTests : SceneTest
    {
        /// <summary>
        /// A second definition type with a listener registered, to check that only listeners of the
        /// built definitions' type are called.
        /// </summary>
        private class OtherUpgradeDefinitionSO : UpgradeDefinitionSO
        {
        }

        // Slices of a three-entry group, pointer relative to the UI root: first, second, third entry.
        private const string FIRST = "value MousePosition 0 -100", SECOND = "value MousePosition -100 0", THIRD = "value MousePosition 100 0";

        private string Screen(params string[] p_commands)
        {
            // The commands run before the clear, so only the following screen print is returned.
            Run(p_commands);
            Output.GetStringBuilder().Clear();
            Run("screen");
            return Output.ToString();
        }

        private bool Placing => Scene.Get<ConstructionPlayerManager>().InPlacingMode;

        private void Submit() => Run("press ConstructionPanelNavigation", "release ConstructionPanelNavigation");

        private IConstruction PlaceHouse()
        {
            Run("equip hammer");
            Scene.Get<ConstructionPlayerManager>().EnterPlacingMode(Scene.House);
            Run("look 0 0 -3", "frames 2", "press ConstructionPlace", "release ConstructionPlace", "frames 2");
            // Single throws unless exactly one house of that blueprint exists.
            return Scene.Scene.GetElement<IConstructionSceneManager>().GetAll(Scene.House.ConstructionType).Single(x => x.Blueprint == Scene.House);
        }

        [Fact]
        public void RadialMenuNoteShowsAtStartAndClosesWhenTheMenuOpens()
        {
            // The note is open from scene start.
            Assert.Contains("[Note] Hold [Tab] to open the construction menu", Output.ToString());
            Assert.DoesNotContain("[Note closed]", Output.ToString());

            Run("press ConstructionPanelActivation");

            Assert.Contains("[Note closed] Hold [Tab] to open the construction menu", Output.ToString());
        }

        [Fact]
        public void HeldMenuHoversEntersTabsAndGoesBackAndPlacesABlueprintAFrameLater()
        {
            Assert.Contains("Section_Name: Basic", Screen("press ConstructionPanelActivation", FIRST));
            // Releasing the activation input closes the menu.
            Assert.DoesNotContain("Section_Name", Screen("release ConstructionPanelActivation"));
            Run("press ConstructionPanelActivation");
            // Submit on the first slice enters the Basic tab.
            Submit();
            string campfire = Screen(THIRD, "frames 2", FIRST);
            Assert.Contains("Section_Name: Campfire", campfire);
            // Requirements show held and needed amounts in green while the inventory covers them.
            Assert.Contains("Text: Wood <color=green>2/2</color>", campfire);
            Assert.Contains("Text: Stone <color=green>1/1</color>", campfire);

            // In the tab the third slice is Back; submitting it returns to the root group, where
            // the second slice is House.
            Assert.Contains("Section_Name: Back", Screen(THIRD));
            Submit();
            string house = Screen(SECOND);
            Assert.Contains("Section_Name: House", house);
            Assert.DoesNotContain("Text: Wood", house);
            // The placing request takes effect a frame after the press.
            Scene.Action("ConstructionPanelNavigation").HostPress();
            Assert.False(Placing);
            Frames(1);
            Assert.True(Placing);
        }

        [Fact]
        public void LockedMissingOrBlockedEntriesShowWhyAndAreNotBuilt()
        {
            string fence = Screen("press ConstructionPanelActivation", THIRD);
            // The fence entry is locked behind the blocker, so submitting it does not start
            // placing.
            Assert.Contains("Section_Name: Fence", fence);
            Assert.Contains("Description_Text: Finish the first quest to build fences", fence);
            Submit();
            Frames(2);
            Assert.False(Placing);
            // Unlocking the blocker through the UI controller lifts the lock; hovering away and
            // back shows the refreshed entry.
            Scene.Scene.GetElement<IUiSceneManager>().GetPanel<ConstructionUIController>().UnlockBlocker(Scene.FenceBlocker);
            fence = Screen(FIRST, THIRD);
            Assert.DoesNotContain("Finish the first quest", fence);
            Assert.Contains("Text: Wood <color=green>1/1</color>", fence);

            Run(FIRST);
            Submit();
            // Inside Basic the second entry is blocked by tech and cannot be placed either.
            Assert.Contains("Description_Text: Blocked by tech", Screen(SECOND));
            Submit();
            Frames(2);
            Assert.False(Placing);

            IInventoryObjectManager inventory = Scene.Get<IInventoryObjectManager>();
            // Removes the campfire's requirements until the inventory can no longer cover them;
            // wood then shows 0/2 in red and placing is refused.
            while (inventory.HasItems(Scene.Campfire.InstantConstructionRequirements))
            {
                inventory.Remove(Scene.Campfire.InstantConstructionRequirements);
            }
            Assert.Contains("Text: Wood <color=red>0/2</color>", Screen(FIRST));
            Submit();
            Frames(2);
            Assert.False(Placing);
        }

        [Fact]
        public void MenuOnAModularElementChangesItsModule()
        {
            IConstruction house = PlaceHouse();
            // Walks close and looks at the house's wall element.
            Run("walk 0 2", "frames 100", "look 0 1.2 -1");

            string modules = Screen("press ConstructionPanelActivation", "value MousePosition 100 0");
            Assert.Contains("Section_Name: Wall with window", modules);
            Assert.Contains("Description_Text: A wall with a window", modules);
            // Submitting swaps the element's blueprint to the window wall and closes the menu.
            Submit();

            Assert.Same(Scene.WallWindow, house.Site.Stages[0].Elements[1].Blueprint);
            Assert.DoesNotContain("Section_Name", Screen());
        }

        [Fact]
        public void UpgradeRowMakesTheUpgradeAvailableAndItsBuildCallsListenersOfItsDefinitionType()
        {
            // Edits the shared House blueprint before placing, so the stage 1 storage element of
            // the house placed afterwards upgrades the floor.
            ConstructionStageElement floor = Scene.House.Stages[0].Elements[0];
            Scene.House.Stages[1].Elements[2].IsUpgradingElement = true;
            Scene.House.Stages[1].Elements[2].UpgradingElementID = floor.Guid;
            IConstruction house = PlaceHouse();
            ConstructionStageElement storage = house.Site.Stages[1].Elements[2];
            GameObject floorObject = house.Site.References.StagesRefs[0].ElementsRefs[0].Object;
            List<UpgradeDefinitionSO> built = new List<UpgradeDefinitionSO>();
            house.AddBuiltUpgradeListener<StorageUpgradeDefinitionSO>(built.Add);
            house.AddBuiltUpgradeListener<OtherUpgradeDefinitionSO>(built.Add);
            List<UpgradeConfigSO> sceneBuilt = new List<UpgradeConfigSO>();
            Scene.Scene.GetElement<IConstructionSceneManager>().OnConstructionUpgradeBuilt += sceneBuilt.Add;

            // Before the floor stage is built the upgrade panel has no storage row.
            Assert.DoesNotContain("Name: Storage", Screen("look 0 0.1 -3", "press UpgradePanel"));
            Run("press UpgradePanel");
            foreach (ConstructionStageElement element in house.Site.Stages[0].Elements)
            {
                element.ConstructElement();
            }
            Assert.False(storage.IsAvailable);
            string panel = Screen("press UpgradePanel");
            Assert.Contains("Name: Storage", panel);
            Assert.Contains("Amount: 1", panel);

            // Each submit toggles the upgrade: available hides the floor it upgrades, the second
            // submit reverts and hides the storage object, the third makes it available again
            // before it is built.
            Submit();
            Assert.True(storage.IsAvailable);
            Assert.False(floorObject.activeSelf);
            Submit();
            Assert.False(storage.IsAvailable);
            Assert.True(floorObject.activeSelf);
            Assert.False(house.Site.References.StagesRefs[1].ElementsRefs[2].Object.activeSelf);
            Submit();
            storage.ConstructElement();

            // Once the upgrade is built the floor stays hidden.
            Assert.False(floorObject.activeSelf);
            // A built upgrade's row takes no input: submit does not click it.
            Output.GetStringBuilder().Clear();
            Submit();
            Assert.DoesNotContain("Post Select", Output.ToString());
            // Only the listener for StorageUpgradeDefinitionSO received the definitions, and the
            // scene event reported the StorageUpgrade config once.
            Assert.Equal(Scene.StorageUpgrade.Definitions, built);
            Assert.Equal(new[] { Scene.StorageUpgrade }, sceneBuilt);
            Assert.DoesNotContain("Amount: 1", Screen());
            Assert.DoesNotContain("Name: Storage", Screen("press UpgradePanel"));
        }
    }
}
