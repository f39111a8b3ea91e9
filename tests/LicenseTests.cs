/*
 * Checks the license rules on the shared ScenarioCloudManager singleton, which TestState resets or
 * signs in before each step so earlier state cannot carry over. The scenario license can come from
 * a whitelisted parent id, from the free flag, or from the signed-in subscription, and offline
 * state with a lapsed grace end takes it away again. The file license needs a synced file whose
 * contents still match the checksum listed for it and a signed-in user. The remaining tests cover
 * Subscription.IsValid, the manager's subscription text and day counts, and which nag panels
 * ReminderViewModel shows for a kind and a day count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using App.Persistence;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;
using Xunit;

public class LicenseTests
{
    /// <summary>
    /// Builds a subscription for org-1, the id GetOrganzationID is expected to return, ending at
    /// the given date; the default Small size keeps the date in force, unlike the Unlimited case in
    /// SubscriptionState, which stays valid a year past its date.
    /// </summary>
    private static Subscription Until(DateTime expiration, SubscriptionSize size = SubscriptionSize.Small)
    {
        return new Subscription { SubscriptionSize = size, ExpirationDate = expiration, OrganizationId = "org-1" };
    }

    [Fact]
    public void LicenseForScenarioByWhitelistFreeOrSubscription()
    {
        // The whitelist entry matches the scenario's parentId (p1), not its own _id (s1).
        var scenario = new ScenarioSimplified { _id = "s1", parentId = "p1" };
        ScenarioCloudManager manager = TestState.Reset();
        // A reset manager has no whitelist, no subscription and no free flag, so the license is
        // refused.
        Assert.False(manager.IsLicenseValidForScenario(scenario));

        // A validTo of DateTime.MinValue counts as no end date, so the entry grants the license.
        manager._LoginData.WhitelistScenarios = new List<WhitelistScenario> { new WhitelistScenario { scenarioId = "p1", validTo = DateTime.MinValue } };
        Assert.True(manager.IsLicenseValidForScenario(scenario));
        manager._LoginData.WhitelistScenarios[0].validTo = DateTime.Now.AddDays(1);
        Assert.True(manager.IsLicenseValidForScenario(scenario));
        // An end date of yesterday takes the whitelist grant away again.
        manager._LoginData.WhitelistScenarios[0].validTo = DateTime.Now.AddDays(-1);
        Assert.False(manager.IsLicenseValidForScenario(scenario));

        // A free scenario passes with no ids set and no subscription.
        Assert.True(manager.IsLicenseValidForScenario(new ScenarioSimplified { freeScenario = true }));

        // SignIn resets first, so the whitelist above is gone and the license now rests on a
        // subscription that ends three days ahead.
        manager = TestState.SignIn("ada", Until(DateTime.Now.AddDays(3)));
        Assert.True(manager.IsLicenseValidForScenario(scenario));
        manager._LoginData.Subscription = Until(DateTime.Now.AddDays(-1));
        Assert.False(manager.IsLicenseValidForScenario(scenario));

        // The subscription is in date, but the manager is offline, the last sync was ten days ago
        // and the offline grace ended yesterday, so the license is refused.
        manager._LoginData.Subscription = Until(DateTime.Now.AddDays(3));
        manager._LoginData.Subscription.OfflineGraceExpirationDate = DateTime.Now.AddDays(-1);
        manager._LoginData.SyncTime = DateTime.Now.AddDays(-10);
        manager._LoginData.OfflineButSignedIn = true;
        Assert.False(manager.IsLicenseValidForScenario(scenario));
    }

    [Fact]
    public async Task LicenseForAFileNeedsItAsListed()
    {
        // Both the file body and a collections document are served; the document lists the file
        // with the MD5 of "patient" and its size of 7 bytes, so the sync stores it locally.
        ScenarioCloudManager manager = TestState.SignIn("ada", Until(DateTime.Now.AddDays(3)));
        Responder.Answer("files/patient1.sim", "patient");
        Responder.Answer("text7text275", "{\"collections\":[{\"_id\":\"c1\",\"scenarios\":[{\"_id\":\"s1\",\"parentId\":\"p1\",\"scenarioFiles\":" +
            "[{\"title\":\"patient1.sim\",\"file\":\"" + Responder.BaseUrl + "files/patient1.sim\",\"checksum\":\"" + ContentTests.MD5Of(Encoding.UTF8.GetBytes("patient")) + "\",\"bytes\":7}]}]}]}");
        await manager._ContentManager.Sync(null, manager.API, "ada");
        // FindScenarioFile gives the local path of the synced file, and IsLicenseValid looks files
        // up by that path.
        string file = manager.FindScenarioFile(manager.FindScenarioByID("s1"));

        Assert.True(manager.IsLicenseValid(file));
        Assert.False(manager.IsLicenseValid("unknown.sim"));
        // New contents break the MD5 match, so the same path loses its license; after the text is
        // restored, clearing UserID alone refuses it.
        File.WriteAllText(file, "changed");
        Assert.False(manager.IsLicenseValid(file));
        File.WriteAllText(file, "patient");
        manager._LoginData.UserID = null;
        Assert.False(manager.IsLicenseValid(file));
    }

    [Fact]
    public void SubscriptionState()
    {
        // An Expired level refuses the subscription whatever its date.
        Assert.False(new Subscription { SubscriptionLevel = SubScriptionLevel.Expired }.IsValid(DateTime.Now));
        Assert.True(Until(DateTime.Now.AddYears(-1), SubscriptionSize.Unlimited).IsValid(DateTime.Now));
        // An end date of today is still valid at any time today, so the check compares days, not
        // instants; yesterday fails.
        Assert.True(Until(DateTime.Today).IsValid(DateTime.Now));
        Assert.False(Until(DateTime.Today.AddDays(-1)).IsValid(DateTime.Now));

        // With no one signed in, each helper reports invalid or null.
        ScenarioCloudManager manager = TestState.Reset();
        Assert.False(manager.IsSubscriptionValid());
        Assert.Null(manager.GetSubscriptionRemainingDays());
        Assert.Null(manager.GetSubscriptionDisplayText());
        Assert.Null(manager.GetOrganzationID());

        DateTime expiration = DateTime.Now.AddDays(5);
        manager = TestState.SignIn("ada", Until(expiration));
        // _LastLoginData holds the previous session's subscription; its Unlimited size shows as
        // the forever text, while the current one shows its short date.
        manager._LastLoginData.Subscription = Until(expiration, SubscriptionSize.Unlimited);
        manager._LoginData.SyncTime = DateTime.Now.AddDays(-2);
        Assert.True(manager.IsSubscriptionValid());
        // The end is five days ahead, so the count is 5; the offline count stays null while the
        // manager is not marked offline.
        Assert.Equal(5, manager.GetSubscriptionRemainingDays());
        Assert.Null(manager.GetOfflineRemainingDays());
        Assert.Equal(expiration.ToShortDateString(), manager.GetSubscriptionDisplayText());
        Assert.Equal(LocalizedStrings.SubscriptionText_Forever, manager.GetPreviousSubscriptionDisplayText());
        Assert.Equal("org-1", manager.GetOrganzationID());
        Assert.Equal(manager._LoginData.SyncTime, manager.LastSynched);

        manager._LoginData.OfflineButSignedIn = true;
        // Once offline, the offline count comes from the grace end: five days ahead gives 5.
        manager._LoginData.Subscription.OfflineGraceExpirationDate = DateTime.Now.AddDays(5);
        Assert.Equal(5, manager.GetOfflineRemainingDays());
    }

    [Fact]
    public void ReminderShowsTheOfflineAndSubscriptionNags()
    {
        // The null passed to the constructor is enough for these checks; the argument to
        // ApplyNagType picks the panel set, CacheDirectory the offline one and CacheFileName the
        // subscription one.
        var model = new ReminderViewModel(null) { RemainingDays = "3" };
        model.ApplyNagType(CloudSettings.CacheDirectory);
        Assert.True(model.OfflineTooLongVisibility && model.ConnectVisibility && !model.OfflineVisibility);
        // Three days left showed the offline-too-long panel; eight switches to the plain offline
        // panel, with Connect shown in both.
        model.RemainingDays = "8";
        model.ApplyNagType(CloudSettings.CacheDirectory);
        Assert.True(model.OfflineVisibility && model.ConnectVisibility && !model.OfflineTooLongVisibility);

        model.RemainingDays = "5";
        model.ApplyNagType(CloudSettings.CacheFileName);
        Assert.True(model.SubscriptionCountdownVisibility && model.SubscriptionCommonVisibility && model.SubscriptionRenewVisibility);
        // One day left replaces the countdown with the last-days panel and the tomorrow text; zero
        // gives the today text.
        model.RemainingDays = "1";
        model.ApplyNagType(CloudSettings.CacheFileName);
        Assert.True(model.SubscriptionLastDaysVisibility && !model.SubscriptionCountdownVisibility);
        Assert.Equal(LocalizedStrings.License_Expires_Tomorrow, model.RemainingTxt);
        model.RemainingDays = "0";
        model.ApplyNagType(CloudSettings.CacheFileName);
        Assert.Equal(LocalizedStrings.License_Expires_Today, model.RemainingTxt);
        // Twenty days keeps the subscription panel but hides its common part.
        model.RemainingDays = "20";
        model.ApplyNagType(CloudSettings.CacheFileName);
        Assert.True(model.SubscriptionVisibility && !model.SubscriptionCommonVisibility);

        // With no argument, all the panels checked here are hidden.
        model.ApplyNagType();
        Assert.False(model.SubscriptionVisibility || model.OfflineVisibility || model.ConnectVisibility || model.SubscriptionRenewVisibility);
    }
}
