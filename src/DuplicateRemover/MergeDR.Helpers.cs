/*
 * Helpers for merging two contact items, where Item1 (p1) is kept and receives data from Item2
 * (p2). They cover emptiness tests, normalizers for comparing titles, phones, e-mails, addresses,
 * URLs and lists, typed accessors for the numbered phone and address properties, and a merge log.
 * The phone, e-mail and address mergers first plan every write as a closure while detecting
 * conflicts; MergeApply then runs or drops that plan according to EMergeItemsMode. The other
 * mergers write to Item1 directly and return whether anything changed. Log lines collect in
 * g_sLastMergeLog for each merge begun by MergeLogStart, and are echoed to Globals.Log by level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Redemption;

namespace DuplicateRemover
{
    internal static partial class MergeDR
    {
        #region Strings and classification
        private static bool IsEmptyString(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        private static string SafeString(string s)
        {
            return s ?? "";
        }

        /// <summary>Null-safe, trimmed, culture-aware compare; 0 = equal.</summary>
        private static int StrComp(string s1, string s2, bool bIgnoreCase)
        {
            // Null is taken as empty and both sides are trimmed, so null, "" and "  " all compare
            // equal.
            return string.Compare(SafeString(s1).Trim(), SafeString(s2).Trim(), bIgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
        }

        /// <summary>True if removing one character from the longer string gives the shorter one (ignoring case).</summary>
        internal static bool StrOneMissChar(string s1, string s2)
        {
            // Nulls are taken as empty before the lengths are compared.
            s1 = SafeString(s1); s2 = SafeString(s2);
            string sLong = s1.Length >= s2.Length ? s1 : s2, sShort = s1.Length >= s2.Length ? s2 : s1;
            // Only strings whose lengths differ by exactly one can match, and an empty shorter
            // string never does. For example, "Jon" and "John": removing index 2 of "John" gives
            // "Jon", so the result is true.
            if (sShort.Length == 0 || sLong.Length != sShort.Length + 1) return false;
            // Tries removing each position in turn, so the work grows with the square of the
            // length.
            for (int i = 0; i < sLong.Length; i++)
                if (string.Compare(sLong.Remove(i, 1), sShort, StringComparison.CurrentCultureIgnoreCase) == 0) return true;
            return false;
        }

        internal static EContactType GetContactType(string sFirstName, string sLastName, string sCompanyName)
        {
            // Any first or last name makes the contact personal, even when a company is also set;
            // a company alone makes it a company contact; nothing makes it empty.
            if (!IsEmptyString(sFirstName) || !IsEmptyString(sLastName)) return EContactType.ctPersonalContact;
            if (!IsEmptyString(sCompanyName)) return EContactType.ctCompanyContact;
            return EContactType.ctEmptyContact;
        }

        internal static EContactType GetContactType(RDOContactItem oContact)
        {
            return GetContactType(oContact.FirstName, oContact.LastName, oContact.CompanyName);
        }

        internal static string ContactType2Str(EContactType n)
        {
            switch (n) {
                case EContactType.ctPersonalContact: return "Personal";
                case EContactType.ctCompanyContact: return "Company";
                default: return "Empty";
            }
        }

        /// <summary>
        /// Values outside the three named ones print as their enum name.
        /// </summary>
        private static string Gender2Str(rdoGender n)
        {
            switch (n) {
                case rdoGender.olFemale: return "Female";
                case rdoGender.olMale: return "Male";
                case rdoGender.olUnspecified: return "Unspecified";
                default: return n.ToString();
            }
        }

        /// <summary>Takes the item's Sensitivity value (an int or an enum) boxed.</summary>
        private static string Sensitivity2Str(object n)
        {
            // Convert.ToInt32 takes either a boxed enum or an int; other values print unchanged.
            switch (Convert.ToInt32(n)) {
                case 0: return "Normal";
                case 1: return "Personal";
                case 2: return "Private";
                case 3: return "Confidential";
                default: return Convert.ToString(n);
            }
        }

        /// <summary>
        /// True when the property is not set: read through its MAPI tag (the accessor of a date gives
        /// a dummy value when unset), or through the object model when the tag is unknown or unreadable.
        /// </summary>
        internal static bool IsEmptyMapiProp(RDOMail oItem, CCompareProperty oProp)
        {
            // A PropTag of 0 means there is no tag, so only the accessor is read.
            if (oProp.PropTag != 0) {
                object vTag = null;
                // A tag read that throws counts as unset instead of failing the test.
                try { vTag = oItem.get_Fields(oProp.PropTag); } catch { }
                if (!IsEmptyValue(vTag)) return false;
            }
            // Unset tag (or none): the accessor decides, its placeholder dates counting as empty.
            return IsEmptyValue(oProp.GetValue(oItem));
        }

        private static bool IsEmptyValue(object v)
        {
            // Blank strings, placeholder dates, string arrays whose items are all blank, and
            // unspecified gender count as empty. Any other type never does, so a 0 or false counts
            // as set.
            if (v == null || v is DBNull) return true;
            if (v is string) return IsEmptyString((string)v);
            if (v is DateTime) return IsNoneDate((DateTime)v);
            if (v is string[]) { foreach (string s in (string[])v) if (!IsEmptyString(s)) return false; return true; }
            if (v is rdoGender) return (rdoGender)v == rdoGender.olUnspecified;
            return false;
        }

        /// <summary>
        /// The same test as IsEmptyMapiProp under a second name.
        /// </summary>
        internal static bool IsEmptyProp(RDOMail oItem, CCompareProperty oProp) { return IsEmptyMapiProp(oItem, oProp); }

        private static bool IsNoneDate(DateTime dt)
        {
            // For the 4501 case only the date part is checked, so any time on that day counts as
            // unset.
            return dt == DateTime.MinValue || dt.Year <= 1601 || (dt.Year == 4501 && dt.Month == 1 && dt.Day == 1);
        }

        internal static string PhonePropName(EContactPhoneProp n)
        {
            switch (n) {
                case EContactPhoneProp.cppAssistant: return "AssistantTelephoneNumber";
                case EContactPhoneProp.cppBusiness: return "BusinessTelephoneNumber";
                case EContactPhoneProp.cppBusiness2: return "Business2TelephoneNumber";
                case EContactPhoneProp.cppBusinessFax: return "BusinessFaxNumber";
                case EContactPhoneProp.cppCallback: return "CallbackTelephoneNumber";
                case EContactPhoneProp.cppCar: return "CarTelephoneNumber";
                case EContactPhoneProp.cppCompany: return "CompanyMainTelephoneNumber";
                case EContactPhoneProp.cppHome: return "HomeTelephoneNumber";
                case EContactPhoneProp.cppHome2: return "Home2TelephoneNumber";
                case EContactPhoneProp.cppHomeFax: return "HomeFaxNumber";
                case EContactPhoneProp.cppISDN: return "ISDNNumber";
                case EContactPhoneProp.cppMobile: return "MobileTelephoneNumber";
                case EContactPhoneProp.cppOther: return "OtherTelephoneNumber";
                case EContactPhoneProp.cppOtherFax: return "OtherFaxNumber";
                case EContactPhoneProp.cppPager: return "PagerNumber";
                case EContactPhoneProp.cppPrimary: return "PrimaryTelephoneNumber";
                case EContactPhoneProp.cppRadio: return "RadioTelephoneNumber";
                case EContactPhoneProp.cppTelex: return "TelexNumber";
                case EContactPhoneProp.cppTTYTDD: return "TTYTDDTelephoneNumber";
                // Throws for any value that is not one of the listed slots.
                default: throw new Exception("Invalid Phone(" + n.ToString() + ")");
            }
        }
        #endregion

        #region Merge log
        /// <summary>
        /// A null shows as &lt;null&gt;, which keeps it apart from an empty string ''.
        /// </summary>
        private static string LogVal(object o)
        {
            if (o == null) return "<null>";
            // Invariant formatting keeps log lines the same across user locales. Line breaks are
            // flattened so that each entry stays on one line; for example, the lines "a" and "b"
            // log as 'a / b'.
            if (o is DateTime) return "'" + ((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            return "'" + Convert.ToString(o, CultureInfo.InvariantCulture).Replace("\r\n", " / ").Replace("\n", " / ") + "'";
        }

        /// <summary>Adds the line to g_sLastMergeLog and writes it to Globals.Log when the configured level reaches m_nMergeLogLevel.</summary>
        private static void MergeLogLine(string sLine)
        {
            // Logging swallows every exception, so it can never break a merge.
            try {
                // The line is always kept in the last-merge text, even when the configured level
                // does not write it to the log.
                g_sLastMergeLog = (g_sLastMergeLog ?? "") + sLine + Environment.NewLine;
                // Without options, the level counts as Min.
                JaldaRel.IO.Log.ELevel nCfg = (Globals.Options != null) ? Globals.Options.LogLevel : JaldaRel.IO.Log.ELevel.Min;
                // The line is written only when the configured level is not None and is at least
                // m_nMergeLogLevel, by the ordering of the ELevel values.
                if (nCfg == JaldaRel.IO.Log.ELevel.None || nCfg < m_nMergeLogLevel) return;
                // The merge log's own level picks the method: Full uses Info3, Average uses Info2,
                // and anything else uses Info.
                switch (m_nMergeLogLevel) {
                    case JaldaRel.IO.Log.ELevel.Full: Globals.Log.Info3("MergeDR", sLine); break;
                    case JaldaRel.IO.Log.ELevel.Average: Globals.Log.Info2("MergeDR", sLine); break;
                    default: Globals.Log.Info("MergeDR", sLine); break;
                }
            } catch { }
        }

        private static void MergeLogStart(RDOMail Item1, RDOMail Item2, EMergeItemsMode eMode)
        {
            try {
                // Starting a merge clears the text left from the previous one.
                g_sLastMergeLog = "";
                MergeLogLine(string.Format("Merge start ({0}): into {1} {2} from {3} {4}", eMode, LogVal(Item1.EntryID), LogVal(Item1.Subject), LogVal(Item2.EntryID), LogVal(Item2.Subject)));
            } catch { }
        }

        private static void MergeLogStart(PreviewContact Item1, PreviewContact Item2, EMergeItemsMode eMode)
        {
            try {
                g_sLastMergeLog = "";
                MergeLogLine(string.Format("Merge preview start ({0}): into {1} {2}/{3}/{4} from {5} {6}/{7}/{8}", eMode,
                    LogVal(Item1.EntryID), LogVal(Item1.FirstName), LogVal(Item1.LastName), LogVal(Item1.CompanyName),
                    LogVal(Item2.EntryID), LogVal(Item2.FirstName), LogVal(Item2.LastName), LogVal(Item2.CompanyName)));
            } catch { }
        }

        private static void MergeLogAction(string sStep, EMergeLogAction nAction, object oValue1 = null, object oValue2 = null, object oResult = null, string sComment = null)
        {
            try {
                string s;
                switch (nAction) {
                    case EMergeLogAction.mlaSet: s = "Set " + LogVal(oValue1); break;
                    case EMergeLogAction.mlaReplace: s = "Replace " + LogVal(oValue1) + " -> " + LogVal(oValue2); break;
                    case EMergeLogAction.mlaLeave: s = "Leave " + LogVal(oValue1) + " (duplicate " + LogVal(oValue2) + ")"; break;
                    case EMergeLogAction.mlaMerge: s = "Merge " + LogVal(oValue1) + " + " + LogVal(oValue2) + " = " + LogVal(oResult); break;
                    case EMergeLogAction.mlaConflict: s = "Conflict " + LogVal(oValue1) + " <> " + LogVal(oValue2); break;
                    default: s = nAction.ToString(); break;
                }
                // A Set with no value logs just "Set".
                if (nAction == EMergeLogAction.mlaSet && oValue1 == null) s = "Set";
                // Action lines are indented two spaces under the start line, and a comment follows
                // after " // ".
                MergeLogLine("  " + sStep + ": " + s + (string.IsNullOrEmpty(sComment) ? "" : " // " + sComment));
            } catch { }
        }

        private static void MergeLogComments(string sComment)
        {
            MergeLogLine("  // " + sComment);
        }

        private static void MergeLogEnd(EMergeItemsMode eMode, EMergeItemsResult nResult)
        {
            MergeLogLine(string.Format("Merge end ({0}): {1}", eMode, nResult));
        }
        #endregion

        #region Mode rules of the EMergeItemsResult helpers
        /// <summary>
        /// Applies the planned writes by the mode: DetectOnly writes nothing; Merge writes only
        /// without conflict; MergeSkipConflicts writes all. mirOK if anything was written.
        /// </summary>
        private static EMergeItemsResult MergeApply(EMergeItemsMode eMode, bool bConflict, List<Action> lstWrites)
        {
            // DetectOnly, or Merge with a conflict, runs no writes and reports only mirConflict or
            // mirNone.
            if (eMode == EMergeItemsMode.DetectOnly || (eMode == EMergeItemsMode.Merge && bConflict))
                return bConflict ? EMergeItemsResult.mirConflict : EMergeItemsResult.mirNone;
            // Writes run in planned order. For example, MergeSkipConflicts with one conflict and
            // two planned writes runs both and returns mirOK, so the conflict shows only in the
            // log.
            foreach (Action a in lstWrites) a();
            if (lstWrites.Count > 0) return EMergeItemsResult.mirOK;
            // With nothing to write, a conflict is still reported.
            return bConflict ? EMergeItemsResult.mirConflict : EMergeItemsResult.mirNone;
        }
        #endregion

        #region Title, phones, e-mails, addresses
        private static string NormTitle(string s)
        {
            // For example, " Dr. " and "dr" both give "dr", so they count as the same title.
            return SafeString(s).Trim().TrimEnd('.').Trim().ToLower(CultureInfo.CurrentCulture);
        }

        private static EMergeItemsResult MergePropContactTitle(IContactProps p1, IContactProps p2, bool bDetectOnly)
        {
            string t1 = p1.Title, t2 = p2.Title;
            // An empty p2 title has nothing to give.
            if (IsEmptyString(t2)) return EMergeItemsResult.mirNone;
            if (IsEmptyString(t1)) {
                // In DetectOnly a fill-in is reported as mirNone, since it is not a conflict.
                if (bDetectOnly) return EMergeItemsResult.mirNone;
                MergeLogAction("Title", EMergeLogAction.mlaSet, t2);
                p1.Title = t2;
                return EMergeItemsResult.mirOK;
            }
            // Titles that differ are never overwritten, only logged and reported as a conflict.
            if (NormTitle(t1) == NormTitle(t2)) return EMergeItemsResult.mirNone;
            MergeLogAction("Title", EMergeLogAction.mlaConflict, t1, t2);
            return EMergeItemsResult.mirConflict;
        }

        /// <summary>Digits and letters only, plus a leading '+'.</summary>
        private static string NormPhone(string s)
        {
            s = SafeString(s).Trim();
            StringBuilder sb = new StringBuilder();
            // For example, "+1 (555) 010-20" gives "+155501020", and letters are kept in lower
            // case. If nothing is left, the trimmed lower-case input is used, so values made only
            // of punctuation still compare.
            if (s.StartsWith("+")) sb.Append('+');
            foreach (char ch in s) if (char.IsLetterOrDigit(ch)) sb.Append(char.ToLowerInvariant(ch));
            return sb.Length > 0 ? sb.ToString() : s.ToLowerInvariant();
        }

        private static EMergeItemsResult MergePropContactPhones(IContactProps p1, IContactProps p2, EMergeItemsMode eMode)
        {
            // Visits every value of EContactPhoneProp in enum order.
            EContactPhoneProp[] aSlots = (EContactPhoneProp[])Enum.GetValues(typeof(EContactPhoneProp));
            Dictionary<EContactPhoneProp, string> v1 = new Dictionary<EContactPhoneProp, string>(), v2 = new Dictionary<EContactPhoneProp, string>();
            // set1 holds the normalized numbers already in p1, in any slot, so a number that p2
            // keeps in another slot is not copied a second time.
            HashSet<string> set1 = new HashSet<string>();
            foreach (EContactPhoneProp n in aSlots) {
                v1[n] = p1.ReadPhone(n); v2[n] = p2.ReadPhone(n);
                if (!IsEmptyString(v1[n])) set1.Add(NormPhone(v1[n]));
            }
            List<Action> lstWrites = new List<Action>();
            bool bConflict = false;
            foreach (EContactPhoneProp n in aSlots) {
                string s2 = v2[n];
                if (IsEmptyString(s2) || set1.Contains(NormPhone(s2))) continue;
                EContactPhoneProp nTo = n;
                // When p1's slot is taken, only Business and Home may overflow into their "2"
                // slot; any other clash is a conflict.
                if (!IsEmptyString(v1[n])) {
                    // A second business/home number goes to the free "2" slot when the duplicate leaves that slot empty.
                    EContactPhoneProp n2 = (n == EContactPhoneProp.cppBusiness) ? EContactPhoneProp.cppBusiness2 : (n == EContactPhoneProp.cppHome) ? EContactPhoneProp.cppHome2 : n;
                    // The "2" slot must also be empty in p2, whose own value for that slot is
                    // handled later in the loop and would otherwise collide.
                    if (n2 != n && IsEmptyString(v1[n2]) && IsEmptyString(v2[n2])) nTo = n2;
                    else {
                        // Substring(3) drops the "cpp" prefix; for example, cppMobile logs as
                        // "Phone:Mobile".
                        MergeLogAction("Phone:" + n.ToString().Substring(3), EMergeLogAction.mlaConflict, v1[n], s2);
                        bConflict = true;
                        continue;
                    }
                }
                // Updating v1 and set1 at once lets later steps see the planned value: the slot
                // counts as taken, and the same number in another p2 slot is skipped.
                v1[nTo] = s2;
                set1.Add(NormPhone(s2));
                // nTo and s2 are declared inside the loop, so each closure keeps its own slot and
                // number; the log line is written only when MergeApply runs the write.
                lstWrites.Add(() => { MergeLogAction("Phone:" + nTo.ToString().Substring(3), EMergeLogAction.mlaSet, s2); p1.WritePhone(nTo, s2); });
            }
            return MergeApply(eMode, bConflict, lstWrites);
        }

        private static EMergeItemsResult MergePropContactEmails(IContactProps p1, IContactProps p2, EMergeItemsMode eMode)
        {
            // The arrays use indexes 1 to 3 to match the e-mail slot numbers; index 0 is unused.
            TContactEmail[] e1 = new TContactEmail[4], e2 = new TContactEmail[4];
            for (int i = 1; i <= 3; i++) { e1[i] = p1.ReadEmail(i); e2[i] = p2.ReadEmail(i); }
            List<Action> lstWrites = new List<Action>();
            bool bConflict = false;
            for (int i = 1; i <= 3; i++) {
                TContactEmail o2 = e2[i];
                if (IsEmptyString(o2.sEmailAddress)) continue;
                bool bFound = false;
                // Addresses are compared trimmed and ordinally, ignoring case, against all three
                // p1 slots.
                for (int j = 1; j <= 3; j++)
                    if (!IsEmptyString(e1[j].sEmailAddress) && string.Compare(e1[j].sEmailAddress.Trim(), o2.sEmailAddress.Trim(), StringComparison.OrdinalIgnoreCase) == 0) bFound = true;
                // An address that p1 already has is marked as merged at once; a copied one is
                // marked only when its write runs.
                if (bFound) { o2._bMerged = true; continue; }
                // Prefers the same slot number, otherwise the first free slot. For example, if p1
                // has only Email1 and p2's Email1 differs, p2's address goes to slot 2.
                int iTo = IsEmptyString(e1[i].sEmailAddress) ? i : 0;
                for (int j = 1; j <= 3 && iTo == 0; j++) if (IsEmptyString(e1[j].sEmailAddress)) iTo = j;
                // With all three p1 slots full, this is a conflict, logged with all of p1's
                // addresses.
                if (iTo == 0) {
                    MergeLogAction("Email" + i, EMergeLogAction.mlaConflict, e1[1].sEmailAddress + "; " + e1[2].sEmailAddress + "; " + e1[3].sEmailAddress, o2.sEmailAddress);
                    bConflict = true;
                    continue;
                }
                // Filling the planned slot now makes the next p2 address look for another free
                // slot.
                e1[iTo] = o2;
                // Copied to a local so that the closure captures this iteration's slot.
                int iSlot = iTo;
                lstWrites.Add(() => { MergeLogAction("Email" + iSlot, EMergeLogAction.mlaSet, o2.sEmailAddress); p1.WriteEmail(iSlot, o2); o2._bMerged = true; });
            }
            return MergeApply(eMode, bConflict, lstWrites);
        }

        private static bool IsEmptyAddress(TContactAddress a)
        {
            return IsEmptyString(a.sStreet) && IsEmptyString(a.sCity) && IsEmptyString(a.sState) && IsEmptyString(a.sPostalCode)
                && IsEmptyString(a.sCountry) && IsEmptyString(a.sPostOfficeBox) && IsEmptyString(a.sFullAddress);
        }

        /// <summary>
        /// Unlike IsEmptyAddress, this ignores the full-address text, so an address given only as
        /// full text has no parts.
        /// </summary>
        private static bool HasAddressParts(TContactAddress a)
        {
            return !(IsEmptyString(a.sStreet) && IsEmptyString(a.sCity) && IsEmptyString(a.sState) && IsEmptyString(a.sPostalCode)
                && IsEmptyString(a.sCountry) && IsEmptyString(a.sPostOfficeBox));
        }

        /// <summary>Full address text from the parts: street, PO box, "city state postal", country (one per line).</summary>
        private static string ComposeAddress(TContactAddress a)
        {
            List<string> l = new List<string>();
            if (!IsEmptyString(a.sStreet)) l.Add(a.sStreet.Trim());
            if (!IsEmptyString(a.sPostOfficeBox)) l.Add(a.sPostOfficeBox.Trim());
            // Null parts join as empty. For example, city "Springfield", no state and postal
            // "12345" give "Springfield  12345", and the loop below cuts the double space.
            string sCity = string.Join(" ", new[] { a.sCity, a.sState, a.sPostalCode }).Trim();
            while (sCity.Contains("  ")) sCity = sCity.Replace("  ", " ");
            if (sCity.Length > 0) l.Add(sCity);
            if (!IsEmptyString(a.sCountry)) l.Add(a.sCountry.Trim());
            // The lines are joined with CR LF.
            return string.Join("\r\n", l.ToArray());
        }

        private static string AddressText(TContactAddress a)
        {
            return IsEmptyString(a.sFullAddress) ? ComposeAddress(a) : a.sFullAddress;
        }

        private static bool EqualAddress(TContactAddress a1, TContactAddress a2)
        {
            // When both addresses have parts, every part must match, trimmed and ignoring case; a
            // missing part equals an empty one.
            if (HasAddressParts(a1) && HasAddressParts(a2))
                return StrComp(a1.sStreet, a2.sStreet, true) == 0 && StrComp(a1.sCity, a2.sCity, true) == 0 && StrComp(a1.sState, a2.sState, true) == 0
                    && StrComp(a1.sPostalCode, a2.sPostalCode, true) == 0 && StrComp(a1.sCountry, a2.sCountry, true) == 0 && StrComp(a1.sPostOfficeBox, a2.sPostOfficeBox, true) == 0;
            // Otherwise the full texts, or texts composed from the parts, are compared after every
            // run of whitespace, line breaks included, is collapsed to one space.
            Func<string, string> fnCollapse = s => string.Join(" ", SafeString(s).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            return string.Compare(fnCollapse(AddressText(a1)), fnCollapse(AddressText(a2)), StringComparison.CurrentCultureIgnoreCase) == 0;
        }

        private static EMergeItemsResult MergePropContactAddresses(IContactProps p1, IContactProps p2, EMergeItemsMode eMode)
        {
            // The arrays are indexed by the enum value, so Business, Home and Other must lie in
            // 0..2.
            EContactAddressProp[] aSlots = { EContactAddressProp.capBusiness, EContactAddressProp.capHome, EContactAddressProp.capOther };
            TContactAddress[] a1 = new TContactAddress[3], a2 = new TContactAddress[3];
            foreach (EContactAddressProp n in aSlots) {
                // _bDirty marks the slots the plan changed, and p1's slots start clean.
                a1[(int)n] = p1.ReadAddress(n); a1[(int)n]._nSrcProp = n; a1[(int)n]._bDirty = false;
                a2[(int)n] = p2.ReadAddress(n); a2[(int)n]._nSrcProp = n;
            }
            bool bConflict = false;
            foreach (EContactAddressProp n in aSlots) {
                TContactAddress o2 = a2[(int)n];
                if (IsEmptyAddress(o2)) continue;
                bool bFound = false;
                // Compared with every p1 slot, including slots filled earlier in this loop, so an
                // address is never added twice.
                foreach (TContactAddress o1 in a1) if (!IsEmptyAddress(o1) && EqualAddress(o1, o2)) bFound = true;
                if (bFound) continue;
                // Same slot if free, else the free "Other" slot.
                EContactAddressProp nTo = IsEmptyAddress(a1[(int)n]) ? n
                    : IsEmptyAddress(a1[(int)EContactAddressProp.capOther]) ? EContactAddressProp.capOther : EContactAddressProp.capINVALID;
                // No slot was free. For example, p2's Home differs from p1's filled Home while
                // p1's Other is filled as well.
                if (nTo == EContactAddressProp.capINVALID) {
                    MergeLogAction("Address:" + n.ToString().Substring(3), EMergeLogAction.mlaConflict, AddressText(a1[(int)n]), AddressText(o2));
                    bConflict = true;
                    continue;
                }
                // A new object is stored, so marking it dirty leaves p2's address untouched.
                TContactAddress oNew = new TContactAddress(o2);
                oNew._bDirty = true;
                a1[(int)nTo] = oNew;
            }
            List<Action> lstWrites = new List<Action>();
            // Writes are planned only after every move, with one write for each dirty slot.
            foreach (EContactAddressProp n in aSlots) {
                TContactAddress o = a1[(int)n];
                EContactAddressProp nSlot = n;
                if (o._bDirty) lstWrites.Add(() => { MergeLogAction("Address:" + nSlot.ToString().Substring(3), EMergeLogAction.mlaSet, AddressText(o)); p1.WriteAddress(nSlot, o); });
            }
            return MergeApply(eMode, bConflict, lstWrites);
        }
        #endregion

        #region RDO accessors
        /// <summary>
        /// Maps each slot to its named contact property, the same mapping as PhonePropName; unknown
        /// slots throw.
        /// </summary>
        internal static string MergePropContactPhones_Read(RDOContactItem c, EContactPhoneProp n)
        {
            switch (n) {
                case EContactPhoneProp.cppAssistant: return c.AssistantTelephoneNumber;
                case EContactPhoneProp.cppBusiness: return c.BusinessTelephoneNumber;
                case EContactPhoneProp.cppBusiness2: return c.Business2TelephoneNumber;
                case EContactPhoneProp.cppBusinessFax: return c.BusinessFaxNumber;
                case EContactPhoneProp.cppCallback: return c.CallbackTelephoneNumber;
                case EContactPhoneProp.cppCar: return c.CarTelephoneNumber;
                case EContactPhoneProp.cppCompany: return c.CompanyMainTelephoneNumber;
                case EContactPhoneProp.cppHome: return c.HomeTelephoneNumber;
                case EContactPhoneProp.cppHome2: return c.Home2TelephoneNumber;
                case EContactPhoneProp.cppHomeFax: return c.HomeFaxNumber;
                case EContactPhoneProp.cppISDN: return c.ISDNNumber;
                case EContactPhoneProp.cppMobile: return c.MobileTelephoneNumber;
                case EContactPhoneProp.cppOther: return c.OtherTelephoneNumber;
                case EContactPhoneProp.cppOtherFax: return c.OtherFaxNumber;
                case EContactPhoneProp.cppPager: return c.PagerNumber;
                case EContactPhoneProp.cppPrimary: return c.PrimaryTelephoneNumber;
                case EContactPhoneProp.cppRadio: return c.RadioTelephoneNumber;
                case EContactPhoneProp.cppTelex: return c.TelexNumber;
                case EContactPhoneProp.cppTTYTDD: return c.TTYTDDTelephoneNumber;
                default: throw new Exception("Invalid Phone(" + n.ToString() + ")");
            }
        }

        private static void MergePropContactPhones_Write(RDOContactItem c, EContactPhoneProp n, string v)
        {
            switch (n) {
                case EContactPhoneProp.cppAssistant: c.AssistantTelephoneNumber = v; break;
                case EContactPhoneProp.cppBusiness: c.BusinessTelephoneNumber = v; break;
                case EContactPhoneProp.cppBusiness2: c.Business2TelephoneNumber = v; break;
                case EContactPhoneProp.cppBusinessFax: c.BusinessFaxNumber = v; break;
                case EContactPhoneProp.cppCallback: c.CallbackTelephoneNumber = v; break;
                case EContactPhoneProp.cppCar: c.CarTelephoneNumber = v; break;
                case EContactPhoneProp.cppCompany: c.CompanyMainTelephoneNumber = v; break;
                case EContactPhoneProp.cppHome: c.HomeTelephoneNumber = v; break;
                case EContactPhoneProp.cppHome2: c.Home2TelephoneNumber = v; break;
                case EContactPhoneProp.cppHomeFax: c.HomeFaxNumber = v; break;
                case EContactPhoneProp.cppISDN: c.ISDNNumber = v; break;
                case EContactPhoneProp.cppMobile: c.MobileTelephoneNumber = v; break;
                case EContactPhoneProp.cppOther: c.OtherTelephoneNumber = v; break;
                case EContactPhoneProp.cppOtherFax: c.OtherFaxNumber = v; break;
                case EContactPhoneProp.cppPager: c.PagerNumber = v; break;
                case EContactPhoneProp.cppPrimary: c.PrimaryTelephoneNumber = v; break;
                case EContactPhoneProp.cppRadio: c.RadioTelephoneNumber = v; break;
                case EContactPhoneProp.cppTelex: c.TelexNumber = v; break;
                case EContactPhoneProp.cppTTYTDD: c.TTYTDDTelephoneNumber = v; break;
                default: throw new Exception("Invalid Phone(" + n.ToString() + ")");
            }
        }

        /// <summary>
        /// Fills o from the slot's seven properties, records the source slot and marks it clean.
        /// </summary>
        private static void MergePropContactAddresses_Read(RDOContactItem c, EContactAddressProp n, TContactAddress o)
        {
            switch (n) {
                case EContactAddressProp.capBusiness:
                    o.sStreet = c.BusinessAddressStreet; o.sCity = c.BusinessAddressCity; o.sState = c.BusinessAddressState; o.sPostalCode = c.BusinessAddressPostalCode;
                    o.sCountry = c.BusinessAddressCountry; o.sPostOfficeBox = c.BusinessAddressPostOfficeBox; o.sFullAddress = c.BusinessAddress; break;
                case EContactAddressProp.capHome:
                    o.sStreet = c.HomeAddressStreet; o.sCity = c.HomeAddressCity; o.sState = c.HomeAddressState; o.sPostalCode = c.HomeAddressPostalCode;
                    o.sCountry = c.HomeAddressCountry; o.sPostOfficeBox = c.HomeAddressPostOfficeBox; o.sFullAddress = c.HomeAddress; break;
                case EContactAddressProp.capOther:
                    o.sStreet = c.OtherAddressStreet; o.sCity = c.OtherAddressCity; o.sState = c.OtherAddressState; o.sPostalCode = c.OtherAddressPostalCode;
                    o.sCountry = c.OtherAddressCountry; o.sPostOfficeBox = c.OtherAddressPostOfficeBox; o.sFullAddress = c.OtherAddress; break;
                default: throw new Exception("Invalid EContactAddressProp(" + n.ToString() + ")");
            }
            o._nSrcProp = n;
            o._bDirty = false;
        }

        /// <summary>Parts and full text are separate properties in MAPI; the full text is composed from the parts when empty.</summary>
        private static void MergePropContactAddresses_Write(RDOContactItem c, EContactAddressProp n, TContactAddress o, bool bWriteParts, bool bWriteFullAddress)
        {
            // The full text is computed once: the stored full address, or one composed from the
            // parts when that is blank.
            string sFull = AddressText(o);
            switch (n) {
                case EContactAddressProp.capBusiness:
                    // The parts and the full text are written independently, as the two flags
                    // choose.
                    if (bWriteParts) {
                        c.BusinessAddressStreet = o.sStreet; c.BusinessAddressCity = o.sCity; c.BusinessAddressState = o.sState; c.BusinessAddressPostalCode = o.sPostalCode;
                        c.BusinessAddressCountry = o.sCountry; c.BusinessAddressPostOfficeBox = o.sPostOfficeBox;
                    }
                    if (bWriteFullAddress) c.BusinessAddress = sFull;
                    break;
                case EContactAddressProp.capHome:
                    if (bWriteParts) {
                        c.HomeAddressStreet = o.sStreet; c.HomeAddressCity = o.sCity; c.HomeAddressState = o.sState; c.HomeAddressPostalCode = o.sPostalCode;
                        c.HomeAddressCountry = o.sCountry; c.HomeAddressPostOfficeBox = o.sPostOfficeBox;
                    }
                    if (bWriteFullAddress) c.HomeAddress = sFull;
                    break;
                case EContactAddressProp.capOther:
                    if (bWriteParts) {
                        c.OtherAddressStreet = o.sStreet; c.OtherAddressCity = o.sCity; c.OtherAddressState = o.sState; c.OtherAddressPostalCode = o.sPostalCode;
                        c.OtherAddressCountry = o.sCountry; c.OtherAddressPostOfficeBox = o.sPostOfficeBox;
                    }
                    if (bWriteFullAddress) c.OtherAddress = sFull;
                    break;
                default: throw new Exception("Invalid EContactAddressProp(" + n.ToString() + ")");
            }
        }
        #endregion

        #region Dates and lists
        private static bool IsNoYear(DateTime dt) { return dt.Year == 1604 || dt.Year <= 1601; }

        /// <summary>
        /// Both dates set and different. mirNone: same day (time-of-day or time-zone shift) or Item1
        /// already has the year; mirOK: Item1 had a "no year" date, dtValue1 takes Item2's year;
        /// mirConflict otherwise.
        /// </summary>
        private static EMergeItemsResult MergePropBirthdayOrAnniversary(ref DateTime dtValue1, DateTime dtValue2)
        {
            // Dates less than 24 h apart count as the same day. For example, 23:00 on one day and
            // 01:00 on the next are 2 h apart and give mirNone.
            if (dtValue1.Date == dtValue2.Date || Math.Abs((dtValue1 - dtValue2).TotalHours) < 24) return EMergeItemsResult.mirNone;
            // For the same month and day where one side has no year: Item1 is kept if it has a
            // year or if both lack one. Otherwise Item1 takes Item2's year; for example,
            // 1604-03-07 and 1985-03-07 give 1985-03-07, keeping Item1's time and Kind.
            if (dtValue1.Month == dtValue2.Month && dtValue1.Day == dtValue2.Day && (IsNoYear(dtValue1) || IsNoYear(dtValue2))) {
                if (!IsNoYear(dtValue1)) return EMergeItemsResult.mirNone;
                if (IsNoYear(dtValue2)) return EMergeItemsResult.mirNone;
                dtValue1 = new DateTime(dtValue2.Year, dtValue1.Month, dtValue1.Day, dtValue1.Hour, dtValue1.Minute, dtValue1.Second, dtValue1.Kind);
                return EMergeItemsResult.mirOK;
            }
            return EMergeItemsResult.mirConflict;
        }

        private static string NormUrl(string s)
        {
            s = SafeString(s).Trim().ToLowerInvariant();
            if (s.StartsWith("http://")) s = s.Substring(7);
            else if (s.StartsWith("https://")) s = s.Substring(8);
            if (s.StartsWith("www.")) s = s.Substring(4);
            return s.TrimEnd('/');
        }

        private static bool StrListItemEquals(string a, string b, EStrCompEx nCompare, bool bCaseSensitive)
        {
            if (nCompare == EStrCompEx.sceHttpUrlCompare) return NormUrl(a) == NormUrl(b);
            // A binary compare or the case flag gives a case-sensitive culture compare; otherwise
            // case is ignored.
            StringComparison nCmp = (nCompare == EStrCompEx.sceBinaryCompare || bCaseSensitive) ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            return string.Compare(SafeString(a).Trim(), SafeString(b).Trim(), nCmp) == 0;
        }

        private static List<string> StrListSplit(string s, string sSeparator, bool bExactSeparator, bool bTrimItems)
        {
            // Unless the separator is exact it is trimmed, so " / " splits on "/"; a separator
            // made only of spaces is kept as given.
            string sSep = bExactSeparator ? sSeparator : sSeparator.Trim();
            if (sSep.Length == 0) sSep = sSeparator;
            List<string> l = new List<string>();
            foreach (string sItem in SafeString(s).Split(new[] { sSep }, StringSplitOptions.None)) {
                string t = bTrimItems ? sItem.Trim() : sItem;
                // Blank items are dropped.
                if (!IsEmptyString(t)) l.Add(t);
            }
            return l;
        }

        /// <summary>
        /// Appends to sValue the items of sAdd it lacks (sSeparator-separated); true if sValue changed.
        /// Text form ("/", sceTextCompare, trimmed items) or URL form (" / " exact, sceHttpUrlCompare).
        /// </summary>
        private static bool MergePropStrList(ref string sValue, string sAdd, string sSeparator, EStrCompEx nCompare, bool bExactSeparator, bool bCaseSensitive, bool bTrimItems)
        {
            if (IsEmptyString(sAdd)) return false;
            // An empty value simply takes sAdd whole, with no splitting.
            if (IsEmptyString(sValue)) { sValue = sAdd; return true; }
            List<string> l1 = StrListSplit(sValue, sSeparator, bExactSeparator, bTrimItems);
            string sResult = sValue;
            bool bChanged = false;
            foreach (string s2 in StrListSplit(sAdd, sSeparator, bExactSeparator, bTrimItems)) {
                // Each item is also checked against items added before it, so a duplicate inside
                // sAdd is taken only once.
                if (l1.Exists(s1 => StrListItemEquals(s1, s2, nCompare, bCaseSensitive))) continue;
                l1.Add(s2);
                // sResult keeps sValue's original text and appends with the full separator. For
                // example, "a/b" plus "b/c" with "/" gives "a/b/c".
                sResult += sSeparator + s2;
                bChanged = true;
            }
            if (bChanged) sValue = sResult;
            return bChanged;
        }
        #endregion

        #region Attachments, body, categories, links, user fields
        private const int PR_ATTACHMENT_CONTACTPHOTO = 0x7FFF000B;
        private const string PidLidHasPicture = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/8015000B";
        private static readonly string[] PidLidContactLinks = {
            "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/853A101F",    // PidLidContacts
            "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85850102",    // PidLidContactLinkEntry
            "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8586101F",    // PidLidContactLinkName
            "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/85840102" };  // PidLidContactLinkSearchKey

        private static bool IsContactPhoto(RDOAttachment a)
        {
            // A read that throws, or a value that is not a bool, counts as not a photo.
            try { object v = a.get_Fields(PR_ATTACHMENT_CONTACTPHOTO); return v is bool && (bool)v; } catch { return false; }
        }

        private static string AttachmentName(RDOAttachment a)
        {
            string s = !IsEmptyString(a.FileName) ? a.FileName : a.DisplayName;
            // Falls back to "attachment" when both names are blank, so unnamed attachments of
            // equal size count as the same.
            return IsEmptyString(s) ? "attachment" : s.Trim();
        }

        /// <summary>Copies Item2's attachments Item1 lacks (same name and size); the contact photo only when Item1 has none.</summary>
        private static bool MergePropAttachments(RDOMail Item1, RDOMail Item2)
        {
            RDOAttachments a1 = Item1.Attachments, a2 = Item2.Attachments;
            if (a1 == null || a2 == null || a2.Count == 0) return false;
            bool bPhoto1 = false;
            // The keys are "name|size", ignoring case; for example, "cv.pdf|2048".
            HashSet<string> set1 = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i <= a1.Count; i++) {
                RDOAttachment a = a1.Item(i);
                if (IsContactPhoto(a)) bPhoto1 = true;
                set1.Add(AttachmentName(a) + "|" + a.Size);
            }
            List<string> lstNames = new List<string>();
            int nCount2 = a2.Count;
            for (int i = 1; i <= nCount2; i++) {
                RDOAttachment a = a2.Item(i);
                bool bPhoto = IsContactPhoto(a);
                string sName = AttachmentName(a);
                // A photo is copied only when Item1 has none; any other attachment is copied when
                // no key matches.
                if (bPhoto ? bPhoto1 : set1.Contains(sName + "|" + a.Size)) continue;
                // Each copy goes through its own new temporary folder, so equal names never
                // collide; the folder is deleted in finally even when saving or adding fails.
                string sDir = Path.Combine(Path.GetTempPath(), "drmerge_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(sDir);
                // Characters that are invalid in file names become '_'.
                string sTmp = Path.Combine(sDir, string.Join("_", sName.Split(Path.GetInvalidFileNameChars())));
                try {
                    a.SaveAsFile(sTmp);
                    RDOAttachment aNew = a1.Add(sTmp, a.Type, Type.Missing, a.DisplayName);
                    if (bPhoto) {
                        // The new attachment is flagged as a photo, Item1 is marked as having a
                        // picture, and any later photo from Item2 is skipped.
                        if (aNew != null) aNew.set_Fields(PR_ATTACHMENT_CONTACTPHOTO, true);
                        Item1.set_Fields(PidLidHasPicture, true);
                        bPhoto1 = true;
                    }
                } finally {
                    try { Directory.Delete(sDir, true); } catch { }
                }
                // Adding the key stops a second identical attachment of Item2 from being copied.
                set1.Add(sName + "|" + a.Size);
                lstNames.Add(sName);
            }
            if (lstNames.Count == 0) return false;
            MergeLogAction("Attachments", EMergeLogAction.mlaSet, string.Join(", ", lstNames.ToArray()));
            return true;
        }

        private static bool MergePropBody(RDOMail Item1, RDOMail Item2)
        {
            string b1 = SafeString(Item1.Body), b2 = SafeString(Item2.Body);
            string t1 = b1.Trim(), t2 = b2.Trim();
            if (t2.Length == 0) return false;
            string sNew;
            EMergeLogAction nAction;
            // An empty Item1 body takes Item2's. If Item1 already contains Item2's text (ignoring
            // case), nothing changes. If Item2's text contains Item1's, it replaces it. Otherwise
            // both are joined, Item1 first, under a dashed separator line.
            if (t1.Length == 0) { sNew = b2; nAction = EMergeLogAction.mlaSet; }
            else if (t1.IndexOf(t2, StringComparison.CurrentCultureIgnoreCase) >= 0) return false;
            else if (t2.IndexOf(t1, StringComparison.CurrentCultureIgnoreCase) >= 0) { sNew = b2; nAction = EMergeLogAction.mlaReplace; }
            else { sNew = b1.TrimEnd() + "\r\n\r\n----------\r\n" + b2; nAction = EMergeLogAction.mlaMerge; }
            // m_bMergeLogBody decides whether the full bodies or only their lengths reach the log.
            if (m_bMergeLogBody) MergeLogAction("Body", nAction, nAction == EMergeLogAction.mlaSet ? b2 : b1, b2, sNew);
            else MergeLogAction("Body", nAction, nAction == EMergeLogAction.mlaSet ? "length " + b2.Length : "length " + b1.Length, "length " + b2.Length, "length " + sNew.Length);
            Item1.Body = sNew;
            return true;
        }

        private static bool MergePropCategories(RDOMail Item1, RDOMail Item2)
        {
            string c1 = SafeString(Item1.Categories), c2 = SafeString(Item2.Categories);
            // Commas and semicolons both split, and the result is rejoined with ", ". For example,
            // "A;B" plus "b, C" gives "A, B, C"; with nothing new, Item1 keeps its original text.
            char[] aSep = { ',', ';' };
            List<string> l = new List<string>();
            foreach (string s in c1.Split(aSep)) if (!IsEmptyString(s)) l.Add(s.Trim());
            bool bChanged = false;
            foreach (string s in c2.Split(aSep)) {
                if (IsEmptyString(s) || l.Exists(x => string.Compare(x, s.Trim(), StringComparison.CurrentCultureIgnoreCase) == 0)) continue;
                l.Add(s.Trim());
                bChanged = true;
            }
            if (!bChanged) return false;
            string sNew = string.Join(", ", l.ToArray());
            MergeLogAction("Categories", EMergeLogAction.mlaMerge, c1, c2, sNew);
            Item1.Categories = sNew;
            return true;
        }

        private static bool IsEmptyFieldValue(object v)
        {
            if (v == null || v is DBNull) return true;
            if (v is string) return IsEmptyString((string)v);
            // An empty array counts as empty, but numbers and other values never do.
            if (v is Array) return ((Array)v).Length == 0;
            return false;
        }

        /// <summary>Copies the linked contacts ("Contacts" field) when Item1 has none.</summary>
        private static bool MergePropContacts(RDOMail Item1, RDOMail Item2)
        {
            // Links are copied only when Item1 has no linked contacts; existing ones are never
            // combined.
            if (!IsEmptyFieldValue(Item1.get_Fields(PidLidContactLinks[0]))) return false;
            object vNames = Item2.get_Fields(PidLidContactLinks[0]);
            if (IsEmptyFieldValue(vNames)) return false;
            // All four link properties are copied from Item2 together, skipping empty ones, so the
            // names and the other link values come from the same item.
            foreach (string sTag in PidLidContactLinks) {
                object v = Item2.get_Fields(sTag);
                if (!IsEmptyFieldValue(v)) Item1.set_Fields(sTag, v);
            }
            List<string> lstNames = new List<string>();
            // Multi-valued names are listed one by one for the log.
            if (vNames is Array) { foreach (object o in (Array)vNames) lstNames.Add(Convert.ToString(o)); } else lstNames.Add(Convert.ToString(vNames));
            MergeLogAction("Contacts", EMergeLogAction.mlaSet, string.Join("; ", lstNames.ToArray()));
            return true;
        }

        private static bool MergePropContactUserFields(RDOContactItem Item1, RDOContactItem Item2)
        {
            bool bChanged = false;
            for (int i = 1; i <= 4; i++) {
                string v1, v2;
                switch (i) {
                    case 1: v1 = Item1.User1; v2 = Item2.User1; break;
                    case 2: v1 = Item1.User2; v2 = Item2.User2; break;
                    case 3: v1 = Item1.User3; v2 = Item2.User3; break;
                    default: v1 = Item1.User4; v2 = Item2.User4; break;
                }
                // A user field is filled only when Item1's is blank and Item2's is set; differing
                // values are left alone and no conflict is reported.
                if (!IsEmptyString(v1) || IsEmptyString(v2)) continue;
                MergeLogAction("UserField" + i, EMergeLogAction.mlaSet, v2);
                switch (i) {
                    case 1: Item1.User1 = v2; break;
                    case 2: Item1.User2 = v2; break;
                    case 3: Item1.User3 = v2; break;
                    default: Item1.User4 = v2; break;
                }
                bChanged = true;
            }
            return bChanged;
        }
        #endregion
    }
}
