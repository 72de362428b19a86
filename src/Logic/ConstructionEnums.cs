/*
 * Declares construction lifecycle states and build condition flags, where ALL combines the four
 * conditions into 15.
 */
using System;

namespace ElleLia.VF.Construction.Logic
{
    public enum ConstructionState
    {
        None,
        Visualizer,
        Site,
        Built,
        Disabled
    }

    [Flags]
    public enum ConstructionBuildCondition
    {
        NONE = 0,
        HAS_MATERIALS = 1,
        IN_GROUND = 2,
        IN_AREA = 4,
        NON_OVERLAPPING = 8,
        ALL = HAS_MATERIALS | IN_GROUND | IN_AREA | NON_OVERLAPPING
    }
}
