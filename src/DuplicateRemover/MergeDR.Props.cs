using System;
using System.Collections;
using System.Collections.Generic;
using Redemption;

namespace DuplicateRemover
{
    /// <summary>DetectOnly never writes; Merge stops writing at the first conflict; MergeSkipConflicts writes all but the conflicting fields.</summary>
    internal enum EMergeItemsMode { DetectOnly, Merge, MergeSkipConflicts }

    /// <summary>mirDirty is used by the preview only ("something changed"; there mirOK means "unchanged").</summary>
    internal enum EMergeItemsResult { mirNone, mirOK, mirDirty, mirConflict, mirError }

    internal enum EStrCompEx { sceBinaryCompare, sceTextCompare, sceHttpUrlCompare }

    internal enum EContactType { ctEmptyContact, ctPersonalContact, ctCompanyContact }

    internal enum EContactPhoneProp
    {
        cppAssistant, cppBusiness, cppBusiness2, cppBusinessFax, cppCallback, cppCar, cppCompany, cppHome, cppHome2, cppHomeFax,
        cppISDN, cppMobile, cppOther, cppOtherFax, cppPager, cppPrimary, cppRadio, cppTelex, cppTTYTDD
    }

    internal enum EContactAddressProp { capINVALID = -1, capBusiness = 0, capHome = 1, capOther = 2 }

    /// <summary>
    /// One comparable property of an item type: key ("Contact.FirstName"), the Outlook property
    /// name, the MAPI tag where one exists (0 otherwise) and a reader over the Redemption item.
    /// "Contact.Any…" keys read all values of a group (string[]).
    /// </summary>
    internal class CCompareProperty
    {
        public readonly string Key;
        public readonly string Name;
        public readonly int PropTag;
        public readonly Type ValueType;
        private readonly Func<RDOMail, object> m_fnGet;

        public CCompareProperty(string sKey, string sName, int nPropTag, Type tValue, Func<RDOMail, object> fnGet)
        {
            Key = sKey; Name = sName; PropTag = nPropTag; ValueType = tValue; m_fnGet = fnGet;
        }

        public bool IsMultiValue { get { return ValueType == typeof(string[]); } }

        /// <summary>The value through the object model (string, DateTime, rdoGender or string[]).</summary>
        public object GetValue(RDOMail oItem) { return m_fnGet(oItem); }

        /// <summary>Non-empty values as trimmed strings (dates as yyyy-MM-dd); empty list when unset.</summary>
        public List<string> GetStrings(RDOMail oItem)
        {
            List<string> lst = new List<string>();
            if (MergeDR.IsEmptyProp(oItem, this)) return lst;
            object v = GetValue(oItem);
            if (v is string[]) { foreach (string s in (string[])v) if (!string.IsNullOrWhiteSpace(s)) lst.Add(s.Trim()); }
            else if (v is DateTime) lst.Add(((DateTime)v).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            else if (v is rdoGender) { if ((rdoGender)v != rdoGender.olUnspecified) lst.Add(v.ToString()); }
            else if (v != null && !string.IsNullOrWhiteSpace(v.ToString())) lst.Add(v.ToString().Trim());
            return lst;
        }

        public override string ToString() { return Key; }
    }

    /// <summary>The comparable properties of one item type, in catalogue order, looked up by key.</summary>
    internal class CCompareProperties : IEnumerable<CCompareProperty>
    {
        private readonly List<CCompareProperty> m_lst = new List<CCompareProperty>();
        private readonly Dictionary<string, CCompareProperty> m_map = new Dictionary<string, CCompareProperty>(StringComparer.OrdinalIgnoreCase);

        internal void Add(CCompareProperty o) { m_lst.Add(o); m_map[o.Key] = o; }

        /// <summary>null for an unknown key.</summary>
        public CCompareProperty this[string sKey]
        {
            get { CCompareProperty o; return (sKey != null && m_map.TryGetValue(sKey, out o)) ? o : null; }
        }
        public int Count { get { return m_lst.Count; } }
        public bool Contains(string sKey) { return sKey != null && m_map.ContainsKey(sKey); }

        public IEnumerator<CCompareProperty> GetEnumerator() { return m_lst.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_lst.GetEnumerator(); }
    }

