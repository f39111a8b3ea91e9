using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Localization;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ScenarioSimplified
    {
        public ScenarioSimplified()
        {
            _id = StringTable.GetText0();
            parentId = StringTable.GetText0();
            scenarioFiles = new List<ScenarioFile>();
        }
        private string __id;
        [JsonProperty("_id")]
        public string _id
        {
            get
            {
                return __id;
            }
            set
            {
                __id = value;
            }
        } // This is the serialized ID for all documents in the database

        private LocaleString _name;
        [JsonProperty("name")]
        public LocaleString name { get { return _name; } set { _name = value; } }// This is the Scenario title for the overview

        private List<ScenarioFile> _scenarioFiles;
        [JsonProperty("scenarioFiles")]
        public List<ScenarioFile> scenarioFiles { get { return _scenarioFiles; } set { _scenarioFiles = value; } }

        private bool? _freeScenario;
        [JsonProperty("freeScenario")]
        public bool? freeScenario { get { return _freeScenario; } set { _freeScenario = value; } }

        private string _parentId;
        [JsonProperty("parentId")]
        public string parentId { get { return _parentId; } set { _parentId = value; } }

        private string _scenarioEndDate;
        [JsonProperty("scenarioEndDate")]
        public string scenarioEndDate { get { return _scenarioEndDate; } set { _scenarioEndDate = value; } }// date for the end of the scenario

        private object _latestVersion;
        [JsonProperty("latestVersion")]
        public object latestVersion { get { return _latestVersion; } set { _latestVersion = value; } }

        // calculated helper function for the number of days a scenario is still available
        // all these helper functions are not serialized
        [JsonIgnore]
        public int noOfDays
        {
            get
            {
                return (DateTime.ParseExact(scenarioEndDate, StringTable.GetText193(), System.Globalization.CultureInfo.InvariantCulture) - DateTime.Today).Days;
            }
        }
    }
}
