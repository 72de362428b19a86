/*
 * Blocker definition asset with an optional localized reason text and a display name derived from
 * the asset's own name.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "Definitions/Construction Menu/Blocker Definition")]
    public class ConstructionMenuBlockerDefinitionSO : DatabaseElementSO
    {
        [SerializeField] private LocalizedString _blockedReasonText;

        public bool HasReason => !_blockedReasonText.IsEmpty;
        public string ReasonText => _blockedReasonText.GetLocalizedString();
        /// <summary>
        /// Example: an asset named Missing_Tool_SO becomes "Missing Tool " with a trailing space,
        /// because each "SO" is removed before underscores turn into spaces.
        /// </summary>
        public override string ElementName => name.Replace("SO", "").Replace("_", " ");
    }
}
