using ElleLia.Core.UI.Data;
using UnityEngine;

namespace ElleLia.Core.UI.Logic
{
    /// <summary>
    /// A panel's asset: the prefab the UI scene manager instantiates and the controller it gets.
    /// </summary>
    public abstract class PanelControllerSchemeSO : ScriptableObject
    {
        [SerializeField] private PanelReferences _panelPrefab;

        public PanelReferences PanelPrefab => _panelPrefab;

        public abstract PanelController CreatePanelController(ref PanelControllerBaseData p_baseData);
    }
}
