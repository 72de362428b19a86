// Stand-in for the Unity engine (UnityEngine): Terrain as a plain heightmap; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }

        // Height at the world position's x and z, relative to the terrain's own y (as Unity returns it).
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 p = transform.position;
            return terrainData is null ? 0f : terrainData.SampleLocal(worldPosition.x - p.x, worldPosition.z - p.z);
        }
    }

    public sealed class TerrainData : Object
    {
        private int _heightmapResolution = 33;
        private float[,] _heights = new float[33, 33];
        private Vector3 _size = new Vector3(1000f, 600f, 1000f);

        public int heightmapResolution
        {
            set
            {
                _heightmapResolution = Math.Max(2, value);
                _heights = new float[_heightmapResolution, _heightmapResolution];
            }
        }

        public Vector3 size
        {
            get => _size;
            set => _size = value;
        }

        public Vector3 heightmapScale => new Vector3(_size.x / (_heightmapResolution - 1), _size.y, _size.z / (_heightmapResolution - 1));

        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            Vector3 cell = heightmapScale;
            float lx = x * _size.x;
            float lz = y * _size.z;
            float dx = SampleLocal(lx - cell.x, lz) - SampleLocal(lx + cell.x, lz);
            float dz = SampleLocal(lx, lz - cell.z) - SampleLocal(lx, lz + cell.z);
            return new Vector3(dx / (2f * cell.x), 1f, dz / (2f * cell.z)).normalized;
        }

        // Bilinear height in world units at a position relative to the terrain's corner (clamped to the terrain).
        internal float SampleLocal(float x, float z)
        {
            int last = _heightmapResolution - 1;
            float gx = Mathf.Clamp(_size.x > 0f ? x / _size.x : 0f, 0f, 1f) * last;
            float gz = Mathf.Clamp(_size.z > 0f ? z / _size.z : 0f, 0f, 1f) * last;
            int x0 = Math.Min((int)gx, last - 1);
            int z0 = Math.Min((int)gz, last - 1);
            float fx = gx - x0;
            float fz = gz - z0;
            float h0 = _heights[z0, x0] + (_heights[z0, x0 + 1] - _heights[z0, x0]) * fx;
            float h1 = _heights[z0 + 1, x0] + (_heights[z0 + 1, x0 + 1] - _heights[z0 + 1, x0]) * fx;
            return (h0 + (h1 - h0) * fz) * _size.y;
        }
    }
}