    /// <summary>
    /// Property catalogue per item type. Contacts get the full contact set (the keys MergeDR reports
    /// as conflicts included); other types get Subject, Body and Categories.
    /// </summary>
    internal static class Props
    {
        private static readonly Dictionary<rdoItemType, CCompareProperties> m_cache = new Dictionary<rdoItemType, CCompareProperties>();

        /// <summary>bReload = build the catalogue again instead of returning the cached one.</summary>
        public static CCompareProperties GetProperties(rdoItemType nType, bool bReload)
        {
            lock (m_cache)
            {
                CCompareProperties o;
                if (!bReload && m_cache.TryGetValue(nType, out o)) return o;
                o = (nType == rdoItemType.olContactItem) ? BuildContact() : BuildItem();
                m_cache[nType] = o;
                return o;
            }
        }

        private static CCompareProperties BuildItem()
        {
            CCompareProperties o = new CCompareProperties();
            o.Add(new CCompareProperty("Item.Subject", "Subject", 0x0037001F, typeof(string), m => m.Subject));
            o.Add(new CCompareProperty("Item.Body", "Body", 0x1000001F, typeof(string), m => m.Body));
            o.Add(new CCompareProperty("Item.Categories", "Categories", 0, typeof(string), m => m.Categories));
            return o;
        }

        private static void S(CCompareProperties o, string sName, int nTag, Func<RDOContactItem, string> fn)
        {
            o.Add(new CCompareProperty("Contact." + sName, sName, nTag, typeof(string), m => fn((RDOContactItem)m)));
        }

        private static CCompareProperties BuildContact()
        {
            CCompareProperties o = new CCompareProperties();
            o.Add(new CCompareProperty("Contact.Type", "Type", 0, typeof(string), m => MergeDR.ContactType2Str(MergeDR.GetContactType((RDOContactItem)m))));
            S(o, "Title", 0x3A45001F, c => c.Title);
            S(o, "FirstName", 0x3A06001F, c => c.FirstName);
            S(o, "MiddleName", 0x3A44001F, c => c.MiddleName);
            S(o, "LastName", 0x3A11001F, c => c.LastName);
            S(o, "Suffix", 0x3A05001F, c => c.Suffix);
            S(o, "NickName", 0x3A4F001F, c => c.NickName);
            S(o, "FileAs", 0, c => c.FileAs);
            S(o, "CompanyName", 0x3A16001F, c => c.CompanyName);
            S(o, "Department", 0x3A18001F, c => c.Department);
            S(o, "OfficeLocation", 0x3A19001F, c => c.OfficeLocation);
            S(o, "JobTitle", 0x3A17001F, c => c.JobTitle);
            o.Add(new CCompareProperty("Contact.Birthday", "Birthday", 0x3A420040, typeof(DateTime), m => ((RDOContactItem)m).Birthday));
            o.Add(new CCompareProperty("Contact.Anniversary", "Anniversary", 0x3A410040, typeof(DateTime), m => ((RDOContactItem)m).Anniversary));
            o.Add(new CCompareProperty("Contact.Gender", "Gender", 0x3A4D0002, typeof(rdoGender), m => ((RDOContactItem)m).Gender));
            S(o, "IMAddress", 0, c => c.IMAddress);
            S(o, "CustomerID", 0x3A4A001F, c => c.CustomerID);
            S(o, "GovernmentIDNumber", 0x3A07001F, c => c.GovernmentIDNumber);
            S(o, "Email1Address", 0, c => c.Email1Address);
            S(o, "Email2Address", 0, c => c.Email2Address);
            S(o, "Email3Address", 0, c => c.Email3Address);
            o.Add(new CCompareProperty("Contact.AnyEmailAddress", "Email1Address;Email2Address;Email3Address", 0, typeof(string[]),
                m => { RDOContactItem c = (RDOContactItem)m; return new[] { c.Email1Address, c.Email2Address, c.Email3Address }; }));
            foreach (EContactPhoneProp n in Enum.GetValues(typeof(EContactPhoneProp)))
            {
                EContactPhoneProp nPhone = n;
                S(o, MergeDR.PhonePropName(nPhone), 0, c => MergeDR.MergePropContactPhones_Read(c, nPhone));
            }
            o.Add(new CCompareProperty("Contact.AnyPhone", "Phones", 0, typeof(string[]), m =>
            {
                List<string> l = new List<string>();
                foreach (EContactPhoneProp n in Enum.GetValues(typeof(EContactPhoneProp))) l.Add(MergeDR.MergePropContactPhones_Read((RDOContactItem)m, n));
                return l.ToArray();
            }));
            S(o, "BusinessAddress", 0, c => c.BusinessAddress);
            S(o, "HomeAddress", 0, c => c.HomeAddress);
            S(o, "OtherAddress", 0, c => c.OtherAddress);
            o.Add(new CCompareProperty("Contact.AnyAddress", "BusinessAddress;HomeAddress;OtherAddress", 0, typeof(string[]),
                m => { RDOContactItem c = (RDOContactItem)m; return new[] { c.BusinessAddress, c.HomeAddress, c.OtherAddress }; }));
            S(o, "BusinessHomePage", 0, c => c.BusinessHomePage);
            S(o, "PersonalHomePage", 0, c => c.PersonalHomePage);
            S(o, "Account", 0x3A00001F, c => c.get_Fields(0x3A00001F) as string);
            return o;
        }
    }

