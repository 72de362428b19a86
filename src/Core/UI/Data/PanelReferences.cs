using UnityEngine;

namespace ElleLia.Core.UI.Data
{
    /// <summary>
    /// The root of a panel prefab: its canvas group and its elements.
    /// </summary>
    public class PanelReferences : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private UiElement[] _panelElements;

        public CanvasGroup CanvasGroup => _canvasGroup;
        public UiElement[] PanelElements => _panelElements;
    }
}
