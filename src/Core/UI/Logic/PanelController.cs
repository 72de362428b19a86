using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using UnityEngine;

namespace ElleLia.Core.UI.Logic
{
    /// <summary>
    /// What a scheme hands to the panel controller it creates.
    /// </summary>
    public struct PanelControllerBaseData
    {
        public ISceneContainer SceneContainer;
        public PanelReferences PanelReferences;
        /// <summary>
        /// The scene's UI root, shared by all panels.
        /// </summary>
        public PanelReferences AdditionalPanelData;
    }

    /// <summary>
    /// A panel's logic. The UI scene manager calls OnStart once, OnUpdate every frame whether the panel is
    /// active or not, and OnDispose when the scene ends.
    /// </summary>
    public abstract class PanelController
    {
        protected PanelController(ref PanelControllerBaseData p_baseData)
        {
            SceneContainer = p_baseData.SceneContainer;
            PanelReferences = p_baseData.PanelReferences;
            AdditionalPanelData = p_baseData.AdditionalPanelData;
        }

        public ISceneContainer SceneContainer { get; }
        public PanelReferences PanelReferences { get; }
        public PanelReferences AdditionalPanelData { get; }
        public bool IsActive { get; private set; }

        public virtual void OnStart() { }

        public virtual void OnUpdate() { }

        public virtual void OnDispose() { }

        /// <summary>
        /// Shows the panel and counts it among the active panels.
        /// </summary>
        public virtual void ActivationLogic()
        {
            IsActive = true;
            PanelReferences.CanvasGroup.alpha = 1f;
        }

        public virtual void DeactivationLogic()
        {
            IsActive = false;
            PanelReferences.CanvasGroup.alpha = 0f;
        }

        protected static void SetCursorAvailability(bool p_available)
        {
            Cursor.visible = p_available;
            Cursor.lockState = p_available ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }
}
