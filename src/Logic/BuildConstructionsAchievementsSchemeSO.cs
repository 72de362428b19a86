/*
 * Scriptable asset, created from the Schemes/Constructions menu, that holds the required
 * blueprints set in the inspector. It passes them to a new BuildConstructionsAchievementController
 * when the base scheme asks for a controller.
 */
using ElleLia.VF.Achievements.Data;
using ElleLia.VF.Achievements.Logic;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    [CreateAssetMenu(menuName = "Schemes/Constructions/Build Constructions Achievement")]
    public class BuildConstructionsAchievementsSchemeSO : AchievementSchemeSO
    {
        [SerializeField] private ConstructionBlueprintSO[] _constructionBlueprints;

        protected override AchievementController OnCreateController(AchievementControllerArgs p_args)
        {
            return new BuildConstructionsAchievementController(p_args, _constructionBlueprints);
        }
    }
}
