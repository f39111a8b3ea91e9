/*
 * EndSessionWindow is a window that signs the user out at the identity provider. Once it has
 * loaded, it picks the settings, starts WebView2 with its own profile folder and goes to the
 * logout address. After the first page finishes loading, a timer closes the window five seconds
 * later.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using App.Persistence;
using Localization;
using TELRAVIO.ScenarioCloud;
using Microsoft.Web.WebView2.Core;
using File = System.IO.File;
using Log = TELRAVIO.ScenarioCloud.Log;

namespace App.Persistence
{
	/// <summary>
	/// Interaction logic for EndSessionWindow.xaml
	/// </summary>
	internal partial class EndSessionWindow
	{
		private HttpClient httpClient;
		private string apiTarget;

		public EndSessionWindow(HttpClient hclient = null, string target = null)
		{
			// An explicit target wins over the registry value, and an empty string stands in when
			// neither is available, which selects the Prod settings.
			apiTarget = target ?? API.GetAPITargetFromRegistry() ?? String.Empty;
			httpClient = hclient ?? new HttpClient();
			this.InitializeComponent();
			// The work waits for Loaded so the WebView2 control exists in a shown window before it
			// is set up.
			this.Loaded += Setup;
		}

		private async void Setup(object sender, RoutedEventArgs e)
		{
			var settings = await OidcEnvironments.SelectConfigAsync(httpClient, apiTarget);
			await SetupWebView();
			// CoreWebView2 is usable only after SetupWebView has awaited EnsureCoreWebView2Async,
			// so this call must follow it.
			this.WebView.CoreWebView2.Navigate(settings.LogoutUrl);
		}

		private async Task SetupWebView()
		{
			// The WebView2 profile lives in a fixed folder under the temp path, so its cookies and
			// data persist between windows and runs.
			var userDataFolder = Path.Combine(
				Path.GetTempPath(),
				StringTable.GetText28(),
				StringTable.GetText344());
			var webViewEnvironment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
			await this.WebView.EnsureCoreWebView2Async(webViewEnvironment);
			this.WebView.CoreWebView2.NavigationCompleted += this.NavigationCompleted;
		}

		private void NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs args)
		{
			// Unsubscribing at once means only the first completed navigation starts a close
			// timer; later redirects do not add more timers.
			WebView.CoreWebView2.NavigationCompleted -= this.NavigationCompleted;
			// DispatcherTimer ticks on the UI thread, so Close can be called directly from the
			// tick handler.
			var theTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
			void TickFunction(object send, EventArgs e)
			{
				theTimer.Stop();
				Close();
			}
			theTimer.Tick += TickFunction;
			theTimer.Start();
		}
	}
}
