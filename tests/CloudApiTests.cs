using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;
using Xunit;

public class CloudApiTests
{
    /// <summary>
    /// One collection c1 with scenario s1 under parent p1, read in the first test both over HTTP
    /// and from a file.
    /// </summary>
    private const string Collections = "{\"collections\":[{\"_id\":\"c1\",\"name\":\"First\",\"scenarios\":[{\"_id\":\"s1\",\"parentId\":\"p1\"}]}]}";

    [Fact]
    public async Task GetCollectionsSendsTheBearerTokenOrReadsAFileBasePath()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        // After this answer is set, the test checks that the request carried the signed-in user's
        // token, which Responder records per route.
        Responder.Answer("text7text275", Collections);

        CollectionsSimplified collections = await manager.API.GetCollectionsSimplified();
        Assert.Equal("s1", collections.Collections[0].scenarios[0]._id);
        Assert.Equal("Bearer access-ada", Responder.Authorization["text7text275"]);
        Assert.Equal(APIException.APIStatusCodes.OK, manager.API.ApiException.StatusCode);

        string folder = Path.Combine(Path.GetTempPath(), "scenariocloud-file-api");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "text7"), Collections);
        // The responder now answers {} for the route, so c1 can only have come from the file
        // written in the folder.
        Responder.Answer("text7text275", "{}");
        Assert.Equal("c1", (await TestState.ApiAt("file://" + folder + "/").GetCollectionsSimplified()).Collections[0]._id);
    }

    [Fact]
    public async Task ScenariosWhitelistAndStatusCodes()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        API api = manager.API;
        Responder.Answer("text7text9/g1", "[\"scenario\"]");
        Responder.Answer("text10", "[{\"scenarioId\":\"p1\",\"validTo\":\"2030-01-01T00:00:00\"}]");

        Assert.Equal("[\"scenario\"]", await api.GetScenarios("g1"));
        Assert.Equal(new DateTime(2030, 1, 1), (await api.GetScenarioWhitelist())[0].validTo);

        // Each status is served in turn and the call's result is ignored; only the recorded
        // StatusCode is checked.
        foreach (var status in new[] { Tuple.Create(401, APIException.APIStatusCodes.Unauthorized), Tuple.Create(403, APIException.APIStatusCodes.Forbidden), Tuple.Create(404, APIException.APIStatusCodes.NotFound) })
        {
            Responder.Answer("text10", "[]", status.Item1);
            await api.GetScenarioWhitelist();
            Assert.Equal(status.Item2, api.ApiException.StatusCode);
        }
    }

    [Fact]
    public async Task NoListenerIsAConnectionFailureAndAnExpiredTokenSendsNothing()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        // Port 1 on loopback has no listener, so the call returns null with ConnectionFailure.
        API unreachable = TestState.ApiAt("http://127.0.0.1:1/");
        Assert.Null(await unreachable.GetCollectionsSimplified());
        Assert.Equal(APIException.APIStatusCodes.ConnectionFailure, unreachable.ApiException.StatusCode);
        Assert.Null(await TestState.ApiAt("no-address/").GetScenarios());

        // With the token expired a minute ago, the call must renew it first. The route's entry
        // stays absent, which proves that no request reached it.
        manager._LoginData.TokenExpiration = DateTime.Now.AddMinutes(-1);
        Responder.Authorization.TryRemove("text10", out _);
        Assert.Null(await manager.API.GetScenarioWhitelist());
        Assert.Equal(APIException.APIStatusCodes.AcquireNewTokenFailure, manager.API.ApiException.StatusCode);
        Assert.False(Responder.Authorization.ContainsKey("text10"));
    }

    [Fact]
    public async Task ContentWithoutTokenAndSignOut()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        Responder.Answer("plain", "hello");

        Assert.Equal("hello", await manager.API.GetHttpContentWithoutToken(Responder.BaseUrl + "plain"));
        // A null recorded header means the request went out without Authorization.
        Assert.Null(Responder.Authorization["plain"]);
        Assert.Null(await manager.API.GetHttpContentWithoutToken("http://127.0.0.1:1/plain"));
        Assert.Equal(APIException.APIStatusCodes.ConnectionFailure, manager.API.ApiException.StatusCode);

        Assert.True(await manager.API.SignOut());
        Assert.Equal(APIException.APIStatusCodes.OK, manager.API.ApiException.StatusCode);
    }

    [Fact]
    public async Task PostExtendedServiceOnlyToAllowedAddresses()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        Responder.Answer("extended", "{\"ok\":true}");

        Assert.Equal("{\"ok\":true}", await manager.PostExtendedServiceAsync(Responder.BaseUrl + "extended", "{\"q\":1}", "application/json"));
        Assert.Equal("Bearer access-ada", Responder.Authorization["extended"]);
        Assert.Equal("{\"q\":1}", Responder.Posted["extended"]);
        // An address outside the allowed ones throws ArgumentException rather than being posted.
        await Assert.ThrowsAsync<ArgumentException>(() => manager.PostExtendedServiceAsync("http://elsewhere.example/", "{}", "application/json"));
        Assert.False(manager.CheckForInternetConnection());
    }
}
