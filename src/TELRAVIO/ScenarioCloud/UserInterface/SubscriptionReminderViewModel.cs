/*
 * Bindings for the reminder window: a converter that turns booleans and strings into Visibility,
 * and ReminderViewModel, whose flags each drive one panel. ApplyNagType hides eight panel flags,
 * then shows some of them according to the nag type and the parsed remaining-day count. The
 * connection and Not Now flags are left to the window. Every property setter raises
 * PropertyChanged except those of NagTypeWindow and RequestClose.
 */
using TELRAVIO.ScenarioCloud;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TELRAVIO.ScenarioCloud.UserInterface
{
    /// <summary>
    /// One-way converter: true or a non-empty string means Visible. Null, false, an empty string or
    /// any other type means Collapsed.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
          Object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter whose text starts with "i" in any case, such as "Invert", flips the
            // result.
            Boolean reverse = parameter != null &&
                              parameter.ToString().ToLower().StartsWith("i");
            Boolean flag = false;
            if (value == null)
            {
                flag = false;
            }
            else if (value is Boolean)
            {
                flag = (Boolean)value;
            }
            else if (value is String)
            {
                // Only null and "" count as empty, so a whitespace-only string yields true.
                flag = !String.IsNullOrEmpty(value as String);
            }

            if (reverse)
                return flag ? Visibility.Collapsed : Visibility.Visible;
            else
                return flag ? Visibility.Visible : Visibility.Collapsed;
        }

        public Object ConvertBack(Object value, Type targetType,
          Object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }

    }
}
namespace App.Persistence
{
    class ReminderViewModel:TELRAVIO.ScenarioCloud.UserInterface.ViewModelBase
    {
        /// <summary>
        /// Stored without raising PropertyChanged. The window reads it back to restore the starting
        /// layout after Not Now or a failed connect.
        /// </summary>
        private string _nagtypeWindow = Constants.USER_LOGIN_PROMPT;
        public string NagTypeWindow
        {
            get { return _nagtypeWindow; }
            set
            {
                _nagtypeWindow = value;
            }
        }
        private bool _offlinevisibility;
        public bool OfflineVisibility
        {
            get { return _offlinevisibility; }
            set
            {
                _offlinevisibility = value;
                OnPropertyChanged(() => OfflineVisibility);
            }
        }
        private bool _subscriptionvisibility;
        public bool SubscriptionVisibility
        {
            get { return _subscriptionvisibility; }
            set
            {
                _subscriptionvisibility = value;
                OnPropertyChanged(() => SubscriptionVisibility);
            }
        }
        private bool _subscriptioncountdownvisibility;
        public bool SubscriptionCountdownVisibility
        {
            get { return _subscriptioncountdownvisibility; }
            set
            {
                _subscriptioncountdownvisibility = value;
                OnPropertyChanged(() => SubscriptionCountdownVisibility);
            }
        }
        private bool _subscriptioncommonvisibility;
        public bool SubscriptionCommonVisibility
        {
            get { return _subscriptioncommonvisibility; }
            set
            {
                _subscriptioncommonvisibility = value;
                OnPropertyChanged(() => SubscriptionCommonVisibility);
            }
        }
        private bool _subscriptionrenewvisibility;
        public bool SubscriptionRenewVisibility
        {
            get { return _subscriptionrenewvisibility; }
            set
            {
                _subscriptionrenewvisibility = value;
                OnPropertyChanged(() => SubscriptionRenewVisibility);
            }
        }
        private bool _subscriptionlastdaysvisibility;
        public bool SubscriptionLastDaysVisibility
        {
            get { return _subscriptionlastdaysvisibility; }
            set
            {
                _subscriptionlastdaysvisibility = value;
                OnPropertyChanged(() => SubscriptionLastDaysVisibility);
            }
        }
        private bool _connectionvisibility;
        public bool ConnectionVisibility
        {
            get { return _connectionvisibility; }
            set
            {
                _connectionvisibility = value;
                OnPropertyChanged(() => ConnectionVisibility);
            }
        }
        private bool _connectvisibility;
        public bool ConnectVisibility
        {
            get { return _connectvisibility; }
            set
            {
                _connectvisibility = value;
                OnPropertyChanged(() => ConnectVisibility);
            }
        }
        private bool _notnowvisibility;
        public bool NotNowVisibility
        {
            get { return _notnowvisibility; }
            set
            {
                _notnowvisibility = value;
                OnPropertyChanged(() => NotNowVisibility);
            }
        }
        /// <summary>
        /// The window sets this to the connecting, checking, connected or failed text during a
        /// connect attempt.
        /// </summary>
        private string _connstatustext = Constants.USER_LOGIN_PROMPT;
        public string ConnStatusText
        {
            get { return _connstatustext; }
            set
            {
                _connstatustext = value;
                OnPropertyChanged(() => ConnStatusText);
            }
        }

