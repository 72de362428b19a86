/*
 * Groups the elements of one construction step under an index. InitializeStage must run before the
 * elements are used, because it prepares each element's resources against the given container.
 * Copy duplicates the definitions for reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Construction.Data
{
    [Serializable]
    public class ConstructionStage
    {
        public List<ConstructionStageElement> Elements => _elements;

        public int Index
        {
            get => _index;
            set => _index = value;
        }

        [SerializeField] private int _index;
        [SerializeField] private List<ConstructionStageElement> _elements;

        public ConstructionStage(int p_index)
        {
            Index = p_index;
            _elements = new List<ConstructionStageElement>();
        }

        private ConstructionStage() { }

        public void InitializeStage(IObjectContainer p_container)
        {
            // Swaps in a new list holding the same elements, so this stage no longer shares the
            // list instance it was deserialized or copied with.
            _elements = new List<ConstructionStageElement>(_elements);
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].InitializeElement(p_container);
            }
        }

        /// <summary>
        /// Each element is rebuilt through its own Copy, which carries only definition fields. The
        /// copy therefore has no resources, flags or subscribers until InitializeStage runs on it.
        /// </summary>
        public ConstructionStage Copy()
            => new ConstructionStage
            {
                _index = _index,
                _elements = _elements
                    .Select(element => element.Copy())
                    .ToList()
            };
    }
}
