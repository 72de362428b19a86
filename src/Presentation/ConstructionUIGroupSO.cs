/*
 * Asset listing the entries of one radial-menu group under a GUID. Elements returns the serialized
 * array itself, which starts empty, and the private SetNewGuid generates a GUID only when none is
 * set.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Construction.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Construction/Radial Menu/Group")]
    public class ConstructionUIGroupSO : ScriptableObject, IConstructionUIGroup
    {
        [SerializeField] private string _guid;
        public string GUID => _guid;

        [SerializeField] private ConstructionUIElementSO[] _elements = Array.Empty<ConstructionUIElementSO>();
        public IConstructionUIElement[] Elements => _elements;

        public void GenerateGuid()
        {
            this._guid = Guid.NewGuid().ToString();
        }

        private void SetNewGuid()
        {
            if (string.IsNullOrEmpty(this._guid))
                this.GenerateGuid();
        }
    }
}
