using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ElleLia.Core.Input.Data
{
    [CreateAssetMenu(menuName = "Configs/Input/Input Scene Config")]
    public class InputSceneConfigSO : ScriptableObject
    {
        /// <summary>
        /// Each action is found by its name, which is the name of its GameplayInputLayout property.
        /// </summary>
        [SerializeField] private InputAction[] _actions;
        [SerializeField] private float _holdDuration = 0.5f;

        public float HoldDuration => _holdDuration;

        public InputAction GetAction(string p_name) => Array.Find(_actions, x => x.name == p_name);
    }
}
