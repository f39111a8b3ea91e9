/*
 * Keeps one cloud user session per process: the signed-in user's login record, the API client, the
 * local content cache and the login helpers, all held by a lazily created single instance. Login
 * runs either from a login window, a login control or a configured token, then passes through
 * CompleteLogin, UpdateLoginInformationAndSubscription, UpdateSubscription and
 * TriggerOfflineSwitch, which turn API results into offline and auto-signout flags on the record
 * before LoginStore persists it. User switching, start links, licence checks, nag windows and Sync
 * all read and replace the same shared record, with m_lastLoginData holding the previous user
 * during a switch. Asynchronous API calls are blocked on through Task.Run(...).Result, so most
 * public methods complete synchronously on the calling thread.
 */
namespace TELRAVIO.ScenarioCloud
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IdentityModel.Tokens.Jwt;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using App.Persistence;

    using Simbox.Client;

    using TELRAVIO.ScenarioCloud.API_Dataformat;
    using TELRAVIO.ScenarioCloud.Dtos;
    using TELRAVIO.ScenarioCloud.UserInterface;

    using Newtonsoft.Json;

    /// <summary>
    /// Holds one user's session at a time in m_loginData; every check such as IsLoggedIn,
    /// IsSubscriptionValid and the licence checks reads that shared record, so any method that
    /// replaces it changes the answers of all the others at once.
    /// </summary>
    public class ScenarioCloudManager
    {
        /// <summary>
        /// Created lazily by Get on first use without any lock; the constructor it runs reads
        /// persisted login data and content from disk and may end the process.
        /// </summary>
        private static ScenarioCloudManager m_instance;
        /// <summary>
        /// Loads, persists and saves the login record; TryLoad replaces m_loginData by reference,
        /// Persist writes the given record as the current one.
        /// </summary>
        private LoginStore m_localData;
        /// <summary>
        /// The current user's record. Many paths replace it with a fresh LoginData (the "big
        /// reset") and persist that empty record, which is how a local sign-out is represented.
        /// </summary>
        private LoginData m_loginData;
        /// <summary>
        /// The user that was active before SwitchLoginUser went online; restored into m_loginData
        /// when the switch fails, and reset to an empty record by SwitchUserData afterwards.
        /// </summary>
        private LoginData m_lastLoginData;
        /// <summary>
        /// Raw result of the last login window or control, stored by CompleteLogin even on failure;
        /// UpdateLoginInformationAndSubscription copies its fields into m_loginData.
        /// </summary>
        private TELRAVIO.ScenarioCloud.Dtos.UserDataDto _userData;
        private API m_api;
        private ContentManager m_contentManager;
        private Login m_Login;
        /// <summary>
        /// Re-entry guard for Sync; SwitchLoginUser raises it as well, so a sync returns early
        /// while a switch is unfinished.
        /// </summary>
        private bool m_syncInProgress;
        /// <summary>
        /// True only while SwitchUserData runs; exposed through IsSwitchingInProgress.
        /// </summary>
        private bool _SwitchingInProgress;
        private bool _StartedApplicationFromScenarioCloud;
        /// <summary>
        /// Scenario IDs taken from a start link by ParseStartupArgumentsAsync; both the scenario
        /// and the collection form of a link clear the list before filling it.
        /// </summary>
        private List<string> m_forcedScenarios = new List<string>();

        /// <summary>
        /// Raised by CompleteLogin after a successful login and before the whitelist and
        /// subscription are fetched, so handlers get the user name and e-mail but not yet
        /// subscription data.
        /// </summary>
        public event SigningInProgressEventHandler SigingInProgress;

        public bool _SyncInProgress
        {
            get
            {
                return m_syncInProgress;
            }

            set
            {
                m_syncInProgress = value;
            }
        }

        /// <summary>
        /// get singleton instance
        /// </summary>
        /// <returns></returns>
        public static ScenarioCloudManager Get()
        {
            // The first call runs the constructor, which loads persisted login data and may
            // terminate the process under debug configuration.
            if (m_instance == null)
            {
                m_instance = new ScenarioCloudManager();
            }

            return m_instance;
        }

        public bool StartedApplicationFromScenarioCloud { get => _StartedApplicationFromScenarioCloud; set => _StartedApplicationFromScenarioCloud = value; }
        public List<string> _ForcedScenarioIDs { get => m_forcedScenarios; }
        public API API { get => m_api; }
        public Login _Login { get => m_Login; set => m_Login = value; }
        public LoginData _LoginData { get => m_loginData; set => m_loginData = value; }
        public LoginData _LastLoginData { get => m_lastLoginData; set => m_lastLoginData = value; }
        public ContentManager _ContentManager { get => m_contentManager; }
        public bool IsSwitchingInProgress { get => _SwitchingInProgress; set => _SwitchingInProgress = value; }

        /// <summary>
        /// Order matters: Initialize creates the store and content manager that ReloadLocalData
        /// uses, and the Simbox log callback is registered before anything else runs.
        /// </summary>
        private ScenarioCloudManager()
        {
            // Routes Simbox log messages into this program's log.
            SimboxManager.RegisterLogWriteCallback(msg => Log.Info(msg));
            Initialize();
            ReloadLocalData();
            string skunostar = PublicConstants.PUBLIC_ACCESS_TOKEN;
            // Lower-cased CodeBase of the entry assembly, or null when there is no entry assembly
            // or name; this replaces the value assigned just above.
            skunostar = System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.CodeBase?.ToLowerInvariant();
            // When IsUsingForbiddenDebugData is true and no debugger is attached, the process
            // exits with code 1 unless the entry path is null, ends with leapdriver.exe, or equals
            // PublicConstants.PUBLIC_ACCESS_TOKEN; this runs once, inside the first Get call.
            if (IsUsingForbiddenDebugData && !Debugger.IsAttached)
            {
                if (null != skunostar
                    && !skunostar.EndsWith("\\LEAPDriver.exe".ToLowerInvariant())
                    && skunostar != PublicConstants.PUBLIC_ACCESS_TOKEN)
                {
                    Log.Error(" The LEAP is started with the debug scenari ");
                    Thread.Sleep(1000);
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Posts payload to url with the current user's access token in the Authorization header
        /// and returns the response body as text; the HTTP status code is not inspected, so error
        /// bodies are returned the same way as success bodies.
        /// </summary>
        public async Task<string> PostExtendedServiceAsync(string url, string payload, string contentType)
        {
            // A new HttpClient is created and disposed for each call.
            using (var client = new HttpClient())
            {
                var content = new StringContent(payload, Encoding.UTF8, contentType);
                // Adds TLS 1.2 to the process-wide ServicePointManager protocols with a bitwise
                // OR, keeping protocols already enabled; the setting is global to the process, not
                // to this client.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                // The url must start, ignoring case, with one of the listed prefixes or with
                // ServiceUrls.LiveServiceUrl; otherwise an ArgumentException without a message is
                // thrown before any request is sent.
                if (new List<string>() { "http://sourceapp", "http://app", "http://127.0.0.1", "http://http://localhost", ServiceUrls.LiveServiceUrl }.Where(i => url.StartsWith(i, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                {
                    throw new ArgumentException();
                }
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = content;
                // The token is read from the singleton's current record at call time, so a user
                // switch between calls changes which token is sent.
                request.Headers.Authorization = new AuthenticationHeaderValue(CloudSettings.AuthorizationScheme, Get()._LoginData.AccessToken);
                // Network failures from SendAsync are not caught here and reach the caller of the
                // returned task.
                var response = await client.SendAsync(request);

                string result = await response.Content.ReadAsStringAsync();

                return result;
            }
        }

        /// <summary>
        /// Update all scenarios and settings
        /// </summary>
        public void ReloadLocalData()
        {
            // TryLoad may replace m_loginData with the stored record; the content manager is then
            // refreshed for whatever UserID that record holds, so the two calls must stay in this
            // order.
            m_localData.TryLoad(ref m_loginData);
            m_contentManager.UpdateFromStorageFile(m_loginData.UserID);
        }

        /// <summary>
        /// Perform initialization
        /// </summary>
        private void Initialize()
        {
            // All helpers start with empty records; nothing is read from disk until
            // ReloadLocalData.
            m_localData = new LoginStore();
            m_loginData = new LoginData();
            m_lastLoginData = new LoginData();
            m_api = new API();
            m_contentManager = new ContentManager();
            m_Login = new Login();
            // DateTime.MinValue marks that no token expiry is known yet, for both the current and
            // the previous user.
            m_loginData.TokenExpiration = DateTime.MinValue;
            m_lastLoginData.TokenExpiration = DateTime.MinValue;

        }

        /// <summary>
        /// Check for internet connection
        /// Can be used to check whether to call the scenario cloud service
        /// </summary>
        /// <returns>true if connection is available</returns>
        public bool CheckForInternetConnection()
        {
            var client = new System.Net.WebClient();
            try
            {
                // Both the client and the stream from OpenRead are disposed; getting past OpenRead
                // means the live service URL answered, so this tests that one service, not general
                // connectivity.
                using (client)
                using (client.OpenRead(ServiceUrls.LiveServiceUrl))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including DNS errors, timeouts and HTTP error statuses that make
                // OpenRead throw, is logged and reported as false.
                Log.Error("CheckForInternetConnection failed due to " + ex.Message.ToString());
                return false;
            }
        }


        /// <summary>Slices the specified source.</summary>
        /// <param name="source">The source.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        public string Slice(string source, int start, int end)
        {
            if (end < 0) // Keep this for negative end support
            {
                // Negative end counts back from the end: for "abcdef" with start 1 and end -2, end
                // becomes 6 - 2 = 4 and Substring(1, 3) returns "bcd".
                end = source.Length + end;
            }
            // start is not adjusted the same way; values outside the string make Substring throw
            // ArgumentOutOfRangeException.
            return source.Substring(start, end - start);
        }

        /// <summary>
        /// Returns the first argument that, lower-cased with the current culture, starts with
        /// PublicConstants.URLScheme, so only a lower-case scheme constant can match. Null or empty
        /// args and no match all give an empty string, which callers search without a null check.
        /// </summary>
        private string SearchForStartOrOpenArgument(string[] args)
        {
            if (null != args && args.Length > 0)
            {
                foreach (string s in args)
                {
                    if (s.ToLower().StartsWith(PublicConstants.URLScheme))
                    {
                        return s;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>Parses the startup arguments.</summary>
        /// <param name="args">The arguments.</param>
        public void ParseStartupArgumentsAsync(string[] args)
        {
            // Runs synchronously: its asynchronous steps are blocked on through
            // Task.Run(...).Result.
            string sIDs = SearchForStartOrOpenArgument(args);

            // With no link argument the search result is empty, IndexOf returns -1, and nothing
            // below runs.
            if (0 <= sIDs.IndexOf(CloudSettings.ContentLinkMarker, StringComparison.InvariantCultureIgnoreCase))
            {
                string sDecodedUserNameEmailOrid = string.Empty;
                string sDecodedUserID = string.Empty;
                bool bOtherUserIsLogged = false;
                string[] splitter = { LEAP.StartScenarioSplitter, LEAP.UserSplitter };
                string[] values = sIDs.Split(splitter, StringSplitOptions.None);
                if (null != values && values.Length > 2)
                {
                    sDecodedUserNameEmailOrid = values[1];
                    sDecodedUserID = values[2];
                    // Backups are already filtered to this device and to storage times not later
                    // than now; with none left, the user is told nobody is signed in and Login()
                    // runs from an empty record whose token expiry is now.
                    var otherLoggedUsers = GetBackupUserList();

                    // handle zero logged in users
                    if (otherLoggedUsers?.Count == 0)
                    {
                        // inform about the options
                        MessageBox.Show(string.Format(LocalizedStrings.NoUserLoggedInInfo, sDecodedUserNameEmailOrid), LocalizedStrings.NoUserLoggedInTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        // big reset
                        m_loginData = new LoginData();
                        m_loginData.TokenExpiration = DateTime.Now;
                        if (Login())
                        {
                            Log.Info(String.Format(Resource.CMD_LoggedIn, sDecodedUserNameEmailOrid));
                        }
                        else
                        {
                            Log.Info(String.Format(Resource.CMD_LoginFailed, sDecodedUserNameEmailOrid));
                        }
                    }
                    else if (sDecodedUserNameEmailOrid.CompareTo(m_loginData.SignInName) != 0 || sDecodedUserID.CompareTo(m_loginData.UserID) != 0)
                    {
                        // Reached when the link names a different user than the current one, by
                        // sign-in name or by user ID; the first backup matching both is switched
                        // to and the loop stops.
                        foreach (LoginData backuppedData in otherLoggedUsers)
                        {
                            // Both values must match exactly under string.CompareTo, which
                            // compares with the current culture.
                            if (sDecodedUserNameEmailOrid.CompareTo(backuppedData.SignInName) == 0 && sDecodedUserID.CompareTo(backuppedData.UserID) == 0)
                            {
                                bOtherUserIsLogged = true;
                                // SwitchLoginUser runs on a thread-pool thread and Result blocks
                                // this thread until the switch has finished.
                                int iLoginResult = Task.Run(async () => // watch for deadlocks: Task.Run pushes to another thread
                                {
                                    return await SwitchLoginUser(backuppedData);
                                }).Result;

                                // we switched to the given user and arrive in pending now
                                if (iLoginResult == PublicConstants.SWITCHUSER_LOGIN_PENDING)
                                {
                                    // finish pending
                                    iLoginResult = SwitchUserData();
                                }
                                // iLoginResult comes either straight from SwitchLoginUser or from
                                // SwitchUserData after a PENDING result; only
                                // SWITCHUSER_LOGIN_SUCCESS is logged, so
                                // OFFLINE_SWITCHUSER_SUCCESS and failures pass without a log
                                // entry.
                                if (iLoginResult == PublicConstants.SWITCHUSER_LOGIN_SUCCESS)
                                {
                                    Log.Info(String.Format(Resource.CMD_LoggedOut, sDecodedUserNameEmailOrid));
                                }
                                break;
                            }
                        }

                        // No backup matched the link's user: after the warning, the in-memory
                        // record of the current user is dropped and Login() starts from an empty
                        // one.
                        if (!bOtherUserIsLogged)
                        {
                            MessageBox.Show(String.Format(LocalizedStrings.DifferentUser, m_loginData.SignInName, sDecodedUserNameEmailOrid), LocalizedStrings.DifferentUserTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                            m_loginData = new LoginData();
                            m_loginData.TokenExpiration = DateTime.Now;
                            if (Login())
                            {
                                Log.Info(String.Format(Resource.CMD_LoggedIn, sDecodedUserNameEmailOrid));
                            }
                            else
                            {
                                Log.Info(String.Format(Resource.CMD_LoginFailed, sDecodedUserNameEmailOrid));
                            }
                        }
                    }

                    // Login handling is done, or was skipped because the link's user already is
                    // the current one; the text after the content marker now selects scenarios.
                    string escapedParameters = sIDs.Substring(sIDs.IndexOf(CloudSettings.ContentLinkMarker, StringComparison.InvariantCultureIgnoreCase) + CloudSettings.ContentLinkMarker.Length);
                    // special message cases from the cloud may append further commands; cut them off so they do not conflict with the ids being processed
                    if (escapedParameters.Contains(LEAP.UrlCommandSplitterEnd))
                    {
                        escapedParameters = escapedParameters.Substring(0, escapedParameters.IndexOf(LEAP.UrlCommandSplitterEnd));
                    }

                    if (escapedParameters.StartsWith(CloudSettings.ScenarioLinkMarker, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // singular scenario given
                        string[] separators = { CloudSettings.ScenarioLinkMarker, LEAP.UrlCommandSplitterEnd };
                        // The text starts with the marker, so splitting leaves an empty string at
                        // index 0 and the scenario ID at index 1: marker followed by abc yields
                        // ["", "abc"].
                        string sDecodedScenarioId = escapedParameters.Split(separators, StringSplitOptions.None)[1];
                        // The list is replaced, not extended, so only the scenario from the latest
                        // link is forced.
                        m_forcedScenarios.Clear();
                        m_forcedScenarios.Add(sDecodedScenarioId);
                    }
                    else if (escapedParameters.StartsWith(CloudSettings.CollectionLinkMarker, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // collection given
                        string[] separators = { CloudSettings.CollectionLinkMarker, LEAP.UrlCommandSplitterEnd };
                        string[] values2 = escapedParameters.Split(separators, StringSplitOptions.None);
                        // Same split as for a single scenario: index 1 holds the collection ID.
                        string sDecodedCollectionId = values2[1];

                        // Cleared before the lookup, so a failed lookup or an unknown collection
                        // leaves no forced scenarios.
                        m_forcedScenarios.Clear();

                        // Uses the collections already cached in the content manager; only when
                        // that cache has no Collections list is the API asked, blocking on a
                        // thread-pool task.
                        CollectionsSimplified collections = GetCollections();
                        if (collections.Collections == null)
                        {
                            collections = Task.Run<CollectionsSimplified>(() =>
                            {
                                return FetchMyCollections(sDecodedCollectionId);
                            }).Result;
                        }

                        if (null != collections)
                        {
                            foreach (CollectionSimplified cs in collections.Collections)
                            {
                                // Every collection whose ID matches, ignoring case, adds all of
                                // its scenario IDs, so the forced list holds the whole collection.
                                if (cs._id.Equals(sDecodedCollectionId, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    foreach (var sc in cs.scenarios)
                                    {
                                        m_forcedScenarios.Add(sc._id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Fetches my collections.</summary>
        /// <param name="collectionID">The collection ID.</param>
        /// <returns></returns>
        private CollectionsSimplified FetchMyCollections(string collectionID)
        {
            // Calls the API on a thread-pool thread and blocks on Result; a fault surfaces as
            // AggregateException, is logged, and the method then returns whatever Collections the
            // content manager already held.
            try
            {
                Task<CollectionsSimplified> t = Task.Run<CollectionsSimplified>(async () =>
                {
                    return await m_api.GetCollectionsSimplified(collectionID); // watch for deadlocks: Task.Run pushes to another thread
                });
                if (t == null)
                {
                    return null;
                }

                // Storing the result in the content manager is what lets later GetCollections
                // calls see the fetched collections.
                _ContentManager.Collections = t.Result;
            }
            catch (Exception e)
            {
                Log.Error("Failed to fetch collection because " + e.Message.ToString());
            }
            return _ContentManager.Collections;
        }

        /// <summary>Gets the scenario mode forced collections.</summary>
        /// <returns></returns>
        public List<string> GetForcedScenarioFiles()
        {
            // Maps each forced ID in order: a known scenario with a local .sim file yields the
            // patient ID read from that file, one with another file yields the file path, one
            // without a file is dropped, and an unknown ID passes through unchanged. Example: IDs
            // [a, b], where a has x.sim and b is unknown, give [patient ID from x.sim, b].
            List<string> result = new List<string>();
            foreach (string sID in m_forcedScenarios)
            {
                ScenarioSimplified scenario = FindScenarioByID(sID);
                if (scenario != null)
                {
                    string sFile = FindScenarioFile(scenario);
                    if (sFile != null)
                    {
                        if (sFile.EndsWith(".sim", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string patientID = FindPatientByFile(sFile);
                            result.Add(patientID);
                        }
                        else
                        {
                            result.Add(sFile);
                        }
                    }
                }
                else
                {
                    result.Add(sID);
                }
            }
            return result;
        }

        /// <summary>
        /// Places a LoginControl in container; when the control completes, CompleteLogin records
        /// the result, treating a null result as failure, and then loginCallback receives the same
        /// result.
        /// </summary>
        public void AttachLoginUIToPanel(Panel container, Action<UserDataDto> loginCallback = null, Action loginStartedCallback = null)
        {
            void Worker(UserDataDto result)
            {
                CompleteLogin(result, result?.AreValuesValid() ?? false);
                loginCallback.Invoke(result);
            }

            LoginControl loginControl = new LoginControl();
            if (loginCallback != null)
            {
                // Worker calls loginCallback without a null check, so it is wired only when a
                // callback exists; without one, a login through this control never reaches
                // CompleteLogin.
                loginControl.LoginCompleted += Worker;
            }

            if (loginStartedCallback != null)
            {
                // Lets the caller react as soon as the control starts authorization, before any
                // result exists.
                loginControl.AuthorizationStarted += loginStartedCallback;
            }

            container.Children.Add(loginControl); // shows the user control
        }

        /// <summary>Triggers login with temporary cached informations or after a fresh user interaction.</summary>
        /// <returns></returns>
        public bool Login()
        {
            // Keeps cached credentials; SwitchUserData calls the private overload with false
            // instead.
            return Login(true);
        }

        /// <summary>Triggers login with temporary cached informations or after a fresh user interaction.</summary>
        /// <param name="KeepCachedData">if set to <c>true</c> [keep cached data].</param>
        /// <returns></returns>
        private bool Login(bool KeepCachedData)
        {
            Log.Info(Resource.SignInInvoked);
            bool bResult = true;

            UserDataDto userData = null;
            // first, try to login with the cached data without showing any UI

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.configurationManagerToken)))
            {
                // A serialized LoginData in the configuration under configurationManagerToken is
                // used directly and no window is shown; userData stays null, so CompleteLogin
                // receives null with success true.
                m_loginData = JsonConvert.DeserializeObject<LoginData>(ConfigurationManager.AppSettings.Get(PublicConstants.configurationManagerToken));
                bResult = true;
            }
            else
            {

                // The modal LoginWindow is created on the UI thread; Dispatcher.Invoke blocks this
                // thread until the dialog closes, so bResult and userData are set before Invoke
                // returns.
                Dispatcher dispatcher = Application.Current.Dispatcher;
                dispatcher?.Invoke(new Action(delegate // dispatch to safety flow
                {
                    try
                    {
                        LoginWindow winLogin = new LoginWindow()
                        {
                            KeepCachedData = KeepCachedData
                        };
                        winLogin.ShowDialog();
                        userData = winLogin.LoginResult;
                        // A null result or values that fail AreValuesValid both count as a failed
                        // login.
                        bResult = userData?.AreValuesValid() ?? false;
                    }
                    catch (Exception ex1)
                    {
                        // An exception while showing the window is reported as a startup problem:
                        // when DependencyChecker.CheckForVCRedistInstalled returns false, its path
                        // and commands are shown, otherwise the exception message; either way the
                        // login fails.
                        string vcRedistPath, vcRedistCommands;
                        if (!DependencyChecker.CheckForVCRedistInstalled(out vcRedistPath, out vcRedistCommands))
                        {
                            MessageBox.Show(String.Format(Resource.ERROR_MissingVCRedist, vcRedistPath, vcRedistCommands), Resource.ERROR_LeapStartupFailed, MessageBoxButton.OK);
                        }
                        else
                        {
                            MessageBox.Show(ex1.Message, Resource.ERROR_UnknownStartup, MessageBoxButton.OK);
                        }
                        Log.Info("Failed to log in due to " + ex1.ToString());
                        bResult = false;
                    }
                }));
            }
            // Both paths end here, and CompleteLogin decides the final result, including the
            // subscription check.
            return CompleteLogin(userData, bResult);
        }

        internal bool CompleteLogin(UserDataDto result, bool isSuccess)
        {
            // Kept even on failure; UpdateLoginInformationAndSubscription reads this field rather
            // than a parameter, so it must be set before that call for a new login to take effect.
            _userData = result;
            if (isSuccess)
            {
                Log.Info(Resource.LoggedIn);
                if (SigingInProgress != null)
                {
                    SigningInProgressEvntArgs eventArg = new SigningInProgressEvntArgs();
                    eventArg.isInProgress = true;
                    // Handlers run synchronously on the calling thread; a null result gives empty
                    // name and e-mail.
                    eventArg.UserName = result?.name ?? string.Empty;
                    eventArg.EmailID = result?.email ?? string.Empty;
                    SigingInProgress(this, eventArg);
                }
                // Accepted credentials still fail here when no subscription can be obtained; in
                // that case the updated record is not persisted.
                if (UpdateLoginInformationAndSubscription(true))
                {
                    return true;
                }
                else
                {
                    Log.Info(Resource.ERROR_LogginFailedSlashNoSubscription);
                    return false;
                }
            }
            else
            {
                Log.Info(Resource.Login_Failed);
                // A failed login discards the in-memory user and persists the empty record, so the
                // next start also finds nobody signed in.
                m_loginData = new LoginData(); // big reset
                m_localData.Persist(m_loginData);
                return false;
            }
        }

        /// <summary>gets the login data after a login</summary>
        /// <param name="updateSubscription">if set to <c>true</c> [update subscription].</param>
        /// <returns></returns>
        public bool UpdateLoginInformationAndSubscription(bool updateSubscription = true)
        {
            try
            {
                // With debug configuration active, the user fields stay as they are and only the
                // whitelist and subscription are refreshed.
                if (!IsUsingForbiddenDebugData)
                {
                    // Token expiry is read first; m_Login then parses the ID token, and
                    // GetUserIdentifier below depends on that parse.
                    ExtractTokenExpiration(_userData);
                    m_Login.ParseIdToken(_userData?.idToken ?? string.Empty);
                    // Display and sign-in names fall back to the e-mail when name is null, and to
                    // an empty string when both are missing.
                    m_loginData.UserDisplayName = _userData?.name ?? _userData?.email ?? string.Empty;
                    m_loginData.Email_ID = _userData?.email ?? string.Empty;
                    m_loginData.UserID = m_Login.GetUserIdentifier();
                    m_loginData.SignInName = _userData?.name ?? _userData?.email ?? string.Empty;
                    // When name is null, given and family name are both set to the e-mail;
                    // otherwise they come from given_name and family_name, which may themselves be
                    // null.
                    m_loginData.GivenName = _userData?.name == null ? (_userData?.email ?? string.Empty) : _userData.given_name;
                    m_loginData.FamilyName = _userData?.name == null ? (_userData?.email ?? string.Empty) : _userData.family_name;
                    // The token kept for API calls is the expirationToken field, the same one
                    // ExtractTokenExpiration decodes; a missing token is stored as an empty
                    // string.
                    m_loginData.AccessToken = _userData?.expirationToken ?? string.Empty;
                    // Marks the record as holding usable credentials, which SwitchLoginUser checks
                    // before reusing a stored user without a dialog.
                    m_loginData.NeedCredential = false;
                }

                if (updateSubscription)
                {
                    try
                    {
                        // Blocks on the whitelist request through a thread-pool task; _LoginData
                        // and m_loginData refer to the same object here.
                        Task<List<WhitelistScenario>> t = Task.Run<List<WhitelistScenario>>(async () =>
                        {
                            return await m_api.GetScenarioWhitelist(); // watch for deadlocks: Task.Run pushes to another thread
                        });

                        _LoginData.WhitelistScenarios = t.Result;
                        // A null whitelist becomes an empty list, and the shared API status is
                        // reset to OK, the status that TriggerOfflineSwitch and EnsureLoggedIn
                        // read later.
                        if (_LoginData.WhitelistScenarios == null)
                        {
                            _LoginData.WhitelistScenarios = new List<WhitelistScenario>();
                            m_api.ApiException.StatusCode = APIException.APIStatusCodes.OK;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed whitelist request empties the list and login continues; only
                        // the subscription decides success.
                        m_loginData.WhitelistScenarios = new List<WhitelistScenario>();

                        Log.Error("Failed to fetch user whitelist because ", ex.ToString());
                    }

                    if (!UpdateSubscription()) // this sets m_api.ApiException
                    { // we can't run scenarios if we have no subscription data
                        // Returning here skips persisting, so the refreshed user fields live in
                        // memory only.
                        return false;
                    }
                }

                // save the values and return
                m_localData.Persist(m_loginData);
                // After Persist writes the record, SaveLogin is called with both flags false and
                // the content manager reloads this user's cached content from disk.
                m_localData.SaveLogin(m_loginData, false, false);
                m_contentManager.UpdateFromStorageFile(m_loginData.UserID);
                return true;
            }
            catch (Exception ex)
            {
                // Any unexpected exception turns into a failed login without persisting.
                Log.Error("Failed to login due to ", ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the JWT without validating it and stores its ValidTo, which is UTC, as local time.
        /// An empty token leaves TokenExpiration untouched; a token that fails to parse is logged
        /// and also leaves it untouched.
        /// </summary>
        private void ExtractTokenExpiration(UserDataDto userData)
        {
            try
            {
                if (string.IsNullOrEmpty(userData?.expirationToken))
                {
                    return; // no token here
                }

                var tokenHandler = new JwtSecurityTokenHandler();
                var jwtOutput = tokenHandler.ReadJwtToken(userData.expirationToken);
                if (jwtOutput != null)
                {
                    m_loginData.TokenExpiration = jwtOutput.ValidTo.ToLocalTime();
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format(Resource.ERROR_FailedToReadTokenExpiration, ex.ToString()), ex);
            }
        }

        /// <summary>
        /// Logout current user
        /// Login must be called to be able to access ScenarioCloud data again
        /// </summary>
        /// <returns></returns>
        public bool Logout()
        {
            // Remote sign-out happens only when the live service answers; offline, only local
            // state is cleared.
            Log.Info(Resource.SignOutInvoked);
            if (CheckForInternetConnection())
            {
                try
                {
                    // EndSessionWindow is shown modally on the UI thread; when Application.Current
                    // or its dispatcher is null, the window is skipped.
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        EndSessionWindow dialog = new EndSessionWindow(null, null);
                        dialog.ShowDialog();
                    });
                    // SignOut runs on a thread-pool thread and is waited on for at most 5000 ms; a
                    // timeout is not an error and the local sign-out continues.
                    Task.Run(async () =>
                    {
                        return await m_api.SignOut(); // watch out for deadlocking: Task.Run pushes to another thread
                    }).Wait(5000); // let in finish, async Task.Run doesnt work here
                }
                catch (Exception ex)
                {
                    // An exception returns false before any local state is touched, so the user
                    // stays signed in locally.
                    Log.Error(string.Format(Resource.ERROR_FailedToLogout, ex.ToString()), ex);
                    return false;
                }
            }

            _LoginData.NeedCredential = true;
            // Removing the user's backup file drops the user from GetBackupUserList; the empty
            // record is then persisted as the current one.
            DeleteUser(_LoginData.UserID);
            m_loginData = new LoginData(); // big reset
            m_localData.Persist(m_loginData);
            Log.Info(Resource.SignOutFinish);
            return true;
        }

        /// <summary>
        /// Scans the encrypted files in the per-user data folder and deletes the first one whose
        /// stored UserID equals userID, returning true; a missing or empty folder or no match
        /// returns false. A file that fails to deserialize is compared as a fresh LoginData.
        /// </summary>
        public bool DeleteUser(string userID)
        {
            string sUserDataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PublicConstants.CONFIG_KEY, PublicConstants.DATAFILE, PublicConstants.UserData);
            if (Directory.Exists(sUserDataDirectoryPath))
            {
                string[] filePaths = Directory.GetFiles(sUserDataDirectoryPath);
                if (filePaths.Length == 0)
                {
                    return false;
                }

                foreach (string f in filePaths)
                {
                    string sUserDataSTRING = SecureFileStore.ReadEncrypted(f);
                    LoginData loadedUserData = new LoginData();
                    try
                    {
                        loadedUserData = JsonConvert.DeserializeObject<LoginData>(sUserDataSTRING);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, TELRAVIO.ScenarioCloud.Resource.ERROR_DefaultError);
                    }

                    if (loadedUserData.UserID == userID)
                    {
                        // Stops after the first match, so a second file for the same user stays on
                        // disk.
                        File.Delete(f);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// To check current Login userdata and new Login userdata whether it is same user or not
        /// If the above condition true then allow the Login operation to continue without any interruption
        /// If the above condition false then the TELRAVIO must gracefully switch to new user by invalidating the haandlers of previous user and update with new user informations
        /// </summary>
        public int SwitchUserData()
        {
            // Completes a switch that SwitchLoginUser left PENDING. The switching flag is raised
            // for the duration, and _SyncInProgress is cleared on both outcomes, ending the block
            // SwitchLoginUser set.
            int iResult = PublicConstants.SWITCHUSER_LOGIN_FAIL;
            _SwitchingInProgress = true;
            // Login(false) opens the login window without cached data, unless a configuration
            // token is set, in which case that token is used without a window.
            if (Login(false))
            {
                _SyncInProgress = false;
                iResult = PublicConstants.SWITCHUSER_LOGIN_SUCCESS;
            }
            else
            {
                _SyncInProgress = false;
                iResult = PublicConstants.SWITCHUSER_LOGIN_FAIL;
                m_loginData = m_lastLoginData; // IMPORTANT. Otherwise, we might have write something in the LocalData.json into the worst. 
                m_localData.Persist(m_loginData);
            }

            m_lastLoginData = new LoginData(); // Switching. Jump back. Erase the lastUserData from the memory. All that can remains in the memory should only what get added if the system switched the Userdata. 
            m_lastLoginData.TokenExpiration = DateTime.Now; // reset. Do not use JWT validation in offline mode for switch users. 
            _SwitchingInProgress = false;
            return iResult;
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously and returns a finished task.
        /// It raises _SyncInProgress first; a PENDING result leaves it raised until SwitchUserData
        /// clears it.
        /// </summary>
        public async Task<int> SwitchLoginUser(LoginData _loginUserData)
        {
            int iResult = PublicConstants.SWITCHUSER_LOGIN_FAIL;
            _SyncInProgress = true;
            // Offline: the target record is marked OfflineButSignedIn, persisted as the current
            // record and reloaded into m_loginData, and the reloaded IsLoggedIn decides between
            // OFFLINE_SWITCHUSER_SUCCESS and failure; m_lastLoginData is not touched on this path.
            if (!CheckForInternetConnection())
            {
                if (_loginUserData.UserID != null)
                {
                    _loginUserData.OfflineButSignedIn = true; // relevant here! To force the LEAP to read a subscription from disk anyway
                    m_localData.Persist(_loginUserData);
                    m_localData.TryLoad(ref m_loginData);
                    _SyncInProgress = false;
                    if (m_loginData.IsLoggedIn)
                    {
                        iResult = PublicConstants.OFFLINE_SWITCHUSER_SUCCESS;
                    }
                    else
                    {
                        iResult = PublicConstants.SWITCHUSER_LOGIN_FAIL;
                    }

                }
                else
                {
                    iResult = PublicConstants.SWITCHUSER_LOGIN_FAIL;
                }

                return iResult;
            }
            // Remembers the current user so a failed switch can restore it, here or in
            // SwitchUserData.
            m_lastLoginData = m_loginData;
            // A target without UserID starts from an empty, persisted record.
            if (_loginUserData.UserID == null)
            {
                m_loginData = new LoginData(); // big reset
                m_loginData.TokenExpiration = DateTime.MinValue;
                m_localData.Persist(m_loginData);
            }

            // A target with a token that does not need credentials is adopted directly; it is
            // persisted only when its subscription refresh succeeds, otherwise the previous user
            // is restored and persisted.
            if (!string.IsNullOrEmpty(_loginUserData?.AccessToken) && (_loginUserData.NeedCredential == false))
            {
                m_loginData = _loginUserData;
                _SyncInProgress = false;
                var subscriptionUpdated = UpdateSubscription();
                if (subscriptionUpdated == true)
                {
                    m_localData.Persist(m_loginData);
                    iResult = PublicConstants.SWITCHUSER_LOGIN_SUCCESS;
                }
                else
                {
                    m_loginData = m_lastLoginData;
                    m_localData.Persist(m_loginData);
                    iResult = PublicConstants.SWITCHUSER_LOGIN_FAIL;
                }

            }
            else
            {
                // The caller must follow this result with SwitchUserData to finish through the
                // login window.
                iResult = PublicConstants.SWITCHUSER_LOGIN_PENDING;
            }
            return iResult;
        }

        /// <summary>
        /// Collects the stored users that can be switched to. A record is kept only if it
        /// deserializes, its DeviceID equals this machine's UUID, and its StorageTime is not later
        /// than now; any other file is skipped. A missing folder gives an empty list, never null.
        /// </summary>
        public List<LoginData> GetBackupUserList()
        {
            string sUserDataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PublicConstants.CONFIG_KEY, PublicConstants.DATAFILE, PublicConstants.UserData);
            List<LoginData> switchedUserDataList = new List<LoginData>();
            if (Directory.Exists(sUserDataDirectoryPath))
            {
                string[] filePaths = Directory.GetFiles(sUserDataDirectoryPath);
                foreach (string f in filePaths)
                {
                    string sUserDataSTRING = SecureFileStore.ReadEncrypted(f);
                    LoginData loadedUserData = new LoginData();
                    try
                    {
                        loadedUserData = JsonConvert.DeserializeObject<LoginData>(sUserDataSTRING);

                        // retrieve device id. It might be empty if Simbox in not running?
                        string local = PublicConstants.PUBLIC_ACCESS_TOKEN;
                        // If reading the UUID throws, PublicConstants.PUBLIC_ACCESS_TOKEN stays as
                        // the local value the DeviceID is compared with.
                        try
                        {
                            local = HardwareValues.getUuid();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, TELRAVIO.ScenarioCloud.Resource.ERROR_DefaultError);
                        }

                        // discard entry if local UUID vs backup stored (device) UUID is not a match
                        if (loadedUserData.DeviceID != local)
                        {
                            Log.Info("Discharding backupped user");
                            Log.Info("> device id is " + local);
                            // clear and proceed
                            loadedUserData = new LoginData();
                            continue;
                        }
                        else if (loadedUserData.StorageTime > DateTime.Now)
                        {
                            Log.Info("> timestamp expired");
                            // clear and proceed
                            loadedUserData = new LoginData();
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, TELRAVIO.ScenarioCloud.Resource.ERROR_DefaultError);
                        continue;
                    }
                    switchedUserDataList.Add(loadedUserData);
                }
            }
            return switchedUserDataList;
        }

        /// <summary>
        /// Returns the path of the first backup file whose UserID matches the given record, or null
        /// when the folder is missing, empty or has no match; no device or time filter is applied,
        /// unlike GetBackupUserList.
        /// </summary>
        public string getOfflineUserStoredFile(LoginData _switchUserlogInData)
        {
            string sUserDataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PublicConstants.CONFIG_KEY, PublicConstants.DATAFILE, PublicConstants.UserData);
            string switchuserdataFile = null;
            if (Directory.Exists(sUserDataDirectoryPath))
            {
                string[] filePaths = Directory.GetFiles(sUserDataDirectoryPath);
                if (filePaths.Length == 0)
                {
                    return switchuserdataFile;
                }

                foreach (string f in filePaths)
                {
                    string sUserDataSTRING = SecureFileStore.ReadEncrypted(f);
                    LoginData loadedUserData = new LoginData();
                    try
                    {
                        loadedUserData = JsonConvert.DeserializeObject<LoginData>(sUserDataSTRING);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, TELRAVIO.ScenarioCloud.Resource.ERROR_DefaultError);
                    }

                    if (loadedUserData.UserID == _switchUserlogInData.UserID)
                    {
                        return f;

                    }
                }
            }
            return switchuserdataFile;
        }

        /// <summary>
        /// Signs the current user out locally: cached scenarios of each known collection are
        /// deleted for that user, SaveLogin is called with its first flag true, then the empty
        /// record is persisted and the content manager cleared. An exception is logged and skips
        /// the remaining steps.
        /// </summary>
        private void fixGAP692()
        {
            try
            {
                // if there is subscription info, delete all local scenarios for the current user
                // which are no longer in the collection(s) of the user (User got no access anymore towards respective scenario)
                // This is to cleanup legacy scenarios left up to v3.0; as scenario caching has been added in LEAP 3.0
                if ((!string.IsNullOrEmpty(m_loginData?.UserID)) && (GetCollections().Collections != null))
                {
                    foreach (CollectionSimplified cs in GetCollections().Collections)
                    {
                        m_contentManager.DeleteCollectionScenarios(m_loginData.UserID, cs);
                    }
                }
                m_localData.SaveLogin(m_loginData, true, false);
                m_loginData = new LoginData(); // big reset
                m_localData.Persist(m_loginData);
                m_contentManager.Clear();
            }
            catch (Exception ex)
            {
                Log.Error(string.Format(Resource.ERROR_FailedToLogout, ex.ToString()), ex);
            }
        }


        /// <summary>Ensures the user is logged in and updates the subscription for this user, triggers login if neede.</summary>
        public bool EnsureLoggedIn()
        {
            // Reloads the persisted record first, so changes held only in memory are replaced by
            // what was last persisted.
            Log.Info(Resource.CheckForLogin_Invoked);
            bool bOK = false;

            m_localData.TryLoad(ref m_loginData);

            // A NotFound status left by an earlier API call ends the check at once, without
            // contacting the server.
            if (m_api.ApiException.StatusCode == APIException.APIStatusCodes.NotFound)
            {
                return false;
            }
            // With a subscription available, an offline session is persisted and reloaded so that
            // the stored record's IsLoggedIn decides; an online session is just persisted.
            if (UpdateSubscription()) // check if we can get it from remote servers
            {
                bOK = true;
                if (m_loginData.OfflineButSignedIn) // not really authenticated?
                {
                    m_localData.Persist(m_loginData);
                    m_localData.SaveLogin(m_loginData, false, false);
                    m_localData.TryLoad(ref m_loginData);
                    if (!m_loginData.IsLoggedIn)
                    {
                        bOK = false;
                    }
                }
                else
                {
                    m_localData.Persist(m_loginData);
                    m_localData.SaveLogin(m_loginData, false, false);
                }
            }
            else if (m_loginData.AutoSignOut) // not found, auto signout by server?
            {
                // AutoSignOut is set by TriggerOfflineSwitch when token renewal failed but the
                // concurrency URL still answered; the user is signed out and asked whether to sign
                // in again.
                Log.Info(Resource.SignOut_Invoked);
                Logout();
                if (MessageBox.Show(LocalizedStrings.UserOffline, LocalizedStrings.UserOfflineTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Yes)
                {
                    if (Login())
                    {
                        Log.Info(Resource.CMD_LoggedIn_Finish);
                    }
                    else
                    {
                        Log.Info(Resource.ERROR_LoginFailed);
                        bOK = false;
                    }
                }
                else
                {
                    bOK = false;
                }
            }
            else if (!m_loginData.OfflineButSignedIn)
            {
                // Online without a subscription: fixGAP692 removes the local session and the
                // cached collection scenarios. An offline session without a subscription falls
                // through and just returns false.
                bOK = false;
                fixGAP692();
            }
            return bOK;
        }

        /// <summary>
        /// Flag to indicate user logged-in state
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                // Delegates to the current record, so the answer changes whenever m_loginData is
                // replaced.
                return m_loginData.IsLoggedIn;
            }
        }

        /// <summary>Gets the last updated date and time.</summary>
        public DateTime LastSynched
        {
            get
            {
                // DateTime.MinValue when no record exists.
                if (m_loginData != null)
                {
                    return m_loginData.SyncTime;
                }
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// Determine whether the logged in user can run a scenario
        /// </summary>
        /// <param name="scenario"></param>
        /// <returns></returns>
        public bool IsLicenseValidForScenario(ScenarioSimplified scenario)
        {
            // first, check for a whitelist
            if (_LoginData.WhitelistScenarios != null)
            {
                // Whitelist entries match on the scenario's parentId, not its own ID; an entry
                // whose validTo is DateTime.MinValue has no end, any other must lie in the future.
                // A matching entry grants access even without login or subscription.
                WhitelistScenario whitelistEntry = _LoginData.WhitelistScenarios.Find(entry => entry.scenarioId == scenario.parentId);
                if (whitelistEntry != null) // target scenario is in whitelist
                {
                    DateTime infinityDate = DateTime.MinValue;
                    if (infinityDate.CompareTo(whitelistEntry.validTo) == 0 || DateTime.Now.CompareTo(whitelistEntry.validTo) < 0) // indifinitely or time less than current time
                    {
                        return true;
                    }
                }
            }

            // regular users
            if (scenario.freeScenario == true)
            {
                // Free scenarios need no login or subscription.
                return true;
            }

            if (IsLoggedIn == false)
            {
                return false;
            }

            if (IsSubscriptionValid() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determine whether the file is part of the licenses available and the user is allowed to load the scenario
        /// </summary>
        /// <param name="file">name of the file to check, with or without directory prefix</param>
        /// <returns></returns>
        public bool IsLicenseValid(string file)
        {
            // Requires a login, a scenario known for the path, and a licence for it; the local
            // file is then compared with the metadata entry of the same file name.
            if (IsLoggedIn == false)
            {
                return false;
            }

            ScenarioSimplified scenario = FindScenarioByPath(file);
            if (scenario == null)
            {
                return false;
            }

            if (IsLicenseValidForScenario(scenario) == false)
            {
                return false;
            }

            // find according scenario-file
            string sCurrentFile = FindScenarioFile(scenario);
            long fileSize = new FileInfo(sCurrentFile).Length;
            foreach (var scenarioFile in scenario.scenarioFiles)
            {
                if (scenarioFile.title == Path.GetFileName(sCurrentFile))
                {
                    // A filesize of 0 in the metadata skips the size check and an empty checksum
                    // skips the MD5 comparison, which ignores case; a mismatch in either marks the
                    // file as changed.
                    if ((scenarioFile.filesize != 0) && (scenarioFile.filesize != fileSize))
                    {
                        return false; // file changed
                    }

                    if (!string.IsNullOrEmpty(scenarioFile.checksum) && !ContentManager.GetMD5(sCurrentFile).Equals(scenarioFile.checksum, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false; // file changed
                    }
                }
            }

            // A file without a metadata entry of the same name passes.
            return true;
        }

        /// <summary>
        /// Retrieve displayname of user
        /// </summary>
        /// <returns></returns>
        public string GetUserDisplayName()
        {
            return m_loginData.UserDisplayName;
        }

        public string GetPreviousUserDisplayName()
        {
            return m_lastLoginData.UserDisplayName;
        }

        /// <summary>
        /// Retrive user's subscription
        /// </summary>
        public string GetPreviousSubscriptionDisplayText()
        {
            // Same rules as GetSubscriptionDisplayText, applied to the previous user.
            if (m_lastLoginData.Subscription != null)
            {
                if (m_lastLoginData.Subscription.SubscriptionSize != SubscriptionSize.Unlimited)
                {
                    return m_lastLoginData.Subscription.ExpirationDate.ToShortDateString();
                }
                else
                {
                    return LocalizedStrings.SubscriptionText_Forever;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieve user's subscription
        /// </summary>
        public string GetSubscriptionDisplayText()
        {
            // Short expiry date, the localized forever text for an Unlimited subscription, or null
            // when no subscription data exists.
            if (m_loginData.Subscription != null)
            {
                if (m_loginData.Subscription.SubscriptionSize != SubscriptionSize.Unlimited)
                {
                    return m_loginData.Subscription.ExpirationDate.ToShortDateString();
                }
                else
                {
                    return LocalizedStrings.SubscriptionText_Forever;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieve remaining subscription days or null if indefinitely
        /// </summary>
        public int? GetSubscriptionRemainingDays()
        {
            // Rounded days until expiry, measured from now or from the date in the
            // ForbiddenValueStorage setting when present. Example: expiry 2.6 days ahead gives 3,
            // 0.4 days past gives 0, and 1.5 days past gives -2, since Math.Round rounds halves to
            // even.
            try
            {
                if (m_loginData.Subscription == null)
                {

                    return null;
                }

                DateTime now = DateTime.Now;
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage)))
                {
                    now = DateTime.Parse(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage));
                }
                return (int)Math.Round((m_loginData.Subscription.ExpirationDate - now).TotalDays);
            }
            catch (Exception ex)
            {
                // A date setting that does not parse ends here and yields null.
                Log.Error(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Retrieve remaining offline days
        /// </summary>
        /// <returns></returns>
        public long? GetOfflineRemainingDays()
        {
            // Only an offline session has a value; null means online, which Sync,
            // IsSubscriptionValid and CheckNagWindows rely on.
            if (m_loginData.OfflineButSignedIn)
            {
                DateTime now = DateTime.Now;
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage)))
                {
                    now = DateTime.Parse(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage));
                }
                // Both spans are rounded to whole days before subtracting. Example: grace expiry
                // 30.2 days after the last sync and now 12.6 days after it give 30 - 13 = 17.
                long maxOffline = (long)Math.Round((m_loginData.Subscription.OfflineGraceExpirationDate - LastSynched).TotalDays);
                long currentOffline = (long)Math.Round((now - LastSynched).TotalDays);
                return maxOffline - currentOffline;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Check if the subscription is valid
        /// </summary>
        /// <returns></returns>
        public bool IsSubscriptionValid()
        {
            // Checks run in order: login, then the offline grace period, then the subscription's
            // own IsValid at now or at the configured date.
            DateTime now = DateTime.Now;
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage)))
            {
                now = DateTime.Parse(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage));
            }
            if (!IsLoggedIn)
            {
                return false;
            }
            var offlineRemainingDays = GetOfflineRemainingDays();
            if (offlineRemainingDays.HasValue)
            {
                offlineRemainingDays = GetOfflineRemainingDays();
                // A negative value means the offline grace period has run out; zero still passes.
                if ((offlineRemainingDays < 0) && offlineRemainingDays.HasValue)
                {
                    return false; // grace period ended
                }
            }
            return m_loginData.Subscription.IsValid(now);
        }


        /// <summary>
        /// Retrieve the content
        /// </summary>
        /// <returns></returns>
        public CollectionsSimplified GetCollections()
        {
            return m_contentManager.Collections;
        }


        /// <summary>
        /// Retrieve the subscription
        /// </summary>
        /// <returns></returns>
        protected bool UpdateSubscription()
        {
            // Returns true when a subscription is usable: online with an OK API status, or offline
            // while signed in. On the way it updates the offline and auto-signout flags through
            // TriggerOfflineSwitch.
            bool bHadOfflineButLoggedIn = false;
            Log.Info(Resource.UpdateSubscriptionInformation);
            // A configured offline status short-circuits: TriggerOfflineSwitch marks the session
            // offline and resets the API status, and false is returned without any request.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.InternetConnectionStatus)) && ConfigurationManager.AppSettings.Get(PublicConstants.InternetConnectionStatus) == PublicConstants.InternetConnectionFalse)
            {
                TriggerOfflineSwitch();
                return false;
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.configurationManagerToken)))
            {
                // With a configuration token, a fixed local subscription replaces the server
                // answer: medium size, professional level, 90 days to expiry and a 90-day offline
                // grace.
                m_loginData.Subscription = new Subscription()
                {
                    ExpirationDate = DateTime.Now + new TimeSpan(90, 00, 00, 00),
                    IsExpired = false,
                    IsTrial = false,
                    OfflineGraceDays = 90,
                    OfflineGraceExpirationDate = DateTime.Now + new TimeSpan(90, 00, 00, 00),
                    RenewsAutomatically = true,
                    SubscriptionLevel = SubScriptionLevel.Professional,
                    SubscriptionSize = SubscriptionSize.Medium,
                    TrialExpirationDate = DateTime.Now
                };
                return true;
            }
            try
            {
                // Blocks on the subscription request through a thread-pool task; the API records
                // the outcome in ApiException, which TriggerOfflineSwitch reads next.
                Task<Subscription> t = Task.Run<Subscription>(async () =>
                {
                    return await m_api.GetSubscription(); // watch for deadlocks: Task.Run pushes to another thread
                });

                Subscription subscription = t.Result;

                TriggerOfflineSwitch();

                // A null subscription fails even when the session was just switched to offline.
                if (subscription == null)
                {
                    return false;
                }
                // Offline, the cached subscription is kept and the server answer ignored;
                // Subscription is then made non-null so later checks can dereference it.
                if (!m_loginData.OfflineButSignedIn)
                {
                    m_loginData.Subscription = subscription;
                }

                if (m_loginData.Subscription == null)
                {
                    m_loginData.Subscription = new Subscription();
                }

                // OK means success, an offline session counts as success through
                // bHadOfflineButLoggedIn, and every other status, with or without AutoSignOut,
                // ends as false.
                if (m_api.ApiException.StatusCode == APIException.APIStatusCodes.OK)
                {
                    return true;
                }
                else if (m_loginData.OfflineButSignedIn)
                {
                    bHadOfflineButLoggedIn = true;
                    // continue
                }
                else if (m_loginData.AutoSignOut)
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including AggregateException from Result, are logged and give false,
                // with Subscription kept non-null.
                Log.Error(ex, Resource.APIFailedOnSubscriptionRequestAndNoValidSubscriptionFound);
                if (m_loginData.Subscription == null)
                {
                    m_loginData.Subscription = new Subscription(); // just keep it non-null
                }
            }

            return bHadOfflineButLoggedIn;
        }

        /// <summary>
        /// Turns the last API status into session flags. A configured connection status overrides
        /// everything: it alone decides OfflineButSignedIn, and the API status is forced to OK.
        /// Statuses not listed below leave both flags unchanged.
        /// </summary>
        private void TriggerOfflineSwitch()
        {
            Log.Info(Resource.TriggerOfflineSwitch);
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.InternetConnectionStatus)))
            {
                m_loginData.OfflineButSignedIn = ConfigurationManager.AppSettings.Get(PublicConstants.InternetConnectionStatus) == PublicConstants.InternetConnectionFalse;
                m_api.ApiException.StatusCode = APIException.APIStatusCodes.OK;
                return;
            }
            APIException e = null;
            try
            {
                e = m_api.ApiException;
                if (e.StatusCode == APIException.APIStatusCodes.Forbidden || e.StatusCode == APIException.APIStatusCodes.NotFound || e.StatusCode == APIException.APIStatusCodes.Undefined) // Notice: Failed to get Collections from this network with your account, You are offline Response in case of corporate network 
                {// user is not authorized, reset needed
                    // Clearing the offline flag makes UpdateSubscription return false, and
                    // EnsureLoggedIn then signs the user out locally unless AutoSignOut is set.
                    m_loginData.OfflineButSignedIn = false;
                }
                else if (e.StatusCode == APIException.APIStatusCodes.ConnectionFailure)
                {// server/network not available, switch
                    // The user stays signed in but offline, which makes GetOfflineRemainingDays
                    // start counting the grace period.
                    m_loginData.OfflineButSignedIn = true;
                }
                else if (e.StatusCode == APIException.APIStatusCodes.AcquireNewTokenFailure) // Notice: This part is to investigate there was a problem with the tocken
                {// token expired, server might think we signed out
                    // The status is saved because the probe goes through the same API object; it
                    // is restored right after the call.
                    APIException.APIStatusCodes iInitialStatus = e.StatusCode;
                    string httpResult = m_api.GetHttpContentWithoutToken(PublicConstants.getConcurrencyURL, false).Result; // check whether the server wants us to sign out
                    e.StatusCode = iInitialStatus;
                    // The probe is sent without a token and blocked on; an empty answer switches
                    // to offline, any content sets AutoSignOut so that EnsureLoggedIn signs the
                    // user out.
                    if (string.IsNullOrEmpty(httpResult))
                    {
                        Log.Info(Resource.UnableToAccessCorpNetwork);
                        m_loginData.OfflineButSignedIn = true; // switch to offline, token can be regenerated anyway on restart
                    }
                    else
                    {
                        Log.Info(Resource.LoggedInElsewhere);
                        m_loginData.AutoSignOut = true;
                    }
                }
                else if (e.StatusCode == APIException.APIStatusCodes.OK)
                {// valid token, reset signoff requirement
                    // Clears both flags, turning a previously offline session back to online.
                    m_loginData.OfflineButSignedIn = false;
                    m_loginData.AutoSignOut = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format(Resource.SUBSCRIPTION_Failed, ex.ToString()), ex);
            }
            Log.Info(Resource.TriggerOfflineSwitch_End);
        }

        /// <summary>
        /// Method to sync the collections and scenario with base.Also update the subscription info.
        /// EnsureLoggedIn must be called before any data access to LEAP Cloud data
        /// GetUserIdentifier(), ... 
        /// </summary>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        public SyncResult Sync(Action<SyncProgress> progressCallback)
        {
            // Returns an empty SyncResult while a sync or an unfinished user switch holds the
            // flag; every other exit, including exceptions, clears the flag.
            SyncResult syncResult;
            try
            {
                Log.Info("Get Sync");

                if (m_syncInProgress)
                {
                    Log.Info("Sync: Already in Progress");
                    return new SyncResult();// Sync In Progress . So Need to return.
                }
                m_syncInProgress = true;

                // Not signed in: the result carries Not_Logged_In with UpdatesFound true, and when
                // the offline grace period has also run out, the cached scenarios of all known
                // collections are deleted for this user.
                if (!EnsureLoggedIn()) // check for subscription
                {
                    syncResult = new SyncResult();
                    syncResult.UpdatesFound = true;
                    syncResult.Errors.Add(new SyncError(SyncErrorID.Not_Logged_In));
                    m_syncInProgress = false;
                    // no subscription, check cached state for grace period
                    var remainingOfflineTime = GetOfflineRemainingDays();
                    if (remainingOfflineTime.HasValue)
                    {
                        remainingOfflineTime = GetOfflineRemainingDays();
                        if ((remainingOfflineTime < 0) && remainingOfflineTime.HasValue)
                        {
                            // scenarios should not get deleted in offline mode, because mode "only scenarios from cache" is allowed for an infinite amount of time
                            Log.Info(Resource.OfflineGracePeriodExpired);
                            if (!string.IsNullOrEmpty(m_loginData?.UserID) && (GetCollections().Collections != null))
                            { // cleanup all cached scenarios
                                foreach (CollectionSimplified cs in GetCollections().Collections)
                                {
                                    m_contentManager.DeleteCollectionScenarios(m_loginData.UserID, cs);
                                }
                            }
                        }
                    }
                    return syncResult;
                }

                // check for grace period ...
                var offlineRemainingDays = GetOfflineRemainingDays();

                // Online: the content sync task starts first and runs while the record is
                // reloaded, stamped with the current SyncTime and persisted; only then is the task
                // waited on, and its exception lands in the catch below.
                if (!offlineRemainingDays.HasValue) // online
                {
                    Task<SyncResult> t = m_contentManager.Sync(progressCallback, m_api, m_loginData.UserID);
                    m_localData.TryLoad(ref m_loginData);
                    m_loginData.SyncTime = DateTime.Now;
                    m_localData.Persist(m_loginData);
                    m_localData.SaveLogin(_LoginData, false, true);
                    t.Wait();
                    m_syncInProgress = false;
                    // The content manager's result is returned as is, so UpdatesFound and errors
                    // come from it.
                    return t.Result;
                }
                else // offline
                {
                    // Offline: no server contact; content is reloaded from the local storage file
                    // for a known user and no updates are reported.
                    if (!string.IsNullOrEmpty(m_loginData.UserID))
                    {
                        m_contentManager.UpdateFromStorageFile(m_loginData.UserID);
                    }
                    m_syncInProgress = false;
                    return new SyncResult() { UpdatesFound = false }; // Yes we have no updates if we skip sync
                }
            }
            catch (Exception e)
            {
                // Any failure yields a result with Failed_to_sync_collection and UpdatesFound
                // true.
                Log.Error(e, Resource.SYNC_Failed);
                m_syncInProgress = false;
                syncResult = new SyncResult();
                syncResult.UpdatesFound = true;
                syncResult.Errors.Add(new SyncError(SyncErrorID.Failed_to_sync_collection));
            }
            return syncResult;
        }


        public string GetUserID()
        {
            return m_loginData.UserID;
        }

        public string GetOrganzationID()
        {
            // Null when no subscription is loaded.
            if (m_loginData.Subscription == null)
            {
                return null;
            }
            return m_loginData.Subscription.OrganizationId;
        }

        /// <summary>
        /// Find a scenario by its name or file name that the local path says
        /// </summary>
        /// <param name="path"></param>
        /// <returns>matching scenario, null if none</returns>
        public ScenarioSimplified FindScenarioByPath(string path)
        {
            // Lookups use the current user's ID, so they follow any switch or reset of
            // m_loginData.
            return m_contentManager.FindScenarioByPath(GetUserID(), path);
        }

        /// <summary>
        /// Find a scenario by its Id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>matching scenario, null if none</returns>
        public ScenarioSimplified FindScenarioByID(string id)
        {
            return m_contentManager.FindScenarioByID(GetUserID(), id);
        }

        public string FindScenarioFile(ScenarioSimplified scenario)
        {
            return m_contentManager.FindScenarioFile(scenario);
        }

        public string FindPatientByFile(string file)
        {
            return m_contentManager.FindPatientIDByFile(file);
        }

        public string GetScenarioFile(ScenarioSimplified scenario, ScenarioFile file)
        {
            return m_contentManager.GetScenarioFile(scenario, file.title);
        }

        /// <summary>
        /// Get the file system folder for a collection
        /// </summary>
        /// <param name="scenario">ID of collection</param>
        /// <returns></returns>
        public string GetScenarioFolder(ScenarioSimplified scenario)
        {
            return m_contentManager.GetScenarioFolder(scenario);
        }

        /// <summary>
        /// With a ForbiddenValueStorage date configured, this is true only once that date lies in
        /// the past; otherwise it is true when any of the three development or token settings is
        /// non-empty. The same date setting replaces "now" in the subscription checks, and an
        /// unparsable date makes DateTime.Parse throw FormatException.
        /// </summary>
        public bool IsUsingForbiddenDebugData
        {
            get
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage)))
                {
                    return (DateTime.Parse(ConfigurationManager.AppSettings.Get(PublicConstants.ForbiddenValueStorage)) < DateTime.Now);
                }
                return
                    !string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.DEVELOPEMENT_COLLECTIONID)) ||
                    !string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.StringSubscriptionTokenKey)) ||
                    !string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get(PublicConstants.StringSubscriptionTokenKeyTwo));
            }
        }

        /// <summary>
        /// Shows at most one offline or subscription notice per call, offline checked first; each
        /// window opens later on the UI thread through BeginInvoke and is not modal.
        /// </summary>
        public void CheckNagWindows(Action<Action<int>, Action> callback)
        {
            bool NagDisplayed = false;
            var offlineremainingDays = GetOfflineRemainingDays();

            // Comparisons with null are false, so an online session reaches the final else and
            // resets the offline counter to -1.
            if (offlineremainingDays <= 0)
            {
                //Review your Cloud services - Nag Screen (Offline Too Long)
                if (AppSettings2.Default.nagOfflineTooLongCounter < 0)
                {
                    // A negative counter restarts at 3 and each shown window lowers it by one and
                    // saves it: -1 becomes 3 and then 2 on the first call, later calls step to 1,
                    // 0 and -1, and a call that finds -1 starts again at 3.
                    AppSettings2.Default.nagOfflineTooLongCounter = 3;
                }
                if (AppSettings2.Default.nagOfflineTooLongCounter >= 0)
                {
                    AppSettings2.Default.nagOfflineTooLongCounter -= 1;
                    AppSettings2.Default.Save();
                    NagDisplayed = true;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OfflineTooLongWindow winOfflineTooLong = new OfflineTooLongWindow(callback);
                        winOfflineTooLong.Show();
                    }));
                }
            }
            else if (offlineremainingDays > 0)
            {
                // The reminder appears for 1 to 10 remaining offline days and on exactly 20, 30
                // and 60, and receives CloudSettings.CacheDirectory.
                if (offlineremainingDays > 0 && offlineremainingDays <= 10
                     || offlineremainingDays == 20 || offlineremainingDays == 30 || offlineremainingDays == 60)
                {
                    //If the user is signed in and offline, and the offline remaining days are up to 10 or [20,30,60], LEAP 3 should display the offline grace period warning
                    NagDisplayed = true;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SubscriptionReminder winSubscriptionRemainingdays = new SubscriptionReminder(callback, offlineremainingDays.ToString(), CloudSettings.CacheDirectory);
                        winSubscriptionRemainingdays.Show();
                    }));
                }
            }
            else
            {
                if (AppSettings2.Default.nagOfflineTooLongCounter >= 0)
                {
                    AppSettings2.Default.nagOfflineTooLongCounter = -1; //reset Review your cloud service nag screen
                    AppSettings2.Default.Save();
                }
            }
            if (!NagDisplayed)
            {
                // Subscription notices are considered only when no offline notice was shown; a
                // null day count, meaning no subscription, compares false in both tests and resets
                // the ended counter.
                var subscriptionremainingDays = GetSubscriptionRemainingDays();
                if (subscriptionremainingDays <= 0 && !IsSubscriptionValid())
                {
                    //Subscription Period Ended - Nag Screen (Subscription has ended)
                    if (AppSettings2.Default.nagSubscriptionEndedCounter < 0)
                    {
                        // Same counter pattern as the offline notice, applied to
                        // nagSubscriptionEndedCounter; this branch does not set NagDisplayed.
                        AppSettings2.Default.nagSubscriptionEndedCounter = 3;
                    }
                    if (AppSettings2.Default.nagSubscriptionEndedCounter >= 0)
                    {
                        AppSettings2.Default.nagSubscriptionEndedCounter -= 1;
                        AppSettings2.Default.Save();
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SubscriptionEndedWindow winSubscriptionEnded = new SubscriptionEndedWindow();
                            winSubscriptionEnded.Show();
                        }));
                    }
                }
                else if (subscriptionremainingDays >= 0 && IsSubscriptionValid())
                {
                    // The reminder appears for 0 to 10 days left and on exactly 20, 30 and 60, and
                    // receives CloudSettings.CacheFileName.
                    if (subscriptionremainingDays >= 0 && subscriptionremainingDays <= 10
                         || subscriptionremainingDays == 20 || subscriptionremainingDays == 30 || subscriptionremainingDays == 60)
                    {
                        //Subscription Remaining Days from 0 up to 10 days or [20,30,60] days left 
                        //If the user is not offline, and the subscription is valid but there is n number of days left, LEAP 3 should display a warning that the subscription session ends in n days
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SubscriptionReminder winSubscriptionRemainingdays = new SubscriptionReminder(callback, subscriptionremainingDays.ToString(), CloudSettings.CacheFileName);
                            winSubscriptionRemainingdays.Show();
                        }));
                    }
                }
                else
                {
                    if (AppSettings2.Default.nagSubscriptionEndedCounter >= 0)
                    {
                        AppSettings2.Default.nagSubscriptionEndedCounter = -1; //reset Subscription Period Ended - Nag Screen
                        AppSettings2.Default.Save();
                    }
                }
            }
        }


    }
}
