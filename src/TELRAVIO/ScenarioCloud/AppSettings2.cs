/*
 * Stores two user-scoped integers, read and written through the settings indexer under their
 * property names; both start at -1 until set.
 */
using System.Configuration;

namespace TELRAVIO.ScenarioCloud
{
    /// <summary>
    /// user settings: how often the nag windows are still shown (-1: not counting)
    /// </summary>
    internal sealed class AppSettings2 : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that calls from several threads are
        /// serialized. Changed values reach disk only when Save is called on it.
        /// </summary>
        public static AppSettings2 Default { get; } = (AppSettings2)Synchronized(new AppSettings2());

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int nagOfflineTooLongCounter
        {
            get { return (int)this[nameof(nagOfflineTooLongCounter)]; }
            set { this[nameof(nagOfflineTooLongCounter)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int nagSubscriptionEndedCounter
        {
            get { return (int)this[nameof(nagSubscriptionEndedCounter)]; }
            set { this[nameof(nagSubscriptionEndedCounter)] = value; }
        }
    }
}
