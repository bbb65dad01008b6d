/*
 * Merges a duplicate contact (Item2) into a kept contact (Item1) by walking a fixed sequence of
 * fields. Each field is compared, and Item1 is either filled, combined, left alone or reported as
 * a conflict. Simple fields are handled inline. Title, addresses, e-mails and phones go to helper
 * methods that work on the RdoContactProps wrappers built from both items at the start and
 * released after the try block. Conflicts are counted in iDiffs and named in sConflicts, and the
 * working mode can drop from Merge to DetectOnly partway through, so later steps only compare. The
 * oSO options object carries emptiness flags across repeated merges into the same Item1, and
 * MergeLogStart and MergeLogEnd bracket every call, including failed ones.
 */
using System;
using Redemption;

namespace DuplicateRemover
{
    internal static partial class MergeDR
    {
        /// <summary>
        /// Merges duplicate contact Item2 into Item1, field by field; only Item1 is ever written.
        /// Returns mirOK when something changed (or, in DetectOnly, when no differences were
        /// found), mirNone when a merge changed nothing, mirConflict when differences were found,
        /// and mirError on any exception. sConflicts receives a ';'-separated list of conflicting
        /// field names such as "Contact.FirstName;Contact.Birthday", or stays null when there are
        /// none.
        /// </summary>
        static EMergeItemsResult MergeContacts(RDOContactItem Item1, RDOContactItem Item2, EMergeItemsMode eMode, TSimilarContactsMergeOptions oSO, out string sConflicts)
        {
            // Every branch of the final switch and the catch block reassign ret. The starting
            // mirError is the value reported if neither of them sets it.
            EMergeItemsResult ret = EMergeItemsResult.mirError;
            // The mode the caller asked for is kept because eMode itself is downgraded from Merge
            // to DetectOnly at the first conflict. The final check compares the two to tell a real
            // DetectOnly call from a downgraded one.
            EMergeItemsMode eModeOld = eMode;
            // Counts conflicts, one per field or field group. Addresses, e-mails and phones each
            // count once however many entries differ. It affects the result only in DetectOnly and
            // plain Merge; MergeSkipConflicts ignores it.
            int iDiffs = 0;
            // Starts empty, so an exception thrown by MergeLogStart or while the property wrappers
            // are built is logged with an empty step name.
            string sStep = "";
            // Set to true whenever a property of Item1 is written or a helper reports a change
            // outside DetectOnly. In both merge modes it decides between mirOK and mirNone.
            bool bChanged = false;
            // A non-null oSO turns on the "similar contacts" rules (prefix and
            // one-missing-character matching) for first name, last name and company name.
            bool bSimilar = (oSO != null);
            // Both wrappers are declared outside the try block so the cleanup after the catch can
            // reach them. Each stays null if its construction throws.
            RdoContactProps p1 = null;
            RdoContactProps p2 = null;

            // Similar-contact rules are only expected together with MergeSkipConflicts. In that
            // mode a conflict does not downgrade eMode, so later fields keep merging.
            Globals.Log.Assert(oSO == null || eMode == EMergeItemsMode.MergeSkipConflicts, "MergeDR.MergeItems_Contacts", "SimilarContacts merge mode");

            // The out parameter must be assigned before any return. Null here means no conflict
            // has been found, and the first conflict replaces it with a bare field name.
            sConflicts = null;

            // One try block covers every step. Any exception from a property accessor, a helper or
            // a deliberate throw ends the whole merge with mirError. Fields already written to
            // Item1 at that point are not undone here.
            try
            {
                // The start is logged with the mode exactly as the caller passed it, before any
                // downgrade. MergeLogEnd after the try block closes the same log entry with the
                // final mode.
                MergeLogStart((RDOMail)Item1, (RDOMail)Item2, eMode);
                // Only the birthday and anniversary steps look up descriptors in this collection.
                // They use them to test emptiness at the MAPI property level.
                CCompareProperties OLProps = Props.GetProperties(rdoItemType.olContactItem, false);
                // These wrappers are handed to the title, address, e-mail and phone helpers.
                // Item1's wrapper is the one those helpers may change.
                p1 = new RdoContactProps(Item1);
                p2 = new RdoContactProps(Item2);

                // oSO is shared across several merges into the same Item1. The emptiness flags
                // record whether the first-seen Item1 had no first name, last name or company.
                // They are captured only once, so later merges still see the original state even
                // after earlier merges filled these fields in.
                if (oSO != null && !oSO.bInitialized)
                {
                    // These reads come before any field of Item1 is written in this call. On the
                    // first merge they therefore capture Item1's own values.
                    sStep = "InitializingSimilarOptions";
                    oSO.bOriginalFirstIsEmpty = IsEmptyString(Item1.FirstName);
                    oSO.bOriginalLastIsEmpty = IsEmptyString(Item1.LastName);
                    oSO.bOriginalCompanyIsEmpty = IsEmptyString(Item1.CompanyName);
                    oSO.bInitialized = true;
                }

                sStep = "ContactType";
                // Each contact is classified as personal, company or empty. Both classifications
                // feed the conflict check just below and the choice of bCompany.
                EContactType iType1 = GetContactType(Item1);
                EContactType iType2 = GetContactType(Item2);

                // An empty contact can merge with either type. Only a personal-versus-company
                // mismatch counts as a conflict.
                if ((iType1 != iType2) && (iType1 != EContactType.ctEmptyContact) && (iType2 != EContactType.ctEmptyContact))
                {
                    // Both types are logged in readable form. The conflict is recorded even in
                    // MergeSkipConflicts, which does not downgrade.
                    MergeLogAction(sStep, EMergeLogAction.mlaConflict, ContactType2Str(iType1), ContactType2Str(iType2));
                    iDiffs++;
                    // This append pattern is repeated for every conflict: the first name is
                    // written bare, and later names follow a ';'. For example, null becomes
                    // "Contact.Type", then "Contact.Type;Contact.FirstName".
                    sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Type");

                    // Once a conflict is found in plain Merge mode, every later step only detects.
                    // MergeSkipConflicts keeps merging, and DetectOnly is already detecting.
                    if (eMode == EMergeItemsMode.Merge)
                        eMode = EMergeItemsMode.DetectOnly;
                }
                // Chooses how differing company name, department and office location are handled.
                // It also tags those steps' names with the rule set used.
                bool bCompany;

                // A personal type on either side wins. So a personal contact paired with an empty
                // one, or even with a company contact (already reported as a conflict above), uses
                // the personal rules below.
                if ((iType1 == EContactType.ctPersonalContact) || (iType2 == EContactType.ctPersonalContact))
                {
                    bCompany = false;
                }
                else if ((iType1 == EContactType.ctCompanyContact) || (iType2 == EContactType.ctCompanyContact))
                {
                    bCompany = true;
                }
                else
                {
                    // Reaching here means neither side is personal or company, so both should be
                    // empty contacts.
                    Globals.Log.Assert((iType1 == EContactType.ctEmptyContact) && (iType2 == EContactType.ctEmptyContact), "MergeDR.MergeItems_Contacts", "1480");
                    // With two empty contacts, the personal rules are used, so differing company
                    // fields would be combined rather than reported.
                    bCompany = false;
                }


                // The names are read into locals once. The first-name and last-name steps compare
                // these snapshots, and only the snapshots of Item2's names are ever swapped.
                sStep = "FirstName+LastName";
                string sFirstName1 = Item1.FirstName;
                string sLastName1 = Item1.LastName;
                string sFirstName2 = Item2.FirstName;
                string sLastName2 = Item2.LastName;
                // Each comparison below requires both sides to be non-empty, so an empty name
                // never matches anything and never causes a swap by itself.
                bool bNamesAreReversed = false;

                // This decides whether Item2 stores first and last name swapped. A same-field
                // match (last to last, or first to first) is checked first, so a cross match such
                // as "John John" against "John Smith" does not swap. For example, Item1
                // "John"/"Smith" and Item2 "Smith"/"John" match last1 with first2, so they are
                // treated as reversed.
                if (!IsEmptyString(sLastName1) && !IsEmptyString(sLastName2) && (StrComp(sLastName1, sLastName2, true) == 0))
                {
                    // Last names equal, ignoring case: both contacts store names the same way
                    // round.
                    bNamesAreReversed = false;
                }
                else if (!IsEmptyString(sFirstName1) && !IsEmptyString(sFirstName2) && (StrComp(sFirstName1, sFirstName2, true) == 0))
                {
                    // First names equal, ignoring case: also no swap, even if the other pair
                    // happens to cross-match.
                    bNamesAreReversed = false;
                }
                else if (!IsEmptyString(sLastName1) && !IsEmptyString(sFirstName2) && (StrComp(sLastName1, sFirstName2, true) == 0))
                {
                    // Reached only when neither same-field pair matched. Item1's last name
                    // appearing as Item2's first name is taken as a swap.
                    bNamesAreReversed = true;
                }
                else if (!IsEmptyString(sFirstName1) && !IsEmptyString(sLastName2) && (StrComp(sFirstName1, sLastName2, true) == 0))
                {
                    // Example: Item1 "Lee"/"Kim" and Item2 "Park"/"Lee". The last names differ,
                    // the first names differ, and "Kim" does not match "Park", but first1 "Lee"
                    // matches last2 "Lee". Item2's locals then become "Lee"/"Park", so the first
                    // names agree and only the last names conflict.
                    bNamesAreReversed = true;
                }
                else
                {
                    // With no match at all, the names are used as stored. Two fully different
                    // names then end up as conflicts, or as fill-ins where Item1's side is empty.
                    bNamesAreReversed = false;
                }

                // Only the local copies of Item2's names are swapped. Item2 itself is never
                // modified, and Item1 is compared with and filled from the swapped values.
                if (bNamesAreReversed)
                {
                    // Only a log note is written here. The swap itself is applied to the locals
                    // below.
                    MergeLogComments("Duplicate has reversed first&last names");
                    string sTmp = sFirstName2;
                    sFirstName2 = sLastName2;
                    sLastName2 = sTmp;
                }

                sStep = "FirstName";
                {
                    // The swap decides what lands here. Example: Item1 "John"/"" and Item2
                    // ""/"John" match first1 with last2, so Item2 becomes "John"/"". The first
                    // names are then equal and nothing is filled. Without the swap, Item1's empty
                    // last name would have been filled with "John".
                    bool bEmpty1 = IsEmptyString(sFirstName1);
                    bool bEmpty2 = IsEmptyString(sFirstName2);

                    // This fill-if-empty pattern is used for most fields: an empty Item1 value
                    // takes Item2's non-empty value unless only detecting. Two non-empty values
                    // that differ, compared ignoring case, are a conflict. An empty Item2 value
                    // never changes anything.
                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        // The logged value is the possibly swapped Item2 value actually written.
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, sFirstName2);
                        Item1.FirstName = sFirstName2;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(sFirstName1, sFirstName2, true) != 0))
                    {
                        // Starts as a conflict. Each similar rule that matches below clears it,
                        // and nothing else does.
                        bool bConflict = true;

                        // The similar rules apply only when the original Item1 had no first name,
                        // which means its current value came from an earlier duplicate. In that
                        // case the longer of two closely matching values is kept instead of
                        // raising a conflict.
                        if (bSimilar && oSO.bOriginalFirstIsEmpty)
                        {
                            // Prefix rule: Item1 "Alexander" against Item2 "Alex" keeps
                            // "Alexander". Item1 "Alex" against Item2 "Alexander" replaces it with
                            // "Alexander".
                            if (sFirstName1.StartsWith(sFirstName2, StringComparison.OrdinalIgnoreCase))
                            {
                                // Nothing is written, but the conflict is suppressed in every
                                // mode, DetectOnly included.
                                MergeLogAction(sStep, EMergeLogAction.mlaLeave, sFirstName1, sFirstName2, null, "similar rule \"StartWith\": leave prev longest duplicate value");
                                bConflict = false;
                            }
                            else if (sFirstName2.StartsWith(sFirstName1, StringComparison.OrdinalIgnoreCase))
                            {
                                // In DetectOnly the replacement is skipped, yet bConflict is still
                                // cleared below. A detecting pass therefore treats names that pass
                                // a similar rule as matching.
                                if (eMode != EMergeItemsMode.DetectOnly)
                                {
                                    MergeLogAction(sStep, EMergeLogAction.mlaReplace, sFirstName1, sFirstName2, null, "similar rule \"StartWith\": replace prev duplicate value with longest");
                                    Item1.FirstName = sFirstName2;
                                    bChanged = true;
                                }

                                bConflict = false;
                            }
                            else if (StrOneMissChar(sFirstName1, sFirstName2))
                            {
                                // On equal lengths the else branch replaces Item1's value with
                                // Item2's.
                                if (sFirstName1.Length > sFirstName2.Length)
                                {
                                    // Item1 is kept only when it is strictly longer than Item2's
                                    // value.
                                    MergeLogAction(sStep, EMergeLogAction.mlaLeave, sFirstName1, sFirstName2, null, "similar rule \"OneMissChar\": leave prev longest duplicate value");
                                    bConflict = false;
                                }
                                else
                                {
                                    // The write is skipped when detecting, but the pair still
                                    // counts as non-conflicting.
                                    if (eMode != EMergeItemsMode.DetectOnly)
                                    {
                                        MergeLogAction(sStep, EMergeLogAction.mlaReplace, sFirstName1, sFirstName2, null, "similar rule \"OneMissChar\": replace prev duplicate value with longest");
                                        Item1.FirstName = sFirstName2;
                                        bChanged = true;
                                    }
                                    bConflict = false;
                                }
                            }
                        }
                        // Without bSimilar, or when the original first name was not empty, every
                        // differing pair reaches this branch.
                        if (bConflict)
                        {
                            // The log shows Item1's value from the snapshot and Item2's value
                            // after any swap.
                            MergeLogAction(sStep, EMergeLogAction.mlaConflict, sFirstName1, sFirstName2);
                            iDiffs++;
                            // The name appended is fixed, whichever rule failed.
                            sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.FirstName");

                            // This is the downgrade point. Every later step sees DetectOnly and
                            // stops writing.
                            if (eMode == EMergeItemsMode.Merge)
                                eMode = EMergeItemsMode.DetectOnly;
                        }
                    }
                }

