/*
 * OidcEnvironments picks sign-in settings for the dev, test or prod environment. The first call
 * that has an HttpClient downloads a JSON file, from one of two addresses chosen by the command
 * line, into the static Cached field. Later calls reuse that result, and the built-in Defaults
 * apply only when no download has succeeded. A failed download is not cached, so the next call
 * with a client tries again. The service address passed in then chooses Dev, Test or Prod.
 */
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Localization;
using Log = TELRAVIO.ScenarioCloud.Log;

namespace App.Persistence
{
	/// <summary>
	///   Defines a configuration set of all the supported OpenID Connect providers
	/// </summary>
	[Serializable]
	internal class OidcEnvironments
	{
		internal const string OidcConfigUrl = "https://downloads.example/software/release/ScenarioCloud/oidc.json";
		internal const string OidcTestConfigUrl = "https://downloads.example/software/release/ScenarioCloud/oidc-test.json";
		internal const string DisableFallbackPath = "/oidc-disable-fallback";
		internal const string AlternativeConfigPath = "/oidc-alternative-config";

		/// <summary>
		/// Configuration set fetched from the remote configuration file
		/// </summary>
		internal static OidcEnvironments Cached;

		/// <summary>
		/// Use the remotely supplied OIDC configuration to override the default configuration if available,
		/// otherwise use default config values if the content fetch fails
		/// </summary>
		public static async Task<OidcConfig> SelectConfigAsync(HttpClient hc, string apiTarget)
		{
			// A null client is only logged, so the call skips the download and uses Cached or
			// Defaults.
			if (null == hc) Log.Info(StringTable.GetText338());
			if (Cached == null && hc != null)
			{
				Log.Info(StringTable.GetText339());
				Cached = await FetchAvailableOIDCClientConfigValues(hc);

				if (Cached == null)
				{
					Log.Info(StringTable.GetText340());
					// With this command-line text present, a failed fetch returns an all-empty
					// config instead of Defaults, so LogoutUrl is an empty string.
					if (Environment.CommandLine.Contains(DisableFallbackPath))
					{
						Log.Info(StringTable.GetText342());
						return new OidcConfig();
					}
				}
			}
			// Cached, when set, replaces Defaults as a whole; sections missing from the JSON keep
			// their empty initial values and are not filled from Defaults.
			var currentConfigData = Cached ?? Defaults;
			Log.Info(StringTable.GetText343() + apiTarget);

			// Prod is chosen unless apiTarget contains one of the two markers; the Dev test runs
			// first, so a target containing both gives Dev, and a null target gives Prod.
			var config = currentConfigData.Prod;
			if (apiTarget?.Contains(CloudSettings.DevTargetMarker) ?? false )
			{
				config = currentConfigData.Dev;
			}
			else if (apiTarget?.Contains(CloudSettings.TestTargetMarker) ?? false)
			{
				config = currentConfigData.Test;
			}

			return config;
		}

		/// <summary>
		/// Grab all available OIDC environments via a remote configuration file
		/// </summary>
		private static async Task<OidcEnvironments> FetchAvailableOIDCClientConfigValues(HttpClient httpClient)
		{
			try {
				Log.Info(StringTable.GetText331());
				var configUrl = OidcConfigUrl;
				// The command line decides which of two table addresses is fetched.
				if (Environment.CommandLine.Contains(AlternativeConfigPath))
				{
					Log.Info(StringTable.GetText334());
					configUrl = OidcTestConfigUrl;
				}

				var apiResult = await httpClient.GetStringAsync(new Uri(configUrl));
				// The snake-case strategy maps JSON keys like "client_id" and
				// "discovery_document_address" to the PascalCase properties. A body of JSON null
				// deserializes to null, which callers handle the same as a failure.
				var config = JsonConvert.DeserializeObject<OidcEnvironments>(apiResult,
				  new JsonSerializerSettings
				  {
					  ContractResolver = new DefaultContractResolver
					  {
						  NamingStrategy = new SnakeCaseNamingStrategy(),
					  }
				  });
				Log.Info(StringTable.GetText336());
				return config;
			}
			catch (Exception ex)
			{
				// Any failure, whether an invalid address, a network error or bad JSON, is logged
				// and turned into a null result instead of being thrown.
				Log.Info(StringTable.GetText337() + ex.ToString());
			}
			return null;
		}

		/// <summary>
		/// Default configuration if all else fails
		/// </summary>
		internal static readonly OidcEnvironments Defaults = new OidcEnvironments()
		{
			Dev = new OidcConfig()
			{
				Authority = StringTable.GetText174(),
				DiscoveryDocumentAddress = StringTable.GetText175(),
				ClientId = StringTable.GetText176(),
				Scopes = StringTable.GetText177(),
				LogoutUrl = StringTable.GetText178(),
			},
			Test = new OidcConfig()
			{
				Authority = StringTable.GetText179(),
				DiscoveryDocumentAddress = StringTable.GetText180(),
				ClientId = StringTable.GetText181(),
				Scopes = StringTable.GetText182(),
				LogoutUrl = StringTable.GetText183(),
			},
			Prod = new OidcConfig()
			{
				Authority = StringTable.GetText184(),
				DiscoveryDocumentAddress = StringTable.GetText185(),
				ClientId = StringTable.GetText186(),
				Scopes = StringTable.GetText187(),
				LogoutUrl = StringTable.GetText188(),
			},
		};

		/// <summary>
		/// Dev environment configuration
		/// </summary>
		public OidcConfig Dev { get; set; } = new OidcConfig();    

		/// <summary>
		/// Test environment configuration
		/// </summary>
		public OidcConfig Test { get; set; } = new OidcConfig();    

		/// <summary>
		/// Production environment configuration
		/// </summary>
		public OidcConfig Prod { get; set; } = new OidcConfig();
	}
}
