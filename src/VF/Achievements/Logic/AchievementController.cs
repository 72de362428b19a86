using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Achievements.Data;
using UnityEngine;

namespace ElleLia.VF.Achievements.Logic
{
    public readonly struct AchievementControllerArgs
    {
        public AchievementControllerArgs(ISceneContainer p_container, AchievementSchemeSO p_scheme)
        {
            Container = p_container;
            Scheme = p_scheme;
        }

        public ISceneContainer Container { get; }
        public AchievementSchemeSO Scheme { get; }
    }

    /// <summary>
    /// Watches one achievement's condition; the achievements manager drives its lifecycle and its save register.
    /// The store platform is not rebuilt: an unlock is recorded here and printed.
    /// </summary>
    public abstract class AchievementController
    {
        private readonly AchievementSchemeSO _scheme;
        private bool _isUnlocked;

        protected AchievementController(AchievementControllerArgs p_args)
        {
            Container = p_args.Container;
            _scheme = p_args.Scheme;
        }

        public ISceneContainer Container { get; }

        public abstract void Initialize();
        public abstract void AttachEvents();
        public abstract void DetachEvents();
        public abstract void Dispose();
        public abstract string GetSaveRegisterID();
        public abstract void Save(ISaveRegisterController p_register);
        public abstract void Load(ILoadRegisterController p_register);

        /// <summary>
        /// Records the unlock and shows it; later calls do nothing.
        /// </summary>
        protected void Unlock()
        {
            if (_isUnlocked)
            {
                return;
            }
            _isUnlocked = true;
            Debug.Log($"[Achievement] Unlocked: {_scheme.DisplayName}");
        }
    }
}
