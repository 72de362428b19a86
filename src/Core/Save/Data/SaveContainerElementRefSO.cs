using UnityEngine;

namespace ElleLia.Core.Save.Data
{
    /// <summary>
    /// Names the register that a scene element saves into.
    /// </summary>
    public class SaveContainerElementRefSO : ScriptableObject
    {
        [SerializeField] private string _guid;

        public string ID => _guid;
    }
}
