/*
 * Inspector-tuned settings for the player's construction controls: the placement raycast distance,
 * the rotation speed of the construction being placed, the hammer item category, and the tutorial
 * notes for rotating, toggling construction mode and the hammer radial. Each value is exposed only
 * through a getter property.
 */
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Configs/Construction/Construction Player Config")]
    public class ConstructionPlayerConfigSO : ScriptableObject
    {
        /// <summary>
        /// Range limits the inspector slider to 1–25, but the field has no initializer, so it stays
        /// 0 in a new asset until someone edits it.
        /// </summary>
        [Range(1, 25)]
        [SerializeField]
        private float _placeBuildingRaycastDistance;

        /// <summary>
        /// Measured in full turns per unit of time, so the default 0.5 is 180 degrees per unit.
        /// </summary>
        [Tooltip("Speed in full 360 rotations over time")]
        [Range(0f, 2f)]
        [SerializeField]
        private float _constructionRotationSpeed = 0.5f;

        [SerializeField]
        private RotateConstructionTutorialNoteSO _rotateTutorialNote;

        [SerializeField]
        private ItemCategorySO _hammerItemCategory;

        [SerializeField]
        private ToggleConstractionModeTutorialNoteSO _toggleConstructionModeNode;

        [SerializeField]
        private TutorialNoteSO _hammerRadialNote;
        
        public float PlaceBuildingRaycastDistance => _placeBuildingRaycastDistance;
        public float ConstructionRotationSpeed => _constructionRotationSpeed;
        public RotateConstructionTutorialNoteSO RotateTutorialNote => _rotateTutorialNote;
        public ItemCategorySO HammerItemCategory => _hammerItemCategory;
        public ToggleConstractionModeTutorialNoteSO ToggleConstructionModeNode => _toggleConstructionModeNode;
        public TutorialNoteSO HammerRadialNote => _hammerRadialNote;
    }
}
