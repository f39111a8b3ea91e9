/*
 * English title and message pairs for sign-in problems, plus licence-expiry texts.
 * NoUserLoggedInInfo and DifferentUser are composite format strings meant for string.Format.
 */
namespace App.Persistence
{
    internal static class LocalizedStrings
    {
        public static readonly string NoUserLoggedInInfo = "{0} is not signed in. Please sign in to start the scenario.";
        public static readonly string NoUserLoggedInTitle = "Not signed in";
        /// <summary>
        /// Needs two format arguments. {1} appears twice, so Format(DifferentUser, a, b) prints b
        /// in both places.
        /// </summary>
        public static readonly string DifferentUser = "{0} is signed in, but the scenario was started for {1}. Please sign in as {1}.";
        public static readonly string DifferentUserTitle = "Different user";
        public static readonly string NoOrganization = "Your account belongs to no organization. You have been signed out.";
        public static readonly string NoOrganizationTitle = "No organization";
        public static readonly string UserOffline = "You have been signed out. Do you want to sign in again?";
        public static readonly string UserOfflineTitle = "Signed out";
        public static readonly string SubscriptionText_Forever = "Forever";
        public static readonly string License_Expires_Tomorrow = "Your license expires tomorrow.";
        public static readonly string License_Expires_Today = "Your license expires today.";
    }
}
