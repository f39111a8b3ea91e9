/*
 * Holds the cloud API's connection settings as static members. Two base address constants sit
 * alongside text values read from StringTable when the type is initialized: authorization scheme,
 * client secret, path suffixes, setting names, per-environment base paths, target markers, cache
 * location and link markers. Two attempt bounds complete the set.
 */
using Localization;

namespace App.Persistence
{
    [Mode(1)]
    [Level(0)]
    internal static class CloudSettings
    {
        internal const string DefaultBaseUrl = "https://127.0.0.1:7890/";
        internal const string FallbackBaseUrl = "https://127.0.0.1:7890/";
        /// <summary>
        /// Readonly, so these keep whatever StringTable returned at initialization.
        /// </summary>
        internal static readonly string AuthorizationScheme = StringTable.GetText5();
        internal static readonly string ApiClientSecret = StringTable.GetText6();
        /// <summary>
        /// Fields without readonly can be reassigned by any code in the assembly after
        /// initialization. FullAccount and CollectionsSuffix are both filled from GetText7, so they
        /// start with the same text.
        /// </summary>
        internal static string FullAccount = StringTable.GetText7();
        internal static string CollectionsSuffix = StringTable.GetText7();
        internal static string SubscriptionSuffix = StringTable.GetText8();
        internal static string ScenariosSuffix = StringTable.GetText9();
        internal static string ScenarioWhitelistSuffix = StringTable.GetText10();
        internal static string Environment = StringTable.GetText11();
        internal static string BasePathSetting = StringTable.GetText12();
        internal static string FullAccountSetting = StringTable.GetText13();
        internal static string CollectionsSuffixSetting = StringTable.GetText14();
        internal static string SubscriptionSuffixSetting = StringTable.GetText15();
        internal static string ApiTargetValueName = StringTable.GetText16();
        /// <summary>
        /// There is one base path per environment, but only dev and test get a target marker here.
        /// </summary>
        internal static string DevBasePath = StringTable.GetText17();
        internal static string TestBasePath = StringTable.GetText18();
        internal static string ProdBasePath = StringTable.GetText19();
        internal static string DevTargetMarker = StringTable.GetText20();
        internal static string TestTargetMarker = StringTable.GetText21();
        internal static string CacheDirectory = StringTable.GetText22();
        internal static string CacheFileName = StringTable.GetText23();
        internal static readonly string ContentLinkMarker = StringTable.GetText24();
        internal static readonly string ScenarioLinkMarker = StringTable.GetText25();
        internal static readonly string CollectionLinkMarker = StringTable.GetText26();
        /// <summary>
        /// Attempt bounds as readonly ints: a count starting at 0 with a ceiling of 5.
        /// </summary>
        internal static readonly int InitialAttempts = 0;
        internal static readonly int MaxAttempts = 5;

    }
}
