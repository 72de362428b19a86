/*
 * Tutorial note that ends itself the first time the construction panel opens. Activate finds the
 * panel through the scene UI manager and subscribes to its OnOpened event, the handler destroys
 * the note, and Deactivate removes the subscription. The display text fills the note's format with
 * the current binding of the construction panel activation input, without interaction details.
 */
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Construction.Logic;
using System;
using UnityEngine.InputSystem;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Radial Menu Tutorial Note", fileName = "Radial_Menu_Tutorial_Note")]
    public partial class RadialMenuTutorialNoteSO : TutorialNoteSO
    {
        private ConstructionUIController _constructionPanel;

        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);

            this._constructionPanel = p_playerContainer.Scene.GetElement<IUiSceneManager>(true).GetPanel<ConstructionUIController>();
            this._constructionPanel.OnOpened += OpenedHandler;
        }

        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            // Uses the panel stored by Activate, so Deactivate has to follow an Activate call or
            // the field is still null.
            this._constructionPanel.OnOpened -= OpenedHandler;
        }

        private void OpenedHandler()
        {
            base.Destroy();
        }

        public override string GetDisplayText()
        {
            // The binding display string of the activation action fills {0} in Format.
            return string.Format(this.Format, this._inputSceneManager.GameplayInputLayout.ConstructionPanelActivation.Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions));
        }
    }
}
