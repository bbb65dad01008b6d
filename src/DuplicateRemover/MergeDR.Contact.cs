/*
 * Merges one preview contact into another field by field, copying or combining values from the
 * second into the first and reporting clashes as conflicts. MergeContactsPreview reads names,
 * middle name, suffix, company, department, job title, web page and photo straight from the
 * PreviewContact objects. For title, phones, addresses and emails it hands PreviewContactProps
 * wrappers to MergePropContact* helpers, which work through the IContactProps members.
 * RdoContactProps gives the same IContactProps surface over a Redemption RDOContactItem. The
 * static merge log level is raised for each preview merge and restored at its end, and each
 * wrapper's Done is called there.
 */
using JaldaRel.IO;
using System;
using System.Drawing;

using System.Windows.Forms;

namespace DuplicateRemover
{
    internal static partial class MergeDR
    {
        /// <summary>
        /// Static, so one value is shared by every call in the process; MergeContactsPreview saves
        /// it, forces Full while it runs and writes the saved value back at ExitFunc.
        /// </summary>
        private static JaldaRel.IO.Log.ELevel m_nMergeLogLevel = JaldaRel.IO.Log.ELevel.Min;

        /// <summary>
        /// Merges Item2 into Item1 and returns mirConflict, mirError, mirOK or mirDirty. Only Item1
        /// is written; Item2 is read only. DetectOnly writes nothing and returns mirOK unless a
        /// conflict or error is found. MergeSkipConflicts logs each conflict and goes on. Any other
        /// mode stops at the first conflict. mirDirty means at least one field of Item1 changed. A
        /// non-null oSO turns on the "similar" rules for first name, last name and company name.
        /// Those rules are allowed only in MergeSkipConflicts mode.
        /// </summary>
        static private EMergeItemsResult MergeContactsPreview(PreviewContact Item1, PreviewContact Item2, EMergeItemsMode nMode, TSimilarContactsMergeOptions oSO)
        {
            // Starts as mirError, so a path that leaves without setting it reports an error.
            EMergeItemsResult nRet = EMergeItemsResult.mirError;
            bool bDirty = false;
            // In detect-only mode every write branch below is skipped, and the set/merge sections
            // that cannot conflict do nothing.
            bool bDetectonly = nMode == EMergeItemsMode.DetectOnly;
            bool bSimilarOptions = oSO != null;
            // The similar-contacts options are meant only for a merge that skips conflicts; this
            // assert logs any other combination but does not stop the merge.
            Globals.Log.Assert(oSO == null || nMode == EMergeItemsMode.MergeSkipConflicts, "MergeDR.MergeContactsPreview", "SimilarContacts merge mode");

            // Declared outside try so the ExitFunc block can call Done on them after both normal
            // and exceptional paths.
            PreviewContactProps oI1 = null, oI2 = null;
            // Each section stores its name here before it starts, so the catch block can log which
            // section threw.
            string sLogAction = "";         // for exceptions while debugging
            JaldaRel.IO.Log.ELevel nOldLevel = m_nMergeLogLevel;
            m_nMergeLogLevel = JaldaRel.IO.Log.ELevel.Full;
            try {
                // MergeLogStart and MergeLogEnd at ExitFunc bracket every log entry written for
                // this pair.
                MergeLogStart(Item1, Item2, nMode);
                // The wrappers point at the same PreviewContact objects, so writes made through
                // oI1 by the title, phone, address and email helpers land in Item1.
                oI1 = new PreviewContactProps(Item1);
                oI2 = new PreviewContactProps(Item2);

                // === If oSO != null - initialize extra Similar Options values ===
                if (oSO != null && !oSO.bInitialized)
                {
                    // Runs once per oSO object: the first call records whether Item1's first, last
                    // and company names were empty, and bInitialized keeps later calls that pass
                    // the same oSO from overwriting those flags.
                    sLogAction = "InitializingSimilarOptions";
                    oSO.bOriginalFirstIsEmpty = IsEmptyString(Item1.FirstName);
                    oSO.bOriginalLastIsEmpty = IsEmptyString(Item1.LastName);
                    oSO.bOriginalCompanyIsEmpty = IsEmptyString(Item1.CompanyName);
                    oSO.bInitialized = true;
                }
                // === Resolving rule needed ===
                sLogAction = "ContactType";
                // The type comes only from first, last and company name; Item2's type is the
                // "opposite" one tested against Item1's.
                EContactType nContactType = GetContactType(Item1.FirstName, Item1.LastName, Item1.CompanyName);
                EContactType nOppositeContactType = GetContactType(Item2.FirstName, Item2.LastName, Item2.CompanyName);
                // An empty contact never conflicts. Two resolved types that differ, such as
                // personal against company, are a conflict. Outside MergeSkipConflicts mode that
                // ends the merge at once.
                if (nContactType != nOppositeContactType && nContactType != EContactType.ctEmptyContact && nOppositeContactType != EContactType.ctEmptyContact) {
                    MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, ContactType2Str(nContactType), ContactType2Str(nOppositeContactType));
                    if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                        nRet = EMergeItemsResult.mirConflict;
                        goto ExitFunc;
                    }
                }

