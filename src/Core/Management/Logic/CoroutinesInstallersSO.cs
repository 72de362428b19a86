/*
 * Two installer assets: one binds the scene coroutine manager and the other the project coroutine
 * manager. Each is bound as a single instance created at install time.
 */
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Management.Logic
{
    [CreateAssetMenu(menuName = "Installers/Management/Coroutines Scene Installer")]
    public class CoroutinesSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ICoroutinesSceneManager>().To<CoroutinesSceneManager>().AsSingle().NonLazy();
        }
    }

    [CreateAssetMenu(menuName = "Installers/Management/Coroutines Project Installer")]
    public class CoroutinesProjectInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ICoroutinesProjectManager>().To<CoroutinesProjectManager>().AsSingle().NonLazy();
        }
    }
}
