/*
 * Reads and writes an encrypted login file under the user's application data folder, and keeps
 * per-user copies of it in a sibling users folder. TryLoad decrypts and deserializes the file only
 * when its write time has changed. It accepts the result only if the data is stamped for this
 * machine and is not dated in the future, and Persist writes exactly those stamps. SaveLogin
 * copies, replaces or deletes the per-user copies using the login file's current bytes, so Persist
 * has to run first when a copy must carry new data.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Simbox.Client;
using TELRAVIO.ScenarioCloud;
using Localization;

namespace App.Persistence
{
    class LoginStore
    {
        /// <summary>
        /// Write time of the login file at the last read. Starting at construction time means a
        /// first TryLoad reads the file unless its write time equals that exact instant.
        /// </summary>
        private DateTime _LastWriteTime = DateTime.Now;

        /// <summary>
        /// try to read data saved in the user's application data folder
        /// </summary>
        public bool TryLoad(ref LoginData storage)
        {
            // Any exception that escapes the inner steps resets storage to a fresh LoginData and
            // returns false. storage holds loaded data only on a true return; if the file is
            // unchanged, it keeps whatever the caller passed.
            try
            {
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(GetFilePath())))
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(GetFilePath()));

                if (!File.Exists(GetFilePath()))
                    return false;

                // check if file content was changed
                DateTime LastWriteTime = GetLastWriteTime();
                Log.Info("Check LastWriteTime={0} vs={1}", _LastWriteTime, LastWriteTime);
                // The field is updated before the data is validated, so a rejected file is not
                // read again until its write time changes.
                if (LastWriteTime != _LastWriteTime)
                {
                    _LastWriteTime = LastWriteTime;
                    // ReadEncrypted logs its own failures and returns a default text instead of
                    // throwing; text that does not deserialize is caught below.
                    string content = SecureFileStore.ReadEncrypted(GetFilePath());

                    try
                    {
                        storage = JsonConvert.DeserializeObject<LoginData>(content);
                    }
                    catch (Exception ex)
                    {

                        Log.Error(ex, "File corrupt when read in login data");
                        storage = new LoginData();
                        return false;
                    }

                    if (storage == null)
                    {
                        Log.Info("Login data from storage was null");
                        storage = new LoginData();
                        return false;
                    }
                    

                    // If reading the hardware id throws, the StringTable default stays in place.
                    // Persist uses the same fallback, so data written and read on a machine where
                    // the call fails still matches.
                    string deviceId = StringTable.GetText0();
                    try
                    {
                        deviceId = HardwareValues.getUuid();
                    }
                    catch (Exception e)
                    {

                        Log.Error(e, "getUuid() fails");
                    }
                    // Rejects data that Persist stamped on another machine, so a login file copied
                    // from elsewhere is not accepted.
                    if (storage.DeviceID != deviceId)
                    {
                        Log.Info("Login data from storage is from another device -> ignore it!");
                        Log.Info(StringTable.GetText100() + deviceId);
                        storage = new LoginData();

                        return false;
                    }

                    // Rejects data dated after the current clock.
                    if (storage.StorageTime > System.DateTime.Now)
                    {
                        Log.Info("Login data from storage is in future -> ignore it!");
                        storage = new LoginData();

                        return false;

                    }

                    // login data is valid

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                storage = new LoginData();
                Log.Error(e, "error reading login config");
                return false;
            }
        }

        /// <summary>
        /// Each call yields a new GUID-based name in the users folder, so copies made with it never
        /// collide with existing files.
        /// </summary>
        private string GetTempStoragePath()
        {
            string fileName = $"Switch_Login_{Guid.NewGuid()}.config";

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        StringTable.GetText28(), StringTable.GetText29(), StringTable.GetText104(), fileName);
        }

        /// <summary>
        /// Works in three modes. isFromDeleting overwrites the matching user's copy with storage,
        /// and it wins when both flags are set. isFromAdding removes the matching copy. With
        /// neither flag, the matching copy is replaced by a fresh copy of the login file, or a new
        /// copy is added. Matching compares UserID; a copy that fails to parse keeps a default
        /// LoginData whose UserID is null.
        /// </summary>
        public void SaveLogin(LoginData storage, bool isFromAdding = false, bool isFromDeleting = false)
        {
            string usersFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        StringTable.GetText28(), StringTable.GetText29(), StringTable.GetText104());

            if (!Directory.Exists(System.IO.Path.GetDirectoryName(GetFilePath())))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(GetFilePath()));
            }
            if (!Directory.Exists(usersFolder))
            {
                Directory.CreateDirectory(usersFolder);
            }
            string filePath = GetFilePath();

            if (isFromDeleting)
            {

                // Only the first copy whose UserID matches is rewritten; the login file itself is
                // left unchanged.
                foreach (var item in Directory.GetFiles(usersFolder))
                {
                    var content = SecureFileStore.ReadEncrypted(item);
                    LoginData storedData = new LoginData();
                    try
                    {
                        storedData = JsonConvert.DeserializeObject<LoginData>(content);
                    }
                    catch (Exception ex) { Log.Error(ex, "File corrupt when read in login data"); }

                    if (storedData.UserID == storage.UserID)
                    {
                        string json = JsonConvert.SerializeObject(storage);
                        SecureFileStore.WriteEncrypted(item, json);
                        
                        break;
                    }
                }
            }
            else
            {
                // if the users folder is empty, copy the current login file into it
                if (Directory.GetFiles(usersFolder).Length == 0)
                {

                    // With no copies yet, the login file is copied in only if it exists and
                    // storage carries a user id.
                    if (File.Exists(filePath) && storage.UserID != null)
                    {
                      
                        File.Copy(filePath, GetTempStoragePath());
                        
                    }

                }
                else
                {


                    // Deletes only the first matching copy and adds nothing in its place.
                    if (isFromAdding)
                    {
                        foreach (var item in Directory.GetFiles(usersFolder))
                        {
                            var content = SecureFileStore.ReadEncrypted(item);
                            LoginData storedData = new LoginData();
                            try
                            {
                                storedData = JsonConvert.DeserializeObject<LoginData>(content);
                            }
                            catch (Exception ex) { Log.Error(ex, "File corrupt when read in login data"); }

                            if (storedData.UserID == storage.UserID)
                            {
                                File.Delete(Path.GetFullPath(item));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Ends true only when the loop breaks on a match, because each mismatch
                        // resets it to false.
                        bool write_data = false;
                        foreach (var item in Directory.GetFiles(usersFolder))
                        {
                            var content = SecureFileStore.ReadEncrypted(item);
                            LoginData storedData = new LoginData();
                            try
                            {
                                storedData = JsonConvert.DeserializeObject<LoginData>(content);
                            }
                            catch (Exception ex) { Log.Error(ex, "File corrupt when read in login data"); }

                            if (storedData.UserID == storage.UserID)
                            {
                                write_data = true;
                                File.Delete(Path.GetFullPath(item));
                                File.Copy(filePath, GetTempStoragePath());
                                break;
                            }
                            else
                            {
                                write_data = false;
                            }
                        }

                        // No copy matched, so the current login file is added as a new copy.
                        if (!write_data)
                        {
                            File.Copy(filePath, GetTempStoragePath());
                        }
                    }


                }

            }
            return;

        }

        /// <summary>
        /// Stamps the save time and this machine's id, the two fields TryLoad checks, modifying
        /// storage in place. Returns false when encryption or writing failed.
        /// </summary>
        public bool Persist(LoginData storage)
        {
            storage.StorageTime = System.DateTime.Now;
            String deviceId = StringTable.GetText0();
            try
            {
                deviceId = HardwareValues.getUuid();
            }
            catch (Exception e)
            {

                Log.Error(e, "getUuid() fails");
            }

            storage.DeviceID = deviceId;
            Log.Info("Storing login data");
            Log.Info(StringTable.GetText100() + deviceId);


            var json = Newtonsoft.Json.JsonConvert.SerializeObject(storage);
            return SecureFileStore.WriteEncrypted(GetFilePath(), json);

        }

        /// <summary>
        /// Built only from StringTable entries. SaveLogin's users folder shares the first two
        /// parts, so the file and that folder sit side by side under the same parent.
        /// </summary>
        public string GetFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        StringTable.GetText28(), StringTable.GetText29(), StringTable.GetText106());
        }

        private DateTime GetLastWriteTime()
        {
            return File.GetLastWriteTime(GetFilePath());
        }
    }
}
