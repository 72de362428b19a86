/*
 * Forwards built-upgrade notifications to a callback only when the definition is of type T, so one
 * listener type can filter a shared stream of upgrade events by definition type.
 */
using System;

namespace ElleLia.VF.Construction.Logic
{
    public class ConstructUpgradeListener<T> : IConstructUpgradeListener where T : Data.UpgradeDefinitionSO
    {
        private readonly Action<T> _callback;

        #region Constructor

        /// <summary>
        /// Internal, so instances are made only from this assembly; a null callback is allowed and
        /// makes the handler a no-op.
        /// </summary>
        internal ConstructUpgradeListener(Action<T> p_callback)
        {
            _callback = p_callback;
        }

        #endregion
        #region Public - Methods

        public void UpgradeBuiltHandler<TDefinition>(TDefinition p_definition) where TDefinition : Data.UpgradeDefinitionSO
        {
            // The pattern match drops definitions of any other type, and also a null definition,
            // without calling back.
            if (p_definition is T definition)
            { _callback?.Invoke(definition); }
        }

        #endregion
    }
}
