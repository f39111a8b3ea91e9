using Localization;

namespace TELRAVIO.ScenarioCloud
{
    public class PublicConstants
    {
        public static readonly int SWITCHUSER_LOGIN_FAIL = 0;
        public static readonly int SWITCHUSER_LOGIN_SUCCESS = 1;
        public static readonly int OFFLINE_SWITCHUSER_SUCCESS = 2;
        public static readonly int SWITCHUSER_LOGIN_PENDING = 3;

        public static string SS20DEVAPI_REGISTRY_PATH = StringTable.GetText107();
        public static string BLINECONFIGREGISTRYVALUE = StringTable.GetText108();
        public static string DEFAULT_SCENARIO_CLOUD_URL = StringTable.GetText19();
        public static readonly string SCENARIO_CLOUD_BASE_URL = StringTable.GetText109();
        public static readonly string SUPPORTMATERIAL_URL = StringTable.GetText110();
    }
}
