/*
 * Asset-menu scheme that builds a ConstructionInfoUiController and passes the base panel data
 * through by reference.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Logic;
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/HUD/Construction Info UI Controller Scheme")]
    public class ConstructionInfoUiControllerScheme : PanelControllerSchemeSO
    {
        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) => 
            new ConstructionInfoUiController(ref p_baseData);
    }
}
