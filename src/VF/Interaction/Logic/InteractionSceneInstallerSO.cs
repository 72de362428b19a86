/*
 * Binds the inspector-assigned config and an eagerly created InteractionSceneManager, exposed as
 * IInteractionSceneManager, in the Zenject container. The manager receives the config through its
 * constructor.
 */
using ElleLia.VF.Interaction.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Interaction.Logic
{
    [CreateAssetMenu(menuName = "Installers/Interaction/Interaction Scene Installer")]
    public class InteractionSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private InteractionSceneConfigSO _config;

        public override void InstallBindings()
        {
            Container.Bind<InteractionSceneConfigSO>().FromInstance(_config).AsSingle();
            Container.Bind<IInteractionSceneManager>().To<InteractionSceneManager>().AsSingle().NonLazy();
        }
    }
}
