/*
 * Builds the gameplay input wrappers from a scene input config and keeps them together so they can
 * be disposed as a group. Each action is looked up by its property's own name, so renaming a
 * property changes the action name the config must contain. InputSceneManager owns the layout,
 * ticks its hold input and disposes it.
 */
using System.Collections.Generic;
using ElleLia.Core.Input.Data;
using UnityEngine;

namespace ElleLia.Core.Input.Logic
{
    /// <summary>
    /// The gameplay actions, each taken from the config by its property's name.
    /// </summary>
    public class GameplayInputLayout
    {
        /// <summary>
        /// Holds every wrapper created through Add, in construction order; Dispose walks this list.
        /// </summary>
        private readonly List<GameplayInput> _inputs = new List<GameplayInput>();

        public ButtonGameplayInput ConstructionPlace { get; }
        public ButtonGameplayInput ConstructionCancel { get; }
        public ValueGameplayInput<float> ConstructionRotate { get; }
        public ValueGameplayInput<float> MouseScroll { get; }
        public HoldGameplayInput ToggleConstructMode { get; }
        public ButtonGameplayInput ConstructionPanelActivation { get; }
        public ButtonGameplayInput ConstructionPanelNavigation { get; }
        public ButtonGameplayInput ConstructionPanelCancel { get; }
        public ValueGameplayInput<Vector2> MousePosition { get; }

        public GameplayInputLayout(InputSceneConfigSO p_config)
        {
            // nameof yields the property name as a string, for example "ConstructionPlace", which
            // GetAction compares with the InputAction names. Array.Find returns null when no
            // action has that name.
            ConstructionPlace = Add(new ButtonGameplayInput(p_config.GetAction(nameof(ConstructionPlace))));
            ConstructionCancel = Add(new ButtonGameplayInput(p_config.GetAction(nameof(ConstructionCancel))));
            ConstructionRotate = Add(new ValueGameplayInput<float>(p_config.GetAction(nameof(ConstructionRotate))));
            MouseScroll = Add(new ValueGameplayInput<float>(p_config.GetAction(nameof(MouseScroll))));
            // Only this input takes the config's hold duration, and it is the only one
            // InputSceneManager ticks each late update.
            ToggleConstructMode = Add(new HoldGameplayInput(p_config.GetAction(nameof(ToggleConstructMode)), p_config.HoldDuration));
            ConstructionPanelActivation = Add(new ButtonGameplayInput(p_config.GetAction(nameof(ConstructionPanelActivation))));
            ConstructionPanelNavigation = Add(new ButtonGameplayInput(p_config.GetAction(nameof(ConstructionPanelNavigation))));
            ConstructionPanelCancel = Add(new ButtonGameplayInput(p_config.GetAction(nameof(ConstructionPanelCancel))));
            MousePosition = Add(new ValueGameplayInput<Vector2>(p_config.GetAction(nameof(MousePosition))));
        }

        internal void Dispose() => _inputs.ForEach(x => x.Dispose());

        /// <summary>
        /// Returns its argument, so each constructor line can register and assign in one
        /// expression.
        /// </summary>
        private T Add<T>(T p_input) where T : GameplayInput
        {
            _inputs.Add(p_input);
            return p_input;
        }
    }
}
