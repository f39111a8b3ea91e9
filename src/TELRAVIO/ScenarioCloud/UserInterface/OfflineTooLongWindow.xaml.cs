/*
 * Lets the user retry connecting after being offline too long. Connect runs the supplied sync
 * callback and passes it a progress handler and a completion handler. The completion handler
 * re-checks the login state. It closes the window when the user is logged in and no offline day
 * count remains; otherwise it shows the failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TELRAVIO.ScenarioCloud.UserInterface
{
    /// <summary>
    /// Interaction logic for OfflineTooLongWindow.xaml
    /// </summary>
    public partial class OfflineTooLongWindow : Window
    {
        protected OfflineTooLongViewModel _viewModel;
        /// <summary>
        /// The first argument reports progress and the second, onstop, is the only path that clears
        /// ConnectInProgress after a started sync, so the callback has to invoke it when done.
        /// </summary>
        protected Action<Action<int>, Action> _syncCallback;
        public OfflineTooLongWindow(Action<Action<int>, Action> syncCallback)
        {
            InitializeComponent();
            _syncCallback = syncCallback;
            _viewModel = new OfflineTooLongViewModel(End);
            DataContext = _viewModel;
        }
        void End()
        {
            Close();
        }
        void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.SyncProgress = null;
                _viewModel.ConnectInProgress = true;
                _syncCallback(ProgressCallback, onstop);
            }
            catch
            {
                // Reached only when the callback throws synchronously.
                _viewModel.ConnectInProgress = false;
                _viewModel.ConnectSuccess = false;
            }
        }
        void ProgressCallback(int percent)
        {
            _viewModel.SyncProgress = percent.ToString();
        }
        void onstop()
        {
            var scm = ScenarioCloudManager.Get();
            // Dispatcher.Invoke applies the result on the window's thread, so onstop may be called
            // from a worker thread.
            this.Dispatcher.Invoke(() =>
            {
                _viewModel.ConnectSuccess = (scm.IsLoggedIn && !scm.GetOfflineRemainingDays().HasValue);
                _viewModel.ConnectInProgress = false;
                if (_viewModel.ConnectSuccess)
                    Close();
            });
        }
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
