/*
 * Defines the base class for managers that belong to a scene, project or object container. Also
 * declares optional per-phase interfaces a manager can implement, as InputSceneManager does for
 * late tick and dispose.
 */
using ElleLia.Core.Architecture.Data;

namespace ElleLia.Core.Architecture.Logic
{
    public interface ILogicManager<out TContainer> : IContainerElement<TContainer>
    {
    }

    /// <summary>
    /// A container element that registers itself in its container when created.
    /// </summary>
    public abstract class LogicManager<TContainer> : ILogicManager<TContainer>
        where TContainer : IContainer<IContainerElement<TContainer>>
    {
        public TContainer Container { get; }

        protected LogicManager(TContainer p_container)
        {
            Container = p_container;
            // This runs before the derived constructor body. Fields assigned there, such as
            // InputSceneManager's GameplayInputLayout or CoroutinesManager's runner, are still
            // unset when the container receives the element. Field initializers have already run.
            p_container.AddElement(this);
        }
    }

    public interface IInitializeElement
    {
        void InitializeElement();
    }

    public interface ISwitchableElement
    {
        void EnableElement();
        void DisableElement();
    }

    public interface IFixedTickElement
    {
        void FixedTickElement();
    }

    public interface ILateTickElement
    {
        void LateTickElement();
    }

    public interface IDisposeElement
    {
        void DisposeElement();
    }
}
