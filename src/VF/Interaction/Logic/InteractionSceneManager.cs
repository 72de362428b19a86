/*
 * Builds one input controller per configured input when it is constructed, choosing the hold
 * variant when the hold duration is above zero. It serves those controllers by input to the player
 * manager and the UI. Each late tick advances every controller so that hold progress moves.
 * Disposal detaches each controller from its action.
 */
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Interaction.Data;
using UnityEngine.InputSystem;

namespace ElleLia.VF.Interaction.Logic
{
    public interface IInteractionSceneManager : ILogicManager<ISceneContainer>
    {
        InteractionSceneConfigSO Config { get; }

        InputController GetInputController(InteractionInput p_input);
        string GetInputBindingString(InteractionInput p_input);
    }

    /// <summary>
    /// Holds one input controller per configured interaction input and advances the hold inputs.
    /// </summary>
    public class InteractionSceneManager : LogicManager<ISceneContainer>, IInteractionSceneManager, ILateTickElement, IDisposeElement
    {
        /// <summary>
        /// Keyed by input. If two config entries share an input, only the later one is kept,
        /// because the indexer overwrites the earlier value.
        /// </summary>
        private readonly Dictionary<InteractionInput, InputController> _controllers = new Dictionary<InteractionInput, InputController>();

        public InteractionSceneConfigSO Config { get; }

        public InteractionSceneManager(ISceneContainer p_container, InteractionSceneConfigSO p_config) : base(p_container)
        {
            Config = p_config;
            foreach (InteractionInputConfig input in p_config.Inputs)
            {
                _controllers[input.Input] = input.HoldDuration > 0f ? new HoldInputController(input) : new InputController(input);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an input that has no entry in the config.
        /// </summary>
        public InputController GetInputController(InteractionInput p_input) => _controllers[p_input];

        public string GetInputBindingString(InteractionInput p_input)
            => _controllers[p_input].Config.Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions);

        public void LateTickElement()
        {
            foreach (InputController controller in _controllers.Values)
            {
                controller.Tick();
            }
        }

        public void DisposeElement()
        {
            foreach (InputController controller in _controllers.Values)
            {
                controller.Dispose();
            }
        }
    }
}
