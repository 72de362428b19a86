/*
 * Registers this asset so the UI scene manager can read the root prefab and panel schemes, and
 * binds a single UiSceneManager as IUiSceneManager.
 */
using ElleLia.Core.UI.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.UI.Logic
{
    [CreateAssetMenu(menuName = "Installers/UI/UI Scene Installer")]
    public class UiSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private PanelReferences _uiRootPrefab;
        [SerializeField] private PanelControllerSchemeSO[] _panelSchemes;

        public PanelReferences UiRootPrefab => _uiRootPrefab;
        public PanelControllerSchemeSO[] PanelSchemes => _panelSchemes;

        public override void InstallBindings()
        {
            Container.Bind<UiSceneInstallerSO>().FromInstance(this).AsSingle();
            // NonLazy, so the manager is created when the container is built, even if nothing asks
            // for IUiSceneManager.
            Container.Bind<IUiSceneManager>().To<UiSceneManager>().AsSingle().NonLazy();
        }
    }
}
