/*
 * Scene installer asset that binds the start notes array as an instance and eagerly creates the
 * single TutorialNotesSceneManager, which receives those notes and queues them when it is enabled.
 */
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Tutorial.Notes.Logic
{
    [CreateAssetMenu(menuName = "Installers/Tutorial/Tutorial Notes Scene Installer")]
    public class TutorialNotesSceneInstallerSO : ScriptableObjectInstaller
    {
        /// <summary>
        /// Notes shown from the start, e.g. the radial menu note.
        /// </summary>
        [SerializeField] private TutorialNoteSO[] _startNotes;

        public override void InstallBindings()
        {
            Container.Bind<TutorialNoteSO[]>().FromInstance(_startNotes).AsSingle();
            Container.Bind<ITutorialNotesSceneManager>().To<TutorialNotesSceneManager>().AsSingle().NonLazy();
        }
    }
}
