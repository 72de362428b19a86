/*
 * Receives a built upgrade's definition, typed to any UpgradeDefinitionSO subclass.
 */
using ElleLia.VF.Construction.Data;

namespace ElleLia.VF.Construction.Logic
{
    internal interface IConstructUpgradeListener
    {
        void UpgradeBuiltHandler<TDefinition>(TDefinition p_definition) where TDefinition : UpgradeDefinitionSO;
    }
}
