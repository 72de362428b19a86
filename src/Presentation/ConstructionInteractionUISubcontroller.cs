/*
 * Fills the construction requirements panel for the stage element the player is aiming at. The
 * panel shows the site name, an optional element label, the action prompt with the current input
 * binding, and one row per needed resource. Initialize resolves services and UI references once.
 * Setup maps the raycast hit to a stage and element by walking up the hit transform's parents,
 * subscribes SetUI to the site's update event and draws the panel. SetUI then rebuilds names,
 * action text and resource rows on each site update. Disable removes the subscription and the
 * modular note and clears the site, stage and element, so Setup must run again before another
 * redraw.
 */
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;
using ElleLia.Utility;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization.Components;

namespace ElleLia.VF.Construction.Presentation
{
    using Logic;

    public class ConstructionInteractionUISubcontroller : IInteractionSubcontroller
    {
        /// <summary>
        /// Selects the colour rule in GetColorHEXBasedOnAmounts: the delivered count, the required
        /// count, or the player's owned count.
        /// </summary>
        private enum AmountType
        {
            Delivered,
            Required,
            Owned
        }

        private ITutorialNotesSceneManager _notesManager;
        private IInventoryObjectManager _playerInventory;
        private ConstructionSceneConfigSO _config;
        private InteractionDefinitionSO _interactionDefinition;
        private TextMeshProUGUI _constructionName;
        private TextMeshProUGUI _stageElementName;
        private LocalizeStringEvent _stageElementNameLocalizeEvent;
        private TextMeshProUGUI _actionText;
        private LocalizeStringEvent _actionLocalizeText;
        private IInteractionSceneManager _interactionSceneManager;
        /// <summary>
        /// Setup sets these three and Disable resets them to null; SetUI does nothing while _site
        /// is null.
        /// </summary>
        private IConstructionSite _site;
        private ConstructionStage _stage;
        private ConstructionStageElement _element;
        /// <summary>
        /// Parent UiElement whose runtime children are the resource rows rebuilt by every
        /// SetResources call.
        /// </summary>
        private UiElement _container;
        
        public uint InteractionUIPanelIndex => 1;
        /// <summary>
        /// Initialize looks this ID up in the interactions database, and the resulting definition's
        /// Input supplies the binding shown in the action text.
        /// </summary>
        public uint InteractionDefinitionID => 458754;
        
        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            _config = p_container.ResolveFromZenject<ConstructionSceneConfigSO>();
            
            _notesManager = p_container.GetElement<ITutorialNotesSceneManager>();
            _playerInventory = p_container.Project.Player.GetElement<IInventoryObjectManager>();
            InteractionsDatabaseSO interactionDatabase = p_container.Project.Databases.GetElement<InteractionsDatabaseSO>();
            _interactionDefinition = interactionDatabase.GetElementByID(InteractionDefinitionID);
            // These string keys name references on the panel's UiElement.
            _constructionName = p_uiElement.GetReference<TextMeshProUGUI>("Construction Name");
            _stageElementName = p_uiElement.GetReference<TextMeshProUGUI>("Requirements");
            _stageElementNameLocalizeEvent = p_uiElement.GetReference<LocalizeStringEvent>("Requirements_Localized_String");
            _interactionSceneManager = p_container.GetElement<IInteractionSceneManager>(true);
            _actionText = p_uiElement.GetReference<TextMeshProUGUI>("action_text");
            _actionLocalizeText = p_uiElement.GetReference<LocalizeStringEvent>("action_localize_text");
            _container = p_uiElement;
        }

        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // Without a hit transform there is no hierarchy to walk, so the error is logged and
            // the previous site state stays as it was.
            if (p_raycastHit.transform == null)
            {
                Debug.LogError("Construction Element Raycast Hit Transform is null! Interactable Name: " + p_interactable.InteractableName);
                return;
            }
            
            // The cast expects the interactable to be a construction site; any other type throws
            // InvalidCastException.
            _site = (IConstructionSite) p_interactable;

            // prevParent trails one level below parent, so when parent is the Stage object,
            // prevParent is the element under it. Example: trigger T under element E under stage S
            // gives stageIndex as S's sibling index and elementIndex as E's sibling index after
            // two iterations.
            Transform parent = p_raycastHit.transform.parent;
            Transform prevParent = p_raycastHit.transform;
            int stageIndex = -1, elementIndex = -1;
            
