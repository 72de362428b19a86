/*
 * Lets an object carry one large resource at a time at a carry point. Carry parents the resource's
 * game object to that point at zero local position and turns its colliders off. DropResource
 * undoes this only for the resource being carried: it unparents the object in place and turns its
 * colliders back on. Each change raises a start or end event, and the installer builds the manager
 * with the carry point set in the inspector.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.LargeResources.Data;
using UnityEngine;

namespace ElleLia.VF.LargeResources.Logic
{
    public interface ILargeResourceObjectManager : ILogicManager<IObjectContainer>
    {
        event Action OnStartCarrying;
        event Action OnEndCarrying;

        bool IsCarrying { get; }
        /// <summary>
        /// The type of the carried resource, or null.
        /// </summary>
        LargeResourceTypeSO CurrentType { get; }

        /// <summary>
        /// The carried resource, or null.
        /// </summary>
        ILargeResourceInteractableManager GetResource();
        /// <summary>
        /// The interactable offers a pick-up only while IsCarrying is false.
        /// </summary>
        void Carry(ILargeResourceInteractableManager p_resource);
        /// <summary>
        /// Stops carrying the resource, leaving it where it is.
        /// </summary>
        void DropResource(ILargeResourceInteractableManager p_resource);
    }

    /// <summary>
    /// Carries one large resource at the carry point; a carried resource's colliders are off.
    /// </summary>
    public class LargeResourcePlayerManager : LogicManager<IObjectContainer>, ILargeResourceObjectManager
    {
        private readonly Transform _carryPoint;
        private ILargeResourceInteractableManager _resource;

        public event Action OnStartCarrying;
        public event Action OnEndCarrying;

        public bool IsCarrying => _resource != null;
        public LargeResourceTypeSO CurrentType => _resource?.Type;

        public LargeResourcePlayerManager(IObjectContainer p_container, Transform p_carryPoint) : base(p_container)
        {
            _carryPoint = p_carryPoint;
        }

        public ILargeResourceInteractableManager GetResource() => _resource;

        public void Carry(ILargeResourceInteractableManager p_resource)
        {
            _resource = p_resource;
            // With false the old local values are kept, so the position is zeroed next to seat the
            // resource on the carry point.
            p_resource.GO.transform.SetParent(_carryPoint, false);
            p_resource.GO.transform.localPosition = Vector3.zero;
            SetColliders(p_resource, false);
            OnStartCarrying?.Invoke();
        }

        public void DropResource(ILargeResourceInteractableManager p_resource)
        {
            // A resource other than the carried one is ignored, so a drop for the wrong resource
            // changes nothing.
            if (p_resource != _resource)
            {
                return;
            }

            _resource = null;
            // true keeps the world position, so the resource stays where the carrier held it.
            p_resource.GO.transform.SetParent(null, true);
            SetColliders(p_resource, true);
            OnEndCarrying?.Invoke();
        }

        private static void SetColliders(ILargeResourceInteractableManager p_resource, bool p_enabled)
        {
            // GetComponentsInChildren includes the root object and by default skips inactive
            // children.
            foreach (Collider collider in p_resource.GO.GetComponentsInChildren<Collider>())
            {
                collider.enabled = p_enabled;
            }
        }
    }

    public class LargeResourcePlayerInstaller : ObjectContainerInstaller
    {
        [SerializeField] private Transform _carryPoint;

        public override void Install()
        {
            new LargeResourcePlayerManager(Container, _carryPoint);
        }
    }
}
