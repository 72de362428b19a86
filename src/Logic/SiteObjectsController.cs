/*
 * Shows a construction's site posts and decals only while the construction is in the Site state,
 * and re-aligns each post to the ground whenever they are shown.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Construction.Logic;

// ReSharper disable once CheckNamespace
namespace ElleLia.VF.Construction.Logic
{
    public class SiteObjectsController
    {
        private readonly ConstructionObjectManager _construction;
        private readonly ConstructionSitePost[] _posts;
        private readonly ConstructionSiteDecal[] _decals;

        #region Constructor

        public SiteObjectsController(IObjectContainer p_container, ConstructionObjectManager p_construction)
        {
            _construction = p_construction;
            // Posts and decals are collected once here; children added later are not tracked.
            _posts = p_container.GameObject.GetComponentsInChildren<ConstructionSitePost>();
            _decals = p_container.GameObject.GetComponentsInChildren<ConstructionSiteDecal>();
            // Every state change re-evaluates visibility, and the call after it sets the starting
            // visibility for the current state.
            _construction.OnStateChanged += _ =>
            {
                RefreshConstructionState();
            };
            RefreshConstructionState();
        }
        #endregion

        #region Private - Methods
        private void RefreshConstructionState()
        {
            if (_construction.State == ConstructionState.Site)
            {
                ToggleVisibility(true);
            }
            else
            {
                ToggleVisibility(false);
            }
        }
        private void ToggleVisibility(bool p_visibility)
        {
            foreach (var post in _posts)
            {
                post.gameObject.SetActive(p_visibility);
                // Posts are aligned only when being shown, so hidden posts keep their last
                // position.
                if (p_visibility)
                {
                    post.AlignToGround();
                }
            }

            foreach (var decal in _decals)
            {
                decal.gameObject.SetActive(p_visibility);
            }
        }
        #endregion
    }
}
