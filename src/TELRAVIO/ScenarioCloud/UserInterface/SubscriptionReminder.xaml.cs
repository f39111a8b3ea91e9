/*
 * Shows a reminder whose layout ReminderViewModel.ApplyNagType picks from a nag type and a
 * remaining-day count. Connect switches to the login-prompt layout, shows the connection status
 * and runs the supplied sync callback. onstop then reports connected or failed without closing the
 * window. Not Now closes after a successful connect; otherwise it restores the original layout.
 */
using App.Persistence;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TELRAVIO.ScenarioCloud.UserInterface
{
    /// <summary>
    /// Interaction logic for SubscriptionReminder.xaml
    /// </summary>
    public partial class SubscriptionReminder : Window
    {
        private ReminderViewModel _viewModel;
        protected Action<Action<int>, Action> _syncCallback;
        public SubscriptionReminder(Action<Action<int>, Action> syncCallback, string noOfRemainingDays = "", string nagType = "")
        {
            InitializeComponent();
            _syncCallback = syncCallback;
            _viewModel = new ReminderViewModel(End);
            DataContext = _viewModel;
            // The day count must be an integer string, because ApplyNagType parses it with
            // int.Parse.
            showAlert(noOfRemainingDays, nagType);
        }
        void showAlert(string days, string type)
        {
            _viewModel.RemainingDays = days;
            _viewModel.NagTypeWindow = type;
            _viewModel.NotNowVisibility = true;
            _viewModel.ConnectionVisibility = false;
            _viewModel.ApplyNagType(type);
        }
        void End()
        {
            Close();
        }
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(PublicConstants.DEFAULT_SCENARIO_CLOUD_URL));
            End();
        }
        void btnNotNow_Click(object sender, RoutedEventArgs e)
        {
            // ConnectSuccess starts true, so Not Now pressed before any connect attempt closes the
            // window.
            if (!_viewModel.ConnectSuccess)
            {
                _viewModel.NotNowVisibility = true;
                _viewModel.ApplyNagType(_viewModel.NagTypeWindow);
                _viewModel.ConnectionVisibility = false;
            }
            else
                Close();
        }
        void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.ApplyNagType(Constants.USER_LOGIN_PROMPT);
                _viewModel.ConnectionVisibility = true;
                _viewModel.NotNowVisibility = false;
                _viewModel.ConnStatusText = Constants.CONNECTING;
                _syncCallback(ProgressCallback, onstop);
            }
            catch
            {
                // Reached only if the callback throws synchronously; the original nag layout comes
                // back and the attempt counts as failed.
                _viewModel.ConnectSuccess = false;
                _viewModel.ConnectionVisibility = false;
                _viewModel.NotNowVisibility = true;
                _viewModel.ApplyNagType(_viewModel.NagTypeWindow);
            }
        }
        void ProgressCallback(int percent)
        {
            // Sets the same fixed status text for every percent; the number itself is never shown.
            _viewModel.ConnStatusText = Constants.CHECKING+Constants.DONE_CHECKING;
        }
        void onstop()
        {
            var scm = ScenarioCloudManager.Get();
            // Dispatcher.Invoke applies the result on the window's thread, so onstop may run on
            // another thread. Success requires a login and no offline day count.
            this.Dispatcher.Invoke(() =>
            {
                _viewModel.ConnectSuccess = (scm.IsLoggedIn && !scm.GetOfflineRemainingDays().HasValue);
                if (_viewModel.ConnectSuccess)
                    _viewModel.ConnStatusText = Constants.CONNECTED;
                else
                    _viewModel.ConnStatusText = Constants.FAILED_CONNECT;
            });
        }
    }
}
