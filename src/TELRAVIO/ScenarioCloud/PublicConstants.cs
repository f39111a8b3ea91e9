/*
 * Holds shared values: result codes for switching users, service and web URLs, registry paths and
 * value names, configuration folder names, and key names for debugging app settings. The
 * StringTable values are fetched once, when the class is first used.
 */
using Localization;

namespace TELRAVIO.ScenarioCloud
{
    public class PublicConstants
    {
        /// <summary>
        /// Four distinct codes, 0 to 3, that callers compare against; being readonly, they cannot
        /// be reassigned.
        /// </summary>
        public static readonly int SWITCHUSER_LOGIN_FAIL = 0;
        public static readonly int SWITCHUSER_LOGIN_SUCCESS = 1;
        public static readonly int OFFLINE_SWITCHUSER_SUCCESS = 2;
        public static readonly int SWITCHUSER_LOGIN_PENDING = 3;

        /// <summary>
        /// These three fields are not readonly, so any code can overwrite them at runtime.
        /// </summary>
        public static string SS20DEVAPI_REGISTRY_PATH = StringTable.GetText107();
        public static string BLINECONFIGREGISTRYVALUE = StringTable.GetText108();
        public static string DEFAULT_SCENARIO_CLOUD_URL = StringTable.GetText19();
        public static readonly string SCENARIO_CLOUD_BASE_URL = StringTable.GetText109();
        public static readonly string SUPPORTMATERIAL_URL = StringTable.GetText110();

        // folders in which the login file and each signed-in user's copy are kept
        public static readonly string CONFIG_KEY = StringTable.GetText28();
        /// <summary>
        /// These are the StringTable entries LoginStore combines under application data. LoginStore
        /// calls StringTable directly, so changing these fields does not move the files.
        /// </summary>
        public static readonly string DATAFILE = StringTable.GetText29();
        public static readonly string UserData = StringTable.GetText104();
        public static readonly string PUBLIC_ACCESS_TOKEN = StringTable.GetText0();

        public static readonly string URLScheme = "telravio:";

        // app settings for debugging
        public static readonly string configurationManagerToken = "configurationManagerToken";
        /// <summary>
        /// Each key's text is the same as its field name.
        /// </summary>
        public static readonly string ForbiddenValueStorage = "ForbiddenValueStorage";
        public static readonly string DEVELOPEMENT_COLLECTIONID = "DEVELOPEMENT_COLLECTIONID";
        public static readonly string StringSubscriptionTokenKey = "StringSubscriptionTokenKey";
        public static readonly string StringSubscriptionTokenKeyTwo = "StringSubscriptionTokenKeyTwo";
        public static readonly string InternetConnectionStatus = "InternetConnectionStatus";
        public static readonly string InternetConnectionFalse = "false";

        /// <summary>
        /// Built by plain concatenation when the class initializes, with no separator added between
        /// the live base URL and the path.
        /// </summary>
        public static readonly string getConcurrencyURL = ServiceUrls.LiveServiceUrl + "concurrency";

        public static readonly string DEFAULT_SIMUSPHERE_URL = "https://simusphere.example/";
        public static readonly string DEFAULT_SCENARIO_CLOUD_EDIT_PATH = "/scenariocloud/edit";
        /// <summary>
        /// A full path that includes the hive name, which is the form Registry.GetValue accepts.
        /// </summary>
        public static readonly string SIMUSPHERE_URL_REG_KEY_ENTRY_PATH = @"HKEY_CURRENT_USER\Software\Simusphere";
        public static readonly string SIMUSPHERE_URL_REG_KEY_VALUE_NAME = "BrowserUsed";
        public static readonly string SIMUSPHERE_SCHEME_NAME = "simusphere:";
        public static readonly string RENEW_LINK = "https://simusphere.example/renew";
    }
}