    internal static partial class MergeDR
    {
        /// <summary>Actions written to the merge log.</summary>
        internal enum EMergeLogAction { mlaSet, mlaReplace, mlaLeave, mlaMerge, mlaConflict }

        /// <summary>Field access shared by stored contacts and previews, so one helper serves both merges.</summary>
        private interface IContactProps
        {
            string ReadPhone(EContactPhoneProp nPhone);
            void WritePhone(EContactPhoneProp nPhone, string value);
            TContactAddress ReadAddress(EContactAddressProp nAddress);
            void WriteAddress(EContactAddressProp nAddress, TContactAddress value);
            TContactEmail ReadEmail(int iEmail);
            void WriteEmail(int iEmail, TContactEmail value);
            string Title { get; set; }
        }

        private partial class PreviewContactProps
        {
            void IContactProps.WriteAddress(EContactAddressProp nAddress, TContactAddress value)
            {
                // A new object: the preview target is a clone and must not share address objects with its source.
                PreviewContact.TAddress oA = new PreviewContact.TAddress {
                    City = value.sCity, Country = value.sCountry, PostalCode = value.sPostalCode, PostOfficeBox = value.sPostOfficeBox,
                    State = value.sState, Street = value.sStreet, FullAddress = IsEmptyString(value.sFullAddress) ? ComposeAddress(value) : value.sFullAddress };
                switch (nAddress) {
                    case EContactAddressProp.capBusiness: m_c.BusinessAddress = oA; break;
                    case EContactAddressProp.capHome: m_c.HomeAddress = oA; break;
                    case EContactAddressProp.capOther: m_c.OtherAddress = oA; break;
                    default: throw new Exception("Invalid EContactAddressProp(" + nAddress.ToString() + ")");
                }
            }

            TContactEmail IContactProps.ReadEmail(int iEmail)
            {
                TContactEmail oRet = new TContactEmail();
                string sAddr, sType, sName, sID;
                switch (iEmail) {
                    case 1: sAddr = m_c.Email1Address; sType = m_c.Email1AddressType; sName = m_c.Email1DisplayName; sID = m_c.Email1EntryID; break;
                    case 2: sAddr = m_c.Email2Address; sType = m_c.Email2AddressType; sName = m_c.Email2DisplayName; sID = m_c.Email2EntryID; break;
                    case 3: sAddr = m_c.Email3Address; sType = m_c.Email3AddressType; sName = m_c.Email3DisplayName; sID = m_c.Email3EntryID; break;
                    default: throw new Exception("Invalid EmailIndex(" + iEmail.ToString() + ")");
                }
                oRet.sEmailAddress = SafeString(sAddr);
                if (!IsEmptyString(oRet.sEmailAddress)) {
                    oRet.sEmailAddressType = SafeString(sType);
                    oRet.sEmailDisplayName = SafeString(sName);
                    oRet.sEmailEntryID = SafeString(sID);
                }
                return oRet;
            }

