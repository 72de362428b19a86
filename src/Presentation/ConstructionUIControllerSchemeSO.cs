/*
 * Inspector asset that holds the construction panel's UI data, save reference, sound events and
 * ignored item schemes. On each CreatePanelController call it passes them, with the base panel
 * data, to a new ConstructionUIController.
 */
using UnityEngine;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.Core.Save.Data;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Construction/Construction UI Controller Scheme")]
    public class ConstructionUIControllerSchemeSO: PanelControllerSchemeSO
    {
        [SerializeField] private ConstructionUIData _constructionUiData;
        [SerializeField] private SaveContainerElementRefSO _saveRef;
        [SerializeField] private ConstructionUISFXCollection _sfxCollection;
        [SerializeField] private ItemSchemeSO[] _ignoredItemSchemes;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
        {
            return new ConstructionUIController(ref p_baseData, _constructionUiData, _saveRef, _sfxCollection, _ignoredItemSchemes);
        }
    }
}
