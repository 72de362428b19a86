namespace ElleLia.VF.Items.Inventory.Data
{
    /// <summary>
    /// Upgrades applied to one item instance.
    /// </summary>
    public class ItemUpgradesController
    {
    }

    public interface IUpgradeableItem
    {
        ItemUpgradesController UpgradesController { get; }
    }
}
