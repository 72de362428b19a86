/*
 * A quest objective that completes once a set number of constructions from one blueprint are
 * built. While enabled, it listens to the scene construction manager's built event and counts
 * matches. It publishes progress on each match and completion once the count reaches the target.
 * If configured, it also counts constructions already standing in the scene on enable and on
 * reset. The counter is kept through the save register.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    [NodeGroup("Construction")]
    public class ConstructionQuestNode : QuestNode
    {
        /// <summary>
        /// Key into the "Quests" localization table for the objective's format string.
        /// </summary>
        private static readonly string _key = "construction";
        
        [SerializeField]
        private ConstructionBlueprintSO _blueprint;

        [SerializeField]
        private int _amount = 1;

        [SerializeField]
        private bool _checkConstructionOnScene;

        private IConstructionSceneManager _constructionManager;
        private int _counter = 0;

        /// <summary>
        /// The manager must be resolved here, because OnEnabled and CheckConstructionsOnScene
        /// dereference it.
        /// </summary>
        protected override void OnInitialize(IObjectContainer p_playerContainer)
        {
            _constructionManager = p_playerContainer.Scene.GetElement<IConstructionSceneManager>();
        }
        
        protected override void OnEnabled(IObjectContainer p_playerContainer)
        {
            _constructionManager.OnConstructionBuilt += ConstructionBuildHandler;
            
            // The scene is scanned after subscribing, so existing constructions are counted
            // through the same handler as new ones.
            CheckConstructionsOnScene();
        }

        protected override void OnDisabled(IObjectContainer p_playerContainer)
        {
            _constructionManager.OnConstructionBuilt -= ConstructionBuildHandler;
        }

        protected override void ResetData()
        {
            _counter = 0;
            
            // After zeroing, constructions already built in the scene are counted again when the
            // option is on.
            CheckConstructionsOnScene();
        }

        private void ConstructionBuildHandler(IConstruction p_construction)
        {
            if (p_construction.Blueprint != _blueprint)
            {
                return;
            }

            _counter++;
            
            PublishOnUpdate();
            
            // Uses >=, so every build past the target publishes completion again while the counter
            // keeps climbing; that is why the objective text clamps the count.
            if (_counter >= _amount)
            {
                PublishOnProcess();
            }
        }

        private void CheckConstructionsOnScene()
        {
            // Skipped when the inspector option is off or when the inherited _isLoaded flag is
            // set.
            if (!_checkConstructionOnScene || _isLoaded)
            {
                return;
            }
            
            // Queries by the blueprint's construction type; constructions of the same type but a
            // different blueprint are then rejected in ConstructionBuildHandler.
            IConstruction[] constructions = _constructionManager.GetAll(_blueprint.ConstructionType);

            // GetAll returns null both for an unknown type and for a type with no registered
            // constructions.
            if (constructions == null || constructions.Length == 0)
            {
                return;
            }

            foreach (IConstruction construction in constructions)
            {
                if (construction.State == ConstructionState.Built)
                {
                    ConstructionBuildHandler(construction);
                }
            }
        }

        /// <summary>
        /// Format arguments are the blueprint name, the clamped progress and the target; for
        /// example, 3 built against a target of 2 shows 2 of 2.
        /// </summary>
        public override string GetObjectiveText() => string.Format(LocalizationManager.GetLocalizedText("Quests", _key),
            _blueprint.Name, Mathf.Min(_amount, _counter), _amount);

        protected override string SaveRegisterGuid() => "b3178da7-9fbf-4b16-89ef-90e10b95af71";

        protected override void OnSave(ISaveRegisterController p_register)
        {
            // The counter is stored under key 0u and read back from the same key in OnLoad.
            p_register.SetValue(0u, _counter);
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
            _counter = p_register.GetValue<int>(0u);
        }
    }
}
