/*
 * Registers the inspector-assigned achievement schemes and one achievements scene manager with the
 * Zenject container. NonLazy creates the manager when the container starts, and the manager
 * receives the schemes array through its constructor.
 */
using ElleLia.VF.Achievements.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Achievements.Logic
{
    [CreateAssetMenu(menuName = "Installers/Achievements/Achievements Scene Installer")]
    public class AchievementsSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private AchievementSchemeSO[] _achievements;

        public override void InstallBindings()
        {
            Container.Bind<AchievementSchemeSO[]>().FromInstance(_achievements).AsSingle();
            Container.Bind<AchievementsSceneManager>().AsSingle().NonLazy();
        }
    }
}
