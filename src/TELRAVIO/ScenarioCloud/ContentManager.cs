/*
 * Holds the current user's collections and mirrors their scenario files on disk. Sync fetches the
 * list through the API and queues each listed file that is missing locally or differs in size or
 * MD5. It checks the total against free space, downloads each file to a .part file that is
 * verified before it replaces the target, and then writes the collections encrypted to a per-user
 * file stamped with user, device and time. LoadStoredCollections reads that file back and drops it
 * unless all three stamps fit. The lookups by id and path search that stored copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using App.Persistence;
using Newtonsoft.Json;
using Simbox.Client;
using TELRAVIO.ScenarioCloud.API_Dataformat;

namespace TELRAVIO.ScenarioCloud
{
    /// <summary>
    /// Keeps the user's content: the collections (stored encrypted per user beside the login file)
    /// and the scenario files (a folder per scenario inside the store)
    /// </summary>
    public class ContentManager
    {
        private CollectionsSimplified _collections = new CollectionsSimplified();

        /// <summary>
        /// the current user's collections, never null
        /// </summary>
        public CollectionsSimplified Collections
        {
            get { return _collections; }
            // A null value falls back to an empty instance, so readers can dereference Collections
            // without a check. Its own inner list may still be null, as the reload for an unknown
            // user in the tests shows.
            set { _collections = value ?? new CollectionsSimplified(); }
        }

        public void Clear()
        {
            Collections = new CollectionsSimplified();
        }

        /// <summary>
        /// Fetches the user's collections, downloads the scenario files that are missing or changed and stores the collections for the user
        /// </summary>
        public async Task<SyncResult> Sync(Action<SyncProgress> progressCallback, API api, string userID)
        {
            SyncResult result = new SyncResult();
            // A null result or a missing list ends the sync before any file is touched, leaving
            // Collections and the stored file unchanged.
            CollectionsSimplified collections = await api.GetCollectionsSimplified().ConfigureAwait(false);
            if (collections?.Collections == null)
            {
                result.Errors.Add(new SyncError(SyncErrorID.Failed_to_get_collections));
                return result;
            }

            SyncProgress progress = new SyncProgress();
            foreach (ScenarioSimplified scenario in collections.Collections.Where(c => c.scenarios != null).SelectMany(c => c.scenarios))
            {
                foreach (ScenarioFile file in scenario.scenarioFiles ?? new List<ScenarioFile>())
                {
                    string localPath = GetScenarioFile(scenario, file.title);
                    // Skips a file with no URL, a local path already queued (so a file listed
                    // twice is fetched once), and a file already on disk with the listed size and,
                    // where a checksum is given, the same MD5.
                    if (string.IsNullOrEmpty(file.file) || progress.Items.ContainsKey(localPath) || IsFileAsListed(localPath, file.filesize, file.checksum))
                    {
                        continue;
                    }
                    progress.Items.Add(localPath, new SyncItem(file.file, localPath, file.filesize, file.checksum) { DisplayName = file.title });
                }
            }

            // Only queued files count, and their listed sizes are compared with the free space of
            // the drive holding the store. For example, a file listed at 10^18 bytes stops the
            // sync here before any download.
            long bytesNeeded = progress.Items.Values.Sum(i => i.BytesTotal);
            if (bytesNeeded > new DriveInfo(Path.GetPathRoot(GetStoreFolder())).AvailableFreeSpace)
            {
                result.Errors.Add(new SyncError(SyncErrorID.Not_Enough_Space));
                return result;
            }

            // Files are downloaded one after another. A failure adds an error but doesn't stop the
            // rest, and any success sets UpdatesFound.
            foreach (SyncItem item in progress.Items.Values)
            {
                SyncErrorID? error = await Download(item, progress, progressCallback).ConfigureAwait(false);
                if (error.HasValue)
                {
                    result.Errors.Add(new SyncError(error.Value));
                }
                else
                {
                    result.UpdatesFound = true;
                }
            }

            // The collections are stored even when some downloads failed. The user, device and
            // time written here are exactly what LoadStoredCollections checks on reading.
            collections.UserID = userID;
            collections.DeviceID = GetDeviceID();
            collections.StorageTime = DateTime.Now;
            SecureFileStore.WriteEncrypted(GetStorageFile(userID), JsonConvert.SerializeObject(collections));
            Collections = collections;
            return result;
        }

        private static async Task<SyncErrorID?> Download(SyncItem item, SyncProgress progress, Action<SyncProgress> progressCallback)
        {
            // Data goes to a .part file, so a broken or mismatching download never replaces the
            // file already at LocalPath.
            string partFile = item.LocalPath + ".part";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(item.LocalPath));
                using (WebClient client = new WebClient())
                using (Stream source = await client.OpenReadTaskAsync(item.URL).ConfigureAwait(false))
                using (FileStream target = File.Create(partFile))
                {
                    byte[] buffer = new byte[81920];
                    int bytesRead;
                    while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                        item.BytesRead += bytesRead;
                        // This item's percent, e.g. 40000 of 80000 bytes gives 50. It is capped at
                        // 100 if more bytes arrive than listed, and is 0 when the listed size is
                        // 0.
                        item.ProgressPercent = item.BytesTotal > 0 ? (int)Math.Min(100, 100 * item.BytesRead / item.BytesTotal) : 0;
                        progress.UpdateTotal(0, 100);
                        progressCallback?.Invoke(progress);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in opening, reading or writing, such as an HTTP 404 raised by
                // WebClient, is logged. The partial file is removed and the failure is reported as
                // Failed_to_sync_collection.
                Log.Error(ex, "Failed to download " + item.URL);
                File.Delete(partFile);
                return SyncErrorID.Failed_to_sync_collection;
            }

            // The MD5 is verified only when the listing gives one; case is ignored because GetMD5
            // yields lowercase hex.
            if (!string.IsNullOrEmpty(item.MD5) && !GetMD5(partFile).Equals(item.MD5, StringComparison.InvariantCultureIgnoreCase))
            {
                Log.Error("Wrong checksum of " + item.URL);
                File.Delete(partFile);
                return SyncErrorID.Wrong_Checksum;
            }
            // The old file is deleted first because File.Move doesn't overwrite an existing
            // target. File.Delete does nothing when the file is absent.
            File.Delete(item.LocalPath);
            File.Move(partFile, item.LocalPath);
            return null;
        }

        private static bool IsFileAsListed(string path, long size, string md5)
        {
            // Short-circuits, so the costly MD5 is computed only for a file that exists with the
            // listed length.
            return File.Exists(path)
                && new FileInfo(path).Length == size
                && (string.IsNullOrEmpty(md5) || GetMD5(path).Equals(md5, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Loads the collections stored for the user
        /// </summary>
        public void UpdateFromStorageFile(string userID)
        {
            Collections = LoadStoredCollections(userID);
        }

        private CollectionsSimplified LoadStoredCollections(string userID)
        {
            if (string.IsNullOrEmpty(userID) || !File.Exists(GetStorageFile(userID)))
            {
                return new CollectionsSimplified();
            }

            CollectionsSimplified stored = null;
            try
            {
                stored = JsonConvert.DeserializeObject<CollectionsSimplified>(SecureFileStore.ReadEncrypted(GetStorageFile(userID)));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "File corrupt when read in collections");
            }

            // Anything unreadable, or stamped for another user or device, or with a storage time
            // later than now, yields an empty set instead of the stored one.
            if (stored == null || stored.UserID != userID || stored.DeviceID != GetDeviceID() || stored.StorageTime > DateTime.Now)
            {
                Log.Info("Stored collections are missing, corrupt, from another device or in future -> ignore them!");
                return new CollectionsSimplified();
            }
            return stored;
        }

        private static string GetDeviceID()
        {
            try
            {
                return HardwareValues.getUuid();
            }
            catch (Exception e)
            {
                Log.Error(e, "getUuid() fails");
                return PublicConstants.PUBLIC_ACCESS_TOKEN;
            }
        }

        private static string GetStorageFile(string userID)
        {
            // One file per user under application data, e.g. Collections_ada.config for user ada.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PublicConstants.CONFIG_KEY, PublicConstants.DATAFILE, "Collections_" + userID + ".config");
        }

        private static string GetStoreFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PublicConstants.CONFIG_KEY, PublicConstants.DATAFILE, "Scenarios");
        }

        public string GetScenarioFolder(ScenarioSimplified scenario)
        {
            return Path.Combine(GetStoreFolder(), scenario._id);
        }

        public string GetScenarioFile(ScenarioSimplified scenario, string title)
        {
            return Path.Combine(GetScenarioFolder(scenario), title);
        }

        /// <summary>
        /// the first of the scenario's files that is present, null if none
        /// </summary>
        public string FindScenarioFile(ScenarioSimplified scenario)
        {
            // Tries the files in listing order and returns the first path that exists. It returns
            // null when the scenario lists no files or none has been downloaded.
            return scenario.scenarioFiles?.Select(f => GetScenarioFile(scenario, f.title)).FirstOrDefault(File.Exists);
        }

        private IEnumerable<ScenarioSimplified> GetStoredScenarios(string userID)
        {
            // Reads and decrypts the stored file on every call, so lookups reflect the last stored
            // sync, not the in-memory Collections.
            return (LoadStoredCollections(userID).Collections ?? new List<CollectionSimplified>())
                .Where(c => c.scenarios != null)
                .SelectMany(c => c.scenarios);
        }

        public ScenarioSimplified FindScenarioByID(string userID, string id)
        {
            return GetStoredScenarios(userID).FirstOrDefault(s => s._id == id);
        }

        public ScenarioSimplified FindScenarioByPath(string userID, string path)
        {
            string fileName = Path.GetFileName(path);
            // Matches on file name alone, ignoring folder and case. For example,
            // /some/where/handout.pdf finds the scenario listing handout.pdf, and the first match
            // in listing order wins.
            return GetStoredScenarios(userID).FirstOrDefault(s => s.scenarioFiles != null
                && s.scenarioFiles.Any(f => string.Equals(f.title, fileName, StringComparison.InvariantCultureIgnoreCase)));
        }

        public string FindPatientIDByFile(string file)
        {
            // The patient id is the file name without its extension, e.g. /x/patient1.sim gives
            // patient1.
            return Path.GetFileNameWithoutExtension(file);
        }

        /// <summary>
        /// removes the folders of the collection's scenarios
        /// </summary>
        public void DeleteCollectionScenarios(string userID, CollectionSimplified collection)
        {
            // Removes each scenario's whole folder, files included. The stored collections still
            // list them, so a later Sync finds the files missing and downloads them again.
            foreach (ScenarioSimplified scenario in collection.scenarios ?? new List<ScenarioSimplified>())
            {
                string folder = GetScenarioFolder(scenario);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        public static string GetMD5(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                // Hex of the hash with the dashes removed, in lowercase: 32 characters for MD5's
                // 16 bytes.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
