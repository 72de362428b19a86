/*
 * Holds the references and colours for one construction resource row: an icon, a frame with
 * delivered and not-delivered sprites, name and amount texts, and four number colours. It has no
 * behaviour, so whatever fills the row picks the sprite and colour to use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Data
{
    public class ConstructionResourceElement : MonoBehaviour
    {
        public Color StandardNumberColor;
        public Color InsufficientNumberColor;
        public Color SufficientNumberColor;
        public Color EqualNumberColor;
        
        public Image Icon;
        public Image Frame;
        public Sprite NotDeliveredFrame;
        public Sprite DeliveredFrame;
        public TextMeshProUGUI ResourceName;
        public TextMeshProUGUI ResourceAmounts;
    }
}
