/*
 * Adapter that lets OidcClient drive the login through a LoginControl's WebView2. InvokeAsync
 * hands the start and end URLs to the control and returns the control's pending task. Cancelling
 * the token completes that task as UserCancel.
 */
using IdentityModel.OidcClient.Browser;
using System.Threading;
using System.Threading.Tasks;

namespace App.Persistence
{
    internal class WebViewBrowser : IBrowser
    {
        private readonly LoginControl _parent;

        public WebViewBrowser(LoginControl parent)
        {
            _parent = parent;
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            cancellationToken.Register(CancelWaitTaskFromTerminating);
            return _parent.StartBrowserLogin(options.StartUrl, options.EndUrl);
        }

        void CancelWaitTaskFromTerminating()
        {
            this._parent.CompleteWithResultType(BrowserResultType.UserCancel);
        }
    }
}
