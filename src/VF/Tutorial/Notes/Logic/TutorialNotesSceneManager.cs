using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.VF.Tutorial.Notes.Logic
{
    /// <summary>
    /// Activates the player's notes and prints their text when shown; creates the start notes when the scene starts.
    /// A created note is shown at the end of the frame, after the change that asked for it (the toggle-mode note is
    /// created just before the hammer sets construct mode, which would otherwise close it at once).
    /// </summary>
    public class TutorialNotesSceneManager : LogicManager<ISceneContainer>, ITutorialNotesSceneManager, ISwitchableElement, ILateTickElement
    {
        private readonly TutorialNoteSO[] _startNotes;
        private readonly List<TutorialNoteSO> _notes = new List<TutorialNoteSO>();
        private readonly List<TutorialNoteSO> _created = new List<TutorialNoteSO>();

        public TutorialNotesSceneManager(ISceneContainer p_container, TutorialNoteSO[] p_startNotes) : base(p_container)
        {
            _startNotes = p_startNotes;
        }

        /// <summary>
        /// Runs after every manager is initialized, so the notes find the panels they watch.
        /// </summary>
        public void EnableElement()
        {
            foreach (TutorialNoteSO note in _startNotes)
            {
                CreateNote(note);
            }
        }

        public void DisableElement() { }

        /// <summary>
        /// The notes the player sees.
        /// </summary>
        public IReadOnlyList<TutorialNoteSO> Notes => _notes;

        public void CreateNote(TutorialNoteSO p_note) => _created.Add(p_note);

        public void LateTickElement()
        {
            foreach (TutorialNoteSO note in _created.ToArray())
            {
                _created.Remove(note);
                _notes.Add(note);
                note.Activate(Container.Project.Player);
                Debug.Log($"[Note] {note.GetDisplayText()}");
            }
        }

        public void RemoveNote(TutorialNoteSO p_note)
        {
            if (!_created.Remove(p_note) && _notes.Remove(p_note))
            {
                p_note.Deactivate(Container.Project.Player);
                Debug.Log($"[Note closed] {p_note.GetDisplayText()}");
            }
        }

        public void EnableSpecialNote(TutorialNoteSO p_note)
        {
            if (!_notes.Contains(p_note) && !_created.Contains(p_note))
            {
                CreateNote(p_note);
            }
        }

        public void DisableSpecialNote(TutorialNoteSO p_note) => RemoveNote(p_note);
    }
}
