/*
 * Holds one support-material response: a time value ms, the query text, and the scenario
 * information it returned. CreateFromJSON first normalizes the raw JSON text into a JObject
 * through SanityConverter, then maps it onto this class. FindFileURLs gathers the files that still
 * need downloading by handing one shared list to the scenario information.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Localization;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ScenarioSupportMaterial
    {
        private int _ms;
        [JsonProperty("ms")]
        public int ms { get => this._ms;  set => this._ms = value; }
        
        private string _query;
        [JsonProperty("query")]
        public string query { get => this._query;  set => this._query = value; }
        
        private ScenarioSupportMaterialInformation _scenario;
        [JsonProperty("scenario")]
        public ScenarioSupportMaterialInformation scenario { get => this._scenario;  set => this._scenario = value; }
        
        public static ScenarioSupportMaterial CreateFromJSON(string jsonFile)
        {
            JObject o = SanityConverter.Convert(jsonFile, new List<string>() { StringTable.GetText204() }, StringTable.GetText205(), StringTable.GetText40());

            JsonSerializer ser = new JsonSerializer();
            // Marking each error as handled lets mapping carry on past a bad member. That member
            // keeps its default value, and the only trace is the log entry naming the current
            // object.
            ser.Error += delegate (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
            {
                args.ErrorContext.Handled = true;
                Log.Error(StringTable.GetText356() + args.CurrentObject);
            };

            return o.ToObject<ScenarioSupportMaterial>(ser);
        }

        /// <summary>
        /// Always returns a list, never null; it is empty when scenario is null. The list is passed
        /// by ref so the nested information object can append to it in place.
        /// </summary>
        public List<DownloadItem> FindFileURLs(APIConfig config)
        {
            List<DownloadItem> list = new List<DownloadItem>();

            if (scenario != null)
            {
                scenario.FindFileURLs(config, ref list);
            }

            return list;
        }
    }
}
