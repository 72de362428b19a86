/*
 * Scene config for tools: the equipment slots treated as tool slots, plus two category maps that
 * restrict interactions by the held tool's category. ToolsPlayerManager seeds its slot dictionary
 * from ToolsSlots in array order. For each category it consults only the first matching entry of
 * each map.
 */
using ElleLia.VF.Items.Inventory.Equipment.Data;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ElleLia.VF.Construction.Tools.Data
{
    [CreateAssetMenu(menuName = "Configs/Tools/Tools Scene Config", fileName = "Tools_Scene_Config")]
    public class ToolsSceneConfigSO : SerializedScriptableObject
    {
        [SerializeField]
        private EquipmentSlotDefinitionSO[] _toolsSlots;

        [Tooltip("Map for specifying input commands related to a tool category")]
        [SerializeField]
        private InputToCategory[] _inputToCategoryMap;

        [Tooltip("Map for specifying interaction definitions related to a tool category")]
        [SerializeField]
        private InteractionToCategory[] _categoriesToInteractionMap;

        public EquipmentSlotDefinitionSO[] ToolsSlots => _toolsSlots;
        public InputToCategory[] InputToCategoryMap => _inputToCategoryMap;
        public InteractionToCategory[] CategoriesToInteractionMap => _categoriesToInteractionMap;
    }
}
