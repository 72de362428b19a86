/*
 * In Awake, builds an ObjectContainer for a GameObject and lets each installer component on that
 * same GameObject add its managers to it. It then hands the container to the active scene. Unity's
 * FixedUpdate, LateUpdate and OnDestroy are forwarded to the container's tick and dispose calls.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.Core.Architecture.Logic
{
    /// <summary>
    /// Creates the GameObject's container and runs every installer on it.
    /// </summary>
    public class ObjectInstaller : MonoBehaviour
    {
        [SerializeField] private bool _isPlayer;

        private ObjectContainer _container;

        public IObjectContainer ObjectContainer => _container;

        private void Awake()
        {
            _container = new ObjectContainer(SceneContainer.Active, gameObject);
            // GetComponents returns only components on this GameObject. Container must be set
            // before Install, because installers build their managers against it.
            foreach (ObjectContainerInstaller installer in GetComponents<ObjectContainerInstaller>())
            {
                installer.Container = _container;
                installer.Install();
            }

            // The player cast requires the scene's project container to be a ProjectContainer; any
            // other implementation throws InvalidCastException.
            if (_isPlayer)
            {
                ((ProjectContainer)_container.Scene.Project).SetPlayer(_container);
            }
            // Called after every installer has run, so the scene receives a fully populated
            // container.
            SceneContainer.Active.StartObject(_container);
        }

        private void FixedUpdate() => _container.FixedTick();
        private void LateUpdate() => _container.LateTick();
        private void OnDestroy() => _container?.Dispose();
    }

    public abstract class ObjectContainerInstaller : MonoBehaviour
    {
        public IObjectContainer Container { get; internal set; }

        public abstract void Install();
    }

    public static class GameObjectContainerExtensions
    {
        /// <summary>
        /// The container of the nearest ObjectInstaller at or above this object, active or not, or null.
        /// </summary>
        public static IObjectContainer GetContainer(this GameObject p_gameObject)
        {
            ObjectInstaller installer = p_gameObject.GetComponentInParent<ObjectInstaller>(true);
            return installer != null ? installer.ObjectContainer : null;
        }
    }
}
