/*
 * Keeps a foundation construction in contact with the terrain while it is being placed, and later
 * enables its navigation pieces. Each placing tick either snaps an instant-build object onto the
 * terrain height and slope or, for other blueprints, shifts it vertically so its top-to-bottom
 * band reaches the terrain under its sample points, with player height input gathered in _offsetY;
 * it then records whether the ground fits. GetBuildConditions reports that result. Nav surfaces,
 * links and obstacles are disabled in the constructor and are only enabled by SetupNavMesh and
 * SetupObstacles.
 */
using ElleLia.Core.Extensions;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Terrain.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Utility;
using JetBrains.Annotations;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;

namespace ElleLia.VF.Construction.Logic
{
    internal class FoundationController
    {
        private readonly LinkReference[] _linkReferences;
        private readonly FoundationReferences _foundationReferences;
        private readonly NavMeshObstacle[] _obstacles;
        private readonly UnityEngine.AI.NavMeshSurface[] _surfaces;
        private readonly Unity.AI.Navigation.NavMeshSurface[] _aiSurfaces;
        private readonly IObjectContainer _container;
        private readonly ConstructionSceneConfigSO _sceneConfig;
        private readonly ConstructionObjectManager _construction;
        private readonly ITerrainSceneManager _terrainSceneManager;
        private readonly IConstructionPlayerManager _constructionPlayerManager;
        /// <summary>
        /// Vertical shift collected from player height input between ticks; used and reset to 0 on
        /// each CalculateAndApplyOffset.
        /// </summary>
        private float _offsetY;
        /// <summary>
        /// Result of the latest ground check, reported by GetBuildConditions as IN_GROUND.
        /// </summary>
        private bool _matchGroundCondition;

        #region Constructor

        public FoundationController(IObjectContainer p_container, ConstructionObjectManager p_construction)
        {
            _container = p_container;
            _construction = p_construction;
            _sceneConfig = p_container.Scene.GetElement<ConstructionSceneManager>().Config;
            _foundationReferences = _container.GameObject.GetComponentInChildren<FoundationReferences>();
            _linkReferences = _container.GameObject.GetComponentsInChildren<LinkReference>();
            _surfaces = _container.GameObject.GetComponentsInChildren<UnityEngine.AI.NavMeshSurface>();
            _aiSurfaces = _container.GameObject.GetComponentsInChildren<Unity.AI.Navigation.NavMeshSurface>();
            _obstacles = _container.GameObject.GetComponentsInChildren<NavMeshObstacle>();
            _terrainSceneManager = _container.Scene.GetElement<ITerrainSceneManager>();
            // Height input is hooked only if a player already exists when this controller is
            // built.
            if (_container.Scene.Project.Player != null)
            {
                _constructionPlayerManager = _container.Scene.Project.Player.GetElement<IConstructionPlayerManager>();
                _constructionPlayerManager.OnChangeConstructionHeight += ChangeConstructionHeightHandler;
            }
            // Navigation pieces stay off while the object is being placed and are switched on
            // later by SetupNavMesh and SetupObstacles.
            foreach (var surface in _surfaces)
            { surface.enabled = false; }
            foreach (var surface in _aiSurfaces)
            { surface.enabled = false; }
            foreach (var linkReference in _linkReferences)
            { linkReference.NavMeshLink.enabled = false; }
            foreach (var obstacle in _obstacles)
            { obstacle.enabled = false; }
            // Instant-build objects follow the terrain and ignore player height input from the
            // start.
            if (_construction.Blueprint.InstantConstruction)
            {
                DisableChangingHeight();
            }
        }

        public void Dispose()
        {
            if (_constructionPlayerManager != null)
            { _constructionPlayerManager.OnChangeConstructionHeight -= ChangeConstructionHeightHandler; }
        }

        #endregion

        #region Public - Methods
        public void TickPlacing()
        {
            if (_construction.Blueprint.InstantConstruction)
            {
                AlignToTerrain();
                return;
            }
            if (_foundationReferences != null)
            { CalculateAndApplyOffset(); }
            CheckInGroundCondition();
        }