        /// <summary>
        /// After ApplyNagType, at most one of OfflineTooLongVisibility and OfflineVisibility is
        /// true, since only the offline branch sets either of them.
        /// </summary>
        private bool _offlinetoolongvisibility;
        public bool OfflineTooLongVisibility
        {
            get { return _offlinetoolongvisibility; }
            set
            {
                _offlinetoolongvisibility = value;
                OnPropertyChanged(() => OfflineTooLongVisibility);
            }
        }



        /// <summary>
        /// Starts true, which the window treats as no failed attempt yet.
        /// </summary>
        private bool _connectsuccess = true;
        public bool ConnectSuccess
        {
            get { return _connectsuccess; }
            set
            {
                _connectsuccess = value;
                OnPropertyChanged(() => ConnectSuccess);
            }
        }
        public Action RequestClose { get; set; }
        /// <summary>
        /// Holds the day count as text; ApplyNagType parses it, so it must contain an integer
        /// whenever that method runs.
        /// </summary>
        private string _remaindays = Constants.USER_LOGIN_PROMPT;
        public string RemainingDays
        {
            get { return _remaindays; }
            set
            {
                _remaindays = value;
                OnPropertyChanged(() => RemainingDays);
            }
        }
        /// <summary>
        /// Only ApplyNagType sets this, to the tomorrow or today text; other day counts leave the
        /// previous text in place.
        /// </summary>
        private string _remainingtxt = Constants.USER_LOGIN_PROMPT;
        public string RemainingTxt
        {
            get { return _remainingtxt; }
            set
            {
                _remainingtxt = value;
                OnPropertyChanged(() => RemainingTxt);
            }
        }
        public void ApplyNagType(string type= Constants.USER_LOGIN_PROMPT)
        {
            // Parsing comes first, so a non-integer RemainingDays throws FormatException before
            // any flag changes.
            int Remainingday = int.Parse(_remaindays);
            // All eight panel flags are cleared first so no panel from an earlier call stays
            // visible; each assignment raises its own PropertyChanged.
            OfflineVisibility = false;
            OfflineTooLongVisibility = false;
            SubscriptionVisibility = false;
            ConnectVisibility = false;
            SubscriptionLastDaysVisibility = false;
            SubscriptionCommonVisibility = false;
            SubscriptionCountdownVisibility = false;
            SubscriptionRenewVisibility = false;

            // String equality with CloudSettings.CacheDirectory selects the offline layout, which
            // always shows the connect button.
            if (type == CloudSettings.CacheDirectory)
            {
                SubscriptionVisibility = false;
                // A day count above InitialAttempts and at most MaxAttempts shows the
                // offline-too-long panel; any other count shows the plain offline panel.
                if (Remainingday <= CloudSettings.MaxAttempts && Remainingday > CloudSettings.InitialAttempts)
                    OfflineTooLongVisibility = true;
                else
                    OfflineVisibility = true;
                ConnectVisibility = true;
            }
            else if (type == CloudSettings.CacheFileName)
            {
                // The CacheFileName type always shows renewal. Counts from 0 to 10 show the
                // countdown; any other count shows the general subscription panel.
                SubscriptionRenewVisibility = true;
                OfflineVisibility = false;
                if (Remainingday <= 10 && Remainingday >= 0)
                {
                    SubscriptionCommonVisibility = true;
                    SubscriptionCountdownVisibility = true;
                    // Days 1 and 0 swap the countdown for the last-days panel, with tomorrow or
                    // today text. For example, "1" leaves Renew, Common and LastDays visible,
                    // while "5" leaves Renew, Common and Countdown visible.
                    if (Remainingday == 1)
                    {
                        SubscriptionCountdownVisibility = false;
                        SubscriptionLastDaysVisibility = true;
                        RemainingTxt = LocalizedStrings.License_Expires_Tomorrow;
                    }
                    if (Remainingday == 0)
                    {
                        SubscriptionCountdownVisibility = false;
                        SubscriptionLastDaysVisibility = true;
                        RemainingTxt = LocalizedStrings.License_Expires_Today;
                    }
                }
                else
                {
                    // Negative counts and counts above 10, such as "15", leave only Renew and
                    // Subscription visible.
                    SubscriptionLastDaysVisibility = false;
                    SubscriptionCommonVisibility = false;
                    SubscriptionCountdownVisibility = false;
                    SubscriptionVisibility = true;
                }
            }
            else
            {
                // Any other type keeps every panel flag hidden after the reset above.
                OfflineVisibility = false;
                OfflineTooLongVisibility = false;
                SubscriptionVisibility = false;
                ConnectVisibility = false;
            }

        }
        public ReminderViewModel(Action closeRequest)
        {
            RequestClose = closeRequest;
        }
    }
}
