/*
 * Three kinds of containers (project, scene and per-GameObject) keep their elements in the order
 * they were added and drive their lifecycle. Initialize initializes every element, marks the
 * container initialized, then enables switchable elements. Ticks run only while the container is
 * initialized, and Dispose disables and then disposes. Each container also owns a Zenject
 * DiContainer with itself bound, filled by Install. A scene holds back object containers started
 * before it is initialized, and once it is initialized it creates a ticker GameObject whose Unity
 * callbacks tick it and dispose it.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace ElleLia.Core.Architecture.Data
{
    public interface IContainerElement<out TContainer>
    {
        TContainer Container { get; }
    }

    public interface IContainer<in TElement>
    {
        void AddElement(TElement p_element);
        /// <summary>
        /// Returns the first element, in the order added, that is a T. When there is none, it
        /// returns default unless throwOnNull is set.
        /// </summary>
        T GetElement<T>(bool throwOnNull = false);
        List<T> GetElements<T>();
    }

    public interface IProjectContainer : IContainer<IContainerElement<IProjectContainer>>
    {
        event Action OnSetPlayer;
        DatabasesContainer Databases { get; }
        IObjectContainer Player { get; }
    }

    public interface ISceneContainer : IContainer<IContainerElement<ISceneContainer>>
    {
        IProjectContainer Project { get; }
        T ResolveFromZenject<T>();
        GameObject InstantiatePrefab(GameObject p_prefab, Vector3 p_position, Quaternion p_rotation, Transform p_parent);
    }

    public interface IObjectContainer : IContainer<IContainerElement<IObjectContainer>>
    {
        ISceneContainer Scene { get; }
        GameObject GameObject { get; }
    }

    /// <summary>
    /// Holds elements in creation order and runs their lifecycle through the element interfaces.
    /// </summary>
    public abstract class Container<TSelf> : IContainer<IContainerElement<TSelf>>
    {
        /// <summary>
        /// The order of this list is the order in which elements are initialized, enabled, ticked,
        /// disabled and disposed.
        /// </summary>
        private readonly List<IContainerElement<TSelf>> _elements = new List<IContainerElement<TSelf>>();
        private readonly DiContainer _zenject = new DiContainer();

        public bool IsInitialized { get; private set; }

        protected Container()
        {
            // The cast through object compiles for any TSelf. It succeeds at run time because each
            // subclass implements its own TSelf, as ProjectContainer does IProjectContainer.
            _zenject.Bind<TSelf>().FromInstance((TSelf)(object)this).AsSingle();
        }

        public void AddElement(IContainerElement<TSelf> p_element)
        {
            // There is no duplicate check: an element added twice is called twice at each step. An
            // element added after Initialize is never initialized or enabled, yet it is ticked and
            // disposed.
            _elements.Add(p_element);
        }

        public T GetElement<T>(bool throwOnNull = false)
        {
            foreach (IContainerElement<TSelf> element in _elements)
            {
                if (element is T typed)
                {
                    return typed;
                }
            }

            if (throwOnNull)
            {
                throw new InvalidOperationException($"No element of type {typeof(T).Name} in {this}");
            }
            return default;
        }

        public List<T> GetElements<T>()
        {
            // Each call builds a new list, which is empty when nothing matches.
            List<T> elements = new List<T>();
            foreach (IContainerElement<TSelf> element in _elements)
            {
                if (element is T typed)
                {
                    elements.Add(typed);
                }
            }
            return elements;
        }

        /// <summary>
        /// Runs the installers' bindings; NonLazy bindings are created at once.
        /// </summary>
        public void Install(params ScriptableObjectInstaller[] p_installers)
        {
            foreach (ScriptableObjectInstaller installer in p_installers)
            {
                _zenject.Install(installer);
            }
            // Builds the NonLazy bindings after all installers have run, so their constructors can
            // use bindings from any installer.
            _zenject.ResolveRoots();
        }

        public T ResolveFromZenject<T>() => _zenject.Resolve<T>();

        public virtual void Initialize()
        {
            // Every element is initialized before any is enabled, so EnableElement can rely on its
            // siblings being set up.
            ForEach<IInitializeElement>(x => x.InitializeElement());
            IsInitialized = true;
            ForEach<ISwitchableElement>(x => x.EnableElement());
        }

        public void FixedTick()
        {
            if (IsInitialized)
            {
                ForEach<IFixedTickElement>(x => x.FixedTickElement());
            }
        }

        public void LateTick()
        {
            if (IsInitialized)
            {
                ForEach<ILateTickElement>(x => x.LateTickElement());
            }
        }

        public void Dispose()
        {
            // Dispose runs at most once for each Initialize, and does nothing if Initialize never
            // ran.
            if (!IsInitialized)
            {
                return;
            }
            IsInitialized = false;
            // All elements are disabled before any is disposed.
            ForEach<ISwitchableElement>(x => x.DisableElement());
            ForEach<IDisposeElement>(x => x.DisposeElement());
        }

        private void ForEach<T>(Action<T> p_action)
        {
            // A copy, since elements may add others while being called.
            foreach (IContainerElement<TSelf> element in _elements.ToArray())
            {
                // An element added during this pass isn't in the copy, so it isn't called until
                // the next pass.
                if (element is T typed)
                {
                    p_action(typed);
                }
            }
        }
    }

    public class ProjectContainer : Container<IProjectContainer>, IProjectContainer
    {
        public event Action OnSetPlayer;

        public DatabasesContainer Databases { get; }
        public IObjectContainer Player { get; private set; }

        public ProjectContainer(IEnumerable<DatabaseSO> p_databases)
        {
            Databases = new DatabasesContainer(p_databases);
        }

        /// <summary>
        /// Player is assigned before the event fires, so handlers read the new value. The method
        /// can be called again, including with null.
        /// </summary>
        public void SetPlayer(IObjectContainer p_player)
        {
            Player = p_player;
            OnSetPlayer?.Invoke();
        }
    }

    /// <summary>
    /// The loaded scene: its managers, its Zenject bindings and the object containers in it.
    /// </summary>
    public class SceneContainer : Container<ISceneContainer>, ISceneContainer
    {
        /// <summary>
        /// The most recently constructed scene. It still refers to that scene after the scene is
        /// disposed.
        /// </summary>
        public static SceneContainer Active { get; private set; }

        public IProjectContainer Project { get; }

        private readonly List<ObjectContainer> _pendingObjects = new List<ObjectContainer>();

        public SceneContainer(IProjectContainer p_project)
        {
            Project = p_project;
            Active = this;
        }

        /// <summary>
        /// Initializes the scene's managers, then the objects installed before the scene started.
        /// </summary>
        public override void Initialize()
        {
            // The scene's own elements are initialized and enabled before any object held back
            // from earlier starts.
            base.Initialize();
            // The ticker is created only now, so scene ticks begin after initialization.
            // Destroying it, as unloading its scene does, disposes this scene.
            new GameObject("Scene_Container").AddComponent<SceneTicker>().Scene = this;
            foreach (ObjectContainer container in _pendingObjects)
            {
                // Held-back objects start in the order StartObject received them.
                container.Initialize();
            }
            _pendingObjects.Clear();
        }

        /// <summary>
        /// Objects installed before the scene is initialized wait for it; later ones start at once.
        /// </summary>
        internal void StartObject(ObjectContainer p_container)
        {
            // IsInitialized is already true inside Initialize, so an object started by a scene
            // element while it initializes starts at once rather than being held back.
            if (IsInitialized)
            {
                p_container.Initialize();
            }
            else
            {
                _pendingObjects.Add(p_container);
            }
        }

        public GameObject InstantiatePrefab(GameObject p_prefab, Vector3 p_position, Quaternion p_rotation, Transform p_parent)
        {
            return Object.Instantiate(p_prefab, p_position, p_rotation, p_parent);
        }

        private class SceneTicker : MonoBehaviour
        {
            public SceneContainer Scene;

            private void FixedUpdate() => Scene.FixedTick();
            private void LateUpdate() => Scene.LateTick();
            private void OnDestroy() => Scene.Dispose();
        }
    }

    /// <summary>
    /// The container of one GameObject, filled by its installers.
    /// </summary>
    public class ObjectContainer : Container<IObjectContainer>, IObjectContainer
    {
        /// <summary>
        /// Raised after base.Initialize, so every element of the object has been initialized and
        /// enabled.
        /// </summary>
        public event Action OnInitializedElement;

        public ISceneContainer Scene { get; }
        public GameObject GameObject { get; }

        public ObjectContainer(ISceneContainer p_scene, GameObject p_gameObject)
        {
            Scene = p_scene;
            GameObject = p_gameObject;
        }

        public override void Initialize()
        {
            base.Initialize();
            OnInitializedElement?.Invoke();
        }

        /// <summary>
        /// Used in GetElement's error message. Unity's null check also covers a destroyed
        /// GameObject.
        /// </summary>
        public override string ToString() => GameObject != null ? GameObject.name : base.ToString();
    }
}
