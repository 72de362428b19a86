/*
 * Item data for a resource that carries one prefab. GetPrefab returns that prefab for every gender
 * and whether or not it is for the player.
 */
using System;
using ElleLia.VF.Items.Data;
using UnityEngine;
using UnityEngine.Analytics;

namespace ElleLia.VF.Construction.Data
{
    [Serializable]
    public class ResourceData : ItemData, IPrefabItemData
    {
        #region FIELDS

        [SerializeField]
        private GameObject _prefab;

        #endregion

        #region FUNCTIONS

        public GameObject GetPrefab(Gender p_gender, bool p_forPlayer) => _prefab;

        #endregion
    }
}
