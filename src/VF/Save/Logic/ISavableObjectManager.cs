using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// An object's element that the object's ISaveObjectManager saves under SaveRegisterID.
    /// </summary>
    public interface ISavableObjectManager
    {
        string SaveRegisterID { get; }
        bool CanSaveObject { get; }
        void Save(ISaveRegisterController p_register);
        void Load(ILoadRegisterController p_register);
    }
}
