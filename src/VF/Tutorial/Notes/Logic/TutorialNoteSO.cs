using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Tutorial.Notes.Logic
{
    /// <summary>
    /// A hint shown to the player while active. Subclasses close it with Destroy when its goal is reached.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Tutorial/Tutorial Note", fileName = "Tutorial_Note")]
    public class TutorialNoteSO : ScriptableObject
    {
        [SerializeField] private LocalizedString _format;

        protected IInputSceneManager _inputSceneManager;
        private TutorialNotesSceneManager _notesManager;

        protected string Format => _format.GetLocalizedString();

        public virtual void Activate(IObjectContainer p_playerContainer)
        {
            _inputSceneManager = p_playerContainer.Scene.GetElement<IInputSceneManager>();
            _notesManager = p_playerContainer.Scene.GetElement<TutorialNotesSceneManager>();
        }

        public virtual void Deactivate(IObjectContainer p_playerContainer) { }

        /// <summary>
        /// Deactivates the note and removes it from the shown notes.
        /// </summary>
        public void Destroy() => _notesManager.RemoveNote(this);

        public virtual string GetDisplayText() => Format;
    }
}
