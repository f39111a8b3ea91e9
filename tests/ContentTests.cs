/*
 * Tests ContentManager through a signed-in ScenarioCloudManager, with a responder serving one
 * collection of two scenarios, each listing one file with its MD5 and size. A first sync downloads
 * and stores, and a second finds nothing new. Stored collections reload only for their own user,
 * and each sync error kind is checked. It also covers lookups by id, path and patient, folder
 * deletion and forced scenario files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;
using Xunit;

public class ContentTests
{
    private static readonly byte[] SimFile = Encoding.UTF8.GetBytes("patient scenario data");
    private static readonly byte[] PdfFile = Encoding.UTF8.GetBytes("%PDF handout");

    /// <summary>
    /// Same lowercase hex form as ContentManager.GetMD5, so the served checksum equals the
    /// downloaded file's.
    /// </summary>
    internal static string MD5Of(byte[] data)
    {
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }
    }

    /// <summary>
    /// pdfChecksum replaces the handout's own MD5, so a test can make only that file fail
    /// verification. The size goes in the bytes field as the exact byte count.
    /// </summary>
    private static void ServeCollections(string pdfChecksum = null)
    {
        Responder.Answer("files/patient1.sim", SimFile);
        Responder.Answer("files/handout.pdf", PdfFile);
        Responder.Answer("text7text275", "{\"collections\":[{\"_id\":\"c1\",\"name\":\"First\",\"scenarios\":[" +
            "{\"_id\":\"s1\",\"parentId\":\"p1\",\"scenarioFiles\":[{\"title\":\"patient1.sim\",\"file\":\"" + Responder.BaseUrl + "files/patient1.sim\",\"checksum\":\"" + MD5Of(SimFile) + "\",\"bytes\":" + SimFile.Length + "}]}," +
            "{\"_id\":\"s2\",\"parentId\":\"p2\",\"scenarioFiles\":[{\"title\":\"handout.pdf\",\"file\":\"" + Responder.BaseUrl + "files/handout.pdf\",\"checksum\":\"" + (pdfChecksum ?? MD5Of(PdfFile)) + "\",\"bytes\":" + PdfFile.Length + "}]}]}]}");
    }

    [Fact]
    public async Task SyncFetchesTheListedFilesOnceAndStoresTheCollections()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        ServeCollections();
        var reported = new List<int>();

        // The callback records the total percent after each chunk, and the last value must be 100
        // once both files are done.
        SyncResult first = await manager._ContentManager.Sync(p => reported.Add(p.TotalProgressPercent), manager.API, "ada");

        Assert.True(first.Success);
        Assert.True(first.UpdatesFound);
        Assert.Equal(100, reported.Last());
        ScenarioSimplified s1 = manager.FindScenarioByID("s1");
        Assert.Equal(SimFile, File.ReadAllBytes(manager.FindScenarioFile(s1)));
        Assert.Equal(Path.Combine(manager.GetScenarioFolder(s1), "patient1.sim"), manager.GetScenarioFile(s1, s1.scenarioFiles[0]));

        // Both files now match size and MD5, so nothing is queued: Success holds and UpdatesFound
        // stays false.
        SyncResult second = await manager._ContentManager.Sync(null, manager.API, "ada");
        Assert.True(second.Success);
        Assert.False(second.UpdatesFound);

        // Clearing and reloading shows the collections come from the encrypted file. For bob no
        // file exists, so the reload yields an empty set whose list is null.
        manager._ContentManager.Clear();
        manager._ContentManager.UpdateFromStorageFile("ada");
        Assert.Equal(2, manager.GetCollections().Collections[0].scenarios.Count);
        manager._ContentManager.UpdateFromStorageFile("bob");
        Assert.Null(manager.GetCollections().Collections);
    }

    [Fact]
    public async Task SyncReportsWrongChecksumsFailedDownloadsLackOfSpaceAndMissingCollections()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        // Only s2's download fails its check while s1 succeeds, so exactly one error comes back
        // and no s2 file remains.
        ServeCollections(pdfChecksum: "00000000000000000000000000000000");

        SyncResult result = await manager._ContentManager.Sync(null, manager.API, "ada");
        Assert.Equal(SyncErrorID.Wrong_Checksum, result.Errors.Single().ID);
        Assert.Null(manager.FindScenarioFile(manager.FindScenarioByID("s2")));

        ServeCollections();
        // s1 is already on disk and skipped, so the 404 on the handout is the single error.
        Responder.Answer("files/handout.pdf", "gone", 404);
        result = await manager._ContentManager.Sync(null, manager.API, "ada");
        Assert.Equal(SyncErrorID.Failed_to_sync_collection, result.Errors.Single().ID);

        // A listed size of 10^18 bytes exceeds the free space, so the sync stops before
        // downloading.
        Responder.Answer("text7text275", "{\"collections\":[{\"_id\":\"c1\",\"scenarios\":[{\"_id\":\"s3\",\"scenarioFiles\":[{\"title\":\"huge.sim\",\"file\":\"" + Responder.BaseUrl + "files/huge.sim\",\"bytes\":1000000000000000000}]}]}]}");
        result = await manager._ContentManager.Sync(null, manager.API, "ada");
        Assert.Equal(SyncErrorID.Not_Enough_Space, result.Errors.Single().ID);

        // {} carries no collections list, which ends the sync at once.
        Responder.Answer("text7text275", "{}");
        result = await manager._ContentManager.Sync(null, manager.API, "ada");
        Assert.Equal(SyncErrorID.Failed_to_get_collections, result.Errors.Single().ID);
    }

    [Fact]
    public async Task ScenariosAreFoundByIdAndPathForTheirUserAlone()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        ServeCollections();
        await manager._ContentManager.Sync(null, manager.API, "ada");

        Assert.Equal("s2", manager.FindScenarioByPath("/some/where/handout.pdf")._id);
        Assert.Null(manager.FindScenarioByPath("other.pdf"));
        Assert.Null(manager.FindScenarioByID("unknown"));
        // bob has no stored file, so even a known id isn't found for him.
        Assert.Null(manager._ContentManager.FindScenarioByID("bob", "s1"));
        Assert.Equal("patient1", manager.FindPatientByFile("/x/patient1.sim"));

        // The stored listing still names s1 after its folder is deleted, so s1 is found but has no
        // file.
        manager._ContentManager.DeleteCollectionScenarios("ada", manager.GetCollections().Collections[0]);
        Assert.False(Directory.Exists(manager.GetScenarioFolder(manager.FindScenarioByID("s1"))));
        Assert.Null(manager.FindScenarioFile(manager.FindScenarioByID("s1")));
    }

    [Fact]
    public async Task ForcedScenariosGiveTheirLocalFilePatientOrId()
    {
        ScenarioCloudManager manager = TestState.SignIn("ada");
        ServeCollections();
        await manager._ContentManager.Sync(null, manager.API, "ada");
        manager._ForcedScenarioIDs.AddRange(new[] { "s1", "s2", "unknown" });

        List<string> files = manager.GetForcedScenarioFiles();

        // s1 gives its patient id from the .sim name, s2 its file path, and the unknown id is
        // passed through unchanged.
        Assert.Equal(new[] { "patient1", manager.FindScenarioFile(manager.FindScenarioByID("s2")), "unknown" }, files);
    }
}
