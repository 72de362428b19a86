/*
 * A register definition, identified by the GUID string set on the asset.
 */
using System;
using UnityEngine;

namespace ElleLia.Core.Save.Data
{
    public class SaveRegisterDefinitionSO : ScriptableObject
    {
        [SerializeField] private string _guid;

        /// <summary>
        /// Parsed again on each access; a malformed string makes the Guid constructor throw.
        /// </summary>
        public Guid Guid => new Guid(_guid);
    }
}
