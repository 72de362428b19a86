/*
 * A tutorial note that destroys itself once the player's construction manager switches into
 * CONSTRUCT or DECONSTRUCT mode, and shows the toggle action's name in its text.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

namespace ElleLia.VF.Construction.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Toggle Construction Mode Tutorial Note", fileName = "Toggle_Construction_Mode_Tutorial_Note")]
    public class ToggleConstractionModeTutorialNoteSO : TutorialNoteSO
    {
        private ConstructionPlayerManager _constructionPlayerManager;

        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);
            _constructionPlayerManager = p_playerContainer.GetElement<ConstructionPlayerManager>(true);

            _constructionPlayerManager.OnModeChange += ModeChangeHandler;
        }

        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            _constructionPlayerManager.OnModeChange -= ModeChangeHandler;
        }

        /// <summary>
        /// OnModeChange also fires on a change to NONE, so the mode is checked and only the two
        /// active modes close the note.
        /// </summary>
        private void ModeChangeHandler()
        {
            if (_constructionPlayerManager.CurrentMode == PlayerConstructionMode.CONSTRUCT ||
                _constructionPlayerManager.CurrentMode == PlayerConstructionMode.DECONSTRUCT)
            { this.Destroy(); }
        }

        public override string GetDisplayText()
        {
            // The action name fills format slot {0}.
            return string.Format(base.Format, _inputSceneManager.GameplayInputLayout.ToggleConstructMode.ActionName);
        }
    }
}
