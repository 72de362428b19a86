/*
 * Base asset for radial-menu entries, giving each a GUID, a group GUID, an icon, a localized name
 * and description, and an optional availability blocker definition. GUIDs come from Guid.NewGuid:
 * SetNewGuid fills one only when the field is empty, while ForceSetNewGuid always replaces it.
 */
using UnityEngine;
using System;
using UnityEngine.Localization;

namespace ElleLia.VF.Construction.Presentation
{
    public abstract class ConstructionUIElementSO : ScriptableObject, IConstructionUIElement
    {
        /// <summary>
        /// The inspector context menu item "Reset Group GUID" calls ResetGroupGuid, which sets this
        /// value to an empty string.
        /// </summary>
        [field: SerializeField]
        [field: ContextMenuItem("Reset Group GUID", "ResetGroupGuid")]
        public string GroupGuid { get; set; }
        [SerializeField] protected string _guid;
        [SerializeField] protected Sprite _icon;
        [SerializeField] protected LocalizedString _localizedString;
        [SerializeField] protected LocalizedString _description;
        [SerializeField] private ConstructionMenuBlockerDefinitionSO availabilityBlockerDefinition;

        public string GUID => _guid;
        /// <summary>
        /// Name and Description are looked up in the current locale each time they are read, not
        /// cached.
        /// </summary>
        public string Name => _localizedString.GetLocalizedString();
        public Sprite Icon => _icon;

        /// <summary>
        /// An empty localized string counts as no description; SetupConstructionModuleDescription
        /// then hides the description texts.
        /// </summary>
        public bool HasDescription => !_description.IsEmpty;
        public string Description => _description.GetLocalizedString();

        public ConstructionMenuBlockerDefinitionSO AvailabilityBlockerDefinition => availabilityBlockerDefinition;

        protected void GenerateGuid()
        {
            _guid = Guid.NewGuid().ToString();
        }
        
        public void SetNewGuid()
        {
            if(string.IsNullOrEmpty(_guid))
                GenerateGuid();
        }

        public void ForceSetNewGuid()
        {
            GenerateGuid();
        }

        protected void ResetGroupGuid()
        {
            GroupGuid = string.Empty;
        }
    }
}
