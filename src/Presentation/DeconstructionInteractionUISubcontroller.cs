/*
 * Fills the interaction prompt for a construction interactable hit by a raycast and tells whether
 * it can be deconstructed. Initialize must run first. It loads the interaction definition with the
 * fixed ID from the database, resolves the interaction and construction scene managers and the
 * named UI references, and casts the definition's input controller to a hold controller. Setup
 * then shows one of two things: the action text with the input binding and a fill bar that tracks
 * hold progress, or a localized reason why deconstruction is unavailable. Disable drops the
 * hold-progress subscription.
 */
using UnityEngine;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Interaction.Data;
using TMPro;
using UnityEngine.UI;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Construction.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.Input.Logic;
using UnityEngine.Localization.Components;

namespace ElleLia.VF.Construction.Presentation
{
    public class DeconstructionInteractionUISubcontroller : IInteractionSubcontroller
    {
        private IInteractionSceneManager _interactionSceneManager;
        private IConstructionSceneManager _constructionSceneManager;
        private InteractionDefinitionSO _interactionDefinition;
        private HoldInputController _inputController;

        private TextMeshProUGUI _constructionName;
        private TextMeshProUGUI _actionText;
        private TextMeshProUGUI _unavailableReason;

        private LocalizeStringEvent _actionLocalizeText;

        private Image _fill;

        public uint InteractionUIPanelIndex => 11;

        public uint InteractionDefinitionID => 458785;

        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            var interactionDbs = p_container.Project.Databases.GetElement<InteractionsDatabaseSO>(true);
            this._interactionDefinition = interactionDbs.GetElementByID(this.InteractionDefinitionID, throwOnNull: true); 
            this._interactionSceneManager = p_container.GetElement<IInteractionSceneManager>(true);
            this._constructionSceneManager = p_container.GetElement<IConstructionSceneManager>(true);
            this._constructionName = p_uiElement.GetReference<TextMeshProUGUI>("header_text");
            this._actionText = p_uiElement.GetReference<TextMeshProUGUI>("action_text");
            this._unavailableReason = p_uiElement.GetReference<TextMeshProUGUI>("unavailable_text");

            this._actionLocalizeText = p_uiElement.GetReference<LocalizeStringEvent>("action_localize_text");

            this._fill = p_uiElement.GetReference<Image>("progress_fill_image");
            // The cast throws InvalidCastException if the controller for this input is not a
            // HoldInputController.
            this._inputController = (HoldInputController)this._interactionSceneManager.GetInputController(this._interactionDefinition.Input);
        }
        
        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // Without a hit transform the error is logged and the prompt keeps whatever it showed
            // before.
            if (p_raycastHit.transform == null)
            {
                Debug.LogError("Construction Element Raycast Hit Transform is null! Interactable Name: " + p_interactable.InteractableName);
                return;
            }

            // This direct cast throws when the interactable is not a ConstructionObjectManager.
            var constructionOM = (ConstructionObjectManager)p_interactable;

            this._constructionName.text = constructionOM.InteractableName;

            var deconstructAvailability = constructionOM.DeconstructionController.GetDeconstructAvailability();

            if (deconstructAvailability.CanDeconstruct)
            {
                this.SetupAvailable();
            }
            else
            {
                this.SetupUnavailable(deconstructAvailability);
            }
        }

        private void SetupAvailable()
        {
            this._actionText.gameObject.SetActive(true);
            this._fill.gameObject.SetActive(true);
            this._unavailableReason.gameObject.SetActive(false);

            var bindingString = this._interactionSceneManager.GetInputBindingString(this._interactionDefinition.Input);
            // The localized action string serves as a format template whose {0} receives the
            // binding text.
            this._actionText.text = this._actionLocalizeText.StringReference.GetLocalizedString();
            this._actionText.text = string.Format(this._actionText.text, bindingString);

            // Removing the handler before adding it keeps a single subscription when Setup runs
            // repeatedly on available elements, so each progress update is applied once.
            this._inputController.OnHoldProgress -= this.HoldProgressHandler;
            this._inputController.OnHoldProgress += this.HoldProgressHandler;
            // The fill starts at the current hold progress, so a hold already under way shows at
            // once.
            this._fill.fillAmount = this._inputController.CurrentHoldProgress;
        }

        private void SetupUnavailable(IDeconstructAvailabilityResult result)
        {
            this._actionText.gameObject.SetActive(false);
            this._fill.gameObject.SetActive(false);
            this._unavailableReason.gameObject.SetActive(true);
            // The reason is cleared first, so result types other than the two handled below leave
            // an empty reason.
            this._unavailableReason.SetText("");

            if(result is UnavailableDeconstructionWithLargeResources largeResourcesResult)
            {
                var template = this._constructionSceneManager.Config.DeconstructionUnavailableLargeResource.GetLocalizedString();
                // Large resources are joined with commas and no spaces, so two entries A and B
                // give "A,B", which goes into the template's {0}.
                var text = string.Format(template, string.Join(',', largeResourcesResult.LargeResources));
                this._unavailableReason.SetText(text);   
            }
            else if(result is UnavailableDeconstructionByGameProgress)
            {
                this._unavailableReason.SetText(this._constructionSceneManager.Config.DeconstructionUnavailableByGameProgress.GetLocalizedString());
            }
        }

        public void Disable()
        {
            // Removing a handler that was never added has no effect, so Disable can run even when
            // Setup never subscribed.
            this._inputController.OnHoldProgress -= this.HoldProgressHandler;
        }

        private void HoldProgressHandler(float p_progress)
        {
            this._fill.fillAmount = p_progress;
        }
    }
}
