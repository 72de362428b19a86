/*
 * A quest logic node that, when executed, looks up the scene's construction manager and removes
 * the serialized blueprint from its locked set.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    public class ConstructionBlueprintUnlockLogicNode: LogicNode
    {
        /// <summary>
        /// Assigned in the inspector and passed unchanged to the scene manager.
        /// </summary>
        [SerializeField]
        private ConstructionBlueprintSO _blueprint;
        
        protected override void OnExecute(IObjectContainer p_playerContainer)
        {
            IConstructionSceneManager constructionSceneManager = p_playerContainer.Scene.GetElement<IConstructionSceneManager>(true);
            constructionSceneManager.RemoveBlueprintFromLocked(_blueprint);
        }
    }
}
