using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Presentation
{
    /// <summary>
    /// Fills the interaction panel at InteractionUIPanelIndex for interactables of one definition.
    /// </summary>
    public interface IInteractionSubcontroller
    {
        uint InteractionUIPanelIndex { get; }
        uint InteractionDefinitionID { get; }

        /// <summary>
        /// Called once, before the first Setup.
        /// </summary>
        void Initialize(UiElement p_uiElement, ISceneContainer p_container);
        void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit);
        void Disable();
    }
}
