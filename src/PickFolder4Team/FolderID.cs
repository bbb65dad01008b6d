/*
 * Carries the identity of a folder as a pair of entry and store ID strings, plus an optional
 * folder path. The fields are public and can be changed freely after construction.
 */
using System;
using System.Runtime.Remoting;
using System.Windows.Forms;
using JaldaRelNS = JaldaRel.Licensing;

namespace PickFolder4Team
{
    // ---------------------------------------------------
    // class FolderID holds an EntryID and StoreID of a folder or it'S edressentry
    // ------
    internal class FolderID
    {
        public String EntryID;
        public String StoreID;
        public String FolderPath;

        // ---------------------------------------------------
        // Constructors
        // ------
        public FolderID(String sEntryID, String sStoreID)
        {
            EntryID = sEntryID;
            StoreID = sStoreID;
            FolderPath = null;
        }

        public FolderID(String sEntryID, String sStoreID, String sFolderPath)
        {
            EntryID = sEntryID;
            StoreID = sStoreID;
            FolderPath = sFolderPath;
        }
    }
}
