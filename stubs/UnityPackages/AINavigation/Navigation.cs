// Stand-in for Unity's AI Navigation package (Unity.AI.Navigation): surfaces and links keep their settings; nothing is baked.
using UnityEngine;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : Behaviour
    {
    }

    public class NavMeshLink : Behaviour
    {
        [SerializeField] private Vector3 _startPoint = new Vector3(0f, 0f, -2.5f);
        [SerializeField] private Vector3 _endPoint = new Vector3(0f, 0f, 2.5f);

        /// <summary>Local to the link's transform.</summary>
        public Vector3 startPoint
        {
            get => _startPoint;
            set => _startPoint = value;
        }

        /// <summary>Local to the link's transform.</summary>
        public Vector3 endPoint
        {
            get => _endPoint;
            set => _endPoint = value;
        }
    }
}
