using System;
using ElleLia.Core.Save.Data;

namespace ElleLia.Core.Save.Logic
{
    public interface ISaveRegisterController
    {
        /// <summary>
        /// With p_defaultWhenMissing a default value is left out; GetValue with the flag reads it back as default.
        /// </summary>
        void SetValue<T>(uint p_key, T p_value, bool p_defaultWhenMissing = false);

        /// <summary>
        /// Adds a nested register and returns its id; its content is written by the callback subscribed for that id.
        /// </summary>
        Guid CreateRuntimeRegister(SaveRegisterDefinitionSO p_definition);
        Guid CreateRuntimeRegister(string p_definitionGuid);
        void SubscribeRuntimeRegisterSaveCallback(Guid p_register, Action<ISaveRegisterController> p_callback);
        void RemoveAllRuntimeElements();
    }

    public interface ILoadRegisterController
    {
        /// <summary>
        /// Runtime register load callbacks wait until every handler returns true.
        /// </summary>
        event Func<bool> OnCanProceed;

        /// <summary>
        /// A missing key throws, or gives default(T) with p_defaultWhenMissing.
        /// </summary>
        T GetValue<T>(uint p_key, bool p_defaultWhenMissing = false);
        void SubscribeRuntimeRegisterLoadCallback(Guid p_register, Action<ILoadRegisterController> p_callback);

        /// <summary>
        /// Calls back once for every runtime register of this register.
        /// </summary>
        void SubscribeRuntimeRegisterLoadCallback(Action<ILoadRegisterController> p_callback);
    }
}
