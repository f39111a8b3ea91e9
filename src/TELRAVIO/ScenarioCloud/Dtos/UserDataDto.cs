/*
 * Holds the user's identity claims and tokens returned by a login.
 */
using System.Linq;


namespace TELRAVIO.ScenarioCloud.Dtos
{
    /// <summary>
    /// UserData from ids4login
    /// </summary>
    public class UserDataDto
    {
        public string sub { get; set; }
        public string name
        {
            get
            {
                // If both names are null, this returns a single space.
                return given_name + " " + family_name;
            }
        }
        public string family_name { get; set; }

        public string given_name { get; set; }
        public string email { get; set; }

        public string expirationToken { get; set; }
        public string idToken { get; set; }

        public bool AreValuesValid()
        {
            // Valid only when both the subject and the access token are non-empty; names and email
            // are not checked.
            return (!string.IsNullOrEmpty(sub) && !string.IsNullOrEmpty(expirationToken));
        }
    }
}
