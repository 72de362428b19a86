/*
 * Availability result that always refuses deconstruction and carries no further detail.
 */
namespace ElleLia.VF.Construction.Logic
{
    public class UnavailableDeconstruction : IDeconstructAvailabilityResult
    {
        public bool CanDeconstruct => false;
    }
}
