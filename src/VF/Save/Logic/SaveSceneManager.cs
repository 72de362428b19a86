/*
 * Gathers a scene's save data from two sources: SaveObjectManagers that put themselves in Objects,
 * and key-based save and load callbacks that other code subscribes. Save gives each key a fresh
 * RegisterData filled by its callback. It also lists the spawned objects with their prefab name
 * and pose and the keys of destroyed scene objects, then writes everything as JSON to the
 * configured path. Load runs the same steps in reverse: it respawns missing objects, destroys
 * removed scene objects, feeds objects and then registers their data, and runs the pending loads,
 * which LateTickElement keeps retrying. The constructor reads the project save manager's database,
 * so that manager must already exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Save.Data;
using UnityEngine;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// Writes the subscribed registers and the savable objects to the save file and reads them back.
    /// Runtime register loads that wait for OnCanProceed run on later frames.
    /// </summary>
    internal class SaveSceneManager : LogicManager<ISceneContainer>, ISaveSceneManager, IInitializeElement, ILateTickElement
    {
        /// <summary>
        /// Filled and emptied by the SaveObjectManagers themselves; Load also removes the scene
        /// objects it destroys.
        /// </summary>
        internal readonly List<SaveObjectManager> Objects = new();
        /// <summary>
        /// Keys of scene objects destroyed in this run, so a new run takes them away again on load.
        /// </summary>
        internal readonly HashSet<string> RemovedSceneObjects = new();

        private readonly SaveConfigSO _config;
        private readonly SaveElementsDatabaseSO _database;
        private readonly List<(string Key, Action<ISaveRegisterController> Save, Action<ILoadRegisterController> Load)> _registers = new();
        /// <summary>
        /// Shared with every RegisterController this manager creates; Load and each late tick run
        /// the ones that are ready.
        /// </summary>
        private readonly List<RegisterController> _pendingLoads = new();

        public SaveSceneManager(ISceneContainer p_container, SaveConfigSO p_config) : base(p_container)
        {
            _config = p_config;
            _database = p_container.Project.GetElement<ISaveProjectManager>(true).SaveElementsDatabase;
        }

        /// <summary>
        /// Objects created from now on were instantiated at runtime.
        /// </summary>
        internal bool IsStarted { get; private set; }

        /// <summary>
        /// Any SaveObjectManager constructed after this call takes a SpawnID and is treated as
        /// spawned at runtime.
        /// </summary>
        public void InitializeElement() => IsStarted = true;

        public void LateTickElement() => RegisterController.RunReadyLoads(_pendingLoads);

        public void SubscribeRegister(SaveContainerElementRefSO p_ref, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load) =>
            SubscribeRegister(p_ref.ID, p_save, p_load);

        public void SubscribeRegister(string p_key, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load) =>
            _registers.Add((p_key, p_save, p_load));

        public void UnsubscribeRegister(SaveContainerElementRefSO p_ref, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load) =>
            UnsubscribeRegister(p_ref.ID, p_save, p_load);

        /// <summary>
        /// The tuple matches by value: the same key and delegates equal by Delegate.Equals. A
        /// duplicate subscription loses only its first copy here.
        /// </summary>
        public void UnsubscribeRegister(string p_key, Action<ISaveRegisterController> p_save, Action<ILoadRegisterController> p_load) =>
            _registers.Remove((p_key, p_save, p_load));

        public void Save()
        {
            var file = new SaveFile { Removed = RemovedSceneObjects.ToList() };
            foreach (SaveObjectManager obj in Objects.Where(x => x.CanSave))
            {
                // Dictionary.Add throws ArgumentException when a key repeats, for example two
                // sibling scene objects with the same name, or a subscribed key equal to an object
                // key.
                file.Registers.Add(obj.Key, Write(obj.SaveSceneObjectHandler));
                if (obj.SpawnID != null)
                {
                    Transform transform = obj.Container.GameObject.transform;
                    // The pose holds seven floats: the position x, y, z, then the rotation
                    // quaternion x, y, z, w. Load reads them back in the same order.
                    Vector3 position = transform.position;
                    Quaternion rotation = transform.rotation;
                    // Unity names an instance after its prefab plus "(Clone)", so "Crate(Clone)"
                    // is stored as "Crate", the name Load matches in SpawnablePrefabs.
                    file.Spawned.Add(new SpawnData
                    {
                        ID = obj.SpawnID,
                        Prefab = obj.Container.GameObject.name.Replace("(Clone)", string.Empty),
                        Pose = new[] { position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w },
                    });
                }
            }
            foreach (var register in _registers)
            {
                file.Registers.Add(register.Key, Write(register.Save));
            }
            // Load uses the same Options to deserialize; WriteAllText replaces any earlier file.
            File.WriteAllText(_config.SavePath, JsonSerializer.Serialize(file, RegisterController.Options));
        }

        public void Load()
        {
            if (!File.Exists(_config.SavePath))
            {
                Debug.Log($"No save file at {_config.SavePath}");
                return;
            }
            var file = JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(_config.SavePath), RegisterController.Options);
            // A spawn entry is skipped when a live object already has that id as its Key, so
            // loading twice in one run does not duplicate objects.
            foreach (SpawnData spawn in file.Spawned.Where(x => Objects.All(o => o.Key != x.ID)))
            {
                // First throws InvalidOperationException when no configured prefab has the saved
                // name.
                GameObject prefab = _config.SpawnablePrefabs.First(x => x.name == spawn.Prefab);
                float[] pose = spawn.Pose;
                GameObject instance = Container.InstantiatePrefab(prefab, new Vector3(pose[0], pose[1], pose[2]), new Quaternion(pose[3], pose[4], pose[5], pose[6]), null);
                // Gives the new object the saved id in place of the fresh one it got at
                // construction, so its Key finds its register below.
                instance.GetComponent<ObjectInstaller>().ObjectContainer.GetElement<SaveObjectManager>(true).SpawnID = spawn.ID;
            }

            // Only scene objects are matched, and a copy is iterated because the loop removes from
            // Objects. Unity destroys at the end of the frame, so the removal also keeps these
            // objects out of the loading loop below.
            foreach (SaveObjectManager obj in Objects.Where(x => x.SpawnID == null && file.Removed.Contains(x.Key)).ToArray())
            {
                Objects.Remove(obj);
                UnityEngine.Object.Destroy(obj.Container.GameObject);
            }

            // Objects first, so registers that count object events (quests, achievements) end with their saved values.
            foreach (SaveObjectManager obj in Objects.ToArray())
            {
                // Objects with no entry in the file keep their current state.
                if (file.Registers.TryGetValue(obj.Key, out RegisterData data))
                {
                    obj.LoadSceneObjectHandler(CreateController(data));
                }
            }
            // Iterating a copy lets a load callback subscribe or unsubscribe without breaking the
            // loop.
            foreach (var register in _registers.ToArray())
            {
                if (file.Registers.TryGetValue(register.Key, out RegisterData data))
                {
                    register.Load(CreateController(data));
                }
            }
            // Loads that are ready finish within this call; the rest wait for LateTickElement.
            RegisterController.RunReadyLoads(_pendingLoads);
        }

        /// <summary>
        /// Gives each key its own empty RegisterData, which the callback fills through a
        /// controller.
        /// </summary>
        private RegisterData Write(Action<ISaveRegisterController> p_save)
        {
            var data = new RegisterData();
            p_save(CreateController(data));
            return data;
        }

        /// <summary>
        /// Every controller shares the database and the pending-load list.
        /// </summary>
        private RegisterController CreateController(RegisterData p_data) => new RegisterController(p_data, _database, _pendingLoads);

        /// <summary>
        /// Layout of the JSON file. Object keys and subscribed register keys share the single
        /// Registers map.
        /// </summary>
        private class SaveFile
        {
            public Dictionary<string, RegisterData> Registers { get; set; } = new();
            public List<SpawnData> Spawned { get; set; } = new();
            public List<string> Removed { get; set; } = new();
        }

        private class SpawnData
        {
            public string ID { get; set; }
            public string Prefab { get; set; }
            public float[] Pose { get; set; }
        }
    }
}
