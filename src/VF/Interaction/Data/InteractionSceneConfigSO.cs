/*
 * Holds the scene-wide interaction settings: the ray length and mask used for selection, the
 * layers for selectable and ghost objects, an animation definition, and the list of inputs. Each
 * input entry ties an InteractionInput to an input action, with an optional hold duration and a
 * repeat flag. The scene manager builds one input controller from each entry.
 */
using System;
using ElleLia.Core.Animator.Data;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Configs/Interaction/Interaction Scene Config")]
    public class InteractionSceneConfigSO : ScriptableObject
    {
        /// <summary>
        /// The maximum ray length from the main camera, in world units, checked by the player
        /// manager each late tick.
        /// </summary>
        [SerializeField] private float _interactionDistance = 3f;
        [SerializeField] private LayerMask _raycastMask;
        [Tooltip("Layer given to selectable objects.")]
        [SerializeField] private int _interactionLayer;
        [Tooltip("Layer given to selectable ghost (unbuilt) objects.")]
        [SerializeField] private int _interactionGhostLayer;
        [SerializeField] private AnimationDefinitionSO _interactionAnimDefinition;
        [SerializeField] private InteractionInputConfig[] _inputs;

        public float InteractionDistance => _interactionDistance;
        public LayerMask RaycastMask => _raycastMask;
        public int InteractionLayerMask => _interactionLayer;
        public int InteractionGhostLayerMask => _interactionGhostLayer;
        public AnimationDefinitionSO InteractionAnimDefinition => _interactionAnimDefinition;
        public InteractionInputConfig[] Inputs => _inputs;
    }

    /// <summary>
    /// The action behind an interaction input; a hold duration above zero makes it a hold input.
    /// </summary>
    [Serializable]
    public class InteractionInputConfig
    {
        [SerializeField] private InteractionInput _input;
        [SerializeField] private InputAction _action;
        /// <summary>
        /// The number of seconds the action must stay pressed. A value of zero or below makes the
        /// scene manager build a plain controller that triggers on press.
        /// </summary>
        [SerializeField] private float _holdDuration;
        /// <summary>
        /// When true, keeping the action held starts the next interaction once the previous one
        /// finishes.
        /// </summary>
        [SerializeField] private bool _isRepeatable;

        public InteractionInput Input => _input;
        public InputAction Action => _action;
        public float HoldDuration => _holdDuration;
        public bool IsRepeatable => _isRepeatable;
    }
}
