/*
 * Asset holding a list of upgrade definitions, which a blueprint references. The list starts as an
 * empty array rather than null.
 */
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Configs/Construction/Upgrade Config")]
    public class UpgradeConfigSO : ScriptableObject
    {
        #region PROPERTIES

        public UpgradeDefinitionSO[] Definitions => _definitions;

        #endregion

        #region FIELDS

        [SerializeField]
        private UpgradeDefinitionSO[] _definitions = new UpgradeDefinitionSO[0];

        #endregion
    }
}
