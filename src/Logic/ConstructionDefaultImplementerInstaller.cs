/*
 * Installs the default implementer logic on this object's container. It also gives subclasses a
 * check for whether any functional prefab in the construction's blueprint contains a given
 * installer type. The construction installer is required on the same GameObject, because the check
 * reads the blueprint from it.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    [RequireComponent(typeof(ConstructionObjectInstaller))]
    public class ConstructionDefaultImplementerInstaller : ObjectContainerInstaller
    {
        protected ConstructionObjectInstaller _constructionInstaller;

        public override void Install()
        {
            new ConstructionDefaultImplementerManager(Container);
        }

        /// <summary>
        /// Looks up the sibling installer on each call and walks every element of every stage. It
        /// returns true at the first element whose blueprint is functional and whose functional
        /// prefab has a T component on itself or a child. It returns false when there is no
        /// blueprint or no element matches.
        /// </summary>
        protected bool HasFunctionalElement<T>() where T : ObjectContainerInstaller
        {
            _constructionInstaller = GetComponent<ConstructionObjectInstaller>();
            if (_constructionInstaller.Blueprint == null)
            {
                return false;
            }

            for (int i = 0; i < _constructionInstaller.Blueprint.Stages.Count; i++)
            {
                var stage = _constructionInstaller.Blueprint.Stages[i];
                for (int ii = 0; ii < stage.Elements.Count; ii++)
                {
                    var stageElement = stage.Elements[ii];
                    if (stageElement.Blueprint != null && stageElement.Blueprint.IsFunctionalObject && stageElement.Blueprint.FunctionalPrefab.GetComponentInChildren<T>())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
