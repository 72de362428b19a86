namespace ElleLia.VF.Tutorial.Notes.Logic
{
    public interface ITutorialNotesSceneManager
    {
        /// <summary>
        /// Shows the note unless it is already shown.
        /// </summary>
        void EnableSpecialNote(TutorialNoteSO p_note);

        void DisableSpecialNote(TutorialNoteSO p_note);
    }
}
