/*
 * Declares the player's tool lookup: it checks for and fetches a ToolItem by equipment slot
 * definition or by slot index, checks for any tool at all, and gives a read-only view of all tools
 * keyed by slot definition.
 */
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;

namespace ElleLia.VF.Construction.Tools.Logic
{
    public interface IToolsPlayerManager : ILogicManager<IObjectContainer>
    {
        bool HasAnyTool();
        bool HasToolAtSlot(EquipmentSlotDefinitionSO p_slotDefinition);
        bool HasToolAtSlot(int p_slotIndex);

        ToolItem GetTool(EquipmentSlotDefinitionSO p_slotDefinition);
        ToolItem GetTool(int p_slotIndex);

        IReadOnlyDictionary<EquipmentSlotDefinitionSO, ToolItem> GetTools();
    }
}
