/*
 * Hosts a WebView2 browser that runs an OpenID Connect login and passes the resulting user data to
 * listeners. When the control loads, it picks an OIDC configuration, prepares the WebView2
 * environment, fetches the discovery document and starts OidcClient.LoginAsync with a
 * WebViewBrowser that calls back into this control. StartBrowserLogin navigates and leaves a
 * TaskCompletionSource pending. The NavigationStarting handler, CompleteWithResultType or
 * CompleteBrowserLogin then resolve it through TrySetResult, so only the first result counts.
 * LoginCompleted then fires with a UserDataDto, or with null when discovery fails.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.Dtos;
using Localization;
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace App.Persistence
{
    internal partial class LoginControl : UserControl
    {
        internal UserDataDto LoginResult { get; private set; }
        /// <summary>
        /// Pending browser round trip. StartBrowserLogin replaces it on each call, and it is
        /// completed through TrySetResult, so any later completions are ignored.
        /// </summary>
        private TaskCompletionSource<BrowserResult> _browserTcs;
        /// <summary>
        /// URI prefix that marks the end of the browser flow. StartBrowserLogin sets it and the
        /// NavigationStarting handler compares against it.
        /// </summary>
        private string _redirectUri;
        private HttpClient lLEAPAPIClient;
        private string telraVioApiTarget;
        internal event Action<UserDataDto> LoginCompleted;
        internal event Action AuthorizationStarted;
        /// <summary>
        /// Stops the login from running twice if Loaded fires more than once; nothing here sets it
        /// back to false.
        /// </summary>
        private bool _inProcess = false;
        /// <summary>
        /// When false, InitializeWebView clears the WebView2 profile's browsing data before the
        /// login starts.
        /// </summary>
        internal bool KeepCachedData { get; set; } = true;

        public LoginControl()
        {
            // Falls back to an empty target when the registry returns null.
            telraVioApiTarget = API.GetAPITargetFromRegistry() ?? string.Empty;
            lLEAPAPIClient = new HttpClient();
            InitializeComponent();
            Loaded += LoginControl_Loaded;
        }

        private async Task InitializeWebView()
        {
            // The WebView2 environment keeps its user data in a folder under the system temp path.
            await webView.EnsureCoreWebView2Async(
               await CoreWebView2Environment.CreateAsync(
                   null,
                   Path.Combine(Path.GetTempPath(), StringTable.GetText28(), StringTable.GetText344())));

            // Attached before any navigation, so the redirect back to the app can be intercepted.
            webView.CoreWebView2.NavigationStarting += browserControl_NavigationStarting;

            if (KeepCachedData == false)
            {
                await webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
            }
        }

        private async void LoginControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_inProcess)
            {
                Log.Info(StringTable.GetText345());
                return;
            }
            _inProcess = true;
            // Runs before the WebView exists; discoveryInfo supplies the discovery address,
            // authority, client id and scopes used below.
            var discoveryInfo = await OidcEnvironments.SelectConfigAsync(this.lLEAPAPIClient, this.telraVioApiTarget);
            await InitializeWebView();
            HttpClient client = new HttpClient();

            try
            {
                // Issuer name validation is turned off, so a discovery document whose issuer
                // differs from its address is still accepted.
                DiscoveryDocumentResponse discovery = await client.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest
                {
                    Address = discoveryInfo.DiscoveryDocumentAddress,
                    Policy = new DiscoveryPolicy
                    {
                        ValidateIssuerName = false
                    }
                });

                // On discovery failure, listeners receive null so the host can react, and no
                // browser flow starts.
                if (discovery.IsError)
                {
                    Log.Info(StringTable.GetText346() + discovery.Error);
                    LoginResult = null;
                    if (LoginCompleted != null)
                        LoginCompleted(LoginResult);
                    return;
                }

                // ProviderInformation is filled from the discovery result, so OidcClient uses
                // these endpoints and keys instead of loading discovery itself.
                var options = new OidcClientOptions
                {
                    Authority = discoveryInfo.Authority,
                    ClientId = discoveryInfo.ClientId,
                    Scope = discoveryInfo.Scopes,
                    RedirectUri = StringTable.GetText347(),
                    PostLogoutRedirectUri = StringTable.GetText347(),
                    Browser = new WebViewBrowser(this),
                    ProviderInformation = new IdentityModel.OidcClient.ProviderInformation
                    {
                        IssuerName = discovery.Issuer,
                        KeySet = discovery.KeySet,
                        AuthorizeEndpoint = discovery.AuthorizeEndpoint,
                        TokenEndpoint = discovery.TokenEndpoint,
                        EndSessionEndpoint = discovery.EndSessionEndpoint,
                        UserInfoEndpoint = discovery.UserInfoEndpoint
                    }
                };
                this.AuthorizationStarted?.Invoke();
                var loginRequest = new LoginRequest();
                loginRequest.FrontChannelExtraParameters = new Parameters();
                // Adds one extra front-channel parameter to the authorize request, carrying the
                // API usage value read from the registry.
                loginRequest.FrontChannelExtraParameters.Add(StringTable.GetText348(), API.GetAPIUsageBasedOnRegistry());
                // LoginAsync calls WebViewBrowser.InvokeAsync, which waits on StartBrowserLogin's
                // task until the redirect is caught, the flow is cancelled or the window times it
                // out.
                var result = await new OidcClient(options).LoginAsync(loginRequest);

                // On error LoginResult is not assigned, so listeners receive null.
                if (result.IsError)
                {
                    Log.Info(StringTable.GetText352() + result.Error);
                }
                else
                {
                    // Missing claims become empty strings; the access token is stored in
                    // expirationToken.
                    LoginResult = new UserDataDto
                    {
                        sub = result.User.FindFirst(StringTable.GetText92())?.Value ?? string.Empty,
                        given_name = result.User.FindFirst(StringTable.GetText349())?.Value ?? string.Empty,
                        family_name = result.User.FindFirst(StringTable.GetText350())?.Value ?? string.Empty,
                        email = result.User.FindFirst(StringTable.GetText351())?.Value ?? string.Empty,
                        expirationToken = result.AccessToken,
                        idToken = result.IdentityToken
                    };
                }
                if (LoginCompleted != null)
                    LoginCompleted(LoginResult);
            }
            finally
            {
                // Only the discovery client is disposed here; lLEAPAPIClient stays alive with the
                // control.
                client.Dispose();
            }
        }

        /// <summary>
        /// Uses CoreWebView2, so it needs InitializeWebView to have finished. Each call replaces
        /// the previous TaskCompletionSource.
        /// </summary>
        internal Task<BrowserResult> StartBrowserLogin(string startUrl, string endUrl)
        {
            _redirectUri = endUrl;
            _browserTcs = new TaskCompletionSource<BrowserResult>();

            webView.CoreWebView2.Navigate(startUrl);
            return _browserTcs.Task;
        }

        /// <summary>
        /// Used for cancellation; does nothing if no browser login has started.
        /// </summary>
        internal void CompleteWithResultType(BrowserResultType resultType)
        {
            _browserTcs?.TrySetResult(new BrowserResult
            {
                ResultType = resultType
            });
        }

        private void browserControl_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Case-insensitive prefix match against the redirect URI. The navigation is cancelled
            // so the redirect target never loads, and the full URI goes to OidcClient as the
            // response.
            if (e.Uri?.StartsWith(_redirectUri, StringComparison.OrdinalIgnoreCase) == true)
            {
                e.Cancel = true;
                _browserTcs?.TrySetResult(new BrowserResult
                {
                    Response = e.Uri,
                    ResultType = BrowserResultType.Success
                });
            }
        }


        /// <summary>
        /// Lets the hosting window end the flow with any result, such as a timeout when it closes.
        /// </summary>
        internal void CompleteBrowserLogin(BrowserResult result)
        {
            _browserTcs?.TrySetResult(result);
        }
    }
}
