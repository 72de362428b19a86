// Stand-in for Unity's navigation (UnityEngine.AI): no nav mesh is baked; sampling answers the point itself.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The stand-in's nav mesh covers everything, so the nearest point is the source itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        [SerializeField] private Vector3 _size = Vector3.one;
        [SerializeField] private Vector3 _center;

        public Vector3 size
        {
            get => _size;
            set => _size = value;
        }

        public Vector3 center
        {
            get => _center;
            set => _center = value;
        }
    }

    /// <summary>The older NavMeshComponents surface, which lived in this namespace.</summary>
    public class NavMeshSurface : Behaviour
    {
    }
}
