/*
 * A quest objective that counts how often one upgrade config is reported built by the scene
 * construction manager. While enabled, it listens to OnConstructionUpgradeBuilt, increments on
 * each match and publishes progress. It publishes completion once the target is reached. The
 * counter is saved and restored through the save register, and the objective text gets the
 * localized upgrade name with the progress clamped.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Construction.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Construction.Logic
{
    [NodeGroup("Construction")]
    public class ConstructionUpgradeQuestNode : QuestNode
    {
        [SerializeField]
        private LocalizedString _upgradeName;
        
        [SerializeField]
        private UpgradeConfigSO _upgradeConfig;

        [SerializeField]
        private int _amount = 1;

        private IConstructionSceneManager _constructionManager;
        private int _counter = 0;

        /// <summary>
        /// The manager must be resolved here, because OnEnabled and OnDisabled subscribe and
        /// unsubscribe on it.
        /// </summary>
        protected override void OnInitialize(IObjectContainer p_playerContainer)
        {
            _constructionManager = p_playerContainer.Scene.GetElement<IConstructionSceneManager>();
        }
        
        protected override void OnEnabled(IObjectContainer p_playerContainer)
        {
            _constructionManager.OnConstructionUpgradeBuilt += ConstructionBuildHandler;
        }

        protected override void OnDisabled(IObjectContainer p_playerContainer)
        {
            _constructionManager.OnConstructionUpgradeBuilt -= ConstructionBuildHandler;
        }

        /// <summary>
        /// Only zeroes the counter; unlike ConstructionQuestNode, there is no scan for upgrades
        /// already built.
        /// </summary>
        protected override void ResetData()
        {
            _counter = 0;
        }

        private void ConstructionBuildHandler(UpgradeConfigSO p_upgradeConfig)
        {
            if (p_upgradeConfig != _upgradeConfig)
            {
                return;
            }

            _counter++;
            
            PublishOnUpdate();
            
            // Uses >=, so matches past the target publish completion again while the counter keeps
            // rising.
            if (_counter >= _amount)
            {
                PublishOnProcess();
            }
        }

        /// <summary>
        /// The arguments are the upgrade name, the clamped progress and the target; for example, a
        /// target of 1 with the counter at 2 gives 1 and 1.
        /// </summary>
        protected override object[] GetLocalizedArgs() => new object[]
        {
            _upgradeName.GetLocalizedString(), 
            Mathf.Min(_amount, _counter), 
            _amount,
        };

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
