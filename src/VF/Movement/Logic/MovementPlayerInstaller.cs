/*
 * Builds the player's movement manager with the walking speed set in the inspector.
 */
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.VF.Movement.Logic
{
    public class MovementPlayerInstaller : ObjectContainerInstaller
    {
        /// <summary>
        /// Units per second; the manager scales it by the fixed time step.
        /// </summary>
        [SerializeField] private float _speed = 4f;

        public override void Install() => new MovementPlayerManager(Container, _speed);
    }
}
