/*
 * Shows the closing page of each wizard stage: the figures for duplicates, junk contacts and
 * similar contacts, and the button that starts the next stage. State comes from the shared
 * Wizard.fp. PageMode derives from its mode, progress mode and cancel flag, and PageAction from
 * that mode plus the found counts. OnPageEnter saves the Next and Cancel button properties.
 * InitPage then sets captions and hints from the lang control, and InitPageStats_ fills the counts
 * and lays out either the per-line panel or the processed-out-of-found grid. Button clicks set
 * Wizard.fp's mode before changing page, and OnPageLeave restores the buttons.
 */
namespace DuplicateRemover
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using JaldaRel.Licensing.Wrapper;

#pragma warning disable 1591    // Missing XML comment for publicly visible type or member

    internal partial class CtlWizard2PageDone : CtlWizardPageBase
    {
        #region Private Types

#region Private Types - enums
        //  Flags can't be combined within a switch statement

        [Flags]
        private enum EPageStat
        {
            /// <summary>
            /// None is the empty set and every other member is a single bit. The layout loops walk
            /// bits from 1 upward, so a stat's bit order is also its top-to-bottom line order on
            /// panStats.
            /// </summary>
            None                = 0,
            DupsFound           = 0x00000001,
            DupsMerged          = 0x00000002,
            DupsDeleted         = 0x00000004,
            DupsConflicts       = 0x00000008,
            JunksFound          = 0x00000010,
            JunksEdited         = 0x00000020,
            JunksDeleted        = 0x00000040,
            PossibleSimilarsFound=0x00000080,
            SimilarsFound       = 0x00000100,
            SimilarsMerged      = 0x00000200,
            SimilarsDeleted     = 0x00000400,
        };

        /// <summary>
        /// Says which results the page describes, worked out on each read by GetPageMode. The names
        /// double as suffixes of lang keys such as Stats_DupsRemoved and Folder_Junks.
        /// </summary>
        private enum EPageMode
        {
            DupsSearched        = 1,
            DupsRemoved         = 2,
            Junks               = 3,
            Similars            = 4,
            Cancelled           = 5,
        }

        /// <summary>
        /// What Next does from this page, chosen by PageAction. The names are also lang key
        /// suffixes, as in Next_SearchSimilars or NextHint_ViewJunks.
        /// </summary>
        private enum EPageAction
        {
            DupsRemove          = 1,
            ViewJunks           = 3,
            SearchSimilars      = 4,
            RestartWizard       = 5,
        }
#endregion Private Types - enums

        #endregion Private Types

        #region Private Consts
        /// <summary>
        /// Module name passed to the log assert that lblStat_get raises for an unmapped stat.
        /// </summary>
        private const string dbgMODULENAME = "CtlWizardPageFinish";

        /// <summary>
        /// Wizard-specific button ids recast as EWizardButton constants so they can be case labels
        /// in OnWizardButtonClick and keys for GetWizardButton. The code below treats a null button
        /// returned for them as absent.
        /// </summary>
        private const EWizardButton wbSkip                  = (EWizardButton) EWizard2Button.wbSkip;
        private const EWizardButton wbReviewSearchResults   = (EWizardButton) EWizard2Button.wbReviewAndMerge;
        #endregion Private Consts

        #region Private Vars, Consts

        /// <summary>
        /// Set from the debug menu. When false, InitPageStats_ zeroes the conflict count and hides
        /// the conflicts line.
        /// </summary>
        private bool                        m_bShowConflicts    = true;

        /// <summary>
        /// Last banner visibility set through picBanner_Visible. It stays null until first set, and
        /// the getter reads null as visible, which matches the designer. So the first InitPage on
        /// an activated product hides the banner and enlarges the stats area.
        /// </summary>
        private bool?                       m_picBanner_pbVisible = null;
        /// <summary>
        /// The setter updates both the control and the backing field; the getter reads only the
        /// field.
        /// </summary>
        private bool                        picBanner_Visible
        {
            get { return  !m_picBanner_pbVisible.HasValue  ||  m_picBanner_pbVisible.Value; }
            set
            {
                picBanner.Visible   = value;
                m_picBanner_pbVisible= value;
            }
        }

        /// <summary>
        /// Never set in this class. When true, the merged, deleted and edited lines show even at
        /// zero; when false, only nonzero ones show, plus one fallback line per group.
        /// </summary>
        private bool                        m_bShowZeroProcessedStats = false;

        /// <summary>
        /// Next and Cancel properties saved on entry, because InitPage rewrites their text and
        /// font. OnPageLeave restores and clears them, and InitPage uses their fonts as the
        /// non-bold base.
        /// </summary>
        private CtlWizardBase.TWizardButtonProps m_propsNext;
        private CtlWizardBase.TWizardButtonProps m_propsCancel;

        #endregion Private Vars, Consts

        #region Init, cleanup
        /// <summary>
        /// Clears the designer placeholder texts and counts and overlays panStats2 on panStats. It
        /// also records the stats origin and left column so later layouts can park either panel
        /// off-screen and bring it back.
        /// </summary>
        public CtlWizard2PageDone( 
                CtlWizardBase       wizard,
                string              key )  
            : base( wizard, key )
        {
            InitializeComponent();

            // The borders drawn in the designer are removed at runtime.
            panStats.BorderStyle= BorderStyle.None;
            lblFolder.Text      = "";
            lblStats.Text       = "";
            lblNextHint.Text    = "";
            ctlFolder.FolderPath= "";
            lblStat_DupsFound_count.Text   = "";
            lblStat_DupsMerged_count.Text  = "";
            lblStat_DupsDeleted_count.Text = "";
            lblStat_DupsConflicts_count.Text= "";
            lblStat_JunksFound_count.Text  = "";
            lblStat_JunksEdited_count.Text = "";
            lblStat_JunksDeleted_count.Text= "";
            lblStat_SimilarsFound_count.Text = "";
            lblStat_SimilarsMerged_count.Text= "";
            lblStat_SimilarsDeleted_count.Text= "";

            // panStats2 takes panStats' place and size, so both panels share one layout area and
            // the same line-height rules.
            panStats2.Location  = panStats.Location;
            panStats2.Size      = panStats.Size;
            panStats2.BorderStyle= BorderStyle.None;
            lblStat2_Dups1_countProcessed.Text= "";
            lblStat2_Dups3_countFound.Text  = "";
            lblStat2_Junks1_countProcessed.Text= "";
            lblStat2_Junks3_countFound.Text = "";
            lblStat2_Similars1_countProcessed.Text= "";
            lblStat2_Similars3_countFound.Text= "";

            m_ptPanStatsLocation = WinApi.Scale( panStats.Location );   // For layout reasons original pan_Stats location is designed for PageMode.DupsRemoved, array of sections is built for PageMode.Similars.
                                                                        // Hence for other modes, panStats will be removed, and so we need to store its orginal location

            m_nStatsLeft        = (int) ( lblStat_DupsFound_count.Left * WinApi.PrimaryDPIScaleFactor.Width );
            // int.MaxValue sets every flag bit, so all eleven mapped stat lines get the bold font.
            // Passing false suppresses the assert lblStat_get would raise for the unmapped higher
            // bits the loop also visits.
            panStats_SetBold( (EPageStat) int.MaxValue, false );
            picBanner.Cursor    = WinApi.CursorHand;
        }

        /// <summary>
        /// Read-only height of the bottom-docked purchase banner, 80 pixels in the designer.
        /// </summary>
        public int BannerHeight
        {
            get { return picBanner.Height; }
        }

        #endregion Init, cleanup

        #region Misc stuff
        /// <summary>
        /// Re-evaluated on every read, so it tracks Wizard.fp changes made by the navigation
        /// helpers. A cancelling run reads as Cancelled.
        /// </summary>
        private static EPageMode PageMode
        {
            get { return GetPageMode(); }
        }

        /// <summary>
        /// Cancelling wins unless bIgnoreCancell is set. Normal mode splits by progress: searching
        /// gives DupsSearched and processing gives DupsRemoved. Junk and similar modes map
        /// directly.
        /// </summary>
        private static EPageMode GetPageMode( bool bIgnoreCancell = false )
        {
            if( Wizard.fp.Progress_bCancelling  &&  ! bIgnoreCancell )
            {
                return EPageMode.Cancelled;
            }
            else switch( Wizard.fp.nMode )
            {
                case EWizardMode.Normal:                // Dup[dicate Remove
                {
                    switch( Wizard.fp.Progress_nMode )
                    {
                        case EProgressMode.epmSearching:
                            return EPageMode.DupsSearched;
                        
                        case EProgressMode.epmProcessing:
                            return EPageMode.DupsRemoved;

                        // Any other progress mode is logged and treated as if processing had run.
                        default:
                            Globals.Log.Assert( false, "CtlWizardPageFinish.GetPageMode", "73" );
                            goto case EProgressMode.epmProcessing;
                    }
                }
                case EWizardMode.JunkContacts:
                    return EPageMode.Junks;

                case EWizardMode.SimilarContacts:
                    return EPageMode.Similars;

                // Any other wizard mode, including SimilarContactsSel, which InitPage asserts
                // should not reach this page, is logged and shown as Similars.
                default:
                    Globals.Log.Assert( false, "CtlWizardPageFinish.GetPageMode", "81" );
                    goto case EWizardMode.SimilarContacts;
            }
        }

        /// <summary>
        /// Chooses the next step by falling through the stages. A search that found duplicates
        /// offers removal. Otherwise a non-contact folder ends the wizard, found junks are shown,
        /// or else a similar-contacts search follows. Example: a search in a contact folder finding
        /// 0 duplicates and 3 junks yields ViewJunks.
        /// </summary>
        private static EPageAction PageAction
        {
            get
            {
                switch( PageMode )
                {
                    case EPageMode.DupsSearched:
                        // The found count includes distribution-list member duplicates, the same
                        // figure InitPageStats_ shows as Found.
                        if( Wizard.fp.Stats.Duplicates + Wizard.fp.StatsDL_cMembersDuplicates > 0 )
                        {
                            return EPageAction.DupsRemove;
                        }
                        goto case EPageMode.DupsRemoved;


                    case EPageMode.DupsRemoved:
                        // Junk and similar contacts exist only in contact folders (FormWizard may search others).
                        if( ! Globals.IsContactFolder( Wizard.fp.oFolder ) )
                        {
                            return EPageAction.RestartWizard;
                        }
                        if( Wizard.fp.StatsJC_Found > 0)
                        {
                            return EPageAction.ViewJunks;
                        }
                        // With no junks found, the junk stage is skipped and the similar search is
                        // offered directly.
                        goto case EPageMode.Junks;


                    case EPageMode.Junks:
                        return EPageAction.SearchSimilars;


                    case EPageMode.Similars:
                        return EPageAction.RestartWizard;


                    // A cancelled run always ends the wizard rather than moving to the next stage.
                    case EPageMode.Cancelled:
                        return EPageAction.RestartWizard;


                    default:
                        Globals.Log.Assert( false, "CtlWizardPageFinish.PageAction", "140" );
                        return EPageAction.RestartWizard;
                }
            }
        }


        /// <summary>
        /// True when Next would restart the wizard, meaning no further stage remains for the
        /// current results.
        /// </summary>
        public static bool IsFinalStep
        {
            get { return PageAction == EPageAction.RestartWizard; }
        }

        #endregion Misc stuff
        #region Private Ops - General

        /// <summary>
        /// Review-and-merge is offered only right after a search that found duplicates, and only
        /// while the found groups still have items selectable for processing. Null groups count as
        /// zero.
        /// </summary>
        private static bool IsReviewAndMergeAvailable
        {
            get
            {
                int nScheduled = Wizard.fp.oFoundGroups == null
                    ? 0
                    : Wizard.fp.oFoundGroups.Selectable4ProcessingCount( true );
                return PageMode == EPageMode.DupsSearched  &&  PageAction == EPageAction.DupsRemove
                      &&  nScheduled > 0;
            }
        }

        #endregion Private Ops

        #region Event Handlers
        /// <summary>
        /// Opens the purchase page tagged with the stage the user was on. Cancelling is ignored, so
        /// a cancelled run still reports its stage.
        /// </summary>
        private void picBanner_Click( object sender, EventArgs e )
        {
            EBuyOnlineUtmSource eSource;
            EBuyOnlineUtmMedium eMedium;

            if( m_wizard is FormWizard ) { ((FormWizard) m_wizard).BuyOnlineWithUtm(); return; }   // the old wizard tags by its mode

            const bool bIgnoreCancell= true;
            switch( GetPageMode( bIgnoreCancell ) )
            {
                case EPageMode.DupsSearched:
                case EPageMode.DupsRemoved:
                    eSource     = EBuyOnlineUtmSource._1stwizardstep;
                    eMedium     = EBuyOnlineUtmMedium._1stwizardstep_button;
                    break;
                case EPageMode.Junks:
                    eSource     = EBuyOnlineUtmSource._2ndwizardstep;
                    eMedium     = EBuyOnlineUtmMedium._2ndwizardstep_button;
                    break;
                case EPageMode.Similars:
                    eSource     = EBuyOnlineUtmSource._3rdwizardstep;
                    eMedium     = EBuyOnlineUtmMedium._3rdwizardstep_button;
                    break;

                // Cancelled cannot arrive here because cancelling is ignored; unknown modes are
                // logged and tagged as the third step.
                default:
                    Globals.Log.Assert( false, "CtlWizardPageFinish.picBanner_Click", "PageMode" );
                    goto case EPageMode.Similars;
            }

            Globals.BuyOnline( 
                  eSource, 
                  eMedium, 
                  EBuyOnlineCampaign._duplicateremoveraddin);
        }

        private void lblStat_DupsConflicts_text_LinkClicked( 
                    Object sender, 
                    LinkLabelLinkClickedEventArgs e)
        {
            // Displays the corresponding help file
            Globals.Lib.ShowContextHelp( "Wizard_Conflicts.htm" );
        }
        #endregion Event Hanlders

        #region Public Overrides

        /// <summary>
        /// Callback, invoked when the page properly initialized from the designer.
        /// Allows additional page initialization, such as links
        /// which can be initialized only due to designer limitiations.
        /// </summary>
        public override void OnPageLocalized()
        {
            // Sets up the link on the localized conflicts text, since the designer leaves its
            // LinkArea empty.
            Globals.LinkLabel_SetLink( lblStat_DupsConflicts_text, lblStat_DupsConflicts_text.Text );

            // Re-reads the left column and the panStats origin after localization, replacing the
            // constructor's values. Unlike the constructor, the label's Left is taken as is,
            // without the DPI factor.
            m_nStatsLeft        = lblStat_DupsFound_count.Left;
            m_ptPanStatsLocation= WinApi.Scale( panStats.Location );
            // Hidden by moving it beyond the control's bounds rather than through Visible.
            // InitPageStats_ moves it back only in Similars mode.
            panStats2.Location  = new Point( Width * 2, Height * 2 );   // move stats2 out of sight
        }


        /// <summary>
        /// Saves the Next/Cancel properties before InitPage changes them, then shows and enables
        /// Back, which OnPageLeave disables again.
        /// </summary>
        public override void OnPageEnter() 
        {
            m_propsNext         = m_wizard.GetWizardButtonProps( EWizardButton.wbNext );
            m_propsCancel       = m_wizard.GetWizardButtonProps( EWizardButton.wbCancel );
            InitPage();
            ButtonBase btnBack  = m_wizard.GetWizardButton( EWizardButton.wbBack );
            btnBack.Enabled     = true;
            btnBack.Visible     = true;
            m_wizard.UpdateLayout();
        }


        /// <summary>
        /// Undoes what entering changed, unless the wizard is closing. Next/Cancel are restored
        /// once, since the fields are nulled, and the review and skip buttons are hidden where the
        /// wizard has them. Back is also disabled.
        /// </summary>
        public override void OnPageLeave( bool bWizardClosing )
        {
            if( ! bWizardClosing )
            {
                if( m_propsNext != null )
                {
                    m_wizard.SetWizardButtonProps( EWizardButton.wbNext, m_propsNext );
                    m_propsNext = null;
                }
                if( m_propsCancel != null )
                {
                    m_wizard.SetWizardButtonProps( EWizardButton.wbCancel, m_propsCancel );
                    m_propsCancel = null;
                }

                ButtonBase btnReviewAndMerge = m_wizard.GetWizardButton( wbReviewSearchResults );
                if( btnReviewAndMerge != null )     // FormWizard has no buttons 200/201
                {
                btnReviewAndMerge.Visible = false;
                btnReviewAndMerge.Enabled = false;
                }

                ButtonBase btnSkip   = m_wizard.GetWizardButton( wbSkip );
                if( btnSkip != null )
                {
                btnSkip.Visible      = false;
                btnSkip.Enabled      = false;
                }

                ButtonBase btnBack      = m_wizard.GetWizardButton( EWizardButton.wbBack );
                ButtonBase btnBackVista = m_wizard.GetWizardButton( EWizardButton.wbBackVista );
                btnBack.Enabled      = false;
                // Back stays visible only when it is the Vista-style back button and the wizard
                // forces that one visible.
                btnBack.Visible      = ReferenceEquals( btnBack, btnBackVista ) ? m_wizard.btnBackVista_ForceVisible : false;

                m_wizard.UpdateLayout();
            }
        }
        
        /// <summary>
        /// Nothing to do here; OnPageLeave also skips its button restoring when the wizard is
        /// closing.
        /// </summary>
        public override void OnWizardClosing( object sender, FormClosingEventArgs e )
        {
        }


        /// <summary>
        /// Activation changes the banner, the line spacing and the Next target, so the whole page
        /// is rebuilt.
        /// </summary>
        public override void OnActivateProduct()
        {
            InitPage();
        }

        #endregion Public Overrides

        #region InitPage

        /// <summary>
        /// Shows the searched folder's path and default item type. With no folder it shows an empty
        /// path and item type -1. Failures are logged, not thrown.
        /// </summary>
        private void ctlFolder_Refresh()
        {
            try
            {
                ctlFolder.FolderPath    = Wizard.fp.oFolder == null 
                    ? ""
                    : Globals.GetFolderPath( Wizard.fp.oFolder, true );
                ctlFolder.ItemType      = Wizard.fp.oFolder == null
                    ? -1
                    : (int) Globals.GetDefaultItemType( Wizard.fp.oFolder );
            }
            catch( Exception ex )
            {
                Globals.Log.Error( "CtlWizardPageFinish.ctlFolder_Refresh", ex );
            }
        }

        /// <summary>
        /// Rebuilds the page for the current mode and action: banner, stats, caption and hint from
        /// the lang control, Next/Cancel texts and fonts, and the extra buttons. It reads
        /// m_propsNext and m_propsCancel, so OnPageEnter must have run first.
        /// </summary>
        private void InitPage()
        {
            // A zero GetRest value is treated as activated throughout this class: no banner, five
            // layout lines and direct processing.
            bool bActivated = Globals.Lib.GetRest() == 0;

            ButtonBase btnNext  = m_wizard.GetWizardButton( EWizardButton.wbNext );
            ButtonBase btnCancel= m_wizard.GetWizardButton( EWizardButton.wbCancel );
            ButtonBase btnReviewAndMerge= m_wizard.GetWizardButton( wbReviewSearchResults );
            ButtonBase btnSkip  = m_wizard.GetWizardButton( wbSkip );
            Globals.Log.Assert( Wizard.fp.nMode != EWizardMode.SimilarContactsSel, "CtlWizardPageFinish.InitPage", "110" );

            // Banner
            if( picBanner_Visible != !bActivated )
            {
                // Runs only when the state changes. Hiding the banner gives its height to both
                // stats panels and moves the hint down by it; showing the banner takes it back.
                // With the designed 80-pixel banner, panStats goes from 169 to 249.
                picBanner_Visible   = !bActivated;
                panStats.Height    += bActivated ? picBanner.Height : -picBanner.Height;
                panStats2.Height   += bActivated ? picBanner.Height : -picBanner.Height;
                lblNextHint.Top    += bActivated ? picBanner.Height : -picBanner.Height;
            }

            // Labels and Next hint are bound to mode and next actions
            InitPageStats_();
            // Keys are built from enum names, e.g. FormCaption_DupsRemoved, with {PN} replaced by
            // the product name. PageMode and PageAction are recomputed on each use.
            m_wizard.Text               = lang["FormCaption_" + PageMode.ToString()]
                                             .Replace( "{PN}", Globals.Lang["LID_PRODUCT_NAME"] );
            lblFolder.Text              = lang["Folder_"      + PageMode.ToString()];
            lblStats.Text               = lang["Stats_"       + PageMode.ToString()];
            if( ! IsReviewAndMergeAvailable  ||  btnReviewAndMerge == null )
            {
                // Without review-and-merge, the hint and Next text come from keys such as
                // NextHint_ViewJunks and Next_ViewJunks, and %NEXT% in the hint becomes that Next
                // text.
                lblNextHint.Text        = lang["NextHint_"    + PageAction.ToString()]
                                             .Replace( "%NEXT%", lang["Next_" + PageAction.ToString()] );
                btnNext.Text            = " " + lang["Next_"  + PageAction.ToString()] + " ";
            }
            else
            {
                // With review-and-merge, the RM variants are used, e.g. NextHint_DupsRemoveRM, and
                // %MANUAL_MERGE% is replaced by the review button's current text.
                lblNextHint.Text        = lang["NextHint_"    + PageAction.ToString() + "RM"]
                                             .Replace( "%NEXT%", lang["Next_" + PageAction.ToString() + "RM"] )
                                             .Replace( "%MANUAL_MERGE%", btnReviewAndMerge.Text );
                // This branch runs only when review-and-merge is available, so the key suffix here
                // is always RM.
                btnNext.Text            = "  " + lang["Next_" + PageAction.ToString() + (IsReviewAndMergeAvailable ? "RM" : "")] + "  ";
            }
            // On the final step Cancel becomes a bold Close. Otherwise Next is the bold button, so
            // the emphasized button is always the one that moves on.
            btnCancel.Text              = lang[( PageAction == EPageAction.RestartWizard ) ? "Close" : "Cancel"];
            btnCancel.Font              = ( PageAction != EPageAction.RestartWizard ) ? m_propsCancel.Font
                : new Font( m_propsCancel.Font, FontStyle.Bold);
            btnNext.Font                = ( PageAction == EPageAction.RestartWizard   ) ? m_propsNext.Font
                : new Font( m_propsNext.Font  , FontStyle.Bold);
            // Next starts at Cancel's width before auto-sizing to its localized text.
            btnNext.Width               = btnCancel.Width;
            btnNext.AutoSize            = true;

            // Skip button
            if( btnReviewAndMerge != null  &&  btnSkip != null )
            {
            // Review and Skip appear together, only when review-and-merge is available and only on
            // wizards that have both buttons.
            btnReviewAndMerge.Visible   = IsReviewAndMergeAvailable;
            btnReviewAndMerge.Enabled   = IsReviewAndMergeAvailable;
            btnSkip  .Visible           = IsReviewAndMergeAvailable;
            btnSkip  .Enabled           = IsReviewAndMergeAvailable;
            }
            m_wizard.UpdateLayout();

            ctlFolder_Refresh();
        }

        #region lblStats povarishni

        /// <summary>
        /// Fills every count label from Wizard.fp, then picks which lines show and which panel sits
        /// on the page for the mode. Counts are filled even for lines that end up hidden.
        /// </summary>
        private void InitPageStats_()
        {
            bool bActivated             = Globals.Lib.GetRest() == 0;
            bool bCancelling            = Wizard.fp.Progress_bCancelling;

            // Duplicate figures add the distribution-list member counts to the plain stats. For
            // example, 8 duplicates plus 2 list members gives Found 10.
            int nDuplicatesMerged       = Wizard.fp.Stats.Merged;             // includes Dup.Lists
            int nDuplicatesDeleted      = Wizard.fp.Stats.Deleted + Wizard.fp.StatsDL_cMembersDeleted;
            int nDuplicatesConflicts    = Wizard.fp.Stats.Conflicts;

            int nDuplicatesFound        = Wizard.fp.Stats.Duplicates + Wizard.fp.StatsDL_cMembersDuplicates;
            int nGroupsScheduled4Merging= nDuplicatesFound;

            bool bHasConflicts          = ( nDuplicatesConflicts > 0 );

            // is info correct?
            Globals.Log.Assert( Wizard.fp.Stats.Originals >= 0  &&  Wizard.fp.Stats.Duplicates >= 0  &&  Wizard.fp.Stats.Merged >= 0  &&  Wizard.fp.Stats.Deleted >= 0  &&  ! (Wizard.fp.Stats.Conflicts < 0), "CtlWizardPageFinish.InitPageStats_", "Wizard.fp.Stats.Check1" );
            // These consistency checks only log, and inconsistent figures are still shown. They
            // expect merged, deleted and conflicts not to exceed duplicates, processed lists not
            // to exceed found ones, and junk edits plus deletions not to exceed junks found.
            Globals.Log.Assert( ( Wizard.fp.Stats.Merged + Wizard.fp.Stats.Deleted + Wizard.fp.Stats.Conflicts <= Wizard.fp.Stats.Duplicates ), "CtlWizardPageFinish.InitPageStats_", "Wizard.fp.Stats.Check2" );
            Globals.Log.Assert( Wizard.fp.StatsDL_cItemsFound >= 0  &&  Wizard.fp.StatsDL_cItemsProcessed >= 0  &&  Wizard.fp.StatsDL_cMembersDeleted >= 0  &&  ! (Wizard.fp.StatsDL_cMembersDuplicates < 0), "CtlWizardPageFinish.InitPageStats_", "Wizard.fp.Stats.Check3" );
            Globals.Log.Assert( Wizard.fp.StatsDL_cItemsProcessed <= Wizard.fp.StatsDL_cItemsFound  &&  ! (Wizard.fp.StatsDL_cMembersDeleted > Wizard.fp.StatsDL_cMembersDuplicates ), "CtlWizardPageFinish.InitPageStats_", "Wizard.fp.Stats.Check4" );
            Globals.Log.Assert( Wizard.fp.StatsJC_Found >= 0  &&  Wizard.fp.StatsJC_Edited >= 0  &&  Wizard.fp.StatsJC_Deleted >= 0  &&  ! (Wizard.fp.StatsJC_Found < Wizard.fp.StatsJC_Edited + Wizard.fp.StatsJC_Deleted ), "CtlWizardPageFinish.InitPageStats_", "122" );
            // The similar-contacts pass is expected to report no conflicts; no label shows that
            // figure.
            Globals.Log.Assert( Wizard.fp.StatsSC_cConflicts == 0                                                                                                           , "CtlWizardPageFinish.InitPageStats_", "121" );
            

            // With conflicts hidden, the conflict count is zeroed, so its label reads 0 and its
            // line stays hidden. The count is also taken off the scheduled-groups figure.
            if( ! m_bShowConflicts )
            {
                if( bHasConflicts )
                {
                    nGroupsScheduled4Merging    -= nDuplicatesConflicts;
                    nDuplicatesConflicts         = 0;
                }
            }

            lblStat_DupsFound_count.Text    = nDuplicatesFound.ToString();
            lblStat_DupsMerged_count.Text   = nDuplicatesMerged.ToString();
            lblStat_DupsDeleted_count.Text  = nDuplicatesDeleted.ToString();
            lblStat_DupsConflicts_count.Text= nDuplicatesConflicts.ToString();

            lblStat_JunksFound_count.Text   = Wizard.fp.StatsJC_Found.ToString();
            lblStat_JunksEdited_count.Text  = Wizard.fp.StatsJC_Edited.ToString();
            lblStat_JunksDeleted_count.Text = Wizard.fp.StatsJC_Deleted.ToString();

            lblStat_SimilarsFound_count.Text    = Wizard.fp.StatsSC_cFound.ToString();
            lblStat_SimilarsMerged_count.Text   = Wizard.fp.StatsSC_cMerged.ToString();
            lblStat_SimilarsDeleted_count.Text  = Wizard.fp.StatsSC_cDeleted.ToString();


            // Stats2
            lblStat2_Dups1_countProcessed.Text  = ( nDuplicatesMerged + nDuplicatesDeleted ).ToString();
            // Stats2 lines read "processed out of found". With 4 merged, 2 deleted and 10 found,
            // the duplicates line reads 6 out of 10; the junk and similar lines are formed the
            // same way.
            lblStat2_Dups3_countFound.Text      = nDuplicatesFound.ToString();

            lblStat2_Junks1_countProcessed.Text = ( Wizard.fp.StatsJC_Edited + Wizard.fp.StatsJC_Deleted ).ToString();
            lblStat2_Junks3_countFound.Text     = Wizard.fp.StatsJC_Found.ToString();

            lblStat2_Similars1_countProcessed.Text  = ( Wizard.fp.StatsSC_cMerged + Wizard.fp.StatsSC_cDeleted ).ToString();
            lblStat2_Similars3_countFound.Text      = Wizard.fp.StatsSC_cFound.ToString();

            // Junk and similar contacts exist only in contact folders (FormWizard may search others).
            bool bContacts              = Globals.IsContactFolder( Wizard.fp.oFolder );

            // Stat visibility
            switch( GetPageMode( true ) )
            {
                // GetPageMode(true) ignores cancelling, so a cancelled run shows its stage's
                // stats. After a search only found counts show, and the junk and possible-similar
                // lines appear only for contact folders.
                case EPageMode.DupsSearched:
                    panStats.Location   = m_ptPanStatsLocation;
                    panStats_UpdateLayout(
                        EPageStat.DupsFound             , true, 
                        EPageStat.JunksFound            , bContacts, 
                        EPageStat.PossibleSimilarsFound , bContacts );
                    panStats2.Location  = new Point( Width * 2, Height * 2 );   // move stats2 out of sight
                    panStats2_UpdateLayout();
                    break;


                // After removal, one of merged/deleted always shows: merged is the fallback when
                // nothing was deleted. So 0 merged and 0 deleted shows Merged 0 and hides Deleted.
                case EPageMode.DupsRemoved:
                    panStats.Location   = m_ptPanStatsLocation;
                    panStats_UpdateLayout(
                        EPageStat.DupsFound             , true, 
                        EPageStat.DupsMerged            , m_bShowZeroProcessedStats  ||  nDuplicatesMerged > 0 
                          ||  nDuplicatesDeleted == 0, 
                        EPageStat.DupsDeleted           , m_bShowZeroProcessedStats  ||  nDuplicatesDeleted > 0, 
                        EPageStat.DupsConflicts         , m_bShowConflicts  &&  nDuplicatesConflicts > 0, 
                        EPageStat.JunksFound            , bContacts, 
                        EPageStat.PossibleSimilarsFound , bContacts );
                    panStats2.Location  = new Point( Width * 2, Height * 2 );   // move stats2 out of sight
                    panStats2_UpdateLayout();
                    break;


                // The junk stage uses the same fallback the other way round: Deleted shows when
                // nothing was edited, so 0 edited and 0 deleted shows Deleted 0.
                case EPageMode.Junks:
                    panStats.Location   = m_ptPanStatsLocation;
                    panStats_UpdateLayout(
                        EPageStat.JunksFound            , true, 
                        EPageStat.JunksEdited           , m_bShowZeroProcessedStats  ||  Wizard.fp.StatsJC_Edited  > 0, 
                        EPageStat.JunksDeleted          , m_bShowZeroProcessedStats  ||  Wizard.fp.StatsJC_Deleted > 0 || Wizard.fp.StatsJC_Edited == 0, 
                        EPageStat.PossibleSimilarsFound , true );
                    panStats2.Location  = new Point( Width * 2, Height * 2 );   // move stats2 out of sight
                    panStats2_UpdateLayout();
                    break;


                // Summary mode: the per-line panel is still laid out but parked off-screen. The
                // processed-out-of-found grid takes the stored origin with all three lines visible
                // and bold.
                case EPageMode.Similars:
                    panStats.Location   = new Point( Width * 2, Height * 2 );   // move stats out of sight
                    panStats_UpdateLayout(
                        EPageStat.DupsFound             , nDuplicatesMerged == 0 && nDuplicatesDeleted == 0, 
                        EPageStat.DupsMerged            , m_bShowZeroProcessedStats  ||  nDuplicatesMerged > 0 
                          ||  nDuplicatesDeleted == 0, 
                        EPageStat.DupsDeleted           , m_bShowZeroProcessedStats  ||  nDuplicatesDeleted > 0,
                        EPageStat.DupsConflicts         , m_bShowConflicts  &&  nDuplicatesConflicts > 0, 
                        EPageStat.JunksFound            , Wizard.fp.StatsJC_Edited == 0 && Wizard.fp.StatsJC_Deleted == 0, 
                        EPageStat.JunksEdited           , m_bShowZeroProcessedStats  ||  Wizard.fp.StatsJC_Edited  > 0, 
                        EPageStat.JunksDeleted          , m_bShowZeroProcessedStats  ||  Wizard.fp.StatsJC_Deleted > 0  ||  Wizard.fp.StatsJC_Edited == 0,
                        EPageStat.PossibleSimilarsFound , false, 
                        EPageStat.SimilarsFound         , true, 
                        EPageStat.SimilarsMerged        , m_bShowZeroProcessedStats 
                          ||  Wizard.fp.StatsSC_cMerged  > 0 || Wizard.fp.StatsSC_cDeleted == 0, 
                        EPageStat.SimilarsDeleted       , m_bShowZeroProcessedStats 
                          ||  Wizard.fp.StatsSC_cDeleted > 0);
                    panStats2.Location  = m_ptPanStatsLocation;
                    panStats2_UpdateLayout();
                    break;


                // Not reached while cancelling is ignored above; it is logged and shown as the
                // summary.
                case EPageMode.Cancelled:
                    Globals.Log.Assert( false, "CtlWizardPageFinish.InitPageStats_", "PageMode_GetEx( true ) != Cancelled" );
                    goto case EPageMode.Similars;

                default:
                    Globals.Log.Assert( false, "CtlWizardPageFinish.InitPageStats_", "PageMode" );
                    goto case EPageMode.Similars;
            }
        }

        /// <summary>
        /// Returns just the count label of a single stat, or null with an assert for an unmapped
        /// flag.
        /// </summary>
        private Label lblStatCount( EPageStat eStat )
        {
            Label lbl_unused0;
            Label lblCount   ;
            lblStat_get( eStat, out lblCount, out lbl_unused0 );
            return lblCount;
        }

        /// <summary>
        /// Maps one single-bit stat to its count and text labels. Combined or unknown flags return
        /// false with null labels, asserting only when bLogAssert is set, which lets the
        /// bit-walking loops skip unmapped bits quietly.
        /// </summary>
        private bool lblStat_get( EPageStat eStat, out Label lblCount, out Label lblText, bool bLogAssert = true )
        {
            switch( eStat )
            {
                case EPageStat.DupsFound          : lblCount = lblStat_DupsFound_count    ; lblText = lblStat_DupsFound_text         ; break;
                case EPageStat.DupsMerged         : lblCount = lblStat_DupsMerged_count   ; lblText = lblStat_DupsMerged_text        ; break;
                case EPageStat.DupsDeleted        : lblCount = lblStat_DupsDeleted_count  ; lblText = lblStat_DupsDeleted_text       ; break;
                case EPageStat.DupsConflicts      : lblCount = lblStat_DupsConflicts_count; lblText = lblStat_DupsConflicts_text     ; break;

                case EPageStat.JunksFound         : lblCount = lblStat_JunksFound_count   ; lblText = lblStat_JunksFound_text        ; break;
                case EPageStat.JunksEdited        : lblCount = lblStat_JunksEdited_count  ; lblText = lblStat_JunksEdited_text       ; break;
                case EPageStat.JunksDeleted       : lblCount = lblStat_JunksDeleted_count ; lblText = lblStat_JunksDeleted_text      ; break;

                case EPageStat.PossibleSimilarsFound:lblCount= lblStat_PossibleSimilarsFound_count; lblText= lblStat_PossibleSimilarsFound_text; break;

                case EPageStat.SimilarsFound      : lblCount = lblStat_SimilarsFound_count; lblText = lblStat_SimilarsFound_text     ; break;
                case EPageStat.SimilarsMerged     : lblCount = lblStat_SimilarsMerged_count;lblText = lblStat_SimilarsMerged_text    ; break;
                case EPageStat.SimilarsDeleted    : lblCount = lblStat_SimilarsDeleted_count;lblText= lblStat_SimilarsDeleted_text   ; break;

                default: 
                    if( bLogAssert )
                    {
                        Globals.Log.Assert( false, dbgMODULENAME, "lblStat_get" );
                    }
                    lblCount    = null;
                    lblText     = null;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the listed stats, hides the rest, and stacks the visible lines top to bottom in
        /// flag order, not argument order. Each stat is passed with its visibility, and unused
        /// pairs default to None and false.
        /// </summary>
        private void panStats_UpdateLayout( 
                    EPageStat   eStat01, bool bVisible01  , EPageStat eStat02 = EPageStat.None, bool bVisible02 = false, 
                    EPageStat   eStat03  = EPageStat.None , bool bVisible03 = false, EPageStat eStat04 = EPageStat.None, bool bVisible04 = false, 
                    EPageStat   eStat05  = EPageStat.None , bool bVisible05 = false, EPageStat eStat06 = EPageStat.None, bool bVisible06 = false, 
                    EPageStat   eStat07  = EPageStat.None , bool bVisible07 = false, EPageStat eStat08 = EPageStat.None, bool bVisible08 = false, 
                    EPageStat   eStat09  = EPageStat.None , bool bVisible09 = false, EPageStat eStat10 = EPageStat.None, bool bVisible10 = false, 
                    EPageStat   eStat11  = EPageStat.None , bool bVisible11 = false )
        {
            // Visible flags are ORed into one set; DupsFound and JunksFound both visible gives
            // 0x11.
            EPageStat   eStat2Show    = (EPageStat)  (   ( bVisible01 ? (int) eStat01 : 0 ) 
                                                        | ( bVisible02 ? (int) eStat02 : 0 )
                                                        | ( bVisible03 ? (int) eStat03 : 0 )
                                                        | ( bVisible04 ? (int) eStat04 : 0 )
                                                        | ( bVisible05 ? (int) eStat05 : 0 )
                                                        | ( bVisible06 ? (int) eStat06 : 0 )
                                                        | ( bVisible07 ? (int) eStat07 : 0 )
                                                        | ( bVisible08 ? (int) eStat08 : 0 )
                                                        | ( bVisible09 ? (int) eStat09 : 0 )
                                                        | ( bVisible10 ? (int) eStat10 : 0 )
                                                        | ( bVisible11 ? (int) eStat11 : 0 ) );

            Padding ptMargins         = lblStat_DupsFound_count.Margin;
            int     nLinesHeight      = lblStat_DupsFound_text .Height;
            int     nTopLoc           = ptMargins.Top;
            int     nLinesToShow      = 0;
            int     nLinesCountWidthMx= 0;

            // Walks bits 1, 2, 4 up to 2^27, 28 steps, because doubling past 268435455 ends the
            // loop. Only the eleven mapped bits reach labels, and unmapped bits assert only if
            // marked visible.
            for( int intStat = 1; intStat <= 1024*1024*256-1; intStat *= 2 )
            {//  Can't break by enum == max value, because we're intersted in flags combinations
                EPageStat   eStat     = (EPageStat)  intStat;
                Label       lblCount;
                Label       lblText;
                bool        bVisible  = ( eStat & eStat2Show ) == eStat;
                if( ! lblStat_get( eStat, out lblCount, out lblText, bVisible ) )
                {
                    continue;
                }

                lblCount.Visible    = bVisible;
                lblText.Visible     = bVisible;
                if( bVisible )
                {
                    // Counts the visible lines and tracks the widest count label, which is used to
                    // right-align the numbers.
                    ++nLinesToShow;
                    if( nLinesCountWidthMx < lblCount.Width )// max( lblCount.Width )
                    {
                        nLinesCountWidthMx = lblCount.Width;
                    }
                }
            }
            // With nothing visible, all lines are hidden and no positions change.
            if( nLinesToShow == 0 )
            {
                return;
            }

            // Spacing assumes at least 4 lines, or 5 when activated and the banner is gone. With
            // panStats 169 high, 1-pixel margins, 21-pixel labels and 3 lines in trial, the
            // minimum line height is 169/4-2 = 40, so lines start 1+(40-21)/2 = 10 down and step
            // by 41.
            int         nLinesMin = Globals.Lib.GetRest() == 0 ? 5 : 4;  // lines distributed evenly, no less than 4 layout lines (5 without the Banner) at a time
            int         nLinesHeightMin= panStats.Height / (nLinesToShow >= nLinesMin ? nLinesToShow: nLinesMin)
                        - ( ptMargins.Top + ptMargins.Bottom );
            if( nLinesHeight < nLinesHeightMin )
            {
                nTopLoc        += (nLinesHeightMin - nLinesHeight)/ 2;
                nLinesHeight   = nLinesHeightMin;
            }

            // The second pass only positions the visible lines.
            for( int intStat = 1; intStat <= 1024*1024*256-1; intStat *= 2 )
            {//  Can't break by enum == max value, because we're intersted in flags combinations
                EPageStat   eStat     = (EPageStat) intStat;
                bool        bVisible  = ( eStat & eStat2Show ) == eStat;
                Label       lblCount;
                Label       lblText;
                if( !lblStat_get( eStat, out lblCount, out lblText, bVisible )  ||  ! bVisible )
                {
                    continue;
                }

                // Counts are right-aligned to the widest one: widths 19 and 30 put the 19-wide
                // count 11 pixels in. All texts start after the widest count plus its right
                // margin.
                lblCount.Location = new Point( m_nStatsLeft + ( nLinesCountWidthMx - lblCount.Width )
                                               , nTopLoc );
                lblText .Location = new Point( m_nStatsLeft + nLinesCountWidthMx + ptMargins.Right                 , nTopLoc );

                nTopLoc   += nLinesHeight + ptMargins.Bottom;
            }


        }

        /// <summary>
        /// Left edge of the stats column and the stored panel origin, set in the constructor and
        /// again in OnPageLocalized. InitPageStats_ places whichever panel is shown at this origin.
        /// </summary>
        int m_nStatsLeft = 0;
        Point m_ptPanStatsLocation;
        
        /// <summary>
        /// Gives each mapped stat's labels the bold or normal font taken from the hidden
        /// font-sample labels, assigning it only when it differs. Asserts for unmapped bits follow
        /// pbLogAsserts, or by default whether that bit was asked to be bold.
        /// </summary>
        private void panStats_SetBold( EPageStat eBoldStats, bool? pbLogAsserts = null )
        {
            for( int intStat = 1; intStat <= 1024*1024*256-1; intStat *= 2 )
            {//  Can't break by enum == max value, because we're intersted in flags combinations
                EPageStat   eStat     = (EPageStat) intStat;
                Label       lblCount;
                Label       lblText;
                if( ! lblStat_get( eStat, out lblCount, out lblText, pbLogAsserts ?? ( ( eStat & eBoldStats ) == eStat ) ) )
                {
                    continue;
                }

                bool        bIsBold   = ( eStat & eBoldStats ) == eStat;
                Font        ftNew     = bIsBold ? lblFontBold.Font : lblFontNormal.Font;
                if( lblCount.Font != ftNew )
                {
                    lblCount.Font = ftNew;
                }
                if( lblText .Font != ftNew )
                {
                    lblText.Font = ftNew;
                }
            }
        }

        /// <summary>
        /// Lays out the 3x4 grid of the summary panel. Rows are duplicates, junks and similars;
        /// columns are processed count, "out of", found count and description. Hidden rows take no
        /// space, and each visible row gets the bold or normal sample font.
        /// </summary>
        private void panStats2_UpdateLayout( 
                bool   bDupsVisible = true  , bool bDupsBold = true, 
                bool   bJunksVisible= true  , bool bJunksBold= true, 
                bool   bSimilarsVisible= true, bool bSimilarsBold= true )
        {
            Padding ptMargins         = lblStat2_Dups1_countProcessed.Margin;
            int     nLinesHeight      = lblStat2_Dups1_countProcessed.Height;
            int     nTopLoc           = ptMargins.Top;
            int[]   nColumnWidthMax   = new[] { 0, 0, 0, 0 };

            Label[,] arrLblLineCol     = new Label[3, 4]{  { lblStat2_Dups1_countProcessed, lblStat2_Dups2_text, lblStat2_Dups3_countFound, lblStat2_Dups4_text }
                                                            ,{ lblStat2_Junks1_countProcessed, lblStat2_Junks2_text, lblStat2_Junks3_countFound, lblStat2_Junks4_text }
                                                            ,{ lblStat2_Similars1_countProcessed, lblStat2_Similars2_text, lblStat2_Similars3_countFound, lblStat2_Similars4_text } };
            bool[]   arrLineVisisble   = new[] { bDupsVisible, bJunksVisible, bSimilarsVisible };
            bool[]   arrLineBold       = new[] { bDupsBold, bJunksBold, bSimilarsBold };
            int      nLinesTotal       = (bDupsVisible?1:0) + (bJunksVisible?1:0) + (bSimilarsVisible?1:0);

            // calc max widths
            for( int nLine = 0; nLine < 3; ++nLine )
            {
                for( int nCol = 0; nCol < 4; ++nCol )
                {
                    arrLblLineCol[nLine, nCol].Visible  = arrLineVisisble[nLine];
                    if( arrLineVisisble[nLine] )
                    {
                        Font        ftLine    = arrLineBold[nLine] ? lblFontBold.Font : lblFontNormal.Font;
                        if( arrLblLineCol[nLine, nCol].Font != ftLine )
                        {
                            arrLblLineCol[nLine, nCol].Font = ftLine;
                        }

                        // Column widths are measured after the font change and across visible rows
                        // only.
                        if( nColumnWidthMax[nCol] < arrLblLineCol[nLine, nCol].Width )
                        {
                            nColumnWidthMax[nCol] = arrLblLineCol[nLine, nCol].Width;
                        }
                    }
                }
            }
            // all lines below are hidden, little point in calculations...
            if( nLinesTotal <= 0 )
            {
                return;
            }

            // refine lines spaces, no more than 'nLinesTotal' visible lines of stats allowed
            int     nLinesMin         = Globals.Lib.GetRest() == 0 ? 5 : 4;  // there is a Banner, one line less
            // Uses the same minimum-lines rule as panStats, based on panStats.Height. The
            // constructor copied that height to panStats2, and InitPage changes both by the same
            // amount.
            int     nLinesHeightMin   = panStats.Height / (nLinesTotal >= nLinesMin ? nLinesTotal: nLinesMin)
                        - ( ptMargins.Top + ptMargins.Bottom );
            if( nLinesHeight < nLinesHeightMin )
            {
                nTopLoc        += (nLinesHeightMin - nLinesHeight)/ 2;
                nLinesHeight   = nLinesHeightMin;
            }

            // relayout lines
            for( int nLine = 0; nLine < 3; ++nLine )
            {
                if( arrLineVisisble[nLine] )
                {
                    int nLeftLoc        = m_nStatsLeft;
                    for( int nCol = 0; nCol < 4; ++nCol )
                    {
                        int     nColLeftOffset;
                        switch( nCol )
                        {
                        case 0: // number processed, right aligned
                        case 2: // total number found, right aligned
                            // Number columns are right-aligned: counts 6 and 12 with widths 19 and
                            // 28 shift the 6 right by 9 pixels.
                            nColLeftOffset    = nColumnWidthMax[nCol] - arrLblLineCol[nLine, nCol].Width;
                            break;
                        case 1: // " out of " text, left aligned
                            nColLeftOffset    = 0;
                            break;

                        case 3: // info text, left aligned
                            nColLeftOffset    = 0;
                            break;

                        default: // asserts
                            Globals.Log.Assert( false, "CtlWizardPageFinish.panStats2_UpdateLayout", "768" );
                            nColLeftOffset    = 0;
                            break;
                        }

                        arrLblLineCol[nLine, nCol].Location   = new Point( nLeftLoc  + nColLeftOffset, nTopLoc );

                        // Each column starts after the previous column's widest label plus its
                        // horizontal margins, so all rows line up.
                        nLeftLoc          += ptMargins.Left + nColumnWidthMax[nCol] + ptMargins.Right;
                    }

                    nTopLoc               += nLinesHeight + ptMargins.Bottom;
                }
            }
        }


        #endregion lblStats povarishni

        #region lblStats povarishni2

        /// <summary>
        /// Syncs the debug menu's checks with the current state, then opens it at the cursor or
        /// centered on the wizard's debug button. The trial and full-version items are enabled only
        /// when GetRest(true) returns 0.
        /// </summary>
        private void ShowDebugMenu( bool bCenterOnDebugBtn)
        {
            mnuDebugDeleteDuplicates.Checked= ! Wizard.fp.Debug_bLeaveDuplicates;
            mnuDebugTrial   .Checked        = ! ( Globals.Lib.GetRest() == 0 );
            mnuDebugTrial   .Enabled        = Globals.Lib.GetRest(true) == 0;
            mnuDebugTrial   .Visible        = true;
            mnuDebugActivated.Checked       = Globals.Lib.GetRest() == 0;
            mnuDebugActivated.Enabled       = Globals.Lib.GetRest(true) == 0;
            mnuDebugActivated.Visible       = true;
            mnuDebugHideConflicts.Checked   = ! m_bShowConflicts;
            mnuDebugShowConflicts.Checked   = m_bShowConflicts;

            if( ! bCenterOnDebugBtn )
            {
                mnuDebug.Show( WinApi.GetCursorPos() );
            }
            else
            {
                ButtonBase btnDebug = m_wizard.GetWizardButton( EWizardButton.wbDebug );
                Point  ptCenter   = new Point( btnDebug.Width/2, btnDebug.Height/2 );
                mnuDebug.Show( btnDebug, ptCenter );
            }
        }

        /// <summary>
        /// Checked means the leave-duplicates flag is false; ShowDebugMenu re-syncs the check from
        /// the flag each time it opens.
        /// </summary>
        private void mnuDebugDeleteDuplicates_Click(object sender, EventArgs e)
        {
            Wizard.fp.Debug_bLeaveDuplicates = ! mnuDebugDeleteDuplicates.Checked;
        }

        /// <summary>
        /// Passes 14 to SetRest and rebuilds the page only when it reports success.
        /// </summary>
        private void mnuDebugTrial_Click(object sender, EventArgs e)
        {
            if( Globals.Lib.SetRest( 14 ) )
            {
                InitPage();
            }
        }

        /// <summary>
        /// Same as the trial item but passes 0, the value this class treats as activated when read
        /// back from GetRest.
        /// </summary>
        private void mnuDebugActivated_Click(object sender, EventArgs e)
        {
            if( Globals.Lib.SetRest( 0 ) )
            {
                InitPage();
            }
        }

        /// <summary>
        /// Both conflict items rebuild the page so the counts and the conflicts line reflect the
        /// new setting.
        /// </summary>
        private void mnuDebugHideConflicts_Click(object sender, EventArgs e)
        {
            m_bShowConflicts    = false;
            InitPage();
        }

        private void mnuDebugShowConflicts_Click(object sender, EventArgs e)
        {
            m_bShowConflicts    = true;
            InitPage();
        }

        /// <summary>
        /// Disposes the modal dialog, then rebuilds the page so any figures changed in it show.
        /// </summary>
        private void mnuDebugEditStats_Click(object sender, EventArgs e)
        {
            FormDebugEditStats frmDialog        = new FormDebugEditStats();
            frmDialog.ShowDialog( m_wizard );
            frmDialog.Dispose();
            InitPage();
        }

        #endregion lblStats povarishni2

        #endregion InitPage

        /// <summary>
        /// Starts the junk stage. It refuses, with an assert and false, when the wizard is null or
        /// no junks were found. Otherwise it sets the mode and processing progress, so this page
        /// later reads as Junks, and moves to the junks page. State goes to the shared Wizard.fp.
        /// </summary>
        public static bool ShowFoundJunks( CtlWizardBase wizard )
        {
            if( wizard == null  ||  Wizard.fp.oFoundJunks == null  ||  Wizard.fp.oFoundJunks.Items.Count == 0 )
            {
                Globals.Log.Assert( false, "CtlWizardPageFinish.ShowFoundJunks", "0" );
                return false;
            }

            Wizard.fp.nMode                 = EWizardMode.JunkContacts;
            Wizard.fp.Progress_nMode        = EProgressMode.epmProcessing;
            wizard.ShowNextPage( "junks", true );
            return true;
        }


        /// <summary>
        /// Starts the similar-contacts stage: mode SimilarContacts with progress reset to epmNone,
        /// then the progress page is shown.
        /// </summary>
        public static bool SearchSimilars( CtlWizardBase wizard )
        {
            if( wizard == null )
            {
                Globals.Log.Assert( false, "CtlWizardPageFinish.SearchSimilars", "0" );
                return false;
            }

            Wizard.fp.nMode                 = EWizardMode.SimilarContacts;
            Wizard.fp.Progress_nMode        = EProgressMode.epmNone;
            wizard.ShowNextPage( "progress", true );
            return true;
        }

        #region Public Methods - Button and Navigation Handling

        /// <summary>
        /// Back restarts the wizard with false, where Next's restart passes true. Unhandled buttons
        /// return false so the caller handles them.
        /// </summary>
        public override bool OnWizardButtonClick( EWizardButton eBtn )
        {
            switch( eBtn )
            {
                case EWizardButton.wbBack:
                    Wizard.RestartWizard( m_wizard, false );
                    return true;

                case EWizardButton.wbNext:
                    return OnNextClick();

                case EWizardButton.wbDebug:
                    ShowDebugMenu( false );
                    return true;

                case wbReviewSearchResults: 
                    OnReviewAndMerge();
                    return true;

                case wbSkip:
                    OnSkip();
                    return true;

                default: return false;
            }
        }

        /// <summary>
        /// Skips review-and-merge of the found duplicates and goes to the next stage: found junks
        /// if any, else the similar search.
        /// </summary>
        private void OnSkip()
        {
            if( ! IsReviewAndMergeAvailable )
            {
                Globals.Log.Assert( false, "CtlWizardPageFinish.OnSkip", "IsReviewAndMergeAvailable" );
                return;
            }

            if( Wizard.fp.oFoundJunks != null  &&  Wizard.fp.oFoundJunks.Items.Count > 0 )
            {
                ShowFoundJunks( m_wizard );
            }
            else
            {
                SearchSimilars( m_wizard );
            }
        }

        /// <summary>
        /// Runs the manual merge dialog, then decides where to go. If all were merged it continues
        /// as Next; if selections remain the page stays; otherwise the page is refreshed. A dialog
        /// failure is logged and ends the method.
        /// </summary>
        private void OnReviewAndMerge()
        {
            bool bMergedAll = false;

            Globals.Log.Assert( IsReviewAndMergeAvailable, "CtlWizardPageFinish.OnReviewAndMerge", "IsReviewAndMergeAvailable" );
            try
            {
                FormMergeContacts       frmDialog = new FormMergeContacts();
                frmDialog.ShowDialog( m_wizard );
                bMergedAll  = frmDialog.MergeAllScheduled;
                frmDialog.Dispose();
            }
            catch( Exception ex )
            {
                Globals.Log.Error( "CtlWizardPageFinish.OnReviewAndMerge", ex );
                return;
            }
            finally
            {
                // In finally, so the reselection also happens after a dialog failure.
                Wizard.fp.oFoundGroups.SelectAll( true );   // leave all items seleted for processing, even if things are already been scheduled for pending processing.
            }

            try
            {
                if( bMergedAll )
                {
                    // With everything merged, this continues exactly as the Next button would.
                    OnNextClick();
                }
                else
                {
                    int nSelected       = Wizard.fp.oFoundGroups == null 
                        ? 0
                        : Wizard.fp.oFoundGroups.Selectable4ProcessingCount( true );
                    if( nSelected > 0 )
                    {//  There are schedualed to be processed for delete merge items, stay until merging/deleting done first.
                    }
                    else
                    {
                        // Distribution lists still waiting to be expanded only need a page
                        // refresh.
                        int nDLsToGo        = Wizard.fp.oFoundDLs != null  ?  Wizard.fp.oFoundDLs.UnProcessedCount  :  0;
                        if( nDLsToGo > 0 )
                        {
                            InitPage();
                        }
                        else
                        {//  There are no schedualed to be processed items and no dup lists to be expanded either.
                            //  No merging/deleting process to be run really. Run Stats PostProcesing manually
                            Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
                            //  During procesing, when it's not searching actually, progress is in "epmProcessing" mode.
                            Wizard.Tools.PostProcessStats();
                            // Switching progress to processing makes GetPageMode report
                            // DupsRemoved, so this rebuild shows the removal results and offers
                            // the next stage.
                            InitPage();
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                Globals.Log.Error( "CtlWizardPageFinish.OnReviewAndMerge", ex );
            }
        }
        
        /// <summary>
        /// Carries out PageAction and always returns true, so the click counts as handled even
        /// after the unknown-action assert.
        /// </summary>
        private bool OnNextClick()
        {
            switch( PageAction )
            {
                case EPageAction.DupsRemove:
                    // When not activated, removal is routed through the free-version page instead
                    // of the progress page.
                    if( Globals.Lib.GetRest() != 0 )
                    {//  a limiter
                        m_wizard.ShowNextPage( "freeversionprocess", true );
                    }
                    else
                    {
                        m_wizard.ShowNextPage( "progress", true );
                    }
                    return true;


                case EPageAction.ViewJunks:
                    ShowFoundJunks( m_wizard );
                    return true;


                case EPageAction.SearchSimilars:
                    SearchSimilars( m_wizard );
                    return true;


                case EPageAction.RestartWizard:
                    Wizard.RestartWizard( m_wizard, true );
                    return true;

                default: 
                    Globals.Log.Assert( false, "CtlWizardPageFinish.OnNextClick", "284" );
                    return true;
            }
        }

        #endregion Public Methods - Button and Navigation Handling

    }

#pragma warning restore 1591    // Missing XML comment for publicly visible type or member
}
