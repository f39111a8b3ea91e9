/*
 * Dialog window that creates a LoginControl once its page has loaded, copies KeepCachedData into
 * it and closes when the control reports a result. If the window closes with no user, the pending
 * browser task completes as Timeout, which releases the waiting login call.
 */
using TELRAVIO.ScenarioCloud.Dtos;
using System;
using System.Windows;

namespace App.Persistence
{
    internal partial class LoginWindow : Window
    {
        internal UserDataDto LoginResult { get; private set; }
        private LoginControl lc;
        public bool KeepCachedData { get; set; } = true;
        public LoginWindow()
        {
            InitializeComponent();
            Closed += OnClosed;
        }

        private void OnLoginResult(UserDataDto result)
        {
            this.LoginResult = result;
            Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            if (LoginResult == null)
            {
                // lc is null if the window closes before its page loaded.
                lc?.CompleteBrowserLogin(new IdentityModel.OidcClient.Browser.BrowserResult { ResultType = IdentityModel.OidcClient.Browser.BrowserResultType.Timeout });
            }
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            lc = new LoginControl();
            lc.KeepCachedData = this.KeepCachedData;
            lc.LoginCompleted += OnLoginResult;
            contentHost.Children.Add(lc);
        }
    }
}
