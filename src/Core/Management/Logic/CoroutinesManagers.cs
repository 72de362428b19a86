/*
 * Lets objects that are not MonoBehaviours start Unity coroutines. Each manager creates its own
 * GameObject carrying an empty runner component and starts coroutines on it. Destroying that
 * GameObject in DisposeElement stops every coroutine running on it. The project variant marks its
 * runner DontDestroyOnLoad so its coroutines survive scene loads; the scene variant's runner stays
 * in the scene that was active when it was created.
 */
using System.Collections;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Management.Logic
{
    public interface ICoroutinesSceneManager
    {
        Coroutine StartCoroutine(IEnumerator p_routine, object p_owner);
    }

    public interface ICoroutinesProjectManager
    {
        Coroutine StartCoroutine(IEnumerator p_routine, object p_owner);
    }

    /// <summary>
    /// Runs coroutines for plain objects on a hidden MonoBehaviour that lives as long as the container.
    /// </summary>
    public abstract class CoroutinesManager<TContainer> : LogicManager<TContainer>, IDisposeElement
        where TContainer : IContainer<IContainerElement<TContainer>>
    {
        private readonly CoroutineRunner _runner;

        protected CoroutinesManager(TContainer p_container) : base(p_container)
        {
            // Created after base registration; the new GameObject is placed in the currently
            // active scene.
            _runner = new GameObject("Coroutines").AddComponent<CoroutineRunner>();
        }

        protected GameObject RunnerObject => _runner.gameObject;

        public Coroutine StartCoroutine(IEnumerator p_routine, object p_owner) => _runner.StartCoroutine(p_routine);

        public void DisposeElement() => Object.Destroy(_runner.gameObject);

        /// <summary>
        /// Has no members and exists only to host coroutines. Being private, it cannot be
        /// referenced by type outside this class.
        /// </summary>
        private class CoroutineRunner : MonoBehaviour
        {
        }
    }

    public class CoroutinesSceneManager : CoroutinesManager<ISceneContainer>, ICoroutinesSceneManager
    {
        public CoroutinesSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }
    }

    public class CoroutinesProjectManager : CoroutinesManager<IProjectContainer>, ICoroutinesProjectManager
    {
        public CoroutinesProjectManager(IProjectContainer p_container) : base(p_container)
        {
            Object.DontDestroyOnLoad(RunnerObject);
        }
    }
}
