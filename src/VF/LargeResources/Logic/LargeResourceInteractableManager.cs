/*
 * Makes a large resource lying in the scene an interactable that the instigator picks up.
 * TryCreateInteraction finds the instigator's carrier and offers an interaction only when that
 * carrier is not already carrying. AssignToInteraction then hooks the start of that interaction,
 * and the handler hands the resource to the carrier and finishes the interaction. The carrier and
 * the interaction are stored between these calls, so the calls must run in that order. The
 * installer builds the manager from the type and interaction definition set in the inspector.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.LargeResources.Data;
using UnityEngine;

namespace ElleLia.VF.LargeResources.Logic
{
    public interface ILargeResourceInteractableManager : IInteractableObjectManager
    {
        LargeResourceTypeSO Type { get; }
        GameObject GO { get; }
    }

    /// <summary>
    /// A large resource lying in the scene; interacting with it makes the instigator carry it.
    /// </summary>
    public class LargeResourceInteractableManager : LogicManager<IObjectContainer>, ILargeResourceInteractableManager
    {
        private ILargeResourceObjectManager _carrier;
        private Interaction.Logic.Interaction _interaction;

        public event Action OnInteractableUpdate;

        public LargeResourceTypeSO Type { get; }
        public GameObject GO => Container.GameObject;
        public InteractionDefinitionSO InteractionDefinition { get; }
        public string InteractableName => Type.Name;
        public bool CanBeSelected => true;

        public LargeResourceInteractableManager(IObjectContainer p_container, LargeResourceTypeSO p_type, InteractionDefinitionSO p_definition) : base(p_container)
        {
            Type = p_type;
            InteractionDefinition = p_definition;
        }

        public bool TryCreateInteraction(IInteractionObjectManager p_insitgator, RaycastHit p_hit, out Interaction.Logic.Interaction p_interaction)
        {
            // Overwritten on every attempt, including one that returns false.
            _carrier = p_insitgator.Container.GetElement<ILargeResourceObjectManager>();
            // The property pattern also fails on a null carrier, so an instigator without one gets
            // no interaction.
            _interaction = _carrier is { IsCarrying: false } ? new Interaction.Logic.Interaction(p_insitgator, this) : null;
            p_interaction = _interaction;
            return _interaction != null;
        }

        public void AssignToInteraction()
        {
            // Uses the interaction kept by the last successful TryCreateInteraction.
            _interaction.OnStartInteraction += PickUpHandler;
        }

        private void PickUpHandler()
        {
            _carrier.Carry(this);
            // Cleared after finishing, so a later pick-up needs a new interaction.
            _interaction.FinishInteraction();
            _interaction = null;
        }
    }

    [RequireComponent(typeof(ObjectInstaller))]
    public class LargeResourceObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private LargeResourceTypeSO _type;
        [SerializeField] private InteractionDefinitionSO _interactionDefinition;

        public override void Install()
        {
            new LargeResourceInteractableManager(Container, _type, _interactionDefinition);
        }
    }
}
