/*
 * Wraps the cloud web API that supplies collections, scenarios, the subscription and the scenario
 * whitelist. The constructor fixes the base URL and path suffixes from the registry and app
 * settings, and each Get method builds a URL from them. Each Get method checks the login token,
 * then fetches the body through RunTask_GetHttpContentWithToken and deserializes it.
 * GetHttpContentWithToken maps the HTTP result onto the shared apiException.StatusCode, and
 * callers read that field after the call to decide what to do. Network failures are logged, mapped
 * to a status and returned as null rather than thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using App.Persistence;
using Localization;
using TELRAVIO.ScenarioCloud.API_Dataformat;

namespace TELRAVIO.ScenarioCloud
{
	public class API
	{
		#region Globals

		/// <summary>
		/// Shared status holder: every request writes its outcome here, and callers read StatusCode
		/// right after a call, so calls made at the same time overwrite each other's result.
		/// </summary>
		private APIException apiException;
		public APIException ApiException
		{
			get { return apiException; }
			set { apiException = value; }
		}

		/// <summary>
		/// Stays empty unless the registry or app settings supply a value in the constructor.
		/// </summary>
		private readonly string basePath = string.Empty;
		private readonly string fullAccount = CloudSettings.FullAccount;
		private readonly string collectionsSuffix = CloudSettings.CollectionsSuffix;
		private readonly string subscriptionSuffix = CloudSettings.SubscriptionSuffix;
		private readonly string scenariosSuffix = CloudSettings.ScenariosSuffix;
		private readonly string scenarioWhitelistSuffix = CloudSettings.ScenarioWhitelistSuffix;

		private bool targetIsSimBoxAPI = false;

		/// <summary>
		/// Requests still in flight, keyed by URL, so repeated calls for the same URL share one
		/// task instead of sending a second request.
		/// </summary>
		ConcurrentDictionary<string, Task<string>> tasksdict = new ConcurrentDictionary<string, Task<string>>();

		#endregion



		public API()
		{
			apiException = APIException.Get();
			// The registry helper returns the production path when no target is set, so this
			// branch runs in most cases and marks the target as SimBox. It is skipped only when
			// the registry names a target matching neither the dev nor the test marker.
			string registryAPIUsage = GetAPIUsageBasedOnRegistry();
			if(!string.IsNullOrEmpty(registryAPIUsage))
			{
				basePath = registryAPIUsage;
				targetIsSimBoxAPI = true;
			}
			// The app setting is applied after the registry value, so a configured base path
			// overrides the registry choice. The scenarios and whitelist suffixes have no such
			// override and keep their CloudSettings values.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(CloudSettings.BasePathSetting)))
			{
				basePath = ConfigurationManager.AppSettings.Get(CloudSettings.BasePathSetting);
			}
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(CloudSettings.FullAccountSetting)))
			{
				fullAccount = ConfigurationManager.AppSettings.Get(CloudSettings.FullAccountSetting);
			}
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(CloudSettings.CollectionsSuffixSetting)))
			{
				collectionsSuffix = ConfigurationManager.AppSettings.Get(CloudSettings.CollectionsSuffixSetting);
			}
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(CloudSettings.SubscriptionSuffixSetting)))
			{
				subscriptionSuffix = ConfigurationManager.AppSettings.Get(CloudSettings.SubscriptionSuffixSetting);
			}
		}


		public string RunTask_GetHttpContentWithToken(string url)
		{
			Task<string> tmp;
			// Reuses a task already running for this URL. If two callers race past TryGetValue,
			// TryAdd fails for one of them, but each still waits on its own task.
			if (!tasksdict.TryGetValue(url, out tmp))
			{
				// Task.Run moves the async work off the caller's context, so blocking on Result
				// below does not wait on a continuation that needs the blocked thread.
				tmp = Task.Run(async () => await GetHttpContentWithToken(url));
				tasksdict.TryAdd(url, tmp);
			}

			// Blocks until the request finishes. The Get methods above are async in signature only
			// and run fully synchronously through this call.
			string t = tmp.Result;

			// Removed once finished so a later call for the same URL sends a fresh request. If a
			// caller sharing the task already removed it, this does nothing.
			tasksdict.TryRemove(url, out tmp);
			return t;
		}


		public string BasePath { get { return basePath; } }

		public static string? GetAPITargetFromRegistry()
		{
			return Microsoft.Win32.Registry.GetValue(PublicConstants.SS20DEVAPI_REGISTRY_PATH, CloudSettings.ApiTargetValueName,
				StringTable.GetText0()) as string;
		}

		#region Internal methods

#pragma warning disable CS8603 // Possible null reference return.
		public static string? GetAPIUsageBasedOnRegistry()
		{
			// An empty or missing registry value selects production. A value containing the dev
			// marker selects dev; otherwise one containing the test marker selects test. Any other
			// value returns null.
			if (!string.IsNullOrEmpty(GetAPITargetFromRegistry()))
			{
				// Reads the same registry value again to test it against the markers.
				var value = Microsoft.Win32.Registry.GetValue(PublicConstants.SS20DEVAPI_REGISTRY_PATH, CloudSettings.ApiTargetValueName,
					StringTable.GetText0()) as string;

				if (value?.Contains(CloudSettings.DevTargetMarker) == true)
				{
					return CloudSettings.DevBasePath;
				}
				if (value?.Contains(CloudSettings.TestTargetMarker) == true)
				{
					return CloudSettings.TestBasePath;
				}
			}
			else
			{
				return CloudSettings.ProdBasePath;
			}
			return null;
		}
#pragma warning restore CS8603 // Possible null reference return.

		public async Task<CollectionsSimplified> GetCollectionsSimplified(string? guid = null)
        {
            try
			{
				string _apiRequestFinalString = string.Empty;

				// A base path with the file scheme makes the collections come from a local JSON
				// file. The file path starts three characters after the table separator's
				// position, plus the collections suffix. The token check and guid are skipped in
				// this case.
				if (basePath.StartsWith(Uri.UriSchemeFile, StringComparison.InvariantCultureIgnoreCase))
				{
					return JsonConvert.DeserializeObject<CollectionsSimplified>(File.ReadAllText(basePath.Substring(basePath.IndexOf(StringTable.GetText273()) + 3) + collectionsSuffix));
				}

				// An expired token sets AcquireNewTokenFailure and returns null without contacting
				// the server.
				if (CheckTokenExpiry())
				{
					apiException.StatusCode = APIException.APIStatusCodes.AcquireNewTokenFailure;
					return null;
				}
				// The URL is base path, collections suffix, then an optional guid segment. An
				// extra table suffix is added only when no collections suffix comes from app
				// settings.
				_apiRequestFinalString =
					basePath +
					collectionsSuffix +
					(guid != null ? StringTable.GetText274() + guid : StringTable.GetText0()) +
					(string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(CloudSettings.CollectionsSuffixSetting)) ?
					StringTable.GetText275() : StringTable.GetText0());

				// A null body from a failed request yields null.
				return JsonConvert.DeserializeObject<CollectionsSimplified>(RunTask_GetHttpContentWithToken(_apiRequestFinalString));
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText276() + ex.Message.ToString());
				return null;
			}
		}

		public async Task<string> GetScenarios(string? guid = null)
        {
			try
			{
				string _apiRequestFinalString = string.Empty;
				if (CheckTokenExpiry())
				{
					apiException.StatusCode = APIException.APIStatusCodes.AcquireNewTokenFailure;
					return null;
				}
				// Unlike the other requests, this URL puts the account segment between the base
				// path and the suffix.
				_apiRequestFinalString =
					basePath +
					fullAccount +
					scenariosSuffix +
					(guid != null ? StringTable.GetText274() + guid : StringTable.GetText0());

				// Returns the raw JSON text; the caller deserializes it.
				return RunTask_GetHttpContentWithToken(_apiRequestFinalString);
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText283() + ex.Message.ToString());
				return null;
			}
		}

		public async Task<Subscription> GetSubscription()
        {
			string _jsonString = string.Empty;
			try
			{
				string _apiRequestFinalString = string.Empty;
				if (CheckTokenExpiry())
				{
					apiException.StatusCode = APIException.APIStatusCodes.AcquireNewTokenFailure;
					return null;
				}
				_apiRequestFinalString =
					basePath +
					subscriptionSuffix;
				_jsonString = RunTask_GetHttpContentWithToken(_apiRequestFinalString);
				// This relies on the request having set StatusCode. A 404 on the subscription logs
				// the user out and shows a message box; a failure inside logout is only logged, so
				// the box still appears.
				if (apiException.StatusCode == APIException.APIStatusCodes.NotFound)
				{
					try
					{
						ScenarioCloudManager.Get().Logout();
					}
					catch (Exception ex)
					{
						Log.Error(ex.ToString());
					}


					// DefaultDesktopOnly shows the box on the default desktop without an owner
					// window, so the call works from a background thread.
					System.Windows.MessageBox.Show(LocalizedStrings.NoOrganization, LocalizedStrings.NoOrganizationTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
					return null;
				}
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText284() + ex.Message.ToString());
				return null;
			}
			if (_jsonString == null)
			{
				return null;
			}
			// Null and unknown JSON members are ignored, so extra or missing fields in the
			// response do not make deserialization fail.
			JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};
			return JsonConvert.DeserializeObject<Subscription>(_jsonString, _jsonSerializerSettings);
		}

		public async Task<List<WhitelistScenario>> GetScenarioWhitelist()
        {
			string _jsonString = string.Empty;
			try
			{
				string _apiRequestFinalString = string.Empty;
				if (CheckTokenExpiry())
				{
					apiException.StatusCode = APIException.APIStatusCodes.AcquireNewTokenFailure;
					return null;
				}
				_apiRequestFinalString =
					basePath +
					scenarioWhitelistSuffix;
				_jsonString = RunTask_GetHttpContentWithToken(_apiRequestFinalString);
				// A 404 means no whitelist and yields null, with no logout.
				if (apiException.StatusCode == APIException.APIStatusCodes.NotFound)
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText282() + ex.Message.ToString());
				return null;
			}
			if (_jsonString == null)
			{
				return null;
			}
			JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};
			return JsonConvert.DeserializeObject<List<WhitelistScenario>>(_jsonString, _jsonSerializerSettings);
		}

		public Task<bool> SignOut()
		{
			// Only resets the shared status to OK; no request is sent.
			apiException.StatusCode = APIException.APIStatusCodes.OK;
			return Task.FromResult(true);
		}

		/// <summary>
		/// Executes an API request and returns it's result
		/// </summary>
		/// <param name="url">Target URL</param>
		/// <param name="logout">Whether the request is sent without the access token</param>
		/// <param name="releaseStatusAPI">Whether the request is sent without the access token and always reported as successful</param>
		public async Task<string> GetHttpContentWithToken(string url, bool logout = false, bool releaseStatusAPI=false)
		{
			try
			{
				// URLs starting with this table prefix go through WebClient with no auth header,
				// and the status is set to OK before the download.
				if (url.StartsWith(StringTable.GetText198()))
				{
					using (WebClient wc = new WebClient())
					{
						apiException.StatusCode = APIException.APIStatusCodes.OK;
						return wc.DownloadString(url);
					}
				}

				using HttpClient _httpClient = new HttpClient();
				// ORs TLS 1.2 into the process-wide protocol set, so it also affects every other
				// connection in the process.
				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
				HttpRequestMessage _httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
				// The status is set to OK even when the server answered with an error code, and
				// the body is returned as is.
				if (releaseStatusAPI)
				{
					using var tempMessage= (await _httpClient.SendAsync(_httpRequestMessage));
					apiException.StatusCode = APIException.APIStatusCodes.OK;
					return await tempMessage.Content.ReadAsStringAsync(); 
				}

				HttpResponseMessage _httpResponseMessage;
				if (!logout)
				{
					// The bearer-style header takes the current access token from the login data;
					// a missing login object throws here and ends in the generic catch.
					_httpRequestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(CloudSettings.AuthorizationScheme, ScenarioCloudManager.Get()._LoginData.AccessToken);
					_httpResponseMessage = await _httpClient.SendAsync(_httpRequestMessage);
				}
				else
				{
					_httpResponseMessage = await _httpClient.SendAsync(_httpRequestMessage).ConfigureAwait(continueOnCapturedContext: false);
				}

				HttpStatusCode _httpStatusCode = _httpResponseMessage.StatusCode;

				// Only four codes update the status. PaymentRequired and every other code leave
				// StatusCode as the previous request set it, while the body is still returned.
				switch (_httpStatusCode)
				{
					case HttpStatusCode.OK:
						apiException.StatusCode = APIException.APIStatusCodes.OK;
						break;
					case HttpStatusCode.Unauthorized:
                        apiException.StatusCode = APIException.APIStatusCodes.Unauthorized;
                        break;
					case HttpStatusCode.Forbidden:
						apiException.StatusCode = APIException.APIStatusCodes.Forbidden;
						break;
					case HttpStatusCode.NotFound:
						apiException.StatusCode = APIException.APIStatusCodes.NotFound;
						break;
					case HttpStatusCode.PaymentRequired:
						break;
				}

				// The body is returned for every status code, so the caller tells an error body
				// from data only through StatusCode.
				using (_httpResponseMessage)
				{
					return await _httpResponseMessage.Content.ReadAsStringAsync();
				}
			}
			catch (HttpRequestException ex)
			{
				// Both catches log the URL, set the status through HandleWebException and return
				// null, so callers see a null body together with ConnectionFailure.
				Log.Error(StringTable.GetText277() + url.ToString() + StringTable.GetText278() + ex.Message.ToString());
				HandleWebException(ex);
				return null;
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText279() + url.ToString() + StringTable.GetText278() + ex.Message.ToString());
				HandleWebException(ex);
				return null;
			}
		}
		public async Task<string> GetHttpContentWithoutToken(string url, bool logout = false)
		{
			try
			{
				if (url.StartsWith(StringTable.GetText198()))
				{
					using (WebClient wc = new WebClient())
					{
						apiException.StatusCode = APIException.APIStatusCodes.OK;
						return wc.DownloadString(url);
					}
				}

				using HttpClient _httpClient = new HttpClient();
				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
				HttpRequestMessage _httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);

				// A two-second timeout; when it is exceeded the send throws and the generic catch
				// turns it into null with ConnectionFailure.
				_httpClient.Timeout = new TimeSpan(0, 0, 2);

				HttpResponseMessage _httpResponseMessage;
				// Both branches send the same request without an auth header, so the logout flag
				// does not change the result.
				if (!logout)
				{
					_httpResponseMessage = await _httpClient.SendAsync(_httpRequestMessage).ConfigureAwait(continueOnCapturedContext: false);
				}
				else
				{
					_httpResponseMessage = await _httpClient.SendAsync(_httpRequestMessage).ConfigureAwait(continueOnCapturedContext: false);
				}

				HttpStatusCode _httpStatusCode = _httpResponseMessage.StatusCode;
				switch (_httpStatusCode)
				{
					case HttpStatusCode.OK:
						apiException.StatusCode = APIException.APIStatusCodes.OK;
						break;
					case HttpStatusCode.Unauthorized:
                        apiException.StatusCode = APIException.APIStatusCodes.Unauthorized;
                        break;
					case HttpStatusCode.Forbidden:
						apiException.StatusCode = APIException.APIStatusCodes.Forbidden;
						break;
					case HttpStatusCode.NotFound:
						apiException.StatusCode = APIException.APIStatusCodes.NotFound;
						break;
					case HttpStatusCode.PaymentRequired:
						break;
				}
				using (_httpResponseMessage)
				{
					return await _httpResponseMessage.Content.ReadAsStringAsync();
				}
			}
			catch (HttpRequestException ex)
			{
				Log.Error(StringTable.GetText280() + url.ToString() + StringTable.GetText278() + ex.Message.ToString());
				HandleWebException(ex);
				return null;
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText281() + url.ToString() + StringTable.GetText278() + ex.Message.ToString());
				HandleWebException(ex);
				return null;
			}
		}
		#endregion

		#region Private util methods

		/// <summary>
		/// Looks for a connection related web exception and marks the status as a connection failure
		/// </summary>
		private void HandleWebException(Exception ex)
		{
			Log.Info(StringTable.GetText1());
			try
			{
				if(ex!=null)
				{
					// Walks the inner-exception chain looking for a WebException whose status is a
					// name-resolution or connect failure.
					while (ex.InnerException != null)
					{
						if (ex.InnerException is WebException)
						{
							WebExceptionStatus status = ((WebException)(ex.InnerException)).Status;
							if (status == WebExceptionStatus.NameResolutionFailure ||
								status == WebExceptionStatus.ProxyNameResolutionFailure ||
								status == WebExceptionStatus.ConnectFailure)
							{
								apiException.StatusCode = APIException.APIStatusCodes.ConnectionFailure;
								break;
							}
						}
						ex = ex.InnerException;
					}

				}
			}
			catch(Exception ex2)
			{
				Log.Error(StringTable.GetText2() + ex2.ToString());
			}

			// Runs on every path, so the status always ends as ConnectionFailure whether or not
			// the loop matched.
			apiException.StatusCode = APIException.APIStatusCodes.ConnectionFailure;

			Log.Info(StringTable.GetText3());
		}
		/// <summary>
		/// Checks Access Token expiry time and returns true, if token is expired
		/// </summary>
		private bool CheckTokenExpiry()
		{
			// With the debug data flag set, the token is treated as valid and no login object is
			// consulted.
			if (ScenarioCloudManager.Get().IsUsingForbiddenDebugData)
			{
				return false;
			}
			bool _isTokenExpired = false;
			try
			{
				// If the expiry check throws, the error is logged and the token counts as not
				// expired, so the request goes ahead.
				_isTokenExpired = ScenarioCloudManager.Get()._Login.IsTokenExpired() == true ? true : false;
			}
			catch (Exception ex)
			{
				Log.Error(StringTable.GetText4() + ex.ToString());
			}
			return _isTokenExpired;
		}

		#endregion
	}
}
