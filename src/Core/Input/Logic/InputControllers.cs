/*
 * Wraps Input System actions so gameplay code listens to plain C# events rather than callback
 * contexts. The base constructor subscribes to the action's performed and canceled phases and then
 * enables the action. Dispose only unsubscribes those handlers. Button inputs forward both phases,
 * and value inputs forward performed with the current value. Hold inputs turn a press into a timed
 * hold that completes only when Tick is called.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ElleLia.Core.Input.Logic
{
    /// <summary>
    /// Wraps an input action: enables it and follows its performed and canceled phases until disposed.
    /// </summary>
    public abstract class GameplayInput
    {
        public InputAction Action { get; }
        /// <summary>
        /// The action's binding as the player reads it.
        /// </summary>
        public string ActionName => Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions);

        protected GameplayInput(InputAction p_action)
        {
            Action = p_action;
            Action.performed += PerformedHandler;
            Action.canceled += CanceledHandler;
            Action.Enable();
        }

        internal void Dispose()
        {
            Action.performed -= PerformedHandler;
            Action.canceled -= CanceledHandler;
        }

        protected abstract void PerformedHandler(InputAction.CallbackContext p_context);

        protected virtual void CanceledHandler(InputAction.CallbackContext p_context)
        {
        }
    }

    public class ButtonGameplayInput : GameplayInput
    {
        public event Action OnPerformed;
        public event Action OnCanceled;

        public ButtonGameplayInput(InputAction p_action) : base(p_action)
        {
        }

        protected override void PerformedHandler(InputAction.CallbackContext p_context) => OnPerformed?.Invoke();
        protected override void CanceledHandler(InputAction.CallbackContext p_context) => OnCanceled?.Invoke();
    }

    /// <summary>
    /// Performed once the action has been held for the hold duration; Tick must run every frame.
    /// </summary>
    public class HoldGameplayInput : ButtonGameplayInput
    {
        private readonly float _holdDuration;
        private float _holdStart;
        private bool _holding;

        /// <summary>
        /// From 0 at the press to 1 when the hold completes; back to 0 on release.
        /// </summary>
        public float CurrentHoldProgress { get; private set; }

        public HoldGameplayInput(InputAction p_action, float p_holdDuration) : base(p_action)
        {
            _holdDuration = p_holdDuration;
        }

        internal void Tick()
        {
            if (!_holding) { return; }

            // With a 0.5 s hold duration, 0.25 s after the press the progress is 0.5; the clamp
            // holds it at 1 once the time passes.
            CurrentHoldProgress = Mathf.Clamp01((Time.time - _holdStart) / _holdDuration);
            if (CurrentHoldProgress >= 1)
            {
                _holding = false;
                // Calls ButtonGameplayInput's handler, not this override, so OnPerformed fires
                // once per hold. _holding is cleared first, so later ticks do nothing until the
                // next press.
                base.PerformedHandler(default);
            }
        }

        protected override void PerformedHandler(InputAction.CallbackContext p_context)
        {
            // A press only starts the timer, and OnPerformed waits for Tick. Another performed
            // during a hold restarts the timer.
            _holdStart = Time.time;
            _holding = true;
        }

        protected override void CanceledHandler(InputAction.CallbackContext p_context)
        {
            // A release before the hold completes stops the timer, so that press never raises
            // OnPerformed. OnCanceled is raised in either case.
            _holding = false;
            CurrentHoldProgress = 0;
            base.CanceledHandler(p_context);
        }
    }

    public class ValueGameplayInput<T> : GameplayInput where T : struct
    {
        public event Action<T> OnPerformed;

        /// <summary>
        /// Reads the action each time, so it also gives the current value outside the performed
        /// callback.
        /// </summary>
        public T Value => Action.ReadValue<T>();

        public ValueGameplayInput(InputAction p_action) : base(p_action)
        {
        }

        protected override void PerformedHandler(InputAction.CallbackContext p_context) => OnPerformed?.Invoke(Value);
    }
}
