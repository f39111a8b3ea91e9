/*
 * Tests OidcEnvironments, which downloads one table of per-environment OIDC settings from
 * OidcConfigUrl and keeps it in the static Cached field, and the value behaviour of OidcConfig. A
 * stub HttpMessageHandler asserts the URL, counts requests and returns a fixed table with a
 * settable status. Cached is cleared at both ends of the first test because it is shared static
 * state.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using App.Persistence;
using Xunit;

public class OidcTests
{
    private class SettingsHandler : HttpMessageHandler
    {
        /// <summary>
        /// Number of requests seen, used to prove that the table is fetched only once.
        /// </summary>
        public int Requests;
        public HttpStatusCode Status = HttpStatusCode.OK;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests++;
            Assert.Equal(OidcEnvironments.OidcConfigUrl, request.RequestUri.ToString());
            return Task.FromResult(new HttpResponseMessage(Status)
            {
                Content = new StringContent("{\"dev\":{\"client_id\":\"dev-client\"},\"test\":{\"client_id\":\"test-client\"},\"prod\":{\"discovery_document_address\":\"https://id.example/.well-known\",\"logout_url\":\"https://id.example/logout\"}}")
            });
        }
    }

    [Fact]
    public async Task SelectConfigDownloadsTheTableOnceAndPicksTheEnvironment()
    {
        OidcEnvironments.Cached = null;
        // A 500 response makes SelectConfigAsync return the built-in production config and leave
        // the cache empty, so the next call downloads again.
        var handler = new SettingsHandler { Status = HttpStatusCode.InternalServerError };
        var client = new HttpClient(handler);

        Assert.Equal(OidcEnvironments.Defaults.Prod, await OidcEnvironments.SelectConfigAsync(client, "anything"));
        Assert.Null(OidcEnvironments.Cached);

        handler.Status = HttpStatusCode.OK;
        // A null hint selects prod; a hint that contains an environment's marker anywhere in it
        // selects that entry.
        OidcConfig prod = await OidcEnvironments.SelectConfigAsync(client, null);
        Assert.Equal("https://id.example/.well-known", prod.DiscoveryDocumentAddress);
        Assert.Equal("https://id.example/logout", prod.LogoutUrl);
        Assert.Equal("dev-client", (await OidcEnvironments.SelectConfigAsync(client, "a text20 b")).ClientId);
        Assert.Equal("test-client", (await OidcEnvironments.SelectConfigAsync(client, "a text21 b")).ClientId);
        // Two requests: the failed one and the first good one; the later calls are served from
        // Cached.
        Assert.Equal(2, handler.Requests);
        OidcEnvironments.Cached = null;
    }

    [Fact]
    public void OidcConfigComparesHashesPrintsAndClonesByValue()
    {
        // Clone gives a distinct object that is equal by value, with the same hash and text.
        var config = new OidcConfig { Authority = "https://id.example/", ClientId = "client" };
        OidcConfig clone = config.Clone();

        Assert.NotSame(config, clone);
        Assert.True(config == clone);
        Assert.Equal(config.GetHashCode(), clone.GetHashCode());
        Assert.Equal(config.ToString(), clone.ToString());
        Assert.Contains("https://id.example/", config.ToString());

        // Changing only the case of ClientId breaks equality and changes the text, so the
        // comparison is case-sensitive.
        clone.ClientId = "Client";
        Assert.True(config != clone);
        Assert.False(config.Equals(null));
        Assert.NotEqual(config.ToString(), clone.ToString());
    }
}
