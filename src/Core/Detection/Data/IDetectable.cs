/*
 * Lets an object be located by position through its Transform.
 */
using UnityEngine;

namespace ElleLia.Core.Detection.Data
{
    public interface IDetectable
    {
        Transform DetectableTransform { get; }
    }
}
