/*
 * Forwards each lifecycle call to its child panels in array order, so driving the HUD drives them
 * as well. The UI scene manager's list holds only the panels its schemes return. The children are
 * therefore never passed to OnUpdate or OnDispose by that manager, and are not returned by
 * GetPanel or GetActivePanels.
 */
using ElleLia.Core.UI.Logic;

namespace ElleLia.Core.UI.Presentation
{
    /// <summary>
    /// The always-open heads-up panel; its subpanels share its references and follow its lifecycle.
    /// </summary>
    public class HUDPanelController : PanelController
    {
        private readonly PanelController[] _subpanels;

        public HUDPanelController(ref PanelControllerBaseData p_baseData, PanelController[] p_subpanels) : base(ref p_baseData)
        {
            _subpanels = p_subpanels;
        }

        /// <summary>
        /// There is no base call, since PanelController.OnStart is empty, so only the children do
        /// work here.
        /// </summary>
        public override void OnStart()
        {
            foreach (PanelController subpanel in _subpanels)
            {
                subpanel.OnStart();
            }
        }

        public override void OnUpdate()
        {
            foreach (PanelController subpanel in _subpanels)
            {
                subpanel.OnUpdate();
            }
        }

        public override void ActivationLogic()
        {
            // The HUD's canvas group is shown first. The children were built from the same base
            // data and share its PanelReferences, so each then sets that same alpha again.
            base.ActivationLogic();
            foreach (PanelController subpanel in _subpanels)
            {
                subpanel.ActivationLogic();
            }
        }

        public override void DeactivationLogic()
        {
            // Hides the HUD's canvas group and clears IsActive before each child does the same to
            // itself.
            base.DeactivationLogic();
            foreach (PanelController subpanel in _subpanels)
            {
                subpanel.DeactivationLogic();
            }
        }

        public override void OnDispose()
        {
            foreach (PanelController subpanel in _subpanels)
            {
                subpanel.OnDispose();
            }
        }
    }
}
