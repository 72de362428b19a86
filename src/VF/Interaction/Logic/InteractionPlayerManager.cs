/*
 * Each late tick casts a ray from the main camera and selects the first selectable interactable on
 * the hit object that every OnCanShowInteraction handler allows. It raises OnSelectionChanged when
 * either the interactable or the collider changes. Input triggers and the animator's default
 * action event both lead to TryInteract. TryInteract checks that the selection matches the input,
 * asks CanInteract and OnCanStartInteraction, then creates and starts the interaction. Only one
 * interaction runs at a time: finishing clears CurrentInteraction, after which a held repeatable
 * input starts the next one.
 */
using System;
using System.Linq;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// Selects what the camera looks at each frame and starts interactions with it from the inputs.
    /// </summary>
    public class InteractionPlayerManager : LogicManager<IObjectContainer>, IInteractionPlayerManager, IInitializeElement, ILateTickElement, IDisposeElement
    {
        private IInteractionSceneManager _sceneManager;
        private IAnimatorObjectManager _animator;
        /// <summary>
        /// The name of the project's default action event. It is set only when the object has an
        /// animator.
        /// </summary>
        private string _actionEventName;
        /// <summary>
        /// Set while the started input may repeat the interaction.
        /// </summary>
        private bool _repeating;

        public event Func<bool> CanInteract;
        public event Func<bool> OnCanStartInteraction;
        public event Func<InteractionDefinitionSO, bool> OnCanShowInteraction;
        public event Action OnSelectionChanged;

        public IInteractableObjectManager SelectedInteractable { get; private set; }
        public RaycastHit CurrentHit { get; private set; }
        public InteractionInput CurrentInput { get; private set; }
        public Interaction CurrentInteraction { get; private set; }
        public bool FromAnimationEvent { get; private set; }
        /// <summary>
        /// Copied from the input's config on each attempt. After a successful start, it decides
        /// whether _repeating stays set.
        /// </summary>
        public bool IsInteractionRepeatable { get; private set; }
        /// <summary>
        /// True when the current attempt came from a repeat rather than a fresh trigger.
        /// </summary>
        public bool IsFromRepeating { get; private set; }

        public InteractionPlayerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void InitializeElement()
        {
            // Subscribes to each configured input's controller. The scene manager holds a
            // controller for each entry in the same config.
            _sceneManager = Container.Scene.GetElement<IInteractionSceneManager>(true);
            foreach (InteractionInputConfig input in _sceneManager.Config.Inputs)
            {
                _sceneManager.GetInputController(input.Input).OnTriggered += InputTriggeredHandler;
            }

            // The animator is optional. Without one, repeats start only from the late tick.
            _animator = Container.GetElement<IAnimatorObjectManager>();
            if (_animator != null)
            {
                _actionEventName = Container.Scene.Project.GetElement<IAnimationProjectManager>(true).DefaultActionEvent.Name;
                _animator.Events.OnAnimationEvent += AnimationEventHandler;
            }
        }

        public void DisposeElement()
        {
            foreach (InteractionInputConfig input in _sceneManager.Config.Inputs)
            {
                _sceneManager.GetInputController(input.Input).OnTriggered -= InputTriggeredHandler;
            }

            if (_animator != null)
            {
                _animator.Events.OnAnimationEvent -= AnimationEventHandler;
            }
        }

        public void LateTickElement()
        {
            Camera camera = Camera.main;
            RaycastHit hit = default;
            IInteractableObjectManager selected = null;
            // A missing main camera or a missed ray leaves hit at its default value and nothing
            // selected.
            if (camera != null && Physics.Raycast(camera.transform.position, camera.transform.forward, out hit, _sceneManager.Config.InteractionDistance, _sceneManager.Config.RaycastMask))
            {
                // If GetContainer returns null, the null-conditional skips the whole chain and
                // selected stays null. An event with no handlers counts as allowing the
                // interactable.
                selected = hit.collider.gameObject.GetContainer()?.GetElements<IInteractableObjectManager>()
                    .FirstOrDefault(x => x.CanBeSelected && AllTrue(OnCanShowInteraction, x.InteractionDefinition));
            }

            // Because the collider is compared too, moving between colliders of the same
            // interactable still raises OnSelectionChanged.
            bool changed = selected != SelectedInteractable || hit.collider != CurrentHit.collider;
            SelectedInteractable = selected;
            CurrentHit = hit;
            if (changed)
            {
                OnSelectionChanged?.Invoke();
            }

            // A repeatable input held down starts the next interaction once the previous one finished.
            if (_repeating && CurrentInteraction == null)
            {
                // Releasing the input ends repeating. This is re-checked each late tick while no
                // interaction runs.
                _repeating = _sceneManager.GetInputController(CurrentInput).IsHeld;
                if (_repeating)
                {
                    TryInteract(CurrentInput, true, false);
                }
            }
        }

        private void InputTriggeredHandler(InteractionInput p_input) => TryInteract(p_input, false, false);

        private void AnimationEventHandler(string p_eventName)
        {
            // The default action event also starts a repeat under the same conditions. It passes
            // true for the animation-event flag so handlers can tell the source.
            if (p_eventName == _actionEventName && _repeating && CurrentInteraction == null && _sceneManager.GetInputController(CurrentInput).IsHeld)
            {
                TryInteract(CurrentInput, true, true);
            }
        }

        private void TryInteract(InteractionInput p_input, bool p_fromRepeating, bool p_fromAnimationEvent)
        {
            // A press during an interaction is ignored; the held input repeats once it finishes.
            IInteractableObjectManager interactable = SelectedInteractable;
            if (CurrentInteraction != null)
            {
                return;
            }
            // An empty selection, or an interactable bound to another input, also cancels any
            // pending repeat.
            if (interactable == null || interactable.InteractionDefinition.Input != p_input)
            {
                _repeating = false;
                return;
            }

            CurrentInput = p_input;
            IsInteractionRepeatable = _sceneManager.GetInputController(p_input).Config.IsRepeatable;
            IsFromRepeating = p_fromRepeating;
            FromAnimationEvent = p_fromAnimationEvent;
            // Cleared before the checks so that a refused attempt stops repeating. It is set from
            // IsInteractionRepeatable only on success.
            _repeating = false;
            if (AllTrue(CanInteract) && AllTrue(OnCanStartInteraction) && interactable.TryCreateInteraction(this, CurrentHit, out Interaction interaction))
            {
                _repeating = IsInteractionRepeatable;
                CurrentInteraction = interaction;
                // Finishing empties the slot, so the next press or repeat can start.
                interaction.OnFinishInteraction += () => CurrentInteraction = null;
                // The interactable subscribes before StartInteraction fires, so it receives
                // OnStartInteraction.
                interactable.AssignToInteraction();
                interaction.StartInteraction();
            }
            // FromAnimationEvent is therefore true only during the checks and the start above.
            FromAnimationEvent = false;
        }

        /// <summary>
        /// Invokes each handler separately and casts each answer to bool. All stops at the first
        /// false, so later handlers are not asked. A null delegate counts as allowed.
        /// </summary>
        private static bool AllTrue(Delegate p_handlers, params object[] p_arguments)
            => p_handlers == null || p_handlers.GetInvocationList().All(x => (bool)x.DynamicInvoke(p_arguments));
    }

    public class InteractionPlayerInstaller : ObjectContainerInstaller
    {
        public override void Install()
        {
            new InteractionPlayerManager(Container);
        }
    }
}
