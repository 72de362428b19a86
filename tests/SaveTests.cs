/*
 * Tests that saving the sample scene and loading it back restores the game: constructions at each
 * stage, the hammer's durability and sharpening, a destroyed object, quest progress, first-time
 * flags and unlocked radial blockers. Each test sets up state in the running scene, saves, and
 * then either loads in the same run or starts a fresh SampleScene on the same save path and loads
 * there. The helpers send text commands to the example's Program.Run and step frames. They also
 * place blueprints through the player's placing mode and find constructions again by blueprint and
 * position. Output is the writer shared with the base class; it captures everything the example
 * prints.
 */
using System.IO;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Construction.Tools.Data;
using ElleLia.VF.Construction.Tools.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.VF.Save.Data;
using Example;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    public class SaveTests : SceneTest
    {
        /// <summary>
        /// Resolved through the test's original scene.
        /// </summary>
        private string SavePath => Scene.Scene.ResolveFromZenject<SaveConfigSO>().SavePath;

        /// <summary>
        /// Drives whichever scene is passed in, not only the base Scene. It splits on single spaces
        /// and keeps empty entries, so words in a command must be separated by exactly one space.
        /// </summary>
        private static void Run(SampleScene p_scene, params string[] p_commands)
        {
            foreach (string command in p_commands)
            {
                Program.Run(p_scene, command.Split(' '));
            }
        }

        /// <summary>
        /// The placed object is captured right after entering placing mode, before the place input
        /// is pressed, so the caller gets the construction that the press sets down. Three frames
        /// run between aiming and pressing, and two more run after releasing.
        /// </summary>
        private static ConstructionObjectManager Place(SampleScene p_scene, ConstructionBlueprintSO p_blueprint, int p_x, int p_z)
        {
            p_scene.Get<IConstructionPlayerManager>().EnterPlacingMode(p_blueprint);
            ConstructionObjectManager construction = p_scene.Get<IConstructionPlayerManager>().CurrentPlacingConstruction;
            Run(p_scene, $"look {p_x} 0 {p_z}", "frames 3", "press ConstructionPlace", "release ConstructionPlace", "frames 2");
            return construction;
        }

        /// <summary>
        /// Flattens every lookup bucket and matches on blueprint and on a position within 0.1 units
        /// of (x, 0, z). Single throws when no construction or more than one matches, so a
        /// duplicated construction also fails the test.
        /// </summary>
        private static IConstruction Find(SampleScene p_scene, ConstructionBlueprintSO p_blueprint, float p_x, float p_z) =>
            p_scene.Scene.GetElement<IConstructionSceneManager>().ConstructionsLookup.Values.SelectMany(x => x)
                .Single(x => x.Blueprint == p_blueprint && Vector3.Distance(x.Transform.position, new Vector3(p_x, 0, p_z)) < 0.1f);

        /// <summary>
        /// Reads the inventory stack with ID 3 and casts its item; the cast throws if that stack
        /// does not hold a ToolItem.
        /// </summary>
        private static ToolItem Hammer(SampleScene p_scene) => (ToolItem)p_scene.Get<IInventoryObjectManager>().GetStack(new UlongID(3)).Item;

        /// <summary>
        /// Starts a new sample scene on the same save file, as a new run of the example would, and loads it.
        /// </summary>
        private SampleScene LoadInFreshScene()
        {
            // Taken before the reset so the fresh scene is started on the same save file.
            string path = SavePath;
            EngineLoop.Reset();
            SampleScene fresh = SampleScene.Start(path);
            EngineLoop.RunFrame();
            // Clearing the captured output here means later assertions only see what the fresh
            // scene prints from loading onward.
            Output.GetStringBuilder().Clear();
            Run(fresh, "load", "frames 3");
            return fresh;
        }

        /// <summary>
        /// Clears the given writer first, so the returned text covers only this session: equip the
        /// hammer, open the construction panel, wait 30 frames, move the mouse to (100, 0) and
        /// print the screen.
        /// </summary>
        private static string FenceEntryOnScreen(SampleScene p_scene, StringWriter p_output)
        {
            p_output.GetStringBuilder().Clear();
            Run(p_scene, "equip hammer", "press ConstructionPanelActivation", "frames 30", "value MousePosition 100 0", "frames 2", "screen");
            return p_output.ToString();
        }

        [Fact]
        public void SaveThenLoadInAFreshSceneRestoresTheGame()
        {
            ConstructionObjectManager site = Place(Scene, Scene.House, 0, -2);
            // The construction area holds one house; the second one is built outside it.
            ConstructionObjectManager built = Place(Scene, Scene.House.Set("_checkConstructionArea", false), -7, -8);
            Place(Scene, Scene.Fence, 6, -8);
            // Stage 0 is left partly done: element 0 is constructed outright, element 1 gets 2 of
            // the item in stack 1, and element 2 gets the Log resource. The loaded site must show
            // exactly this mix.
            ConstructionStage stage = site.Site.Stages[0];
            stage.Elements[0].ConstructElement();
            stage.Elements[1].AddResource(Scene.Get<IInventoryObjectManager>().GetStack(new UlongID(1)).Item, 2);
            stage.Elements[2].AddResource(Scene.Objects["Log"].GetContainer().GetElement<ILargeResourceInteractableManager>());
            built.Site.BuildAllStages();
            // After this, the loaded hammer is expected to be sharpened, with durability 45 and
            // the same max durability this hammer reports.
            Hammer(Scene).Sharpen(10, 20, 0);
            Hammer(Scene).TakeDurability(5);
            // A destroyed scene object must stay gone after loading.
            Object.Destroy(Scene.Objects["Tower"]);
            Run("equip hammer", "frames 3", "save");

            SampleScene fresh = LoadInFreshScene();

            IConstruction loadedSite = Find(fresh, fresh.House, 0, -2);
            Assert.Equal(ConstructionState.Site, loadedSite.State);
            Assert.True(loadedSite.Site.IsSetup);
            Assert.Equal(0, loadedSite.Site.CurrentStageIndex);
            ConstructionStageElement[] elements = loadedSite.Site.Stages[0].Elements.ToArray();
            Assert.Equal(new[] { true, false, false }, elements.Select(x => x.IsConstructed));
            Assert.Equal(new[] { 2 }, elements[1].DeliveredResources.Select(x => x.Amount));
            Assert.Equal(1, elements[2].DeliveredLargeResources[0].Amount);
            IConstruction loadedBuilt = Find(fresh, fresh.House, -7, -8);
            Assert.Equal(ConstructionState.Built, loadedBuilt.State);
            Assert.True(loadedBuilt.Site.Stages.SelectMany(x => x.Elements).All(x => x.IsConstructed));
            Assert.Equal(ConstructionState.Built, Find(fresh, fresh.Fence, 6, -8).State);
            // Uses Unity's overloaded ==, under which a destroyed object also compares equal to
            // null.
            Assert.True(fresh.Objects["Tower"] == null);

            // Two houses exist but only the built one at (-7, -8) is counted; the site at (0, -2)
            // is still on stage 0.
            Assert.Equal("Build House: 1/1", ((QuestNode)fresh.Scene.ResolveFromZenject<Node[]>()[0]).GetObjectiveText());
            ToolItem hammer = Hammer(fresh);
            Assert.True(hammer.IsSharpened);
            Assert.Equal((Hammer(Scene).MaxDurability, 45f), (hammer.MaxDurability, hammer.Durability));

            // The flags keep the first-time notes away; the built set needs only the campfire to unlock the achievement.
            Run(fresh, "equip hammer");
            Place(fresh, fresh.Campfire, 0, -12);
            Assert.Equal(ConstructionState.Built, Find(fresh, fresh.Campfire, 0, -12).State);
            Assert.DoesNotContain("[Note] Rotate", Output.ToString());
            Assert.DoesNotContain("[Note] Hold [R]", Output.ToString());
            Assert.Contains("[Achievement] Unlocked: Builder", Output.ToString());
        }

        [Fact]
        public void LoadWithoutASaveFileDoesNothingAndLoadingInTheSameRunDoesNotDuplicateConstructions()
        {
            // With no file yet, loading only reports the missing path.
            Run("load");
            Assert.Contains($"No save file at {SavePath}", Output.ToString());

            Place(Scene, Scene.House, 0, -2);
            // Loading in the same run after saving must replace the scene's constructions rather
            // than add to them, leaving a single house.
            Run("equip hammer", "save", "load", "frames 3");

            Assert.Single(Scene.Scene.GetElement<IConstructionSceneManager>().ConstructionsLookup.Values.SelectMany(x => x), x => x.Blueprint == Scene.House);
            // The held stack was replaced by the loaded ones: the hand is empty and no tool is tracked.
            Assert.Null(Scene.Get<IEquipmentPlayerManager>().GetItemInHand<Item>());
            Assert.False(Scene.Get<IToolsPlayerManager>().HasAnyTool());
        }

        [Fact]
        public void UnlockedRadialBlockersLoadWithoutTheQuestThatUnlocksThem()
        {
            // Before the blocker is unlocked, the fence entry shows the quest requirement. The
            // blocker is then unlocked directly through the UI panel, without finishing the quest,
            // and that state is what gets saved.
            Assert.Contains("Finish the first quest to build fences", FenceEntryOnScreen(Scene, Output));
            Scene.Scene.GetElement<IUiSceneManager>(true).GetPanel<ConstructionUIController>().UnlockBlocker(Scene.FenceBlocker);
            Run("save");

            SampleScene fresh = LoadInFreshScene();

            Assert.DoesNotContain("Finish the first quest to build fences", FenceEntryOnScreen(fresh, Output));
        }
    }
}
