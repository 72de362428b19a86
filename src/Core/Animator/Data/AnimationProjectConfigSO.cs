/*
 * Asset holding the project-wide default action event, which AnimationProjectManager reads when it
 * is constructed.
 */
using UnityEngine;

namespace ElleLia.Core.Animator.Data
{
    [CreateAssetMenu(menuName = "Configs/Animator/Animation Project Config")]
    public class AnimationProjectConfigSO : ScriptableObject
    {
        [SerializeField] private AnimationEventSO _defaultActionEvent;

        public AnimationEventSO DefaultActionEvent => _defaultActionEvent;
    }
}
