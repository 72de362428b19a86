/*
 * Shows a list of upgrade rows for the construction site the player has selected and drives that
 * list from gameplay input. Opening builds one row per visible upgrade and subscribes to scroll
 * and submit. Closing unsubscribes, disposes the rows and destroys every cloned row object. Scroll
 * and submit send pointer enter and exit calls and button clicks to the row at _hoveredRow, so
 * rows react as they would to the mouse.
 */
using System.Collections.Generic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.LargeResources.Data;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    /// <summary>
    /// Lists the upgrades of the site the player looks at as ConstructionUpgradeUiController rows. Its input opens and
    /// closes it; while it is open, scrolling moves the pointer over the rows and submit clicks the row under it.
    /// </summary>
    public class ConstructionUpgradePanelController : PanelController
    {
        /// <summary>
        /// Subscribed and enabled in OnStart and kept listening while the panel is hidden, so it
        /// can open the panel.
        /// </summary>
        private readonly InputAction _openAction;
        private readonly List<ConstructionUpgradeUiController> _rows = new List<ConstructionUpgradeUiController>();
        private IInputSceneManager _inputSceneManager;
        private IInteractionPlayerManager _playerInteraction;
        private UiElement _rowsParent;
        /// <summary>
        /// Index into _rows of the row that has the simulated hover; it has meaning only while
        /// _rows is not empty.
        /// </summary>
        private int _hoveredRow;

        public ConstructionUpgradePanelController(ref PanelControllerBaseData p_baseData, InputAction p_openAction) : base(ref p_baseData)
        {
            _openAction = p_openAction;
        }

        public override void OnStart()
        {
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            _playerInteraction = SceneContainer.Project.Player.GetElement<IInteractionPlayerManager>(true);
            // The first panel element is the parent that row prefabs are cloned under.
            _rowsParent = PanelReferences.PanelElements[0];
            _openAction.performed += OpenActionHandler;
            _openAction.Enable();
        }

        public override void OnDispose()
        {
            // Stops the toggle from reaching this panel after the scene ends.
            _openAction.performed -= OpenActionHandler;
        }

        private void OpenActionHandler(InputAction.CallbackContext p_context)
        {
            // While the panel is open, the action always closes it, whatever is selected.
            if (IsActive)
            {
                Close();
            }
            else if (_playerInteraction.SelectedInteractable is IConstructionSite l_site)
            {
                // Reached only when the selected interactable is an IConstructionSite; any other
                // selection, or none, leaves the panel closed.
                Open(l_site);
            }
        }

        private void Open(IConstructionSite p_site)
        {
            LargeResourcesDatabaseSO l_largeResources = SceneContainer.Project.Databases.GetElement<LargeResourcesDatabaseSO>(true);
            IConstructionSceneManager l_sceneManager = SceneContainer.GetElement<IConstructionSceneManager>(true);
            foreach (ConstructionStageElement l_element in p_site.GetUpgradesElements())
            {
                // Cloned and activated under the rows parent. A row that ends up hidden stays
                // there until Close destroys every clone.
                ConstructionUpgradeUiController l_row = _rowsParent.AddRuntimeElement().GetComponent<ConstructionUpgradeUiController>();
                l_row.Initialize(l_element, l_largeResources, l_sceneManager);
                // A locked upgrade hides its row, so it takes no place among the rows.
                if (l_row.gameObject.activeSelf)
                {
                    _rows.Add(l_row);
                }
            }

            // Subscribed only while the panel is open, so scroll and submit do nothing while it is
            // closed.
            _inputSceneManager.GameplayInputLayout.MouseScroll.OnPerformed += ScrollHandler;
            _inputSceneManager.GameplayInputLayout.ConstructionPanelNavigation.OnPerformed += SubmitHandler;
            ActivationLogic();
            // Hover restarts at the top row on every open, because the last close cleared _rows.
            _hoveredRow = 0;
            if (_rows.Count > 0)
            {
                // A null event data is passed to mark the row as if a pointer had entered it.
                _rows[0].OnPointerEnter(null);
            }
        }

        private void Close()
        {
            _inputSceneManager.GameplayInputLayout.MouseScroll.OnPerformed -= ScrollHandler;
            _inputSceneManager.GameplayInputLayout.ConstructionPanelNavigation.OnPerformed -= SubmitHandler;
            foreach (ConstructionUpgradeUiController l_row in _rows)
            {
                l_row.Dispose();
            }
            // _rows holds only visible rows, while DestroyAllRuntimeElements removes every clone,
            // hidden ones included.
            _rows.Clear();
            _rowsParent.DestroyAllRuntimeElements();
            DeactivationLogic();
        }

        private void ScrollHandler(float p_value)
        {
            // A positive scroll moves up one row; zero or negative moves down. Example: on row 0
            // of 3, scrolling up gives -1 and is ignored, and scrolling down hovers row 1.
            int l_row = p_value > 0 ? _hoveredRow - 1 : _hoveredRow + 1;
            // There is no wrap-around. With an empty list both targets are out of range, so _rows
            // is never indexed.
            if (l_row < 0 || l_row >= _rows.Count)
            {
                return;
            }

            // Exit on the old row comes before enter on the new one, so only one row shows hover
            // at a time.
            _rows[_hoveredRow].OnPointerExit(null);
            _hoveredRow = l_row;
            _rows[_hoveredRow].OnPointerEnter(null);
        }

        private void SubmitHandler()
        {
            // With no visible upgrades there is no row to click, and _rows[_hoveredRow] would be
            // out of range.
            if (_rows.Count == 0)
            {
                return;
            }

            // As a pointer would: a row that takes no input (a built upgrade) is not clicked.
            Button l_button = _rows[_hoveredRow].GetComponentInChildren<Button>();
            if (l_button.IsInteractable())
            {
                l_button.onClick.Invoke();
            }
        }
    }
}
