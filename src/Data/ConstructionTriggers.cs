/*
 * Records what a construction piece's triggers touch: colliders on blocking layers, objects on
 * removable layers, and whether it is inside a construction area. The owner sets the masks and the
 * area layer, and Unity's trigger callbacks then keep the lists and the flag current.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    /// <summary>
    /// Unity only sends trigger messages when one of the two colliders has a Rigidbody, so this
    /// object is given one.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class ConstructionTriggers : MonoBehaviour
    {
        private readonly List<Collider> _blockers = new List<Collider>();
        private readonly List<GameObject> _toRemove = new List<GameObject>();

        public LayerMask BlockingMask { get; set; }

        public LayerMask RemovalMask { get; set; }

        public int ConstructionAreaLayer { get; set; }

        public bool IsInArea { get; private set; }

        public List<GameObject> ToRemove => _toRemove;

        public bool IsOverlapping => _blockers.Count > 0;

        public Rigidbody Rigidbody => GetComponent<Rigidbody>();

        public void OnTriggerEnter(Collider p_collider)
        {
            // IsChildOf is also true for the root itself, so every collider in this object's own
            // hierarchy is ignored.
            if (p_collider.transform == transform || p_collider.transform.IsChildOf(transform.root))
            {
                return;
            }

            // A layer is in a mask when OR-ing its bit changes nothing. Blocking is checked first,
            // so a layer in both masks only blocks.
            if ((BlockingMask == (BlockingMask | (1 << p_collider.gameObject.layer))))
            {
                if (!_blockers.Contains(p_collider))
                {
                    _blockers.Add(p_collider);
                }
            }
            else if (RemovalMask == (RemovalMask | (1 << p_collider.gameObject.layer)))
            {
                if (!_toRemove.Contains(p_collider.gameObject))
                {
                    _toRemove.Add(p_collider.gameObject);
                }
            }
        }

        public void OnTriggerExit(Collider p_collider)
        {
            if (p_collider.gameObject.layer == ConstructionAreaLayer)
            {
                IsInArea = false;
            }

            _toRemove.Remove(p_collider.gameObject);
            _blockers.Remove(p_collider);
        }

        private void OnTriggerStay(Collider p_collider)
        {
            // The flag is set here rather than on enter. Leaving any one area collider clears it
            // until a later stay callback from another area collider sets it again.
            if (IsInArea == false && p_collider.gameObject.layer == ConstructionAreaLayer)
            {
                IsInArea = true;
            }
        }
    }
}
