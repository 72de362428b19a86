using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Presentation;
using UnityEngine;

namespace ElleLia.Core.UI.Logic
{
    /// <summary>
    /// Instantiates the UI root and every scheme's panel under it, then starts the panels and activates the HUD.
    /// </summary>
    public class UiSceneManager : LogicManager<ISceneContainer>, IUiSceneManager, IInitializeElement, ILateTickElement, IDisposeElement
    {
        private readonly UiSceneInstallerSO _config;
        private readonly List<PanelController> _panels = new List<PanelController>();

        public UiSceneManager(ISceneContainer p_container, UiSceneInstallerSO p_config) : base(p_container)
        {
            _config = p_config;
        }

        /// <summary>
        /// Runs after every installer, so the player and the other managers exist for the panels.
        /// </summary>
        public void InitializeElement()
        {
            PanelReferences root = Spawn(_config.UiRootPrefab, null);
            foreach (PanelControllerSchemeSO scheme in _config.PanelSchemes)
            {
                PanelControllerBaseData baseData = new PanelControllerBaseData
                {
                    SceneContainer = Container,
                    PanelReferences = Spawn(scheme.PanelPrefab, root.transform),
                    AdditionalPanelData = root,
                };
                _panels.Add(scheme.CreatePanelController(ref baseData));
            }

            foreach (PanelController panel in _panels)
            {
                panel.OnStart();
            }
            GetPanel<HUDPanelController>().ActivationLogic();
        }

        public void LateTickElement()
        {
            foreach (PanelController panel in _panels)
            {
                panel.OnUpdate();
            }
        }

        public void DisposeElement()
        {
            foreach (PanelController panel in _panels)
            {
                panel.OnDispose();
            }
        }

        /// <summary>
        /// Prefabs are kept inactive, so their clones are activated.
        /// </summary>
        private static PanelReferences Spawn(PanelReferences p_prefab, Transform p_parent)
        {
            PanelReferences panel = Object.Instantiate(p_prefab, p_parent);
            panel.gameObject.SetActive(true);
            return panel;
        }

        public T GetPanel<T>() where T : PanelController => (T)_panels.Find(x => x is T);

        public List<PanelController> GetActivePanels() => _panels.FindAll(x => x.IsActive);
    }
}
