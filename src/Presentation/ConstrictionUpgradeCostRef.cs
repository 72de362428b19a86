/*
 * Exposes two serialized UI references, an icon image and a TextMeshPro amount text, read-only
 * through properties.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace ElleLia.VF.Construction.Presentation
{
    internal class ConstrictionUpgradeCostRef : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _amount;

        public Image Icon => _icon;
        public TextMeshProUGUI Amount => _amount;
    }
}
