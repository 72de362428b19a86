/*
 * Drives a radial construction menu: an activation input picks a root group and opens the panel,
 * and each frame the mouse angle around the panel centre selects one slice of the current group,
 * highlighting it and filling in its name and description. Submitting a tab moves into its related
 * group or backs out through a stack of previous groups, while submitting any other element passes
 * it to menu controllers found by reflection in OnStart. OnStart must run before the panel opens,
 * because the availability checks and click handling rely on those controllers. The set of
 * unlocked blockers is stored and restored by ID through the save register.
 */
#region USINGS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.Core.UI.Presentation;
using ElleLia.Helpers;
using ElleLia.Utility;
using ElleLia.VF.Compass;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Inventory;
using ElleLia.VF.Items.Inventory.Equipment;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Tutorial.Notes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

#endregion

namespace ElleLia.VF.Construction.Presentation
{
	public partial class ConstructionUIController : PanelController
	{
		#region EVENTS

		public event Action OnOpened;

		/// <summary>
		/// Subscribers are asked in subscription order by GetConstructionGroup, and the first
		/// non-null group becomes the root group when the menu opens.
		/// </summary>
		public event Func<IConstructionUIGroup> OnGetConstructionGroup;

		#endregion EVENTS

		#region PROPERTIES

		public ConstructionUIData UIData => _uiData;

		#endregion

		#region MAIN METHODS

		/// <summary>
		/// Clears both events so subscribers are no longer referenced once the panel is disposed.
		/// </summary>
		public override void OnDispose()
		{
			_saveSceneManager.UnsubscribeRegister(_saveRef, Save, Load);
			_playerMovement.CanRotateCamera -= CanRotateCamera;
			OnGetConstructionGroup = null;
			OnOpened = null;
		}

		#endregion METHODS

		#region BLOCK SWAY AND ROTATE

		/// <summary>
		/// Hooked into the player's CanSway and CanRotateCamera checks while the menu is open, so
		/// sway and camera rotation stop whenever IsActive is set.
		/// </summary>
		private bool BlockSwayAndRotation()
		{
			return !IsActive;
		}

		#endregion

		#region OPEN AND CLOSE

		private void OpenPanel(IConstructionUIGroup p_rootGroup, bool p_blockMovement)
		{
			// Opening needs the HUD to be active, and a second open is ignored until ClosePanel
			// resets _opened.
			if (_opened || !_hudController.IsActive) return;
			_blockMovement = p_blockMovement;
			if (_blockMovement) _playerMovement.ToggleFreeze(true);
			_blockCameraRotation = true;
			_playerMovement.Reset();
			_playerMovement.CanSway += BlockSwayAndRotation;
			_playerMovement.CanRotateCamera += BlockSwayAndRotation;

			// The root GUID lets the exit tab and the cancel handler tell when to close the panel
			// instead of popping back to a previous group.
			_rootGroupGuid = p_rootGroup.GUID;
			SetGroup(p_rootGroup);
			// SetGroup has just pushed whatever group was current before opening, and clearing the
			// stack discards it, so navigation history starts empty at the root.
			_previousRadialGroup.Clear();

			SetCursorAvailability(true);
			PanelReferences.CanvasGroup.DOKill();
			PanelReferences.CanvasGroup.DOFade(1, 0.35f).Play();
			// Removing each handler before adding it keeps exactly one subscription even if the
			// panel is opened repeatedly.
			_inputSceneManager.GameplayInputLayout.ConstructionPanelNavigation.OnPerformed -= HandleRadialSubmitClick;
			_inputSceneManager.GameplayInputLayout.ConstructionPanelNavigation.OnPerformed += HandleRadialSubmitClick;
			_inputSceneManager.GameplayInputLayout.ConstructionPanelCancel.OnPerformed -= HandleRadialCancelClick;
			_inputSceneManager.GameplayInputLayout.ConstructionPanelCancel.OnPerformed += HandleRadialCancelClick;
			_opened = true;
			OnOpened?.Invoke();
		}

