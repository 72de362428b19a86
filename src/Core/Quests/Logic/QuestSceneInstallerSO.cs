/*
 * Binds the node array set on this asset as the scene's quest, and one QuestSceneManager that is
 * created as soon as the container is built.
 */
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Quests.Logic
{
    [CreateAssetMenu(menuName = "Installers/Quests/Quest Scene Installer")]
    public class QuestSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private Node[] _quest;

        public override void InstallBindings()
        {
            Container.Bind<Node[]>().FromInstance(_quest).AsSingle();
            Container.Bind<QuestSceneManager>().AsSingle().NonLazy();
        }
    }
}
