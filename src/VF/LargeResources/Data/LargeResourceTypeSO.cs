using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.LargeResources.Data
{
    /// <summary>
    /// A kind of resource carried in the hands, one at a time, such as a log.
    /// </summary>
    [CreateAssetMenu(menuName = "Databases/Large Resources/Large Resource Type")]
    public class LargeResourceTypeSO : DatabaseElementSO
    {
        [SerializeField] private string _name;
        [SerializeField] private Sprite _icon;
        [SerializeField] private AK.Wwise.Switch _itemSwitch;

        public string Name => _name;
        public Sprite Icon => _icon;
        public AK.Wwise.Switch ItemSwitch => _itemSwitch;
    }
}
