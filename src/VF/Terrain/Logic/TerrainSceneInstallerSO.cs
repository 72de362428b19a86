/*
 * Scene installer asset that binds ITerrainSceneManager to a single TerrainSceneManager that is
 * created eagerly.
 */
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Terrain.Logic
{
    [CreateAssetMenu(menuName = "Installers/Terrain/Terrain Scene Installer")]
    public class TerrainSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ITerrainSceneManager>().To<TerrainSceneManager>().AsSingle().NonLazy();
        }
    }
}
