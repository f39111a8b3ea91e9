/*
 * Shows the subscription-ended dialog with a link to the scenario-cloud edit page, a Renew button
 * that opens the renewal link and then closes, and an Exit button. Link clicks go through
 * RequestNavigateHyperlink, which may prefix a custom scheme to the address before starting a
 * process for it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Win32;
using TELRAVIO.Data;

namespace TELRAVIO.ScenarioCloud.UserInterface
{
    /// <summary>
    /// Interaction logic for SubscriptionEndedWindow.xaml
    /// </summary>
    public partial class SubscriptionEndedWindow : Window
    {
        #region Init
        protected SubscriptionEndedViewModel _viewModel;
        public SubscriptionEndedWindow()
        {
            InitializeComponent();
            scenarioCloudLink.NavigateUri = new Uri(PublicConstants.DEFAULT_SIMUSPHERE_URL.TrimEnd('/') + PublicConstants.DEFAULT_SCENARIO_CLOUD_EDIT_PATH);
            _viewModel = new SubscriptionEndedViewModel(End);
            DataContext = _viewModel;
        }
        #endregion
        #region Event Handlers
        private void RequestNavigateHyperlink(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Uri uri = e.Uri;
                // Only the edit-page address qualifies for rewriting, matched case-insensitively
                // at both its start and its end.
                if (e.Uri.AbsoluteUri.StartsWith(PublicConstants.DEFAULT_SIMUSPHERE_URL, StringComparison.OrdinalIgnoreCase) &&
                    e.Uri.AbsoluteUri.EndsWith(PublicConstants.DEFAULT_SCENARIO_CLOUD_EDIT_PATH, StringComparison.OrdinalIgnoreCase))
                {
                    // GetValue yields null when the key or the value doesn't exist, and either
                    // case leaves the URI unchanged.
                    var chromeUsed = Registry.GetValue(PublicConstants.SIMUSPHERE_URL_REG_KEY_ENTRY_PATH, PublicConstants.SIMUSPHERE_URL_REG_KEY_VALUE_NAME, null);
                    if (chromeUsed != null && chromeUsed is int && (int)chromeUsed == 10)
                    {
                        // When the registry value is the integer 10, the scheme name is prepended
                        // to the whole absolute URI.
                        uri = new Uri(PublicConstants.SIMUSPHERE_SCHEME_NAME + e.Uri.AbsoluteUri);
                    }
                }
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
                // Handled is set only after the process starts; on an exception the error is
                // logged and Handled stays false.
                e.Handled = true;
            }
            catch(Exception ex)
            {
                Log.Error(ex, "SubscriptionEndedWindow, RequestNavigateHyperlink");
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            End();
        }
        private void btnRenew_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(PublicConstants.RENEW_LINK));
            End();
        }
        #endregion
        void End()
        {
            Close();
        }
    }
}
