/*
 * Refusal result that also carries a settable array of large-resource strings; CanDeconstruct is
 * always false.
 */
using ElleLia.VF.LargeResources.Data;

namespace ElleLia.VF.Construction.Logic
{
    public class UnavailableDeconstructionWithLargeResources : IDeconstructAvailabilityResult
    {
        public bool CanDeconstruct => false;

        public string[] LargeResources { get; set; }
    }
}