            // 10 is just a number above 2 because it should always be stage -> element -> relative trigger, so it shouldn't
            // loop more than two iterations
            for (int i = 0; i < 10; i++)
            {
                if (parent.name.Contains("Stage"))
                {
                    stageIndex = parent.GetSiblingIndex();
                    elementIndex = prevParent.GetSiblingIndex();
                    break;
                }

                prevParent = parent;
                parent = parent.parent;
            }
            
            // Reached when no parent whose name contains Stage is found within ten levels.
            if (stageIndex == -1 || elementIndex == -1) throw new System.NullReferenceException("Couldn't find stage or stage element!");
            
            _stage = _site.Stages[stageIndex];

            // If the element index is past the stage's element list, the panel returns here and is
            // neither subscribed nor redrawn.
            if (_stage.Elements.Count <= elementIndex)
            {
                return;
            }
            
            _element = _stage.Elements[elementIndex];

            // Removing the handler before adding it stops repeated Setup calls on the same site
            // from registering SetUI more than once.
            _site.OnInteractableUpdate -= SetUI;
            _site.OnInteractableUpdate += SetUI;

            SetUI();

            // Modular blueprints turn on the module radial note, and Disable turns it off under
            // the same condition.
            if (_element.Blueprint.IsModular)
            {
                _notesManager.EnableSpecialNote(_config.ModuleRadialNote);
            }
        }
        
        private void SetUI()
        {
            if(_site == null) return;
            
            SetNamesTexts();
            SetActionsTexts();
            SetResources();
        }

        public void Disable()
        {
            // Unsubscribing has to happen before _site is cleared, because after that the handler
            // can no longer be removed from that site.
            if(_site != null) _site.OnInteractableUpdate -= SetUI;
            if(_element != null && _element.Blueprint.IsModular) _notesManager.DisableSpecialNote(_config.ModuleRadialNote);
            
            _site = null;
            _stage = null;
            _element = null;
        }

        private void SetNamesTexts()
        {
            _constructionName.text = _site.InteractableName;

            // A site with one stage holding one element needs no element label, so the label is
            // hidden.
            if (_site.Stages.Length == 1 && _site.Stages[0].Elements.Count == 1)
            {
                _stageElementName.gameObject.SetActive(false);
                return;
            }
            
            _stageElementName.gameObject.SetActive(true);
            // The label is the localized prefix, a space, then the blueprint name.
            _stageElementName.text = _stageElementNameLocalizeEvent.StringReference.GetLocalizedString() + " " +_element.Blueprint.Name;
        }

        private void SetActionsTexts()
        {
            string bindingString = _interactionSceneManager.GetInputBindingString(_interactionDefinition.Input);
            // The localized template receives the binding string as its {0} argument.
            _actionText.text = string.Format(_actionLocalizeText.StringReference.GetLocalizedString(), bindingString);
        }

        private void SetResources()
        {
            // Rows are rebuilt from scratch on each refresh, so rows from an earlier element never
            // linger.
            _container.DestroyAllRuntimeElements();
            
            // DeliveredResources is read with the same index i, so it must line up with this array
            // entry for entry.
            ItemReference[] resources = _element.Blueprint.NeededResources.ItemsArray;

            for (int i = 0; i < resources.Length; i++)
            {
                ConstructionResourceElement resourceElement = _container
                    .AddRuntimeElement().GetComponent<ConstructionResourceElement>();

                ItemReference needed = resources[i];
                resourceElement.Icon.sprite = needed.ItemScheme.Data.Icon;
                resourceElement.ResourceName.text = needed.ItemScheme.Data.Name ?? "";
                // The delivered number uses EqualNumberColor once delivered reaches required, and
                // InsufficientNumberColor otherwise. The required number uses EqualNumberColor or
                // StandardNumberColor under the same test. The two codes therefore match when the
                // resource is fully delivered.
                string colorHexCode = GetColorHEXBasedOnAmounts(
                    _element.DeliveredResources[i].Amount,
                    needed.GetAmount(),
                    AmountType.Delivered,
                    resourceElement
                );
                string colorHexDelimiter = GetColorHEXBasedOnAmounts(
                        _element.DeliveredResources[i].Amount,
                        needed.GetAmount(),
                        AmountType.Required,
                        resourceElement
                    );

                // When the codes match, the slash sits inside the first colour tag; otherwise it
                // stays uncoloured between the tags. Example: 3 of 5 prints 3 in the insufficient
                // colour, a plain slash, then 5 in the standard colour. 5 of 5 prints "5/" and
                // "5", both in the equal colour.
                resourceElement.ResourceAmounts.text = $"<color=#{colorHexCode}>{_element.DeliveredResources[i].Amount}" + (colorHexCode == colorHexDelimiter ? "/</color>" : "</color>/") +
                                                       $"<color=#{colorHexDelimiter}>{needed.GetAmount()}</color>";
                
                // The frame uses the same match test to choose DeliveredFrame or
                // NotDeliveredFrame.
                resourceElement.Frame.sprite = colorHexCode == colorHexDelimiter ? resourceElement.DeliveredFrame : resourceElement.NotDeliveredFrame;

                // Sums every stack of this item in the player inventory, looked up by its database
                // ID; an item missing from the lookup counts as 0.
                int ownedAmount = 0;
                UlongID databaseID = new UlongID(needed.ItemScheme.ElementID.Value);
                if (_playerInventory.ItemStacksLookup.TryGetValue(databaseID, out var itemStacks))
                    ownedAmount = itemStacks.Sum(x => x.Value.Amount);

                // Owned counts as sufficient when it covers what is still missing. Example:
                // required 10, delivered 4, owned 6 gives 6 >= 6, so SufficientNumberColor. Once
                // delivered reaches required, the remainder is zero or negative and any owned
                // amount is sufficient.
                string colorOwnedHexCode = GetColorHEXBasedOnAmounts(_element.DeliveredResources[i].Amount,
                    needed.GetAmount(), AmountType.Owned, resourceElement, ownedAmount);
                resourceElement.ResourceAmounts.text += $" (<color=#{colorOwnedHexCode}>{ownedAmount}</color>)";
            }

            // Large resources use the same colouring and frame rules but show no owned count;
            // DeliveredLargeResources is indexed in step with NeededLargeResources.
            for (int i = 0; i < _element.NeededLargeResources.Length; i++)
            {
                ConstructionResourceElement resourceElement = _container
                    .AddRuntimeElement().GetComponent<ConstructionResourceElement>();
                
                string colorHexCode = GetColorHEXBasedOnAmounts(
                    _element.DeliveredLargeResources[i].Amount,
                    _element.NeededLargeResources[i].Amount,
                    AmountType.Delivered,
                    resourceElement
                );
                string colorHexDelimiter = GetColorHEXBasedOnAmounts(
                    _element.DeliveredLargeResources[i].Amount,
                    _element.NeededLargeResources[i].Amount,
                    AmountType.Required,
                    resourceElement
                );

                resourceElement.Icon.sprite = _element.NeededLargeResources[i].Type.Icon;
                resourceElement.ResourceName.text = _element.NeededLargeResources[i].Type.Name ?? "";
                resourceElement.ResourceAmounts.text = $"<color=#{colorHexCode}>{_element.DeliveredLargeResources[i].Amount}" + (colorHexCode == colorHexDelimiter ? "/</color>" : "</color>/") +
                                                       $"<color=#{colorHexDelimiter}>{_element.NeededLargeResources[i].Amount}</color>";
                resourceElement.Frame.sprite = colorHexCode == colorHexDelimiter ? resourceElement.DeliveredFrame : resourceElement.NotDeliveredFrame;
            }
        }
        
        /// <summary>
        /// Only the Owned rule reads p_playerAmount; the other rules compare delivered against
        /// required.
        /// </summary>
        private string GetColorHEXBasedOnAmounts(int p_deliveredAmount, int p_requiredAmount, AmountType p_type, ConstructionResourceElement p_resource, int p_playerAmount = 0)
        {
            switch (p_type)
            {
                case AmountType.Delivered:
                    if (p_deliveredAmount >= p_requiredAmount) return p_resource.EqualNumberColor.ToHex();

                    return p_resource.InsufficientNumberColor.ToHex();
                case AmountType.Required:
                    if (p_deliveredAmount >= p_requiredAmount) return p_resource.EqualNumberColor.ToHex();

                    return p_resource.StandardNumberColor.ToHex();
                case AmountType.Owned:
                    if (p_playerAmount >= p_requiredAmount - p_deliveredAmount) return p_resource.SufficientNumberColor.ToHex();

                    return p_resource.InsufficientNumberColor.ToHex();
                default:
                    return p_resource.StandardNumberColor.ToHex();
            }
        }
    }
}
