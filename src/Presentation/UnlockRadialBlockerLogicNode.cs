/*
 * Logic node that, when executed, gets the construction panel from the scene's UI manager and
 * unlocks each blocker definition listed in the inspector, in array order.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Notification.Logic;
using ElleLia.VF.Construction.Logic;
using AK.Wwise;
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    public class UnlockRadialBlockerLogicNode : LogicNode
    {
        [SerializeField] private ConstructionMenuBlockerDefinitionSO[] _blockersToUnlock;

        protected override void OnExecute(IObjectContainer p_playerContainer)
        {
            ConstructionUIController constructionUIController = p_playerContainer.Scene.GetElement<IUiSceneManager>(true).GetPanel<ConstructionUIController>();
            // With an empty array no blocker is unlocked.
            foreach (var definition in _blockersToUnlock)
            {
                constructionUIController.UnlockBlocker(definition);
            }
        }
    }
}
