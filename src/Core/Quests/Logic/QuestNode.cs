using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.Core.Quests.Logic
{
    /// <summary>
    /// A step of a quest: a QuestNode waits for its objective, a LogicNode acts at once.
    /// </summary>
    public abstract class Node : ScriptableObject
    {
    }

    public abstract class LogicNode : Node
    {
        public void Execute(IObjectContainer p_playerContainer) => OnExecute(p_playerContainer);

        protected abstract void OnExecute(IObjectContainer p_playerContainer);
    }

    /// <summary>
    /// An objective. PublishOnUpdate tells the quest its progress changed, PublishOnProcess that it is done.
    /// </summary>
    public abstract class QuestNode : Node
    {
        [SerializeField] private LocalizedString _objectiveText;

        /// <summary>
        /// Set once the node's progress was read from a save.
        /// </summary>
        protected bool _isLoaded;

        public event Action OnUpdated;
        public event Action OnProcessed;

        public void Initialize(IObjectContainer p_playerContainer) => OnInitialize(p_playerContainer);
        public void Enable(IObjectContainer p_playerContainer) => OnEnabled(p_playerContainer);
        public void Disable(IObjectContainer p_playerContainer) => OnDisabled(p_playerContainer);
        public string GetSaveKey(int p_index) => $"{SaveRegisterGuid()}:{p_index}";
        public void Save(ISaveRegisterController p_register) => OnSave(p_register);

        public void Load(ILoadRegisterController p_register)
        {
            _isLoaded = true;
            OnLoad(p_register);
        }

        public virtual string GetObjectiveText() => string.Format(_objectiveText.GetLocalizedString(), GetLocalizedArgs());

        protected virtual object[] GetLocalizedArgs() => Array.Empty<object>();

        protected abstract void OnInitialize(IObjectContainer p_playerContainer);
        protected abstract void OnEnabled(IObjectContainer p_playerContainer);
        protected abstract void OnDisabled(IObjectContainer p_playerContainer);
        protected abstract void ResetData();
        protected abstract string SaveRegisterGuid();
        protected abstract void OnSave(ISaveRegisterController p_register);
        protected abstract void OnLoad(ILoadRegisterController p_register);

        protected void PublishOnUpdate() => OnUpdated?.Invoke();
        protected void PublishOnProcess() => OnProcessed?.Invoke();
    }
}
