using ElleLia.Core.UI.Logic;
using UnityEngine;

namespace ElleLia.Core.UI.Presentation
{
    /// <summary>
    /// Creates the HUD and its subpanels, which get the HUD's base data; their own panel prefabs are not used.
    /// </summary>
    [CreateAssetMenu(menuName = "UI/Gameplay/HUD/HUD Panel Controller Scheme")]
    public class HUDPanelControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField] private PanelControllerSchemeSO[] _subpanelSchemes;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
        {
            PanelController[] subpanels = new PanelController[_subpanelSchemes.Length];
            for (int i = 0; i < subpanels.Length; i++)
            {
                subpanels[i] = _subpanelSchemes[i].CreatePanelController(ref p_baseData);
            }
            return new HUDPanelController(ref p_baseData, subpanels);
        }
    }
}
