using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Statistics.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Tools.Data;
using ElleLia.VF.Construction.Tools.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using Example;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    public class ToolsTests : SceneTest
    {
        private IToolsPlayerManager Tools => Scene.Get<IToolsPlayerManager>();

        private static ItemReference Reference(ItemSchemeSO p_scheme, int p_amount) => Serialized.Value<ItemReference>("_itemScheme", p_scheme, "_amount", p_amount);

        [Fact]
        public void EquippingTheHammerTracksItInTheToolSlotUntilUnequipped()
        {
            Run("equip hammer");

            ToolItem hammer = Scene.Get<IEquipmentPlayerManager>().GetItemInHand<ToolItem>();
            EquipmentSlotDefinitionSO hand = Tools.GetTools().Keys.Single();
            Assert.Equal("Hammer", hammer.Name);
            Assert.True(Tools.HasAnyTool());
            Assert.True(Tools.HasToolAtSlot(hand));
            Assert.True(Tools.HasToolAtSlot(0));
            Assert.False(Tools.HasToolAtSlot(1));
            Assert.Same(hammer, Tools.GetTool(hand));
            Assert.Same(hammer, Tools.GetTool(0));
            Assert.Null(Tools.GetTool(ScriptableObject.CreateInstance<EquipmentSlotDefinitionSO>()));

            Run("equip axe");
            Assert.Equal("Axe", Tools.GetTool(0).Name);

            Run("equip wood");
            Assert.False(Tools.HasAnyTool());
            Assert.Equal("Wood", Scene.Get<IEquipmentObjectManager>().GetItemInHand<Item>().Name);

            Run("equip hammer", "unequip");
            Assert.False(Tools.HasAnyTool());
            Assert.Null(Tools.GetTools()[hand]);
        }

        [Fact]
        public void TheHeldToolsCategoryVetoesInteractions()
        {
            IInteractionPlayerManager interaction = Scene.Get<IInteractionPlayerManager>();
            ToolsSceneConfigSO config = (ToolsSceneConfigSO)Tools.Get("_config");
            bool CanStart(InteractionInput p_input)
            {
                interaction.Set("CurrentInput", p_input);
                return ((Func<bool>)interaction.Get("OnCanStartInteraction")).GetInvocationList().All(x => ((Func<bool>)x)());
            }

            Assert.True(CanStart(InteractionInput.Secondary));
            Run("equip hammer");
            Assert.True(CanStart(InteractionInput.Primary));
            Assert.True(CanStart(InteractionInput.Secondary));
            Run("equip axe");
            // Primary is listed and the axe has no interaction entry; Secondary is another input.
            Assert.True(CanStart(InteractionInput.Primary));
            Assert.False(CanStart(InteractionInput.Secondary));
            config.InputToCategoryMap[1].Set("_inputs", new InteractionInput[0]);
            Assert.True(CanStart(InteractionInput.Secondary));

            Run("equip hammer");
            InteractionToCategory hammerInteractions = config.CategoriesToInteractionMap[0];
            hammerInteractions.Set("_interactions", new[] { hammerInteractions.Interactions[0] });
            Assert.True(CanStart(InteractionInput.Primary));
            Assert.False(CanStart(InteractionInput.Secondary));
            hammerInteractions.Set("_interactions", new InteractionDefinitionSO[0]);
            Assert.False(CanStart(InteractionInput.Primary));
        }

        [Fact]
        public void SchemesCreateTheirItems()
        {
            Item wood = Scene.Wood.CreateEntityInstance(Scene.Scene);
            ToolItem hammer = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);
            ToolItem other = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);

            Assert.IsType<ResourceItem>(wood);
            Assert.Equal(1ul, wood.ID.Value);
            Assert.Equal(100f, wood.GetDurabilityPercentage());
            Assert.Equal(3ul, hammer.ID.Value);
            Assert.NotEqual(hammer.GUID, other.GUID);
            Assert.Same(Scene.HammersCategory, hammer.ItemCategory);
            Assert.Equal(ToolData.Tier.COPPER, hammer.Tier);
            Assert.Equal(50, hammer.MaxDurability);
            Assert.Equal(50f, hammer.Durability);
        }

        [Fact]
        public void InventoryRemovesAllOrNothingAndKeepsLockedAmounts()
        {
            IInventoryObjectManager inventory = Scene.Get<IInventoryObjectManager>();
            ItemReference[] woodAndStone = { Reference(Scene.Wood, 20), Reference(Scene.Stone, 20) };
            UlongID wood = new UlongID(1);

            inventory.Add(Scene.Wood, "test", 5);
            inventory.Add(Scene.Hammer, "test", 1);
            Assert.Single(inventory.ItemStacksLookup[wood]);
            Assert.Equal(35, inventory.GetStack(woodAndStone[0]).Amount);
            Assert.Equal(2, inventory.ItemStacksLookup[new UlongID(3)].Count);
            Assert.False(inventory.Remove(woodAndStone));
            Assert.Equal(35, inventory.GetStack(wood).Amount);

            Assert.True(inventory.LockItem(wood, 30));
            Assert.False(inventory.LockItem(wood, 6));
            Assert.False(inventory.Remove(inventory.GetStack(wood).Item, 6));
            Assert.False(inventory.HasItems(new[] { Reference(Scene.Wood, 6) }));
            Assert.True(inventory.UnlockItem(wood, 30));
            Assert.False(inventory.UnlockItem(wood, 1));
            Assert.True(inventory.Remove(inventory.GetStack(wood).Item, 35));
            Assert.Null(inventory.GetStack(wood));
        }

        [Fact]
        public void ToolsWearRepairBreakAndSharpeningWearsOff()
        {
            Scene.Hammer.EquippableData.Set("_statModifiers", new[] { new StatModifiersReference(1u, new[] { new StatisticModifier(10) }) });
            ToolItem hammer = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);
            List<string> events = new List<string>();
            hammer.OnDurabilityTaken += x => events.Add("taken");
            hammer.OnDurabilityRepaired += x => events.Add("repaired");
            hammer.OnDestroy += x => events.Add("destroyed");

            hammer.TakeDurability(17);
            Assert.Equal(33f, hammer.Durability);
            Assert.Equal(66f, hammer.GetDurabilityPercentage());
            hammer.RepairDurability(100);
            Assert.Equal(50f, hammer.Durability);

            hammer.Sharpen(4, 25, 50);
            hammer.Sharpen(4, 25, 50);
            Assert.True(hammer.IsSharpened);
            Assert.Equal(63, hammer.MaxDurability);
            Assert.Equal(15f, hammer.StatModifiers[0].Modifiers[0].Value);
            Assert.Equal(10f, Scene.Hammer.EquippableData.StatModifiers[0].Modifiers[0].Value);
            hammer.RepairDurability(100);
            Assert.Equal(63f, hammer.Durability);
            hammer.TakeDurability(3);
            Assert.Equal(25f, hammer.SharpenedPercentage);
            hammer.TakeDurability(1);
            Assert.False(hammer.IsSharpened);
            Assert.Equal(50, hammer.MaxDurability);
            Assert.Equal(59f, hammer.Durability);
            Assert.Equal(10f, hammer.StatModifiers[0].Modifiers[0].Value);
            Assert.DoesNotContain("destroyed", events);

            hammer.TakeDurability(59);
            hammer.TakeDurability(1);
            Assert.Equal(new[] { "taken", "repaired", "repaired", "taken", "taken", "taken", "destroyed", "taken", "destroyed" }, events);
        }

        [Fact]
        public void DurabilityValueModifierGrowsWithMaxDurability()
        {
            ToolDurabilityValueModifierSO modifier = Serialized.Asset<ToolDurabilityValueModifierSO>("Durability Value");
            ToolItem hammer = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);
            float expected = (50 + MathF.Pow(50 * 0.25f, 1.5f)) / 50;

            Assert.Equal(2.25f, modifier.GetModifier(100f), 4);
            Assert.Equal(expected, modifier.GetModifier(Scene.Hammer), 4);
            Assert.Equal(expected, modifier.GetModifier(hammer), 4);
            Assert.Equal(1f, modifier.GetModifier(Scene.Wood));
            Assert.Equal(1f, modifier.GetModifier(Scene.Wood.CreateEntityInstance(Scene.Scene)));
            hammer.Sharpen(1, 100, 0);
            Assert.Equal(modifier.GetModifier(100f), modifier.GetModifier(hammer), 4);
            Assert.True(modifier.IsValid);
        }
    }
}
