/*
 * Scene-level service that posts Wwise events on GameObjects, optionally setting a switch first.
 * The installer binds it as one eagerly created instance.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;
using Event = AK.Wwise.Event;
using Switch = AK.Wwise.Switch;

namespace ElleLia.Core.Audio.Logic
{
    public interface ISceneAudioManager : ILogicManager<ISceneContainer>
    {
        void Post(Event p_event, GameObject p_gameObject);
        /// <summary>
        /// Sets the switch on the object, then posts the event on it.
        /// </summary>
        void PostAndSwitch(Event p_event, Switch p_switch, GameObject p_gameObject);
    }

    public class SceneAudioManager : LogicManager<ISceneContainer>, ISceneAudioManager
    {
        public SceneAudioManager(ISceneContainer p_container) : base(p_container)
        {
        }

        /// <summary>
        /// A null event makes this a no-op.
        /// </summary>
        public void Post(Event p_event, GameObject p_gameObject) => p_event?.Post(p_gameObject);

        public void PostAndSwitch(Event p_event, Switch p_switch, GameObject p_gameObject)
        {
            // The switch is set first so the event plays with the new switch value. A null switch
            // is skipped and the event still posts.
            p_switch?.SetValue(p_gameObject);
            Post(p_event, p_gameObject);
        }
    }

    [CreateAssetMenu(menuName = "Installers/Audio/Audio Scene Installer")]
    public class AudioSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            // NonLazy makes Zenject construct it at install time, so the base constructor
            // registers it with the scene container even if nothing injects it.
            Container.Bind<ISceneAudioManager>().To<SceneAudioManager>().AsSingle().NonLazy();
        }
    }
}
