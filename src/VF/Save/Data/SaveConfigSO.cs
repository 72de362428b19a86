/*
 * Scene save settings asset holding the save file path and the prefabs that loading may recreate,
 * matched by their GameObject name.
 */
using UnityEngine;

namespace ElleLia.VF.Save.Data
{
    public class SaveConfigSO : ScriptableObject
    {
        [SerializeField] private string _savePath;
        [Tooltip("Prefabs that may be instantiated at runtime with an ObjectInstaller and a SaveObjectInstaller; loading recreates them by name.")]
        [SerializeField] private GameObject[] _spawnablePrefabs;

        public string SavePath => _savePath;
        public GameObject[] SpawnablePrefabs => _spawnablePrefabs;
    }
}
