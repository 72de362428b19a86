/*
 * Joins its object to the scene SaveSceneManager's Objects list so that a scene save writes each
 * savable element into a child register of the object's register. Each child is keyed by the
 * element's SaveRegisterID read as a Guid. The object's Key is its SpawnID when it was created
 * after the scene started, or else its hierarchy path. Disposing a scene object records its Key in
 * RemovedSceneObjects, so a later load destroys that object again. SetBlockSave takes the object
 * out of the list, so an owner can save it through the two handlers instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using UnityEngine;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// Saves each savable element of the object in a register named by its SaveRegisterID. A scene object is
    /// keyed by its hierarchy path; an object instantiated after the scene started gets a new id and
    /// is recreated from its prefab on load.
    /// </summary>
    internal class SaveObjectManager : LogicManager<IObjectContainer>, ISaveObjectManager, IInitializeElement, IDisposeElement
    {
        private readonly SaveSceneManager _sceneManager;
        private bool _blocked;

        public SaveObjectManager(IObjectContainer p_container) : base(p_container)
        {
            _sceneManager = Container.Scene.GetElement<SaveSceneManager>(true);
            // The scene manager sets IsStarted in its InitializeElement, so this object was
            // created at runtime and gets a fresh Guid as its key; SaveSceneManager.Load
            // overwrites it with the saved id for respawned objects.
            if (_sceneManager.IsStarted)
            {
                SpawnID = Guid.NewGuid().ToString();
            }
        }

        internal string SpawnID { get; set; }
        /// <summary>
        /// For example, Door under House under the root Level gives "Level/House/Door".
        /// </summary>
        internal string Key => SpawnID ?? PathOf(Container.GameObject.transform);
        /// <summary>
        /// False when the object has no savable elements or none can save; Save then skips the
        /// object entirely, with no register and no spawn entry.
        /// </summary>
        internal bool CanSave => Savables.Any(x => x.CanSaveObject);
        private List<ISavableObjectManager> Savables => Container.GetElements<ISavableObjectManager>();

        public void InitializeElement()
        {
            // An owner that blocks saving before initialization keeps the object out of the scene
            // list from the start.
            if (!_blocked)
            {
                _sceneManager.Objects.Add(this);
            }
        }

        public void DisposeElement()
        {
            _sceneManager.Objects.Remove(this);
            // Only scene objects are recorded; a spawned object simply drops out of Objects and so
            // out of later saves.
            if (SpawnID == null)
            {
                _sceneManager.RemovedSceneObjects.Add(Key);
            }
        }

        public void SetBlockSave(bool p_block)
        {
            _blocked = p_block;
            // Removing first means a repeated unblock still leaves a single entry.
            _sceneManager.Objects.Remove(this);
            if (!p_block)
            {
                _sceneManager.Objects.Add(this);
            }
        }

        public void SaveSceneObjectHandler(ISaveRegisterController p_register)
        {
            foreach (ISavableObjectManager savable in Savables.Where(x => x.CanSaveObject))
            {
                // SaveRegisterID must be a Guid string, because new Guid throws FormatException
                // for any other format.
                savable.Save(((RegisterController)p_register).Child(new Guid(savable.SaveRegisterID), true));
            }
        }

        public void LoadSceneObjectHandler(ILoadRegisterController p_register)
        {
            // Every element is offered its data, including elements whose CanSaveObject is false
            // now.
            foreach (ISavableObjectManager savable in Savables)
            {
                RegisterController register = ((RegisterController)p_register).Child(new Guid(savable.SaveRegisterID));
                // An element with no saved child register keeps its current state.
                if (register != null)
                {
                    savable.Load(register);
                }
            }
        }

        private static string PathOf(Transform p_transform) => p_transform.parent == null ? p_transform.name : PathOf(p_transform.parent) + "/" + p_transform.name;
    }
}
