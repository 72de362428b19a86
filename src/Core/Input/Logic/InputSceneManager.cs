/*
 * Owns the scene's GameplayInputLayout. It builds the layout from the injected config, advances
 * the hold-based construct-mode toggle on each late tick, and disposes every input in
 * DisposeElement.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Input.Data;

namespace ElleLia.Core.Input.Logic
{
    public interface IInputSceneManager
    {
        GameplayInputLayout GameplayInputLayout { get; }
    }

    public class InputSceneManager : LogicManager<ISceneContainer>, IInputSceneManager, ILateTickElement, IDisposeElement
    {
        public GameplayInputLayout GameplayInputLayout { get; }

        public InputSceneManager(ISceneContainer p_container, InputSceneConfigSO p_config) : base(p_container)
        {
            GameplayInputLayout = new GameplayInputLayout(p_config);
        }

        /// <summary>
        /// Only the hold input needs per-frame updates; the other inputs are not ticked here.
        /// </summary>
        public void LateTickElement() => GameplayInputLayout.ToggleConstructMode.Tick();

        public void DisposeElement() => GameplayInputLayout.Dispose();
    }
}
