using System;
using System.Linq;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Tools.Logic;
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
            Assert.Equal(Enum.GetValues(typeof(ModuleType)).Length, manager.ModulesLookup.Count);
            Assert.Equal(new[] { Scene.WallPlain, Scene.WallWindow }, manager.ModulesLookup[ModuleType.Wall3x2]);
            Assert.NotNull(Scene.Get<ConstructionPlayerManager>());
            Assert.False(Scene.Get<IToolsPlayerManager>().HasAnyTool());
            Assert.Contains("Construction Added: <color=red>well</color>", Output.ToString());
        }
    }
}
