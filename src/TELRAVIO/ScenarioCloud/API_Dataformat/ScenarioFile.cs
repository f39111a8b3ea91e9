using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ScenarioFile
    {
        private string _id;
        [JsonProperty("_key")]
        public string _key { get { return _id; } set { _id = value; } } // This is the Document key for all documents in the database

        private string _title;
        [JsonProperty("title")]
        public string title { get { return _title; } set { _title = value; } }

        private string _file; // This is unused in itself, since the scenario object file contains the entire file tree
        [JsonProperty("file")]
        public string file { get { return _file; } set { _file = value; } }

        private string _checksum;
        [JsonProperty("checksum")]
        public string checksum { get { return _checksum; } set { _checksum = value; } }

        private long _filesize;
        [JsonProperty("bytes")]
        public long filesize { get { return _filesize; } set { _filesize = value; } }
    }
}
