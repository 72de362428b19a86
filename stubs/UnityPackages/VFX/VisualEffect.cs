// Stand-in for Unity's Visual Effect Graph (UnityEngine.VFX): a component that plays nothing.
namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
    }
}
