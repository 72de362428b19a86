/*
 * Constructor side of the construction radial panel. It stores the panel data, resolves the save,
 * input, construction, movement and interaction managers from the scene and player containers, and
 * looks up the named UI references it draws into. It then builds a fixed pool of radial slots from
 * the children of Radial_Elements. Finally it registers save and load callbacks and subscribes to
 * the performed and canceled events of the panel activation input. The remaining fields hold
 * radial state such as the current group, the stack of previous groups, unlocked blockers, the
 * pointer angle and the selected element index.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.Core.UI.Presentation;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Save.Logic;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    public partial class ConstructionUIController
    {
        private readonly ConstructionUIData _uiData;
        private readonly SaveContainerElementRefSO _saveRef;
        private readonly ConstructionUISFXCollection _sfxCollection;
        private readonly ItemSchemeSO[] _ignoredItemSchemes;

        private readonly ISaveSceneManager _saveSceneManager;
        private readonly IInputSceneManager _inputSceneManager;
        private readonly ConstructionSceneManager _constructionManager;
        private readonly IMovementPlayerManager _playerMovement;
        private readonly ConstructionPlayerManager _playerConstruction;
        private readonly IInteractionPlayerManager _playerInteraction;
        private readonly Camera _currentCamera;
        private IUiSceneManager _uiSceneManager;
        private HUDPanelController _hudController;
        private List<IConstructionRadialMenuController> _radialMenuControllers;

        private readonly Transform _radialPointer;
        private readonly RadialElement[] _poolableElements;
        private readonly Transform _sectionGroup;
        private readonly TextMeshProUGUI _sectionName;
        private readonly TextMeshProUGUI _descriptionTitle;
        private readonly TextMeshProUGUI _descriptionText;
        private readonly TextMeshProUGUI _resourcesTitle;
        private readonly Transform _resourcesTextsGroup;
        private readonly Transform _resourcesImagesGroup;

        /// <summary>
        /// Blocker definitions unlocked so far; the list starts empty.
        /// </summary>
        private readonly List<ConstructionMenuBlockerDefinitionSO> _unlockedBlockers = new List<ConstructionMenuBlockerDefinitionSO>();
        /// <summary>
        /// Holds the groups to go back to, most recent on top, while the group on screen is kept
        /// separately in _currentRadialGroup.
        /// </summary>
        private readonly Stack<IConstructionUIGroup> _previousRadialGroup = new Stack<IConstructionUIGroup>();
        private IConstructionUIGroup _currentRadialGroup;
        private string _rootGroupGuid;
        private bool _opened;
        private bool _blockMovement;
        private bool _blockCameraRotation;
        /// <summary>
        /// Starts at -1, an index that matches no pooled element.
        /// </summary>
        private int _radialElementIndex = -1;
        private float _angle;
        private Vector2 _mousePos;

        public ConstructionUIController(ref PanelControllerBaseData p_baseData, ConstructionUIData p_uiData, SaveContainerElementRefSO p_saveRef,
            ConstructionUISFXCollection p_sfxCollection, ItemSchemeSO[] p_ignoredItemSchemes) : base(ref p_baseData)
        {
            _uiData = p_uiData;
            _saveRef = p_saveRef;
            _sfxCollection = p_sfxCollection;
            _ignoredItemSchemes = p_ignoredItemSchemes;
            // Camera.main is read only once here, so a later change of main camera does not reach
            // this field.
            _currentCamera = Camera.main;

            _saveSceneManager = SceneContainer.GetElement<ISaveSceneManager>(true);
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            _constructionManager = SceneContainer.GetElement<ConstructionSceneManager>(true);
            _playerMovement = SceneContainer.Project.Player.GetElement<IMovementPlayerManager>(true);
            _playerConstruction = SceneContainer.Project.Player.GetElement<ConstructionPlayerManager>(true);
            _playerInteraction = SceneContainer.Project.Player.GetElement<IInteractionPlayerManager>(true);

            // Every named reference below comes from the first panel element, so the panel needs
            // at least one element.
            UiElement l_references = PanelReferences.PanelElements[0];
            _radialPointer = l_references.GetReference<Transform>("Radial_Pointer");
            _sectionGroup = l_references.GetReference<Transform>("Section_Group");
            _sectionName = l_references.GetReference<TextMeshProUGUI>("Section_Name");
            _descriptionTitle = l_references.GetReference<TextMeshProUGUI>("Description_Title");
            _descriptionText = l_references.GetReference<TextMeshProUGUI>("Description_Text");
            _resourcesTitle = l_references.GetReference<TextMeshProUGUI>("Resources_Title");
            _resourcesTextsGroup = l_references.GetReference<Transform>("Resources_Texts_Group");
            _resourcesImagesGroup = l_references.GetReference<Transform>("Resources_Images_Group");

            // Each slot of the pool holds its background, icon and lock icon as its first three children.
            Transform l_pool = l_references.GetReference<Transform>("Radial_Elements");
            // The pool size equals the child count of Radial_Elements, and each child becomes
            // exactly one RadialElement.
            _poolableElements = new RadialElement[l_pool.childCount];
            for (int i = 0; i < _poolableElements.Length; i++)
            {
                Transform l_slot = l_pool.GetChild(i);
                // Each slot needs at least three children, or GetChild throws an out-of-range
                // exception.
                _poolableElements[i] = new RadialElement
                {
                    LayoutElement = l_slot.GetComponent<LayoutElement>(),
                    Background = l_slot.GetChild(0).GetComponent<Image>(),
                    Icon = l_slot.GetChild(1).GetComponent<Image>(),
                    LockIcon = l_slot.GetChild(2).GetComponent<Image>()
                };
            }

            // Registers Save and Load under this panel's save reference, so the panel state goes
            // through the scene save manager.
            _saveSceneManager.SubscribeRegister(_saveRef, Save, Load);
            // Both the performed and the canceled event of the activation action are handled, so
            // press and release each reach the panel.
            _inputSceneManager.GameplayInputLayout.ConstructionPanelActivation.OnPerformed += PanelActivationPerformedHandler;
            _inputSceneManager.GameplayInputLayout.ConstructionPanelActivation.OnCanceled += PanelActivationCancelHandler;
        }
    }

    /// <summary>
    /// Wwise events for the select, cancel and hover button sounds, filled in the inspector on the
    /// controller scheme.
    /// </summary>
    [Serializable]
    public class ConstructionUISFXCollection
    {
        public AK.Wwise.Event SelectButtonSFX;
        public AK.Wwise.Event CancelButtonSFX;
        public AK.Wwise.Event HoverButtonSFX;
    }

    /// <summary>
    /// One pooled radial slot; Icon and LockIcon are annotated CanBeNull, so code reading them has
    /// to allow for null.
    /// </summary>
    [Serializable]
    public class RadialElement
    {
        public LayoutElement LayoutElement;
        public Image Background;
        [CanBeNull] public Image Icon;
        [CanBeNull] public Image LockIcon;
    }
}
