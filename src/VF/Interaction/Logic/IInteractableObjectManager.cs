using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// An object manager that the player can select and interact with.
    /// </summary>
    public interface IInteractableObjectManager : ILogicManager<IObjectContainer>
    {
        event Action OnInteractableUpdate;

        InteractionDefinitionSO InteractionDefinition { get; }
        string InteractableName { get; }
        bool CanBeSelected { get; }

        bool TryCreateInteraction(IInteractionObjectManager p_insitgator, RaycastHit p_hit, out Interaction p_interaction);

        /// <summary>
        /// Subscribes to the interaction just created by TryCreateInteraction, before it starts.
        /// </summary>
        void AssignToInteraction();
    }

    /// <summary>
    /// An object manager that starts interactions.
    /// </summary>
    public interface IInteractionObjectManager : ILogicManager<IObjectContainer>
    {
        /// <summary>
        /// True while an interaction is being started from the instigator's animation action event.
        /// </summary>
        bool FromAnimationEvent { get; }
    }

    public interface IInteractionPlayerManager : IInteractionObjectManager
    {
        /// <summary>
        /// Every answer must be true for an interaction to start.
        /// </summary>
        event Func<bool> CanInteract;
        /// <summary>
        /// Every answer must be true for an interaction to start; CurrentInput is already set.
        /// </summary>
        event Func<bool> OnCanStartInteraction;
        /// <summary>
        /// Every answer must be true for an interactable of this definition to be selected.
        /// </summary>
        event Func<InteractionDefinitionSO, bool> OnCanShowInteraction;
        /// <summary>
        /// Raised when the selected interactable or the hit collider changes.
        /// </summary>
        event Action OnSelectionChanged;

        IInteractableObjectManager SelectedInteractable { get; }
        RaycastHit CurrentHit { get; }
        InteractionInput CurrentInput { get; }
        Interaction CurrentInteraction { get; }
    }
}
