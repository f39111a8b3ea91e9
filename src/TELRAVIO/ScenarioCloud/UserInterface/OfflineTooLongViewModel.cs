/*
 * Binding state for the offline-too-long window: whether a connect attempt is running, whether the
 * last one succeeded, and the latest sync percentage as text. Each setter raises PropertyChanged
 * through the base class so the bound view refreshes. The window supplies the close callback.
 */
using System;

namespace TELRAVIO.ScenarioCloud.UserInterface
{
    public class OfflineTooLongViewModel : ViewModelBase
    {
        public Action RequestClose { get; set; }
        private bool _connectInProgress;
        public bool ConnectInProgress
        {
            get { return _connectInProgress; }
            set
            {
                _connectInProgress = value;
                OnPropertyChanged(() => ConnectInProgress);
            }
        }
        /// <summary>
        /// Starts true, so no failure is reported before the first connect attempt.
        /// </summary>
        private bool _connectSuccess = true;
        public bool ConnectSuccess
        {
            get { return _connectSuccess; }
            set
            {
                _connectSuccess = value;
                OnPropertyChanged(() => ConnectSuccess);
            }
        }
        private string _syncProgress;
        public string SyncProgress
        {
            get { return _syncProgress; }
            set
            {
                _syncProgress = value;
                OnPropertyChanged(() => SyncProgress);
            }
        }

        public OfflineTooLongViewModel(Action closeRequest)
        {
            RequestClose = closeRequest;
        }
    }
}
