/*
 * Checks how constructions feed quests, blueprint locks and achievements. Build places a blueprint
 * through placing mode and completes any site at once. Spawn drops a force-constructed prefab copy
 * at z = 30. Node creates a quest node asset with counters for its update and processed events
 * before enabling it on the player. Tests then read objective texts, lock state and the scene
 * Tower's state, and search Output for quest and achievement lines.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ElleLia.Core.Quests.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using Example;
using UnityEngine;
using UnityEngine.Localization;
using Xunit;

namespace Construction.Tests
{
    public class QuestTests : SceneTest
    {
        private IConstructionSceneManager Manager => Scene.Scene.GetElement<IConstructionSceneManager>();

        private IConstruction Tower => Construction(Scene.Objects["Tower"]);

        /// <summary>
        /// Reads the IConstruction element from the container of the object's construction
        /// installer.
        /// </summary>
        private static IConstruction Construction(GameObject p_object) => p_object.GetComponent<ConstructionObjectInstaller>().Container.GetElement<IConstruction>();

        /// <summary>
        /// Places the blueprint where the player looks; a site is then built at once.
        /// </summary>
        private IConstruction Build(ConstructionBlueprintSO p_blueprint, string p_point)
        {
            Scene.Get<ConstructionPlayerManager>().EnterPlacingMode(p_blueprint);
            Run("look " + p_point, "press ConstructionPlace", "release ConstructionPlace");
            // Takes the last construction of this blueprint across every type list in the lookup;
            // an instant construction has no Site, so the null-conditional skips building stages.
            IConstruction construction = Manager.ConstructionsLookup.Values.SelectMany(x => x).Last(x => x.Blueprint == p_blueprint);
            construction.Site?.BuildAllStages();
            Frames(1);
            return construction;
        }

        /// <summary>
        /// Puts a copy of the blueprint's prefab in the scene with force-construct, as the scene's well is.
        /// </summary>
        private static IConstruction Spawn(ConstructionBlueprintSO p_blueprint, float p_x)
        {
            GameObject holder = new GameObject("Holder");
            // The holder stays inactive until the force-construct flag is set, so the copy starts
            // already marked once the holder, which stays in the scene, is activated.
            holder.SetActive(false);
            GameObject placed = Object.Instantiate(p_blueprint.Prefab, new Vector3(p_x, 0, 30), Quaternion.identity, holder.transform);
            placed.GetComponent<ConstructionObjectInstaller>().Set("_forceConstruct", true);
            holder.SetActive(true);
            return Construction(placed);
        }

        private (T node, int[] published) Node<T>(params object[] p_fieldsAndValues) where T : QuestNode
        {
            T node = Serialized.Asset<T>(typeof(T).Name, p_fieldsAndValues);
            // published[0] counts OnUpdated and published[1] OnProcessed; the lambdas write into
            // this array, so the caller sees raises that happen later.
            int[] published = new int[2];
            node.OnUpdated += () => published[0]++;
            node.OnProcessed += () => published[1]++;
            // Initialize comes before Enable, both on the player container; the handlers are
            // attached first, so raises during Enable are counted.
            node.Initialize(Scene.PlayerContainer);
            node.Enable(Scene.PlayerContainer);
            return (node, published);
        }

        [Fact]
        public void BuildingTheHouseMovesTheQuestOnUnlocksAndAutoPlacesTheTowerAndOpensTheFenceBlocker()
        {
            Run("press ConstructionPanelActivation", "value MousePosition 1 0", "frames 2", "screen", "release ConstructionPanelActivation");
            // Before any quest the fence entry is blocked, and the Tower blueprint is locked with
            // its scene object not set up.
            Assert.Contains("[Screen] Description_Text: Finish the first quest to build fences", Output.ToString());
            Assert.Contains("[Quest] Build House: 0/1", Output.ToString());
            Assert.True(Manager.IsBlueprintLocked(Scene.Tower));
            Assert.Equal(ConstructionState.None, Tower.State);

            IConstruction house = Build(Scene.House, "0 0 -2");

            Assert.Equal(ConstructionState.Built, house.State);
            Assert.Contains("[Quest] Build House: 1/1", Output.ToString());
            Assert.False(Manager.IsBlueprintLocked(Scene.Tower));
            // Finishing the house unlocked the Tower blueprint, and the Tower object in the scene
            // became a set-up site without being placed.
            Assert.Equal(ConstructionState.Site, Tower.State);
            Assert.True(Tower.Site.IsSetup);
            // Building all stages built the storage upgrade too, after the house counted.
            Assert.Contains("[Quest] Build the Storage upgrade: 0/1\n[Quest] Build the Storage upgrade: 1/1\n[Quest] Completed", Output.ToString().Replace("\r", ""));
            Output.GetStringBuilder().Clear();
            // The radial menu now lists Fence without the blocker text.
            Run("press ConstructionPanelActivation", "value MousePosition 1 0", "frames 2", "screen");
            Assert.Contains("[Screen] Section_Name: Fence", Output.ToString());
            Assert.DoesNotContain("Finish the first quest", Output.ToString());
        }

        [Fact]
        public void LockingBothKindsRaisesTheChangeAndTheAutoPlaceConstructionWaitsForItsOwnUnlock()
        {
            int changes = 0;
            Manager.OnChangedLockedBlueprints += () => changes++;

            // Locking WallPlain leaves WallWindow unlocked: locks apply per blueprint.
            Manager.AddBlueprintToLocked(Scene.WallPlain);
            Manager.AddBlueprintToLocked(Scene.House);
            Assert.True(Manager.IsBlueprintLocked(Scene.WallPlain));
            Assert.True(Manager.IsBlueprintLocked(Scene.House));
            Assert.False(Manager.IsBlueprintLocked(Scene.WallWindow));
            Manager.RemoveBlueprintFromLocked(Scene.WallPlain);
            Manager.RemoveBlueprintFromLocked(Scene.House);
            Assert.False(Manager.IsBlueprintLocked(Scene.WallPlain));
            Assert.False(Manager.IsBlueprintLocked(Scene.House));
            // Two adds and two removes, one raise each.
            Assert.Equal(4, changes);
            // Locking and unlocking other blueprints did not set up the Tower.
            Assert.Equal(ConstructionState.None, Tower.State);

            // The unlock logic node, executed for the player, unlocks the Tower, and that sets up
            // its site.
            Serialized.Asset<ConstructionBlueprintUnlockLogicNode>("Unlock", "_blueprint", Scene.Tower).Execute(Scene.PlayerContainer);
            Assert.False(Manager.IsBlueprintLocked(Scene.Tower));
            Assert.Equal(ConstructionState.Site, Tower.State);
            Assert.True(Tower.Site.IsSetup);

            // Locking the Tower again leaves the set-up site as it is.
            Manager.AddBlueprintToLocked(Scene.Tower);
            Assert.Equal(ConstructionState.Site, Tower.State);
        }

        [Fact]
        public void ForceConstructBuildsAllStagesTheNextFrame()
        {
            // The scene's well is force-constructed and already Built.
            Assert.Equal(ConstructionState.Built, Construction(Scene.Objects["Well"]).State);

            // The house's functional lamp is built under the site as well.
            IConstruction house = Spawn(Scene.House, 20);
            // Right after spawning the house is not Built; after one frame every element of every
            // stage is constructed and one functional object exists.
            Assert.NotEqual(ConstructionState.Built, house.State);
            Frames(1);
            Assert.Equal(ConstructionState.Built, house.State);
            Assert.True(house.Site.SiteCompleted);
            Assert.All(house.Site.Stages.SelectMany(x => x.Elements), x => Assert.True(x.IsConstructed));
            Assert.Single(house.Site.FunctionalObjects);
        }

        [Fact]
        public void ConstructionQuestNodeCountsItsBlueprintClampsTheTextAndCountsBuiltOnesOnlyWhenAsked()
        {
            (ConstructionQuestNode two, int[] published) = Node<ConstructionQuestNode>("_blueprint", Scene.Campfire, "_amount", 2);
            Spawn(Scene.Campfire, -20);
            Spawn(Scene.Well, 20);
            Frames(1);
            // Amount 2: one campfire counts, the well does not; one update and no processed event.
            Assert.Equal("Build Campfire: 1/2", two.GetObjectiveText());
            Assert.Equal(new[] { 1, 0 }, published);

            // Two more campfires take the count to 3, but the text clamps at 2/2; the events reach
            // 3 updates and 2 processed.
            Spawn(Scene.Campfire, -25);
            Spawn(Scene.Campfire, -30);
            Frames(1);
            Assert.Equal("Build Campfire: 2/2", two.GetObjectiveText());
            Assert.Equal(new[] { 3, 2 }, published);

            (ConstructionQuestNode scanning, int[] scanned) = Node<ConstructionQuestNode>("_blueprint", Scene.Campfire, "_amount", 5, "_checkConstructionOnScene", true);
            (ConstructionQuestNode notScanning, _) = Node<ConstructionQuestNode>("_blueprint", Scene.Campfire, "_amount", 5);
            // With _checkConstructionOnScene the new node counts the three campfires already built
            // when it is enabled; without it the count starts at 0.
            Assert.Equal("Build Campfire: 3/5", scanning.GetObjectiveText());
            Assert.Equal(new[] { 3, 0 }, scanned);
            Assert.Equal("Build Campfire: 0/5", notScanning.GetObjectiveText());

            // A disabled node stops counting, while the enabled one counts the next campfire.
            scanning.Disable(Scene.PlayerContainer);
            Spawn(Scene.Campfire, -35);
            Frames(1);
            Assert.Equal("Build Campfire: 3/5", scanning.GetObjectiveText());
            Assert.Equal("Build Campfire: 1/5", notScanning.GetObjectiveText());
        }

        [Fact]
        public void UpgradeQuestNodeCountsOnlyItsUpgradeConfig()
        {
            (ConstructionUpgradeQuestNode storage, int[] published) = Node<ConstructionUpgradeQuestNode>("_upgradeName", new LocalizedString("Constructions", "storage"),
                "_upgradeConfig", Scene.StorageUpgrade, "_amount", 2, "_objectiveText", new LocalizedString("Quests", "upgrade"));
            (ConstructionUpgradeQuestNode other, _) = Node<ConstructionUpgradeQuestNode>("_upgradeName", new LocalizedString("Constructions", "storage"),
                "_upgradeConfig", ScriptableObject.CreateInstance<UpgradeConfigSO>(), "_amount", 1, "_objectiveText", new LocalizedString("Quests", "upgrade"));

            // Build completes all stages, the storage upgrade included.
            Build(Scene.House, "0 0 -2");

            // Only the node whose config is StorageUpgrade counts it; the node with a fresh config
            // stays at 0.
            Assert.Equal("Build the Storage upgrade: 1/2", storage.GetObjectiveText());
            Assert.Equal(new[] { 1, 0 }, published);
            Assert.Equal("Build the Storage upgrade: 0/1", other.GetObjectiveText());
        }

        [Fact]
        public void AchievementUnlocksOnceEveryListedBlueprintWasBuiltAndARepeatCountsOnce()
        {
            // Two built campfires and a well are not enough for the achievement.
            Build(Scene.Campfire, "-5 0 -6");
            Spawn(Scene.Campfire, -20);
            Spawn(Scene.Well, 20);
            Frames(1);
            Assert.Equal(2, Manager.GetAll(Scene.Campfire.ConstructionType).Count(x => x.Blueprint == Scene.Campfire && x.State == ConstructionState.Built));
            Assert.DoesNotContain("[Achievement]", Output.ToString());

            // After the house the achievement unlocks, and a further campfire does not log it
            // again: exactly one match.
            Build(Scene.House, "0 0 -2");
            Spawn(Scene.Campfire, -25);
            Frames(1);
            Assert.Single(Regex.Matches(Output.ToString(), Regex.Escape("[Achievement] Unlocked: Builder")));
        }
    }
}
