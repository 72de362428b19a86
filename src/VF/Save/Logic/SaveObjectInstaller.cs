using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// Put next to the ObjectInstaller of an object whose savable element is saved to the save file.
    /// </summary>
    public class SaveObjectInstaller : ObjectContainerInstaller
    {
        public override void Install()
        {
            new SaveObjectManager(Container);
        }
    }
}
