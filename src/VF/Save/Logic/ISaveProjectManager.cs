/*
 * Project-level manager contract that exposes the save elements database to scene save managers.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Data;

namespace ElleLia.VF.Save.Logic
{
    public interface ISaveProjectManager : ILogicManager<IProjectContainer>
    {
        SaveElementsDatabaseSO SaveElementsDatabase { get; }
    }
}
