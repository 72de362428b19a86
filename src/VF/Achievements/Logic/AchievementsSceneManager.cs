/*
 * Builds one controller per achievement scheme and passes the scene lifecycle on to all of them.
 * Initialization also registers each controller's save and load callbacks under its register ID.
 * Enabling and disabling attach and detach the controllers' events, and disposal unregisters and
 * then disposes each controller. The save scene manager is fetched during initialization and
 * reused at disposal, so InitializeElement must run before DisposeElement.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Achievements.Data;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Achievements.Logic
{
    /// <summary>
    /// Creates the scene's achievement controllers and runs them.
    /// </summary>
    public class AchievementsSceneManager : LogicManager<ISceneContainer>, IInitializeElement, ISwitchableElement, IDisposeElement
    {
        private readonly AchievementController[] _controllers;
        private ISaveSceneManager _saveSceneManager;

        public AchievementsSceneManager(ISceneContainer p_container, AchievementSchemeSO[] p_schemes) : base(p_container)
        {
            // Controllers keep the order of the schemes. An empty schemes array gives a manager
            // whose lifecycle calls do nothing.
            _controllers = new AchievementController[p_schemes.Length];
            for (int i = 0; i < p_schemes.Length; i++)
            {
                _controllers[i] = p_schemes[i].CreateController(p_container);
            }
        }

        public void InitializeElement()
        {
            _saveSceneManager = Container.GetElement<ISaveSceneManager>();
            foreach (AchievementController controller in _controllers)
            {
                controller.Initialize();
                _saveSceneManager.SubscribeRegister(controller.GetSaveRegisterID(), controller.Save, controller.Load);
            }
        }

        public void EnableElement()
        {
            foreach (AchievementController controller in _controllers)
            {
                controller.AttachEvents();
            }
        }

        public void DisableElement()
        {
            foreach (AchievementController controller in _controllers)
            {
                controller.DetachEvents();
            }
        }

        public void DisposeElement()
        {
            foreach (AchievementController controller in _controllers)
            {
                // Unsubscribes with the same register ID and method groups used when subscribing,
                // before the controller is disposed.
                _saveSceneManager.UnsubscribeRegister(controller.GetSaveRegisterID(), controller.Save, controller.Load);
                controller.Dispose();
            }
        }
    }
}
