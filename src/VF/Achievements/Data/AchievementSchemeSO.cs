/*
 * An achievement asset holds a localized name and builds the controller that watches its
 * condition. CreateController packs the scene container and this asset into the arguments each
 * subclass's OnCreateController receives.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Achievements.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Achievements.Data
{
    /// <summary>
    /// An achievement's asset: its name and the controller that watches its condition.
    /// </summary>
    public abstract class AchievementSchemeSO : ScriptableObject
    {
        [SerializeField] private LocalizedString _displayName;

        /// <summary>
        /// Resolves the localized string again on each read, so the text follows the current
        /// locale.
        /// </summary>
        public string DisplayName => _displayName.GetLocalizedString();

        public AchievementController CreateController(ISceneContainer p_container) =>
            OnCreateController(new AchievementControllerArgs(p_container, this));

        protected abstract AchievementController OnCreateController(AchievementControllerArgs p_args);
    }
}
