/*
 * Describes one file to synchronize: its remote URL, local path, expected MD5 and total size. It
 * also holds read counters, which SyncProgress.UpdateTotal sums into an overall percentage.
 */
namespace TELRAVIO.ScenarioCloud {
    public class SyncItem {
        public int ProgressPercent { get; set; }
        public long BytesRead { get; set; }
        public long BytesTotal { get; set; }
        public string DisplayName { get; set; }
        public string URL { get; set; }
        public string LocalPath { get; set; }
        public string MD5 { get; set; }
        public SyncItem(string url, string local, long size, string md5) {
            URL = url;
            LocalPath = local;
            MD5 = md5;
            BytesTotal = size;
        }
    }
}
