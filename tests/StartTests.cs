/*
 * Checks that starting the sample scene wires up the construction scene manager and answers its
 * queries. The first test confirms the same manager is reachable through Zenject and as a scene
 * element. It also checks the bound config, which blueprints start locked, the module lookup, and
 * that equipping the hammer activates the player's construction and tools managers. The second
 * test runs the manager's lookups by construction type against the tower and well already in the
 * scene. It then adds and destroys a campfire to observe the added and removed events, and sums
 * speed-modifier handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Tools.Logic;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    public class StartTests : SceneTest
    {
        [Fact]
        public void SceneInstallerBindsTheSceneManagerWithLockedBlueprintsAndModules()
        {
            ConstructionSceneManager manager = (ConstructionSceneManager)Scene.Scene.ResolveFromZenject<IConstructionSceneManager>();

            Assert.Same(manager, Scene.Scene.GetElement<IConstructionSceneManager>());
            Assert.Same(Scene.Config, Scene.Scene.ResolveFromZenject<ConstructionSceneConfigSO>());
            Assert.True(manager.IsBlueprintLocked(Scene.Tower));
            Assert.False(manager.IsBlueprintLocked(Scene.House));
            // The lookup holds as many entries as ModuleType has values.
            Assert.Equal(Enum.GetValues(typeof(ModuleType)).Length, manager.ModulesLookup.Count);
            // Wall3x2 maps to both wall modules, in this order.
            Assert.Equal(new[] { Scene.WallPlain, Scene.WallWindow }, manager.ModulesLookup[ModuleType.Wall3x2]);
            // The player's managers are installed and initialized: the tools manager follows the equipment.
            Run("equip hammer");
            Assert.Equal(PlayerConstructionMode.CONSTRUCT, Scene.Get<ConstructionPlayerManager>().CurrentMode);
            Assert.True(Scene.Get<IToolsPlayerManager>().HasAnyTool());
            Assert.Contains("Construction Added: <color=red>well</color>", Output.ToString());
        }

        [Fact]
        public void SceneQueriesFindThePlacedConstructions()
        {
            IConstructionSceneManager manager = Scene.Scene.GetElement<IConstructionSceneManager>();
            ConstructionTypeSO buildings = Scene.Tower.ConstructionType;
            ConstructionTypeSO fences = Scene.Fence.ConstructionType;
            IConstruction tower = Scene.Objects["Tower"].GetContainer().GetElement<IConstruction>();
            IConstruction well = Scene.Objects["Well"].GetContainer().GetElement<IConstruction>();

            // GetAll lists the tower before the well. For a type with no constructions it returns
            // null rather than an empty array.
            Assert.Equal(new[] { tower, well }, manager.GetAll(buildings));
            Assert.Null(manager.GetAll(fences));
            // From (9, 4, 6) the well is nearest at 3 units with the flag off and 5 with it on. So
            // with a radius of 4, GetInRange finds the well only with the flag off.
            Assert.Same(well, manager.GetNearest(buildings, new Vector3(9, 4, 6), false, out float distance));
            Assert.Equal(3f, distance, 4);
            manager.GetNearest(buildings, new Vector3(9, 4, 6), true, out distance);
            Assert.Equal(5f, distance, 4);
            // With nothing of that type, GetNearest returns null and sets distance to
            // float.MaxValue.
            Assert.Null(manager.GetNearest(fences, Vector3.zero, false, out distance));
            Assert.Equal(float.MaxValue, distance);
            Assert.Equal(new[] { well }, manager.GetInRange(buildings, new Vector3(9, 4, 6), false, 4));
            Assert.Empty(manager.GetInRange(buildings, new Vector3(9, 4, 6), true, 4));
            Assert.Equal(new[] { tower, well }, manager.GetInRange(buildings, new Vector3(0, 0, 6), false, 12));
            Assert.Equal(new[] { tower.Implementer, well.Implementer }, manager.GetWithImplementer<ConstructionDefaultImplementerManager>());

            List<string> events = new List<string>();
            manager.OnConstructionAdded += x => events.Add("added " + x.Blueprint.name);
            manager.OnConstructionRemoved += x => events.Add("removed " + x.Blueprint.name);
            // The instantiated prefab is counted after one frame. Destroying it removes it after
            // another frame, and the events are named by blueprint.
            GameObject campfire = Scene.Scene.InstantiatePrefab(Scene.Campfire.Prefab, new Vector3(0, 0, 10), Quaternion.identity, Scene.World.transform);
            Frames(1);
            Assert.Equal(3, manager.GetAll(buildings).Length);
            UnityEngine.Object.Destroy(campfire);
            Frames(1);
            Assert.Equal(new[] { "added campfire", "removed campfire" }, events);
            Assert.Equal(new[] { tower, well }, manager.GetAll(buildings));

            // The base value is 1 and each handler's return is added to it: 1 + 0.25 + 0.5 = 1.75.
            Assert.Equal(1f, manager.GetConstructSpeedModifier());
            manager.OnGetConstructSpeedModifier += () => 0.25f;
            manager.OnGetConstructSpeedModifier += () => 0.5f;
            Assert.Equal(1.75f, manager.GetConstructSpeedModifier());
        }
    }
}
