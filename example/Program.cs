/*
 * Walks through the scenario cloud client from start to finish. It creates a WPF Application, then
 * signs in unless a session already exists, and syncs while printing progress. It then prints each
 * collection with its scenarios and licence state, followed by the forced scenario files. It
 * returns early only when sign-in fails.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TELRAVIO.ScenarioCloud;
using TELRAVIO.ScenarioCloud.API_Dataformat;

namespace ScenarioCloudExample
{
    /// <summary>
    /// The host's part: start, sign in, sync, list the scenarios with their licence and the forced scenarios
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // A WPF Application object has to exist before any WPF window can be shown.
            // OnExplicitShutdown keeps a closing window from ending it.
            var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            ScenarioCloudManager cloud = ScenarioCloudManager.Get();
            cloud.ParseStartupArgumentsAsync(args);
            // Login runs only when no session exists. If that login also fails, the program stops.
            if (!cloud.IsLoggedIn && !cloud.Login())
            {
                Console.WriteLine("Not signed in.");
                return;
            }

            SyncResult result = cloud.Sync(progress => Console.WriteLine("Sync: {0}%", progress.TotalProgressPercent));
            foreach (SyncError error in result.Errors)
            {
                Console.WriteLine("Sync error: {0}", error.ID);
            }

            // The ?? fallbacks turn a null collection or scenario list into an empty loop instead
            // of an exception.
            foreach (CollectionSimplified collection in cloud.GetCollections().Collections ?? new List<CollectionSimplified>())
            {
                Console.WriteLine(collection.name);
                foreach (ScenarioSimplified scenario in collection.scenarios ?? new List<ScenarioSimplified>())
                {
                    // A null name prints as an empty string.
                    Console.WriteLine("  {0} {1}: {2}", scenario._id, scenario.name?.getLanguageString("en"), cloud.IsLicenseValidForScenario(scenario) ? "licensed" : "not licensed");
                }
            }

            foreach (string file in cloud.GetForcedScenarioFiles())
            {
                Console.WriteLine("Forced scenario: {0}", file);
            }
        }
    }
}
