using Localization;

namespace App.Persistence
{
    [Mode(1)]
    [Level(0)]
    internal static class CloudSettings
    {
        internal const string DefaultBaseUrl = "https://127.0.0.1:7890/";
        internal const string FallbackBaseUrl = "https://127.0.0.1:7890/";
        internal static readonly string ApiClientId = StringTable.GetText5();
        internal static readonly string ApiClientSecret = StringTable.GetText6();
        internal static string AccessToken = StringTable.GetText7();
        internal static string RefreshToken = StringTable.GetText7();
        internal static string UserId = StringTable.GetText8();
        internal static string UserName = StringTable.GetText9();
        internal static string Region = StringTable.GetText10();
        internal static string Environment = StringTable.GetText11();
        internal static string RequestTimeout = StringTable.GetText12();
        internal static string ConnectionLabel = StringTable.GetText13();
        internal static string PrimaryEndpoint = StringTable.GetText14();
        internal static string SecondaryEndpoint = StringTable.GetText15();
        internal static string ProxyAddress = StringTable.GetText16();
        internal static string ProxyUser = StringTable.GetText17();
        internal static string CertificatePath = StringTable.GetText18();
        internal static string CertificateName = StringTable.GetText19();
        internal static string LogDirectory = StringTable.GetText20();
        internal static string LogFileName = StringTable.GetText21();
        internal static string CacheDirectory = StringTable.GetText22();
        internal static string CacheFileName = StringTable.GetText23();
        internal static readonly string UploadUrl = StringTable.GetText24();
        internal static readonly string DownloadUrl = StringTable.GetText25();
        internal static readonly string ManifestUrl = StringTable.GetText26();
        internal static readonly int InitialAttempts = 0;
        internal static readonly int MaxAttempts = 5;

    }
}
