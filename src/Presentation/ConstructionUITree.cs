/*
 * Scene component exposing one inspector-set group asset as the menu's main group.
 */
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    public class ConstructionUITree : MonoBehaviour
    {
        [SerializeField] private ConstructionUIGroupSO _mainGroup;
        public ConstructionUIGroupSO MainGroup => _mainGroup;
    }
}
