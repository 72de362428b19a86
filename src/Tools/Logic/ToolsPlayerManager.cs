/*
 * Tracks which ToolItem sits in each configured tool slot and decides whether an interaction may
 * start based on the tool at the first position. The constructor seeds one null entry per
 * configured slot. InitializeElement resolves the equipment and interaction managers and
 * subscribes the handlers, and DisposeElement removes those same subscriptions. Equipping a tool
 * fills its slot entry, and the before-unequip event clears it. When the interaction manager asks
 * whether it can start, the tool's category is checked against the config's input map and
 * definition map, and both checks must pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.Helpers;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;

namespace ElleLia.VF.Construction.Tools.Logic
{
    using Data;

    public class ToolsPlayerManager :
        LogicManager<IObjectContainer>,
        IToolsPlayerManager,
        IInitializeElement,
        IDisposeElement
    {
        private readonly ToolsSceneConfigSO _config;
        /// <summary>
        /// Holds one entry per configured slot, null while that slot holds no tool; keys are fixed
        /// at construction, so the handlers only overwrite values.
        /// </summary>
        private readonly Dictionary<EquipmentSlotDefinitionSO, ToolItem> _hashTools;
        
        private IEquipmentPlayerManager _equipmentManager;
        private IInteractionPlayerManager _interactionManager;
        
        public ToolsPlayerManager(IObjectContainer p_container, ToolsSceneConfigSO p_config) :
            base(p_container)
        {
            _config = p_config;
            _hashTools = new Dictionary<EquipmentSlotDefinitionSO, ToolItem>(p_config.ToolsSlots.Length);
            for (int i = 0; i < p_config.ToolsSlots.Length; i++)
            {
                // Dictionary.Add throws on a duplicate key, so each slot may appear only once in
                // ToolsSlots.
                _hashTools.Add(p_config.ToolsSlots[i], null);
            }
        }

        public void InitializeElement()
        {
            _equipmentManager = Container.GetElement<IEquipmentPlayerManager>();
            _interactionManager = Container.GetElement<IInteractionPlayerManager>();
            
            // DisposeElement removes these same three subscriptions.
            _equipmentManager.OnEquipped += EquipHandler;
            _equipmentManager.OnBeforeUnequipped += UnequipHandler;

            _interactionManager.OnCanStartInteraction += InteractionDelegate;
        }

        public void DisposeElement()
        {
            _equipmentManager.OnEquipped -= EquipHandler;
            _equipmentManager.OnBeforeUnequipped -= UnequipHandler;
            
            _interactionManager.OnCanStartInteraction -= InteractionDelegate;
        }

        public bool HasAnyTool()
        {
            foreach (KeyValuePair<EquipmentSlotDefinitionSO,ToolItem> kvPair in _hashTools)
            {
                if(kvPair.Value != null) return true;
            }
            return false;
        }

        public bool HasToolAtSlot(EquipmentSlotDefinitionSO p_slotDefinition)
        {
            return GetTool(p_slotDefinition) != null;
        }
        
        public bool HasToolAtSlot(int p_slotIndex)
        {
            // The index counts positions in the dictionary's enumeration, which ElementAt walks;
            // an out-of-range index reports no tool.
            if (p_slotIndex < 0 || p_slotIndex >= _hashTools.Count) return false;
            
            return _hashTools.ElementAt(p_slotIndex).Value != null;
        }

        public ToolItem GetTool(EquipmentSlotDefinitionSO p_slotDefinition)
        {
            if (_hashTools.ContainsKey(p_slotDefinition))
                return _hashTools[p_slotDefinition];
            return null;
        }

        public ToolItem GetTool(int p_slotIndex)
        {
            if (p_slotIndex < 0 || p_slotIndex >= _hashTools.Count) return null;
            
            return _hashTools.ElementAt(p_slotIndex).Value;
        }

        public IReadOnlyDictionary<EquipmentSlotDefinitionSO, ToolItem> GetTools()
        {
            return _hashTools;
        }

        /// <summary>
        /// Only ToolItems in configured slots are tracked; an empty slot, another item type or a
        /// slot not in the config leaves the entries untouched.
        /// </summary>
        private void EquipHandler(EquipmentSlot p_slot)
        {
            if (p_slot.ItemStack?.Item is not ToolItem tool || !_hashTools.ContainsKey(p_slot.Definition)) return;
            
            _hashTools[p_slot.Definition] = tool;
        }

        private void UnequipHandler(EquipmentSlot p_slot)
        {
            // This runs before the slot is emptied, so the stack is still there to confirm that
            // the outgoing item is a tool.
            if (p_slot.ItemStack == null || p_slot.ItemStack.Item is not ToolItem || !_hashTools.ContainsKey(p_slot.Definition)) return;
            
            _hashTools[p_slot.Definition] = null;
        }

        private bool InteractionDelegate()
        {
            // Only the tool at position 0 gates interactions; with no tool there, every
            // interaction may start.
            ToolItem toolItem = GetTool(0);
            if (toolItem == null) return true;

            // Either check returning false blocks the interaction.
            if (!CheckInput(toolItem)) return false;
            if (!CheckDefinitions(toolItem)) return false;

            return true;
        }
        
        private bool CheckInput(ToolItem p_tool)
        {
            InteractionInput[] inputs = null;
            
            // The first entry matching the tool's category wins, and later entries for that
            // category are ignored.
            foreach (InputToCategory category in _config.InputToCategoryMap)
            {
                if (category.Category != p_tool.ItemCategory) continue;

                inputs = category.Inputs;
                
                break; 
            }

            // No matching entry, or an empty input list, imposes no restriction.
            if (inputs is not { Length: > 0 }) return true;
            
            return inputs.Contains(_interactionManager.CurrentInput);
        }

        private bool CheckDefinitions(ToolItem p_tool)
        {
            InteractionDefinitionSO[] definitions = null;
            
            foreach (InteractionToCategory category in _config.CategoriesToInteractionMap)
            {
                if (category.Category != p_tool.ItemCategory) continue;

                definitions = category.Interactions;

                break; 
            }

            // Here only a missing entry allows everything; an entry with an empty array matches no
            // input, so the interaction is blocked.
            if (definitions == null) return true;

            foreach (InteractionDefinitionSO definition in definitions)
            {
                // Passes when the current input equals the Input of any listed definition.
                if (_interactionManager.CurrentInput == definition.Input) return true;
            }

            return false;
        }
    }
}