		private void ClosePanel()
		{
			if (!_opened) return;
			// Movement is unfrozen only if OpenPanel froze it, so a menu opened without blocking
			// movement leaves other freezes alone.
			if (_blockMovement)
			{
				_playerMovement.ToggleFreeze(false);
				_blockMovement = false;
			}

			_playerMovement.CanSway -= BlockSwayAndRotation;
			_playerMovement.CanRotateCamera -= BlockSwayAndRotation;
			_blockCameraRotation = false;
			List<PanelController> l_panels = _uiSceneManager.GetActivePanels();
			// The cursor is hidden only when the HUD is the sole active panel, so any other open
			// panel keeps it visible.
			if (l_panels.Count == 1 && l_panels[0] is HUDPanelController) SetCursorAvailability(false);

			PanelReferences.CanvasGroup.DOKill();
			PanelReferences.CanvasGroup.DOFade(0, 0.2f).Play();
			_inputSceneManager.GameplayInputLayout.ConstructionPanelNavigation.OnPerformed -= HandleRadialSubmitClick;
			_inputSceneManager.GameplayInputLayout.ConstructionPanelCancel.OnPerformed -= HandleRadialCancelClick;
			DeactivationLogic();
			_blockCameraRotation = false;
			_opened = false;
		}

		#endregion OPEN AND CLOSE

		#region LOGIC METHODS

		public override void OnStart()
		{
			_radialPointer.localEulerAngles = new Vector3(0f, 0f, 0f);

			_playerMovement.CanRotateCamera += CanRotateCamera;

			// Every concrete type implementing IConstructionRadialMenuController in any loaded
			// assembly is created through its parameterless constructor. The list keeps reflection
			// order, and that order decides which controller gets the first chance to describe or
			// handle an element.
			_radialMenuControllers = new List<IConstructionRadialMenuController>();
			_uiSceneManager = SceneContainer.GetElement<IUiSceneManager>();
			Type[] l_menuTypes = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(s => s.GetTypes())
				.Where(p => typeof(IConstructionRadialMenuController).IsAssignableFrom(p) &&
				            p.IsInterface == false && p.IsAbstract == false).ToArray();

			foreach (Type l_type in l_menuTypes)
			{
				var l_menuController = (IConstructionRadialMenuController)Activator.CreateInstance(l_type);
				l_menuController.Initialize(SceneContainer, ClosePanel, _ignoredItemSchemes);
				_radialMenuControllers.Add(l_menuController);
			}

			_hudController = SceneContainer.GetElement<IUiSceneManager>().GetPanel<HUDPanelController>();
		}

		public override void ActivationLogic()
		{
			base.ActivationLogic();
			// The panel starts invisible and closed, and OpenPanel fades it in later.
			PanelReferences.CanvasGroup.alpha = 0;
			_opened = false;
		}

		#endregion LOGIC METHODS

		#region RADIAL MENU METHODS

		private void SetRadialMenu()
		{
			// No menu opens while it is already open, while the player is placing a blueprint, or
			// during an interaction.
			if (_opened || _playerConstruction.InPlacingMode || _playerInteraction.CurrentInteraction != null) return;
			if (_playerInteraction.SelectedInteractable is IConstructionSite l_constructionInteractable)
			{
				ConstructionStageElement l_element = l_constructionInteractable.GetElementFromHit(_playerInteraction.CurrentHit);
				// Looking at a modular element of a construction site opens that module's group
				// with movement frozen. Execution then falls through, but the _opened guard in
				// OpenPanel turns the later calls into no-ops once this one has succeeded.
				if (l_element != null && l_element.Blueprint.IsModular)
				{
					ModuleGroup l_moduleGroup = _uiData.ModuleGroups.FirstOrDefault(x => x.Module == l_element.Blueprint.ModuleType);
					if (l_moduleGroup.UiGroup == null)
					{
						Debug.LogError($"Ui Group for module: {l_moduleGroup.Module} is null in the radial menu!");
						return;
					}

					OpenPanel(l_moduleGroup.UiGroup, true);
				}
			}

			// Fallback order: first the group supplied by an OnGetConstructionGroup subscriber,
			// then the default construction group.
			IConstructionUIGroup l_constructionGroup = GetConstructionGroup();
			if (l_constructionGroup != null) OpenPanel(l_constructionGroup, false);
			else OpenPanel(_uiData.ConstructionRadialMenuGroup, false);
		}

		private void CloseRadialMenu()
		{
			if (_opened) ClosePanel();
		}

