/*
 * Merges two Redemption contact items in skip-conflicts mode with the given options. Both items'
 * internet codepages are zeroed for the merge and restored afterwards, and any exception is logged
 * and reported as an error result.
 */
using System;
using System.Windows.Forms;

namespace DuplicateRemover {
    static partial class MergeDR {
        static bool m_bMergeLogBody;
        /// <summary>
        /// Cleared at the start of every MergeSimilars call.
        /// </summary>
        public static string g_sLastMergeLog;

        public static EMergeItemsResult MergeSimilars(
            Redemption.RDOContactItem Item1,
            Redemption.RDOContactItem Item2,
            TSimilarContactsMergeOptions options) {
            // Stays mirError unless MergeContacts returns normally.
            EMergeItemsResult nMergeItemsResult = EMergeItemsResult.mirError;

            string sConflicts = null;

            Globals.Log.Assert(options != null, "MergeDR.MergeSimilars", "0");

            // Reset per call, with the log level, so earlier merges leave nothing behind.
            g_sLastMergeLog = "";
            m_nMergeLogLevel = JaldaRel.IO.Log.ELevel.Min;

            try {
                // Read before zeroing so the finally block can restore them.
                int nDstCP = Item1.InternetCodepage;
                int nSrcCP = Item2.InternetCodepage;

                Item1.InternetCodepage = 0; // to avoid throwing exception on cp conversion
                Item2.InternetCodepage = 0;

                // Conflicting fields are skipped, not overwritten; their list (sConflicts) is filled
                // but not returned. Both codepages are put back, also when the merge throws.
                try {
                    nMergeItemsResult = MergeContacts(
                        Item1,
                        Item2,
                        EMergeItemsMode.MergeSkipConflicts,
                        options,
                        out sConflicts
                    );
                } finally {
                    Item1.InternetCodepage = nDstCP;
                    Item2.InternetCodepage = nSrcCP;
                }

            } catch (Exception e) {
                // This also catches failures while reading or setting codepages, so the caller
                // gets mirError instead of an exception.
                Globals.Log.Error("MergeDR.MergeSimilars", e);
            }

            return nMergeItemsResult;
        }
    }
}
