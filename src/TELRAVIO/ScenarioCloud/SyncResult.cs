using System.Collections.Generic;

namespace TELRAVIO.ScenarioCloud {
    public class SyncResult {
        ///<summary>
        /// reports if the update was successful, i.e. no errors were returned
        ///</summary>
        public bool Success { get { return Errors.Count == 0; } }
        ///<summary>
        /// reports if any updates were found
        ///</summary>
        public bool UpdatesFound { get; set; }
        public List<SyncError> Errors { get; set; }
        public SyncResult() {
            UpdatesFound = false;
            Errors = new List<SyncError>();
        }
    }
    public class SyncError {
        public SyncErrorID ID { get; set; }
        public SyncError(SyncErrorID id) {
            ID = id;
        }
    }
}
