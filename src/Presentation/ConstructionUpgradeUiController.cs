/*
 * Drives one upgrade button for a single construction stage element. Initialize fills in the name
 * and the cost list, subscribes to the element's constructed event and sets the visual state;
 * Dispose removes that subscription. Clicking the button toggles the element's availability.
 * CanvasGroup alphas show whether the element is constructed, selected or unselected, and hovering
 * previews the selected look.
 */
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.LargeResources.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace ElleLia.VF.Construction.Presentation
{
    public class ConstructionUpgradeUiController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Alpha of the main group once the element is constructed.
        /// </summary>
        private const float DISABLED_ALPHA = .4f;

        [SerializeField] private CanvasGroup _activeImage;
        [SerializeField] private CanvasGroup _inactiveImage;
        [SerializeField] private CanvasGroup _activeIconImage;
        [SerializeField] private CanvasGroup _inactiveIconImage;
        [SerializeField] private CanvasGroup _mainCanvasGroup;
        [SerializeField] private CanvasGroup _costsCanvasGroup;
        [SerializeField] private Button _upgradeButton;
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private LayoutGroup _costGroup;
        [SerializeField] private ConstrictionUpgradeCostRef _costPrefab;
        [SerializeField] private AK.Wwise.Event _selectButtonSFX;

        /// <summary>
        /// Set in Initialize and read by every handler and pointer callback, so Initialize must run
        /// first.
        /// </summary>
        private ConstructionStageElement _element;
        private Camera _currentCamera;

        public void Initialize(ConstructionStageElement p_element, LargeResourcesDatabaseSO p_largeResourcesDatabase, IConstructionSceneManager p_constructionSceneManager)
        {
            _element = p_element;
            _name.text = p_element.Blueprint.Name;
            _currentCamera = Camera.main;

            // A locked blueprint hides the button and returns before any listener or subscription
            // is added, so nothing else is set up for it.
            if (p_constructionSceneManager.IsBlueprintLocked(p_element.Blueprint))
            {
                gameObject.SetActive(false);
                return;
            }

            // Removing existing listeners first keeps a single click handler if Initialize runs
            // again on the same object.
            _upgradeButton.onClick.RemoveAllListeners();
            _upgradeButton.onClick.AddListener(ButtonClickedHandler);

            p_element.OnElementConstructed += ConstructedHandler;
            RefreshButtonState();

            // Clears cost entries left from an earlier Initialize before the new ones are added.
            for (var i = _costGroup.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(_costGroup.transform.GetChild(i).gameObject);
            }

            foreach (var itemRef in p_element.Blueprint.NeededResources.ItemsArray)
            {
                // Item costs without a scheme get no entry, since they have no icon to show.
                if (itemRef.ItemScheme == null)
                {
                    continue;
                }

                var costsUiElement = Instantiate(_costPrefab, _costGroup.transform);
                costsUiElement.Amount.text = itemRef.GetAmount().ToString();
                costsUiElement.Icon.sprite = itemRef.ItemScheme.Data.Icon;
            }

            foreach (var largeResource in p_element.Blueprint.NeededLargeResources)
            {
                var costsUiElement = Instantiate(_costPrefab, _costGroup.transform);
                costsUiElement.Amount.text = largeResource.Amount.ToString();
                // The null-conditional leaves the sprite null when the database lookup returns no
                // resource.
                costsUiElement.Icon.sprite = p_largeResourcesDatabase.GetElementByID(largeResource.ID, true)?.Icon;
            }

            // Rebuilds both layouts at once so the new cost entries are sized in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_costGroup.transform);
        }

        /// <summary>
        /// The stage and element indices are ignored; any construction of this element just
        /// refreshes the button.
        /// </summary>
        private void ConstructedHandler(int p_stageIndex, int p_index)
        {
            RefreshButtonState();
        }

        public void Dispose()
        {
            _element.OnElementConstructed -= ConstructedHandler;
        }

        /// <summary>
        /// Plays the click sound on the camera captured in Initialize, then flips availability. For
        /// example, an unavailable element becomes available and the refresh shows the active
        /// images.
        /// </summary>
        private void ButtonClickedHandler()
        {
            _selectButtonSFX?.Post(_currentCamera.gameObject);
            _element.SetAvailability(!_element.IsAvailable);
            RefreshButtonState();
        }

        /// <summary>
        /// A constructed element dims the main group to 0.4, hides the costs and blocks
        /// interaction. Availability then decides which image pair shows: the active pair is at 1
        /// and the inactive pair at 0, or the reverse.
        /// </summary>
        private void RefreshButtonState()
        {
            _mainCanvasGroup.alpha = _element.IsConstructed ? DISABLED_ALPHA : 1;
            _costsCanvasGroup.alpha = _element.IsConstructed ? 0 : 1;
            _mainCanvasGroup.interactable = !_element.IsConstructed;

            _activeImage.alpha = _element.IsAvailable ? 1 : 0;
            _activeIconImage.alpha = _element.IsAvailable ? 1 : 0;
            _inactiveImage.alpha = !_element.IsAvailable ? 1 : 0;
            _inactiveIconImage.alpha = !_element.IsAvailable ? 1 : 0;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Previews the active look only while the button is interactable and the element is
            // not yet available. Available elements already show the active images.
            if (_mainCanvasGroup.interactable && !_element.IsAvailable)
            {
                _activeImage.alpha = 1;
                _activeIconImage.alpha = 1;
                _inactiveImage.alpha = 0;
                _inactiveIconImage.alpha = 0;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Restores the inactive images under the same conditions that the hover preview used.
            if (_mainCanvasGroup.interactable && !_element.IsAvailable)
            {
                _activeImage.alpha = 0;
                _activeIconImage.alpha = 0;
                _inactiveImage.alpha = 1;
                _inactiveIconImage.alpha = 1;
            }
        }
    }
}
