/*
 * Exposes the project's default action event as a project-level manager. The installer binds its
 * config asset as a singleton, and the manager, bound NonLazy, is built during installation and
 * takes the event from that config.
 */
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Animator.Logic
{
    public interface IAnimationProjectManager : ILogicManager<IProjectContainer>
    {
        /// <summary>
        /// The event at which an action animation (a tool hit) lands.
        /// </summary>
        AnimationEventSO DefaultActionEvent { get; }
    }

    public class AnimationProjectManager : LogicManager<IProjectContainer>, IAnimationProjectManager
    {
        public AnimationEventSO DefaultActionEvent { get; }

        public AnimationProjectManager(IProjectContainer p_container, AnimationProjectConfigSO p_config) : base(p_container)
        {
            // Read once in the constructor, so the property keeps this reference even if the
            // asset's field changes later.
            DefaultActionEvent = p_config.DefaultActionEvent;
        }
    }

    [CreateAssetMenu(menuName = "Installers/Animator/Animation Project Installer")]
    public class AnimationProjectInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private AnimationProjectConfigSO _config;

        public override void InstallBindings()
        {
            Container.Bind<AnimationProjectConfigSO>().FromInstance(_config).AsSingle();
            // NonLazy makes the container's ResolveRoots build this manager at install time. Its
            // IProjectContainer argument comes from the binding that each container makes to
            // itself.
            Container.Bind<IAnimationProjectManager>().To<AnimationProjectManager>().AsSingle().NonLazy();
        }
    }
}
