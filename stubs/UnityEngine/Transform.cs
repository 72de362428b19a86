// Stand-in for the Unity engine (UnityEngine): Transform hierarchy with local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
        }

        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => _children.Count;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            set => _localRotation = value.normalized;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
        }

        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation. Unity's lossyScale also takes
        /// rotated parents into account, so the two can differ under a rotated, non-uniformly
        /// scaled parent.
        /// </summary>
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
        }

        public Vector3 right => rotation * Vector3.right;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent || _destroyed)
            {
                return;
            }
            if (parent is not null && parent.IsChildOf(this))
            {
                Debug.LogError($"Can't parent '{name}' under its own descendant '{parent.name}'.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = _gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent is null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            bool isActive = _gameObject.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Lifecycle.Activate(_gameObject);
            }
            else if (wasActive && !isActive)
            {
                Lifecycle.Deactivate(_gameObject);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent is null ? p : _parent.TransformPoint(p);
        }

        public void TransformPoints(Span<Vector3> positions)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = TransformPoint(positions[i]);
            }
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent is null ? point : _parent.InverseTransformPoint(point);
            Vector3 q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Divide(q.x, _localScale.x), Divide(q.y, _localScale.y), Divide(q.z, _localScale.z));
        }

        public Vector3 InverseTransformVector(Vector3 vector) => InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        /// <summary>
        /// Roots always report 0 here, unlike Unity, where a root Transform's sibling index is its
        /// place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent is null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root Transform is left where it is in this stub, whereas Unity reorders it among
            // the scene's root objects.
            if (_parent is null)
            {
                return;
            }
            List<Transform> siblings = _parent._children;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is not null; t = t._parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        // Finds a child by name, or by a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// Loops over a copy of the child list taken when the loop starts, so children added or
        /// removed during the loop don't change it. Unity's enumerator instead reads children by
        /// index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        // Moves the state of 'old' onto 'replacement' (used when a GameObject gets a RectTransform).
        internal static Transform Replace(Transform old, Transform replacement)
        {
            GameObject go = old._gameObject;
            replacement._gameObject = go;
            replacement._localPosition = old._localPosition;
            replacement._localRotation = old._localRotation;
            replacement._localScale = old._localScale;
            replacement._parent = old._parent;
            if (old._parent is not null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = replacement;
            }
            foreach (Transform child in old._children)
            {
                child._parent = replacement;
                replacement._children.Add(child);
            }
            old._children.Clear();
            go._components[go._components.IndexOf(old)] = replacement;
            old._destroyed = true;
            return replacement;
        }

        internal void CopyLocalFrom(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Only stores the value in this stub. In Unity, setting anchoredPosition moves the
        /// transform's local position, and reading it reflects that position.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
    }

    public enum Space
    {
        /// <summary>
        /// Unity's Space also has World, and there Self is 1 and World is 0. Here Self is 0, and
        /// Rotate sends any other value to the world branch.
        /// </summary>
        Self
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
