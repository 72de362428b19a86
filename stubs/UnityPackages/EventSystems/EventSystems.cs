// Stand-in for Unity's event system (UnityEngine.EventSystems): the pointer handler interfaces; the host calls them.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>Carries no data: no caller reads any.</summary>
    public class PointerEventData
    {
    }
}
