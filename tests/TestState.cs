/*
 * Turns off xUnit's parallel runs for the whole assembly, because the tests share the
 * ScenarioCloudManager singleton, the store folder under roaming application data, the static Log
 * and the OIDC cache. Reset deletes that folder and clears the manager's sessions, content, forced
 * scenario ids and last API status; SignIn builds on Reset with a session whose token lasts one
 * hour.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Puts the library's stored and signed-in state where a test needs it
/// </summary>
public static class TestState
{
    public static readonly string StoreFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "text28");

    public static ScenarioCloudManager Reset()
    {
        if (Directory.Exists(StoreFolder))
        {
            Directory.Delete(StoreFolder, true);
        }
        ScenarioCloudManager manager = ScenarioCloudManager.Get();
        manager._LoginData = new LoginData();
        manager._LastLoginData = new LoginData();
        manager._ContentManager.Clear();
        manager._ForcedScenarioIDs.Clear();
        manager.API.ApiException.StatusCode = APIException.APIStatusCodes.Undefined;
        return manager;
    }

    public static ScenarioCloudManager SignIn(string userID, Subscription subscription = null)
    {
        ScenarioCloudManager manager = Reset();
        manager._LoginData = new LoginData
        {
            UserID = userID,
            AccessToken = "access-" + userID,
            TokenExpiration = DateTime.Now.AddHours(1),
            Subscription = subscription
        };
        return manager;
    }

    public static string Jwt(string payloadJson)
    {
        // Base64url: the = padding is dropped, + becomes - and / becomes _.
        Func<string, string> encode = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // Header with alg none, then the payload, then a fixed last part "sig", joined by dots.
        return encode("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + encode(payloadJson) + ".sig";
    }

    /// <summary>
    /// An API whose base path is another than App.config's, as a host's setting would give it
    /// </summary>
    public static API ApiAt(string basePath)
    {
        var api = new API();
        // Writes the private basePath field by reflection after construction.
        typeof(API).GetField("basePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(api, basePath);
        return api;
    }
}
