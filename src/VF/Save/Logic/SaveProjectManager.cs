/*
 * Project-level save manager that only holds the injected save elements database; SaveSceneManager
 * reads it through the project container when constructed.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Data;

namespace ElleLia.VF.Save.Logic
{
    internal class SaveProjectManager : LogicManager<IProjectContainer>, ISaveProjectManager
    {
        public SaveElementsDatabaseSO SaveElementsDatabase { get; }

        public SaveProjectManager(IProjectContainer p_container, SaveElementsDatabaseSO p_database) : base(p_container)
        {
            SaveElementsDatabase = p_database;
        }
    }
}
