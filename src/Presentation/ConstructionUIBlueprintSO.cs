/*
 * Radial-menu entry asset holding a construction blueprint, which the blueprint controller reads
 * for costs, lock state and placing mode.
 */
using UnityEngine;
using ElleLia.VF.Construction.Data;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Construction/Radial Menu/Construction UI Blueprint")]
    public class ConstructionUIBlueprintSO : ConstructionUIElementSO
    {
        [SerializeField] private ConstructionBlueprintSO _blueprint;

        public ConstructionBlueprintSO Blueprint => _blueprint;
    }
}
