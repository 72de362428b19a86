/*
 * Registers the inspector-assigned input config as a singleton so Zenject can pass it to
 * InputSceneManager's constructor. Then binds that manager eagerly.
 */
using ElleLia.Core.Input.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Input.Logic
{
    [CreateAssetMenu(menuName = "Installers/Input/Input Scene Installer")]
    public class InputSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private InputSceneConfigSO _config;

        public override void InstallBindings()
        {
            Container.Bind<InputSceneConfigSO>().FromInstance(_config).AsSingle();
            Container.Bind<IInputSceneManager>().To<InputSceneManager>().AsSingle().NonLazy();
        }
    }
}
