/*
 * Availability result that always allows deconstruction; CanDeconstruct is fixed true.
 */
namespace ElleLia.VF.Construction.Logic
{
    public class AvailableDeconstruction : IDeconstructAvailabilityResult
    {
        public bool CanDeconstruct => true;
    }
}
