/*
 * Checks placing constructions from a preview through to a site or a built object, together with
 * the player's construct modes and their on-screen notes. Each test aims with look commands, then
 * reads the preview through CurrentPlacingConstruction, inventory amounts through Stack and the
 * printed UI through Screen or the accumulated Output. Placement refusals appear as "Cannot build!
 * Reason:" lines in Output, so tests that check them read Output without clearing it first.
 * Inventory figures start from 30 wood and 15 stone.
 */
using System;
using System.Linq;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.Core.UI.Presentation;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Terrain.Logic;
using Example;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    /// <summary>
    /// Placing, construct modes and the rotate, toggle-mode and hammer radial notes, entered as
    /// the radial menu enters them: through IConstructionPlayerManager.EnterPlacingMode.
    /// </summary>
    public class PlacingTests : SceneTest
    {
        private IConstructionPlayerManager Player => Scene.Get<IConstructionPlayerManager>();

        /// <summary>
        /// Enters placing for the blueprint, aims at the given point and lets two frames pass
        /// before the preview is returned, so it has already moved to the aim.
        /// </summary>
        private ConstructionObjectManager StartPlacing(ConstructionBlueprintSO p_blueprint, string p_look)
        {
            Player.EnterPlacingMode(p_blueprint);
            Run("look " + p_look, "frames 2");
            return Player.CurrentPlacingConstruction;
        }

        /// <summary>
        /// A full press and release of the place input; whether the placement succeeds is left to
        /// the caller to check.
        /// </summary>
        private void Place() => Run("press ConstructionPlace", "release ConstructionPlace");

        private string Screen()
        {
            // Clearing before printing keeps earlier log lines out of the returned screen text.
            Output.GetStringBuilder().Clear();
            Program.PrintScreen();
            return Output.ToString();
        }

        private ItemStack Stack(ItemSchemeSO p_scheme)
        {
            // Searches every stack in the player's lookup for one whose item data is the scheme's;
            // First throws if no such stack exists, so the item must be held.
            return Scene.Get<IInventoryObjectManager>().ItemStacksLookup.Values.SelectMany(x => x.Values).First(x => x.Item.Data == p_scheme.Data);
        }

        [Fact]
        public void StagedPlacementFollowsAimRotationAndScrollThenBecomesSiteCoveringTheBush()
        {
            Run("equip hammer", "walk 0 6", "frames 80", "look -4 0 3");
            // The preview starts at the player's heading.
            float heading = Scene.Player.transform.eulerAngles.y;
            ConstructionObjectManager house = StartPlacing(Scene.House, "-4 0 3");
            Vector3 aimed = house.Transform.position;
            Run("look -4 0 5", "frames 2");
            // Aiming 2 units further along z moved the preview more than half a unit: it follows
            // the aim point.
            Assert.True(house.Transform.position.z > aimed.z + 0.5f);
            Assert.Equal(ConstructionState.Visualizer, house.State);
            // A green visualizer material marks a valid spot.
            Assert.Equal("Visualizer_Green", house.VisualizerReferences.Mesh.sharedMaterials[0].name);

            // Rotate input held at 1 for five frames turns the preview 15 to 25 degrees off the
            // starting heading, and a scroll of 120 lifts it to a height of 0.12.
            Run("value ConstructionRotate 1", "frames 5", "value ConstructionRotate 0", "value MouseScroll 120", "frames 2");
            Assert.InRange(house.Transform.eulerAngles.y, heading + 15f, heading + 25f);
            Assert.Equal(0.12f, house.Transform.position.y, 3);
            Place();

            // Placing a staged blueprint leaves placing mode and turns the preview into a site
            // with its post and decal shown.
            Assert.False(Player.InPlacingMode);
            Assert.Equal(ConstructionState.Site, house.State);
            Assert.True(house.GameObject.GetComponentInChildren<ConstructionSitePost>().gameObject.activeInHierarchy);
            Assert.True(house.GameObject.GetComponentInChildren<ConstructionSiteDecal>().gameObject.activeInHierarchy);
            GameObject bush = Scene.Objects["Bush"];
            // The covered bush is deactivated and its limiter flagged Sleep rather than destroyed,
            // and terrain details under the house are cleared.
            Assert.False(bush.activeSelf);
            Assert.Equal(ObjectLimitterFlags.Sleep, bush.GetComponent<ObjectInstaller>().ObjectContainer.GetElement<ILimitterObjectManager>(true).Flags);
            Assert.False(Scene.Scene.GetElement<ITerrainSceneManager>(true).HasDetailsAt(house.Transform.position));

            // The site's visualizer trigger blocks a new placement over it.
            StartPlacing(Scene.Campfire, FormattableString.Invariant($"{house.Transform.position.x} 0 {house.Transform.position.z}"));
            // The aim above is written with FormattableString.Invariant so the look command gets a
            // period as decimal separator under any culture; placing there fails on
            // NON_OVERLAPPING.
            Place();
            Assert.Contains("Cannot build! Reason: NON_OVERLAPPING", Output.ToString());
        }

        [Fact]
        public void InstantPlacementTakesItsRequirementsOrWarnsOfMissingMaterials()
        {
            // The campfire is instant: placing it builds it at once and takes 2 wood and 1 stone.
            ConstructionObjectManager campfire = StartPlacing(Scene.Campfire, "-3 0 -4");
            Place();
            Assert.Equal(ConstructionState.Built, campfire.State);
            Assert.True(campfire.InstantConstructionGo.activeInHierarchy);
            Assert.Equal((28, 14), (Stack(Scene.Wood).Amount, Stack(Scene.Stone).Amount));
            // After an instant placement the player is back in NONE mode.
            Assert.Equal(PlayerConstructionMode.NONE, Player.CurrentMode);

            // Leaves 1 wood (28 - 27), one short of the campfire's 2.
            Scene.Get<IInventoryObjectManager>().Remove(Stack(Scene.Wood).Item, 27);
            campfire = StartPlacing(Scene.Campfire, "3 0 -4");
            // Entering placing puts the player in CONSTRUCT mode.
            Assert.Equal(PlayerConstructionMode.CONSTRUCT, Player.CurrentMode);
            Place();
            Assert.Contains("Cannot build! Reason: HAS_MATERIALS", Output.ToString());
            Assert.Contains("[Warning] Missing materials!", Output.ToString());
            // A failed place keeps the preview, tinted red, in placing mode and takes nothing.
            Assert.Equal("Visualizer_Red", campfire.VisualizerReferences.Mesh.sharedMaterials[0].name);
            Assert.True(Player.InPlacingMode);
            Assert.Equal(1, Stack(Scene.Wood).Amount);

            // Cancelled in the frame of a place input: the deferred placement finds no preview and does nothing.
            Scene.Action("ConstructionPlace").HostPress();
            // The cancel is handled in the same frame as the queued press, before the placement
            // runs.
            Run("press ConstructionCancel", "release ConstructionCancel");
            Assert.False(Player.InPlacingMode);
            Assert.True(campfire.GameObject == null);
            Assert.DoesNotContain("Error:", Output.ToString());
        }

        [Fact]
        public void ChainPlacementStartsTheNextPreviewSnappedToTheEndOfTheLast()
        {
            // Turned so that the heading is not a multiple of 90°: the fences stand at a slant.
            Run("look -3 0 -10");
            // Fence placement chains: placing one builds it and starts a new preview straight
            // away.
            ConstructionObjectManager first = StartPlacing(Scene.Fence, "-3 0 -10");
            Place();
            ConstructionObjectManager next = Player.CurrentPlacingConstruction;
            Assert.Equal(ConstructionState.Built, first.State);
            Assert.NotSame(first, next);

            // Aims 1.5 units along the first fence's local x axis; the new preview must snap to 2
            // units along it with no sideways offset, measured in the first fence's own space so
            // the slanted heading does not matter.
            Vector3 aim = first.Transform.TransformPoint(new Vector3(1.5f, 0, 0));
            Run(FormattableString.Invariant($"look {aim.x} 0 {aim.z}"), "frames 2");
            Vector3 offset = first.Transform.InverseTransformPoint(next.Transform.position);
            Assert.Equal(2f, offset.x, 2);
            Assert.Equal(0f, offset.z, 2);
            Assert.True(next.CanBePlaced);
            Place();
            Assert.Equal(ConstructionState.Built, next.State);
            // Two fences at 1 wood each: 30 - 2 = 28.
            Assert.Equal(28, Stack(Scene.Wood).Amount);
        }

        [Fact]
        public void BlockedPlacementLogsItsReasonsAndTheHudShowsOutsideArea()
        {
            // The campfire built here is the obstacle the house preview then overlaps.
            ConstructionObjectManager campfire = StartPlacing(Scene.Campfire, "0 0 -2");
            Place();
            ConstructionObjectManager house = StartPlacing(Scene.House, "0 0 -2");
            Place();
            Assert.Contains("Cannot build! Reason: NON_OVERLAPPING", Output.ToString());
            Assert.Equal(ConstructionState.Visualizer, house.State);

            Output.GetStringBuilder().Clear();
            Run("look 9 0 -8", "frames 2");
            // Aiming outside the construction area logs IN_AREA and puts the warning on the HUD.
            Assert.Contains("Cannot build! Reason: IN_AREA", Output.ToString());
            Assert.Contains("[Screen] Outside_Area: Outside the construction area", Screen());
            // Another panel hides the HUD for a while: shown again, it shows the warning again.
            HUDPanelController hud = Scene.Scene.GetElement<IUiSceneManager>(true).GetPanel<HUDPanelController>();
            // Hides and shows the HUD panel directly; two frames later the warning must be on
            // screen again.
            hud.DeactivationLogic();
            hud.ActivationLogic();
            Frames(2);
            Assert.Contains("[Screen] Outside_Area: Outside the construction area", Screen());
            // Placing outside the area fails and keeps placing mode.
            Place();
            Assert.True(Player.InPlacingMode);

            Run("look -4 0 -3", "frames 2");
            // Back inside the area and clear of the campfire, the house can be placed and the
            // warning is gone.
            Assert.True(house.CanBePlaced);
            Assert.DoesNotContain("Outside_Area", Screen());
            Assert.Equal(ConstructionState.Built, campfire.State);
        }

        [Fact]
        public void PreviewsStandOnUnevenAndRaisedTerrain()
        {
            // The terrain is raised by 1 and rises by 2 more from x = 0 to x = 3.125 (one heightmap cell).
            Terrain terrain = UnityEngine.Object.FindObjectOfType<Terrain>();
            terrain.transform.position += Vector3.up;
            // Heightmap rows run along z and columns along x; columns 17 to 32 of every row are
            // set to a normalized 0.2, the lower columns stay at 0.
            float[,] heights = new float[33, 33];
            for (int z = 0; z < 33; z++)
            {
                for (int x = 17; x < 33; x++)
                {
                    heights[z, x] = 0.2f;
                }
            }
            // Writes the array straight into the terrain data's _heights field.
            terrain.terrainData.Set("_heights", heights);

            // The house's foundation (0.5 up, 0.5 down) spans the terrain from 1 to about 2.9: it stays where it was aimed.
            ConstructionObjectManager house = StartPlacing(Scene.House, "0 0 -2");
            Run("frames 5");
            // The house keeps the aimed height of 1, the raised base, rather than climbing the
            // slope.
            Assert.Equal(1f, house.Transform.position.y, 3);
            Run("press ConstructionCancel", "release ConstructionCancel");

            // An instant construction stands on the terrain's surface in the world.
            ConstructionObjectManager campfire = StartPlacing(Scene.Campfire, "-3 0 -4");
            Assert.Equal(1f, campfire.Transform.position.y, 3);
        }

        [Fact]
        public void HammerGivesConstructModeTheToggleFlipsItAndReequippingRestoresIt()
        {
            ConstructionObjectManager campfire = StartPlacing(Scene.Campfire, "-3 0 -4");
            Place();
            // Local helper reading the campfire's base colour, which carries the mode tint on
            // built constructions.
            Color Tint() => campfire.InstantConstructionGo.GetComponent<MeshRenderer>().sharedMaterials[0].GetColor("_BaseColor");
            Run("equip hammer");
            Assert.Equal(PlayerConstructionMode.CONSTRUCT, Player.CurrentMode);
            // Equipping the hammer switches to CONSTRUCT and shows the toggle note.
            Assert.Contains("[Screen] Note: Hold [R] to switch between building and deconstructing", Screen());

            // A short hold shows partial progress of 1 to 99 percent but does not flip the mode on
            // release.
            Run("press ToggleConstructMode", "frames 10");
            Assert.Matches(@"\[Screen\] Progress: [1-9]\d? ?%", Screen());
            Run("release ToggleConstructMode");
            Assert.Equal(PlayerConstructionMode.CONSTRUCT, Player.CurrentMode);

            // A 0.6 s hold completes the toggle: DECONSTRUCT, the toggle note closes, and built
            // constructions take a red tint.
            Run("hold ToggleConstructMode 0.6");
            Assert.Equal(PlayerConstructionMode.DECONSTRUCT, Player.CurrentMode);
            Assert.Contains("[Note closed] Hold [R] to switch", Output.ToString());
            Assert.Equal(new Color(0.96f, 0.03f, 0.03f), Tint());

            // Unequipping drops to NONE and restores white; the toggle has no effect without the
            // hammer.
            Run("unequip");
            Assert.Equal(PlayerConstructionMode.NONE, Player.CurrentMode);
            Assert.Equal(Color.white, Tint());
            Assert.DoesNotContain("Open the construction menu with the hammer in hand", Screen());
            Run("hold ToggleConstructMode 0.6");
            Assert.Equal(PlayerConstructionMode.NONE, Player.CurrentMode);
            // Re-equipping restores DECONSTRUCT, the mode held before unequipping, with PrevMode
            // at NONE, and now the construction-menu note shows.
            Run("equip hammer");
            Assert.Equal(PlayerConstructionMode.DECONSTRUCT, Player.CurrentMode);
            Assert.Equal(PlayerConstructionMode.NONE, Player.PrevMode);
            Assert.Contains("[Screen] Note: Open the construction menu with the hammer in hand", Screen());
        }

        [Fact]
        public void CarryingALargeResourceForcesConstructMode()
        {
            // Picking up the log, with no hammer equipped, is enough to put the player in
            // CONSTRUCT.
            Run("look Log", "press Interact", "release Interact", "frames 2");
            Assert.True(Scene.Get<ElleLia.VF.LargeResources.Logic.ILargeResourceObjectManager>().IsCarrying);
            Assert.Equal(PlayerConstructionMode.CONSTRUCT, Player.CurrentMode);
        }

        [Fact]
        public void RotateNoteShowsAtTheFirstPlacingOnlyAndClosesOnRotate()
        {
            // The note appears on the first placing and closes after one frame of rotate input.
            StartPlacing(Scene.House, "0 0 -2");
            Assert.Contains("[Screen] Note: Rotate the construction with [Q] and [E]", Screen());
            Run("value ConstructionRotate -1", "frames 1", "value ConstructionRotate 0");
            Assert.DoesNotContain("Rotate the construction", Screen());

            Run("press ConstructionCancel", "release ConstructionCancel");
            // A second placing in the same run does not show it again.
            StartPlacing(Scene.House, "0 0 -2");
            Assert.DoesNotContain("Rotate the construction", Screen());
        }
    }
}
