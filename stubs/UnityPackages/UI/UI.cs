// Stand-in for Unity's UI package (UnityEngine.UI): components keep their values; nothing is drawn or laid out.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        /// <summary>Sprites have no size here, so there is nothing to resize to.</summary>
        public void SetNativeSize()
        {
        }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => _onClick ??= new ButtonClickedEvent();
        }

        /// <summary>As a Selectable: it takes input while no CanvasGroup above it is made not interactable.</summary>
        public bool IsInteractable() => GetComponentsInParent<CanvasGroup>().All(x => x.interactable);
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class LayoutElement : MonoBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out in the stand-in, so this does nothing.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
