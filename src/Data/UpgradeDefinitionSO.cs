/*
 * Empty abstract base asset type for every kind of upgrade definition.
 */
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    public abstract class UpgradeDefinitionSO : ScriptableObject
    {
    }
}
