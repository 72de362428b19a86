/*
 * A tutorial note that, while active, listens to the player's construction manager and destroys
 * itself the first time the player rotates a preview or finishes placing. Its text fills the
 * note's format with the display strings of two bindings of the rotate action.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

namespace ElleLia.VF.Construction.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Rotate Construction Tutorial Note", fileName = "Rotate_Construction_Tutorial_Note")]
    public class RotateConstructionTutorialNoteSO : TutorialNoteSO
    {
        private ConstructionPlayerManager _constructionPlayerManager;

        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);
            _constructionPlayerManager = p_playerContainer.GetElement<ConstructionPlayerManager>(true);

            // Deactivate detaches the handlers from this same stored manager, so Activate must run
            // before it.
            _constructionPlayerManager.OnRotateConstruction += CloseNote;
            _constructionPlayerManager.OnFinishPlacing += CloseNote;
        }

        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            _constructionPlayerManager.OnRotateConstruction -= CloseNote;
            _constructionPlayerManager.OnFinishPlacing -= CloseNote;
        }

        private void CloseNote()
        {
            this.Destroy();
        }

        public override string GetDisplayText()
        {
            // Bindings 1 and 2 of the rotate action fill format slots {0} and {1}, with
            // interaction text left out of each string.
            return string.Format(base.Format, 
                _inputSceneManager.GameplayInputLayout.ConstructionRotate.Action.GetBindingDisplayString(1, InputBinding.DisplayStringOptions.DontIncludeInteractions),
                _inputSceneManager.GameplayInputLayout.ConstructionRotate.Action.GetBindingDisplayString(2, InputBinding.DisplayStringOptions.DontIncludeInteractions));
        }
    }
}