        public ConstructionBuildCondition GetBuildConditions()
        {
            if (_matchGroundCondition)
            { return ConstructionBuildCondition.IN_GROUND; }
            return ConstructionBuildCondition.NONE;
        }

        /// <summary>
        /// Also used from the constructor; removing a handler that is no longer subscribed leaves
        /// the event unchanged.
        /// </summary>
        public void DisableChangingHeight()
        {
            if (_constructionPlayerManager != null)
            { _constructionPlayerManager.OnChangeConstructionHeight -= ChangeConstructionHeightHandler; }
        }

        public void SetupObstacles()
        {
            foreach (var obstacle in _obstacles)
            {
                if (obstacle == null)
                { continue; }
                obstacle.enabled = true;
            }
        }
        public void SetupNavMesh()
        {
            foreach (var surface in _surfaces)
            { surface.enabled = true; }
            foreach (var surface in _aiSurfaces)
            {
                surface.enabled = true;
            }
            foreach (var linkReference in _linkReferences)
            {
                var navLink = linkReference.NavMeshLink;
                // True when the start point is the higher end; the higher end becomes the ray
                // origin and the lower end is the one re-placed.
                bool bottom = navLink.startPoint.y > navLink.endPoint.y;
                if (bottom)
                {
                    navLink.SampleStartPoint(0.25f);
                }
                else
                {
                    navLink.SampleEndPoint(0.25f);
                }
                var start = linkReference.transform.TransformPoint(navLink.startPoint);
                var end = linkReference.transform.TransformPoint(navLink.endPoint);
                var origin = bottom ? start : end;
                // Points from the higher endpoint toward the lower one.
                var direction = (bottom ? end : start) - origin;
                // Casts from the higher end toward the lower one through any distance and checks
                // the terrain layer only; on a miss the link endpoints are left as they are.
                if (Physics.Raycast(origin, direction.normalized, out var hit, Mathf.Infinity, LayerMask.GetMask("Terrain")))
                {
                    // The terrain hit is accepted only if a NavMesh position lies within 2 units
                    // of it; the lower endpoint is then moved there, converted back to the link's
                    // local space.
                    if (NavMesh.SamplePosition(hit.point, out NavMeshHit navHit, 2, NavMesh.AllAreas))
                    {
                        if (bottom)
                        {
                            navLink.endPoint = linkReference.transform.InverseTransformPoint(navHit.position);
                        }
                        else
                        {
                            navLink.startPoint = linkReference.transform.InverseTransformPoint(navHit.position);
                        }
                    }
                }
                // Horizontal span between the endpoints as they were before the raycast
                // adjustment, with height ignored, used to size the link's obstacle.
                var distance = Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z));
                linkReference.FitObstacle(distance);
                navLink.enabled = true;
            }
        }

        #endregion
        #region Private - Methods
        private void AlignToTerrain()
        {
            var tempPos = _container.GameObject.transform.position;
            // Terrain.SampleHeight is relative to the terrain's own position, so the terrain's y
            // is added to get a world height.
            var height = _terrainSceneManager.MainTerrain.SampleHeight(tempPos) + _terrainSceneManager.MainTerrain.transform.position.y;
            _container.GameObject.transform.position = new Vector3(tempPos.x, height, tempPos.z);
            // Casts from 2 units above the snapped position down 5 units against the terrain
            // layer; on a miss, rotation and _matchGroundCondition keep their previous values.
            if (Physics.Raycast(_container.GameObject.transform.position + Vector3.up * 2, Vector3.down,
                    out var hit, 5f, LayerMask.GetMask("Terrain")))
            {
                var normal = hit.normal;
                var clampedNormal = MathUtils.ClampAngle(normal, Vector3.up, _sceneConfig.MaxInstantConstructionsTiltAngle, float.NaN);
                // Ground fits only when clamping to the maximum tilt leaves the normal exactly
                // unchanged, that is, the slope is within the limit.
                _matchGroundCondition = normal == clampedNormal;
                // Tilts the up axis onto the clamped normal while taking the forward direction
                // from the object's current right axis, so its heading is mostly kept.
                var quaternion = Quaternion.LookRotation(Vector3.Cross(_container.GameObject.transform.right, clampedNormal), clampedNormal);
                if (!_construction.Blueprint.IgnoreAlignToNormal)
                {
                    _container.GameObject.transform.rotation = quaternion;
                }
            }
        }
        /// <summary>
        /// Shifts the object the least needed so the terrain under the sample points overlaps its
        /// band. Example: terrain heights 10 to 12, top at 9.5 with no pending offset gives 9.5
        /// &lt; 10, so the offset becomes 0.5; bottom 8.5 + 0.5 = 9 is not above 12, so the object
        /// rises 0.5.
        /// </summary>
        private void CalculateAndApplyOffset()
        {
            var data = GetMaxMinTerrainHeight(_foundationReferences);
            var minHeight = data.x;
            var maxHeight = data.y;

            var topHeight = _foundationReferences.GetTopHeight();
            topHeight += _offsetY;
            if (topHeight < minHeight)
            {
                // Top below the lowest ground: raise by the gap.
                _offsetY += minHeight - topHeight;
            }

            var bottomHeight = _foundationReferences.GetBottomHeight();
            bottomHeight += _offsetY;
            if (bottomHeight > maxHeight)
            {
                // Bottom above the highest ground: lower by the gap; this runs after the raise, so
                // it wins when both apply.
                _offsetY -= bottomHeight - maxHeight;
            }

            var tempPos = _container.GameObject.transform.position;
            tempPos.y += _offsetY;
            _container.GameObject.transform.position = tempPos;
            // The offset is used once per tick, so height input only affects the tick after it
            // arrives.
            _offsetY = 0;
        }
        private void CheckInGroundCondition()
        {
            var points = _foundationReferences.GetWorldSpaceSamplePoints();
            var bottomHeight = _foundationReferences.GetBottomHeight();
            var topHeight = _foundationReferences.GetTopHeight();
            // Starts true and is cleared if any sample's terrain height falls outside the
            // bottom-to-top band; with no sample points the check passes.
            _matchGroundCondition = true;
            for (var i = 0; i < points.Length; i++)
            {
                var height = _terrainSceneManager.MainTerrain.SampleHeight(points[i]);
                height += _terrainSceneManager.MainTerrain.transform.position.y;
                if (height > topHeight || height < bottomHeight)
                {
                    _matchGroundCondition = false;
                }
            }
        }
        private Vector2 GetMaxMinTerrainHeight(FoundationReferences p_foundation)
        {
            var points = p_foundation.GetWorldSpaceSamplePoints();
            // Starts as (max, min) so the first sample replaces both; with no points the result
            // stays (float.MaxValue, float.MinValue).
            var result = new Vector2(float.MaxValue, float.MinValue);
            for (var index = 0; index < points.Length; index++)
            {
                var height = _terrainSceneManager.MainTerrain.SampleHeight(points[index]);
                height += _terrainSceneManager.MainTerrain.transform.position.y;
                result.x = Mathf.Min(height, result.x);
                result.y = Mathf.Max(height, result.y);
            }
            return result;
        }
        private Vector3 GetClosestPointBelowGround(Vector3[] p_points)
        {
            var result = p_points[0];
            var minDistance = float.MaxValue;
            foreach (var point in p_points)
            {
                if (NavMesh.SamplePosition(point, out NavMeshHit hit, 1, NavMesh.AllAreas))
                {
                    var distance = Mathf.Abs(point.y - hit.position.y);
                    if (distance < minDistance)
                    {
                        if (point.y < hit.position.y)
                        {
                            result = hit.position;
                            minDistance = distance;
                        }
                    }
                }
            }
            return result;
        }
        private void ChangeConstructionHeightHandler(float p_value)
        {
            // Scales raw input down a thousandfold: a value of 120 moves the object 0.12 units on
            // the next tick.
            _offsetY += p_value * 1e-3f;
        }
        #endregion
    }
}
