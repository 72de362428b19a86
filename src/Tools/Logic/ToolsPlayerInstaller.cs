/*
 * Installer that creates a ToolsPlayerManager over its Container using the serialized tools
 * config.
 */
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Construction.Tools.Logic
{
    using Data;
    using UnityEngine;

    public class ToolsPlayerInstaller : ObjectContainerInstaller
    {
        [SerializeField]
        private ToolsSceneConfigSO _config;

        public override void Install() => new ToolsPlayerManager(Container, _config);
    }
}
