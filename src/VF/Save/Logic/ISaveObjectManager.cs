using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// Saves its object's savable element into the save file, unless blocked because an owner saves it
    /// through SaveSceneObjectHandler and LoadSceneObjectHandler.
    /// </summary>
    public interface ISaveObjectManager : ILogicManager<IObjectContainer>
    {
        void SetBlockSave(bool p_block);
        void SaveSceneObjectHandler(ISaveRegisterController p_register);
        void LoadSceneObjectHandler(ILoadRegisterController p_register);
    }
}
