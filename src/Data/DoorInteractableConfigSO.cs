/*
 * Holds a door's editable settings as an asset: a name, the opening angle, the open and close
 * durations, and the Wwise events played on opening and closing. All of them are exposed
 * read-only.
 */
using UnityEngine;
using Event = AK.Wwise.Event;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(
        menuName = "Configs/Construction/Door Interactable Config")]
    public class DoorInteractableConfigSO : ScriptableObject
    {
        #region PROPERTIES

        public string DoorName => _doorName;
        public short OpenAngle => _openAngle;

        public float OpenTime => _openTime;

        public float CloseTime => _closeTime;

        public Event OpenSfx => _openDoorSfx;
        public Event CloseSfx => _closeDoorSfx;

        #endregion

        #region FIELDS

        [SerializeField]
        private string _doorName;

        /// <summary>
        /// The inspector limits this to -180..180 even though it is stored as a short.
        /// </summary>
        [Range(-180f, 180f)]
        [SerializeField]
        private short _openAngle = 120;

        [Range(0f, 5f)]
        [SerializeField]
        private float _openTime = 0.5f;

        [Range(0f, 5f)]
        [SerializeField]
        private float _closeTime = 0.5f;

        [SerializeField]
        private Event _openDoorSfx;

        [SerializeField]
        private Event _closeDoorSfx;
        #endregion
    }
}
