/*
 * Keeps the files of a sync by key and turns their summed byte counts into one overall percentage.
 */
using System.Collections.Generic;

namespace TELRAVIO.ScenarioCloud {
    public class SyncProgress {
        public int TotalProgressPercent { get; set; }
        public Dictionary<string, SyncItem> Items { get; set; }
        public SyncProgress() {
            Items = new Dictionary<string, SyncItem>();
        }

        public void UpdateTotal(int basePercent, int sectionPercent) {
            long tot = 0;
            long read = 0;
            foreach (var k in Items) {
                tot += k.Value.BytesTotal;
                read += k.Value.BytesRead;
            }

            if (tot != 0) {
                // For example, base 20, section 60 and 50 of 200 bytes read gives 20 + 60*50/200 =
                // 35. Multiplying before dividing keeps precision, and zero total bytes leaves the
                // previous value unchanged.
                TotalProgressPercent = basePercent + (int)(sectionPercent * read / tot);
            }
        }
    }
}
