using System;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.VF.Movement.Logic
{
    public interface IMovementPlayerManager
    {
        /// <summary>
        /// Asked before the camera sways; the stand-in has no camera sway.
        /// </summary>
        event Func<bool> CanSway;
        /// <summary>
        /// Every member must return true for the camera to turn.
        /// </summary>
        event Func<bool> CanRotateCamera;

        void ToggleFreeze(bool p_freeze);
        /// <summary>
        /// Stops the walk in progress.
        /// </summary>
        void Reset();
        /// <summary>
        /// Walks by the offset on the ground plane at the walking speed, unless frozen.
        /// </summary>
        void Walk(Vector3 p_offset);
        void Look(Vector3 p_point);
    }

    public class MovementPlayerManager : LogicManager<IObjectContainer>, IMovementPlayerManager, IFixedTickElement
    {
        public event Func<bool> CanSway;
        public event Func<bool> CanRotateCamera;

        private readonly float _speed;
        private Vector3? _destination;
        private bool _frozen;

        private Transform Transform => Container.GameObject.transform;

        public MovementPlayerManager(IObjectContainer p_container, float p_speed) : base(p_container)
        {
            _speed = p_speed;
        }

        public void ToggleFreeze(bool p_freeze) => _frozen = p_freeze;

        public void Reset() => _destination = null;

        public void Walk(Vector3 p_offset) => _destination = Transform.position + new Vector3(p_offset.x, 0, p_offset.z);

        /// <summary>
        /// Turns the player toward the point on the ground plane and the camera at it.
        /// </summary>
        public void Look(Vector3 p_point)
        {
            if (CanRotateCamera != null && !CanRotateCamera.GetInvocationList().All(x => ((Func<bool>)x)())) { return; }

            Vector3 flat = new Vector3(p_point.x, Transform.position.y, p_point.z);
            if (flat != Transform.position) { Transform.LookAt(flat); }
            Camera.main.transform.LookAt(p_point);
        }

        public void FixedTickElement()
        {
            if (_frozen || !_destination.HasValue) { return; }

            Transform.position = Vector3.MoveTowards(Transform.position, _destination.Value, _speed * Time.fixedDeltaTime);
            if (Transform.position == _destination.Value) { _destination = null; }
        }
    }
}
