/*
 * Bundles the data of one interaction with a construction site element: the instigator and site go
 * to the base interaction, while the hit point and, optionally, the equipment, tool and resource
 * are kept here.
 */
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;

namespace ElleLia.VF.Construction.Logic
{
    public class ConstructionInteraction : Interaction.Logic.Interaction
    {
        /// <summary>
        /// Set from the same site passed to the base constructor, but unlike the get-only
        /// properties it can be reassigned later.
        /// </summary>
        public IConstructionSite ConstructionSite;
        
        public IEquipmentObjectManager InstigatorEq { get; }
        public ConstructionStageElement Element { get; }
        public ToolItem Tool { get; }
        public Item Resource { get; }
        public int ResourceAmount { get; }
        public RaycastHit RaycastHit { get; }

        /// <summary>
        /// With this constructor alone, InstigatorEq, Tool and Resource stay null and
        /// ResourceAmount stays 0.
        /// </summary>
        public ConstructionInteraction(IInteractionObjectManager p_instigator, IConstructionSite p_site, ConstructionStageElement p_element, RaycastHit p_raycastHit) : base(p_instigator, p_site)
        {
            ConstructionSite = p_site;
            Element = p_element;
            RaycastHit = p_raycastHit;
        }

        /// <summary>
        /// Chains to the shorter constructor, so site, element and hit are set before the
        /// equipment, tool and resource values.
        /// </summary>
        public ConstructionInteraction(IInteractionObjectManager p_instigator, IEquipmentObjectManager p_eq, IConstructionSite p_site, ConstructionStageElement p_element, ToolItem p_tool, Item p_resource, int p_resourceAmount, RaycastHit p_raycastHit) : this(p_instigator, p_site, p_element, p_raycastHit)
        {
            InstigatorEq = p_eq;
            Resource = p_resource;
            ResourceAmount = p_resourceAmount;
            Tool = p_tool;
        }
    }
}
