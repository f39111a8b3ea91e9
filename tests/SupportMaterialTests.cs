/*
 * Reads the Data/supportmaterial.json fixture next to the test binaries and checks how
 * ScenarioSupportMaterial maps it. LocaleBlock.ToHTML turns rich-text blocks into HTML with
 * escaped text, and attachment links point to the local path the content manager gives for the
 * stored file. FindFileURLs pairs each remote file with the local name it is saved under, using
 * the base URLs from APIConfig, and LocaleString picks a language with a fallback. The last check
 * derives noOfDays from a scenario end date.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;
using Xunit;

public class SupportMaterialTests
{
    private static ScenarioSupportMaterial Read()
    {
        return ScenarioSupportMaterial.CreateFromJSON(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "supportmaterial.json"));
    }

    [Fact]
    public void CreateFromJSONTurnsBlocksIntoHtmlAndMapsTheMaterial()
    {
        ScenarioSupportMaterialInformation info = Read().scenario;
        var scenario = new ScenarioSimplified { _id = "s1" };

        // Marks become strong and em, the heading style becomes an h2, and the ampersand is
        // escaped.
        Assert.Equal("<p>Hello <strong>world</strong></p><h2><em>A &amp; B</em></h2>", info.summary.ToHTML(scenario, "en"));
        // The expected href is the local path GetScenarioFile gives for the attachment's stored
        // name, so links point at local files, not at remote URLs.
        string attachment = ScenarioCloudManager.Get()._ContentManager.GetScenarioFile(scenario, "text194file-a1b2-pdf");
        Assert.StartsWith("<div class=\"block\"><div id=\"blockheader\">Brief</div><p>Read me</p><a href=\"" + attachment + "\">file-a1b2-pdf</a></div>", info.learnerBrief.ToHTML(scenario, "en"));
        // Text inside a block is HTML-escaped, so < becomes &lt;.
        Assert.Equal("1 &lt; 2", JsonConvert.DeserializeObject<LocaleBlock>("[{\"content\":[\"1 < 2\"]}]").ToHTML(scenario, "en"));
        Assert.Equal("Brustschmerz", info.name.getLanguageString("de"));
        Assert.Equal(82, info.patientOverview.weight.weight);
        Assert.Equal("kg", info.patientOverview.weight.unit);
        Assert.Equal(54, info.patientOverview.age.age);
        Assert.Equal("patient1.sim", info.scenarioFiles.Single().title);
        Assert.Equal("file-m3n4-sim", info.scenarioFiles.Single().file.asset._ref);
    }

    [Fact]
    public void FindFileURLsListsIconsImagesAttachmentsAndChecksumFiles()
    {
        // Attachment files take fileBaseUrl and the sized image takes imageBaseUrl, while the icon
        // and the scenario image keep their own absolute hosts; a local name comes from the asset
        // reference, so the a1b2 pdf is saved as file-a1b2.pdf.
        var config = new APIConfig { fileBaseUrl = "https://files.example/", imageBaseUrl = "https://images.example/assets/" };

        // Sorting the combined URL and local name fixes the order for the comparison.
        var items = Read().FindFileURLs(config).Select(i => i.URL + " " + i.LocalFile).OrderBy(i => i).ToList();

        Assert.Equal(new[]
        {
            "https://files.example/a1b2.pdf text194file-a1b2.pdf",
            "https://files.example/c3d4.docx text194file-c3d4.docx",
            "https://files.example/e5f6.pdf text194file-e5f6.pdf",
            "https://files.example/g7h8.txt text194file-g7h8.txt",
            "https://files.example/k1l2.pdf text194file-k1l2.pdf",
            "https://icons.example/device.png text194device.png",
            "https://images.example/assets/i9j0-200x300.png text194image-i9j0-200x300.png",
            "https://images.example/scenario.jpg text194scenario.jpg",
        }, items);
    }

    [Fact]
    public void LocalizedTextFallsBackAndLinksAttachments()
    {
        // With only French present, French serves a request for German; once English is added,
        // English wins; with no language the result is null, and the _type key never counts as a
        // translation.
        var name = new LocaleString { { "_type", "localeString" }, { "fr", "Douleur" } };
        Assert.Equal("Douleur", name.getLanguageString("de"));
        Assert.Equal(new[] { "fr" }, name.getTranslations().Keys);
        name.Add("en", "Pain");
        Assert.Equal("Pain", name.getLanguageString("de"));
        Assert.Null(new LocaleString { { "_type", "localeString" } }.getLanguageString("de"));

        ScenarioCloudManager manager = TestState.Reset();
        var scenario = new ScenarioSimplified { _id = "s1" };
        LocaleBlock brief = Read().scenario.learnerBrief;
        string link = manager._ContentManager.GetScenarioFile(scenario, "text194file-c3d4-docx");
        // Asked for German, the brief still ends with the link to the docx attachment.
        Assert.EndsWith("</div><a href=\"" + link + "\">file-c3d4-docx</a>", brief.ToHTML(scenario, "de"));
        // An empty block renders as an empty string.
        Assert.Equal("", new LocaleBlock().ToHTML(scenario, "en"));

        // An end date three days from today, written as yyyy-MM-dd, gives noOfDays 3.
        Assert.Equal(3, new ScenarioSimplified { scenarioEndDate = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd") }.noOfDays);
    }
}
