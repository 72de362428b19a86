/*
 * Contract that links back to its construction, reports whether deconstruction is available, and
 * receives notice when deconstruction happens.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Construction.Logic
{
    public interface IConstructionImplementer : ILogicManager<IObjectContainer>, IInitializeElement
    {
        IConstruction Construction { get; }
        IDeconstructAvailabilityResult GetDeconstructAvailability();
        void OnConstructionDeconstruct();
    }
}