                // Picks the rule used below for company name and department: under the company
                // rule differing values conflict, under the personal rule they are combined.
                bool bCompanyRule;
                // Personal outranks company. Personal plus company (reachable only when conflicts
                // are skipped) gives the personal rule. Company plus empty gives the company rule.
                // Two empty contacts fall to the personal default.
                if (nContactType == EContactType.ctPersonalContact || nOppositeContactType == EContactType.ctPersonalContact)
                    bCompanyRule = false;
                else if (nContactType == EContactType.ctCompanyContact || nOppositeContactType == EContactType.ctCompanyContact)
                    bCompanyRule = true;
                else {
                    // Reached only when neither type is personal or company, which the assert
                    // expects to mean both are empty.
                    Globals.Log.Assert(nContactType == EContactType.ctEmptyContact && nOppositeContactType == EContactType.ctEmptyContact, "MergeDR.MergeContactsPreview", "1480");
                    bCompanyRule = false;   //"if both is unresolvable - result is personal"
                }

                // === First Name + Last Name ===
                sLogAction = "FirstName+LastName";
                // Local copies let Item2's first and last names be swapped for comparison without
                // changing Item2; sFirstName1 and sLastName1 also keep Item1's original values
                // after Item1 is written.
                string sFirstName1 = Item1.FirstName, sLastName1 = Item1.LastName;
                string sFirstName2 = Item2.FirstName, sLastName2 = Item2.LastName;
                bool bReversed = false;
                // Order matters: a matching last name or a matching first name settles the pair as
                // not reversed before any cross match is tried. Example: Item1 John/Smith and
                // Item2 Smith/John fail the two straight tests, but Item1's last "Smith" equals
                // Item2's first "Smith", so the names are taken as reversed. All comparisons
                // ignore case.
                if (!IsEmptyString(sLastName1) && !IsEmptyString(sLastName2) && StrComp(sLastName1, sLastName2, true) == 0) {
                    bReversed = false;
                } else if (!IsEmptyString(sFirstName1) && !IsEmptyString(sFirstName2) && StrComp(sFirstName1, sFirstName2, true) == 0) {
                    bReversed = false;
                } else if (!IsEmptyString(sLastName1) && !IsEmptyString(sFirstName2) && StrComp(sLastName1, sFirstName2, true) == 0) {
                    bReversed = true;
                } else if (!IsEmptyString(sFirstName1) && !IsEmptyString(sLastName2) && StrComp(sFirstName1, sLastName2, true) == 0) {
                    bReversed = true;
                } else 
                    bReversed = false;
                // After this swap the Item2 locals become John/Smith in the example, so the first
                // and last name sections compare like with like.
                if (bReversed) {
                    MergeLogComments("Duplicate has reversed first&last names");
                    // Copy "crossed" values
                    string sTemp = sFirstName2; sFirstName2 = sLastName2; sLastName2 = sTemp;
                }
                sLogAction = "FirstName";
                bool bEmpty1 = IsEmptyString(sFirstName1);
                bool bEmpty2 = IsEmptyString(sFirstName2);
                // Empty first name in Item1 and a value in Item2: the value is copied in. When
                // both are empty, or only Item2's is empty, nothing happens.
                if (bEmpty1 && !bEmpty2 && !bDetectonly) {
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet, sFirstName2);
                    Item1.FirstName = sFirstName2;
                    bDirty = true;
                } else if (!bEmpty1 && !bEmpty2 && StrComp(sFirstName1, sFirstName2, true) != 0) {
                    // Two different non-empty first names are a conflict unless a similar rule
                    // below clears it.
                    bool bReportConflict = true;
                    // Similar rules apply only when Item1's first name was empty when oSO was
                    // initialized.
                    if (bSimilarOptions && oSO.bOriginalFirstIsEmpty) {
                        // StartsWith rule keeps the longer name. Item1 "Jonathan" and Item2 "Jon":
                        // Item1 already starts with Item2, so it is left as is. Item1 "Jon" and
                        // Item2 "Jonathan": the next branch replaces Item1 with "Jonathan". Both
                        // tests ignore case.
                        if (sFirstName1.StartsWith(sFirstName2, StringComparison.OrdinalIgnoreCase)) {
                            MergeLogAction(sLogAction, EMergeLogAction.mlaLeave, sFirstName1, sFirstName2, null, "similar rule \"StartWith\": leave prev longest duplicate value");
                            bReportConflict = false;
                        } else if (sFirstName2.StartsWith(sFirstName1, StringComparison.OrdinalIgnoreCase)) {
                            // In detect-only mode the conflict is still cleared, but Item1 is not
                            // written.
                            if (!bDetectonly) {
                                MergeLogAction(sLogAction, EMergeLogAction.mlaReplace, sFirstName1, sFirstName2, null, "similar rule \"StartWith\": replace prev duplicate value with longest");
                                Item1.FirstName = sFirstName2;
                                bDirty = true;
                            }
                            bReportConflict = false;
                        } else if (StrOneMissChar(sFirstName1, sFirstName2)) {
                            // When StrOneMissChar accepts the pair, Item1 is kept only if strictly
                            // longer. Equal lengths take the else branch, so Item2's value
                            // replaces Item1's.
                            if (sFirstName1.Length > sFirstName2.Length) {
                                MergeLogAction(sLogAction, EMergeLogAction.mlaLeave, sFirstName1, sFirstName2, null, "similar rule \"OneMissChar\": leave prev longest duplicate value");
                                bReportConflict = false;
                            } else {
                                if (!bDetectonly) {
                                    MergeLogAction(sLogAction, EMergeLogAction.mlaReplace, sFirstName1, sFirstName2, null, "similar rule \"OneMissChar\": replace prev duplicate value with longest");
                                    Item1.FirstName = sFirstName2;
                                    bDirty = true;
                                }
                                bReportConflict = false;
                            }
                        }
                    }
                    // A conflict not cleared by a similar rule is logged; in MergeSkipConflicts
                    // mode Item1 keeps its own value and the merge goes on.
                    if (bReportConflict) {
                        MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, sFirstName1, sFirstName2);
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                    }
                }

                // === Middle Name ===
                sLogAction = "MiddleName";
                // bEmpty1 and bEmpty2 are reused here to mean "Item1's field is empty"
                // and "Item2's field is empty" for each following field.
                bEmpty1 = IsEmptyString(Item1.MiddleName);
                // Middle name has no similar rules: an empty Item1 value is filled, and two
                // different non-empty values always conflict.
                bEmpty2 = IsEmptyString(Item2.MiddleName);
                if (bEmpty1 && !bEmpty2 && !bDetectonly) {
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet, Item2.MiddleName);
                    Item1.MiddleName = Item2.MiddleName;
                    bDirty = true;
                } else if (!bEmpty1 && !bEmpty2 && StrComp(Item1.MiddleName, Item2.MiddleName, true) != 0) {
                    MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, Item1.MiddleName, Item2.MiddleName);
                    if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                        nRet = EMergeItemsResult.mirConflict;
                        goto ExitFunc;
                    }
                }

                // === Last Name ===
                sLogAction = "LastName";
                // Uses the locals, so after a reversal Item2's first name is the one compared with
                // Item1's last name.
                bEmpty1 = IsEmptyString(sLastName1);
                bEmpty2 = IsEmptyString(sLastName2);
                if (bEmpty1 && !bEmpty2 && !bDetectonly){
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet, sLastName2);
                    Item1.LastName = sLastName2;
                    bDirty = true;
                } else if (!bEmpty1 && !bEmpty2 && StrComp(sLastName1, sLastName2, true) != 0) {
                    bool bReportConflict = true;
                    // Same StartsWith and OneMissChar rules as first name, gated by Item1's last
                    // name having been empty when oSO was initialized.
                    if (bSimilarOptions && oSO.bOriginalLastIsEmpty) {
                        if (sLastName1.StartsWith(sLastName2, StringComparison.OrdinalIgnoreCase)) {
                            MergeLogAction(sLogAction, EMergeLogAction.mlaLeave, sLastName1, sLastName2, null, "similar rule \"StartWith\": leave prev longest duplicate value");
                            bReportConflict = false;
                        } else if (sLastName2.StartsWith(sLastName1, StringComparison.OrdinalIgnoreCase)) {
                            if (!bDetectonly){
                                MergeLogAction(sLogAction, EMergeLogAction.mlaReplace, sLastName1, sLastName2, null, "similar rule \"StartWith\": replace prev duplicate value with longest");
                                Item1.LastName = sLastName2;
                                bDirty = true;
                            }
                            bReportConflict = false;
                        } else if (StrOneMissChar(sLastName1, sLastName2)) {
                            if (sLastName1.Length > sLastName2.Length) {
                                MergeLogAction(sLogAction, EMergeLogAction.mlaLeave, sLastName1, sLastName2, null, "similar rule \"OneMissChar\": leave prev longest duplicate value");
                                bReportConflict = false;
                            } else {
                                if (!bDetectonly) {
                                    MergeLogAction(sLogAction, EMergeLogAction.mlaReplace, sLastName1, sLastName2, null, "similar rule \"OneMissChar\": replace prev duplicate value with longest");
                                    Item1.LastName = sLastName2;
                                    bDirty = true;
                                }
                                bReportConflict = false;
                            }
                        }
                    }
                    if (bReportConflict) {
                        MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, sLastName1, sLastName2);
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                    }
                }
                
                // === Title ===
                sLogAction = "Title";
                // MergePropContactTitle does the title compare and write through the wrappers and
                // reports mirOK, mirNone or mirConflict. It gets the detect-only flag, not nMode.
                switch (MergePropContactTitle(oI1, oI2, bDetectonly))
                {
                    // mirOK from the helper counts as a change only outside detect-only mode.
                    case EMergeItemsResult.mirOK: if (!bDetectonly) bDirty = true; break;
                    case EMergeItemsResult.mirNone: break;
                    case EMergeItemsResult.mirConflict: 
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                        break;
                    // Any other result is thrown here and becomes mirError in the catch block.
                    default: throw new Exception("Unknown ret value");
                }   //switch ret value

                // === Suffix ===
                sLogAction = "Suffix";
                // Suffix follows the middle-name pattern: fill when empty, conflict when both
                // differ.
                bEmpty1 = IsEmptyString(Item1.Suffix);
                bEmpty2 = IsEmptyString(Item2.Suffix);
                if (bEmpty1 && !bEmpty2 && !bDetectonly){
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet, Item2.Suffix);
                    Item1.Suffix = Item2.Suffix;
                    bDirty = true;
                } else if (!bEmpty1 && !bEmpty2 && StrComp(Item1.Suffix, Item2.Suffix, true) != 0) {
                    MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, Item1.Suffix, Item2.Suffix);
                    if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                        nRet = EMergeItemsResult.mirConflict;
                        goto ExitFunc;
                    }
                }
                
                // === CompanyName ===
                sLogAction = "CompanyName" + (bCompanyRule ? "(CompanyContactsRule)" : "(PersonalContactsRule)");
                // The log action name carries the rule, for example
                // "CompanyName(PersonalContactsRule)", so log lines show which rule settled the
                // company name.
                bEmpty1 = IsEmptyString(Item1.CompanyName);
                bEmpty2 = IsEmptyString(Item2.CompanyName);

                // An empty Item1 company name is always filled from Item2, whatever the rule.
                if (bEmpty1 && !bEmpty2 && !bDetectonly){
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet, Item2.CompanyName);
                    Item1.CompanyName = Item2.CompanyName;
                    bDirty = true;
                } else if (!bEmpty1 && !bEmpty2 && StrComp(Item1.CompanyName, Item2.CompanyName, true) != 0) {
                    // Company rule: two different company names conflict, unless the OneMissChar
                    // similar rule clears it. StartsWith is not tried here.
                    if (bCompanyRule) {
                        bool bReportConflict = true;
                        // bCompanyRule is true only when neither type is personal, as set above,
                        // so this assert checks that link.
                        Globals.Log.Assert(nContactType != EContactType.ctPersonalContact && nOppositeContactType != EContactType.ctPersonalContact, "MergeDR.MergeContactsPreview", "Company582");
                        // Gated by Item1's company name having been empty when oSO was
                        // initialized. Kept or replaced by length, as with the name fields.
                        if (bSimilarOptions && oSO.bOriginalCompanyIsEmpty && StrOneMissChar(Item1.CompanyName, Item2.CompanyName)) {
                            if (Item1.CompanyName.Length > Item2.CompanyName.Length) {
                                MergeLogAction(sLogAction, EMergeLogAction.mlaLeave, Item1.CompanyName, Item2.CompanyName, null, "similar rule \"OneMissChar\": leave prev longest duplicate value");
                                bReportConflict = false;
                            } else {
                                if (!bDetectonly) {
                                    MergeLogAction(sLogAction, EMergeLogAction.mlaReplace, Item1.CompanyName, Item2.CompanyName, null, "similar rule \"OneMissChar\": replace prev duplicate value with longest");
                                    Item1.CompanyName = Item2.CompanyName;
                                    bDirty = true;
                                }
                                bReportConflict = false;
                            }
                        }
                        // When the similar rule settled the value, the conflict logging below is
                        // skipped by jumping to the department section.
                        if (!bReportConflict)
                            goto SkipCompanyCheck;
                        MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, Item1.CompanyName, Item2.CompanyName);
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                    } else {
                        // Personal rule: different company names never conflict. Outside
                        // detect-only mode they are combined with "/" through MergePropStrList.
                        if (!bDetectonly) {
                            // With MergeSkipConflicts a personal/company mismatch can reach this
                            // point, so the assert holds only in the other modes, where such a
                            // mismatch already returned mirConflict.
                            if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                                Globals.Log.Assert(nContactType != EContactType.ctCompanyContact && nOppositeContactType != EContactType.ctCompanyContact, "MergeDR.MergeContactsPreview", "Company589");
                            }
                            string sResult = Item1.CompanyName;
                            // sResult goes in as Item1's value; when MergePropStrList returns true
                            // it holds the combined value that is logged and stored in Item1.
                            if (MergePropStrList(ref sResult, Item2.CompanyName, "/", EStrCompEx.sceTextCompare, false, false, true)) {
                                MergeLogAction(sLogAction, EMergeLogAction.mlaMerge, Item1.CompanyName, Item2.CompanyName, sResult);
                                Item1.CompanyName = sResult;
                                bDirty = true;
                            }
                        }
                    }
                }
            // Target of the jump used when a similar rule settled the company name.
            SkipCompanyCheck:

                // === Department ===
                sLogAction = "Department" + (bCompanyRule ? "(CompanyContactsRule)" : "(PersonalContactsRule)");
                // Department uses the same company/personal split as company name but has no
                // similar rule: under the company rule two different values always conflict.
                bEmpty1 = IsEmptyString(Item1.Department);
                bEmpty2 = IsEmptyString(Item2.Department);
                if (bEmpty1 && !bEmpty2 && !bDetectonly){
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet, Item2.Department);
                    Item1.Department = Item2.Department;
                    bDirty = true;
                } else if (!bEmpty1 && !bEmpty2 && StrComp(Item1.Department, Item2.Department, true) != 0) {
                    if (bCompanyRule) {
                        Globals.Log.Assert(nContactType != EContactType.ctPersonalContact && nOppositeContactType != EContactType.ctPersonalContact, "MergeDR.MergeContactsPreview", "Department618");
                        MergeLogAction(sLogAction, EMergeLogAction.mlaConflict, Item1.Department, Item2.Department);
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                    } else {
                        if (!bDetectonly) {
                            if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                                Globals.Log.Assert(nContactType != EContactType.ctCompanyContact && nOppositeContactType != EContactType.ctCompanyContact, "MergeDR.MergeContactsPreview", "Department625");
                            }
                            string sResult = Item1.Department;
                            if (MergePropStrList(ref sResult, Item2.Department, "/", EStrCompEx.sceTextCompare, false, false, true)) {
                                MergeLogAction(sLogAction, EMergeLogAction.mlaMerge, Item1.Department, Item2.Department, sResult);
                                Item1.Department = sResult;
                                bDirty = true;
                            }
                        }
                    }
                }
                
                // === Phone Numbers ===
                sLogAction = "Phones";
                // Phones, addresses and emails are merged by helpers through the oI1/oI2 wrappers;
                // these take the full mode rather than just the detect-only flag.
                switch (MergePropContactPhones(oI1, oI2, nMode))
                {
                    case EMergeItemsResult.mirOK: if (!bDetectonly) bDirty = true; break;
                    case EMergeItemsResult.mirNone: break;
                    case EMergeItemsResult.mirConflict: 
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                        break;
                    default: throw new Exception("MergePropContactPhones - Unknown ret value");
                }   //switch ret value

                // === Addresses ===
                sLogAction = "Addresses";
                // Same result handling as phones: mirConflict exits unless conflicts are skipped,
                // and an unknown result becomes mirError via the catch block.
                switch (MergePropContactAddresses(oI1, oI2, nMode))
                {
                    case EMergeItemsResult.mirOK: if (!bDetectonly) bDirty = true; break;
                    case EMergeItemsResult.mirNone: break;
                    case EMergeItemsResult.mirConflict:
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                        break;
                    default: throw new Exception("MergePropContactAddresses - Unknown ret value");
                }   //switch ret value

                // === Emails ===
                sLogAction = "Emails";
                // Same result handling for the three e-mail slots.
                switch (MergePropContactEmails(oI1, oI2, nMode))
                {
                    case EMergeItemsResult.mirOK: if (!bDetectonly) bDirty = true; break;
                    case EMergeItemsResult.mirNone: break;
                    case EMergeItemsResult.mirConflict:
                        if (nMode != EMergeItemsMode.MergeSkipConflicts) {
                            nRet = EMergeItemsResult.mirConflict;
                            goto ExitFunc;
                        }
                        break;
                    default: throw new Exception("MergePropContactEmails - Unknown ret value");
                }   //switch ret value

                // === JobTitle ===
                sLogAction = "JobTitle";
                // Job title never conflicts; outside detect-only mode the two values are combined
                // with "/".
                if (!bDetectonly) {
                    // SafeString wraps both values here before MergePropStrList is called, unlike
                    // the company and department merges, which pass the raw properties.
                    string sResult = SafeString(Item1.JobTitle);
                    if (MergePropStrList(ref sResult, SafeString(Item2.JobTitle), "/", EStrCompEx.sceTextCompare, false, false, true)) {
                        MergeLogAction(sLogAction, EMergeLogAction.mlaMerge, SafeString(Item1.JobTitle), SafeString(Item2.JobTitle), sResult);
                        Item1.JobTitle = sResult;
                        bDirty = true;
                    }
                }

                // === BusinessHomePage === (WebPage)
                sLogAction = "WebPage:BusinessHomePage";
                if (!bDetectonly) {
                    string sResult = SafeString(Item1.BusinessHomePage);
                    // Web pages are combined with " / " and compared with the HTTP URL comparison
                    // mode.
                    if (MergePropStrList(ref sResult, SafeString(Item2.BusinessHomePage), " / ", EStrCompEx.sceHttpUrlCompare, true, false, false)) {
                        MergeLogAction(sLogAction, EMergeLogAction.mlaMerge, SafeString(Item1.BusinessHomePage), SafeString(Item2.BusinessHomePage), sResult);
                        Item1.BusinessHomePage = sResult;
                        bDirty = true;
                    }
                }

                // === Photo ===
                sLogAction = "Photo";
                // A photo is only added, never replaced: Item1 must have none and Item2 must have
                // one.
                if (!bDetectonly && Item1.Photo == null && Item2.Photo != null) {
                    MergeLogAction(sLogAction, EMergeLogAction.mlaSet);
                    // Clone gives Item1 its own image object rather than the one Item2 holds.
                    Item1.Photo = (Bitmap)Item2.Photo.Clone();
                    bDirty = true;
                }

                sLogAction = "";        // for exceptions while debugging
                // Reached only when no conflict ended the merge early. A detect-only run gives
                // mirOK, and a merge gives mirDirty if any field of Item1 changed.
                if (!bDetectonly)
                    nRet = bDirty ? EMergeItemsResult.mirDirty : EMergeItemsResult.mirOK;
                else {
                    // Detect-only runs must not have changed anything; the assert logs it if
                    // bDirty was set.
                    nRet = EMergeItemsResult.mirOK;
                    Globals.Log.Assert(!bDirty, "MergeDR.MergeContactsPreview", "Not bDirty");
                }
            } catch (Exception E) {
                // sLogAction names the section that threw; it is empty if the throw came after all
                // sections were done.
                Globals.Log.Error("MergeDR.MergeContactsPreview", E, sLogAction);
                nRet = EMergeItemsResult.mirError;
            }
        // Every path ends here: a conflict jump, normal completion, or a caught exception.
        ExitFunc:
            if (oI1 != null)
                oI1.Done();
            // Done drops the wrapper's reference to its contact; each wrapper is checked for null
            // because an exception may come before it is created.
            if (oI2 != null)
                oI2.Done();
            // Closes the log block begun by MergeLogStart, with the final result.
            MergeLogEnd(nMode, nRet);
            // Puts back the log level saved on entry.
            m_nMergeLogLevel = nOldLevel;
            return nRet;
        }
        /// <summary>
        /// Holds one postal address as plain strings so addresses can be compared and copied
        /// between contacts.
        /// </summary>
        private class TContactAddress
        {
            public string sCity, sCountry;
            public string sPostalCode, sPostOfficeBox;
            public string sState, sStreet, sFullAddress;
            
            public bool _bDirty;
            /// <summary>
            /// Starts as capINVALID; the read methods shown leave it there.
            /// </summary>
            public EContactAddressProp _nSrcProp = EContactAddressProp.capINVALID;

            public TContactAddress() { }
            /// <summary>
            /// Copies every field, the string references and both flags included, so the new object
            /// starts in the same state as oOther.
            /// </summary>
            public TContactAddress(TContactAddress oOther)
            {
                sCity = oOther.sCity; sCountry = oOther.sCountry;
                sPostalCode = oOther.sPostalCode; sPostOfficeBox = oOther.sPostOfficeBox;
                sState = oOther.sState; sStreet = oOther.sStreet; sFullAddress = oOther.sFullAddress;

                _bDirty = oOther._bDirty;
                _nSrcProp = oOther._nSrcProp;
            }
        }
        /// <summary>
        /// Holds one e-mail slot. Every string starts as "", so a slot left unread still has empty
        /// values rather than nulls.
        /// </summary>
        private class TContactEmail
        {
            /// <summary>
            /// An unread field stays "".
            /// </summary>
            public string sEmailAddress = "", sEmailAddressType = "", sEmailDisplayName = "", sEmailEntryID = "";

            public bool _bMerged = false;
        }
        private class RdoContactProps : IContactProps
        {
            /// <summary>
            /// Cleared by Done, so any member called after Done has no contact to use.
            /// </summary>
            Redemption.RDOContactItem m_oContact = null;

            public RdoContactProps(Redemption.RDOContactItem oContact)
            {
                m_oContact = oContact;
            }
            public void Done()
            {
                m_oContact = null;
            }
            /// <summary>
            /// Both phone members just pass the stored contact to the shared read and write
            /// helpers.
            /// </summary>
            string IContactProps.ReadPhone(EContactPhoneProp nPhone) { return MergePropContactPhones_Read(m_oContact, nPhone); }
            void IContactProps.WritePhone(EContactPhoneProp nPhone, string value) { MergePropContactPhones_Write(m_oContact, nPhone, value); }

            /// <summary>
            /// A new TContactAddress is returned each time and filled by the shared read helper.
            /// </summary>
            TContactAddress IContactProps.ReadAddress(EContactAddressProp nAddress)
            {
                TContactAddress oRet = new TContactAddress();
                MergePropContactAddresses_Read(m_oContact, nAddress, oRet);
                return oRet;
            }
            void IContactProps.WriteAddress(EContactAddressProp nAddress, TContactAddress value)
            {
                // Both flags passed to the write helper are true on every call.
                MergePropContactAddresses_Write(m_oContact, nAddress, value, true, true);
            }

            /// <summary>
            /// The slot number runs from 1 to 3; any other number throws.
            /// </summary>
            TContactEmail IContactProps.ReadEmail(int iEmail)
            {
                TContactEmail oRet = new TContactEmail();
                switch (iEmail) {
                    case 1:
                        oRet.sEmailAddress = SafeString(m_oContact.Email1Address);
                        // Type, display name and entry ID are read only when the slot has an
                        // address, so an empty slot comes back with those three left at "".
                        if (!IsEmptyString(oRet.sEmailAddress)) {
                            oRet.sEmailAddressType = SafeString(m_oContact.Email1AddressType);
                            oRet.sEmailDisplayName = SafeString(m_oContact.Email1DisplayName);
                            oRet.sEmailEntryID = SafeString(m_oContact.Email1EntryID);
                        }
                        break;
                    case 2:
                        oRet.sEmailAddress = SafeString(m_oContact.Email2Address);
                        if (!IsEmptyString(oRet.sEmailAddress)) {
                            oRet.sEmailAddressType = SafeString(m_oContact.Email2AddressType);
                            oRet.sEmailDisplayName = SafeString(m_oContact.Email2DisplayName);
                            oRet.sEmailEntryID = SafeString(m_oContact.Email2EntryID);
                        }
                        break;
                    case 3:
                        oRet.sEmailAddress = SafeString(m_oContact.Email3Address);
                        if (!IsEmptyString(oRet.sEmailAddress)) {
                            oRet.sEmailAddressType = SafeString(m_oContact.Email3AddressType);
                            oRet.sEmailDisplayName = SafeString(m_oContact.Email3DisplayName);
                            oRet.sEmailEntryID = SafeString(m_oContact.Email3EntryID);
                        }
                        break;
                    default: throw new Exception("Invalid EmailIndex(" + iEmail.ToString() + ")");
                }   //switch Email
                return oRet;
            }
            /// <summary>
            /// Writes entry ID, address and type from v to the chosen slot, 1 to 3; any other slot
            /// throws.
            /// </summary>
            void IContactProps.WriteEmail(int iEmail, TContactEmail v)
            {
                switch (iEmail) {
                    case 1:
                        m_oContact.Email1EntryID = v.sEmailEntryID;
                        m_oContact.Email1Address = v.sEmailAddress;
                        m_oContact.Email1AddressType = v.sEmailAddressType;
                        // The display name is set to "" on each write; v.sEmailDisplayName is not
                        // used.
                        m_oContact.Email1DisplayName = "";
                        break;
                    case 2:
                        m_oContact.Email2EntryID = v.sEmailEntryID;
                        m_oContact.Email2Address = v.sEmailAddress;
                        m_oContact.Email2AddressType = v.sEmailAddressType;
                        m_oContact.Email2DisplayName = "";
                        break;
                    case 3:
                        m_oContact.Email3EntryID = v.sEmailEntryID;
                        m_oContact.Email3Address = v.sEmailAddress;
                        m_oContact.Email3AddressType = v.sEmailAddressType;
                        m_oContact.Email3DisplayName = "";
                        break;
                    default: throw new Exception("Invalid EmailIndex(" + iEmail.ToString() + ")");
                }   //switch Email
            }

            /// <summary>
            /// Reads and writes the contact's Title directly, with no conversion.
            /// </summary>
            string IContactProps.Title
            {
                get { return m_oContact.Title; }
                set { m_oContact.Title = value; }
            }
        }
        private partial class PreviewContactProps : IContactProps
        {
            /// <summary>
            /// The PreviewContact being read and written. Done sets it to null.
            /// </summary>
            public PreviewContact m_c = null;

            /// <summary>
            /// The wrapper reads and writes this same object, so its changes appear in the
            /// PreviewContact the caller passed.
            /// </summary>
            public PreviewContactProps(PreviewContact oContact)
            {
                m_c = oContact;
            }
            /// <summary>
            /// Called from ExitFunc in MergeContactsPreview once the merge of the pair is over.
            /// </summary>
            public void Done()
            {
                m_c = null;
            }
            /// <summary>
            /// Maps each of the 19 phone kinds to its PreviewContact property. An unmapped value
            /// throws.
            /// </summary>
            string IContactProps.ReadPhone(EContactPhoneProp nPhone)
            {
                switch (nPhone) {
                    case EContactPhoneProp.cppAssistant: return m_c.AssistantTelephoneNumber;
                    case EContactPhoneProp.cppBusiness: return m_c.BusinessTelephoneNumber;
                    case EContactPhoneProp.cppBusiness2: return m_c.Business2TelephoneNumber;
                    case EContactPhoneProp.cppBusinessFax: return m_c.BusinessFaxNumber;
                    case EContactPhoneProp.cppCallback: return m_c.CallbackTelephoneNumber;
                    case EContactPhoneProp.cppCar: return m_c.CarTelephoneNumber;
                    case EContactPhoneProp.cppCompany: return m_c.CompanyMainTelephoneNumber;
                    case EContactPhoneProp.cppHome: return m_c.HomeTelephoneNumber;
                    case EContactPhoneProp.cppHome2: return m_c.Home2TelephoneNumber;
                    case EContactPhoneProp.cppHomeFax: return m_c.HomeFaxNumber;
                    case EContactPhoneProp.cppISDN: return m_c.ISDNNumber;
                    case EContactPhoneProp.cppMobile: return m_c.MobileTelephoneNumber;
                    case EContactPhoneProp.cppOther: return m_c.OtherTelephoneNumber;
                    case EContactPhoneProp.cppOtherFax: return m_c.OtherFaxNumber;
                    case EContactPhoneProp.cppPager: return m_c.PagerNumber;
                    case EContactPhoneProp.cppPrimary: return m_c.PrimaryTelephoneNumber;
                    case EContactPhoneProp.cppRadio: return m_c.RadioTelephoneNumber;
                    case EContactPhoneProp.cppTelex: return m_c.TelexNumber;
                    case EContactPhoneProp.cppTTYTDD: return m_c.TTYTDDTelephoneNumber;
                    default: throw new Exception("Invalid Phone(" + nPhone.ToString() + ")");
                }   //switch Phone
            }
            /// <summary>
            /// Mirrors ReadPhone for writes: same 19 kinds mapped to the same properties. Any other
            /// value throws.
            /// </summary>
            void IContactProps.WritePhone(EContactPhoneProp nPhone, string value)
            {
                switch (nPhone) {
                    case EContactPhoneProp.cppAssistant: m_c.AssistantTelephoneNumber = value; break;
                    case EContactPhoneProp.cppBusiness: m_c.BusinessTelephoneNumber = value; break;
                    case EContactPhoneProp.cppBusiness2: m_c.Business2TelephoneNumber = value; break;
                    case EContactPhoneProp.cppBusinessFax: m_c.BusinessFaxNumber = value; break;
                    case EContactPhoneProp.cppCallback: m_c.CallbackTelephoneNumber = value; break;
                    case EContactPhoneProp.cppCar: m_c.CarTelephoneNumber = value; break;
                    case EContactPhoneProp.cppCompany: m_c.CompanyMainTelephoneNumber = value; break;
                    case EContactPhoneProp.cppHome: m_c.HomeTelephoneNumber = value; break;
                    case EContactPhoneProp.cppHome2: m_c.Home2TelephoneNumber = value; break;
                    case EContactPhoneProp.cppHomeFax: m_c.HomeFaxNumber = value; break;
                    case EContactPhoneProp.cppISDN: m_c.ISDNNumber = value; break;
                    case EContactPhoneProp.cppMobile: m_c.MobileTelephoneNumber = value; break;
                    case EContactPhoneProp.cppOther: m_c.OtherTelephoneNumber = value; break;
                    case EContactPhoneProp.cppOtherFax: m_c.OtherFaxNumber = value; break;
                    case EContactPhoneProp.cppPager: m_c.PagerNumber = value; break;
                    case EContactPhoneProp.cppPrimary: m_c.PrimaryTelephoneNumber = value; break;
                    case EContactPhoneProp.cppRadio: m_c.RadioTelephoneNumber = value; break;
                    case EContactPhoneProp.cppTelex: m_c.TelexNumber = value; break;
                    case EContactPhoneProp.cppTTYTDD: m_c.TTYTDDTelephoneNumber = value; break;
                    default: throw new Exception("Invalid Phone(" + nPhone.ToString() + ")");
                }   //switch Phone
            }
            /// <summary>
            /// Selects the business, home or other address object, then copies its seven fields
            /// into a new TContactAddress.
            /// </summary>
            TContactAddress IContactProps.ReadAddress(EContactAddressProp nAddress)
            {
                TContactAddress oRet = new TContactAddress();
                PreviewContact.TAddress oA = null;
                switch (nAddress) {
                    case EContactAddressProp.capBusiness: oA = m_c.BusinessAddress; break;
                    case EContactAddressProp.capHome: oA = m_c.HomeAddress; break;
                    case EContactAddressProp.capOther: oA = m_c.OtherAddress; break; 
                    default: throw new Exception("Invalid EContactAddressProp(" + nAddress.ToString() + ")");
                }   //switch ap
                // Values are copied as they are, so null fields in the PreviewContact address stay
                // null here.
                oRet.sCity = oA.City;
                oRet.sCountry = oA.Country;
                oRet.sPostalCode = oA.PostalCode;
                oRet.sPostOfficeBox = oA.PostOfficeBox;
                oRet.sState = oA.State;
                oRet.sStreet = oA.Street;
                oRet.sFullAddress = oA.FullAddress;
                // _bDirty stays false and _nSrcProp stays capINVALID on the returned object.
                return oRet;
            }
        }   //class

    }   //class
}   //namespace
