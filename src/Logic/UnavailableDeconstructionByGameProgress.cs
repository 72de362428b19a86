

/*
 * Refusal result whose type alone tells it apart from other refusals.
 */
namespace ElleLia.VF.Construction.Logic
{
    public class UnavailableDeconstructionByGameProgress : IDeconstructAvailabilityResult
    {
        public bool CanDeconstruct => false;
    }
}
