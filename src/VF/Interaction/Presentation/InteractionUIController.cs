/*
 * Listens to the player manager's selection changes and keeps at most one interaction panel
 * visible. On each change, the previous subcontroller is disabled and its panel hidden. Then the
 * subcontroller whose definition ID matches the new selection is found, initialized on first use,
 * shown, and set up with the current hit. The installer passes the panels and subcontrollers from
 * the inspector, and every subcontroller's panel is hidden at initialization.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Presentation
{
    /// <summary>
    /// Shows the panel of the subcontroller matching the selected interactable's definition.
    /// </summary>
    public class InteractionUIController : LogicManager<IObjectContainer>, IInitializeElement, IDisposeElement
    {
        private readonly UiElement[] _panels;
        private readonly IInteractionSubcontroller[] _subcontrollers;
        /// <summary>
        /// Tracks which subcontrollers have already received Initialize.
        /// </summary>
        private readonly HashSet<IInteractionSubcontroller> _initialized = new HashSet<IInteractionSubcontroller>();
        private IInteractionPlayerManager _playerInteraction;
        /// <summary>
        /// The subcontroller whose panel is currently shown, or null when no panel is shown.
        /// </summary>
        private IInteractionSubcontroller _current;

        public InteractionUIController(IObjectContainer p_container, UiElement[] p_panels, IInteractionSubcontroller[] p_subcontrollers) : base(p_container)
        {
            _panels = p_panels;
            _subcontrollers = p_subcontrollers;
        }

        public void InitializeElement()
        {
            _playerInteraction = Container.GetElement<IInteractionPlayerManager>(true);
            _playerInteraction.OnSelectionChanged += SelectionChangedHandler;
            foreach (IInteractionSubcontroller subcontroller in _subcontrollers)
            {
                // Panel indices come from the subcontrollers and must be valid indices into
                // _panels.
                _panels[subcontroller.InteractionUIPanelIndex].gameObject.SetActive(false);
            }
        }

        public void DisposeElement()
        {
            _playerInteraction.OnSelectionChanged -= SelectionChangedHandler;
        }

        private void SelectionChangedHandler()
        {
            if (_current != null)
            {
                _current.Disable();
                _panels[_current.InteractionUIPanelIndex].gameObject.SetActive(false);
            }

            IInteractableObjectManager interactable = _playerInteraction.SelectedInteractable;
            // The first subcontroller whose ID equals the definition's element ID is chosen. With
            // no match, no panel is shown.
            _current = interactable == null ? null : Array.Find(_subcontrollers, x => x.InteractionDefinitionID == interactable.InteractionDefinition.ElementID.Value);
            if (_current == null)
            {
                return;
            }

            UiElement panel = _panels[_current.InteractionUIPanelIndex];
            // HashSet.Add returns true only the first time, so Initialize runs once, before that
            // subcontroller's first Setup.
            if (_initialized.Add(_current))
            {
                _current.Initialize(panel, Container.Scene);
            }
            panel.gameObject.SetActive(true);
            // Setup runs after the panel is activated, on every selection or collider change,
            // including a new collider on the same interactable.
            _current.Setup(interactable, _playerInteraction.CurrentHit);
        }
    }

    /// <summary>
    /// Put on the player: the panels are indexed by the subcontrollers' InteractionUIPanelIndex.
    /// </summary>
    public class InteractionUIInstaller : ObjectContainerInstaller
    {
        [SerializeField] private UiElement[] _panels;
        /// <summary>
        /// SerializeReference lets the inspector store concrete objects implementing the interface
        /// in this array.
        /// </summary>
        [SerializeReference] private IInteractionSubcontroller[] _subcontrollers;

        public override void Install()
        {
            new InteractionUIController(Container, _panels, _subcontrollers);
        }
    }
}
