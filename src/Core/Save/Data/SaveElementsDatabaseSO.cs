/*
 * Indexes the register definitions set on this asset by their GUID, so a runtime register can be
 * created from a GUID string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElleLia.Core.Save.Data
{
    public class SaveElementsDatabaseSO : ScriptableObject
    {
        [SerializeField] private SaveRegisterDefinitionSO[] _registers;

        private Dictionary<Guid, SaveRegisterDefinitionSO> _guidToRegister;

        /// <summary>
        /// Built on first access and then cached, so later edits to _registers are not seen; two
        /// definitions with the same GUID make ToDictionary throw.
        /// </summary>
        public Dictionary<Guid, SaveRegisterDefinitionSO> GuidToRegister => _guidToRegister ??= _registers.ToDictionary(x => x.Guid);
    }
}
