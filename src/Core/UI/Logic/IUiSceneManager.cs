using System.Collections.Generic;

namespace ElleLia.Core.UI.Logic
{
    public interface IUiSceneManager
    {
        /// <summary>
        /// The first panel of type T, or null.
        /// </summary>
        T GetPanel<T>() where T : PanelController;

        List<PanelController> GetActivePanels();
    }
}
