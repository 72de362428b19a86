using UnityEngine;

namespace ElleLia.Core.Animator.Data
{
    /// <summary>
    /// An animator state and the timing of its clip: its length and when its action event is raised.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Animator/Animation Definition")]
    public class AnimationDefinitionSO : ScriptableObject
    {
        [SerializeField] private string _stateName;
        [SerializeField] private float _length = 1f;
        [SerializeField] private AnimationEventSO _actionEvent;
        [SerializeField, Range(0f, 1f)] private float _actionEventTime = 0.5f;

        public string StateName => _stateName;
        public float Length => _length;
        public AnimationEventSO ActionEvent => _actionEvent;
        /// <summary>
        /// Normalized time of the action event within the clip.
        /// </summary>
        public float ActionEventTime => _actionEventTime;
    }

    /// <summary>
    /// An animation event, raised under the asset's name.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Animator/Animation Event")]
    public class AnimationEventSO : ScriptableObject
    {
        public string Name => name;
    }
}
