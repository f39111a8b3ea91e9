/*
 * JSON shapes for a stored list of scenario collections: each collection has an id, a name and
 * scenarios, and the wrapper adds device, user and storage-time metadata.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class CollectionsSimplified
    {
        [JsonProperty("collections")]
        public List<CollectionSimplified> Collections { get; set; }
        /// <summary>
        /// DeviceID, StorageTime and UserID have no JsonProperty, so Newtonsoft uses their property
        /// names as the JSON keys.
        /// </summary>
        public string DeviceID { get; set; }
        public DateTime StorageTime { get; set; }
        public string UserID { get; set; }

        public CollectionsSimplified()
        {
            StorageTime = DateTime.MinValue;
        }
    }

    public class CollectionSimplified
    {
        [JsonProperty("_id")]
        public string _id { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("scenarios")]
        public List<ScenarioSimplified> scenarios { get; set; }

    }


    public class ScenarioAttachment
    {
        public string name { get; set; }
        /// <summary>
        /// Pairs an attachment's display name with its location.
        /// </summary>
        public string url { get; set; }
    }

}