            void IContactProps.WriteEmail(int iEmail, TContactEmail v)
            {
                switch (iEmail) {
                    case 1: m_c.Email1EntryID = v.sEmailEntryID; m_c.Email1Address = v.sEmailAddress; m_c.Email1AddressType = v.sEmailAddressType; m_c.Email1DisplayName = ""; break;
                    case 2: m_c.Email2EntryID = v.sEmailEntryID; m_c.Email2Address = v.sEmailAddress; m_c.Email2AddressType = v.sEmailAddressType; m_c.Email2DisplayName = ""; break;
                    case 3: m_c.Email3EntryID = v.sEmailEntryID; m_c.Email3Address = v.sEmailAddress; m_c.Email3AddressType = v.sEmailAddressType; m_c.Email3DisplayName = ""; break;
                    default: throw new Exception("Invalid EmailIndex(" + iEmail.ToString() + ")");
                }
            }

            string IContactProps.Title
            {
                get { return m_c.Title; }
                set { m_c.Title = value; }
            }
        }

        /// <summary>
        /// Preview of merging Item2 into Item1 (both PreviewContact; Item1 is changed). Same result
        /// meaning as MergeSimilars: mirOK = changed, mirNone = nothing to do, mirError on failure.
        /// </summary>
        internal static EMergeItemsResult MergeSimilarsPreview(PreviewContact Item1, PreviewContact Item2, TSimilarContactsMergeOptions options)
        {
            try {
                Globals.Log.Assert(options != null, "MergeDR.MergeSimilarsPreview", "0");
                EMergeItemsResult n = MergeContactsPreview(Item1, Item2, EMergeItemsMode.MergeSkipConflicts, options);
                switch (n) {
                    case EMergeItemsResult.mirDirty: return EMergeItemsResult.mirOK;
                    case EMergeItemsResult.mirOK: return EMergeItemsResult.mirNone;
                    default: return n;
                }
            } catch (Exception e) {
                Globals.Log.Error("MergeDR.MergeSimilarsPreview", e);
                return EMergeItemsResult.mirError;
            }
        }

        /// <summary>
        /// Entry point of the duplicate removal: merges duplicate Item2 into Item1 (only Item1 is
        /// changed, in memory; the caller saves Item1 and deletes Item2).
        /// Contacts: mirOK = Item1 changed (save it, then delete Item2); mirNone = nothing to take over
        /// (delete Item2, no save); mirConflict = conflicts found (DetectOnly, or Merge stopped at the
        /// first conflict: do not save Item1 nor delete Item2), sConflicts = "Contact.X;Contact.Y";
        /// mirError = failure (leave both). With MergeSkipConflicts conflicts only fill sConflicts.
        /// Other item types: nothing is merged (mirNone, or mirOK in DetectOnly).
        /// </summary>
        internal static EMergeItemsResult MergeItems(RDOMail Item1, RDOMail Item2, EMergeItemsMode eMode, out string sConflicts)
        {
            EMergeItemsResult nResult = EMergeItemsResult.mirError;
            sConflicts = null;
            g_sLastMergeLog = "";
            m_nMergeLogLevel = JaldaRel.IO.Log.ELevel.Min;
            try {
                RDOContactItem c1 = Item1 as RDOContactItem, c2 = Item2 as RDOContactItem;
                if (c1 == null || c2 == null)
                    return (eMode == EMergeItemsMode.DetectOnly) ? EMergeItemsResult.mirOK : EMergeItemsResult.mirNone;
                int nDstCP = Item1.InternetCodepage, nSrcCP = Item2.InternetCodepage;
                Item1.InternetCodepage = 0; // as MergeSimilars: avoids exceptions on codepage conversion
                Item2.InternetCodepage = 0;
                try { nResult = MergeContacts(c1, c2, eMode, null, out sConflicts); }
                finally { Item1.InternetCodepage = nDstCP; Item2.InternetCodepage = nSrcCP; }
            } catch (Exception e) {
                Globals.Log.Error("MergeDR.MergeItems", e);
                nResult = EMergeItemsResult.mirError;
            }
            return nResult;
        }
    }
}
