/*
 * Defines a warning notification backed by a localization table entry, and a scene manager that
 * prints such warnings to the Unity log.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Notification.Logic
{
    public class WarningNotification
    {
        private readonly LocalizedString _text;

        /// <summary>
        /// Resolved on each read, so the text follows the currently selected locale.
        /// </summary>
        public string Text => _text.GetLocalizedString();

        public WarningNotification(string p_key, string p_table)
        {
            // LocalizedString takes the table first and the key second, the reverse of this
            // constructor's parameter order.
            _text = new LocalizedString(p_table, p_key);
        }
    }

    public interface INotificationSceneManager
    {
        void Print(WarningNotification p_notification);
    }

    /// <summary>
    /// Shows notifications to the player; with no notification panel they go to the log.
    /// </summary>
    public class NotificationSceneManager : LogicManager<ISceneContainer>, INotificationSceneManager
    {
        public NotificationSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void Print(WarningNotification p_notification) => Debug.Log($"[Warning] {p_notification.Text}");
    }
}