		private IConstructionUIGroup GetConstructionGroup()
		{
			if (OnGetConstructionGroup == null) return null;
			// Each subscriber is invoked separately, because invoking the multicast delegate
			// directly would return only the last subscriber's result.
			foreach (var l_del in OnGetConstructionGroup.GetInvocationList())
			{
				IConstructionUIGroup l_currentGroup = (IConstructionUIGroup)l_del.DynamicInvoke();
				if (l_currentGroup != null) return l_currentGroup;
			}

			return null;
		}

		public override void OnUpdate()
		{
			if (_opened == false) return;
			_mousePos = _inputSceneManager.GameplayInputLayout.MousePosition.Value;
			// The angle is measured from the panel's canvas group position to the mouse, and it
			// both rotates the pointer and selects the slice.
			_angle = MathUtils.GetAngleFromVectorFloat(_mousePos - (Vector2)AdditionalPanelData.CanvasGroup.transform.position);
			_radialPointer.localEulerAngles = new Vector3(_radialPointer.localEulerAngles.x,
				_radialPointer.localEulerAngles.y, _angle);
			MarkUiElementImage();
			// Any second active panel closes the menu.
			if (_uiSceneManager != null && _uiSceneManager.GetActivePanels().Count > 1) ClosePanel();
		}

		public void UnlockBlocker(ConstructionMenuBlockerDefinitionSO p_blocker)
		{
			_unlockedBlockers.Add(p_blocker);
		}

		/// <summary>
		/// Going back passes false so the group popped from the stack is not pushed again.
		/// Resetting the index to -1 makes MarkUiElementImage treat the next slice as new and skip
		/// restoring a stale highlighted slot.
		/// </summary>
		private void SetGroup(IConstructionUIGroup p_group, bool p_setCurrentGroupAsPrevious = true)
		{
			if (p_setCurrentGroupAsPrevious) _previousRadialGroup.Push(_currentRadialGroup);
			_radialElementIndex = -1;
			_currentRadialGroup = p_group;
			SetPool();
		}

		private void MarkUiElementImage()
		{
			IConstructionUIElement[] l_elements = _currentRadialGroup.Elements;
			float l_step = 360f / l_elements.Length;
			float l_offset = l_step / 2f;
			// The angle is made relative to the down direction and shifted back by half a slice,
			// so the slice is centred on the direction rather than starting at it. With 4
			// elements, step is 90 and offset 45. A relative angle of 10 gives (10-45+360)%360 =
			// 325, 325/90 = 3, and reversing gives 4-1-3 = 0, so element 0 sits on the down
			// direction. A relative angle of 140 gives 95/90 = 1, reversed to 2.
			int l_index = (int)Mathf.Clamp((_angle - MathUtils.GetAngleFromVectorFloat(Vector3.down) - l_offset + 360f) % 360f / l_step, 0, l_elements.Length - 1);
			l_index = Mathf.Abs(l_index - l_elements.Length + 1);
			// Sound and tweens fire only when the hovered slice changes.
			if (_radialElementIndex == l_index) return;

			_sfxCollection.HoverButtonSFX?.Post(_currentCamera.gameObject);

			if (_radialElementIndex >= 0)
			{
				// Background sprites are chosen by matching the sprite's Fraction to the element
				// count, so each ring size needs both a grey and a highlighted entry.
				_poolableElements[_radialElementIndex].Background.sprite =
				_uiData.RadialGreyElementSprites.FirstOrDefault(x => x.Fraction == l_elements.Length).Background;
				_poolableElements[_radialElementIndex].Background.transform.DOScale(1, _uiData.RadialIconAnimTime);
				_poolableElements[_radialElementIndex].Background.transform.DOLocalMoveY(0, _uiData.RadialIconAnimTime);
			}

			_radialElementIndex = l_index;

			_poolableElements[_radialElementIndex].Background.sprite =
				_uiData.RadialElementSprites.FirstOrDefault(x => x.Fraction == l_elements.Length).Background;
			_poolableElements[_radialElementIndex].Background.transform.DOScale(_uiData.RadialIconScaleX, _uiData.RadialIconAnimTime);
			_poolableElements[_radialElementIndex].Background.transform.DOLocalMoveY(_uiData.RadialIconSelectionY, _uiData.RadialIconAnimTime);

			IConstructionUIElement l_UIElement = l_elements[_radialElementIndex];
			_sectionName.text = l_UIElement.Name;
			// All detail widgets are hidden first, and each branch below turns on only what it
			// shows.
			_descriptionText.transform.gameObject.SetActive(false);
			_descriptionTitle.transform.gameObject.SetActive(false);
			_resourcesTitle.transform.gameObject.SetActive(false);
			_resourcesTextsGroup.gameObject.SetActive(false);
			_resourcesImagesGroup.gameObject.SetActive(false);

			// A blocker that has not been unlocked takes precedence over the tech check, and only
			// its reason text is shown, when it has one.
			if (IsElementBlocked(l_UIElement))
			{
				_descriptionTitle.transform.gameObject.SetActive(false);
				_resourcesTitle.transform.gameObject.SetActive(false);
				_resourcesTextsGroup.gameObject.SetActive(false);
				_resourcesImagesGroup.gameObject.SetActive(false);

				if (l_UIElement.AvailabilityBlockerDefinition.HasReason == true)
				{
					_descriptionText.transform.gameObject.SetActive(true);
					_descriptionText.SetText(l_UIElement.AvailabilityBlockerDefinition.ReasonText);
				}
				else
				{
					_descriptionText.transform.gameObject.SetActive(false);
				}

				return;
			}

			if (IsElementAvailable(l_elements[_radialElementIndex]) == false)
			{
				_descriptionText.transform.gameObject.SetActive(true);
				_descriptionText.SetText(_uiData.BlockedbyTechText.GetLocalizedString());
				_descriptionTitle.transform.gameObject.SetActive(false);
				_resourcesTitle.transform.gameObject.SetActive(false);
				_resourcesTextsGroup.gameObject.SetActive(false);
				_resourcesImagesGroup.gameObject.SetActive(false);
				return;
			}

			// The first controller that returns true fills in the description, and the rest are
			// skipped.
			for (int i = 0; i < _radialMenuControllers.Count; i++)
			{
				if (_radialMenuControllers[i].SetupBlueprintDescription(l_UIElement, _resourcesTitle, _resourcesTextsGroup, _resourcesImagesGroup,
					    _descriptionTitle, _descriptionText))
				{
					break;
				}
			}

			// Rebuilding immediately sizes the section group to the texts just enabled within the
			// same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_sectionGroup.transform as RectTransform);
		}

