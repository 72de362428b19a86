using UnityEngine;

namespace ElleLia.VF.Compass.Logic
{
    /// <summary>
    /// A point the compass shows while enabled.
    /// </summary>
    public class NavigationObject : MonoBehaviour
    {
        public bool Enabled { get; set; }
    }
}
