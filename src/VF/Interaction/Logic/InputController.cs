/*
 * Wraps one configured input action and raises OnTriggered with its InteractionInput. The base
 * controller triggers as soon as the action is performed. The hold variant instead starts counting
 * when the action is performed and advances its progress in Tick, which the scene manager calls
 * each late tick. It triggers once progress reaches one and resets to zero when the action is
 * canceled.
 */
using System;
using ElleLia.VF.Interaction.Data;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// Triggers its interaction input when the action is performed.
    /// </summary>
    public class InputController
    {
        public event Action<InteractionInput> OnTriggered;

        public InteractionInputConfig Config { get; }
        /// <summary>
        /// Reads the action's live pressed state. The player manager uses it to decide whether a
        /// repeatable input keeps repeating.
        /// </summary>
        public bool IsHeld => Config.Action.IsPressed();

        public InputController(InteractionInputConfig p_config)
        {
            Config = p_config;
            Config.Action.performed += PerformedHandler;
            Config.Action.canceled += CanceledHandler;
            // The action is enabled once, here. Dispose only removes the two handlers.
            Config.Action.Enable();
        }

        internal void Dispose()
        {
            Config.Action.performed -= PerformedHandler;
            Config.Action.canceled -= CanceledHandler;
        }

        internal virtual void Tick()
        {
        }

        protected virtual void PerformedHandler(InputAction.CallbackContext p_context) => Trigger();

        protected virtual void CanceledHandler(InputAction.CallbackContext p_context)
        {
        }

        protected void Trigger() => OnTriggered?.Invoke(Config.Input);
    }

    /// <summary>
    /// Triggers its interaction input once the action has been held for the configured duration.
    /// </summary>
    public class HoldInputController : InputController
    {
        private bool _holding;

        public event Action<float> OnHoldProgress;

        public float CurrentHoldProgress { get; private set; }

        public HoldInputController(InteractionInputConfig p_config) : base(p_config)
        {
        }

        internal override void Tick()
        {
            if (!_holding)
            {
                return;
            }

            // Progress grows by the frame time divided by the hold duration and is capped at one.
            // For a 0.5 s hold at 60 fps, each tick adds about 0.033, so the hold completes after
            // 30 ticks.
            SetProgress(Mathf.Min(1f, CurrentHoldProgress + Time.deltaTime / Config.HoldDuration));
            if (CurrentHoldProgress >= 1f)
            {
                // Holding stops and progress resets before triggering, so listeners see zero
                // progress, and a new perform is needed to start counting again.
                _holding = false;
                SetProgress(0f);
                Trigger();
            }
        }

        protected override void PerformedHandler(InputAction.CallbackContext p_context)
        {
            // A perform only starts the count. Nothing triggers until Tick fills the progress.
            _holding = true;
            SetProgress(0f);
        }

        protected override void CanceledHandler(InputAction.CallbackContext p_context)
        {
            _holding = false;
            SetProgress(0f);
        }

        private void SetProgress(float p_progress)
        {
            CurrentHoldProgress = p_progress;
            OnHoldProgress?.Invoke(p_progress);
        }
    }
}