		private void SetPool()
		{
			if (_currentRadialGroup == null) return;
			IConstructionUIElement[] l_elements = _currentRadialGroup.Elements;
			RadialElementSprite l_sprite = _uiData.RadialGreyElementSprites.FirstOrDefault(x => x.Fraction == l_elements.Length);
			int l_pointer = 0;
			// Only the first min(element count, pool size) slots are filled, and any remaining
			// slots are hidden below. Locked or blocked elements show the lock icon instead of
			// their own icon. A slot without an Icon image shows the element's icon as its
			// background.
			for (; l_pointer < Mathf.Min(l_elements.Length, _poolableElements.Length); l_pointer++)
			{
				_poolableElements[l_pointer].LayoutElement.gameObject.SetActive(true);
				_poolableElements[l_pointer].Background.transform.localScale = Vector3.one;
				_poolableElements[l_pointer].Background.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				if (_poolableElements[l_pointer].Icon != null) _poolableElements[l_pointer].Icon.enabled = true;
				_poolableElements[l_pointer].LockIcon.enabled = false;

				if (IsElementAvailable(l_elements[l_pointer]) == false || IsElementBlocked(l_elements[l_pointer]))
				{
					if (_poolableElements[l_pointer].Icon != null) _poolableElements[l_pointer].Icon.enabled = false;
					_poolableElements[l_pointer].LockIcon.enabled = true;
				}

				if (_poolableElements[l_pointer].Icon != null)
				{
					_poolableElements[l_pointer].Icon.sprite = l_elements[l_pointer].Icon;
					_poolableElements[l_pointer].Background.sprite = l_sprite.Background;
					_poolableElements[l_pointer].Background.SetNativeSize();
				}
				else
				{
					_poolableElements[l_pointer].Background.sprite = l_elements[l_pointer].Icon;
				}
			}


			for (; l_pointer < _poolableElements.Length; l_pointer++)
			{
				_poolableElements[l_pointer].LayoutElement.gameObject.SetActive(false);
			}
		}

		#endregion RADIAL MENU METHODS

		#region HANDLERS

