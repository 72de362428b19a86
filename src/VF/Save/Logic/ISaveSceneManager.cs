using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Save.Logic
{
    public interface ISaveSceneManager : ILogicManager<ISceneContainer>
    {
        void SubscribeRegister(SaveContainerElementRefSO p_ref, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load);
        void SubscribeRegister(string p_key, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load);
        void UnsubscribeRegister(SaveContainerElementRefSO p_ref, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load);
        void UnsubscribeRegister(string p_key, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load);

        /// <summary>
        /// Writes every subscribed register and savable object to the save file.
        /// </summary>
        void Save();

        /// <summary>
        /// Recreates the objects spawned at runtime, then loads every register found in the save file; without a save file it does nothing.
        /// </summary>
        void Load();
    }
}
