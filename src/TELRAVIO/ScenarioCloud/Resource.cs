/*
 * Holds fixed English texts for log entries and messages about sign-in, sign-out, subscription
 * checks, offline switching, startup and sync.
 */
namespace TELRAVIO.ScenarioCloud
{
    internal static class Resource
    {
        public static readonly string SignInInvoked = "Sign in invoked";
        public static readonly string LoggedIn = "Logged in";
        public static readonly string Login_Failed = "Login failed";
        public static readonly string ERROR_LoginFailed = "ERROR: login failed";
        public static readonly string ERROR_LogginFailedSlashNoSubscription = "ERROR: login failed or no subscription";
        /// <summary>
        /// The {0} in this and similar texts is filled by string.Format, so each caller must pass
        /// one argument.
        /// </summary>
        public static readonly string CMD_LoggedIn = "Command line: {0} logged in";
        public static readonly string CMD_LoggedIn_Finish = "Command line: login finished";
        public static readonly string CMD_LoginFailed = "Command line: login of {0} failed";
        public static readonly string CMD_LoggedOut = "Command line: switched to {0}";
        public static readonly string CheckForLogin_Invoked = "Check for login invoked";
        public static readonly string SignOutInvoked = "Sign out invoked";
        /// <summary>
        /// Differs from SignOutInvoked only by the underscore; this one marks a sign-out started by
        /// the server.
        /// </summary>
        public static readonly string SignOut_Invoked = "Sign out by the server invoked";
        public static readonly string SignOutFinish = "Sign out finished";
        public static readonly string ERROR_FailedToLogout = "ERROR: failed to log out: {0}";
        public static readonly string ERROR_FailedToReadTokenExpiration = "ERROR: failed to read the token expiration: {0}";
        public static readonly string ERROR_DefaultError = "ERROR";
        /// <summary>
        /// Takes two arguments, {0} after Installed and {1} after Missing. The \n puts each on its
        /// own line of the message.
        /// </summary>
        public static readonly string ERROR_MissingVCRedist = "The Visual C++ runtime is missing.\nInstalled:{0}\nMissing:{1}";
        public static readonly string ERROR_LeapStartupFailed = "Startup failed";
        public static readonly string ERROR_UnknownStartup = "Unknown startup error";
        public static readonly string UpdateSubscriptionInformation = "Update subscription information";
        public static readonly string APIFailedOnSubscriptionRequestAndNoValidSubscriptionFound = "The subscription request failed and no valid subscription was found";
        public static readonly string SUBSCRIPTION_Failed = "Subscription check failed: {0}";
        public static readonly string TriggerOfflineSwitch = "Trigger offline switch";
        public static readonly string TriggerOfflineSwitch_End = "Trigger offline switch finished";
        public static readonly string UnableToAccessCorpNetwork = "Unable to access the service, switching to offline";
        public static readonly string LoggedInElsewhere = "Logged in elsewhere, signing out";
        public static readonly string OfflineGracePeriodExpired = "Offline grace period expired";
        public static readonly string SYNC_Failed = "Sync failed";
    }
}
