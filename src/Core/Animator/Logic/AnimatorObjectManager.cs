using System;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Animator.Logic
{
    public class AnimatorEvents
    {
        /// <summary>
        /// Gives the name of the event raised by the playing clip.
        /// </summary>
        public event Action<string> OnAnimationEvent;

        internal void Raise(string p_eventName) => OnAnimationEvent?.Invoke(p_eventName);
    }

    public interface IAnimatorObjectManager : ILogicManager<IObjectContainer>
    {
        /// <summary>
        /// Gives the state name of the animation that reached its end.
        /// </summary>
        event Action<string> OnAnimationEnded;

        AnimatorEvents Events { get; }

        /// <summary>
        /// Plays the state and returns its definition, or null when nothing could be played.
        /// </summary>
        AnimationDefinitionSO Play(AnimationDefinitionSO p_definition, AnimationPlayConfiguration p_configuration);
    }

    /// <summary>
    /// Plays states on the object's animator and raises the playing clip's action event and end
    /// at the times its definition gives.
    /// </summary>
    public class AnimatorObjectManager : LogicManager<IObjectContainer>, IAnimatorObjectManager, ILateTickElement
    {
        private readonly UnityEngine.Animator _animator;
        private AnimationDefinitionSO _playing;
        private float _normalizedTime;
        private bool _actionRaised;

        public event Action<string> OnAnimationEnded;

        public AnimatorEvents Events { get; } = new AnimatorEvents();

        public AnimatorObjectManager(IObjectContainer p_container, UnityEngine.Animator p_animator) : base(p_container)
        {
            _animator = p_animator;
        }

        public AnimationDefinitionSO Play(AnimationDefinitionSO p_definition, AnimationPlayConfiguration p_configuration)
        {
            if (p_definition == null || !_animator.isActiveAndEnabled)
            {
                return null;
            }

            _animator.speed = p_configuration.SpeedModifier;
            _animator.Play(p_definition.StateName, 0, 0f);
            _playing = p_definition;
            _normalizedTime = 0f;
            _actionRaised = false;
            return p_definition;
        }

        public void LateTickElement()
        {
            if (_playing == null)
            {
                return;
            }

            AnimationDefinitionSO playing = _playing;
            _normalizedTime += Time.deltaTime * _animator.speed / playing.Length;
            if (!_actionRaised && _normalizedTime >= playing.ActionEventTime && playing.ActionEvent != null)
            {
                _actionRaised = true;
                Events.Raise(playing.ActionEvent.Name);
            }

            if (_normalizedTime >= 1f && _playing == playing)
            {
                _playing = null;
                OnAnimationEnded?.Invoke(playing.StateName);
            }
        }
    }

    public class AnimatorObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private UnityEngine.Animator _animator;

        public override void Install()
        {
            new AnimatorObjectManager(Container, _animator);
        }
    }
}
