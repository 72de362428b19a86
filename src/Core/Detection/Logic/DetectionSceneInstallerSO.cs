/*
 * Binds one DetectionSceneManager as IDetectionSceneManager, built at install time rather than on
 * first injection.
 */
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Detection.Logic
{
    [CreateAssetMenu(menuName = "Installers/Detection/Detection Scene Installer")]
    public class DetectionSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IDetectionSceneManager>().To<DetectionSceneManager>().AsSingle().NonLazy();
        }
    }
}
