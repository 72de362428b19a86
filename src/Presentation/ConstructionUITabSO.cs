/*
 * Radial-menu entry that acts as a tab, carrying an exit-tab flag and a related group; both
 * backing fields are public as well as serialized.
 */
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Construction/Radial Menu/Tab")]
    public class ConstructionUITabSO : ConstructionUIElementSO, IConstructionUITab
    {
        [SerializeField]
        public bool _exitTab;
        [SerializeField]
        public ConstructionUIGroupSO _relatedGroup;

        public bool ExitTab => _exitTab;
        public ConstructionUIGroupSO RelatedGroup => _relatedGroup;
    }
}
