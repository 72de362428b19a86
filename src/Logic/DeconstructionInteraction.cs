/*
 * Deconstruction-specific interaction type; all behaviour comes from the base Interaction, and the
 * distinct type is what DeconstructionController creates and subscribes to.
 */
using ElleLia.VF.Interaction.Logic;

namespace ElleLia.VF.Construction.Logic
{
    public class DeconstructionInteraction : Interaction.Logic.Interaction
    {
        #region Constructor

        /// <summary>
        /// Passes the instigator and the construction object straight to the base constructor.
        /// </summary>
        public DeconstructionInteraction(IInteractionObjectManager p_instigator, ConstructionObjectManager p_construction) : base(p_instigator, p_construction)
        { }

        #endregion
    }
}
