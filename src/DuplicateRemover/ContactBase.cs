/*
 * Builds an in-memory, case-insensitive index of the contact data found in one message store,
 * reached through a Redemption RDO session, and answers autocomplete and fill-in queries against
 * it. Sync_ walks the store's folders, and SyncContactFolder and SyncMailFolder turn contacts and
 * Inbox senders into TItem records kept per folder in mapItems. AddToDictionaries and
 * RemoveFromDictionaries keep five multi-maps (first name, last name, email, company, phone) in
 * step with those records. Restrict and Find_ intersect the maps, starting from the smallest
 * candidate set, and Find turns Find_'s status and counts into per-field verdicts. Save and Load
 * persist the non-Inbox folders as XML, so a later sync can skip any folder whose newest
 * modification time and item count are unchanged.
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using System.Windows.Forms;
using Redemption;
using System.Xml;
using JaldaRel.IO;

namespace DuplicateRemover
{
    /// <summary>
    /// Each instance is bound to one session name and one store EntryID. All of its cached data
    /// lives in m_store, which owns the folders and records, and in the five index maps that point
    /// at those same TItem objects. Any code that changes a record's text fields must remove the
    /// record from the maps first and add it again afterwards.
    /// </summary>
    class ContactBase
    {
        #region private consts
        /// <summary>
        /// Prefix for the module names passed to the log and for the text of exceptions thrown
        /// here.
        /// </summary>
        private const string dbgMODULENAME = "ContactBase";
        /// <summary>
        /// Equals the number of phone properties read by Contact_ReadPhones, whose switch has cases
        /// 0 to 18. It also caps how many PhoneN attributes Load reads per item.
        /// </summary>
        private const int MAX_PHONES = 19;
        private const bool ONE_SYNC_PER_SESSION = true;
        /// <summary>
        /// Compared with a folder's DefaultItemType to decide whether the folder is tracked as a
        /// contact folder, both for the root and during the recursive tree walk.
        /// </summary>
        private const int OL_CONTACT_ITEM = 2;
        #endregion
        #region private classes
        /// <summary>
        /// Cached state of the one store. TreeSyncronized becomes true once the folder tree has
        /// been enumerated, so later Sync_ calls skip the walk until Clear resets it. Syncronized
        /// is set to false at the start of each Sync_ and to true only when a pass finishes without
        /// error or cancellation.
        /// </summary>
        private class TStore
        {
            public string StoreID;
            public List<TFolder> lstFolders;
            public bool TreeSyncronized;
            public bool Syncronized;
            /// <summary>
            /// Linear search by exact, case-sensitive string equality of EntryID. It returns null
            /// when no folder matches, and the goto only jumps past that null return.
            /// </summary>
            public TFolder FindFolder(string EntryID)
            {
                TFolder oFolder;
                foreach (TFolder oFoundFolder in lstFolders)
                {
                    if (oFoundFolder.EntryID == EntryID)
                    {
                        oFolder = oFoundFolder;
                        goto CONTINUE;
                    }
                }
                return null;
            CONTINUE:
                return oFolder;
            }//FindFolder()
        }//class TStore
        /// <summary>
        /// One tracked folder. dtSyncLMT and nSyncCount hold the newest LastModificationTime and
        /// the item count seen by the last complete sync, and sync skips the folder when both still
        /// match. mapItems is keyed by item EntryID. InboxFolder selects the mail-sender path in
        /// SyncFolder and keeps the folder out of Save.
        /// </summary>
        private class TFolder
        {
            public bool InboxFolder;
            public string EntryID;
            public DateTime dtSyncLMT;
            public int nSyncCount;
            public bool Syncronized;
            public Dictionary<string, TItem> mapItems;
        }//class TFolder
        /// <summary>
        /// A contact or mail-sender record. Sync and Load replace null text fields with empty
        /// strings, because IsEmpty and the index code call Length on them. arPhones is null when
        /// there are no phones. FromMail marks a sender whose first/last order could not be
        /// settled, and such a record is indexed under both names in both name maps. InDictionary
        /// tells whether the record is currently in the maps.
        /// </summary>
        private class TItem : IComparable<TItem>
        {
            public string EntryID;
            public DateTime LMT;
            public bool Syncronized;
            public bool FromMail;
            public bool InDictionary;
            public string FirstName;
            public string LastName;
            public string Email1;
            public string Email2;
            public string Email3;
            public string Company;
            public string[] arPhones;
            /// <summary>
            /// True only when every text field is empty and there are no phones. Both sync paths
            /// drop such records instead of storing or indexing them.
            /// </summary>
            public bool IsEmpty()
            {
                return (FirstName.Length == 0 && LastName.Length == 0 && Email1.Length == 0 && Email2.Length == 0 && Email3.Length == 0 && Company.Length == 0 && arPhones == null);
            }//IsEmpty()
            /// <summary>
            /// Copies every field but sets InDictionary to false, so the copy starts out unindexed.
            /// The arPhones array reference is shared with the source, not duplicated.
            /// </summary>
            public TItem Clone()
            {
                return new TItem()
                {
                    EntryID = EntryID,
                    LMT = LMT,
                    Syncronized = Syncronized,
                    FromMail = FromMail,
                    InDictionary = false,
                    FirstName = FirstName,
                    LastName = LastName,
                    Email1 = Email1,
                    Email2 = Email2,
                    Email3 = Email3,
                    Company = Company,
                    arPhones = arPhones
                };
            }//Clone()
            /// <summary>
            /// Orders records by first name, last name, Email1, Email2, Email3, then company, using
            /// culture-sensitive, case-sensitive String.Compare. EntryID, LMT and phones are
            /// ignored, so two records with the same text compare equal. Example: "Ann Lee" against
            /// "Ann Ng" ties on first name, and "Lee" sorts before "Ng".
            /// </summary>
            public int CompareTo(TItem other)
            {
                int res = String.Compare(FirstName, other.FirstName);
                if (res != 0) return res;
                res = String.Compare(LastName, other.LastName);
                if (res != 0) return res;
                res = String.Compare(Email1, other.Email1);
                if (res != 0) return res;
                res = String.Compare(Email2, other.Email2);
                if (res != 0) return res;
                res = String.Compare(Email3, other.Email3);
                if (res != 0) return res;
                res = String.Compare(Company, other.Company);
                if (res != 0) return res;
                return 0;
            }//CompareTo()
        }//class TItem
        /// <summary>
        /// Culture-aware, case-insensitive comparison. It orders the keys of all five maps and is
        /// used for every match test in Restrict and Find_, so "SMITH" and "smith" are the same
        /// key.
        /// </summary>
        class NoCaseComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return string.Compare(x, y, true);
            }
        }//class NoCaseComparer
        /// <summary>
        /// Chooses which field of each matching record becomes a key in Restrict's result. The
        /// plain member keeps every record and also empty keys. The Unique member keeps only the
        /// first record that reaches a given key but still allows an empty key. The
        /// UniqueNonempties member drops empty keys and keeps every record under its key.
        /// </summary>
        private enum ERestrictSort
        {
            ByFirst,//by First and by either FirstName or LastName (as in mail)
            ByFirstUnique,
            ByFirstUniqueNonempties,
            ByLast,
            ByLastUnique,
            ByLastUniqueNonempties,
            ByEmail,
            ByEmailUnique,
            ByEmailUniqueNonempties,
            ByCompany,
            ByCompanyUnique,
            ByCompanyUniqueNonempties,
            ByPhone,
            ByPhoneUnique,
            ByPhoneUniqueNonempties
        }
        #endregion
        #region private datas
        /// <summary>
        /// The single store whose folders and records this instance owns. Clear replaces it but
        /// carries over its StoreID.
        /// </summary>
        private TStore m_store;
        /// <summary>
        /// One comparer instance shared by all maps and match tests, so key ordering and matching
        /// agree.
        /// </summary>
        private NoCaseComparer m_oComparer;
        /// <summary>
        /// First-name index. It is created with duplicate values allowed, so the same record can
        /// sit twice under one key. FromMail records are also keyed here by their LastName.
        /// </summary>
        private OrderedMultiDictionary<string, TItem> m_First2Item;
        /// <summary>
        /// Last-name index. FromMail records are also keyed here by their FirstName.
        /// </summary>
        private OrderedMultiDictionary<string, TItem> m_Last2Item;
        /// <summary>
        /// Email index. A record is added once for each non-empty slot among Email1, Email2 and
        /// Email3.
        /// </summary>
        private OrderedMultiDictionary<string, TItem> m_Email2Item;
        private OrderedMultiDictionary<string, TItem> m_Company2Item;
        /// <summary>
        /// Phone index. A record is added once under each entry of its arPhones.
        /// </summary>
        private OrderedMultiDictionary<string, TItem> m_Phone2Item;
        /// <summary>
        /// Progress form for the sync in progress. It is set only for the duration of Sync_, so the
        /// nested helpers can report progress and test for cancellation; null means no user
        /// interface.
        /// </summary>
        private FormContactBase m_frmProgress;
        #endregion
        #region public
        public string SessionName { get; private set; }
        /// <summary>
        /// Fetched from Globals.Sessions by SessionName on every access instead of being held, so
        /// each RDO call chain starts from whatever session that registry returns at the time.
        /// </summary>
        private RDOSession Session
        {
            get { return Globals.Sessions.GetSession(SessionName, true); }
        }
        /// <summary>
        /// Clear runs while m_store is still null, so it creates a store with an empty id, which is
        /// then overwritten. StoreID has to be assigned after Clear, because Clear copies the id
        /// from the previous store.
        /// </summary>
        public ContactBase(string SessionName, string StoreID)
        {
            this.SessionName = SessionName;
            m_store = null;
            m_oComparer = new NoCaseComparer();
            Clear();
            m_store.StoreID = StoreID;
        }//ContactBase
        /// <summary>
        /// Discards all folders, records and indexes but keeps the StoreID. It also resets
        /// TreeSyncronized and Syncronized, so the next Sync_ walks the whole folder tree again and
        /// re-reads every folder, since the new folders start with MinValue snapshots.
        /// </summary>
        public void Clear()
        {
            string sStoreID = (m_store == null ? "" : m_store.StoreID);
            m_store = new TStore();
            m_store.StoreID = sStoreID;
            m_store.lstFolders = new List<TFolder>();
            m_store.TreeSyncronized = false;
            m_store.Syncronized = false;
            m_First2Item = new OrderedMultiDictionary<string, TItem>(true, m_oComparer);
            m_Last2Item = new OrderedMultiDictionary<string, TItem>(true, m_oComparer);
            m_Email2Item = new OrderedMultiDictionary<string, TItem>(true, m_oComparer);
            m_Company2Item = new OrderedMultiDictionary<string, TItem>(true, m_oComparer);
            m_Phone2Item = new OrderedMultiDictionary<string, TItem>(true, m_oComparer);
        }//Clear()
        /// <summary>
        /// Checks only the five indexes, not the folder list. Sync and SyncNoGUI use it to decide
        /// whether work is needed when bForce is false.
        /// </summary>
        public bool IsEmpty()
        {
            return m_First2Item.Count == 0 && m_Last2Item.Count == 0 && m_Email2Item.Count == 0 && m_Company2Item.Count == 0 && m_Phone2Item.Count == 0;
        }//IsEmpty()
        public string StoreID
        {
            get { return m_store.StoreID; }
        }
        /// <summary>
        /// Unfiltered list of every first-name key, including the LastName of each FromMail sender,
        /// since those records are indexed under both names.
        /// </summary>
        public AutoCompleteStringCollection FirstNames()
        {
            return FirstNames(null, null, null, null);
        }
        /// <summary>
        /// With no filters it lists every key of the first-name map. Otherwise it takes the
        /// first-name keys of records matching all given filters through Restrict(ByFirstUnique)
        /// and skips empty ones. If any filter value is not a known key, Restrict returns null and
        /// the list is empty. Example: sLastName "lee" with records Ann Lee and Bob Lee yields
        /// "Ann" and "Bob".
        /// </summary>
        public AutoCompleteStringCollection FirstNames(string sLastName, string sEmail, string sCompany, string sPhone)
        {
            const string MODULENAME = dbgMODULENAME + ".FirstNames";
            AutoCompleteStringCollection acscColl = new AutoCompleteStringCollection();
            if (string.IsNullOrEmpty(sLastName) && string.IsNullOrEmpty(sEmail) && string.IsNullOrEmpty(sCompany) && string.IsNullOrEmpty(sPhone))
            {
                foreach (KeyValuePair<string, ICollection<TItem>> kvpFirst in m_First2Item)
                {
                    acscColl.Add(kvpFirst.Key);
                }
            }
            else
            {
                OrderedMultiDictionary<string, TItem> mdRestriction = Restrict(null, sLastName, sEmail, sCompany, sPhone, ERestrictSort.ByFirstUnique);
                if (mdRestriction != null)
                {
                    foreach (KeyValuePair<string, ICollection<TItem>> kvpFirst in mdRestriction)
                    {
                        if (kvpFirst.Key.Length > 0) acscColl.Add(kvpFirst.Key);
                    }
                }
            }
            return acscColl;
        }//FirstNames()
        public AutoCompleteStringCollection LastNames()
        {
            return LastNames(null, null, null, null);
        }
        /// <summary>
        /// Mirror of FirstNames for last names. A FromMail record matched by a first-name filter
        /// contributes whichever of its two names plays the last-name role, as chosen in Restrict.
        /// </summary>
        public AutoCompleteStringCollection LastNames(string sFirstName, string sEmail, string sCompany, string sPhone)
        {
            AutoCompleteStringCollection acscColl = new AutoCompleteStringCollection();
            if (string.IsNullOrEmpty(sFirstName) && string.IsNullOrEmpty(sEmail) && string.IsNullOrEmpty(sCompany) && string.IsNullOrEmpty(sPhone))
            {
                foreach (KeyValuePair<string, ICollection<TItem>> kvpLast in m_Last2Item)
                {
                    acscColl.Add(kvpLast.Key);
                }
            }
            else
            {
                OrderedMultiDictionary<string, TItem> mdRestriction = Restrict(sFirstName, null, sEmail, sCompany, sPhone, ERestrictSort.ByLastUnique);
                if (mdRestriction != null)
                {
                    foreach (KeyValuePair<string, ICollection<TItem>> kvpLast in mdRestriction)
                    {
                        if (kvpLast.Key.Length > 0) acscColl.Add(kvpLast.Key);
                    }
                }
            }
            return acscColl;
        }//LastNames()
        public AutoCompleteStringCollection Emails()
        {
            return Emails(null, null, null, null);
        }
        /// <summary>
        /// Each matching record can contribute up to three keys, one for each non-empty email slot.
        /// Example: a record with Email1 "" and Email2 "a@x" adds only "a@x".
        /// </summary>
        public AutoCompleteStringCollection Emails(string sFirstName, string sLastName, string sCompany, string sPhone)
        {
            AutoCompleteStringCollection acscColl = new AutoCompleteStringCollection();
            if (string.IsNullOrEmpty(sFirstName) && string.IsNullOrEmpty(sLastName) && string.IsNullOrEmpty(sCompany) && string.IsNullOrEmpty(sPhone))
            {
                foreach (KeyValuePair<string, ICollection<TItem>> kvpEmail in m_Email2Item)
                {
                    acscColl.Add(kvpEmail.Key);
                }
            }
            else
            {
                OrderedMultiDictionary<string, TItem> mdRestriction = Restrict(sFirstName, sLastName, null, sCompany, sPhone, ERestrictSort.ByEmailUnique);
                if (mdRestriction != null)
                {
                    foreach (KeyValuePair<string, ICollection<TItem>> kvpEmail in mdRestriction)
                    {
                        if (kvpEmail.Key.Length > 0) acscColl.Add(kvpEmail.Key);
                    }
                }
            }
            return acscColl;
        }//Emails()
        public AutoCompleteStringCollection Companies()
        {
            return Companies(null, null, null, null);
        }
        /// <summary>
        /// Each matching record contributes its single Company value, and records without a company
        /// are skipped by the length test below.
        /// </summary>
        public AutoCompleteStringCollection Companies(string sFirstName, string sLastName, string sEmail, string sPhone)
        {
            AutoCompleteStringCollection acscColl = new AutoCompleteStringCollection();
            if (string.IsNullOrEmpty(sFirstName) && string.IsNullOrEmpty(sLastName) && string.IsNullOrEmpty(sEmail) && string.IsNullOrEmpty(sPhone))
            {
                foreach (KeyValuePair<string, ICollection<TItem>> kvpCompany in m_Company2Item)
                {
                    acscColl.Add(kvpCompany.Key);
                }
            }
            else
            {
                OrderedMultiDictionary<string, TItem> mdRestriction = Restrict(sFirstName, sLastName, sEmail, null, sPhone, ERestrictSort.ByCompanyUnique);
                if (mdRestriction != null)
                {
                    foreach (KeyValuePair<string, ICollection<TItem>> kvpCompany in mdRestriction)
                    {
                        if (kvpCompany.Key.Length > 0) acscColl.Add(kvpCompany.Key);
                    }
                }
            }
            return acscColl;
        }//Companies()
        public AutoCompleteStringCollection Phones()
        {
            return Phones(null, null, null, null);
        }
        /// <summary>
        /// Each matching record contributes every entry of its arPhones, so one contact can add
        /// several numbers.
        /// </summary>
        public AutoCompleteStringCollection Phones(string sFirstName, string sLastName, string sEmail, string sCompany)
        {
            AutoCompleteStringCollection acscColl = new AutoCompleteStringCollection();
            if (string.IsNullOrEmpty(sFirstName) && string.IsNullOrEmpty(sLastName) && string.IsNullOrEmpty(sEmail) && string.IsNullOrEmpty(sCompany))
            {
                foreach (KeyValuePair<string, ICollection<TItem>> kvpPhone in m_Phone2Item)
                {
                    acscColl.Add(kvpPhone.Key);
                }
            }
            else
            {
                OrderedMultiDictionary<string, TItem> mdRestriction = Restrict(sFirstName, sLastName, sEmail, sCompany, null, ERestrictSort.ByPhoneUnique);
                if (mdRestriction != null)
                {
                    foreach (KeyValuePair<string, ICollection<TItem>> kvpPhone in mdRestriction)
                    {
                        if (kvpPhone.Key.Length > 0) acscColl.Add(kvpPhone.Key);
                    }
                }
            }
            return acscColl;
        }//Phones()
        #endregion
        #region private
        /// <summary>
        /// Core filter. It returns null when no filter is given, when any given value is not a key
        /// of its map, or when no record passes every filter. Otherwise it returns a new map keyed
        /// by the field chosen by nSort. Filters are combined with AND and compared
        /// case-insensitively, and only the smallest candidate collection is scanned.
        /// </summary>
        private OrderedMultiDictionary<string, TItem> Restrict(string sFirstName, string sLastName, string sEmail, string sCompany, string sPhone, ERestrictSort nSort)
        {
            // Built with the shared comparer and with duplicate values allowed, like the instance
            // maps, so callers can enumerate it the same way.
            OrderedMultiDictionary<string, TItem> mdRestrictionResult = new OrderedMultiDictionary<string, TItem>(true, m_oComparer);
            int nCountOfNonempties = 0;
            ICollection<TItem> cFirst = null, cLast = null, cCompany = null, cEmail = null, cPhone = null;
            bool bUseFirst = !string.IsNullOrEmpty(sFirstName),
                bUseLast = !string.IsNullOrEmpty(sLastName),
                bUseEmail = !string.IsNullOrEmpty(sEmail),
                bUseCompany = !string.IsNullOrEmpty(sCompany),
                bUsePhone = !string.IsNullOrEmpty(sPhone);
            // An unknown value for any filter makes an empty intersection, so it returns null
            // before any scan.
            if (bUseFirst)
            {
                if (!m_First2Item.ContainsKey(sFirstName)) return null;
                cFirst = m_First2Item[sFirstName];
                nCountOfNonempties++;
            }
            if (bUseLast)
            {
                if (!m_Last2Item.ContainsKey(sLastName)) return null;
                cLast = m_Last2Item[sLastName];
                nCountOfNonempties++;
            }
            if (bUseEmail)
            {
                if (!m_Email2Item.ContainsKey(sEmail)) return null;
                cEmail = m_Email2Item[sEmail];
                nCountOfNonempties++;
            }
            if (bUseCompany)
            {
                if (!m_Company2Item.ContainsKey(sCompany)) return null;
                cCompany = m_Company2Item[sCompany];
                nCountOfNonempties++;
            }
            if (bUsePhone)
            {
                if (!m_Phone2Item.ContainsKey(sPhone)) return null;
                cPhone = m_Phone2Item[sPhone];
                nCountOfNonempties++;
            }
            // With no filters there is nothing to intersect, and the caller gets null rather than
            // the whole index.
            if (nCountOfNonempties == 0) return null;
            // Picks the smallest of the filter collections. Ties keep the earlier one in the order
            // first, last, company, email, phone. Example: first name "Ann" has 40 records and
            // company "X" has 3, so only those 3 are tested against the other filters.
            ICollection<TItem> cMin = null;
            if (cFirst != null)
            {
                if (cMin == null || cFirst.Count < cMin.Count) cMin = cFirst;
            }
            if (cLast != null)
            {
                if (cMin == null || cLast.Count < cMin.Count) cMin = cLast;
            }
            if (cCompany != null)
            {
                if (cMin == null || cCompany.Count < cMin.Count) cMin = cCompany;
            }
            if (cEmail != null)
            {
                if (cMin == null || cEmail.Count < cMin.Count) cMin = cEmail;
            }
            if (cPhone != null)
            {
                if (cMin == null || cPhone.Count < cMin.Count) cMin = cPhone;
            }
            cFirst = cLast = cCompany = cEmail = cPhone = null;
            foreach (TItem oi in cMin)
            {
                // For a FromMail record, this remembers whether the first-name filter matched the
                // record's FirstName (false) or its LastName (true). The last-name test and the
                // choice of result key then follow the same orientation.
                bool? bFirstLast = null;//null - not applicable; false - first; true - last
                if (bUseFirst)
                {
                    // Senders may have their names in either order, so the first-name filter may
                    // match either field. Example: sender stored as First "Lee", Last "Ann" with
                    // filter "ann" matches LastName, which sets bFirstLast to true.
                    if (oi.FromMail)
                    {
                        if (m_oComparer.Compare(sFirstName, oi.FirstName) == 0)
                        {
                            bFirstLast = false;
                        }
                        else if (m_oComparer.Compare(sFirstName, oi.LastName) == 0)
                        {
                            bFirstLast = true;
                        }
                        else continue;
                    }
                    else if (m_oComparer.Compare(sFirstName, oi.FirstName) != 0) continue;
                }
                // If the orientation is already fixed, the last-name filter must match the
                // opposite field: continuing the example, "lee" must equal FirstName "Lee". With
                // no first-name filter, both fields are tried, and the one that matches fixes the
                // orientation.
                if (bUseLast)
                {
                    if (oi.FromMail)
                    {
                        if (bFirstLast == null)
                        {
                            if (m_oComparer.Compare(sLastName, oi.LastName) == 0)
                            {
                                bFirstLast = false;
                            }
                            else if (m_oComparer.Compare(sLastName, oi.FirstName) == 0)
                            {
                                bFirstLast = true;
                            }
                            else continue;
                        }
                        else if (!bFirstLast.Value && m_oComparer.Compare(sLastName, oi.LastName) != 0) continue;
                        else if (bFirstLast.Value && m_oComparer.Compare(sLastName, oi.FirstName) != 0) continue;
                    }
                    else if (m_oComparer.Compare(sLastName, oi.LastName) != 0) continue;
                }
                //from mail means first or last name of mail sender is set, but it is not clear which of them is first and which is last
                if (bUseCompany && 0 != m_oComparer.Compare(sCompany, oi.Company)) continue;
                // An email filter matches when it equals any of the three email slots.
                if (bUseEmail)
                {
                    if (0 != m_oComparer.Compare(sEmail, oi.Email1)
                        && 0 != m_oComparer.Compare(sEmail, oi.Email2)
                        && 0 != m_oComparer.Compare(sEmail, oi.Email3)
                        ) continue;
                }
                // A phone filter matches when it equals any stored phone. Records with no phones
                // always fail it.
                if (bUsePhone)
                {
                    bool bFound = false;
                    if (oi.arPhones != null)
                    {
                        for (int i = 0; i < oi.arPhones.GetLength(0); i++)
                        {
                            bFound = 0 == m_oComparer.Compare(sPhone, oi.arPhones[i]);
                            if (bFound) break;
                        }
                    }
                    if (!bFound) continue;
                }
                // nSwitch is the number of keys this record contributes. When it is 1 the key is
                // s; when it is more than 1 the keys are the first nSwitch entries of arSwitches.
                int nSwitch = 1;
                string[] arSwitches = null;
                string s = "";
                bool bUnique = false, bCollectEmpties = false;
                switch (nSort)
                {
                    case ERestrictSort.ByFirst:
                    case ERestrictSort.ByFirstUnique:
                    case ERestrictSort.ByFirstUniqueNonempties:
                        s = oi.FirstName;
                        bUnique = nSort == ERestrictSort.ByFirstUnique;
                        bCollectEmpties = nSort != ERestrictSort.ByFirstUniqueNonempties;
                        // For a FromMail sender the key is the field playing the first-name role.
                        // When no name filter fixed the orientation, both names become keys.
                        if (oi.FromMail)
                        {
                            if (bFirstLast != null)
                            {
                                if (bFirstLast.Value) s = oi.LastName;
                            }
                            else
                            {
                                arSwitches = new string[] { oi.FirstName, oi.LastName };
                                nSwitch = 2;
                            }
                        }
                        break;

                    case ERestrictSort.ByLast:
                    case ERestrictSort.ByLastUnique:
                    case ERestrictSort.ByLastUniqueNonempties:
                        s = oi.LastName;
                        bUnique = nSort == ERestrictSort.ByLastUnique;
                        bCollectEmpties = nSort != ERestrictSort.ByLastUniqueNonempties;
                        // Same choice as the first-name case, with the roles reversed: when the
                        // orientation is true, the FirstName field supplies the last-name key.
                        if (oi.FromMail)
                        {
                            if (bFirstLast != null)
                            {
                                if (bFirstLast.Value) s = oi.FirstName;
                            }
                            else
                            {
                                arSwitches = new string[] { oi.FirstName, oi.LastName };
                                nSwitch = 2;
                            }
                        }
                        break;

                    case ERestrictSort.ByEmail:
                    case ERestrictSort.ByEmailUnique:
                    case ERestrictSort.ByEmailUniqueNonempties:
                        // Packs the non-empty email slots into the front of arSwitches. Example:
                        // Email1 "", Email2 "a@x", Email3 "b@x" gives {"a@x","b@x"} and nSwitch 2.
                        // With exactly one email, s holds it and the single-key path is used. With
                        // none, nSwitch becomes 1 and s stays "", so the record may still be filed
                        // under the empty key.
                        nSwitch = 0;
                        s = "";
                        arSwitches = new string[3];
                        if (oi.Email1.Length > 0)
                        {
                            s = oi.Email1;
                            arSwitches[nSwitch] = s;
                            nSwitch++;
                        }
                        if (oi.Email2.Length > 0)
                        {
                            s = oi.Email2;
                            arSwitches[nSwitch] = s;
                            nSwitch++;
                        }
                        if (oi.Email3.Length > 0)
                        {
                            s = oi.Email3;
                            arSwitches[nSwitch] = s;
                            nSwitch++;
                        }
                        if (nSwitch == 0) nSwitch = 1;
                        bUnique = nSort == ERestrictSort.ByEmailUnique;
                        bCollectEmpties = nSort != ERestrictSort.ByEmailUniqueNonempties;
                        break;

                    case ERestrictSort.ByCompany:
                    case ERestrictSort.ByCompanyUnique:
                    case ERestrictSort.ByCompanyUniqueNonempties:
                        s = oi.Company;
                        bUnique = nSort == ERestrictSort.ByCompanyUnique;
                        bCollectEmpties = nSort != ERestrictSort.ByCompanyUniqueNonempties;
                        break;

                    case ERestrictSort.ByPhone:
                    case ERestrictSort.ByPhoneUnique:
                    case ERestrictSort.ByPhoneUniqueNonempties:
                        // Every phone becomes a key. With exactly one phone, s is that phone and
                        // the single-key path adds it. With no phones the record gets the empty
                        // key.
                        nSwitch = 1;
                        s = "";
                        if (oi.arPhones != null)
                        {
                            s = oi.arPhones[0];
                            nSwitch = oi.arPhones.GetLength(0);
                            arSwitches = oi.arPhones;
                        }
                        bUnique = nSort == ERestrictSort.ByPhoneUnique;
                        bCollectEmpties = nSort != ERestrictSort.ByPhoneUniqueNonempties;
                        break;

                    default:
                        // Reached only by a value outside the enumeration's listed members.
                        throw new Exception(dbgMODULENAME + ".416");
                }
                // The empty key is admitted unless the sort is a Nonempties variant. A Unique sort
                // skips a key that is already present, so only the first matching record is kept
                // under it.
                if (nSwitch == 1)
                {
                    if ((bCollectEmpties || s.Length > 0) && (!bUnique || !mdRestrictionResult.ContainsKey(s)))
                        mdRestrictionResult.Add(s, oi);
                }
                else for (int i = 0; i < nSwitch; i++)
                    {
                        // Each of the record's several keys passes the same empty and unique tests
                        // independently, so a record can appear under some keys and be skipped
                        // under others.
                        s = arSwitches[i];
                        if (bCollectEmpties || s.Length > 0)
                        {
                            if (!bUnique || !mdRestrictionResult.ContainsKey(s))
                                mdRestrictionResult.Add(arSwitches[i], oi);
                        }
                    }
            }
            // An empty result is reported as null, so callers test for null rather than for Count
            // 0.
            return mdRestrictionResult.Count == 0 ? null : mdRestrictionResult;
        }//Restrict
        #region Find - searches and updates 'not resolved' strings with some compromises
        /// <summary>
        /// obsolete
        /// </summary>
        public int FindObsolete(ref string sFirstName, ref string sLastName, ref string sEmail, ref string sCompany, ref string sPhone)
        {
            int cFirstName;
            int cLastName;
            int cEmail;
            int cCompany;
            int cPhone;
            // Runs the same search as Find but discards the per-field counts. The caller gets only
            // the status and whatever values Find_ wrote into the ref strings.
            int nStatus = Find_(ref sFirstName, ref sLastName, ref sEmail, ref sCompany, ref sPhone, out cFirstName, out cLastName, out cEmail, out cCompany, out cPhone);
            return nStatus;
        }//FindObsolete()
        /// <summary>
        /// Non-empty ref strings are search criteria, and empty ones may be filled by Find_ from
        /// matching records. Each out flag is true for a field that was empty on entry and whose
        /// resulting value is judged acceptable. Supplied fields always get false. The return value
        /// is Find_'s status, where 0 means no match.
        /// </summary>
        public int Find(ref string sFirstName, ref string sLastName, ref string sEmail, ref string sCompany, ref string sPhone
            , out bool bFirstName, out bool bLastName, out bool bEmail, out bool bCompany, out bool bPhone)
        {
            const string MODULENAME = dbgMODULENAME + ".Find";
            // Records which fields were supplied before Find_ can overwrite the ref strings with
            // found values.
            bool bfn = !string.IsNullOrEmpty(sFirstName);
            bool bln = !string.IsNullOrEmpty(sLastName);
            bool bem = !string.IsNullOrEmpty(sEmail);
            bool bco = !string.IsNullOrEmpty(sCompany);
            bool bpho = !string.IsNullOrEmpty(sPhone);
            int cFirstName;
            int cLastName;
            int cEmail;
            int cCompany;
            int cPhone;
            int nStatus = Find_(ref sFirstName, ref sLastName, ref sEmail, ref sCompany, ref sPhone, out cFirstName, out cLastName, out cEmail, out cCompany, out cPhone);
            // Every flag starts as false, so a status of 0 returns all flags false.
            bFirstName = bLastName = bEmail = bCompany = bPhone = false;
            if (nStatus == 0) { return 0; }
            if (nStatus == 1)
            {
                // With status 1, every field that was empty on entry is accepted, including fields
                // that stayed empty because no match had a value for them. The assert expects no
                // count above 1.
                bFirstName = !bfn;
                bLastName = !bln;
                bEmail = !bem;
                bCompany = !bco;
                bPhone = !bpho;
                Globals.Log.Assert(
                      cFirstName <= 1
                   && cLastName <= 1
                   && cEmail <= 1
                   && cCompany <= 1
                   && cPhone <= 1
                   , MODULENAME, "939");
                return nStatus;
            }
            //
            if (
                   (bfn || cFirstName != 1)
                && (bln || cLastName != 1)
                && (bem || cEmail != 1)
                && (bco || cCompany != 1)
                && (bpho || cPhone != 1)
                )
            {
                // Reached when no missing field received exactly one value, so every missing field
                // is either unfilled (count 0) or ambiguous. Only the unfilled ones are flagged
                // true, and nothing is narrowed further.
                bFirstName = !bfn && cFirstName == 0;
                bLastName = !bln && cLastName == 0;
                bEmail = !bem && cEmail == 0;
                bCompany = !bco && cCompany == 0;
                bPhone = !bpho && cPhone == 0;
                return nStatus;//none of the missing values was found in a single variant, nothing to narrow
            }
            // From here on, at least one missing field holds a single value that is a candidate
            // for acceptance.
            Globals.Log.Assert(
                 cFirstName == 1
                 || cLastName == 1
                 || cEmail == 1
                 || cCompany == 1
                 || cPhone == 1, MODULENAME, "954");
            // Find_ stops counting a field at 2. For those fields CountContacts recomputes the
            // true number of distinct values among all matches, and fields counted below 2 pass
            // null so they are left alone. Example: cEmail is 2 but the matches hold 5 distinct
            // emails, so cEmail becomes 5.
            if (
                cFirstName >= 2
                || cLastName >= 2
                || cEmail >= 2
                || cCompany >= 2
                || cPhone >= 2
                )
            {
                //some of custom values meets two contacts items spoiling a chance to narrow searched values by an existing one
                int? nCountFirstName = (cFirstName >= 2) ? (int?)cFirstName : null;
                int? nCountLastName = (cLastName >= 2) ? (int?)cLastName : null;
                int? nCountEmail = (cEmail >= 2) ? (int?)cEmail : null;
                int? nCountCompany = (cCompany >= 2) ? (int?)cCompany : null;
                int? nCountPhone = (cPhone >= 2) ? (int?)cPhone : null;
                // Only the values supplied on entry are used as filters. The ref strings of
                // missing fields now hold found values, which must not narrow this recount.
                CountContacts(bfn ? sFirstName : null, bln ? sLastName : null, bem ? sEmail : null, bco ? sCompany : null, bpho ? sPhone : null
                    , ref nCountFirstName, ref nCountLastName, ref nCountEmail, ref nCountCompany, ref nCountPhone
                    );
                Globals.Log.Assert(
                    (!nCountFirstName.HasValue
                        || (nCountFirstName.Value == cFirstName || (nCountFirstName.Value > cFirstName && cFirstName >= 2)))
                       && (!nCountLastName.HasValue
                        || (nCountLastName.Value == cLastName || (nCountLastName.Value > cLastName && cLastName >= 2)))
                       && (!nCountEmail.HasValue
                        || (nCountEmail.Value == cEmail || (nCountEmail.Value > cEmail && cEmail >= 2)))
                       && (!nCountCompany.HasValue
                        || (nCountCompany.Value == cCompany || (nCountCompany.Value > cCompany && cCompany >= 2)))
                       && (!nCountPhone.HasValue
                        || (nCountPhone.Value == cPhone || (nCountPhone.Value > cPhone && cPhone >= 2)))
                       , MODULENAME, "972"
                    );
                // The recounts replace the capped counts. The assert above expects each recount to
                // be equal, or larger only when the cap was already reached.
                if (nCountFirstName.HasValue) cFirstName = nCountFirstName.Value;
                if (nCountLastName.HasValue) cLastName = nCountLastName.Value;
                if (nCountEmail.HasValue) cEmail = nCountEmail.Value;
                if (nCountCompany.HasValue) cCompany = nCountCompany.Value;
                if (nCountPhone.HasValue) cPhone = nCountPhone.Value;
            }
            // Provisional verdict: a missing field is accepted when it ended with at most one
            // distinct value.
            bFirstName = !bfn && cFirstName <= 1;
            bLastName = !bln && cLastName <= 1;
            bEmail = !bem && cEmail <= 1;
            bCompany = !bco && cCompany <= 1;
            bPhone = !bpho && cPhone <= 1;
            // Tests each single-valued field i in turn by re-counting the other missing fields
            // with i's value added as a filter. If any of their counts drops, i's value came from
            // only part of the matches, so i is rejected. Example: criterion Last "Lee" matches
            // Ann Lee at company X and a record with no first name at company Y. First is single
            // ("Ann") and company counts 2, but filtering by Ann drops company to 1, so bFirstName
            // becomes false.
            for (int i = 1; i <= 5; i++)
            {
                if (
                    (i == 1 && cFirstName == 1)
                    || (i == 2 && cLastName == 1)
                    || (i == 3 && cEmail == 1)
                    || (i == 4 && cCompany == 1)
                    || (i == 5 && cPhone == 1)
                    )
                {
                    //a single nontrivial string value found
                    //let's try to update another sibling nontrivial custom values with revised evaluations 
                    int? nCountFirstName = (i == 1 || bfn) ? (int?)null : (int?)0;
                    // Fields that are the tested value or were supplied on entry get null, so they
                    // are filters only. Every other missing field gets 0, which asks CountContacts
                    // to compute it.
                    int? nCountLastName = (i == 2 || bln) ? (int?)null : (int?)0;
                    int? nCountEmail = (i == 3 || bem) ? (int?)null : (int?)0;
                    int? nCountCompany = (i == 4 || bco) ? (int?)null : (int?)0;
                    int? nCountPhone = (i == 5 || bpho) ? (int?)null : (int?)0;
                    // Passes field i's found value plus the originally supplied values. The other
                    // found values are left out so that they do not hide the drop being tested
                    // for.
                    CountContacts((i == 1 || bfn) ? sFirstName : null, (i == 2 || bln) ? sLastName : null, (i == 3 || bem) ? sEmail : null, (i == 4 || bco) ? sCompany : null, (i == 5 || bpho) ? sPhone : null
                        , ref nCountFirstName, ref nCountLastName, ref nCountEmail, ref nCountCompany, ref nCountPhone
                        );
                    Globals.Log.Assert(
                        (nCountFirstName == null || nCountFirstName.Value <= cFirstName) &&
                        (nCountLastName == null || nCountLastName.Value <= cLastName) &&
                        (nCountEmail == null || nCountEmail.Value <= cEmail) &&
                        (nCountCompany == null || nCountCompany.Value <= cCompany) &&
                        (nCountPhone == null || nCountPhone.Value <= cPhone)
                        , MODULENAME, "1017");
                    //
                    //FYI: at this point updated counts can't be higher than initial
                    //     we are interested if counts became lower and compelled to discard some string values 
                    //
                    if (
                        (nCountFirstName != null && cFirstName > nCountFirstName.Value) ||
                        (nCountLastName != null && cLastName > nCountLastName.Value) ||
                        (nCountEmail != null && cEmail > nCountEmail.Value) ||
                        (nCountCompany != null && cCompany > nCountCompany.Value) ||
                        (nCountPhone != null && cPhone > nCountPhone.Value)
                        )
                    {
                        // Only the field under test is rejected. A field whose count dropped keeps
                        // its own verdict and is judged in its own turn of the loop.
                        if (i == 1) bFirstName = false;
                        if (i == 2) bLastName = false;
                        if (i == 3) bEmail = false;
                        if (i == 4) bCompany = false;
                        if (i == 5) bPhone = false;
                    }
                }
            }
            // In debug builds, logs each single-valued field with its value and whether it was
            // kept or discarded.
            if (Globals.IsDebug)
            {
                string s = "";
                if (cFirstName == 1) s += "\nFirstName=" + sFirstName + "\t\\\\" + (bFirstName ? "OK" : "Discarded");
                if (cLastName == 1) s += "\nLastName =" + sLastName + "\t\\\\" + (bLastName ? "OK" : "Discarded");
                if (cEmail == 1) s += "\nEmail    =" + sEmail + "\t\\\\" + (bEmail ? "OK" : "Discarded");
                if (cCompany == 1) s += "\nCompany  =" + sCompany + "\t\\\\" + (bCompany ? "OK" : "Discarded");
                if (cPhone == 1) s += "\nPhone    =" + sPhone + "\t\\\\" + (bPhone ? "OK" : "Discarded");
                Globals.Log.Info(MODULENAME, s);
            }
            return nStatus;
        }//Find()
        /// <summary>
        /// bulk of string restriction duties
        /// </summary>
        /// <param name="sFirstName">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sLastName">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sEmail">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sCompany">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sPhone">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="cFirstName">pointer to target count to mark restriction events</param>
        /// <param name="cLastName">pointer to target count to mark restriction events</param>
        /// <param name="cEmail">pointer to target count to mark restriction events</param>
        /// <param name="cCompany">pointer to target count to mark restriction events</param>
        /// <param name="cPhone">pointer to target count to mark restriction events</param>
        private void CountContacts(string sFirstName, string sLastName, string sEmail, string sCompany, string sPhone
            , ref int? cFirstName, ref int? cLastName, ref int? cEmail, ref int? cCompany, ref int? cPhone)
        {
            const string MODULENAME = dbgMODULENAME + ".CountContacts";
            // Requires at least one filter value. Without one it asserts and returns with the
            // counts unchanged, because Restrict would return null for every count.
            if (   string.IsNullOrEmpty(sFirstName) && string.IsNullOrEmpty(sLastName) && string.IsNullOrEmpty(sEmail)
                && string.IsNullOrEmpty(sCompany) && string.IsNullOrEmpty(sPhone))
            {
                Globals.Log.Assert(false, MODULENAME, "1049");
                return;
            }
            // Requires at least one requested count, where a non-null value means "compute this".
            // Otherwise it asserts and returns.
            if (!cFirstName.HasValue && !cLastName.HasValue && !cEmail.HasValue && !cCompany.HasValue && !cPhone.HasValue)
            {
                Globals.Log.Assert(false, MODULENAME, "1057");
                return;
            }
            OrderedMultiDictionary<string, TItem> mdRestriction;
            // Each requested count becomes the number of distinct non-empty values of that field
            // among records matching all the given filters, with 0 when Restrict finds nothing.
            // Each request costs a full Restrict pass, and null counts are left untouched.
            if (cFirstName.HasValue)
            {
                mdRestriction = Restrict(sFirstName, sLastName, sEmail, sCompany, sPhone, ERestrictSort.ByFirstUniqueNonempties);
                cFirstName = (mdRestriction == null) ? 0 : mdRestriction.Count;
            }
            if (cLastName.HasValue)
            {
                mdRestriction = Restrict(sFirstName, sLastName, sEmail, sCompany, sPhone, ERestrictSort.ByLastUniqueNonempties);
                cLastName = (mdRestriction == null) ? 0 : mdRestriction.Count;
            }
            if (cEmail.HasValue)
            {
                mdRestriction = Restrict(sFirstName, sLastName, sEmail, sCompany, sPhone, ERestrictSort.ByEmailUniqueNonempties);
                cEmail = (mdRestriction == null) ? 0 : mdRestriction.Count;
            }
            if (cCompany.HasValue)
            {
                mdRestriction = Restrict(sFirstName, sLastName, sEmail, sCompany, sPhone, ERestrictSort.ByCompanyUniqueNonempties);
                cCompany = (mdRestriction == null) ? 0 : mdRestriction.Count;
            }
            if (cPhone.HasValue)
            {
                mdRestriction = Restrict(sFirstName, sLastName, sEmail, sCompany, sPhone, ERestrictSort.ByPhoneUniqueNonempties);
                cPhone = (mdRestriction == null) ? 0 : mdRestriction.Count;
            }
            return;
        }//CountContacts()
        /// <summary>
        /// bulk of string restriction duties, and base engine of all public string returning functionalities
        /// </summary>
        /// <param name="sFirstName">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sLastName">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sEmail">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sCompany">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="sPhone">target string to extend, may be empty but initial value is used for searching and restriction goals</param>
        /// <param name="cFirstName">pointer to target count to mark restriction events</param>
        /// <param name="cLastName">pointer to target count to mark restriction events</param>
        /// <param name="cEmail">pointer to target count to mark restriction events</param>
        /// <param name="cCompany">pointer to target count to mark restriction events</param>
        /// <param name="cPhone">pointer to target count to mark restriction events</param>
        /// <returns>0 - nothing found; 1 - all good and expectable directly; 2 - sure success in preexpanded values, but additional verification is necessary to discard some of counts</returns>
        private int Find_(ref string sFirstName, ref string sLastName, ref string sEmail, ref string sCompany, ref string sPhone
            , out int cFirstName, out int cLastName, out int cEmail, out int cCompany, out int cPhone
            )
        {
            // Returns 0 when nothing matches, 1 when the values filled into the empty ref strings
            // are consistent, and 2 when some field is ambiguous or the filled values came from
            // different records. The out counts report distinct values per missing field, capped
            // at 2, and are 0 for supplied fields.
            const string MODULENAME = dbgMODULENAME + ".Find_";
            bool bFound = false;
            int nCountOfNonempties = 0;
            ICollection<TItem> cFirst = null, cLast = null, cCompanyItems = null, cEmailItems = null, cPhoneItems = null;
            bool bfn = !string.IsNullOrEmpty(sFirstName), bln = !string.IsNullOrEmpty(sLastName), bem = !string.IsNullOrEmpty(sEmail), bco = !string.IsNullOrEmpty(sCompany), bpho = !string.IsNullOrEmpty(sPhone);
            // Stays true while the filled fields all come from one coverage pattern. It is cleared
            // when matches disagree, as worked out below the scan.
            bool bDeterministic = true;
            // Union of the field bits filled by earlier matches: 1 first, 2 last, 4 company, 8
            // email, 16 phone.
            int nMapFlags = 0;
            // A count of 0 means no value was found yet, 1 means one value, and 2 means more than
            // one (counting stops there).
            cFirstName = cLastName = cEmail = cCompany = cPhone = 0;
            // Missing fields are normalised to "" so the caller gets an empty string, not null,
            // when nothing fills them.
            if (!bfn)
            {
                sFirstName = "";
            }
            else
            {
                // An unknown criterion ends the search with 0. Fields processed earlier may
                // already have been reset to "", and all counts remain 0.
                if (!m_First2Item.ContainsKey(sFirstName)) return 0;
                cFirst = m_First2Item[sFirstName];
                nCountOfNonempties++;
            }
            if (!bln)
            {
                sLastName = "";
            }
            else
            {
                if (!m_Last2Item.ContainsKey(sLastName)) return 0;
                cLast = m_Last2Item[sLastName];
                nCountOfNonempties++;
            }
            if (!bem)
            {
                sEmail = "";
            }
            else
            {
                if (!m_Email2Item.ContainsKey(sEmail)) return 0;
                cEmailItems = m_Email2Item[sEmail];
                nCountOfNonempties++;
            }
            if (!bco)
            {
                sCompany = "";
            }
            else
            {
                if (!m_Company2Item.ContainsKey(sCompany)) return 0;
                cCompanyItems = m_Company2Item[sCompany];
                nCountOfNonempties++;
            }
            if (!bpho)
            {
                sPhone = "";
            }
            else
            {
                if (!m_Phone2Item.ContainsKey(sPhone)) return 0;
                cPhoneItems = m_Phone2Item[sPhone];
                nCountOfNonempties++;
            }
            if (nCountOfNonempties == 0) return 0;
            // As in Restrict, scans the smallest candidate collection. Ties keep the order first,
            // last, company, email, phone.
            ICollection<TItem> cMin = null;
            if (cFirst != null)
            {
                if (cMin == null || cFirst.Count < cMin.Count) cMin = cFirst;
            }
            if (cLast != null)
            {
                if (cMin == null || cLast.Count < cMin.Count) cMin = cLast;
            }
            if (cCompanyItems != null)
            {
                if (cMin == null || cCompanyItems.Count < cMin.Count) cMin = cCompanyItems;
            }
            if (cEmailItems != null)
            {
                if (cMin == null || cEmailItems.Count < cMin.Count) cMin = cEmailItems;
            }
            if (cPhoneItems != null)
            {
                if (cMin == null || cPhoneItems.Count < cMin.Count) cMin = cPhoneItems;
            }
            cFirst = cLast = cCompanyItems = cEmailItems = cPhoneItems = null;
            foreach (TItem oi in cMin)
            {
                // The match tests below are the same as in Restrict, including the FromMail
                // orientation handling.
                bool? bFirstLast = null;//null - not applicable; false - first; true - last
                if (bfn)
                {
                    if (oi.FromMail)
                    {
                        if (m_oComparer.Compare(sFirstName, oi.FirstName) == 0)
                        {
                            bFirstLast = false;
                        }
                        else if (m_oComparer.Compare(sFirstName, oi.LastName) == 0)
                        {
                            bFirstLast = true;
                        }
                        else continue;
                    }
                    else if (m_oComparer.Compare(sFirstName, oi.FirstName) != 0) continue;
                }
                if (bln)
                {
                    if (oi.FromMail)
                    {
                        if (bFirstLast == null)
                        {
                            if (m_oComparer.Compare(sLastName, oi.LastName) == 0)
                            {
                                bFirstLast = false;
                            }
                            else if (m_oComparer.Compare(sLastName, oi.FirstName) == 0)
                            {
                                bFirstLast = true;
                            }
                            else continue;
                        }
                        else if (!bFirstLast.Value && m_oComparer.Compare(sLastName, oi.LastName) != 0) continue;
                        else if (bFirstLast.Value && m_oComparer.Compare(sLastName, oi.FirstName) != 0) continue;
                    }
                    else if (m_oComparer.Compare(sLastName, oi.LastName) != 0) continue;
                }
                //from mail means first or last name of mail sender is set, but it is not clear which of them is first and which is last
                if (bco && 0 != m_oComparer.Compare(sCompany, oi.Company)) continue;
                if (bem)
                {
                    if (0 != m_oComparer.Compare(sEmail, oi.Email1)
                        && 0 != m_oComparer.Compare(sEmail, oi.Email2)
                        && 0 != m_oComparer.Compare(sEmail, oi.Email3)
                        ) continue;
                }
                if (bpho)
                {
                    bool bSuccess = false;
                    if (oi.arPhones != null)
                    {
                        for (int i = 0; i < oi.arPhones.GetLength(0); i++)
                        {
                            bSuccess = 0 == m_oComparer.Compare(sPhone, oi.arPhones[i]);
                            if (bSuccess) break;
                        }
                    }
                    if (!bSuccess) continue;
                }
                // In debug builds, logs the criteria together with every non-empty field of the
                // matching record.
                if (Globals.IsDebug)
                {
                    string s = "", t = "";
                    if (bfn) s += "First=" + sFirstName + "; ";
                    if (bln) s += "Last=" + sLastName + "; ";
                    if (bco) s += "Company=" + sCompany + "; ";
                    if (bem) s += "Email=" + sEmail + "; ";
                    if (bpho) s += "Phone=" + sPhone + "; ";
                    if (oi.FirstName.Length > 0) t += "First=" + oi.FirstName + "\n";
                    if (oi.LastName.Length > 0) t += "Last=" + oi.LastName + "\n";
                    if (oi.Company.Length > 0) t += "Company=" + oi.Company + "\n";
                    if (oi.Email1.Length > 0 || oi.Email2.Length > 0 || oi.Email3.Length > 0)
                    {
                        t += "Email=";
                        if (oi.Email1.Length > 0) t += oi.Email1 + "; ";
                        if (oi.Email2.Length > 0) t += oi.Email2 + "; ";
                        if (oi.Email3.Length > 0) t += oi.Email3 + "; ";
                        t += "\n";
                    }
                    if (oi.arPhones != null && oi.arPhones.GetLength(0) > 0)
                    {
                        t += "Phone=";
                        for (int i = 0; i < oi.arPhones.GetLength(0); i++)
                        {
                            t += oi.arPhones[i] + "; ";
                        }
                        t += "\n";
                    }
                    Globals.Log.Info(
                                dbgMODULENAME + ".Find_",
                                "Found Contact(" + s + "):\n" + t
                                );
                }
                bFound = true;
                // With all five fields supplied there is nothing to fill, so the first confirmed
                // match is enough.
                if (bfn && bln && bco && bem && bpho)
                {
                    break;
                }
                // Bits of the fields this record filled or confirmed in this pass, compared below
                // with nMapFlags.
                int nMap = 0;
                //
                if (!bfn && cFirstName < 2)
                {
                    // Candidate sources for a missing first name. A regular record offers only
                    // FirstName, because the loop breaks after the first pass. A FromMail record
                    // with unknown orientation offers FirstName and then LastName. With a fixed
                    // orientation it offers only the field on the first-name side. Example: filter
                    // last "Lee" matched FirstName, so bFirstLast is true and LastName supplies
                    // the first name.
                    for (int i = 1; i <= 2; i++)
                    {
                        string s = (i == 1 ? oi.FirstName : oi.LastName);
                        if (oi.FromMail)
                        {
                            if (bFirstLast != null && bFirstLast.Value && i == 1) continue;
                            if (bFirstLast != null && !bFirstLast.Value && i == 2) continue;
                        }
                        if (s.Length > 0)
                        {
                            // The first value seen fills the ref string. A case-insensitive repeat
                            // leaves the count at 1. A different value raises the count to 2 and
                            // stops, and in that case the field bit is not set.
                            if (cFirstName == 0)
                            {
                                sFirstName = s;
                                cFirstName++;
                            }
                            else if (m_oComparer.Compare(sFirstName, s) != 0)
                            {
                                cFirstName++;
                                break;
                            }
                            nMap |= 1;
                        }
                        if (!oi.FromMail) break;
                    }
                }
                // Mirror of the first-name filling, but the FromMail fallback reads FirstName as
                // the last-name source.
                if (!bln && cLastName < 2)
                {
                    for (int i = 1; i <= 2; i++)
                    {
                        string s = (i == 1 ? oi.LastName : oi.FirstName);
                        if (oi.FromMail)
                        {
                            if (bFirstLast != null && bFirstLast.Value && i == 1) continue;
                            if (bFirstLast != null && !bFirstLast.Value && i == 2) continue;
                        }
                        if (s.Length > 0)
                        {
                            if (cLastName == 0)
                            {
                                sLastName = s;
                                cLastName++;
                            }
                            else if (m_oComparer.Compare(sLastName, s) != 0)
                            {
                                cLastName++;
                                break;
                            }
                            nMap |= 2;
                        }
                        if (!oi.FromMail) break;
                    }
                }
                //
                if (!bco && cCompany < 2 && oi.Company.Length > 0)
                {
                    // A company differing from the stored one raises the count to 2. The bit 4 is
                    // still set here, unlike the loops above.
                    if (cCompany == 0)
                    {
                        sCompany = oi.Company;
                        cCompany++;
                    }
                    else if (m_oComparer.Compare(sCompany, oi.Company) != 0)
                    {
                        cCompany++;
                    }
                    nMap |= 4;
                }
                //
                if (!bem && cEmail < 2)
                {
                    // Scans Email1 to Email3 in order. Repeats of an already stored address, in
                    // this record or another, keep the count at 1.
                    for (int i = 1; i <= 3; i++)
                    {
                        string s = (i == 2 ? oi.Email2 : (i == 3 ? oi.Email3 : oi.Email1));
                        if (s.Length > 0)
                        {
                            if (cEmail == 0)
                            {
                                sEmail = s;
                                cEmail++;
                            }
                            else if (m_oComparer.Compare(sEmail, s) != 0)
                            {
                                cEmail++;
                                break;
                            }
                            nMap |= 8;
                        }
                    }
                }
                //
                if (!bpho && cPhone < 2)
                {
                    // Scans every phone of the record. Empty entries are not expected, so they are
                    // asserted and skipped.
                    int nNumbers = oi.arPhones == null ? 0 : oi.arPhones.GetLength(0);
                    for (int i = 0; i < nNumbers; i++)
                    {
                        if (oi.arPhones[i].Length == 0)
                        {
                            Globals.Log.Assert(false, MODULENAME, "1146");
                            continue;
                        }
                        if (cPhone == 0)
                        {
                            sPhone = oi.arPhones[i];
                            cPhone++;
                        }
                        else if (m_oComparer.Compare(sPhone, oi.arPhones[i]) != 0)
                        {
                            cPhone++;
                            break;
                        }
                        nMap |= 16;
                    }
                }
                //
                if (((bfn || cFirstName >= 2) && (bln || cLastName >= 2) && (bco || cCompany >= 2) && (bem || cEmail >= 2) && (bpho || cPhone >= 2))) break;
                //
                if (cFirstName >= 2 || cLastName >= 2 || cCompany >= 2 || cEmail >= 2 || cPhone >= 2)
                {
                    // Once any field is ambiguous the result is 2 whatever follows. The counts
                    // never decrease, so this branch runs for every later match as well.
                    bDeterministic = false;
                }
                else if (nMap > 0)
                {
                    // Compares this record's bits with the union from earlier matches. Covering
                    // every field seen so far sets the flag true. Adding a new field while lacking
                    // an old one sets it false. Covering a strict subset leaves it unchanged.
                    // Example: first match fills first name and company (5, flags 0), so the flag
                    // is true and flags become 5. A second match fills only email (8): it lacks
                    // bit 1 and adds bit 8, so the flag becomes false.
                    if ((nMap & 1) >= (nMapFlags & 1) && (nMap & 2) >= (nMapFlags & 2) && (nMap & 4) >= (nMapFlags & 4) && (nMap & 8) >= (nMapFlags & 8) && (nMap & 16) >= (nMapFlags & 16))
                        bDeterministic = true;
                    else if ((nMap & 1) > (nMapFlags & 1) || (nMap & 2) > (nMapFlags & 2) || (nMap & 4) > (nMapFlags & 4) || (nMap & 8) > (nMapFlags & 8) || (nMap & 16) > (nMapFlags & 16))
                        bDeterministic = false;
                    nMapFlags |= nMap;
                }
            }
            // With no record passing every criterion, the missing ref strings are left as "" and
            // the status is 0.
            if (!bFound) return 0;
            if (cFirstName >= 2 || cLastName >= 2 || cEmail >= 2 || cCompany >= 2 || cPhone >= 2) return 2;
            return bDeterministic ? 1 : 2;
        }//Find_()
        #endregion
        #region Sync
        /// <summary>
        /// Returns OK at once when the indexes already hold data and bForce is false. Otherwise it
        /// shows FormContactBase modally, owned by the active window, passing this instance, the
        /// time limit and the start folder. A negative nMaxSeconds takes the configured fetch
        /// limit. Any exception is logged and Cancel is returned.
        /// </summary>
        public DialogResult Sync(string sFirstFolderID = null, bool bForce = false, int nMaxSeconds = -1)
        {
            const string MODULENAME = dbgMODULENAME + ".Sync";
            DialogResult dlgResult = DialogResult.Cancel;
            if (!IsEmpty() && !bForce)
            {
                return DialogResult.OK;
            }
            try
            {
                if (nMaxSeconds < 0) nMaxSeconds = Globals.Options.Fetch_MaxSeconds;
                IWin32Window dlgOwner = WinApi.GetActiveWin32Window(true);
                using (FormContactBase frm = new FormContactBase(this, nMaxSeconds, sFirstFolderID))
                    dlgResult = frm.ShowDialog(dlgOwner);
            }
            catch (Exception x)
            {
                Globals.Log.Error(MODULENAME, x);
            }
            return dlgResult;
        }//Sync()
        /// <summary>
        /// Same guard as Sync. It then runs Sync_ directly with no progress form, so no
        /// cancellation is possible.
        /// </summary>
        public void SyncNoGUI(string sFirstFolderID, bool bForce)
        {
            if (!IsEmpty() && !bForce)
            {
                return;
            }
            Sync_(null, sFirstFolderID);
        }//SyncNoGUI()
        /// <summary>
        /// Sync order: resolve the store, sync the optional start folder, then the default contacts
        /// folder, enumerate the folder tree once per TStore, sync every other known folder, sync
        /// Inbox senders last, and finally drop folders not synced in this pass. Cancellation after
        /// any folder jumps to EXIT, leaving m_store.Syncronized false and skipping the pruning.
        /// </summary>
        internal void Sync_(FormContactBase frmProgress, string sStartWithFolderID)
        {
            const string MODULENAME = dbgMODULENAME + ".Sync_";
            RDOStores oStores = null;
            RDOStore oStore = null;
            string sStoreName = "";
            RDOFolder oFolder = null;
            RDOFolders oFolders = null;
            string sDefaultFolderEntryID = "";
            Globals.Log.TimingStart();
            try
            {
                // Published for SyncFolder and EnsureFolders, and cleared again at EXIT on every
                // path.
                m_frmProgress = frmProgress;
                m_store.Syncronized = false;
                oStores = Session.Stores;
                try
                {
                    // A store that cannot be resolved wipes the cached data through Clear, keeping
                    // the StoreID, and ends the sync.
                    oStore = (RDOStore)oStores.GetStoreFromID(m_store.StoreID);
                }
                catch (Exception x)
                {
                    Globals.Log.Error(MODULENAME, x);
                    Clear();
                    goto EXIT;
                }
                sStoreName = GetStoreDisplayName(oStore);
                if (!string.IsNullOrEmpty(sStartWithFolderID))
                {
                    try
                    {
                        oFolder = (RDOFolder)oStore.GetFolderFromID(sStartWithFolderID);
                    }
                    catch (Exception x)
                    {
                        Globals.Log.Error(MODULENAME, x, "Store[" + sStoreName + "].GetFolderFromID(StartWithFolderID)");
                        oFolder = null;
                    }
                    // The start folder is synced before everything else and marked, so the later
                    // loop only flags it instead of reading it again.
                    if (oFolder != null)
                    {
                        TFolder tfFolder = EnsureFolder(sStartWithFolderID);
                        SyncFolder(tfFolder, oFolder);
                        Globals.ReleaseCOM(oFolder, true);
                        oFolder = null;
                        if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                        tfFolder.Syncronized = true;
                    }
                }
                {
                    try
                    {
                        oFolder = (RDOFolder)oStore.GetDefaultFolder(rdoDefaultFolders.olFolderContacts);
                    }
                    catch (Exception x)
                    {
                        Globals.Log.Error(MODULENAME, x, "Store[" + sStoreName + "].GetDefaultFolder(Contacts)");
                        oFolder = null;
                    }
                    if (oFolder != null)
                    {
                        sDefaultFolderEntryID = oFolder.EntryID;
                        // When the default contacts folder is also the start folder, it has
                        // already been synced and is only released.
                        if (sDefaultFolderEntryID == sStartWithFolderID)
                        {
                            Globals.ReleaseCOM(oFolder, true);
                            oFolder = null;
                        }
                        else
                        {
                            TFolder tfFolder = EnsureFolder(sDefaultFolderEntryID);
                            SyncFolder(tfFolder, oFolder);
                            Globals.ReleaseCOM(oFolder, true);
                            oFolder = null;
                            if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                            tfFolder.Syncronized = true;
                        }
                    }
                }
                // The recursive tree walk runs only once for a given TStore. The root is tracked
                // too if its default item type is the contact type.
                if (!m_store.TreeSyncronized)
                {
                    oFolder = oStore.IPMRootFolder;
                    if (oFolder.DefaultItemType == OL_CONTACT_ITEM)
                    {
                        EnsureFolder(oFolder.EntryID);
                    }
                    oFolders = oFolder.Folders;
                    EnsureFolders(oFolders);
                    Globals.ReleaseCOM(oFolders, true);
                    oFolders = null;
                    Globals.ReleaseCOM(oFolder, true);
                    oFolder = null;
                    if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                    m_store.TreeSyncronized = true;
                }
                // Covers every tracked folder: those found by the tree walk, those loaded by Load,
                // and those added earlier in this pass, which are only flagged.
                foreach (TFolder tfFolder in m_store.lstFolders)
                {
                    if (tfFolder.EntryID == sDefaultFolderEntryID || tfFolder.EntryID == sStartWithFolderID)
                    {
                        tfFolder.Syncronized = true;
                        continue;
                    }
                    // Reset before the attempt, so a folder that can no longer be opened stays
                    // unsynced and is pruned below.
                    tfFolder.Syncronized = false;
                    try
                    {
                        oFolder = (RDOFolder)oStore.GetFolderFromID(tfFolder.EntryID);
                    }
                    catch (Exception x)
                    {
                        Globals.Log.Error(MODULENAME, x);
                        oFolder = null;
                    }
                    if (oFolder != null)
                    {
                        SyncFolder(tfFolder, oFolder);
                        if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                        tfFolder.Syncronized = true;
                        Globals.ReleaseCOM(oFolder, true);
                        oFolder = null;
                    }
                }
                try
                {
                    oFolder = (RDOFolder)oStore.GetDefaultFolder(rdoDefaultFolders.olFolderInbox);
                }
                catch (Exception x)
                {
                    Globals.Log.Error(MODULENAME, x, "Store[" + sStoreName + "].GetDefaultFolder(Inbox)");
                    oFolder = null;
                }
                // EnsureFolder returns the existing entry when Inbox is already tracked. Setting
                // InboxFolder routes SyncFolder to the sender-reading path.
                if (oFolder != null)
                {
                    TFolder tfInbox = EnsureFolder(oFolder.EntryID);
                    tfInbox.InboxFolder = true;
                    SyncFolder(tfInbox, oFolder);
                    Globals.ReleaseCOM(oFolder, true);
                    oFolder = null;
                    if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                    tfInbox.Syncronized = true;
                }
                //
                for (int i = m_store.lstFolders.Count - 1; i >= 0; i--)
                {
                    // Runs backwards so that RemoveAt does not shift folders not yet visited. Each
                    // dropped folder's records leave the indexes before the folder goes.
                    TFolder tfFolder = m_store.lstFolders[i];
                    if (!tfFolder.Syncronized)
                    {
                        foreach (KeyValuePair<string, TItem> kvp in tfFolder.mapItems)
                        {
                            RemoveFromDictionaries(kvp.Value);
                        }
                        m_store.lstFolders.RemoveAt(i);
                    }
                }
                //
                if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                m_store.Syncronized = true;
            }
            catch (Exception x)
            {
                Globals.Log.Error(MODULENAME, x, "Store[" + sStoreName + "]");
            }
        // Every path, including cancellation and errors, releases the COM objects still held and
        // logs the elapsed time, tagged when the progress form reports cancellation.
        EXIT:
            m_frmProgress = null;
            Globals.ReleaseCOM(oFolder, true);
            Globals.ReleaseCOM(oFolders, true);
            Globals.ReleaseCOM(oStore, true);
            Globals.ReleaseCOM(oStores, true);
            Globals.Log.TimingEnd(MODULENAME, "Sync" + (frmProgress != null && frmProgress.IsCancelled() ? ".Cancelled" : ""));
            return;
        }
        /// <summary>
        /// Removes one folder the same way the pruning in Sync_ does: its records leave the indexes
        /// first, then the folder leaves the list.
        /// </summary>
        private void RemoveFolder(TStore os, int iFolder)
        {
            TFolder of = os.lstFolders[iFolder];
            foreach (KeyValuePair<string, TItem> kvp in of.mapItems)
            {
                RemoveFromDictionaries(kvp.Value);
            }
            os.lstFolders.RemoveAt(iFolder);
        }//RemoveFolder()
        /// <summary>
        /// Returns the tracked folder with this EntryID, or creates one. A new folder's MinValue
        /// time and zero count guarantee that its first non-empty sync is not skipped.
        /// </summary>
        private TFolder EnsureFolder(string FolderEntryID)
        {
            TFolder of = m_store.FindFolder(FolderEntryID);
            if (of == null)
            {
                of = new TFolder();
                of.InboxFolder = false;
                of.EntryID = FolderEntryID;
                of.dtSyncLMT = DateTime.MinValue;
                of.nSyncCount = 0;
                of.Syncronized = false;
                of.mapItems = new Dictionary<string, TItem>();
                m_store.lstFolders.Add(of);
            }
            return of;
        }//EnsureFolder()
        /// <summary>
        /// Depth-first walk that tracks every folder whose default item type is the contact type.
        /// Each folder and its subfolder collection are released before moving to the next sibling.
        /// Cancellation exits through EXIT, which releases what is still held. An exception is
        /// logged and ends the walk at this level only.
        /// </summary>
        private void EnsureFolders(RDOFolders oFolders)
        {
            const string MODULENAME = dbgMODULENAME + ".EnsureFolders";
            RDOFolder oFolder = null;
            RDOFolders oSubFolders = null;
            try
            {
                oFolder = oFolders.GetFirst();
                while (oFolder != null)
                {
                    if (oFolder.DefaultItemType == OL_CONTACT_ITEM)
                    {
                        EnsureFolder(oFolder.EntryID);
                    }
                    if (m_frmProgress != null)
                    {
                        m_frmProgress.OnProgress();
                        if (m_frmProgress.IsCancelled()) goto EXIT;
                    }
                    oSubFolders = oFolder.Folders;
                    EnsureFolders(oSubFolders);
                    if (m_frmProgress != null && m_frmProgress.IsCancelled()) goto EXIT;
                    Globals.ReleaseCOM(oSubFolders, true);
                    oSubFolders = null;
                    Globals.ReleaseCOM(oFolder, true);
                    oFolder = null;
                    oFolder = oFolders.GetNext();
                }
            }
            catch (Exception x)
            {
                Globals.Log.Error(MODULENAME, x);
            }
        EXIT:
            Globals.ReleaseCOM(oSubFolders, true);
            Globals.ReleaseCOM(oFolder, true);
        }//EnsureFolders()
        /// <summary>
        /// Inbox entries read senders with no message limit (0). All other folders are read as
        /// contact folders.
        /// </summary>
        private void SyncFolder(TFolder of, RDOFolder oFolder)
        {
            if (!of.InboxFolder) SyncContactFolder(of, oFolder);
            else SyncMailFolder(of, oFolder, 0);
        }//SyncFolder()
        /// <summary>
        /// Incremental sync of one contact folder. Unchanged records are kept, changed ones are
        /// rebuilt, and records whose items are gone are removed from both the indexes and
        /// mapItems.
        /// </summary>
        private void SyncContactFolder(TFolder of, RDOFolder oFolder)
        {
            const string MODULENAME = dbgMODULENAME + ".SyncFolder";
            RDOItems oItems = null;
            RDOItems oSortedItems = null;
            RDOContactItem oi = null;
            DateTime dtLastLMT;
            string sPath = null;
            bool bDetailed = (Globals.Options.LogLevel == JaldaRel.IO.Log.ELevel.Full);
            try
            {
                if (bDetailed) sPath = ((RDOFolder2)oFolder).FolderPath;
                oItems = oFolder.Items;
                // Keeps items whose message class is exactly IPM.Contact or starts with
                // "IPM.Contact.". Because '/' follows '.' in character order, the half-open range
                // covers every class with that prefix.
                oSortedItems = oItems.Restrict("[MessageClass] = 'IPM.Contact' Or ([MessageClass] >= 'IPM.Contact.' And [MessageClass] < 'IPM.Contact/')");
                Globals.ReleaseCOM(oItems, true);
                oItems = null;
                if (oSortedItems.Count == 0)
                {
                    of.nSyncCount = 0;
                    of.dtSyncLMT = DateTime.MinValue;
                    goto EXIT;
                }
                // Limits the table to the two needed columns and sorts newest first, so the first
                // item carries the folder's newest modification time.
                oSortedItems.MAPITable.Columns = "EntryID, LastModificationTime";
                oSortedItems.MAPITable.Sort("LastModificationTime", true);
                if (m_frmProgress != null)
                {
                    m_frmProgress.OnProgress();
                    if (m_frmProgress.IsCancelled()) goto EXIT;
                }
                oi = (RDOContactItem)oSortedItems.GetFirst();
                dtLastLMT = oi.LastModificationTime;
                // Skips the folder when both the newest time and the item count match the last
                // complete sync. The snapshot is then cleared, so a scan that is cancelled or
                // fails forces a full scan next time.
                if (dtLastLMT == of.dtSyncLMT && oSortedItems.Count == of.nSyncCount) goto EXIT;
                of.nSyncCount = 0;
                of.dtSyncLMT = DateTime.MinValue;
                // Every record is marked unseen. Each item found during the scan marks its record
                // again, and the records left unmarked are removed after the loop.
                foreach (KeyValuePair<string, TItem> kvp in of.mapItems)
                {
                    kvp.Value.Syncronized = false;
                }
                do
                {
                    TItem oItem = null;
                    string sEntryID = oi.EntryID;
                    DateTime dtLMT = oi.LastModificationTime;
                    int nICC = 0;
                    bool bNew = false;
                    if (!of.mapItems.TryGetValue(sEntryID, out oItem))
                    {
                        bNew = true;
                    }
                    else
                    {
                        // An unchanged modification time keeps the cached record as it is, with
                        // its index entries intact.
                        if (oItem.LMT == dtLMT)
                        {
                            oItem.Syncronized = true;
                            goto CONTINUE;
                        }
                        if (bDetailed)
                        {
                            Globals.Log.Info(MODULENAME, sPath + "\\" + oItem.FirstName + " " + oItem.LastName + ".contact - changed, reloading...");
                        }
                        // A changed item has its old record removed from the indexes and from
                        // mapItems before the new one is built.
                        RemoveFromDictionaries(oItem);
                        of.mapItems.Remove(sEntryID);
                    }
                    oItem = new TItem();
                    // A non-zero InternetCodepage is set to 0 while the fields are read and
                    // restored at CONTINUE, before the item is released.
                    nICC = oi.InternetCodepage;
                    if (nICC != 0) oi.InternetCodepage = 0;
                    oItem.FirstName = oi.FirstName;
                    // Null fields become empty strings, since IsEmpty and the index code call
                    // Length on every text field.
                    if (oItem.FirstName == null) oItem.FirstName = string.Empty;
                    oItem.LastName = oi.LastName;
                    if (oItem.LastName == null) oItem.LastName = string.Empty;
                    oItem.Company = oi.CompanyName;
                    if (oItem.Company == null) oItem.Company = string.Empty;
                    oItem.Email1 = oi.Email1Address;
                    if (oItem.Email1 == null) oItem.Email1 = string.Empty;
                    else if (oItem.Email1.Length > 0 && oItem.Email1.IndexOf('@') == -1)
                    {
                        string s = GetSMTPAddress(oi.Email1EntryID);
                        if (!string.IsNullOrEmpty(s)) oItem.Email1 = s;
                    }
                    oItem.Email2 = oi.Email2Address;
                    if (oItem.Email2 == null) oItem.Email2 = string.Empty;
                    else if (oItem.Email2.Length > 0 && oItem.Email2.IndexOf('@') == -1)
                    {
                        string s = GetSMTPAddress(oi.Email2EntryID);
                        if (!string.IsNullOrEmpty(s)) oItem.Email2 = s;
                    }
                    oItem.Email3 = oi.Email3Address;
                    if (oItem.Email3 == null) oItem.Email3 = string.Empty;
                    else if (oItem.Email3.Length > 0 && oItem.Email3.IndexOf('@') == -1)
                    {
                        string s = GetSMTPAddress(oi.Email3EntryID);
                        if (!string.IsNullOrEmpty(s)) oItem.Email3 = s;
                    }
                    oItem.arPhones = Contact_ReadPhones(oi);
                    // Records with no usable data are neither indexed nor stored. Their EntryIDs
                    // are therefore absent from mapItems, and they are read again as new whenever
                    // the folder changes.
                    if (!oItem.IsEmpty())
                    {
                        oItem.Syncronized = true;
                        oItem.EntryID = sEntryID;
                        oItem.LMT = dtLMT;
                        oItem.FromMail = false;
                        AddToDictionaries(oItem);
                        of.mapItems.Add(sEntryID, oItem);
                        if (bNew)
                        {
                            if (bDetailed)
                            {
                                Globals.Log.Info(MODULENAME, sPath + "\\" + oItem.FirstName + " " + oItem.LastName + ".contact - new");
                            }
                        }
                    }
                CONTINUE:
                    if (nICC != 0) oi.InternetCodepage = nICC;
                    Globals.ReleaseCOM(oi, true);
                    oi = null;
                    // GetNext returns null after the last item, which ends the do-while.
                    oi = (RDOContactItem)oSortedItems.GetNext();
                    if (m_frmProgress != null)
                    {
                        m_frmProgress.OnProgress();
                        if (m_frmProgress.IsCancelled()) goto EXIT;
                    }
                } while (oi != null);
                //
                {
                    // Stale records are collected first and removed in a second pass, because a
                    // Dictionary cannot be modified while it is being enumerated.
                    List<string> arIDsToRemove = null;
                    foreach (KeyValuePair<string, TItem> kvp in of.mapItems)
                    {
                        if (!kvp.Value.Syncronized)
                        {
                            RemoveFromDictionaries(kvp.Value);
                            if (arIDsToRemove == null) arIDsToRemove = new List<string>();
                            arIDsToRemove.Add(kvp.Value.EntryID);
                            if (bDetailed)
                            {
                                Globals.Log.Info(MODULENAME, sPath + "\\" + kvp.Value.FirstName + " " + kvp.Value.LastName + ".contact - not found (deleted or moved by user)");
                            }
                        }
                    }
                    if (arIDsToRemove != null)
                    {
                        foreach (string sEntryID in arIDsToRemove)
                        {
                            of.mapItems.Remove(sEntryID);
                        }
                    }
                    // The snapshot is stored only after a complete scan, so the next sync can skip
                    // this folder if nothing changes.
                    of.nSyncCount = oSortedItems.Count;
                    of.dtSyncLMT = dtLastLMT;
                }
            }
            catch (Exception x)
            {
                Globals.Log.Error(MODULENAME, x);
            }
        EXIT:
            Globals.ReleaseCOM(oi, true);
            Globals.ReleaseCOM(oSortedItems, true);
            Globals.ReleaseCOM(oItems, true);
        }//SyncContactFolder()
        /// <summary>
        /// Reads the phone properties in switch order, drops empty values and case-insensitive
        /// repeats, and keeps the first occurrence of each. It returns null when there are none,
        /// otherwise an array trimmed to the count. Example: Business "555", Home "555", Mobile
        /// "777" gives {"555","777"}. When all 19 differ, the work array itself is returned.
        /// </summary>
        private string[] Contact_ReadPhones(RDOContactItem oContact)
        {
            string[] arPhones = new string[MAX_PHONES];
            int nPhones = 0;
            string sPhone;
            bool bExist;
            for (int i = 0; i < MAX_PHONES; i++)
            {
                switch (i)
                {
                    case 0: sPhone = oContact.AssistantTelephoneNumber; break;
                    case 1: sPhone = oContact.BusinessFaxNumber; break;
                    case 2: sPhone = oContact.BusinessTelephoneNumber; break;
                    case 3: sPhone = oContact.Business2TelephoneNumber; break;
                    case 4: sPhone = oContact.CallbackTelephoneNumber; break;
                    case 5: sPhone = oContact.CarTelephoneNumber; break;
                    case 6: sPhone = oContact.CompanyMainTelephoneNumber; break;
                    case 7: sPhone = oContact.HomeFaxNumber; break;
                    case 8: sPhone = oContact.HomeTelephoneNumber; break;
                    case 9: sPhone = oContact.Home2TelephoneNumber; break;
                    case 10: sPhone = oContact.ISDNNumber; break;
                    case 11: sPhone = oContact.MobileTelephoneNumber; break;
                    case 12: sPhone = oContact.OtherFaxNumber; break;
                    case 13: sPhone = oContact.OtherTelephoneNumber; break;
                    case 14: sPhone = oContact.PagerNumber; break;
                    case 15: sPhone = oContact.PrimaryTelephoneNumber; break;
                    case 16: sPhone = oContact.RadioTelephoneNumber; break;
                    case 17: sPhone = oContact.TelexNumber; break;
                    case 18: sPhone = oContact.TTYTDDTelephoneNumber; break;
                    // Thrown only if MAX_PHONES were raised above the number of cases listed.
                    default: throw new Exception("Contact_ReadPhones.1196");
                }
                if (!string.IsNullOrEmpty(sPhone))
                {
                    bExist = false;
                    for (int j = 0; j < nPhones; j++)
                    {
                        bExist = string.Compare(sPhone, arPhones[j], true) == 0;
                        if (bExist) break;
                    }
                    if (!bExist)
                    {
                        arPhones[nPhones] = sPhone;
                        nPhones++;
                    }
                }
            }//end for i
            if (nPhones == 0) return null;
            if (nPhones == MAX_PHONES) return arPhones;
            string[] arReturn = new string[nPhones];
            for (int i = 0; i < nPhones; i++)
            {
                arReturn[i] = arPhones[i];
            }
            return arReturn;
        }//Contact_ReadPhones()
        /// <summary>
        /// Turns each message into a sender record. mapSeenSenders deduplicates senders within this
        /// pass by lower-cased "first|last|email", so in newest-first order only the first message
        /// of each sender is indexed. Later messages are still stored in mapItems with InDictionary
        /// false. A positive nMaxCount limits how many messages are read.
        /// </summary>
        private void SyncMailFolder(TFolder of, RDOFolder oFolder, int nMaxCount)
        {
            const string MODULENAME = dbgMODULENAME + ".SyncMailFolder";
            RDOItems oItems = null;
            RDOMail om = null;
            DateTime dtLastLMT;
            string sPath = null;
            bool bDetailed = (Globals.Options.LogLevel == JaldaRel.IO.Log.ELevel.Full);
            int nByNowSyncedCount = 0;
            Dictionary<string, int> mapSeenSenders = new Dictionary<string, int>();
            try
            {
                if (bDetailed) sPath = ((RDOFolder2)oFolder).FolderPath;
                oItems = oFolder.Items;
                // An empty folder only resets its snapshot. Records already in mapItems are not
                // touched here.
                if (oItems.Count == 0)
                {
                    of.nSyncCount = 0;
                    of.dtSyncLMT = DateTime.MinValue;
                    goto EXIT;
                }
                oItems.MAPITable.Columns = "EntryID, LastModificationTime";
                oItems.MAPITable.Sort("LastModificationTime", true);
                if (m_frmProgress != null)
                {
                    m_frmProgress.OnProgress();
                    if (m_frmProgress.IsCancelled()) goto EXIT;
                }
                om = (RDOMail)oItems.GetFirst();
                dtLastLMT = om.LastModificationTime;
                // Skips the folder when the newest modification time and the message count match
                // the last sync.
                if (dtLastLMT == of.dtSyncLMT && oItems.Count == of.nSyncCount) goto EXIT;
                of.nSyncCount = 0;
                of.dtSyncLMT = DateTime.MinValue;
                // Only an unlimited scan marks records as unseen, because a limited scan does not
                // visit every message and so cannot tell which are gone.
                if (nMaxCount <= 0)
                {
                    foreach (KeyValuePair<string, TItem> kvp in of.mapItems)
                    {
                        kvp.Value.Syncronized = false;
                    }
                }
                do
                {
                    TItem oItem = null;
                    string sEntryID = om.EntryID;
                    DateTime dtLMT = om.LastModificationTime;
                    int nICC = 0;
                    bool bNew = false;
                    nByNowSyncedCount++;
                    if (!of.mapItems.TryGetValue(sEntryID, out oItem))
                    {
                        bNew = true;
                    }
                    else
                    {
                        // An unchanged message keeps its record, but its duplicate status is
                        // checked again in this pass's order. A record that is now a repeat leaves
                        // the indexes, and one that is now the first of its sender joins them.
                        if (oItem.LMT == dtLMT)
                        {
                            oItem.Syncronized = true;
                            bool bCDup = false;
                            string sCheck = (oItem.FirstName + "|" + oItem.LastName + "|" + oItem.Email1).ToLower();
                            if (mapSeenSenders.ContainsKey(sCheck)) bCDup = true;
                            else mapSeenSenders.Add(sCheck, 1);
                            if (bCDup && oItem.InDictionary)
                            {
                                RemoveFromDictionaries(oItem);
                                goto CONTINUE;
                            }
                            if (!bCDup && !oItem.InDictionary)
                            {
                                AddToDictionaries(oItem);
                                goto CONTINUE;
                            }
                            goto CONTINUE;
                        }
                        if (bDetailed)
                        {
                            Globals.Log.Info(MODULENAME, sPath + "\\" + oItem.FirstName + " " + oItem.LastName + "(" + oItem.Email1 + ").sender - changed, reloading...");
                        }
                        RemoveFromDictionaries(oItem);
                        of.mapItems.Remove(sEntryID);
                    }
                    oItem = new TItem();
                    oItem.FirstName = "";
                    oItem.LastName = "";
                    oItem.Email1 = "";
                    oItem.Email2 = "";
                    oItem.Email3 = "";
                    oItem.Company = "";
                    oItem.arPhones = null;
                    oItem.FromMail = true;
                    nICC = om.InternetCodepage;
                    if (nICC != 0) om.InternetCodepage = 0;
                    string sSender = om.SenderName;
                    if (!string.IsNullOrEmpty(sSender))
                    {
                        // Splits the sender name on spaces and tabs and ignores tokens containing
                        // '@'. The first token becomes FirstName, and each later token that
                        // differs case-insensitively from it overwrites LastName, so the last such
                        // token wins. Example: "Ann Marie Lee" gives First "Ann", Last "Lee"; "Lee
                        // lee" gives First "Lee" and an empty Last.
                        string[] arNonEmails = sSender.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        if (arNonEmails != null)
                        {
                            for (int i = 0; i <= arNonEmails.GetUpperBound(0); i++)
                            {
                                if (arNonEmails[i].IndexOf('@') == -1)
                                {
                                    if (oItem.FirstName.Length == 0) oItem.FirstName = arNonEmails[i];
                                    else if (oItem.FirstName.ToLower() != arNonEmails[i].ToLower()) oItem.LastName = arNonEmails[i];
                                }
                            }
                        }
                    }
                    // Same SMTP resolution as for contact emails, using the sender's entry id.
                    oItem.Email1 = om.SenderEmailAddress;
                    if (oItem.Email1 == null) oItem.Email1 = string.Empty;
                    else if (oItem.Email1.Length > 0 && oItem.Email1.IndexOf('@') == -1)
                    {
                        string s = GetSMTPAddress(om.SenderEntryID);
                        if (!string.IsNullOrEmpty(s)) oItem.Email1 = s;
                    }
                    // Senders with neither a usable name nor an address are not stored at all.
                    if (!oItem.IsEmpty())
                    {
                        //try to recognize firstname and lastname from mail sender
                        bool bDup = false;
                        // The duplicate key is built from the names as parsed, before any swap
                        // below.
                        string sDupCheck = (oItem.FirstName + "|" + oItem.LastName + "|" + oItem.Email1).ToLower();
                        if (mapSeenSenders.ContainsKey(sDupCheck)) bDup = true;
                        else mapSeenSenders.Add(sDupCheck, 1);
                        // Guesses name order from the existing index, which Sync_ has already
                        // filled from contact folders. A name known only as a first name keeps its
                        // place, and one known only as a last name is swapped, both clearing
                        // FromMail. With two names, both must agree. Example: "Lee Ann", where
                        // "Lee" is only a last name and "Ann" only a first name, becomes First
                        // "Ann", Last "Lee". Otherwise the record stays FromMail and is indexed
                        // both ways.
                        bool bfn = oItem.FirstName.Length > 0, bln = oItem.LastName.Length > 0;
                        if (bfn || bln)
                        {
                            bool bfnByF = bfn ? m_First2Item.ContainsKey(oItem.FirstName) : false, bfnByL = bfn ? m_Last2Item.ContainsKey(oItem.FirstName) : false;
                            bool blnByL = bln ? m_Last2Item.ContainsKey(oItem.LastName) : false, blnByF = bln ? m_First2Item.ContainsKey(oItem.LastName) : false;
                            bool bSwap = false;
                            if (bfn && !bln)
                            {
                                if (bfnByF && !bfnByL) oItem.FromMail = false;
                                else if (bfnByL && !bfnByF) bSwap = true;
                            }
                            else if (bln && !bfn)
                            {
                                if (blnByL && !blnByF) oItem.FromMail = false;
                                else if (blnByF && !blnByL) bSwap = true;
                            }
                            else if (bfn)
                            {
                                if (bln)
                                {
                                    if (bfnByF && !bfnByL && (blnByL && !blnByF)) oItem.FromMail = false;
                                    else if (bfnByL && !bfnByF && (blnByF && !blnByL)) bSwap = true;
                                }
                            }
                            if (bSwap)
                            {
                                string sSwap = oItem.FirstName;
                                oItem.FirstName = oItem.LastName;
                                oItem.LastName = sSwap;
                                oItem.FromMail = false;
                            }
                        }//adjusting FirstName and LastName
                        // InDictionary starts false, so AddToDictionaries does not assert.
                        // Duplicate senders are kept in mapItems only.
                        oItem.Syncronized = true;
                        oItem.EntryID = sEntryID;
                        oItem.LMT = dtLMT;
                        oItem.InDictionary = false;
                        if (!bDup) AddToDictionaries(oItem);
                        of.mapItems.Add(sEntryID, oItem);
                        if (bNew && !bDup)
                        {
                            if (bDetailed)
                            {
                                Globals.Log.Info(MODULENAME, sPath + "\\" + oItem.FirstName + (oItem.FromMail ? " <-> " : " ") + oItem.LastName + "(" + oItem.Email1 + ").sender - new");
                            }
                        }
                    }
                CONTINUE:
                    if (nICC != 0) om.InternetCodepage = nICC;
                    Globals.ReleaseCOM(om, true);
                    om = null;
                    om = (RDOMail)oItems.GetNext();
                    if (m_frmProgress != null)
                    {
                        m_frmProgress.OnProgress();
                        if (m_frmProgress.IsCancelled()) goto EXIT;
                    }
                } while (om != null && (nMaxCount <= 0 || nByNowSyncedCount < nMaxCount));
                //
                if (nMaxCount <= 0)
                {
                    List<string> arIDsToRemove = null;
                    foreach (KeyValuePair<string, TItem> kvp in of.mapItems)
                    {
                        if (!kvp.Value.Syncronized)
                        {
                            RemoveFromDictionaries(kvp.Value);
                            if (arIDsToRemove == null) arIDsToRemove = new List<string>();
                            arIDsToRemove.Add(kvp.Value.EntryID);
                            if (bDetailed)
                            {
                                Globals.Log.Info(MODULENAME, sPath + "\\" + kvp.Value.FirstName + " " + kvp.Value.LastName + "(" + kvp.Value.Email1 + ").sender - not found (deleted or moved by user)");
                            }
                        }
                    }
                    if (arIDsToRemove != null)
                    {
                        foreach (string sEntryID in arIDsToRemove)
                        {
                            of.mapItems.Remove(sEntryID);
                        }
                    }
                }
                // The snapshot is stored after a limited scan as well, so an unchanged folder is
                // skipped next time even if not every message was read.
                of.nSyncCount = oItems.Count;
                of.dtSyncLMT = dtLastLMT;
            }
            catch (Exception x)
            {
                Globals.Log.Error(MODULENAME, x);
            }
        EXIT:
            Globals.ReleaseCOM(om, true);
            Globals.ReleaseCOM(oItems, true);
        }//SyncMailFolder()
        /// <summary>
        /// Does nothing for a record that is not indexed. It removes exactly the keys
        /// AddToDictionaries added, so a record's fields and FromMail must not change while it is
        /// indexed.
        /// </summary>
        private void RemoveFromDictionaries(TItem oi)
        {
            if (!oi.InDictionary) return;
            if (oi.FirstName.Length > 0) m_First2Item.Remove(oi.FirstName, oi);
            if (oi.LastName.Length > 0) m_Last2Item.Remove(oi.LastName, oi);
            if (oi.Email1.Length > 0) m_Email2Item.Remove(oi.Email1, oi);
            if (oi.Email2.Length > 0) m_Email2Item.Remove(oi.Email2, oi);
            if (oi.Email3.Length > 0) m_Email2Item.Remove(oi.Email3, oi);
            if (oi.Company.Length > 0) m_Company2Item.Remove(oi.Company, oi);
            if (oi.FromMail)
            {
                if (oi.LastName.Length > 0) m_First2Item.Remove(oi.LastName, oi);
                if (oi.FirstName.Length > 0) m_Last2Item.Remove(oi.FirstName, oi);
            }
            if (oi.arPhones != null)
            {
                for (int i = 0; i < oi.arPhones.GetLength(0); i++)
                {
                    m_Phone2Item.Remove(oi.arPhones[i], oi);
                }
            }
            oi.InDictionary = false;
        }//RemoveFromDictionaries()
        /// <summary>
        /// Indexes every non-empty name, email and company field, plus both cross-wise name keys
        /// for FromMail records. Phones are added without a length test. Adding an already indexed
        /// record only logs an assert and still adds it again.
        /// </summary>
        private void AddToDictionaries(TItem oi)
        {
            if (oi.InDictionary) Globals.Log.Assert(false, dbgMODULENAME + ".AddToDictionaries", "569");
            if (oi.FirstName.Length > 0) m_First2Item.Add(oi.FirstName, oi);
            if (oi.LastName.Length > 0) m_Last2Item.Add(oi.LastName, oi);
            if (oi.Email1.Length > 0) m_Email2Item.Add(oi.Email1, oi);
            if (oi.Email2.Length > 0) m_Email2Item.Add(oi.Email2, oi);
            if (oi.Email3.Length > 0) m_Email2Item.Add(oi.Email3, oi);
            if (oi.Company.Length > 0) m_Company2Item.Add(oi.Company, oi);
            if (oi.FromMail)
            {
                if (oi.LastName.Length > 0) m_First2Item.Add(oi.LastName, oi);
                if (oi.FirstName.Length > 0) m_Last2Item.Add(oi.FirstName, oi);
            }
            if (oi.arPhones != null)
            {
                for (int i = 0; i < oi.arPhones.GetLength(0); i++)
                {
                    m_Phone2Item.Add(oi.arPhones[i], oi);
                }
            }
            oi.InDictionary = true;
        }//AddToDictionaries()
        /// <summary>
        /// Returns null for an empty id, for a failed lookup, or when the entry has no SMTP
        /// address. Lookup errors are logged, and the entry is released whenever a lookup was
        /// attempted.
        /// </summary>
        private string GetSMTPAddress(string EmailEntryID)
        {
            RDOAddressEntry oae = null;
            string sEmail = null;
            if (!string.IsNullOrEmpty(EmailEntryID))
            {
                try
                {
                    oae = (RDOAddressEntry)Session.GetAddressEntryFromID(EmailEntryID);
                    if (oae != null)
                    {
                        sEmail = oae.SMTPAddress;
                    }
                }
                catch (Exception x)
                {
                    Globals.Log.Error(dbgMODULENAME + ".GetSMTPAddress", x);
                }
                Globals.ReleaseCOM(oae);
            }
            return sEmail;
        }//GetSMTPAddress()
        #endregion
        #region Files
        /// <summary>
        /// Appends one Store element holding a Folder element for each non-Inbox folder, with that
        /// folder's sync snapshot and one Item element per record. Phones are written as Phone1 to
        /// PhoneN in array order. Inbox senders are not saved, so they are read again on the next
        /// sync.
        /// </summary>
        public void Save(XmlDocument xmlDoc, XmlElement xmlRoot)
        {
            XmlElement xml, xmlSub;
            XmlAttribute xmlAttr;
            TStore os = m_store;
            xml = xmlDoc.CreateElement("Store");
            xmlAttr = xmlDoc.CreateAttribute("StoreID");
            xmlAttr.Value = os.StoreID;
            xml.Attributes.Append(xmlAttr);
            for (int i = 0; i < os.lstFolders.Count; i++)
            {
                TFolder of = os.lstFolders[i];
                if (!of.InboxFolder)
                {
                    xmlSub = xmlDoc.CreateElement("Folder");
                    xmlAttr = xmlDoc.CreateAttribute("EntryID");
                    xmlAttr.Value = of.EntryID;
                    xmlSub.Attributes.Append(xmlAttr);
                    xmlAttr = xmlDoc.CreateAttribute("SyncLMT");
                    xmlAttr.Value = of.dtSyncLMT.ToBinary().ToString();
                    xmlSub.Attributes.Append(xmlAttr);
                    xmlAttr = xmlDoc.CreateAttribute("SyncCount");
                    xmlAttr.Value = of.nSyncCount.ToString();
                    xmlSub.Attributes.Append(xmlAttr);
                    foreach (KeyValuePair<string, TItem> kvp in of.mapItems)
                    {
                        TItem oi = kvp.Value;
                        XmlElement xmlItem = xmlDoc.CreateElement("Item");
                        xmlAttr = xmlDoc.CreateAttribute("EntryID");
                        xmlAttr.Value = oi.EntryID;
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("LMT");
                        xmlAttr.Value = oi.LMT.ToBinary().ToString();
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("InMap");
                        // InMap records whether the record was indexed, so Load rebuilds the
                        // indexes with the same records.
                        xmlAttr.Value = (oi.InDictionary) ? "1" : "0";
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("First");
                        xmlAttr.Value = oi.FirstName;
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("Last");
                        xmlAttr.Value = oi.LastName;
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("Email1");
                        xmlAttr.Value = oi.Email1;
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("Email2");
                        xmlAttr.Value = oi.Email2;
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("Email3");
                        xmlAttr.Value = oi.Email3;
                        xmlItem.Attributes.Append(xmlAttr);
                        xmlAttr = xmlDoc.CreateAttribute("Company");
                        xmlAttr.Value = oi.Company;
                        xmlItem.Attributes.Append(xmlAttr);
                        if (oi.arPhones != null)
                        {
                            for (int j = 0; j < oi.arPhones.GetLength(0); j++)
                            {
                                xmlAttr = xmlDoc.CreateAttribute("Phone" + (j + 1).ToString());
                                xmlAttr.Value = oi.arPhones[j];
                                xmlItem.Attributes.Append(xmlAttr);
                            }
                        }
                        xmlSub.AppendChild(xmlItem);
                    }
                    xml.AppendChild(xmlSub);
                }
            }
            xmlRoot.AppendChild(xml);
        }//Save()
        /// <summary>
        /// Clears all state and then rebuilds folders, records and indexes from one Store element.
        /// An unexpected element name throws. A missing required attribute makes GetNamedItem
        /// return null, so the .Value access throws. A duplicate EntryID within a folder makes
        /// Dictionary.Add throw.
        /// </summary>
        public void Load(XmlNode xmlStore)
        {
            const string MODULENAME = dbgMODULENAME + ".Load";
            // A single buffer reused for every item. Each item copies only its own phones out of
            // it, into an array of exact size.
            string[] arPhones = new string[MAX_PHONES];
            Clear();
            if (xmlStore.Name != "Store")
                throw new Exception("Unsupported element:" + xmlStore.Name);
            m_store.StoreID = xmlStore.Attributes.GetNamedItem("StoreID").Value;
            for (int i = 0; i < xmlStore.ChildNodes.Count; i++)
            {
                TFolder of = new TFolder();
                XmlNode xmlFolder = xmlStore.ChildNodes.Item(i);
                long nDtCode = 0;
                int nCount = 0;
                if (xmlFolder.Name != "Folder")
                    throw new Exception("Unsupported element:" + xmlFolder.Name);
                of.InboxFolder = false;
                of.EntryID = xmlFolder.Attributes.GetNamedItem("EntryID").Value;
                // An unparsable SyncLMT falls back to MinValue, so the folder is rescanned on the
                // next sync.
                if (long.TryParse(xmlFolder.Attributes.GetNamedItem("SyncLMT").Value, out nDtCode))
                    of.dtSyncLMT = new DateTime(nDtCode);
                else of.dtSyncLMT = DateTime.MinValue;
                // An unparsable SyncCount leaves nCount at 0, which also prevents the snapshot
                // from matching a non-empty folder.
                int.TryParse(xmlFolder.Attributes.GetNamedItem("SyncCount").Value, out nCount);
                of.nSyncCount = nCount;
                of.Syncronized = false;
                of.mapItems = new Dictionary<string, TItem>();
                m_store.lstFolders.Add(of);
                for (int j = 0; j < xmlFolder.ChildNodes.Count; j++)
                {
                    TItem oi = new TItem();
                    XmlNode xmlItem = xmlFolder.ChildNodes.Item(j);
                    long nLMT = 0;
                    int nPhones = 0;
                    if (xmlItem.Name != "Item")
                        throw new Exception("Unsupported element:" + xmlItem.Name);
                    oi.EntryID = xmlItem.Attributes.GetNamedItem("EntryID").Value;
                    long.TryParse(xmlItem.Attributes.GetNamedItem("LMT").Value, out nLMT);
                    // A zero or unparsable LMT becomes MinValue, which a real item time will not
                    // match, so that item is rebuilt on the next sync.
                    oi.LMT = (nLMT == 0 ? DateTime.MinValue : new DateTime(nLMT));
                    oi.Syncronized = false;
                    // Loaded records are treated as regular contacts, since Save writes only
                    // non-Inbox folders.
                    oi.FromMail = false;
                    int nDic = 1;
                    int.TryParse(xmlItem.Attributes.GetNamedItem("InMap").Value, out nDic);
                    bool bDic = nDic != 0;
                    // Kept false here because AddToDictionaries sets it. Only items saved with a
                    // non-zero InMap are indexed.
                    oi.InDictionary = false;
                    oi.FirstName = xmlItem.Attributes.GetNamedItem("First").Value;
                    oi.LastName = xmlItem.Attributes.GetNamedItem("Last").Value;
                    oi.Email1 = xmlItem.Attributes.GetNamedItem("Email1").Value;
                    oi.Email2 = xmlItem.Attributes.GetNamedItem("Email2").Value;
                    oi.Email3 = xmlItem.Attributes.GetNamedItem("Email3").Value;
                    oi.Company = xmlItem.Attributes.GetNamedItem("Company").Value;
                    oi.arPhones = null;
                    int iphone;
                    // Reads Phone1, Phone2 and so on up to the first missing number, and never
                    // beyond MAX_PHONES.
                    for (iphone = 1; iphone <= MAX_PHONES; iphone++)
                    {
                        XmlNode xmlPhone = xmlItem.Attributes.GetNamedItem("Phone" + iphone.ToString());
                        if (xmlPhone == null) break;
                        arPhones[nPhones] = xmlPhone.Value;
                        nPhones++;
                    }
                    if (nPhones > 0)
                    {
                        oi.arPhones = new string[nPhones];
                        for (int z = 0; z < nPhones; z++)
                        {
                            oi.arPhones[z] = arPhones[z];
                        }
                    }
                    of.mapItems.Add(oi.EntryID, oi);
                    if (bDic) AddToDictionaries(oi);
                }//end foreach Item in Folder
            }//end foreach Folder in Store
            return;
        }//Load()
        #endregion
        /// <summary>
        /// Logs each key and its record count for the name, email and company maps. The phone map
        /// is not dumped.
        /// </summary>
        public void Test()
        {
            Globals.Log.Info("", "FirstNames--------------------------------------");
            foreach (KeyValuePair<string, ICollection<TItem>> kvm in m_First2Item)
            {
                Globals.Log.Info("", kvm.Key + ":" + kvm.Value.Count.ToString());
            }
            Globals.Log.Info("", "LastNames---------------------------------------");
            foreach (KeyValuePair<string, ICollection<TItem>> kvm in m_Last2Item)
            {
                Globals.Log.Info("", kvm.Key + ":" + kvm.Value.Count.ToString());
            }
            Globals.Log.Info("", "Emails------------------------------------------");
            foreach (KeyValuePair<string, ICollection<TItem>> kvm in m_Email2Item)
            {
                Globals.Log.Info("", kvm.Key + ":" + kvm.Value.Count.ToString());
            }
            Globals.Log.Info("", "Companies---------------------------------------");
            foreach (KeyValuePair<string, ICollection<TItem>> kvm in m_Company2Item)
            {
                Globals.Log.Info("", kvm.Key + ":" + kvm.Value.Count.ToString());
            }
        }//Test()
        /// <summary>
        /// Resolves the store by StoreID in the current session and returns its display name. Any
        /// failure gives "".
        /// </summary>
        public string GetStoreDisplayName()
        {
            string sStoreName = "";
            RDOStores oStores = null;
            RDOStore oStore = null;
            try
            {
                oStores = Session.Stores;
                oStore = (RDOStore)oStores.GetStoreFromID(m_store.StoreID);
                sStoreName = GetStoreDisplayName(oStore);
            }
            catch { }
            Globals.ReleaseCOM(oStore, true);
            Globals.ReleaseCOM(oStores, true);
            return sStoreName;
        }//GetStoreDisplayName()
        /// <summary>
        /// True when the session's default store has exactly the same EntryID string. Any failure
        /// gives false.
        /// </summary>
        public bool IsDefaultStore()
        {
            bool bDflt = false;
            RDOStores oStores = null;
            RDOStore oStore = null;
            try
            {
                oStores = Session.Stores;
                oStore = (RDOStore)oStores.DefaultStore;
                bDflt = oStore.EntryID == m_store.StoreID;
            }
            catch { }
            Globals.ReleaseCOM(oStore, true);
            Globals.ReleaseCOM(oStores, true);
            return bDflt;
        }//IsDefaultStore()
        /// <summary>
        /// Uses the store's Name, or the name of its IPM root folder when that is empty or throws.
        /// The first test always passes, since sStoreName starts as "". Returns "" rather than
        /// null.
        /// </summary>
        private string GetStoreDisplayName(RDOStore oStore)
        {
            string sStoreName = "";
            RDOFolder oFolder = null;
            if (string.IsNullOrEmpty(sStoreName))
            {
                try { sStoreName = oStore.Name; }
                catch { }
            }
            if (string.IsNullOrEmpty(sStoreName))
            {
                try { oFolder = oStore.IPMRootFolder; sStoreName = oFolder.Name; }
                catch { }
                Globals.ReleaseCOM(oFolder, true);
            }
            return sStoreName == null ? "" : sStoreName;
        }//GetStoreDisplayName()
        /// <summary>
        /// Sums the records across all folder maps. This includes Inbox senders and duplicate
        /// senders that are not indexed, so it is not the number of distinct index keys.
        /// </summary>
        public int ContactCount()
        {
            int nCount = 0;
            foreach (TFolder of in m_store.lstFolders)
            {
                nCount += of.mapItems.Count;
            }
            return nCount;
        }//ContactCount()
        #endregion
    }//class ContactBase
}//namespace DuplicateRemover
