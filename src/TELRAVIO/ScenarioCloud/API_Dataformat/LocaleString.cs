/*
 * Holds a localized string as a dictionary from language key to text; the single-string
 * constructor and the explicit cast both store the text under "en". getTranslations and
 * getLanguageString treat keys starting with StringTable.GetText195() as non-translations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Localization;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    // This is a simple string dictionary based on the localized versions of the string
    // the serialized form of these is {"de": "Deutsch", "en": "English}
    public class LocaleString : Dictionary<string, string>
    {
        public LocaleString() { }
        public LocaleString(string str) { Add("en", str); }
        public static explicit operator LocaleString(string str) { return new LocaleString(str); }

				/// <summary>
				/// _key, _type and en read through the indexer, so each throws KeyNotFoundException
				/// when its key is absent.
				/// </summary>
				public string _key
				{
						get
						{
								return this["_key"];
            }
				}

				public string _type
				{
						get
						{
								return this["_type"];
						}
				}

				public string en
				{
						get
						{
								return this["en"];
						}
				}

				/// <summary>
				/// Returns a new dictionary without the excluded keys, so later edits to it do not
				/// change this instance.
				/// </summary>
				public Dictionary<string, string> getTranslations()
        {
            Dictionary<string, string> translations = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in this)
            {
                // exclude type from translations
                if (!item.Key.StartsWith(StringTable.GetText195()))
                {
                    translations[item.Key] = item.Value;
                }
            }
            return translations;
        }

        /// <summary>
        /// Tries the requested language, then "en", then the first non-excluded entry in
        /// enumeration order, and returns null if none remains. For a map holding only "fr" asked
        /// for "de", both lookups fail and the "fr" text is returned.
        /// </summary>
        public string getLanguageString(string language)
        {
            string resultString = null;
            if (!this.TryGetValue(language, out resultString) && !this.TryGetValue("en", out resultString))
            {
                try
                {
                    foreach (KeyValuePair<string, string> item in this)
                    {
                        // exclude type from translations
                        if (!item.Key.StartsWith(StringTable.GetText195()))
                        {
                            return item.Value;
                        }
                    }
                }
                catch
                {
                    return null;
                }
                return null;
            }
            return resultString;
        }
    }
}
