/*
 * Covers how signed-in sessions are stored and restored. LoginStore writes the session through
 * SecureFileStore so its text is not readable on disk, refuses a file from another device, one
 * with a future storage time and one that does not decrypt, and keeps per-user copies in a users
 * folder under TestState.StoreFolder. The manager tests go through ScenarioCloudManager: a new
 * instance reloads the stored session and synced collections, CompleteLogin fills the session from
 * token data and fetches the whitelist from Responder, and user switching and deletion work on the
 * stored copies. Each test starts from TestState.Reset or SignIn, which deletes the store folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Persistence;
using Newtonsoft.Json;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;
using TELRAVIO.ScenarioCloud.Dtos;
using Xunit;

public class SessionTests
{
    /// <summary>
    /// Folder holding the per-user copies written by SaveLogin.
    /// </summary>
    private static readonly string UsersFolder = Path.Combine(TestState.StoreFolder, "text29", "text104");

    /// <summary>
    /// Decrypts and parses a stored file directly, so a copy can be inspected without LoginStore.
    /// </summary>
    private static LoginData ReadCopy(string file)
    {
        return JsonConvert.DeserializeObject<LoginData>(SecureFileStore.ReadEncrypted(file));
    }

    [Fact]
    public void LoginStoreKeepsTheSessionEncryptedAndRestoresIt()
    {
        TestState.Reset();
        var store = new LoginStore();
        store.Persist(new LoginData { UserID = "user-1", Email_ID = "one@example.org" });

        // The email must not appear in plain text in the stored file.
        Assert.DoesNotContain("one@example.org", File.ReadAllText(store.GetFilePath()));
        var restored = new LoginData();
        Assert.True(new LoginStore().TryLoad(ref restored));
        Assert.Equal("user-1", restored.UserID);
        Assert.Equal("one@example.org", restored.Email_ID);
    }

    [Fact]
    public void LoginStoreRefusesAnotherDevicesFutureDatedOrCorruptFile()
    {
        TestState.Reset();
        string file = new LoginStore().GetFilePath();
        // Each entry fails a different check: another device id, and this device's id with a
        // storage time one day ahead.
        var stored = new List<string>
        {
            JsonConvert.SerializeObject(new LoginData { UserID = "user-1", DeviceID = "another-device", StorageTime = DateTime.Now }),
            JsonConvert.SerializeObject(new LoginData { UserID = "user-1", DeviceID = Simbox.Client.HardwareValues.getUuid(), StorageTime = DateTime.Now.AddDays(1) }),
        };
        foreach (string json in stored)
        {
            SecureFileStore.WriteEncrypted(file, json);
            var restored = new LoginData { UserID = "before" };
            Assert.False(new LoginStore().TryLoad(ref restored));
            // A refused load also leaves the passed-in data signed out instead of keeping its
            // earlier UserID.
            Assert.False(restored.IsLoggedIn);
        }

        // A file written without encryption is refused the same way, without an exception.
        File.WriteAllText(file, "not encrypted");
        var corrupt = new LoginData { UserID = "before" };
        Assert.False(new LoginStore().TryLoad(ref corrupt));
        Assert.False(corrupt.IsLoggedIn);
    }

    [Fact]
    public async Task GetRestoresTheStoredSessionAndCollectionsAtStart()
    {
        ScenarioCloudManager manager = TestState.SignIn("user-1");
        manager._LoginData.UserDisplayName = "Ada Lovelace";
        Responder.Answer("text7text275", "{\"collections\":[{\"_id\":\"c1\",\"name\":\"First\",\"scenarios\":[]}]}");
        Assert.True((await manager._ContentManager.Sync(null, manager.API, "user-1")).Success);
        new LoginStore().Persist(manager._LoginData);

        // A new instance made through the non-public constructor loads the session just persisted,
        // together with the collections from the sync.
        var started = (ScenarioCloudManager)Activator.CreateInstance(typeof(ScenarioCloudManager), true);

        Assert.True(started.IsLoggedIn);
        Assert.Equal("user-1", started.GetUserID());
        Assert.Equal("Ada Lovelace", started.GetUserDisplayName());
        Assert.Equal("c1", started.GetCollections().Collections.Single()._id);

        // After the stored file is corrupted, a new instance starts signed out and its collections
        // are null.
        File.WriteAllText(new LoginStore().GetFilePath(), "corrupt");
        var corrupt = (ScenarioCloudManager)Activator.CreateInstance(typeof(ScenarioCloudManager), true);
        Assert.False(corrupt.IsLoggedIn);
        Assert.Null(corrupt.GetCollections().Collections);
    }

    [Fact]
    public void CompleteLoginTakesTheTokensAndWhitelistThenStoresTheSession()
    {
        ScenarioCloudManager manager = TestState.Reset();
        // The access token is an unsigned JWT whose exp lies two hours ahead; TokenExpiration must
        // match that instant in local time, compared to the second.
        DateTime expiry = DateTime.UtcNow.AddHours(2);
        string accessToken = TestState.Jwt("{\"exp\":" + new DateTimeOffset(expiry).ToUnixTimeSeconds() + "}");
        // Answers the whitelist request with one entry whose validTo is DateTime.MinValue.
        Responder.Answer("text10", "[{\"scenarioId\":\"s1\",\"validTo\":\"0001-01-01T00:00:00\"}]");
        var userData = new UserDataDto
        {
            sub = "sub-1",
            given_name = "Ada",
            family_name = "Lovelace",
            email = "ada@example.org",
            expirationToken = accessToken,
            idToken = TestState.Jwt("{\"oid\":\"user-oid\"}")
        };

        // CompleteLogin takes UserID from the id token's oid claim, not from sub, builds the
        // display name from the given and family names, and sends the access token as a Bearer
        // header when it fetches the whitelist.
        manager.CompleteLogin(userData, userData.AreValuesValid());

        LoginData login = manager._LoginData;
        Assert.Equal(expiry.ToLocalTime().ToString("s"), login.TokenExpiration.ToString("s"));
        Assert.Equal("user-oid", login.UserID);
        Assert.Equal("Ada Lovelace", login.UserDisplayName);
        Assert.Equal("Ada", login.GivenName);
        Assert.Equal("Lovelace", login.FamilyName);
        Assert.Equal("ada@example.org", login.Email_ID);
        Assert.Equal(accessToken, login.AccessToken);
        Assert.Equal("s1", login.WhitelistScenarios.Single().scenarioId);
        Assert.Equal("Bearer " + accessToken, Responder.Authorization["text10"]);

        // Updating persists the session and writes exactly one per-user copy.
        Assert.True(manager.UpdateLoginInformationAndSubscription(false));
        var restored = new LoginData();
        Assert.True(new LoginStore().TryLoad(ref restored));
        Assert.Equal("user-oid", restored.UserID);
        Assert.Equal("user-oid", ReadCopy(Directory.GetFiles(UsersFolder).Single()).UserID);

        // Null user data fails the login, signs the manager out and stores the signed-out session,
        // so a later load succeeds but is not logged in.
        Assert.False(manager.CompleteLogin(null, false));
        Assert.False(manager.IsLoggedIn);
        Assert.True(new LoginStore().TryLoad(ref restored));
        Assert.False(restored.IsLoggedIn);
    }

    [Fact]
    public void SignedInUsersAreKeptListedFoundAndDeleted()
    {
        ScenarioCloudManager manager = TestState.Reset();
        var store = new LoginStore();
        var ada = new LoginData { UserID = "ada", SignInName = "Ada" };
        var bob = new LoginData { UserID = "bob", SignInName = "Bob" };

        store.Persist(ada);
        store.SaveLogin(ada);                     // first user: the login file is copied
        store.Persist(bob);
        store.SaveLogin(bob);                     // another user: added
        store.Persist(bob);
        store.SaveLogin(bob);                     // the same user: replaced
        Assert.Equal(new[] { "ada", "bob" }, manager.GetBackupUserList().Select(u => u.UserID).OrderBy(u => u));

        ada.SignInName = "Ada L.";
        store.SaveLogin(ada, false, true);        // rewritten in place
        // getOfflineUserStoredFile returns the path of a user's copy, or null once the user has
        // none.
        Assert.Equal("Ada L.", ReadCopy(manager.getOfflineUserStoredFile(ada)).SignInName);
        store.SaveLogin(ada, true, false);        // adding anew drops the old copy
        Assert.Null(manager.getOfflineUserStoredFile(ada));

        // Copies from another device or with a future storage time are left out of the list; only
        // bob remains, because ada's copy was dropped above.
        SecureFileStore.WriteEncrypted(Path.Combine(UsersFolder, "other.config"), JsonConvert.SerializeObject(new LoginData { UserID = "eve", DeviceID = "another-device" }));
        SecureFileStore.WriteEncrypted(Path.Combine(UsersFolder, "future.config"), JsonConvert.SerializeObject(new LoginData { UserID = "tom", DeviceID = Simbox.Client.HardwareValues.getUuid(), StorageTime = DateTime.Now.AddDays(1) }));
        Assert.Equal("bob", manager.GetBackupUserList().Single().UserID);

        // DeleteUser removes the copy and returns false when there is no copy left to remove.
        Assert.True(manager.DeleteUser("bob"));
        Assert.Null(manager.getOfflineUserStoredFile(bob));
        Assert.False(manager.DeleteUser("bob"));
    }

    [Fact]
    public async Task SwitchUserWhileOfflineRestoresTheCopy()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        // The switch below runs while the manager reports no connection.
        Assert.False(manager.CheckForInternetConnection());
        var bob = new LoginData { UserID = "bob", SignInName = "Bob" };

        // Offline, the switch takes over the given user's data, marks it offline but signed in and
        // persists that flag.
        Assert.Equal(PublicConstants.OFFLINE_SWITCHUSER_SUCCESS, await manager.SwitchLoginUser(bob));
        Assert.Equal("bob", manager.GetUserID());
        Assert.True(manager._LoginData.OfflineButSignedIn);
        var restored = new LoginData();
        Assert.True(new LoginStore().TryLoad(ref restored));
        Assert.True(restored.OfflineButSignedIn);

        // An empty LoginData fails with the login-fail code.
        Assert.Equal(PublicConstants.SWITCHUSER_LOGIN_FAIL, await manager.SwitchLoginUser(new LoginData()));
    }
}
