/*
 * Plain holder grouping a stage element with its references, save handler and interactables; it
 * has no behaviour of its own.
 */
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Construction.Logic
{
    public class FunctionalObject
    {
        public ISaveObjectManager Savable;
        public IInteractableObjectManager[] Interactables;
        public ConstructionStageElement Element;
        public StageElementReferences References;
    }
}
