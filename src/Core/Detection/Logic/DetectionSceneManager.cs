/*
 * Keeps scene-wide lists of detectable objects keyed by type and answers range queries over them.
 * Each call uses its compile-time T, not the object's runtime type. An object added as one type is
 * found only by queries for that same type, and removing it must use that type too.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using UnityEngine;

namespace ElleLia.Core.Detection.Logic
{
    public interface IDetectionSceneManager
    {
        void AddDetectableElement<T>(T p_element) where T : IDetectable;
        void RemoveDetectableElement<T>(T p_element) where T : IDetectable;
        List<T> GetAllDetectablesOfTypeInRange<T>(Transform p_origin, float p_range) where T : IDetectable;
    }

    /// <summary>
    /// Detectables registered under the type they were added as.
    /// </summary>
    public class DetectionSceneManager : LogicManager<ISceneContainer>, IDetectionSceneManager
    {
        /// <summary>
        /// Each list holds only objects added under its key type, which is why the cast back to T
        /// is valid.
        /// </summary>
        private readonly Dictionary<Type, List<IDetectable>> _detectables = new Dictionary<Type, List<IDetectable>>();

        public DetectionSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void AddDetectableElement<T>(T p_element) where T : IDetectable
        {
            if (!_detectables.TryGetValue(typeof(T), out List<IDetectable> list))
            {
                _detectables[typeof(T)] = list = new List<IDetectable>();
            }
            // Duplicates are kept; adding an object twice needs two removals, because List.Remove
            // drops only the first match.
            list.Add(p_element);
        }

        public void RemoveDetectableElement<T>(T p_element) where T : IDetectable
        {
            // Removing under a type never added, or removing an object not in the list, does
            // nothing.
            if (_detectables.TryGetValue(typeof(T), out List<IDetectable> list))
            {
                list.Remove(p_element);
            }
        }

        /// <summary>
        /// The detectables within range of the origin, leaving out the one at the origin itself.
        /// </summary>
        public List<T> GetAllDetectablesOfTypeInRange<T>(Transform p_origin, float p_range) where T : IDetectable
        {
            List<T> result = new List<T>();
            if (_detectables.TryGetValue(typeof(T), out List<IDetectable> list))
            {
                foreach (IDetectable detectable in list)
                {
                    // The origin's own Transform is excluded by reference. The range is inclusive:
                    // with range 5, an object exactly 5 units away is returned.
                    if (detectable.DetectableTransform != p_origin &&
                        Vector3.Distance(detectable.DetectableTransform.position, p_origin.position) <= p_range)
                    {
                        result.Add((T)detectable);
                    }
                }
            }
            // Empty, not null, when the type was never registered or nothing is in range.
            return result;
        }
    }
}
