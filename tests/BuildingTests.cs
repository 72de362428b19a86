/*
 * Drives a scene through text commands to check house building with a hammer: a house blueprint is
 * placed, elements are looked at and hit, and the tests read delivered resources, held stacks,
 * hammer durability, stage progress and panel text back from the construction site and inventory.
 * The helpers work in a fixed order: PlaceHouse returns the one placed house, Element and
 * Delivered index its stages and elements by position, Held reads the player's stack for a scheme,
 * and Look aims at an element before Hit or a held Interact lands on it. The nav link test instead
 * builds a campfire under an inactive holder.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using Example;
using Unity.AI.Navigation;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    /// <summary>
    /// Hammer hits build the house's elements, the element panel, module changes.
    /// </summary>
    public class BuildingTests : SceneTest
    {
        private IConstruction PlaceHouse()
        {
            // The hammer is equipped first; the house ghost is then aimed two units ahead and
            // placed by a press and release of ConstructionPlace.
            Run("equip hammer");
            Scene.Get<IConstructionPlayerManager>().EnterPlacingMode(Scene.House);
            Run("look 0 0 -2", "frames 2", "press ConstructionPlace", "release ConstructionPlace", "frames 2");
            // Single throws unless exactly one construction of that type uses the house blueprint,
            // so a failed or doubled placement fails the test here.
            return Scene.Scene.GetElement<IConstructionSceneManager>().GetAll(Scene.House.ConstructionType).Single(x => x.Blueprint == Scene.House);
        }

        /// <summary>
        /// Indices follow the site's stage and element order: stage 0 holds the floor (0), the wall
        /// (1) and the element that takes the log (2).
        /// </summary>
        private static GameObject Element(IConstruction p_house, int p_stage, int p_element) => p_house.Site.References.StagesRefs[p_stage].ElementsRefs[p_element].Object;

        private static int Delivered(IConstruction p_house, int p_stage, int p_element, ItemSchemeSO p_scheme)
        {
            // Only delivered entries whose item ID equals the scheme's ID are summed; an entry
            // with a null item never matches, and no match gives 0.
            return p_house.Site.Stages[p_stage].Elements[p_element].DeliveredResources.Where(x => x.Item?.ID.Value == p_scheme.ElementID.Value).Sum(x => x.Amount);
        }

        /// <summary>
        /// Gives 0 when the inventory has no stack for the scheme.
        /// </summary>
        private int Held(ItemSchemeSO p_scheme) => Scene.Get<IInventoryObjectManager>().GetStack(new UlongID(p_scheme.ElementID.Value))?.Amount ?? 0;

        private void Look(GameObject p_object)
        {
            // Aims at the centre of the element's collider bounds so the look lands on it, then
            // lets a frame pass for the aim to apply.
            Vector3 point = p_object.GetComponentInChildren<Collider>().bounds.center;
            Scene.Get<ElleLia.VF.Movement.Logic.IMovementPlayerManager>().Look(point);
            Frames(1);
        }

        /// <summary>
        /// One hit: a short press, then the hammer animation (its action event lands the hit).
        /// </summary>
        private void Hit() => Run("press Interact", "release Interact", "frames 60");

        private string[] Screen()
        {
            // Records the output length before the command so that only the lines this "screen"
            // writes are returned, split and trimmed.
            int start = Output.ToString().Length;
            Run("screen");
            return Output.ToString().Substring(start).Split('\n').Select(x => x.Trim()).ToArray();
        }

        [Fact]
        public void HammerHitsBuildTheHouseStageByStageAndTheLogIsDelivered()
        {
            IConstruction house = PlaceHouse();
            List<IConstruction> built = new List<IConstruction>();
            Scene.Scene.GetElement<IConstructionSceneManager>().OnConstructionBuilt += built.Add;
            ToolItem hammer = Scene.Get<IEquipmentPlayerManager>().GetItemInHand<ToolItem>();

            Look(Element(house, 0, 0));
            Hit();
            // A copper hammer takes 2 of the first needed resource per hit and wears by one.
            Assert.Equal((2, 0, 28), (Delivered(house, 0, 0, Scene.Wood), Delivered(house, 0, 0, Scene.Stone), Held(Scene.Wood)));
            // Wood falls from 30 to 28 and durability from 50 to 49.
            Assert.Equal(49, hammer.Durability);
            Run("hold Interact 4");
            Assert.True(house.Site.Stages[0].Elements[0].IsConstructed);
            // The floor needs 4 wood and 2 stone, so the further hits bring wood to 26 and stone
            // from 15 to 13; durability 47 means two more delivering hits, one wear each.
            Assert.Equal((26, 13, 47f), (Held(Scene.Wood), Held(Scene.Stone), hammer.Durability));
            Assert.Equal(Scene.Config.ConstructionLayer, Element(house, 0, 0).GetComponentInChildren<Collider>().gameObject.layer);

            // The wall needs 3: 2, then the 1 still needed.
            Run("walk 0 3", "frames 100");
            Look(Element(house, 0, 1));
            Run("hold Interact 3");
            Assert.True(house.Site.Stages[0].Elements[1].IsConstructed);
            // 26 − 2 − 1 = 23.
            Assert.Equal(23, Held(Scene.Wood));
            // The stage stays at 0 while its third element still lacks the log.
            Assert.Equal(0, house.Site.CurrentStageIndex);

            // The log pile takes the carried log, once; the stage then advances.
            Run("unequip", "look Log", "press Interact", "release Interact", "frames 5");
            // The mode change restores the layers recorded while ghosts: a built element keeps the construction layer.
            Assert.Equal(Scene.Config.ConstructionLayer, Element(house, 0, 0).GetComponentInChildren<Collider>().gameObject.layer);
            Look(Element(house, 0, 2));
            Run("hold Interact 3");
            Assert.Equal(1, house.Site.Stages[0].Elements[2].DeliveredLargeResources[0].Amount);
            Assert.True(Scene.Objects["Log"] == null);
            // One large resource on the third element completes stage 0, so the index moves to 1.
            Assert.Equal(1, house.Site.CurrentStageIndex);

            // The last stage completes without its upgrade; the lamp becomes its functional prefab with its light on.
            Run("equip hammer");
            Look(Element(house, 1, 0));
            Run("hold Interact 2");
            // The first element of stage 1 alone does not finish the house.
            Assert.Empty(built);
            Look(Element(house, 1, 1));
            Run("hold Interact 2");
            Assert.Equal(new[] { house }, built);
            Assert.Equal(ConstructionState.Built, house.State);
            // The house is Built although stage 1's third element stays unbuilt.
            Assert.False(house.Site.Stages[1].Elements[2].IsConstructed);
            GameObject lamp = Element(house, 1, 1);
            // Sibling index 1 shows the functional prefab took the replaced element's place under
            // the same parent.
            Assert.Equal(("Lamp_Functional(Clone)", 1), (lamp.name, lamp.transform.GetSiblingIndex()));
            Assert.Same(lamp, house.Site.FunctionalObjects.Single().References.Object);
            Assert.True(lamp.GetComponentInChildren<Light>().enabled);
        }

        [Fact]
        public void ADeliveryLargerThanTheNeedFillsTheElementToItsNeed()
        {
            IConstruction house = PlaceHouse();
            ConstructionStageElement floor = house.Site.Stages[0].Elements[0];
            IInventoryObjectManager inventory = Scene.Get<IInventoryObjectManager>();
            // Delivering 10 wood to a floor that needs 4 is accepted but stops at 4; 5 stone stops
            // at the 2 needed.
            Assert.True(floor.AddResource(inventory.GetStack(new UlongID(Scene.Wood.ElementID.Value)).Item, 10));
            floor.AddResource(inventory.GetStack(new UlongID(Scene.Stone.ElementID.Value)).Item, 5);
            Assert.Equal((4, 2), (Delivered(house, 0, 0, Scene.Wood), Delivered(house, 0, 0, Scene.Stone)));
            Assert.True(floor.AreAllResourcesDelivered());
        }

        [Fact]
        public void ABuiltConstructionSnapsTheLowerEndOfItsNavLinkToTheTerrain()
        {
            GameObject holder = new GameObject("Holder");
            // The holder starts inactive so the forced-construct flag and the link components are
            // set before the campfire's components run.
            holder.SetActive(false);
            GameObject campfire = Object.Instantiate(Scene.Campfire.Prefab, new Vector3(0, 0, -4), Quaternion.identity, holder.transform);
            campfire.GetComponent<ConstructionObjectInstaller>().Set("_forceConstruct", true);
            // The link falls from its start, 1 up, to its end, 0.5 up and 2 ahead.
            GameObject link = campfire.Child("Link", new Vector3(0, 1, 0));
            NavMeshLink navLink = link.Add<NavMeshLink>("_startPoint", Vector3.zero, "_endPoint", new Vector3(0, -0.5f, 2));
            link.Add<LinkReference>();
            holder.SetActive(true);
            Frames(2);
            Assert.True(navLink.enabled);
            // Before building, the end sits 0.5 up (link at 1, end −0.5); the build moves it down
            // to the terrain at 0, checked to three decimals.
            Assert.Equal(0f, link.transform.TransformPoint(navLink.endPoint).y, 3);
        }

        [Fact]
        public void AHitIsRefusedWhileThePlayerStandsInsideTheElement()
        {
            IConstruction house = PlaceHouse();
            // The walk places the player inside the floor's bounds, which the next line asserts.
            Run("walk 0 6", "frames 150", "look 0 0 -1.5");
            Assert.True(Element(house, 0, 0).GetComponentInChildren<Collider>().bounds.Contains(Scene.Player.transform.position));
            Hit();
            Assert.Equal(0, Delivered(house, 0, 0, Scene.Wood));
            Assert.Contains("[Warning] Outside the construction area", Output.ToString());
            // A refused hit does not wear the hammer.
            Assert.Equal(50, Scene.Get<IEquipmentPlayerManager>().GetItemInHand<ToolItem>().Durability);
            // The wood locked for the refused hit is free again.
            Assert.True(Scene.Get<IInventoryObjectManager>().LockItem(new UlongID(1), 30));
        }

        [Fact]
        public void ElementPanelShowsDeliveredRequiredAndOwnedWithColoursAndFrames()
        {
            IConstruction house = PlaceHouse();
            Look(Element(house, 0, 0));
            // Only the name, requirements and action lines are compared; the action shows the
            // short mouse name "LMB".
            Assert.Equal(new[] { "[Screen] Construction_Name: House", "[Screen] Requirements: Element: Floor", "[Screen] Action: [LMB] Build" },
                Screen().Where(x => x.Contains("_Name") || x.Contains("Requirements") || x.Contains("Action")));

            // Holding less than a hit takes: only what is held goes, and the owned amount turns red.
            Scene.Get<IInventoryObjectManager>().Remove(Scene.Get<IInventoryObjectManager>().GetStack(new UlongID(Scene.Wood.ElementID.Value)).Item, 29);
            // With 1 of 30 wood left, the hit delivers just 1 of the 4 needed; delivered and owned
            // show red, the required amount white.
            Hit();
            Assert.Contains("[Screen] Amounts: <color=#FF0000FF>1</color>/<color=#FFFFFFFF>4</color> (<color=#FF0000FF>0</color>)", Screen());
            Hit();
            // With no wood left, the next hit moves on to stone: 2 of 2 delivered with 13 held,
            // all green.
            Assert.Contains("[Screen] Amounts: <color=#00FF00FF>2/</color><color=#00FF00FF>2</color> (<color=#00FF00FF>13</color>)", Screen());
            ConstructionResourceElement[] rows = Object.FindObjectsOfType<ConstructionResourceElement>();
            // One row frame is Not_Delivered (wood still short) and one Delivered (stone
            // complete), in the order FindObjectsOfType returns them.
            Assert.Equal(new[] { "Not_Delivered", "Delivered" }, rows.Select(x => x.Frame.sprite.name));
        }

        [Fact]
        public void ModuleChangeReplacesTheObjectAtItsIndexAndGivesDeliveredResourcesBack()
        {
            IConstruction house = PlaceHouse();
            Run("walk 0 3", "frames 100");
            Look(Element(house, 0, 1));
            // One hit delivers 2 wood to the wall, leaving 28.
            Hit();
            Assert.Equal(28, Held(Scene.Wood));

            IConstructionSite site = house.Site;
            Assert.False(site.TryChangeModule(Scene.PlayerContainer, 1, 1, Scene.WallWindow));
            Assert.False(site.TryChangeModule(Scene.PlayerContainer, 0, 0, Scene.WallWindow));
            // Of the three calls, only stage 0, element 1 accepts the window module.
            Assert.True(site.TryChangeModule(Scene.PlayerContainer, 0, 1, Scene.WallWindow));
            Frames(2);
            GameObject window = Element(house, 0, 1);
            Assert.Equal(("Wall_Window(Clone)", 1), (window.name, window.transform.GetSiblingIndex()));
            Assert.Same(Scene.WallWindow, site.Stages[0].Elements[1].Blueprint);
            // The 2 wood delivered to the replaced wall come back, restoring 30.
            Assert.Equal(30, Held(Scene.Wood));

            // The new module is hit as the element at the same index.
            Look(window);
            Run("hold Interact 2");
            Assert.True(site.Stages[0].Elements[1].IsConstructed);
            // The window is built from 2 wood and 1 stone.
            Assert.Equal((2, 1), (Delivered(house, 0, 1, Scene.Wood), Delivered(house, 0, 1, Scene.Stone)));
            // Once built, the element no longer accepts a module change.
            Assert.False(site.TryChangeModule(Scene.PlayerContainer, 0, 1, Scene.WallPlain));
        }
    }
}
