// Stand-in for the Unity engine (UnityEngine): colliders, raycasts, trigger messages and layer masks; no dynamics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        private static readonly Dictionary<(int, int), (Collider a, Collider b)> _touching = new Dictionary<(int, int), (Collider, Collider)>();

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Ray ray = new Ray(origin, direction);
            if (ray.direction == Vector3.zero)
            {
                return false;
            }
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide ||
                               (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c._gameObject.layer)) == 0 || (c.isTrigger && !hitTriggers))
                {
                    continue;
                }
                if (c.RaycastWorld(ray, maxDistance, out RaycastHit hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Overlapping pairs (at least one trigger, at least one Rigidbody) get OnTriggerEnter / Stay / Exit.
        internal static void SimulateTriggers()
        {
            List<Collider> live = LiveColliders();
            Dictionary<(int, int), (Collider a, Collider b)> now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    Rigidbody ra = a.attachedRigidbody;
                    Rigidbody rb = b.attachedRigidbody;
                    if ((ra is null && rb is null) || (ra is not null && ReferenceEquals(ra, rb)))
                    {
                        continue;
                    }
                    if (a.Overlaps(b) && b.Overlaps(a))
                    {
                        int ia = a.GetInstanceID();
                        int ib = b.GetInstanceID();
                        now[(Math.Min(ia, ib), Math.Max(ia, ib))] = (a, b);
                    }
                }
            }
            foreach (KeyValuePair<(int, int), (Collider a, Collider b)> pair in now)
            {
                Messages.Kind kind = _touching.ContainsKey(pair.Key) ? Messages.Kind.OnTriggerStay : Messages.Kind.OnTriggerEnter;
                SendPair(kind, pair.Value.a, pair.Value.b);
            }
            foreach (KeyValuePair<(int, int), (Collider a, Collider b)> pair in _touching)
            {
                if (!now.ContainsKey(pair.Key) && pair.Value.a.IsLive && pair.Value.b.IsLive)
                {
                    SendPair(Messages.Kind.OnTriggerExit, pair.Value.a, pair.Value.b);
                }
            }
            _touching.Clear();
            foreach (KeyValuePair<(int, int), (Collider a, Collider b)> pair in now)
            {
                _touching[pair.Key] = pair.Value;
            }
        }

        internal static void ResetState()
        {
            _touching.Clear();
            queriesHitTriggers = true;
        }

        // Slab test of a ray against an axis-aligned box; face is 2 * axis (+1 for the positive side) of the entry face.
        internal static bool RaySlab(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float enter, out float exit, out int face)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            face = -1;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(direction[i]) < 1e-12f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i];
                float t2 = (max[i] - origin[i]) / direction[i];
                int entryFace = 2 * i;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    entryFace++;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    face = entryFace;
                }
                exit = MathF.Min(exit, t2);
                if (enter > exit)
                {
                    return false;
                }
            }
            return exit >= 0f;
        }

        private static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in EngineLoop.LiveObjects(false))
            {
                if (o is Collider c && c.enabled)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        private static void SendPair(Messages.Kind kind, Collider a, Collider b)
        {
            Send(kind, a, b);
            Send(kind, b, a);
        }

        // Sends to the collider's GameObject and, if different, to the GameObject of its Rigidbody.
        private static void Send(Messages.Kind kind, Collider self, Collider other)
        {
            GameObject go = self._gameObject;
            Rigidbody body = self.attachedRigidbody;
            foreach (GameObject target in body is null || ReferenceEquals(body._gameObject, go) ? new[] { go } : new[] { go, body._gameObject })
            {
                foreach (Component c in target._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed && target.activeInHierarchy)
                    {
                        Messages.Send(mb, kind, other);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity also has an Ignore value. With only these two values, a query can leave triggers out
    /// only when queriesHitTriggers is set to false.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Collide
    }

    /// <summary>
    /// Unity also defines Interpolate and Extrapolate; only None exists here.
    /// </summary>
    public enum RigidbodyInterpolation
    {
        None
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] _defaultNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        private static string[] _names = (string[])_defaultNames.Clone();

        [SerializeField]
        private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // stand-in only: sets the project's layer names (index = layer number), as the project settings would.
        public static void SetLayerNames(params string[] names)
        {
            // The built-in names are not kept: a layer missing from names becomes null, so
            // NameToLayer("Default") gives -1 unless "Default" is passed again at index 0. Unity's
            // built-in layers cannot be renamed.
            _names = new string[32];
            Array.Copy(names, _names, Math.Min(names.Length, 32));
        }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => _gameObject.GetComponentInParent<Rigidbody>(true);
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal bool IsLive => enabled && !_destroyed && _gameObject.activeInHierarchy;

        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal virtual bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            return false;
        }

        internal virtual bool Overlaps(Collider other) => bounds.Intersects(other.bounds);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 h = size * 0.5f;
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                    b.Encapsulate(transform.TransformPoint(center + corner));
                }
                return b;
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Vector3 h = size * 0.5f;
            return transform.TransformPoint(Vector3.Min(Vector3.Max(local, center - h), center + h));
        }

        // Two boxes touch unless an axis separates them: the separating-axis test of two oriented boxes. Cross axes
        // of edges parallel within rounding are left out, as the face axes test them, and a contact of less than
        // 0.1 mm, within float rounding, counts as apart, so that boxes apart at one heading stay apart turned alike.
        internal override bool Overlaps(Collider other)
        {
            if (other is not BoxCollider box)
            {
                return base.Overlaps(other);
            }
            Vector3[] a = HalfAxes();
            Vector3[] b = box.HalfAxes();
            Vector3 between = box.transform.TransformPoint(box.center) - transform.TransformPoint(center);
            List<Vector3> axes = a.Concat(b).ToList();
            foreach (Vector3 u in a)
            {
                foreach (Vector3 v in b)
                {
                    Vector3 cross = Vector3.Cross(u, v);
                    if (cross.sqrMagnitude > 1e-6f * u.sqrMagnitude * v.sqrMagnitude)
                    {
                        axes.Add(cross);
                    }
                }
            }
            foreach (Vector3 axis in axes.Where(x => x.sqrMagnitude > 0f).Select(x => x / x.magnitude))
            {
                float reach = a.Concat(b).Sum(x => MathF.Abs(Vector3.Dot(x, axis)));
                if (MathF.Abs(Vector3.Dot(between, axis)) > reach - 1e-4f)
                {
                    return false;
                }
            }
            return true;
        }

        // The box's three half edges in world space, from its center to the middle of a face.
        private Vector3[] HalfAxes()
        {
            Vector3 middle = transform.TransformPoint(center);
            Vector3 h = size * 0.5f;
            return new[]
            {
                transform.TransformPoint(center + new Vector3(h.x, 0f, 0f)) - middle,
                transform.TransformPoint(center + new Vector3(0f, h.y, 0f)) - middle,
                transform.TransformPoint(center + new Vector3(0f, 0f, h.z)) - middle
            };
        }

        // The ray is taken into the box's space, where the box is axis-aligned; distances stay world distances.
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformVector(ray.direction);
            Vector3 h = size * 0.5f;
            if (!Physics.RaySlab(origin, direction, center - h, center + h, out float enter, out _, out int face) || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[face / 2] = face % 2 == 0 ? -1f : 1f;
            hit = new RaycastHit
            {
                point = ray.GetPoint(enter),
                normal = (transform.rotation * normal).normalized,
                distance = enter,
                collider = this
            };
            return true;
        }
    }

    // There are no meshes: treated as a box (a unit cube under the transform unless center/size are set).
    public class MeshCollider : BoxCollider
    {
    }

    public class TerrainCollider : Collider
    {
        private TerrainData _terrainData;

        public TerrainData terrainData
        {
            // In Unity the collider's terrainData is its own setting. Here an unset value falls
            // back to the data of a Terrain component on the same object.
            get => _terrainData ?? GetComponent<Terrain>()?.terrainData;
            set => _terrainData = value;
        }

        public override Bounds bounds
        {
            get
            {
                TerrainData data = terrainData;
                Vector3 size = data is null ? Vector3.zero : data.size;
                return new Bounds(transform.position + size * 0.5f, size);
            }
        }

        // Marches along the ray in steps of a quarter heightmap cell and refines the first downward crossing.
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            TerrainData data = terrainData;
            if (data is null)
            {
                return false;
            }
            Vector3 position = transform.position;
            Vector3 size = data.size;
            Vector3 lo = position - new Vector3(0f, 0.001f, 0f);
            Vector3 hi = position + size + new Vector3(0f, 0.001f, 0f);
            if (!Physics.RaySlab(ray.origin, ray.direction, lo, hi, out float enter, out float exit, out _))
            {
                return false;
            }
            float t0 = MathF.Max(enter, 0f);
            float t1 = MathF.Min(exit, maxDistance);
            Vector3 cell = data.heightmapScale;
            // Unity intersects the heightfield's triangles exactly. Here the hit is found by
            // sampling, so a bump narrower than one step can be passed over. For example, a
            // heightmap scale of 2 by 2 gives a step of 0.5, and the 24 halvings then narrow the
            // crossing to about 0.5 / 2^24 along the ray.
            float step = MathF.Max(MathF.Min(cell.x, cell.z) * 0.25f, 1e-3f);
            bool above = Above(ray.GetPoint(t0), data, position);
            for (float t = t0; t < t1;)
            {
                float next = MathF.Min(t + step, t1);
                bool nextAbove = Above(ray.GetPoint(next), data, position);
                if (above && !nextAbove)
                {
                    float a = t;
                    float b = next;
                    for (int i = 0; i < 24; i++)
                    {
                        float m = (a + b) * 0.5f;
                        if (Above(ray.GetPoint(m), data, position))
                        {
                            a = m;
                        }
                        else
                        {
                            b = m;
                        }
                    }
                    Vector3 point = ray.GetPoint(b);
                    Vector3 local = point - position;
                    hit = new RaycastHit
                    {
                        point = point,
                        normal = data.GetInterpolatedNormal(local.x / size.x, local.z / size.z),
                        distance = b,
                        collider = this
                    };
                    return true;
                }
                above = nextAbove;
                t = next;
            }
            return false;
        }

        // The terrain overlaps a collider whose bounds reach below the highest terrain point under it.
        internal override bool Overlaps(Collider other)
        {
            TerrainData data = terrainData;
            Bounds b = other.bounds;
            if (data is null || !bounds.Intersects(b))
            {
                return false;
            }
            Vector3 position = transform.position;
            float highest = float.NegativeInfinity;
            for (int i = 0; i <= 4; i++)
            {
                for (int j = 0; j <= 4; j++)
                {
                    // Unity tests the other collider's real shape against the heightfield. Here
                    // only a 5 by 5 grid of points across that collider's axis-aligned bounds is
                    // sampled. A rotated box therefore counts as its whole bounds, and a peak
                    // between samples under a wide box is missed.
                    Vector3 p = new Vector3(Mathf.Lerp(b.min.x, b.max.x, i / 4f), 0f, Mathf.Lerp(b.min.z, b.max.z, j / 4f));
                    highest = MathF.Max(highest, data.SampleLocal(p.x - position.x, p.z - position.z));
                }
            }
            return b.min.y <= position.y + highest;
        }

        private static bool Above(Vector3 p, TerrainData data, Vector3 position) =>
            p.y - position.y > data.SampleLocal(p.x - position.x, p.z - position.z);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
    }
}
