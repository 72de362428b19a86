/*
 * Zenject installer asset that binds the scene's notification manager.
 */
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Notification.Logic
{
    [CreateAssetMenu(menuName = "Installers/Notification/Notification Scene Installer")]
    public class NotificationSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            // AsSingle shares one instance for every request, and NonLazy creates it when the
            // container is built rather than on first use.
            Container.Bind<INotificationSceneManager>().To<NotificationSceneManager>().AsSingle().NonLazy();
        }
    }
}
