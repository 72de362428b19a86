using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ElleLia.Core.UI.Data
{
    /// <summary>
    /// A part of a panel: its named references and the rows created under it at runtime.
    /// </summary>
    public class UiElement : MonoBehaviour
    {
        [SerializeField] private string[] _referenceNames;
        [SerializeField] private Object[] _references;
        [SerializeField] private GameObject _runtimeElementPrefab;

        private readonly List<GameObject> _runtimeElements = new List<GameObject>();

        public T GetReference<T>(string p_name) where T : Object => (T)_references[Array.IndexOf(_referenceNames, p_name)];

        /// <summary>
        /// The prefab is kept inactive, so its clone is activated.
        /// </summary>
        public GameObject AddRuntimeElement()
        {
            GameObject element = Instantiate(_runtimeElementPrefab, transform);
            element.SetActive(true);
            _runtimeElements.Add(element);
            return element;
        }

        public void DestroyAllRuntimeElements()
        {
            foreach (GameObject element in _runtimeElements)
            {
                Destroy(element);
            }
            _runtimeElements.Clear();
        }
    }
}
