using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Save.Logic;
using UnityEngine;

namespace ElleLia.Core.Quests.Logic
{
    /// <summary>
    /// Runs the scene's quest, a list of nodes, in order: logic nodes are executed, a quest node is
    /// initialized and enabled and its objective shown until it publishes its process. Saves the
    /// current node and each quest node's progress.
    /// </summary>
    public class QuestSceneManager : LogicManager<ISceneContainer>, ISwitchableElement, IDisposeElement
    {
        private const string SAVE_KEY = "quest";

        private readonly Node[] _quest;
        private ISaveSceneManager _saveSceneManager;
        private QuestNode _current;
        private int _index = -1;

        public QuestSceneManager(ISceneContainer p_container, Node[] p_quest) : base(p_container)
        {
            _quest = p_quest;
        }

        private IObjectContainer Player => Container.Project.Player;

        public void EnableElement()
        {
            _saveSceneManager = Container.GetElement<ISaveSceneManager>();
            for (int i = 0; i < _quest.Length; i++)
            {
                if (_quest[i] is QuestNode node)
                {
                    _saveSceneManager.SubscribeRegister(node.GetSaveKey(i), node.Save, node.Load);
                }
            }
            _saveSceneManager.SubscribeRegister(SAVE_KEY, Save, Load);
            StartNext();
        }

        public void DisableElement() => StopCurrent();

        public void DisposeElement()
        {
            _saveSceneManager.UnsubscribeRegister(SAVE_KEY, Save, Load);
            for (int i = 0; i < _quest.Length; i++)
            {
                if (_quest[i] is QuestNode node)
                {
                    _saveSceneManager.UnsubscribeRegister(node.GetSaveKey(i), node.Save, node.Load);
                }
            }
        }

        private void StartNext()
        {
            while (++_index < _quest.Length && _quest[_index] is LogicNode logicNode)
            {
                logicNode.Execute(Player);
            }

            if (_index >= _quest.Length)
            {
                Debug.Log("[Quest] Completed");
                return;
            }

            _current = (QuestNode)_quest[_index];
            _current.OnUpdated += ShowObjective;
            _current.OnProcessed += ProcessedHandler;
            _current.Initialize(Player);
            ShowObjective();
            _current.Enable(Player);
        }

        private void StopCurrent()
        {
            if (_current == null)
            {
                return;
            }
            _current.OnUpdated -= ShowObjective;
            _current.OnProcessed -= ProcessedHandler;
            _current.Disable(Player);
            _current = null;
        }

        /// <summary>
        /// May run while the node is still counting; the node's later publishes are no longer heard.
        /// </summary>
        private void ProcessedHandler()
        {
            StopCurrent();
            StartNext();
        }

        private void ShowObjective() => Debug.Log($"[Quest] {_current.GetObjectiveText()}");

        private void Save(ISaveRegisterController p_register) => p_register.SetValue(0u, _index);

        /// <summary>
        /// Restarts at the saved node, running again the logic nodes before it. The nodes' registers are
        /// subscribed first, so the node is already loaded when it is enabled.
        /// </summary>
        private void Load(ILoadRegisterController p_register)
        {
            StopCurrent();
            _index = p_register.GetValue<int>(0u) - 1;
            for (int i = 0; i <= _index; i++)
            {
                (_quest[i] as LogicNode)?.Execute(Player);
            }
            StartNext();
        }
    }
}
