using System;
using System.Linq;
using System.Text;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace TELRAVIO.ScenarioCloud
{
    /// <summary>
    /// Handles the identity information retrieved from the id token
    /// </summary>
    public class Login
    {
        #region Public Methods

        /// <summary>
        /// Set the idToken  
        /// </summary>
        /// <param name="idToken">Formatted idToken as: HEADER.JWTTOKEN.SIGNATURE</param>
        public void ParseIdToken(string idToken)
        {
            idToken = idToken.Split('.')[1];
            idToken = Base64UrlDecode(idToken);
            _ClaimsPayload = JObject.Parse(idToken);
        }

        /// <summary>
        /// Returns the unique identifier for the user, taken from the oid claim.
        /// </summary>
        /// <returns></returns>
        public string GetUserIdentifier()
        {
            JToken oid;
            _ClaimsPayload.TryGetValue("oid", StringComparison.OrdinalIgnoreCase, out oid);
            if (oid != null)
                return oid.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns true if the token has expired 
        /// </summary>
        /// <returns></returns>
        public bool IsTokenExpired()
        {
            bool retVal = false;

            try
            {
                retVal = ScenarioCloudManager.Get()._LoginData.TokenExpiration < DateTime.Now;
            }
            catch (Exception ex)
            {
                Log.Error("Check IsTokenExpired:" + ex.ToString());
            }

            if (retVal)
            {
                Log.Info("Token expired so need to refresh it!");
            }

            return retVal;
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// The claims of the decoded JWT payload
        /// </summary>
        private JObject _ClaimsPayload;
        
        #endregion
        #region Helpers

        /// <summary>
        /// Converts a base64url encoded string into a string
        /// </summary>
        /// <param name="base64UrlEncoded">The base64url encoded string to convert</param>
        /// <returns>The decoded string</returns>
        private string Base64UrlDecode(string base64UrlEncoded)
        {
            string input = base64UrlEncoded;

            input = input.Replace('-', '+').Replace('_', '/');
            input = input.PadRight(input.Length + (4 - input.Length % 4) % 4, '=');

            var byteArray = Convert.FromBase64String(input);

            int count = byteArray.Count();
            string decodedString = UTF8Encoding.UTF8.GetString(byteArray, 0, count);

            return decodedString;
        }

        #endregion
    }
}