                sStep = "MiddleName";
                {
                    // The middle name is read live from both items. It takes no part in the
                    // first/last swap and has no similar rules.
                    bool bEmpty1 = IsEmptyString(Item1.MiddleName);
                    bool bEmpty2 = IsEmptyString(Item2.MiddleName);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.MiddleName);
                        // Item2's value is copied as-is.
                        Item1.MiddleName = Item2.MiddleName;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.MiddleName, Item2.MiddleName, true) != 0))
                    {
                        // The conflict is logged with both values, case differences excluded,
                        // since the comparison ignores case.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.MiddleName, Item2.MiddleName);
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.MiddleName");

                        // This downgrade happens here even when the first name already matched.
                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                    // The same rules as for the first name, applied to the last name using the
                    // possibly swapped values.
                    sStep = "LastName";
                    {
                        // The first-name step wrote only FirstName, so this snapshot of the last
                        // name is still Item1's current value.
                        bool bEmpty1 = IsEmptyString(sLastName1);
                        bool bEmpty2 = IsEmptyString(sLastName2);

                        // The fill comes from the possibly swapped local. In the earlier "John"
                        // example, the swapped Item2 last name is empty, so nothing is filled.
                        if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                        {
                            MergeLogAction(sStep, EMergeLogAction.mlaSet, sLastName2);
                            Item1.LastName = sLastName2;
                            bChanged = true;
                        }
                        else if (!bEmpty1 && !bEmpty2 && (StrComp(sLastName1, sLastName2, true) != 0))
                        {
                            bool bConflict = true;

                            // This is guarded by its own flag, so the similar rules can apply to
                            // the last name but not the first, or the other way round, depending
                            // on which was originally empty.
                            if (bSimilar && oSO.bOriginalLastIsEmpty)
                            {
                                // Example: Item1 "Johnson" against Item2 "John" keeps "Johnson",
                                // with no write and no conflict.
                                if (sLastName1.StartsWith(sLastName2, StringComparison.OrdinalIgnoreCase))
                                {
                                    MergeLogAction(sStep, EMergeLogAction.mlaLeave, sLastName1, sLastName2, null, "similar rule \"StartWith\": leave prev longest duplicate value");
                                    bConflict = false;
                                }
                                else if (sLastName2.StartsWith(sLastName1, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Skipped when detecting, as for the first name, while the
                                    // pair still counts as matching.
                                    if (eMode != EMergeItemsMode.DetectOnly)
                                    {
                                        MergeLogAction(sStep, EMergeLogAction.mlaReplace, sLastName1, sLastName2, null, "similar rule \"StartWith\": replace prev duplicate value with longest");
                                        Item1.LastName = sLastName2;
                                        bChanged = true;
                                    }

                                    bConflict = false;
                                }
                                else if (StrOneMissChar(sLastName1, sLastName2))
                                {
                                    // Item1 is kept only when strictly longer. Otherwise it takes
                                    // Item2's value.
                                    if (sLastName1.Length > sLastName2.Length)
                                    {
                                        MergeLogAction(sStep, EMergeLogAction.mlaLeave, sLastName1, sLastName2, null, "similar rule \"OneMissChar\": leave prev longest duplicate value");
                                        bConflict = false;
                                    }
                                    else
                                    {
                                        if (eMode != EMergeItemsMode.DetectOnly)
                                        {
                                            MergeLogAction(sStep, EMergeLogAction.mlaReplace, sLastName1, sLastName2, null, "similar rule \"OneMissChar\": replace prev duplicate value with longest");
                                            Item1.LastName = sLastName2;
                                            bChanged = true;
                                        }

                                        bConflict = false;
                                    }
                                }
                            }
                            if (bConflict)
                            {
                                // Logged with the snapshot and the possibly swapped value.
                                MergeLogAction(sStep, EMergeLogAction.mlaConflict, sLastName1, sLastName2);
                                iDiffs++;
                                // Appended after any earlier names. For example
                                // "Contact.FirstName" becomes
                                // "Contact.FirstName;Contact.LastName".
                                sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.LastName");

                                if (eMode == EMergeItemsMode.Merge)
                                    eMode = EMergeItemsMode.DetectOnly;
                            }
                        }
                    }

                sStep = "Birthday";
                {
                    // The same descriptor is used to test both items, so both are judged by one
                    // rule.
                    CCompareProperty Prop = OLProps["Contact.Birthday"];
                    bool bEmpty1 = IsEmptyMapiProp((RDOMail)Item1, Prop);
                    bool bEmpty2 = IsEmptyMapiProp((RDOMail)Item2, Prop);

                    // Emptiness is judged from the MAPI property, because the DateTime accessor
                    // still returns some value when the field is unset.
                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        // The date is copied from Item2 unchanged.
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Birthday);
                        Item1.Birthday = Item2.Birthday;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2)
                    {
                        // dtBirthday starts as Item1's date and is passed by ref. On mirOK the
                        // helper leaves the merged date in it.
                        DateTime dtBirthday = Item1.Birthday;

                        // This is exact DateTime equality. Identical dates skip the helper
                        // entirely and log nothing.
                        if (dtBirthday != Item2.Birthday)
                        {
                            // The helper may combine both dates into dtBirthday (mirOK), keep
                            // Item1's value (mirNone), or report mirConflict. Any other result is
                            // treated as a coding error and ends the merge through the catch
                            // block.
                            switch (MergePropBirthdayOrAnniversary(ref dtBirthday, Item2.Birthday))
                            {
                                case EMergeItemsResult.mirOK:
                                    // In DetectOnly a mirOK result is dropped: nothing is logged,
                                    // written or counted.
                                    if (eMode != EMergeItemsMode.DetectOnly)
                                    {
                                        // The log shows Item1's old date and the merged date, read
                                        // before the write below.
                                        MergeLogAction(sStep, EMergeLogAction.mlaReplace, Item1.Birthday, dtBirthday);
                                        Item1.Birthday = dtBirthday;
                                        bChanged = true;
                                    }
                                    break;
                                case EMergeItemsResult.mirNone:
                                    // Item1's date stays. This is logged in every mode, DetectOnly
                                    // included.
                                    MergeLogAction(sStep, EMergeLogAction.mlaLeave, Item1.Birthday, Item2.Birthday);
                                    break;
                                case EMergeItemsResult.mirConflict:
                                    // Counted like any other field conflict. In
                                    // MergeSkipConflicts, Item1 keeps its own date.
                                    MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.Birthday, Item2.Birthday);
                                    iDiffs++;
                                    sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Birthday");

                                    if (eMode == EMergeItemsMode.Merge)
                                        eMode = EMergeItemsMode.DetectOnly;
                                    break;
                                default:
                                    // Ends in the catch block with ret set to mirError and
                                    // "Birthday" as the logged step.
                                    throw new System.Exception("MergePropBirthdayOrAnniversary return unknown value");
                            }
                        }
                    }
                }

                sStep = "Anniversary";
                {
                    // Same flow as the birthday, with the anniversary descriptor and the same date
                    // helper.
                    CCompareProperty Prop = OLProps["Contact.Anniversary"];
                    bool bEmpty1 = IsEmptyMapiProp((RDOMail)Item1, Prop);
                    bool bEmpty2 = IsEmptyMapiProp((RDOMail)Item2, Prop);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Anniversary);
                        Item1.Anniversary = Item2.Anniversary;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2)
                    {
                        // Passed by ref, as for the birthday, so a merged value comes back in this
                        // local.
                        DateTime dtAnniversary = Item1.Anniversary;

                        if (dtAnniversary != Item2.Anniversary)
                        {
                            // An exact match was already excluded, so the helper only sees dates
                            // that differ.
                            switch (MergePropBirthdayOrAnniversary(ref dtAnniversary, Item2.Anniversary))
                            {
                                case EMergeItemsResult.mirOK:
                                    if (eMode != EMergeItemsMode.DetectOnly)
                                    {
                                        MergeLogAction(sStep, EMergeLogAction.mlaReplace, Item1.Anniversary, dtAnniversary);
                                        Item1.Anniversary = dtAnniversary;
                                        bChanged = true;
                                    }
                                    break;
                                case EMergeItemsResult.mirNone:
                                    MergeLogAction(sStep, EMergeLogAction.mlaLeave, Item1.Anniversary, Item2.Anniversary);
                                    break;
                                case EMergeItemsResult.mirConflict:
                                    MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.Anniversary, Item2.Anniversary);
                                    iDiffs++;
                                    // Appended under its own name, so a call with both date
                                    // conflicts lists both.
                                    sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Anniversary");

                                    if (eMode == EMergeItemsMode.Merge)
                                        eMode = EMergeItemsMode.DetectOnly;
                                    break;
                                default:
                                    // Logged under the "Anniversary" step by the catch block.
                                    throw new System.Exception("MergePropBirthdayOrAnniversary return unknown value");
                            }
                        }
                    }
                }

                    sStep = "Title";
                    // The helper only gets a detect flag, so a MergeSkipConflicts call passes
                    // false here. mirOK counts as a change only when not detecting.
                    switch (MergePropContactTitle(p1, p2, eMode == EMergeItemsMode.DetectOnly))
                    {
                        // The helper receives the wrappers rather than the items, so any change it
                        // makes goes through p1.
                        case EMergeItemsResult.mirOK:
                            if (eMode != EMergeItemsMode.DetectOnly)
                                bChanged = true;
                            // This goto shares the break of the mirNone case. The same pattern is
                            // used in the address, e-mail and phone switches.
                            goto case EMergeItemsResult.mirNone;
                        case EMergeItemsResult.mirNone:
                            break;
                        // The title conflict is counted and named here, using the same append and
                        // downgrade pattern as the inline fields.
                        case EMergeItemsResult.mirConflict:
                            iDiffs++;
                            sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Title");

                            if (eMode == EMergeItemsMode.Merge)
                                eMode = EMergeItemsMode.DetectOnly;
                            goto case EMergeItemsResult.mirNone;
                        default:
                            // An unknown result aborts the merge through the catch block, logged
                            // under "Title".
                            throw new System.Exception("Unknown ret value");
                    }

                sStep = "Suffix";
                {
                    bool bEmpty1 = IsEmptyString(Item1.Suffix);
                    bool bEmpty2 = IsEmptyString(Item2.Suffix);

                    // Suffix, IM address, nickname, customer ID and government ID all follow the
                    // plain fill-if-empty pattern, with no similar rules.
                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Suffix);
                        Item1.Suffix = Item2.Suffix;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.Suffix, Item2.Suffix, true) != 0))
                    {
                        // Compared ignoring case, so "Jr" and "JR" do not conflict.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.Suffix, Item2.Suffix);
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Suffix");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                sStep = "IMAddress";
                {
                    bool bEmpty1 = IsEmptyString(Item1.IMAddress);
                    bool bEmpty2 = IsEmptyString(Item2.IMAddress);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.IMAddress);
                        Item1.IMAddress = Item2.IMAddress;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.IMAddress, Item2.IMAddress, true) != 0))
                    {
                        // Both addresses are compared as plain text ignoring case, not as
                        // addresses.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.IMAddress, Item2.IMAddress);
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.IMAddress");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                sStep = "NickName";
                {
                    bool bEmpty1 = IsEmptyString(Item1.NickName);
                    bool bEmpty2 = IsEmptyString(Item2.NickName);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.NickName);
                        Item1.NickName = Item2.NickName;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.NickName, Item2.NickName, true) != 0))
                    {
                        // The conflict is counted even when eMode is already DetectOnly, so a
                        // detecting pass lists every differing field.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.NickName, Item2.NickName);
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.NickName");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                sStep = "CustomerID";
                {
                    bool bEmpty1 = IsEmptyString(Item1.CustomerID);
                    bool bEmpty2 = IsEmptyString(Item2.CustomerID);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.CustomerID);
                        Item1.CustomerID = Item2.CustomerID;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.CustomerID, Item2.CustomerID, true) != 0))
                    {
                        // Named "Contact.CustomerID" in sConflicts.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.CustomerID, Item2.CustomerID);
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.CustomerID");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                sStep = "GovernmentIDNumber";
                {
                    bool bEmpty1 = IsEmptyString(Item1.GovernmentIDNumber);
                    bool bEmpty2 = IsEmptyString(Item2.GovernmentIDNumber);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.GovernmentIDNumber);
                        Item1.GovernmentIDNumber = Item2.GovernmentIDNumber;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.GovernmentIDNumber, Item2.GovernmentIDNumber, true) != 0))
                    {
                        // Named "Contact.GovernmentIDNumber". Item1 keeps its value in
                        // MergeSkipConflicts.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.GovernmentIDNumber, Item2.GovernmentIDNumber);
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.GovernmentIDNumber");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                sStep = "Gender";
                {
                    // olUnspecified stands for "no gender", so it plays the role of an empty
                    // string here.
                    bool bEmpty1 = Item1.Gender == rdoGender.olUnspecified;
                    bool bEmpty2 = Item2.Gender == rdoGender.olUnspecified;

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        // The log receives the readable gender name, not the enum value.
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Gender2Str(Item2.Gender));
                        // The enum value is copied directly from Item2.
                        Item1.Gender = Item2.Gender;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (Item1.Gender != Item2.Gender))
                    {
                        // Two specified genders that differ are a conflict. Equal values and any
                        // unspecified side are not.
                        MergeLogAction(sStep, EMergeLogAction.mlaConflict, Gender2Str(Item1.Gender), Gender2Str(Item2.Gender));
                        iDiffs++;
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Gender");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                    }
                }

                // The step name records which rule set applied, so the error log shows it if this
                // step throws.
                sStep = string.Format("CompanyName{0}", bCompany ? "(CompanyContactsRule)" : "(PersonalContactsRule)");
                {
                    // The step name here is "CompanyName(CompanyContactsRule)" or
                    // "CompanyName(PersonalContactsRule)".
                    bool bEmpty1 = IsEmptyString(Item1.CompanyName);
                    bool bEmpty2 = IsEmptyString(Item2.CompanyName);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.CompanyName);
                        Item1.CompanyName = Item2.CompanyName;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.CompanyName, Item2.CompanyName, true) != 0))
                    {
                        // For company contacts, differing company details are a conflict. For
                        // personal contacts they are combined into a '/'-separated list, since a
                        // person may be linked to several companies.
                        if (bCompany)
                        {
                            // Starts as a conflict, which only the one-missing-character rule can
                            // clear.
                            bool bConflict = true;

                            // bCompany is true only when neither type is personal, so this assert
                            // restates that choice.
                            Globals.Log.Assert((iType1 != EContactType.ctPersonalContact) && (iType2 != EContactType.ctPersonalContact), "MergeDR.MergeItems_Contacts", "Company582");

                            // Only the one-missing-character rule applies to company names. The
                            // prefix rule used for names does not.
                            if (bSimilar && oSO.bOriginalCompanyIsEmpty && StrOneMissChar(Item1.CompanyName, Item2.CompanyName))
                            {
                                // Item1 is kept only when strictly longer. Otherwise Item2's name
                                // replaces it outside DetectOnly.
                                if (Item1.CompanyName.Length > Item2.CompanyName.Length)
                                {
                                    MergeLogAction(sStep, EMergeLogAction.mlaLeave, Item1.CompanyName, Item2.CompanyName, null, "similar rule \"OneMissChar\": leave prev longest duplicate value");
                                    bConflict = false;
                                }
                                else
                                {
                                    if (eMode != EMergeItemsMode.DetectOnly)
                                    {
                                        MergeLogAction(sStep, EMergeLogAction.mlaReplace, Item1.CompanyName, Item2.CompanyName, null, "similar rule \"OneMissChar\": replace prev duplicate value with longest");
                                        Item1.CompanyName = Item2.CompanyName;
                                        bChanged = true;
                                    }
                                    // Cleared in DetectOnly as well, so a detecting pass treats
                                    // near-identical company names as equal.
                                    bConflict = false;
                                }
                            }

                            if (bConflict)
                            {
                                // The conflict is logged with both full company names.
                                MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.CompanyName, Item2.CompanyName);
                                iDiffs++;
                                sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.CompanyName");

                                // Downgrades as for the other fields, so the personal-rule
                                // combining in later steps does not run.
                                if (eMode == EMergeItemsMode.Merge)
                                    eMode = EMergeItemsMode.DetectOnly;
                            }
                        }
                        else
                        {
                            // This switch only asserts: when a conflict on a company field reaches
                            // here in plain Merge mode, neither contact should be a company
                            // contact.
                            switch (eMode)
                            {
                                // A detecting pass falls through, since nothing is combined below.
                                case EMergeItemsMode.DetectOnly:
                                    break;
                                // MergeSkipConflicts may legitimately get here with a company
                                // contact paired with a personal one.
                                case EMergeItemsMode.MergeSkipConflicts:
                                    break;
                                default:
                                    // In plain Merge mode a personal/company mismatch already
                                    // downgraded eMode at the type step. Reaching this branch in
                                    // Merge therefore implies that neither contact is a company
                                    // contact.
                                    Globals.Log.Assert((iType1 != EContactType.ctCompanyContact) && (iType2 != EContactType.ctCompanyContact), "MergeDR.MergeItems_Contacts", "Company589");
                                    break;
                            }

                            // In DetectOnly, differing company names under personal rules are
                            // neither combined nor counted, so they add nothing to sConflicts.
                            if (eMode != EMergeItemsMode.DetectOnly)
                            {
                                string sVal = Item1.CompanyName;

                                // MergePropStrList returns true only when sVal was changed. For
                                // example, "Acme" and "Beta" might become "Acme/Beta".
                                if (MergePropStrList(ref sVal, Item2.CompanyName, "/", EStrCompEx.sceTextCompare, false, false, true))
                                {
                                    // The log records both original values and the combined
                                    // result.
                                    MergeLogAction(sStep, EMergeLogAction.mlaMerge, Item1.CompanyName, Item2.CompanyName, sVal);
                                    // Only a changed list is written back, so bChanged stays false
                                    // when the helper finds nothing to add.
                                    Item1.CompanyName = sVal;
                                    bChanged = true;
                                }
                            }
                        }
                    }
                }

                // Department follows the company name's flow, except that company contacts get no
                // similar rule here.
                sStep = string.Format("Department{0}", bCompany ? "(CompanyContactsRule)" : "(PersonalContactsRule)");
                {
                    bool bEmpty1 = IsEmptyString(Item1.Department);
                    bool bEmpty2 = IsEmptyString(Item2.Department);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Department);
                        Item1.Department = Item2.Department;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.Department, Item2.Department, true) != 0))
                    {
                        // For company contacts, any case-insensitive difference in department is a
                        // conflict.
                        if (bCompany)
                        {
                            // The same type invariant as for the company name, restated for this
                            // step.
                            Globals.Log.Assert((iType1 != EContactType.ctPersonalContact) && (iType2 != EContactType.ctPersonalContact), "MergeDR.MergeItems_Contacts", "Department618");
                            MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.Department, Item2.Department);
                            iDiffs++;
                            sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.Department");

                            if (eMode == EMergeItemsMode.Merge)
                                eMode = EMergeItemsMode.DetectOnly;
                        }
                        else
                        {
                            switch (eMode)
                            {
                                case EMergeItemsMode.DetectOnly:
                                    break;
                                case EMergeItemsMode.MergeSkipConflicts:
                                    break;
                                default:
                                    // As for the company name, plain Merge only reaches here when
                                    // neither contact is a company contact.
                                    Globals.Log.Assert((iType1 != EContactType.ctCompanyContact) && (iType2 != EContactType.ctCompanyContact), "MergeDR.MergeItems_Contacts", "Department625");
                                    break;
                            }

                            if (eMode != EMergeItemsMode.DetectOnly)
                            {
                                string sVal = Item1.Department;

                                // Combined with "/" under the same flags as the company name.
                                if (MergePropStrList(ref sVal, Item2.Department, "/", EStrCompEx.sceTextCompare, false, false, true))
                                {
                                    MergeLogAction(sStep, EMergeLogAction.mlaMerge, Item1.Department, Item2.Department, sVal);
                                    Item1.Department = sVal;
                                    bChanged = true;
                                }
                            }
                        }
                    }
                }

                // Office location uses the same two rule sets as the department.
                sStep = string.Format("OfficeLocation{0}", bCompany ? "(CompanyContactsRule)" : "(PersonalContactsRule)");
                {
                    bool bEmpty1 = IsEmptyString(Item1.OfficeLocation);
                    bool bEmpty2 = IsEmptyString(Item2.OfficeLocation);

                    if (bEmpty1 && !bEmpty2 && (eMode != EMergeItemsMode.DetectOnly))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.OfficeLocation);
                        Item1.OfficeLocation = Item2.OfficeLocation;
                        bChanged = true;
                    }
                    else if (!bEmpty1 && !bEmpty2 && (StrComp(Item1.OfficeLocation, Item2.OfficeLocation, true) != 0))
                    {
                        if (bCompany)
                        {
                            Globals.Log.Assert((iType1 != EContactType.ctPersonalContact) && (iType2 != EContactType.ctPersonalContact), "MergeDR.MergeItems_Contacts", "OfficeLocation655");
                            // For company contacts, the conflict is logged and counted with no
                            // similar-rule exemption.
                            MergeLogAction(sStep, EMergeLogAction.mlaConflict, Item1.OfficeLocation, Item2.OfficeLocation);
                            iDiffs++;
                            sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.OfficeLocation");

                            if (eMode == EMergeItemsMode.Merge)
                                eMode = EMergeItemsMode.DetectOnly;
                        }
                        else
                        {
                            switch (eMode)
                            {
                                case EMergeItemsMode.DetectOnly:
                                    break;
                                case EMergeItemsMode.MergeSkipConflicts:
                                    break;
                                default:
                                    // The assert holds for the same reason as in the company and
                                    // department steps.
                                    Globals.Log.Assert((iType1 != EContactType.ctCompanyContact) && (iType2 != EContactType.ctCompanyContact), "MergeDR.MergeItems_Contacts", "OfficeLocation662");
                                    break;
                            }

                            if (eMode != EMergeItemsMode.DetectOnly)
                            {
                                string sVal = Item1.OfficeLocation;

                                // Combined with "/", and written back only when the helper reports
                                // a change.
                                if (MergePropStrList(ref sVal, Item2.OfficeLocation, "/", EStrCompEx.sceTextCompare, false, false, true))
                                {
                                    MergeLogAction(sStep, EMergeLogAction.mlaMerge, Item1.OfficeLocation, Item2.OfficeLocation, sVal);
                                    Item1.OfficeLocation = sVal;
                                    bChanged = true;
                                }
                            }
                        }
                    }
                }

                // Addresses are merged as one group through the wrappers, not field by field here.
                sStep = "Addresses";
                // The full eMode is passed, so the helper can tell MergeSkipConflicts from Merge.
                switch (MergePropContactAddresses(p1, p2, eMode))
                {
                    // In DetectOnly a mirOK from the helper is not a change and not a conflict.
                    case EMergeItemsResult.mirOK:
                        if (eMode != EMergeItemsMode.DetectOnly)
                            bChanged = true;
                        goto case EMergeItemsResult.mirNone;
                    case EMergeItemsResult.mirNone:
                        break;
                    case EMergeItemsResult.mirConflict:
                        iDiffs++;
                        // Any address difference is reported under a single name, however many
                        // addresses differ.
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.AnyAddress");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                        goto case EMergeItemsResult.mirNone;
                    default:
                        // An unknown result aborts the merge, logged under "Addresses".
                        throw new System.Exception("MergePropContactAddresses - Unknown ret value");
                }

                // These list fields never raise conflicts. Differing values are combined with '/'
                // when merging, and skipped completely in DetectOnly.
                sStep = "AssistantName";
                // The whole step is skipped in DetectOnly, so assistant names never affect a
                // detecting result.
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    // Both values are read through SafeString before merging and logging.
                    string sVal = SafeString(Item1.AssistantName);

                    // Combined with "/". The last three flags here differ from those used for web
                    // pages.
                    if (MergePropStrList(ref sVal, SafeString(Item2.AssistantName), "/", EStrCompEx.sceTextCompare, false, false, true))
                    {
                        // The log shows both originals and the combined value.
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.AssistantName), SafeString(Item2.AssistantName), sVal);
                        Item1.AssistantName = sVal;
                        bChanged = true;
                    }
                }


                // Attachments, body, categories and linked contacts are copied over only when not
                // detecting, and never count as conflicts.
                sStep = "Attachments";
                // The && short-circuits, so the helper is not even called in DetectOnly.
                if ((eMode != EMergeItemsMode.DetectOnly) && MergePropAttachments((RDOMail)Item1, (RDOMail)Item2))
                {
                    bChanged = true;
                }

                sStep = "Body";
                // The body merge is delegated entirely. Only its boolean result is used.
                if ((eMode != EMergeItemsMode.DetectOnly) && MergePropBody((RDOMail)Item1, (RDOMail)Item2))
                {
                    bChanged = true;
                }

                sStep = "Categories";
                // The categories helper is likewise not called in DetectOnly.
                if ((eMode != EMergeItemsMode.DetectOnly) && MergePropCategories((RDOMail)Item1, (RDOMail)Item2))
                {
                    bChanged = true;
                }

                sStep = "Contacts";
                // Linked contacts are merged through the RDOMail view of both items.
                if ((eMode != EMergeItemsMode.DetectOnly) && MergePropContacts((RDOMail)Item1, (RDOMail)Item2))
                {
                    bChanged = true;
                }

                sStep = "Emails";
                // E-mail addresses are merged through the wrappers, with the full mode passed as
                // for addresses.
                switch (MergePropContactEmails(p1, p2, eMode))
                {
                    case EMergeItemsResult.mirOK:
                        if (eMode != EMergeItemsMode.DetectOnly)
                            bChanged = true;
                        goto case EMergeItemsResult.mirNone;
                    case EMergeItemsResult.mirNone:
                        break;
                    case EMergeItemsResult.mirConflict:
                        iDiffs++;
                        // All e-mail differences share one conflict name.
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.AnyEmailAddress");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                        goto case EMergeItemsResult.mirNone;
                    default:
                        // An unknown result aborts the merge, logged under "Emails".
                        throw new System.Exception("MergePropContactEmails - Unknown ret value");
                }

                // Job title, manager name, profession and spouse reuse the combine-with-"/"
                // pattern and never conflict.
                sStep = "JobTitle";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    string sVal = SafeString(Item1.JobTitle);

                    if (MergePropStrList(ref sVal, SafeString(Item2.JobTitle), "/", EStrCompEx.sceTextCompare, false, false, true))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.JobTitle), SafeString(Item2.JobTitle), sVal);
                        // The combined list replaces Item1's job title.
                        Item1.JobTitle = sVal;
                        bChanged = true;
                    }
                }

                sStep = "ManagerName";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    string sVal = SafeString(Item1.ManagerName);

                    // Combined under the same flags as the job title.
                    if (MergePropStrList(ref sVal, SafeString(Item2.ManagerName), "/", EStrCompEx.sceTextCompare, false, false, true))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.ManagerName), SafeString(Item2.ManagerName), sVal);
                        Item1.ManagerName = sVal;
                        bChanged = true;
                    }
                }

                sStep = "Phones";
                // Phones are the last group merged through the wrappers.
                switch (MergePropContactPhones(p1, p2, eMode))
                {
                    case EMergeItemsResult.mirOK:
                        if (eMode != EMergeItemsMode.DetectOnly)
                            bChanged = true;
                        goto case EMergeItemsResult.mirNone;
                    case EMergeItemsResult.mirNone:
                        break;
                    case EMergeItemsResult.mirConflict:
                        iDiffs++;
                        // Any phone difference counts once, as "Contact.AnyPhone".
                        sConflicts = string.Format("{0}{1}", string.IsNullOrEmpty(sConflicts) ? string.Empty : sConflicts + ";", "Contact.AnyPhone");

                        if (eMode == EMergeItemsMode.Merge)
                            eMode = EMergeItemsMode.DetectOnly;
                        goto case EMergeItemsResult.mirNone;
                    default:
                        // An unknown result aborts the merge, logged under "Phones".
                        throw new System.Exception("MergePropContactPhones - Unknown ret value");
                }

                sStep = "Profession";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    string sVal = SafeString(Item1.Profession);

                    // Professions are combined with "/" like the other list fields.
                    if (MergePropStrList(ref sVal, SafeString(Item2.Profession), "/", EStrCompEx.sceTextCompare, false, false, true))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.Profession), SafeString(Item2.Profession), sVal);
                        Item1.Profession = sVal;
                        bChanged = true;
                    }
                }

                sStep = "Sensitivity";
                // This compares enum values as numbers, so Item1 takes Item2's sensitivity when it
                // is higher. The stricter of the two values survives.
                if ((eMode != EMergeItemsMode.DetectOnly) && (Item1.Sensitivity < Item2.Sensitivity))
                {
                    // Both levels are logged in readable form before Item1 is raised.
                    MergeLogAction(sStep, EMergeLogAction.mlaReplace, Sensitivity2Str(Item1.Sensitivity), Sensitivity2Str(Item2.Sensitivity));
                    // An equal or lower Item2 level never lowers Item1.
                    Item1.Sensitivity = Item2.Sensitivity;
                    bChanged = true;
                }

                sStep = "Spouse";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    string sVal = SafeString(Item1.Spouse);

                    // The spouse names are combined, so two differing names are both kept.
                    if (MergePropStrList(ref sVal, SafeString(Item2.Spouse), "/", EStrCompEx.sceTextCompare, false, false, true))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.Spouse), SafeString(Item2.Spouse), sVal);
                        Item1.Spouse = sVal;
                        bChanged = true;
                    }
                }

                // Business and personal home pages are merged separately, each under its own step
                // name.
                sStep = "WebPage:BusinessHomePage";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    string sVal = SafeString(Item1.BusinessHomePage);

                    // Web pages are joined with " / " and compared as HTTP URLs rather than plain
                    // text, using different flags from the other list fields.
                    if (MergePropStrList(ref sVal, SafeString(Item2.BusinessHomePage), " / ", EStrCompEx.sceHttpUrlCompare, true, false, false))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.BusinessHomePage), SafeString(Item2.BusinessHomePage), sVal);
                        Item1.BusinessHomePage = sVal;
                        bChanged = true;
                    }
                }

                sStep = "WebPage:PersonalHomePage";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    string sVal = SafeString(Item1.PersonalHomePage);

                    // Combined with " / " and compared as URLs, with the same flags as the
                    // business page.
                    if (MergePropStrList(ref sVal, SafeString(Item2.PersonalHomePage), " / ", EStrCompEx.sceHttpUrlCompare, true, false, false))
                    {
                        MergeLogAction(sStep, EMergeLogAction.mlaMerge, SafeString(Item1.PersonalHomePage), SafeString(Item2.PersonalHomePage), sVal);
                        Item1.PersonalHomePage = sVal;
                        bChanged = true;
                    }
                }

                sStep = "Account";
                if (eMode != EMergeItemsMode.DetectOnly)
                {
                    // The property tag 0x3A00001F is read as a string and only filled when Item1's
                    // value is empty. Differing values are neither combined nor reported.
                    string sVal = (string)Item1.get_Fields(0x3A00001F);

                    // Item2's value is read only when Item1's is empty.
                    if (IsEmptyString(sVal))
                    {
                        sVal = (string)Item2.get_Fields(0x3A00001F);

                        if (!IsEmptyString(sVal))
                        {
                            MergeLogAction(sStep, EMergeLogAction.mlaSet, sVal);
                            // Written back under the same property tag it was read from.
                            Item1.set_Fields(0x3A00001F, sVal);
                            bChanged = true;

                        }
                    }
                }

                // Children through subject fill only an empty Item1 value. Differing non-empty
                // values are kept from Item1 silently, never combined and never counted.
                sStep = "Children";
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.Children) && !IsEmptyString(Item2.Children))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Children);
                    Item1.Children = Item2.Children;
                    bChanged = true;
                }

                sStep = "ComputerNetworkName";
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.ComputerNetworkName) && !IsEmptyString(Item2.ComputerNetworkName))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.ComputerNetworkName);
                    Item1.ComputerNetworkName = Item2.ComputerNetworkName;
                    bChanged = true;
                }

                sStep = "FileAs";
                // FileAs is filled only when Item1 has none, so Item1's filing name always wins.
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.FileAs) && !IsEmptyString(Item2.FileAs))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.FileAs);
                    Item1.FileAs = Item2.FileAs;
                    bChanged = true;
                }

                sStep = "FTPSite";
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.FTPSite) && !IsEmptyString(Item2.FTPSite))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.FTPSite);
                    Item1.FTPSite = Item2.FTPSite;
                    bChanged = true;
                }

                sStep = "Hobby";
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.Hobby) && !IsEmptyString(Item2.Hobby))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Hobby);
                    Item1.Hobby = Item2.Hobby;
                    bChanged = true;
                }

                sStep = "InternetFreeBusyAddress";
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.InternetFreeBusyAddress) && !IsEmptyString(Item2.InternetFreeBusyAddress))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.InternetFreeBusyAddress);
                    Item1.InternetFreeBusyAddress = Item2.InternetFreeBusyAddress;
                    bChanged = true;
                }

                sStep = "Language";
                // A language is copied only when Item1 has none.
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.Language) && !IsEmptyString(Item2.Language))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Language);
                    Item1.Language = Item2.Language;
                    bChanged = true;
                }

                sStep = "OrganizationalIDNumber";
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.OrganizationalIDNumber) && !IsEmptyString(Item2.OrganizationalIDNumber))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.OrganizationalIDNumber);
                    Item1.OrganizationalIDNumber = Item2.OrganizationalIDNumber;
                    bChanged = true;
                }

                sStep = "Subject";
                // An empty subject on Item1 takes Item2's subject, which is the last plain field
                // filled.
                if ((eMode != EMergeItemsMode.DetectOnly) && IsEmptyString(Item1.Subject) && !IsEmptyString(Item2.Subject))
                {
                    MergeLogAction(sStep, EMergeLogAction.mlaSet, Item2.Subject);
                    Item1.Subject = Item2.Subject;
                    bChanged = true;
                }

                // The user-field merge has no sStep of its own, so an exception thrown here is
                // logged under the "Subject" step.
                if ((eMode != EMergeItemsMode.DetectOnly) && MergePropContactUserFields(Item1, Item2))
                {
                    // Its result only sets bChanged. User fields never add conflicts.
                    bChanged = true;
                }

                // Clears the step name once all field steps are done. Only the result switch runs
                // after this.
                sStep = "";

                // eMode may have been downgraded from Merge. A downgraded call therefore reports
                // mirConflict, and any changes already written to Item1 before the first conflict
                // stay in place.
                switch (eMode)
                {
                    case EMergeItemsMode.DetectOnly:
                        // In DetectOnly, mirOK means no field differed, which the caller can read
                        // as the contacts being equivalent.
                        ret = (iDiffs > 0) ? EMergeItemsResult.mirConflict : EMergeItemsResult.mirOK;

                        // Only a call that was DetectOnly from the start is required to have
                        // changed nothing. A downgraded Merge may already have filled fields.
                        if (eMode == eModeOld)
                            Globals.Log.Assert(!bChanged, "MergeDR.MergeItems_Contacts", "1369");
                        break;
                    case EMergeItemsMode.Merge:
                        // A plain Merge with no conflicts reports whether Item1 was changed.
                        ret = bChanged ? EMergeItemsResult.mirOK : EMergeItemsResult.mirNone;

                        // In plain Merge mode, any conflict would have switched eMode to
                        // DetectOnly, so iDiffs should be 0 here.
                        if (iDiffs > 0)
                        {
                            Globals.Log.Assert(false, "MergeDR.MergeItems_Contacts", "1376");
                            // Kept as a fallback, so an unexpected count still reports a conflict.
                            ret = EMergeItemsResult.mirConflict;
                        }
                        break;
                    case EMergeItemsMode.MergeSkipConflicts:
                        // In MergeSkipConflicts mode, conflicts only fill sConflicts. The result
                        // reflects whether anything changed, not whether conflicts were found.
                        ret = bChanged ? EMergeItemsResult.mirOK : EMergeItemsResult.mirNone;
                        break;
                    default:
                        Globals.Log.Assert(false, "MergeDR.MergeItems_Contacts", "1384");
                        // Any mode outside the three handled ones fails the call without touching
                        // the counts.
                        ret = EMergeItemsResult.mirError;
                        break;
                }
            }
            catch (System.Exception e)
            {
                // sStep names the field being merged when the exception occurred, which is why
                // each step sets it before doing work.
                Globals.Log.Error("MergeDR.MergeItems_Contacts", e, sStep);
                // Item1 keeps whatever fields were written before the exception.
                ret = EMergeItemsResult.mirError;
            }

            // The property wrappers are released on both the success and error paths. They can be
            // null only if creating them failed.
            if (p1 != null)
                p1.Done();

            // Item2's wrapper is released whether or not Item1's existed.
            if (p2 != null)
                p2.Done();

            // The end of the merge is logged with the possibly downgraded mode, not the mode the
            // caller asked for.
            MergeLogEnd(eMode, ret);
            // The caller gets the result, while sConflicts has already been set through the out
            // parameter.
            return ret;
        }
    }
}
