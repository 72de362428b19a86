/*
 * Drives a scene through scripted input commands to check deconstruction. A player in deconstruct
 * mode holds interact on a construction, which then refunds half of each built or delivered
 * requirement, rounded up, removes the object and wakes what it covered. Each test reads inventory
 * amounts through Owned and the printed UI through Screen. It compares them against a start of 30
 * wood and 15 stone, the amounts the refusing-well test finds untouched. SpawnCampfire swaps the
 * default implementer for TestImplementer, so a test can set the availability result the panel
 * shows and see whether the construction told its implementer of the removal.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using Example;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    public class DeconstructionTests : SceneTest
    {
        /// <summary>
        /// Installed in place of the default implementer; its result is what the construction reports.
        /// </summary>
        private class TestImplementerInstaller : ObjectContainerInstaller
        {
            /// <summary>
            /// Assigned only by Install, so it stays null until the container installs;
            /// SpawnCampfire reads it only after letting frames run.
            /// </summary>
            public TestImplementer Implementer;

            public override void Install() => Implementer = new TestImplementer(Container);
        }

        /// <summary>
        /// Replaces the default implementer: GetDeconstructAvailability returns whatever Result
        /// holds, where null lets deconstruction go ahead, and OnConstructionDeconstruct records
        /// that it was called in Told.
        /// </summary>
        private class TestImplementer : LogicManager<IObjectContainer>, IConstructionImplementer
        {
            public IDeconstructAvailabilityResult Result;
            public bool Told;

            public TestImplementer(IObjectContainer p_container) : base(p_container)
            {
            }

            public IConstruction Construction => null;
            public void InitializeElement() { }
            public IDeconstructAvailabilityResult GetDeconstructAvailability() => Result;
            public void OnConstructionDeconstruct() => Told = true;
        }

        /// <summary>
        /// Looks up the player's stack by the item's element ID; with no stack the null-conditional
        /// chain yields 0, so an item spent to nothing still compares as an amount.
        /// </summary>
        private int Owned(ItemSchemeSO p_item) => Scene.Get<IInventoryObjectManager>().GetStack(new UlongID(p_item.ElementID.Value))?.Amount ?? 0;

        private string Screen()
        {
            // Clears earlier output first, so the returned text holds only this one screen print
            // and checks cannot match stale lines.
            Output.GetStringBuilder().Clear();
            Program.PrintScreen();
            return Output.ToString();
        }

        /// <summary>
        /// A force-constructed copy of the campfire prefab with a test implementer in place of the default one.
        /// </summary>
        private ConstructionObjectManager SpawnCampfire(Vector3 p_position, out TestImplementer p_implementer)
        {
            GameObject holder = new GameObject("Holder");
            // The copy is made under an inactive holder, so its components do not wake before the
            // force-construct flag is set and the default implementer installer is gone.
            holder.SetActive(false);
            GameObject copy = Object.Instantiate(Scene.Campfire.Prefab, p_position, Quaternion.identity, holder.transform);
            copy.GetComponent<ConstructionObjectInstaller>().Set("_forceConstruct", true);
            // DestroyImmediate removes the default installer now rather than at the end of the
            // frame, before the copy becomes active.
            Object.DestroyImmediate(copy.GetComponent<ConstructionDefaultImplementerInstaller>());
            TestImplementerInstaller installer = copy.Add<TestImplementerInstaller>();
            // Reparenting under the active world, with the world position kept, activates the
            // copy; the three frames let its installers run and force construction finish.
            copy.transform.SetParent(Scene.World.transform, true);
            Frames(3);
            p_implementer = installer.Implementer;
            return copy.GetContainer().GetElement<ConstructionObjectManager>(true);
        }

        private ConstructionObjectManager PlaceHouse()
        {
            Scene.Get<ConstructionPlayerManager>().EnterPlacingMode(Scene.House);
            Run("frames 3", "press ConstructionPlace", "release ConstructionPlace", "frames 3");
            // Takes the nearest construction of the house's type to the origin, cast to the
            // concrete manager whose State and GameObject the tests read.
            return Scene.Scene.GetElement<IConstructionSceneManager>().GetNearest(Scene.House.ConstructionType, Vector3.zero, true, out _) as ConstructionObjectManager;
        }

        [Fact]
        public void HoldingOnAPlacedCampfireReturnsTheShareOfItsRequirementsRemovesItAndWakesTheCoveredBush()
        {
            List<IConstruction> removed = new List<IConstruction>();
            Scene.Scene.GetElement<IConstructionSceneManager>().OnConstructionRemoved += removed.Add;
            Run("equip hammer", "walk -4 11", "frames 200", "look -4 0 6");
            Scene.Get<ConstructionPlayerManager>().EnterPlacingMode(Scene.Campfire);
            Run("frames 3", "press ConstructionPlace", "release ConstructionPlace", "frames 3");
            ConstructionObjectManager campfire = Scene.Scene.GetElement<IConstructionSceneManager>().GetNearest(Scene.Campfire.ConstructionType, Vector3.zero, true, out _) as ConstructionObjectManager;
            Assert.Equal(ConstructionState.Built, campfire.State);
            Assert.False(Scene.Objects["Bush"].activeInHierarchy);
            // Placing took the campfire's 2 wood and 1 stone: 30 - 2 = 28, 15 - 1 = 14.
            Assert.Equal((28, 14), (Owned(Scene.Wood), Owned(Scene.Stone)));

            Run("hold ToggleConstructMode 0.6", "look -4 0 6", "press HoldInteract", "frames 25");
            string screen = Screen();
            Assert.Contains("Header: Campfire", screen);
            Assert.Contains("Action: Hold [F] to deconstruct", screen);
            // Midway through the hold the panel shows partial progress and the campfire still
            // exists.
            Assert.Contains("Progress: 52 %", screen);
            Assert.True(campfire.GameObject != null);

            Run("frames 30", "release HoldInteract", "frames 2");
            // Wood: ceil(2 x 0.5) = 1; stone: ceil(1 x 0.5) = 1.
            Assert.Equal((29, 15), (Owned(Scene.Wood), Owned(Scene.Stone)));
            Assert.True(campfire.GameObject == null);
            // The scene manager raised its removal event once, for this campfire alone.
            Assert.Equal(new IConstruction[] { campfire }, removed);
            Assert.True(Scene.Objects["Bush"].activeInHierarchy);
            // The bush is fully awake again: its limiter flags no longer hold Sleep.
            Assert.Equal(ObjectLimitterFlags.None, Scene.Objects["Bush"].GetContainer().GetElement<ILimitterObjectManager>(true).Flags);
            Assert.DoesNotContain("Header: Campfire", Screen());
        }

        [Fact]
        public void SiteReturnsTheShareOfWhatWasDeliveredToUnbuiltElementsAndOfTheCostOfBuiltOnes()
        {
            Run("equip hammer", "look 0 0 -3");
            ConstructionObjectManager house = PlaceHouse();
            ConstructionSite site = house.Container.GetElement<ConstructionSite>(true);
            ConstructionStageElement[] elements = site.Stages[0].Elements.ToArray();
            IInventoryObjectManager inventory = Scene.Get<IInventoryObjectManager>();
            // Delivers 3 wood and 1 stone to the unbuilt floor without taking them from the
            // inventory, as the refund totals show; the next line builds the wall outright.
            elements[0].AddResource(inventory.GetStack(new UlongID(Scene.Wood.ElementID.Value)).Item, 3);
            elements[0].AddResource(inventory.GetStack(new UlongID(Scene.Stone.ElementID.Value)).Item, 1);
            elements[1].ConstructElement();
            // With stage 0 unfinished the house is still a site.
            Assert.Equal(ConstructionState.Site, house.State);

            // Deconstructs the site; nothing was taken at placement, so the refunds add 4 wood and
            // 1 stone to the starting 30 and 15.
            Run("hold ToggleConstructMode 0.6", "look 0 0 -3", "hold HoldInteract 1.2");
            // Floor, partly supplied: ceil(3 x 0.5) = 2 wood, ceil(1 x 0.5) = 1 stone; wall, built with
            // nothing delivered: ceil(3 x 0.5) = 2 wood; the rest nothing.
            Assert.Equal((34, 16), (Owned(Scene.Wood), Owned(Scene.Stone)));
            Assert.True(house.GameObject == null);
        }

        [Fact]
        public void BuiltStagedConstructionReturnsTheShareOfEachBuiltElementsCost()
        {
            Run("equip hammer", "look 0 0 -3");
            ConstructionObjectManager house = PlaceHouse();
            // Builds every non-upgrade element of both stages, letting one frame pass after each
            // stage before the house is checked as Built; the storage upgrade is left unbuilt.
            for (int stage = 0; stage < 2; stage++)
            {
                foreach (ConstructionStageElement element in house.Site.Stages[stage].Elements.Where(x => !x.IsUpgrade))
                {
                    element.ConstructElement();
                }
                Frames(1);
            }
            Assert.Equal(ConstructionState.Built, house.State);

            // In all 5 wood and 2 stone come back: 30 + 5 = 35, 15 + 2 = 17.
            Run("hold ToggleConstructMode 0.6", "look 0 0 -3", "hold HoldInteract 1.2");
            // Floor 2 wood 1 stone, wall 2 wood, roof 1 wood, lamp 1 stone; the unbuilt storage upgrade nothing.
            Assert.Equal((35, 17), (Owned(Scene.Wood), Owned(Scene.Stone)));
            Assert.True(house.GameObject == null);
        }

        [Fact]
        public void ConstructionThatCannotBeDeconstructedRefuses()
        {
            ConstructionObjectManager well = Scene.Objects["Well"].GetContainer().GetElement<ConstructionObjectManager>(true);
            Assert.Equal(ConstructionState.Built, well.State);
            // Both the site and the deconstruction controller report UnavailableDeconstruction,
            // and no interaction can be created for the player.
            Assert.IsType<UnavailableDeconstruction>(well.Site.GetDeconstructAvailability());
            Assert.IsType<UnavailableDeconstruction>(well.DeconstructionController.GetDeconstructAvailability());
            Assert.False(well.TryCreateInteraction(Scene.Get<ElleLia.VF.Interaction.Logic.IInteractionPlayerManager>(), default, out _));

            Run("equip hammer", "walk 9 10", "frames 200", "hold ToggleConstructMode 0.6", "look Well");
            // In deconstruct mode the well cannot be selected, so no deconstruct prompt shows and
            // holding interact leaves it and the inventory as they were.
            Assert.False(well.CanBeSelected);
            Assert.DoesNotContain("deconstruct", Screen());
            Run("hold HoldInteract 1.2");
            Assert.True(well.GameObject != null);
            Assert.Equal((30, 15), (Owned(Scene.Wood), Owned(Scene.Stone)));
        }

        [Fact]
        public void PanelShowsTheImplementersReasonAndANullResultAllowsDeconstruction()
        {
            // The spawned campfire is force-constructed, so nothing is taken from the inventory
            // and the later refund lands on 30 and 15.
            ConstructionObjectManager campfire = SpawnCampfire(new Vector3(0, 0, -4), out TestImplementer implementer);
            Assert.Equal(ConstructionState.Built, campfire.State);
            // A game-progress refusal becomes the panel's reason and the hold does nothing.
            implementer.Result = new UnavailableDeconstructionByGameProgress();

            Run("equip hammer", "hold ToggleConstructMode 0.6", "look 0 0 -4");
            string screen = Screen();
            Assert.Contains("Unavailable: Cannot be deconstructed yet", screen);
            Assert.DoesNotContain("Hold [F] to deconstruct", screen);
            Run("hold HoldInteract 1.2");
            Assert.True(campfire.GameObject != null);

            implementer.Result = new UnavailableDeconstructionWithLargeResources { LargeResources = new[] { "log", "rock" } };
            // Looking away and back makes the panel read the new Result; the large-resource
            // refusal lists the resource names joined by commas.
            Run("look 0 10 -4", "look 0 0 -4");
            Assert.Contains("Unavailable: Take out log,rock first", Screen());

            // A null result counts as available.
            implementer.Result = null;
            Run("look 0 10 -4", "look 0 0 -4");
            Assert.Contains("Action: Hold [F] to deconstruct", Screen());
            Run("hold HoldInteract 1.2");
            Assert.True(implementer.Told);
            Assert.True(campfire.GameObject == null);
            // One wood and one stone come back, ceil(2 x 0.5) and ceil(1 x 0.5), with none taken
            // on spawn: 31 and 16.
            Assert.Equal((31, 16), (Owned(Scene.Wood), Owned(Scene.Stone)));
        }
    }
}
