/*
 * Holds merge flags: whether they are initialized, and whether the original first, last or company
 * field was empty.
 */
namespace DuplicateRemover
{
    internal class TSimilarContactsMergeOptions
    {
        public bool bInitialized;
        public bool bOriginalFirstIsEmpty;
        public bool bOriginalLastIsEmpty;
        public bool bOriginalCompanyIsEmpty;
    }
}
