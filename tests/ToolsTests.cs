/*
 * Tests the player's tool tracking and the tool items themselves. Equipping a tool, another tool,
 * a non-tool item or nothing must update which tool the hand slot holds. A held tool's category
 * can block interactions. Schemes create the right item types, and durability, repair, sharpening,
 * save and load behave together with the events they raise. The last test checks the durability
 * value modifier on schemes, items and sharpened items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Tools.Data;
using ElleLia.VF.Construction.Tools.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.LargeResources.Logic;
using Example;
using UnityEngine;
using Xunit;

namespace Construction.Tests
{
    public class ToolsTests : SceneTest
    {
        private IToolsPlayerManager Tools => Scene.Get<IToolsPlayerManager>();

        [Fact]
        public void EquippingTheHammerTracksItInTheToolSlotUntilUnequipped()
        {
            Run("equip hammer");

            ToolItem hammer = Scene.Get<IEquipmentPlayerManager>().GetItemInHand<ToolItem>();
            // Tools are keyed by equipment slot; only the hand slot exists, and index 0 refers to
            // the same slot.
            EquipmentSlotDefinitionSO hand = Tools.GetTools().Keys.Single();
            Assert.Equal("Hammer", hammer.Name);
            Assert.True(Tools.HasAnyTool());
            Assert.True(Tools.HasToolAtSlot(hand));
            Assert.True(Tools.HasToolAtSlot(0));
            Assert.False(Tools.HasToolAtSlot(1));
            Assert.Same(hammer, Tools.GetTool(hand));
            Assert.Same(hammer, Tools.GetTool(0));
            // A slot the manager does not know returns null instead of throwing.
            Assert.Null(Tools.GetTool(ScriptableObject.CreateInstance<EquipmentSlotDefinitionSO>()));

            Run("equip axe");
            Assert.Equal("Axe", Tools.GetTool(0).Name);

            // Holding a non-tool item clears tool tracking even though the hand is not empty.
            Run("equip wood");
            Assert.False(Tools.HasAnyTool());
            Assert.Equal("Wood", Scene.Get<IEquipmentObjectManager>().GetItemInHand<Item>().Name);

            Run("equip hammer", "unequip");
            Assert.False(Tools.HasAnyTool());
            // After unequipping, the slot key stays in the dictionary with a null tool.
            Assert.Null(Tools.GetTools()[hand]);
        }

        [Fact]
        public void TheHeldToolsCategoryVetoesInteractions()
        {
            bool Carrying() => Scene.Get<ILargeResourceObjectManager>().IsCarrying;

            // The axe takes the Primary input, but its category allows no interaction: the log stays.
            Run("equip axe", "look Log", "press Interact", "release Interact", "frames 2");
            Assert.False(Carrying());
            // With the hand empty, the same Interact picks the log up, which shows the held axe
            // was what blocked it.
            Run("unequip", "press Interact", "release Interact", "frames 2");
            Assert.True(Carrying());
        }

        [Fact]
        public void SchemesCreateTheirItems()
        {
            Assert.IsType<ResourceItem>(Scene.Wood.CreateEntityInstance(Scene.Scene));
            ToolItem hammer = Assert.IsType<ToolItem>(Scene.Hammer.CreateEntityInstance(Scene.Scene));
            // A freshly created hammer starts at full durability.
            Assert.Equal(100f, hammer.GetDurabilityPercentage());
        }

        [Fact]
        public void ToolsWearRepairBreakAndSharpeningWearsOff()
        {
            // Gives the hammer scheme a stat modifier of 10 so the effect of sharpening on
            // efficiency can be measured.
            Scene.Hammer.EquippableData.Set("_statModifiers", new[] { new StatModifiersReference(1u, new[] { new StatisticModifier(10) }) });
            ToolItem hammer = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);
            List<string> events = new List<string>();
            hammer.OnDurabilityTaken += x => events.Add("taken");
            hammer.OnDurabilityRepaired += x => events.Add("repaired");
            hammer.OnDestroy += x => events.Add("destroyed");

            // Max durability is 50: taking 17 leaves 33, which is 66 percent, and repairing 100
            // caps at 50.
            hammer.TakeDurability(17);
            Assert.Equal(33f, hammer.Durability);
            Assert.Equal(66f, hammer.GetDurabilityPercentage());
            hammer.RepairDurability(100);
            Assert.Equal(50f, hammer.Durability);

            // Two sharpens raise max durability to 63 and the item's modifier from 10 to 15, while
            // the scheme keeps 10. Sharpening changes only the item's copy and raises no events.
            hammer.Sharpen(4, 25, 50);
            hammer.Sharpen(4, 25, 50);
            Assert.True(hammer.IsSharpened);
            Assert.Equal(63, hammer.MaxDurability);
            Assert.Equal(15f, hammer.StatModifiers[0].Modifiers[0].Value);
            Assert.Equal(10f, Scene.Hammer.EquippableData.StatModifiers[0].Modifiers[0].Value);
            // Saved and loaded while sharpened, the tool keeps its sharpened efficiency.
            RegisterController register = new RegisterController(new RegisterData(), null, new List<RegisterController>());
            hammer.Save(register);
            ToolItem loaded = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);
            loaded.Load(register);
            Assert.Equal(15f, loaded.StatModifiers[0].Modifiers[0].Value);
            // Repair now caps at the sharpened max of 63. Taking 3 leaves 60 with sharpening at 25
            // percent, and one more point ends it: max goes back to 50 and the modifier back to
            // 10, while durability stays at 59, above the max.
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

            // Taking 59 reaches zero and fires destroyed. Taking more at zero fires taken and
            // destroyed again.
            hammer.TakeDurability(59);
            hammer.TakeDurability(1);
            Assert.Equal(new[] { "taken", "repaired", "repaired", "taken", "taken", "taken", "destroyed", "taken", "destroyed" }, events);
        }

        [Fact]
        public void DurabilityValueModifierGrowsWithMaxDurability()
        {
            ToolDurabilityValueModifierSO modifier = Serialized.Asset<ToolDurabilityValueModifierSO>("Durability Value");
            ToolItem hammer = (ToolItem)Scene.Hammer.CreateEntityInstance(Scene.Scene);
            // At max durability 50: (50 + 12.5^1.5) / 50 ≈ 1.88. At 100 the same formula gives
            // (100 + 25^1.5) / 100 = 2.25.
            float expected = (50 + MathF.Pow(50 * 0.25f, 1.5f)) / 50;

            Assert.Equal(2.25f, modifier.GetModifier(100f), 4);
            Assert.Equal(expected, modifier.GetModifier(Scene.Hammer), 4);
            Assert.Equal(expected, modifier.GetModifier(hammer), 4);
            // Items that are not tools get a neutral modifier of 1.
            Assert.Equal(1f, modifier.GetModifier(Scene.Wood));
            Assert.Equal(1f, modifier.GetModifier(Scene.Wood.CreateEntityInstance(Scene.Scene)));
            // After this sharpen, the hammer's modifier must equal the one for max durability 100.
            hammer.Sharpen(1, 100, 0);
            Assert.Equal(modifier.GetModifier(100f), modifier.GetModifier(hammer), 4);
            Assert.True(modifier.IsValid);
        }
    }
}
