using ElleLia.Core.UI.Logic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ElleLia.VF.Construction.Presentation
{
    /// <summary>
    /// Asset that creates the ConstructionUpgradePanelController and passes it the input that opens and closes it.
    /// </summary>
    [CreateAssetMenu(menuName = "UI/Gameplay/Construction/Construction Upgrade Panel Scheme")]
    public class ConstructionUpgradePanelSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField] private InputAction _openAction;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) =>
            new ConstructionUpgradePanelController(ref p_baseData, _openAction);
    }
}
