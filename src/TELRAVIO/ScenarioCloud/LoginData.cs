using System;
using System.Collections.Generic;

namespace TELRAVIO.ScenarioCloud
{
    /// <summary>
    /// All data that is needed to be stored to save our login informations
    /// </summary>
    public class LoginData
    {
        private string _DeviceID;

        /// <summary>
        /// device specific, so we avoid people copying config file to share added user
        /// </summary>
        public string DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }

        private DateTime _StorageTime;

        /// <summary>
        /// time of storage of this data
        /// </summary>
        public DateTime StorageTime
        {
            get { return _StorageTime; }
            set { _StorageTime = value; }
        }

        private DateTime _TokenExpiration;

        /// <summary>
        /// time of expiry of JWT token
        /// </summary>
        public DateTime TokenExpiration
        {
            get { return _TokenExpiration; }
            set { _TokenExpiration = value; }
        }

       

        public bool IsLoggedIn { get { return !string.IsNullOrEmpty(this.UserID); } }

        /// <summary>
        /// the display name of the user
        /// </summary>
        private string _UserDisplayName;
        public string UserDisplayName
        {
            get { return _UserDisplayName; }
            set { _UserDisplayName = value; }
        }

        private string _UserID;

        /// <summary>
        /// the unqiue user identity
        /// </summary>
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        /// <summary>
        /// the email used to log in
        /// </summary>
        private string _SignInName;
        public string SignInName
        {
            get { return _SignInName; }
            set { _SignInName = value; }
        }


        /// <summary>
        /// The verion of the policy you logged in with. This is used when signing out so the appropriate account can be signed out
        /// </summary>
        private string _Policy;
        public string Policy
        {
            get { return _Policy; }
            set { _Policy = value; }
        }

        /// <summary>
        /// the given name of the user
        /// </summary>
        private string _GivenName;
        public string GivenName
        {
            get { return _GivenName; }
            set { _GivenName = value; }
        }

        /// <summary>
        /// the family name of the user
        /// </summary>
        private string _FamilyName;
        public string FamilyName
        {
            get { return _FamilyName; }
            set { _FamilyName = value; }
        }

        private TELRAVIO.ScenarioCloud.API_Dataformat.Subscription _Subscription;

        /// <summary>
        /// this object contain the subscription content
        /// </summary>
        public TELRAVIO.ScenarioCloud.API_Dataformat.Subscription Subscription
        {
            get { return _Subscription; }
            set { _Subscription = value; }
        }


        private bool _OfflineButSignedIn;

        /// <summary>
        /// this will be true if we are signed in but don't have an internet connection
        /// </summary>
        public bool OfflineButSignedIn
        {
            get { return _OfflineButSignedIn; }
            set { _OfflineButSignedIn = value; }
        }

        private bool _AutoSignOut;

        /// <summary>
        /// this will be true if we sign out because we ask to sign out
        /// </summary>
        public bool AutoSignOut
        {
            get { return _AutoSignOut; }
            set { _AutoSignOut = value; }
        }

        /// <summary>
        /// this will be true if we had a "NoCredentialsProvided" error in the past
        /// </summary>
        private bool _NeedCredential;
        public bool NeedCredential
        {
            get { return _NeedCredential; }
            set { _NeedCredential = value; }
        }
        /// <summary>
        /// the access token received from the back end
        /// </summary>
        private string _AccessToken;
        public string AccessToken
        {
            get { return _AccessToken; }
            set { _AccessToken = value; }
        }
        /// <summary>
        /// Sign in email
        /// </summary>
        private string _Email_ID;
        public string Email_ID
        {
            get { return _Email_ID; }
            set { _Email_ID = value; }
        }

        // the sync time of scenarios from user account
        private DateTime _SyncTime;
        public DateTime SyncTime
        {
            get { return _SyncTime; }
            set { _SyncTime = value; }
        }

        private List<TELRAVIO.ScenarioCloud.API_Dataformat.WhitelistScenario> _WhitelistScenarios;

        /// <summary>
        /// the whitelist scenarios that belong to user
        /// </summary>
        public List<TELRAVIO.ScenarioCloud.API_Dataformat.WhitelistScenario> WhitelistScenarios
        {
            get { return _WhitelistScenarios; }
            set { _WhitelistScenarios = value; }
        }


        public LoginData()
        {
            SyncTime = DateTime.MinValue;
            NeedCredential = false;
        }
    }
}