		private void HandleRadialSubmitClick()
		{
			_sfxCollection.SelectButtonSFX?.Post(_currentCamera.gameObject);
			IConstructionUIElement l_elementUI = _currentRadialGroup.Elements[_radialElementIndex];

			if (l_elementUI is IConstructionUITab l_newTab)
			{
				// At the root, an exit tab closes the panel. Deeper down, it returns to the
				// previous group without pushing the current one.
				if (l_newTab.ExitTab)
				{
					if (_currentRadialGroup.GUID == _rootGroupGuid)
					{
						ClosePanel();
					}
					else
					{
						if (_previousRadialGroup.Count > 0) SetGroup(_previousRadialGroup.Pop(), false);
					}
				}
				else
				{
					if (IsElementBlocked(l_elementUI) == false)
					{
						// Entering a tab pushes the current group, but only when the tab is not
						// blocked and its related group has elements.
						IConstructionUIElement[] l_relatedGroupElements = l_newTab.RelatedGroup.Elements;
						if (l_relatedGroupElements != null && l_relatedGroupElements.Length > 0) SetGroup(l_newTab.RelatedGroup);
					}
				}
			}
			else
			{
				// A plain element is ignored when it is unavailable or blocked. Otherwise the
				// first controller that returns true consumes the click.
				if (IsElementAvailable(l_elementUI) == false || IsElementBlocked(l_elementUI)) return;
				for (int i = 0; i < _radialMenuControllers.Count; i++)
				{
					if (_radialMenuControllers[i].HandleUIBlueprintClick(l_elementUI)) break;
				}
			}
		}

		private void HandleRadialCancelClick()
		{
			_sfxCollection.CancelButtonSFX?.Post(_currentCamera.gameObject);
			// Cancel closes the panel at the root and otherwise pops one level back.
			if (_currentRadialGroup.GUID == _rootGroupGuid) ClosePanel();
			else SetGroup(_previousRadialGroup.Pop(), false);
		}

		private bool IsElementAvailable(IConstructionUIElement p_element)
		{
			// An element is available only if every controller agrees. One false is enough to
			// reject it, and with no controllers everything counts as available.
			foreach (IConstructionRadialMenuController l_radialMenu in _radialMenuControllers)
			{
				if (l_radialMenu.IsAvailable(p_element) == false) return false;
			}

			return true;
		}

		private bool IsElementBlocked(IConstructionUIElement p_element)
		{
			// An element without a blocker definition is never blocked.
			return p_element.AvailabilityBlockerDefinition != null && _unlockedBlockers.Contains(p_element.AvailabilityBlockerDefinition) == false;
		}

		/// <summary>
		/// Subscribed in OnStart, this returns false from OpenPanel until ClosePanel.
		/// </summary>
		private bool CanRotateCamera()
		{
			return !_blockCameraRotation;
		}

		private void PanelActivationPerformedHandler()
		{
			// In toggle mode each activation press alternates between opening and closing.
			// Otherwise activation opens the menu and the cancel handler closes it.
			if (_constructionManager.TogglePanel)
			{
				if (_opened == false) SetRadialMenu();
				else ClosePanel();
				return;
			}

			SetRadialMenu();
		}

		private void PanelActivationCancelHandler()
		{
			if (_constructionManager.TogglePanel) return;
			ClosePanel();
		}

		#endregion HANDLERS

		#region SAVE AND LOAD

		private void Save(ISaveRegisterController p_register)
		{
			// Only the ElementIDs of unlocked blockers are stored, under key 0.
			p_register.SetValue(0, _unlockedBlockers.Select(x => x.ElementID).ToArray());
		}

		private void Load(ILoadRegisterController p_register)
		{
			UintID[] l_loadData = p_register.GetValue<UintID[]>(0);
			// The IDs are resolved against the first ConstructionMenuBlockerDatabaseSO, so that
			// database must be registered for loading to work.
			ConstructionMenuBlockerDatabaseSO l_database = SceneContainer.Project.Databases.GetDatabasesOfType<ConstructionMenuBlockerDatabaseSO>()[0];
			foreach (UintID l_uintID in l_loadData)
			{
				UnlockBlocker(l_database.GetElementByID(l_uintID));
			}
		}

		#endregion SAVE AND LOAD

		private bool IsPanelClosed()
		{
			return !_opened;
		}
	}
}
