using System;

namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// One interaction of an instigator with an interactable, from its start until FinishInteraction.
    /// </summary>
    public class Interaction
    {
        public IInteractionObjectManager Instigator { get; }
        public IInteractableObjectManager Interactable { get; }
        /// <summary>
        /// Set while the interaction waits for its animation's action event.
        /// </summary>
        public bool IsDelayed { get; set; }

        public event Action OnStartInteraction;
        internal event Action OnFinishInteraction;

        public Interaction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable)
        {
            Instigator = p_instigator;
            Interactable = p_interactable;
        }

        internal void StartInteraction() => OnStartInteraction?.Invoke();

        public void FinishInteraction() => OnFinishInteraction?.Invoke();
    }
}
