/*
 * A Zenject installer asset. It binds the scene construction config as a single instance and binds
 * IConstructionSceneManager to ConstructionSceneManager as a non-lazy singleton. The manager is
 * therefore created when the container is built rather than on first request, and its constructor
 * receives the config bound here.
 */
using ElleLia.VF.Construction.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Construction.Logic
{
    [CreateAssetMenu(menuName = "Installers/Construction/Construction Scene Installer")]
    public class ConstructionSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField]
        private ConstructionSceneConfigSO _config;

        public override void InstallBindings()
        {
            Container.Bind<ConstructionSceneConfigSO>().FromInstance(_config).AsSingle();
            
            Container.Bind<IConstructionSceneManager>().To<ConstructionSceneManager>().AsSingle().NonLazy();
        }
    }
}
