/*
 * Default construction implementer for an object container. It fetches the container's
 * construction when its element is initialized, does nothing on deconstruction, and reports
 * deconstruction as available every time it is asked.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Construction.Logic
{
    public sealed class ConstructionDefaultImplementerManager : LogicManager<IObjectContainer>, IConstructionImplementer
    {
        public IConstruction Construction { get; private set; }

        public ConstructionDefaultImplementerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void InitializeElement()
        {
            Construction = Container.GetElement<IConstruction>();
        }

        public void OnConstructionDeconstruct()
        {
        }

        public IDeconstructAvailabilityResult GetDeconstructAvailability()
        {
            return new AvailableDeconstruction();
        }
    }
}
