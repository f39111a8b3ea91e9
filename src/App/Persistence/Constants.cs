/*
 * Fixed English texts for the sign-in prompt and the connection-check messages. The prompt is a
 * const, while the others are static readonly fields.
 */
namespace App.Persistence
{
    internal static class Constants
    {
        public const string USER_LOGIN_PROMPT = "Please sign in to the scenario cloud.";
        public static readonly string CHECKING = "Checking the connection... ";
        public static readonly string DONE_CHECKING = "done.";
        public static readonly string CONNECTING = "Connecting...";
        public static readonly string CONNECTED = "Connected.";
        public static readonly string FAILED_CONNECT = "Failed to connect.";
    }
}
