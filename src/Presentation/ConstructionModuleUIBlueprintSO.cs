/*
 * Radial-menu entry asset that links to a stage element blueprint, on top of the shared entry data
 * from its base class.
 */
using UnityEngine;
using ElleLia.VF.Construction.Data;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Construction/Radial Menu/Construction Module UI Blueprint")]
    public class ConstructionModuleUIBlueprintSO : ConstructionUIElementSO
    {
        [SerializeField] private StageElementBlueprintSO _blueprint;

        public StageElementBlueprintSO Blueprint => _blueprint;

        /// <summary>
        /// Returns true only when a blueprint is assigned and it is not modular; with no blueprint
        /// it returns false.
        /// </summary>
        private bool ShowError()
        {
            if (_blueprint == null)
                return false;

            return !_blueprint.IsModular;
        }
    }
}
