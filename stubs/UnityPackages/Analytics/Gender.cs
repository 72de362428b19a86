// Stand-in for Unity Analytics (UnityEngine.Analytics): only the Gender enum, which item prefab lookups take.
namespace UnityEngine.Analytics
{
    public enum Gender
    {
    }
}
