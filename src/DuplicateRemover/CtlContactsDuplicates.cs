/*
 * Owner-drawn ListBox that shows groups of duplicate contacts as stacked cards. Each group is one
 * header row followed by its item rows, framed by a shared border. InitGroups fills Items from
 * Wizard.fp.oFoundGroups, and CalcItemHeight gives each row a fixed height. GetItemMetrics lays
 * out every rectangle of a row, and OnDrawItem and mouse hit-testing both use that one layout.
 * Mouse messages pass through UpdateHotItem, which tracks a single hot row, the control under the
 * cursor and its MouseOver/Pressed state in m_HotItem, then dispatches clicks through OnClickItem.
 * A nested CToolTip paints contact details and result text for the hot row.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DuplicateRemover
{
  internal class CtlContactsDuplicates : ListBox
  {
    private const string dbgMODULENAME = "CtlContactsDuplicates";
    /// <summary>
    /// The measuring flag set below has no EndEllipsis, so MeasureText reports the full natural
    /// width of a string rather than a clipped one.
    /// </summary>
    private const TextFormatFlags DEFAULT_TEXT_FORMAT = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
    private const TextFormatFlags DEFAULT_TEXT_FORMAT4MEASURE = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

    #region events
    /// <summary>
    /// A handler sets bRefreshItem to true to make OnClickItemTitle reload that row's contact
    /// properties from the store through ReloadItem.
    /// </summary>
    public delegate void ClickTitleEventHandler( object sender, CFoundItem item, out bool bRefreshItem );
    public event ClickTitleEventHandler ClickTitle;
    public delegate void GroupEventHandler( object sender, CFoundGroup group );
    /// <summary>
    /// Raised before RefreshAfterMerge runs over the group's rows, so the handler's changes to item
    /// state decide which rows stay and which are removed.
    /// </summary>
    public event GroupEventHandler ClickMerge;
    /// <summary>
    /// Raised after the group's rows have been removed, or only repainted when
    /// dbgShowDismissedGroups keeps dismissed groups visible.
    /// </summary>
    public event GroupEventHandler GroupDismissed;
    /// <summary>
    /// Raised from the finally block of OnClickItemCheckbox whenever a check state was toggled,
    /// even if a later step in that method threw.
    /// </summary>
    public event GroupEventHandler GroupSelectionChanged;
    #endregion

    #region more Properties
    /// <summary>
    /// Limit passed as the second argument of GetDisplayProps when item rows build their property
    /// list; it changes only through SetPropsCells.
    /// </summary>
    public int MaxPhoneProps { get { return m_cMaxPhoneProps; } }
    #endregion

    #region public Properties
    /// <summary>
    /// Order in which display properties fill the grid cells of an item row; see the index formula
    /// in GetItemMetrics.
    /// </summary>
    public enum EPropsOrder
    {
      Vertical,
      Horizontal
    }
    EPropsOrder m_ePropsOrder;
    public EPropsOrder PropsOrder { get { return m_ePropsOrder; } set { m_ePropsOrder = value; } }

    /// <summary>
    /// When set, the list takes keyboard focus as soon as the mouse enters it.
    /// </summary>
    public bool AutoFocus { get; set; }

    /// <summary>
    /// Keeps groups whose result is Dismissed in InitGroups, and makes RefreshAfterDismiss repaint
    /// instead of removing the group's rows.
    /// </summary>
    public bool dbgShowDismissedGroups { get; set; }
    /// <summary>
    /// When set, killed and skipped items stay in the list in InitGroups and are reloaded instead
    /// of removed in RefreshAfterMerge.
    /// </summary>
    public bool dbgShowKilledDuplicates { get; set; }
    public bool dbgShowSkippedItems { get; set; }
    /// <summary>
    /// Draws outlines around layout rectangles, in rows and in the contact tooltip, so the computed
    /// metrics can be checked visually.
    /// </summary>
    public bool dbgShowGrid { get; set; }
    public bool dbgShowFocusRect { get; set; }
    /// <summary>
    /// Static because the static GetResultPictureAndLabel reads it; it decides whether the Modified
    /// result gets a picture and label, and so whether item rows reserve a result area.
    /// </summary>
    public static bool dbgShowModifiedResult { get; set; }
    #endregion

    #region private Properties
    /// <summary>
    /// Set after the first header with active checkboxes has been laid out; from then on the button
    /// labels are not measured again.
    /// </summary>
    bool m_bHeaderButtonsMeasured;

    /// <summary>
    /// The four content paddings are kept in unscaled units until InitScaleFactor multiplies them;
    /// GetItemContentPadding picks one per row, and the CD variants apply when the group's
    /// checkboxes are disabled.
    /// </summary>
    Padding m_padHeaderContent = new Padding( 8, 8, 8, 3 );
    Padding m_padHeaderContentCD = new Padding( 8, 4, 8, 0 );
    Padding m_padItemContent = new Padding( 8, 2, 8, 8 );
    Padding m_padItemContentOriginalCD = new Padding( 8, 2, 8, 8 );
    /// <summary>
    /// Width is the left and right gap around the card border. Height is the gap between cards: the
    /// first header gets it in full on top, later headers get half, and the last item gets half, or
    /// all of it for the last group, so two adjacent groups are separated by 4 + 4 = 8 units.
    /// </summary>
    Size m_padBorder = new Size( 8, 8 );
    /// <summary>
    /// Default grid of property cells in an item row: 4 rows by 2 columns, with at most 5 phone
    /// numbers in the list.
    /// </summary>
    int m_cPropsRows = 4;
    int m_cPropsCols = 2;
    int m_cMaxPhoneProps = 5;

    private Size BorderPadding { get { return m_padBorder; } set { m_padBorder = value; } }
    /// <summary>
    /// Initial size of the Dismiss and Merge buttons before scaling; the first header layout widens
    /// it when a translated label needs more room.
    /// </summary>
    private Size HeaderButtonSize { get { return m_sizeHeaderButton; } set { m_sizeHeaderButton = value; } } Size m_sizeHeaderButton = new Size( 100, 32 );

    Color m_clrBorder = Color.FromArgb( 0xb0, 0xb0, 0xb0 );
    /// <summary>
    /// Setting the color drops the cached pen so BorderPen rebuilds it with the new color on its
    /// next use.
    /// </summary>
    private Color BorderColor { get { return m_clrBorder; } set { m_clrBorder = value; m_penBorder = null; } }
    Color m_clrLink = Color.MediumBlue;
    private Color LinkColor { get { return m_clrLink; } set { m_clrLink = value; } }
    Color m_clrLinkPressed = Color.Red;
    private Color LinkColorPressed { get { return m_clrLinkPressed; } set { m_clrLinkPressed = value; } }

    /// <summary>
    /// Dimmed rows are filled light gray, so grid lines on them switch to the white pen to stay
    /// visible.
    /// </summary>
    Pen GridPen( bool bInvert ) { return bInvert ? GridPen2 : GridPen1; }

    Pen m_penGrid1;
    /// <summary>
    /// Pens are created lazily, with their width taken as the integer part of the horizontal scale
    /// factor (1.5 gives 1 pixel); InitScaleFactor nulls them so they are rebuilt.
    /// </summary>
    Pen GridPen1 { get { if ( m_penGrid1 == null ) m_penGrid1 = new Pen( Color.LightGray, (int)m_scaleFactor.Width ); return m_penGrid1; } }

    Pen m_penGrid2;
    Pen GridPen2 { get { if ( m_penGrid2 == null ) m_penGrid2 = new Pen( Color.White, (int)m_scaleFactor.Width ); return m_penGrid2; } }

    Pen m_penFocus;
    Pen FocusPen { get { if ( m_penFocus == null ) { m_penFocus = new Pen( Color.Gray, (int)m_scaleFactor.Width ); m_penFocus.DashStyle = DashStyle.Dot; } return m_penFocus; } }

    Pen m_penBorder;
    Pen BorderPen { get { if ( m_penBorder == null ) m_penBorder = new Pen( m_clrBorder, (int)m_scaleFactor.Width ); return m_penBorder; } }

    private static Bitmap PhotoDefault { get { return global::DuplicateRemover.Properties.Resources.DefaultPhoto96x96_2013; } }
    /// <summary>
    /// Scaled by the primary display DPI factor rather than m_scaleFactor; for example, a 96-pixel
    /// bitmap at factor 1.25 takes 120 pixels.
    /// </summary>
    private static Size PhotoDefaultSize { get { return new Size( (int)( PhotoDefault.Width * WinApi.PrimaryDPIScaleFactor.Width ), (int)( PhotoDefault.Height * WinApi.PrimaryDPIScaleFactor.Height ) ); } }
    /// <summary>
    /// Gap between a custom photo and its gray frame: 3 units scaled by the primary DPI, truncated,
    /// so 1.25 gives 3.
    /// </summary>
    private static Size PhotoCustomBorderPadding { get { return new Size( (int)( 3 * WinApi.PrimaryDPIScaleFactor.Width ), (int)( 3 * WinApi.PrimaryDPIScaleFactor.Height ) ); } }

    /// <summary>
    /// Default photo size minus one border padding; with a 120-pixel default and a padding of 3
    /// this is 117, the largest custom photo that still fits inside the default photo area.
    /// </summary>
    public static Size PhotoCustomMaxSize { get { return PhotoDefaultSize - PhotoCustomBorderPadding; } }

    private static Bitmap DetailsPicture { get { return global::DuplicateRemover.Properties.Resources.CtlCD_Info_24x22; } }
    /// <summary>
    /// Unlike the photo sizes, the details icon follows m_scaleFactor set through InitScaleFactor.
    /// </summary>
    private Size DetailsPictureSize { get { return new Size( (int)( DetailsPicture.Width * m_scaleFactor.Width ), (int)( DetailsPicture.Height * m_scaleFactor.Height ) ); } }

    Size m_sizeCheckbox_ = new Size( 0, 0 );
    /// <summary>
    /// A zero size means the glyph has not been measured yet; InitScaleFactor resets it so the next
    /// access measures again.
    /// </summary>
    private Size CheckboxSize { get { if ( m_sizeCheckbox_.Width == 0 || m_sizeCheckbox_.Height == 0 ) m_sizeCheckbox_ = CheckBoxRenderer_GetGlyphSize(); return m_sizeCheckbox_; } }

    Font m_fntHeader;
    /// <summary>
    /// Font for a header and its items, defaults to this.Font
    /// </summary>
    public Font FontHeader { get { return m_fntHeader != null ? m_fntHeader : Font; } set { m_fntHeader = value; } }
    Font m_fntHeaderBold_;
    /// <summary>
    /// Font for a header and its items, defaults to this.Font
    /// </summary>
    private Font FontHeaderBold { get { if ( m_fntHeaderBold_ == null ) m_fntHeaderBold_ = new Font( FontHeader, FontStyle.Bold ); return m_fntHeaderBold_; } }
    Font m_fntHeaderUnderlineBold_;
    /// <summary>
    /// Font for a header, defaults to this.Font
    /// </summary>
    private Font FontHeaderUnderlineBold { get { if ( m_fntHeaderUnderlineBold_ == null ) m_fntHeaderUnderlineBold_ = new Font( FontHeader, FontStyle.Bold | FontStyle.Underline ); return m_fntHeaderUnderlineBold_; } }
    Font m_fntUnderline_;
    /// <summary>
    /// Hyperlink font, defaults to Underlined of this.Font
    /// </summary>
    private Font FontUnderline { get { if ( m_fntUnderline_ == null ) m_fntUnderline_ = new Font( Font, FontStyle.Underline ); return m_fntUnderline_; } }
    Font m_fntBold_;
    /// <summary>
    /// Display name of an item (contact), defaults to this.Font
    /// </summary>
    private Font FontBold { get { if ( m_fntBold_ == null ) m_fntBold_ = new Font( Font, FontStyle.Bold ); return m_fntBold_; } }
    Font m_fntUnderlineBold_;
    /// <summary>
    /// Display name of an item (contact), defaults to this.Font
    /// </summary>
    private Font FontUnderlineBold { get { if ( m_fntUnderlineBold_ == null ) m_fntUnderlineBold_ = new Font( Font, FontStyle.Underline | FontStyle.Bold ); return m_fntUnderlineBold_; } }

    /// <summary>
    /// Zero means the cached height must be recomputed on next access; changes of fonts, scale or
    /// grid size reset these.
    /// </summary>
    int m_nDefaultItemContentHeight_;
    int m_nDefaultHeaderContentHeight_;

    /// <summary>
    /// Stays 1 by 1 until InitScaleFactor is called, so sizes are unscaled before then.
    /// </summary>
    SizeF m_scaleFactor = new SizeF( 1, 1 );
    #endregion

    #region Properties

    /// <summary>
    /// The WinForms ToolTip sizes its window from its text, so this class hands it a dummy string
    /// whose measured size covers the real content, and then paints the real content itself in the
    /// owner-draw handler. Its content always comes from the list's current hot item.
    /// </summary>
    private class CToolTip
    {
      private const string dbgMODULENAME = "CtlContactsDuplicates.CToolTip";

      /// <summary>
      /// Properties are laid out in columns of 22, with at most two columns, so the tooltip asks
      /// for 44 properties at most.
      /// </summary>
      private const int MAX_PROPS_PER_COLUMN = 22;
      private const int MAX_COLUMNS = 2;
      private const int MAX_PROPS = MAX_PROPS_PER_COLUMN * MAX_COLUMNS;

      private CtlContactsDuplicates m_lb;
      private ToolTip m_tt;
      private CtlContactsDuplicates.EToolTipType m_eType;
      private bool m_bVisible;
      private bool m_bEnabled = true;
      /// <summary>
      /// The hot control's rectangle when the tooltip text was set; Update compares against it to
      /// detect a moved control, for example after scrolling.
      /// </summary>
      private Rectangle m_rcOwner = new Rectangle(); // to determine that tooltip needs to be recreated
      private string m_sToolTip = "";


      /// <summary>
      /// Inner margins of the tooltip, scaled by the primary DPI: 8 units around contact details
      /// and 4 around result text.
      /// </summary>
      private Point padContent = new Point( (int)( 8 * WinApi.PrimaryDPIScaleFactor.Width ), (int)( 8 * WinApi.PrimaryDPIScaleFactor.Height ) );
      private Point padContentResult = new Point( (int)( 4 * WinApi.PrimaryDPIScaleFactor.Width ), (int)( 4 * WinApi.PrimaryDPIScaleFactor.Height ) );

      /// <summary>
      /// Owner drawing is switched on so OnCustomDraw replaces the dummy text; AutoPopDelay 32000
      /// keeps the tip up for 32 seconds.
      /// </summary>
      public CToolTip(CtlContactsDuplicates lb)
      {
        m_lb = lb;
        m_tt = new ToolTip();
        m_tt.Draw += new DrawToolTipEventHandler( OnCustomDraw );
        m_tt.OwnerDraw = true;
        m_tt.AutoPopDelay = 32000;
      }

      public bool Visible { get { return m_bVisible; } }
      public EToolTipType eType { get { return m_eType; } }
      /// <summary>
      /// Turning the tooltip off hides the one currently shown.
      /// </summary>
      public bool Enabled { get { return m_bEnabled; } set { if ( m_bEnabled != value ) { m_bEnabled = value; if ( !m_bEnabled ) Clear(); } } }

      /// <summary>
      /// Assigning an empty string hides the tip for the list; the state is reset only when
      /// something was shown.
      /// </summary>
      public void Clear()
      {
        if ( m_bVisible )
        {
          m_tt.SetToolTip( m_lb, "" );
          m_bVisible = false;
          m_rcOwner = new Rectangle();
          m_eType = EToolTipType.None;
        }
      }

      /// <summary>
      /// Builds a string of "A" characters in SystemFonts.MenuFont whose size covers the measured
      /// content. Example: content 300 wide and 200 high, "A" 10 by 15, "AA" 18 wide, so each extra
      /// A adds 8. That gives (300-10+8-1)/8 = 37 extra letters on the first line, about 306
      /// pixels, and (200+15-1)/15 = 14 lines, the last 13 each a newline plus one A. Any error
      /// leaves the single "A".
      /// </summary>
      private string BuildDummyText4Tooltip()
      {
        string sRes = "A";
        Graphics g = null;
        try
        {
          Size siMetricBounds = new Size();

          if ( !m_lb.m_HotItem.IsIndexValid ) { Globals.Log.Assert( false, "CtlContactsDuplicates.CToolTip.BuildDummyText4Tooltip", "145" ); return sRes; }
          g = m_lb.CreateGraphics();
          switch ( m_eType )
          {
            case EToolTipType.Contact:
              siMetricBounds = Contact_OnMeasure( m_lb.m_HotItem.Item, g ).rcBounds.Size;
              // The measured bounds include the padding below the content; one vertical padding is
              // taken off before the height is converted into text lines.
              siMetricBounds = new Size( siMetricBounds.Width, siMetricBounds.Height - padContent.Y );
              break;
            case EToolTipType.ItemResult:
              siMetricBounds = ItemResult_OnMeasure( m_lb.m_HotItem.Item, g );
              siMetricBounds = new Size( siMetricBounds.Width, siMetricBounds.Height - padContentResult.Y );
              break;
            default:
              Globals.Log.Assert( false, "CtlContactsDuplicates.CToolTip.BuildDummyText4Tooltip", "m_eType" );
              return sRes;
          }

          Size siA = MeasureText( g, "A", SystemFonts.MenuFont );
          // The advance of one more A is the width of "AA" minus the width of "A", so spacing
          // between letters is counted as well as the glyph.
          int cxAddSpace4Separation = MeasureText( g, "AA", SystemFonts.MenuFont ).Width - siA.Width;
          int cRepeatA = ( siMetricBounds.Width <= siA.Width ) ? 0 : ( ( siMetricBounds.Width - siA.Width + cxAddSpace4Separation - 1 ) / cxAddSpace4Separation );
          int cLines = ( siMetricBounds.Height + siA.Height - 1 ) / siA.Height;

          int i;
          for ( i = 0; i < cRepeatA; i++ )
            sRes += "A";
          for ( i = 1; i < cLines; i++ )
            sRes += "\nA";
        }
        catch ( Exception ex )
        {
          Globals.Log.Error( "CtlContactsDuplicates.CToolTip.BuildDummyText4Tooltip", ex );
        }
        finally
        {
          if ( g != null )
            g.Dispose();
        }
        return sRes;
      }

      /// <summary>
      /// Runs when the hot row changes. It hides any current tip, and then shows one only when the
      /// hot control is the result area or the details area; any other control leaves the tip
      /// hidden.
      /// </summary>
      public void Set()
      {
        if ( !m_bEnabled )
          return;

        if ( m_bVisible )
          Clear();
        if ( !m_lb.m_HotItem.IsIndexValid )
          return;
        switch ( m_lb.m_HotItem.eControl )
        {
          case EListItemControl.ItemResult:
            m_eType = EToolTipType.ItemResult;
            m_bVisible = true;
            m_rcOwner = m_lb.m_HotItem.GetControlRect( EListItemControl.ItemResult );
            m_sToolTip = BuildDummyText4Tooltip();
            m_tt.SetToolTip( m_lb, m_sToolTip );
            break;
          case EListItemControl.Details:
            m_eType = EToolTipType.Contact;
            m_bVisible = true;
            m_rcOwner = m_lb.m_HotItem.metrics.rcDetailsBounds;
            m_sToolTip = BuildDummyText4Tooltip();
            m_tt.SetToolTip( m_lb, m_sToolTip );
            break;
          default:
            break;
        }
      }
      /// <summary>
      /// Runs on mouse changes within the same row. It falls back to Set when the hot control
      /// changed kind, and when the same control only moved it re-attaches the stored text without
      /// measuring again. It hides the tip when the hot row is gone.
      /// </summary>
      public void Update()
      {
        if ( !m_bEnabled )
          return;

        if ( !m_lb.m_HotItem.IsIndexValid )
        {
          Clear();
          return;
        }

        switch ( m_eType )
        {
          case EToolTipType.ItemResult:
            if ( m_lb.m_HotItem.eControl != EListItemControl.ItemResult )
            {
              Set();
              return;
            }
            else if ( m_rcOwner != m_lb.m_HotItem.GetControlRect( EListItemControl.ItemResult ) )
            {
              if ( m_bVisible )
                Clear();
              m_eType = EToolTipType.ItemResult;  // Clear reset it
              m_bVisible = true;
              m_rcOwner = m_lb.m_HotItem.GetControlRect( EListItemControl.ItemResult );
              m_tt.SetToolTip( m_lb, m_sToolTip );
              break;
            }
            break;
          case EToolTipType.Contact:
            if ( m_lb.m_HotItem.eControl != EListItemControl.Details )
            {
              Set();
              return;
            }
            else if ( m_rcOwner != m_lb.m_HotItem.metrics.rcDetailsBounds )
            {
              if ( m_bVisible )
                Clear();
              m_eType = EToolTipType.Contact;     // Clear reset it
              m_bVisible = true;
              m_rcOwner = m_lb.m_HotItem.metrics.rcDetailsBounds;
              m_tt.SetToolTip( m_lb, m_sToolTip );
              break;
            }
            break;
          default:
            Set();
            break;
        }
      }

      /// <summary>
      /// Paints the standard background and border, then lays out and draws the hot row's content
      /// into the tip; exceptions are logged so a failed paint does not escape the ToolTip.
      /// </summary>
      private void OnCustomDraw( object sender, DrawToolTipEventArgs e )
      {
        try
        {
          e.DrawBackground();
          e.DrawBorder();

          if ( !m_lb.m_HotItem.IsIndexValid )
            return;
          switch ( m_eType )
          {
            case EToolTipType.Contact:
              Contact_OnCustomDraw( m_lb.m_HotItem.Item, e.Graphics );
              break;
            case EToolTipType.ItemResult:
              ItemResult_OnCustomDraw( m_lb.m_HotItem.Item, e.Graphics );
              break;
            default:
              Globals.Log.Assert( false, "CtlContactsDuplicates.CToolTip.OnCustomDraw", "m_eType" );
              break;
          }
        }
        catch ( Exception ex )
        {
          Globals.Log.Error( "CtlContactsDuplicates.CToolTip.OnCustomDraw", ex );
        }
      }

      /// <summary>
      /// Returns an empty list when the cached properties are not contact properties. The second
      /// argument takes the slot that item rows fill with MaxPhoneProps.
      /// </summary>
      private static System.Collections.Generic.List<CFoundItemProps4Contact.TPropValue> Contact_GetDisplayProps(CListItem item)
      {
        CFoundItemProps4Contact props = item.GroupItem.CachedProps as CFoundItemProps4Contact;
        System.Collections.Generic.List<CFoundItemProps4Contact.TPropValue> lstProps = ( props == null ) ?
          new System.Collections.Generic.List<CFoundItemProps4Contact.TPropValue>() :
          props.GetDisplayProps( MAX_PROPS, 19, true );
        return lstProps;
      }
      /// <summary>
      /// The tip may use at most 75% of the width and 90% of the height of the working area of the
      /// screen holding the list; for 1920 by 1040 that is 1440 by 936.
      /// </summary>
      private Size GetTooltipMaxSize()
      {
        Screen s = Screen.FromControl( m_lb );
        Rectangle r = s.WorkingArea;
        return new Size( (int)( r.Width * 0.75 ), (int)( s.WorkingArea.Height * 0.9 ) );
      }
      /// <summary>
      /// Layout of the contact tooltip, with every rectangle relative to the tip's client origin; a
      /// zero width marks a part that is hidden or truncated away.
      /// </summary>
      private class CContactMetrics
      {
        public class CConflictMetrics
        {
          public Rectangle rcBounds;
          public Rectangle rcIcon;
          public Rectangle rcLabel;
          public Rectangle rcProp;
        }
        public class CPropMetrics
        {
          public Rectangle rcIcon;
          public Rectangle rcValue;
          public Rectangle rcNote;
        }

        public Rectangle rcBounds;

        public Rectangle rcPhoto;
        public Rectangle rcPhotoBorder;

        public Rectangle rcTitle;

        public Rectangle rcConflictsBounds;
        public System.Collections.Generic.List<CConflictMetrics> lstConflicts;

        public Rectangle rcPropsBounds;
        public System.Collections.Generic.List<CPropMetrics> lstProps;
      }
      /// <summary>
      /// Lays out the contact tip. The photo sits at the top-left padding, the bold title to its
      /// right, conflict rows under the title only when the result is Conflict, and property
      /// columns under those. The overall bounds are the bottom-right corner of all parts plus
      /// padding, clamped to GetTooltipMaxSize. When the result is too wide, text is cut back to
      /// fit. Contact_OnCustomDraw calls this again on every paint.
      /// </summary>
      private CContactMetrics Contact_OnMeasure(CListItem oItem, Graphics g)
      {
        Size siMaxSize = GetTooltipMaxSize();

        CContactMetrics m = new CContactMetrics();
        CFoundItemProps4Contact props = oItem.GroupItem.CachedProps as CFoundItemProps4Contact;
        System.Collections.Generic.List<CFoundItemProps4Contact.TPropValue> lstProps = Contact_GetDisplayProps( oItem );

        int cxNoteSeparator = (int)( 2 * WinApi.PrimaryDPIScaleFactor.Width );
        int cPropColumns = 0;
        int[] arColumnWidths = null;

        Point ptBounds;
        if ( props.PhotoPreview == null )
        {
          // Without a custom photo the default picture fills the photo slot and no frame is drawn.
          m.rcPhoto = new Rectangle( padContent, PhotoDefaultSize );
          ptBounds = new Point( m.rcPhoto.Right + padContent.X, padContent.Y );
        }
        else
        {
          m.rcPhoto = new Rectangle( new Point( 0, 0 ), props.PhotoPreview.Size );
          m.rcPhoto.Offset( padContent.X + PhotoCustomBorderPadding.Width, padContent.Y + PhotoCustomBorderPadding.Height );
          // The frame encloses the photo plus its padding on both sides; 1 is taken off because
          // DrawRectangle paints one pixel beyond the given width and height.
          m.rcPhotoBorder = new Rectangle( padContent.X, padContent.Y, m.rcPhoto.Width + ( 2 * PhotoCustomBorderPadding.Width ) - 1, m.rcPhoto.Height + ( 2 * PhotoCustomBorderPadding.Height ) - 1 );
          ptBounds = new Point( m.rcPhotoBorder.Right + padContent.X, padContent.Y );
        }

        // names are separated with white space only, i.e. "first last middle", so this code effectively wraps words
        m.rcTitle = new Rectangle( ptBounds.X, ptBounds.Y, string.IsNullOrEmpty( oItem.DisplayTitle ) ? 0 : MeasureText( g, oItem.DisplayTitle, m_lb.FontBold ).Width, m_lb.FontBold.Height );

        // Without conflicts the conflicts block is an empty rectangle at the title's bottom-left,
        // so the properties start right under the title.
        m.lstConflicts = new System.Collections.Generic.List<CContactMetrics.CConflictMetrics>();
        if ( oItem.Result != EFoundItemResult.Conflict )
        {
          m.rcConflictsBounds = new Rectangle( m.rcTitle.Left, m.rcTitle.Bottom, 0, 0 );
        }
        else
        {
          Point ptOrigin = new Point( m.rcTitle.Left, m.rcTitle.Bottom );
          Size siConflictsBounds = new Size( 0, 0 );
          Point ptPos = ptOrigin;

          // conflicts
          CFoundItem.CConflicts cfs = oItem.GroupItem.Conflicts;
          // Each conflict becomes one row: a warning icon, the bold description, and then the
          // affected property names, stacked downward from the title.
          int cConflicts = cfs.GrouppedCountF;
          for ( int i = 0; i < cConflicts; i++ )
          {
            String sConflictProps = cfs.GrouppedPropNamesF( i );
            String sConflictDesc = cfs.GrouppedDescF( i );

            CContactMetrics.CConflictMetrics c = new CContactMetrics.CConflictMetrics();
            c.rcIcon = new Rectangle( ptPos, WinApi.Scale( global::DuplicateRemover.Properties.Resources.CtlCD_Warning_24x22.Size ) );
            c.rcLabel = new Rectangle( c.rcIcon.Right + cxNoteSeparator, ptPos.Y, string.IsNullOrEmpty( sConflictDesc ) ? 0 : MeasureText( g, sConflictDesc, m_lb.FontBold ).Width, m_lb.FontBold.Height );
            c.rcProp = new Rectangle( c.rcLabel.Right, ptPos.Y, string.IsNullOrEmpty( sConflictProps ) ? 0 : MeasureText( g, sConflictProps, m_lb.FontBold ).Width, m_lb.FontBold.Height );
            // The row height spans from the higher top to the lower bottom of icon and label.
            c.rcBounds = new Rectangle( c.rcIcon.Left, c.rcIcon.Top < c.rcLabel.Top ? c.rcIcon.Top : c.rcLabel.Top, c.rcProp.Right - c.rcIcon.Left, ( c.rcIcon.Bottom > c.rcLabel.Bottom ? c.rcIcon.Bottom : c.rcLabel.Bottom ) - ( c.rcIcon.Top < c.rcLabel.Top ? c.rcIcon.Top : c.rcLabel.Top ) );
            // align vertically to center
            c.rcIcon.Offset( 0, c.rcBounds.Height - c.rcIcon.Height >> 1 );
            // Shift binds weaker than minus, so each offset is (row height - part height) / 2.
            // Example: a 22-high icon with a 16-high label gives the label an offset of 3.
            c.rcLabel.Offset( 0, c.rcBounds.Height - c.rcLabel.Height >> 1 );
            c.rcProp.Offset( 0, c.rcBounds.Height - c.rcProp.Height >> 1 );
            m.lstConflicts.Add( c );

            ptPos.Y += c.rcBounds.Height;

            siConflictsBounds.Height = ptPos.Y - ptOrigin.Y;
            // The conflicts block is as wide as its widest row and as tall as all rows together.
            siConflictsBounds.Width = siConflictsBounds.Width < c.rcBounds.Width ? c.rcBounds.Width : siConflictsBounds.Width;
          }

          m.rcConflictsBounds = new Rectangle( ptOrigin, siConflictsBounds );
        }

        // props
        m.lstProps = new System.Collections.Generic.List<CContactMetrics.CPropMetrics>();
        m.rcPropsBounds = new Rectangle( m.rcConflictsBounds.Left, m.rcConflictsBounds.Bottom, 0, 0 );
        if ( lstProps.Count > 0 )
        {
          // Each property takes one line in the control's Font.
          int cyProp = m_lb.Font.Height;

          // measure each control
          cPropColumns = ( lstProps.Count + MAX_PROPS_PER_COLUMN - 1 ) / MAX_PROPS_PER_COLUMN;
          // Columns needed at 22 properties each: 30 properties give (30+21)/22 = 2 columns.
          arColumnWidths = new int[cPropColumns];
          // First pass: each property is measured at origin (0,0) as optional warning icon, value,
          // then optional note, placed one after another; positions are fixed in the next passes.
          for ( int i = 0; i < lstProps.Count; i++ )
          {
            CFoundItemProps4Contact.TPropValue oField = lstProps[i];

            CContactMetrics.CPropMetrics c = new CContactMetrics.CPropMetrics();
            Point ptPos = new Point();
            bool bNote = !string.IsNullOrEmpty( oField.ValueNote );
            // The warning icon appears only when the property's key is listed among the item's
            // conflicts.
            bool bConflict = oItem.GroupItem.Conflicts.FindKey( oField.Key ) >= 0;

            if ( bConflict )
            {
              c.rcIcon = new Rectangle( ptPos, WinApi.Scale( global::DuplicateRemover.Properties.Resources.CtlCD_Warning_18x17.Size ) );
              ptPos.X += c.rcIcon.Width + cxNoteSeparator;
            }

            c.rcValue = new Rectangle( ptPos.X, ptPos.Y, MeasureText( g, oField.Value, m_lb.Font ).Width, cyProp );

            ptPos.X += c.rcValue.Width;

            c.rcNote = new Rectangle( ptPos.X, ptPos.Y, !bNote ? 0 : MeasureText( g, oField.ValueNote, m_lb.Font ).Width, cyProp );

            if ( bConflict )
              c.rcIcon.Offset( 0, ( Math.Max( c.rcValue.Height, c.rcNote.Height ) - c.rcIcon.Height ) >> 1 );

            m.lstProps.Add( c );
          }

          // find maximum width for each column
          for ( int iCol = 0; iCol < cPropColumns; iCol++ )
          {
            // Column iCol covers indices 22*iCol through 22*iCol+21, cut at the list end; with 30
            // properties column 0 holds 0..21 and column 1 holds 22..29.
            int iPropFrom = iCol * MAX_PROPS_PER_COLUMN;
            int iPropTo = iPropFrom + MAX_PROPS_PER_COLUMN - 1;
            iPropTo = iPropTo < m.lstProps.Count ? iPropTo : m.lstProps.Count - 1;
            int cxMax = 0;
            for ( int iProp = iPropFrom; iProp <= iPropTo; iProp++ )
            {
              CContactMetrics.CPropMetrics c = m.lstProps[iProp];
              // The separator counts only when there is an icon, the same rule the first pass used
              // for placement.
              int cxTotal = ( c.rcIcon.Width == 0 ? 0 : c.rcIcon.Width + cxNoteSeparator ) + c.rcValue.Width + c.rcNote.Width;
              if ( cxTotal > cxMax ) cxMax = cxTotal;
            }
            arColumnWidths[iCol] = cxMax;
          }

          // Columns are placed side by side from the left edge of the conflicts block, each as
          // wide as its widest property, with no added gap.
          int xLeftProps = m.rcConflictsBounds.Left;
          // reposition each control
          for ( int iCol = 0; iCol < cPropColumns; iCol++ )
          {
            int iPropFrom = iCol * MAX_PROPS_PER_COLUMN;
            int iPropTo = iPropFrom + MAX_PROPS_PER_COLUMN - 1;
            iPropTo = iPropTo < m.lstProps.Count ? iPropTo : m.lstProps.Count - 1;
            int cxMaxColumn = arColumnWidths[iCol];
            for ( int iProp = iPropFrom; iProp <= iPropTo; iProp++ )
            {
              CContactMetrics.CPropMetrics c = m.lstProps[iProp];
              // A property's row within its column sets its vertical position under the conflicts
              // block.
              Point ptPos = new Point( xLeftProps, m.rcConflictsBounds.Bottom + ( ( iProp - iPropFrom ) * cyProp ) );
              c.rcIcon.Offset( ptPos );
              c.rcValue.Offset( ptPos );
              c.rcNote.Offset( ptPos );
            }
            xLeftProps += cxMaxColumn;
          }

          // The note rectangle ends every property, even when empty, so its right and bottom edges
          // span the properties block.
          for ( int i = 0; i < m.lstProps.Count; i++ )
          {
            CContactMetrics.CPropMetrics c = m.lstProps[i];
            if ( m.rcPropsBounds.Right < c.rcNote.Right ) m.rcPropsBounds.Width = c.rcNote.Right - m.rcPropsBounds.Left;
            if ( m.rcPropsBounds.Bottom < c.rcNote.Bottom ) m.rcPropsBounds.Height = c.rcNote.Bottom - m.rcPropsBounds.Top;
          }
        }

        // Only parts with a nonzero width take part in the overall extent.
        Point ptBottomRightMax = new Point();
        if ( m.rcPhoto.Width > 0 )
        {
          if ( ptBottomRightMax.X < m.rcPhoto.Right )
            ptBottomRightMax.X = m.rcPhoto.Right;
          if ( ptBottomRightMax.Y < m.rcPhoto.Bottom )
            ptBottomRightMax.Y = m.rcPhoto.Bottom;
        }
        if ( m.rcPhotoBorder.Width > 0 )
        {
          if ( ptBottomRightMax.X < m.rcPhotoBorder.Right )
            ptBottomRightMax.X = m.rcPhotoBorder.Right;
          if ( ptBottomRightMax.Y < m.rcPhotoBorder.Bottom )
            ptBottomRightMax.Y = m.rcPhotoBorder.Bottom;
        }

        if ( m.rcTitle.Width > 0 )
        {
          if ( ptBottomRightMax.X < m.rcTitle.Right )
            ptBottomRightMax.X = m.rcTitle.Right;
          if ( ptBottomRightMax.Y < m.rcTitle.Bottom )
            ptBottomRightMax.Y = m.rcTitle.Bottom;
        }

        if ( m.rcConflictsBounds.Width > 0 )
        {
          if ( ptBottomRightMax.X < m.rcConflictsBounds.Right )
            ptBottomRightMax.X = m.rcConflictsBounds.Right;
          if ( ptBottomRightMax.Y < m.rcConflictsBounds.Bottom )
            ptBottomRightMax.Y = m.rcConflictsBounds.Bottom;
        }

        if ( m.rcPropsBounds.Width > 0 )
        {
          if ( ptBottomRightMax.X < m.rcPropsBounds.Right )
            ptBottomRightMax.X = m.rcPropsBounds.Right;
          if ( ptBottomRightMax.Y < m.rcPropsBounds.Bottom )
            ptBottomRightMax.Y = m.rcPropsBounds.Bottom;
        }

        // we don't need more that maximum available
        m.rcBounds = new Rectangle( 0, 0, ptBottomRightMax.X + padContent.X, ptBottomRightMax.Y + padContent.Y );
        // Too much height is simply clipped: nothing is shortened vertically.
        if ( m.rcBounds.Height > siMaxSize.Height )
          m.rcBounds.Height = siMaxSize.Height;

        // When too wide, every text part is cut to end at iMaxRight, the maximum width less the
        // right padding; a part that starts past that line gets width 0.
        if ( m.rcBounds.Width > siMaxSize.Width )
        {
          int iMaxRight = m.rcBounds.Left + siMaxSize.Width - padContent.X;
          int iCutDelta = 0;
          m.rcBounds.Width = siMaxSize.Width;

          if ( m.rcTitle.Right > iMaxRight )
          {
            iCutDelta = iMaxRight - m.rcTitle.Left;
            m.rcTitle.Width = iCutDelta > 0 ? iCutDelta : 0;
          }

          if ( m.lstConflicts.Count > 0 && m.rcConflictsBounds.Right > iMaxRight )
          {
            for ( int i = 0; i < m.lstConflicts.Count; i++ )
            {
              CContactMetrics.CConflictMetrics c = m.lstConflicts[i];

              if ( c.rcLabel.Right > iMaxRight )
              {
                iCutDelta = iMaxRight - c.rcLabel.Left;
                c.rcLabel.Width = iCutDelta > 0 ? iCutDelta : 0;
              }
              if ( c.rcProp.Right > iMaxRight )
              {
                iCutDelta = iMaxRight - c.rcProp.Left;
                c.rcProp.Width = iCutDelta > 0 ? iCutDelta : 0;
              }
              if ( c.rcBounds.Right > iMaxRight )
              {
                iCutDelta = iMaxRight - c.rcBounds.Left;
                c.rcBounds.Width = iCutDelta > 0 ? iCutDelta : 0;
              }
            }
          }

          // Available width for the properties is divided among the columns in proportion to their
          // natural widths. Example: columns of 400 and 200 with 450 available become 300 and 150.
          if ( lstProps.Count > 0 && m.rcPropsBounds.Right > iMaxRight )
          {
            int cExceededTotal = iMaxRight - m.rcPropsBounds.Left;
            int[] arMaxExceededColumns = new int[cPropColumns];
            for ( int i = 0; i < cPropColumns; i++ )
              arMaxExceededColumns[i] = (int)( ( (double)arColumnWidths[i] / m.rcPropsBounds.Width ) * cExceededTotal );

            // With two columns neither gets less than a third of the available space, unless its
            // natural width is smaller. Example: 500 and 100 with 450 available give 375 and 75;
            // 75 is below 150, so column 1 becomes min(150, 100) = 100 and column 0 gets 350.
            if ( cPropColumns == 2 )
            {
              int cxMinColumn = cExceededTotal / 3;
              if ( arMaxExceededColumns[0] < cxMinColumn )
              {
                arMaxExceededColumns[0] = Math.Min( cxMinColumn, arColumnWidths[0] );
                arMaxExceededColumns[1] = cExceededTotal - arMaxExceededColumns[0];
              }
              else if ( arMaxExceededColumns[1] < cxMinColumn )
              {
                arMaxExceededColumns[1] = Math.Min( cxMinColumn, arColumnWidths[1] );
                arMaxExceededColumns[0] = cExceededTotal - arMaxExceededColumns[1];
              }
            }
            // Each property is fitted into its column's width in order: icon, value, then note.
            for ( int i = 0; i < m.lstProps.Count; i++ )
            {
              CFoundItemProps4Contact.TPropValue oField = lstProps[i];
              CContactMetrics.CPropMetrics c = m.lstProps[i];
              int iColumn = i / MAX_PROPS_PER_COLUMN;
              int cxColumnWidth = arMaxExceededColumns[iColumn];
              int cxActualColumnWidth = 0;
              // If the icon alone does not fit, the whole property is hidden.
              if ( c.rcIcon.Width > 0 && c.rcIcon.Width > cxColumnWidth )
              {
                c.rcIcon.Width = 0;
                c.rcValue.Width = 0;
                c.rcNote.Width = 0;
              }
              else
              {
                cxActualColumnWidth += c.rcIcon.Width == 0 ? 0 : c.rcIcon.Width + cxNoteSeparator;
                // A value that does not fit is cut to the space left and its note is dropped.
                if ( c.rcValue.Width > 0 && c.rcValue.Width > cxColumnWidth - cxActualColumnWidth )
                {
                  int cxMax = cxColumnWidth - cxActualColumnWidth;
                  c.rcValue.Width = cxMax > 0 ? cxMax : 0;
                  c.rcNote.Width = 0;
                }
                else
                {
                  cxActualColumnWidth += c.rcValue.Width;
                  // A note that does not fit is cut to the space left, or dropped when that space
                  // is narrower than the note's first letter.
                  if ( c.rcNote.Width > 0 && c.rcNote.Width > cxColumnWidth - cxActualColumnWidth )
                  {
                    int cxMax = cxColumnWidth - cxActualColumnWidth;
                    if ( cxMax > 0 )
                    {
                      string sFirstLetter = oField.ValueNote.Substring( 0, 1 );
                      int cxFirstLetter = MeasureText( g, sFirstLetter, m_lb.Font ).Width;
                      if ( cxMax < cxFirstLetter )
                        cxMax = 0;
                    }

                    c.rcNote.Width = cxMax > 0 ? cxMax : 0;
                  }
                  cxActualColumnWidth += c.rcNote.Width;

                }
              }

              // Columns to the left shrank by the difference between their new and natural widths,
              // so this column moves left by that sum. Example: column 0 going from 500 to 350
              // shifts column 1 by -150.
              int cxLeadingOffset = 0;
              for ( int iC = iColumn - 1; iC >= 0; iC-- )
                cxLeadingOffset += arMaxExceededColumns[iC] - arColumnWidths[iC];
              c.rcIcon.Offset( cxLeadingOffset, 0 );
              // Value and note are re-chained after the icon's new position and truncated widths.
              c.rcValue.Offset( -c.rcValue.Left + c.rcIcon.Right + ( c.rcIcon.Width > 0 ? cxNoteSeparator : 0 ), 0 );
              c.rcNote.Offset( -c.rcNote.Left + c.rcValue.Right, 0 );
            }
            // The properties block is measured again from the truncated rectangles.
            m.rcPropsBounds.Width = 0;
            for ( int i = 0; i < m.lstProps.Count; i++ )
            {
              CContactMetrics.CPropMetrics c = m.lstProps[i];
              if ( m.rcPropsBounds.Right < c.rcNote.Right ) m.rcPropsBounds.Width = c.rcNote.Right - m.rcPropsBounds.Left;
              if ( m.rcPropsBounds.Bottom < c.rcNote.Bottom ) m.rcPropsBounds.Height = c.rcNote.Bottom - m.rcPropsBounds.Top;
            }
          }
        }

        return m;
      }
      /// <summary>
      /// Measures again with the tip's own Graphics so drawing matches the layout, then draws each
      /// part at its rectangle. Parts truncated to zero width are skipped; lstProps and m.lstProps
      /// are read by the same index.
      /// </summary>
      private void Contact_OnCustomDraw(CListItem oItem, Graphics g)
      {
        CContactMetrics m = Contact_OnMeasure( oItem, g );
        CFoundItemProps4Contact oProps = oItem.GroupItem.CachedProps as CFoundItemProps4Contact;
        System.Collections.Generic.List<CFoundItemProps4Contact.TPropValue> lstProps = Contact_GetDisplayProps( oItem );
        Bitmap bmpPhoto = oProps != null ? oProps.PhotoPreview : null;

        // picture
        if ( bmpPhoto == null )
        {
          g.DrawImage( PhotoDefault, m.rcPhoto );
        }
        else
        {
          g.DrawImage( bmpPhoto, m.rcPhoto );
          g.DrawRectangle( Pens.Gray, m.rcPhotoBorder );
        }

        // Name
        if ( !string.IsNullOrEmpty( oItem.DisplayTitle ) )
        {
          // EndEllipsis marks a title cut by the width limit.
          TextRenderer.DrawText( g, oItem.DisplayTitle, m_lb.FontBold, m.rcTitle, m_lb.ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine );
          if ( m_lb.dbgShowGrid )
            g.DrawRectangle( m_lb.GridPen( false ), m.rcTitle );
        }

        // conflicts
        CFoundItem.CConflicts cfs = oItem.GroupItem.Conflicts;
        for ( int i = 0; i < m.lstConflicts.Count; i++ )
        {
          CContactMetrics.CConflictMetrics c = m.lstConflicts[i];
          if ( c.rcIcon.Width > 0 && c.rcIcon.Height > 0 )
          {
            g.DrawImage( global::DuplicateRemover.Properties.Resources.CtlCD_Warning_24x22, c.rcIcon );
            if ( m_lb.dbgShowGrid )
              g.DrawRectangle( m_lb.GridPen( false ), c.rcIcon );
          }

          if ( c.rcLabel.Width > 0 && c.rcLabel.Height > 0 )
          {
            // The description is fetched by the same conflict index the measure pass used, so text
            // and rectangle match.
            string sConflictDesc = cfs.GrouppedDescF( i );
            TextRenderer.DrawText( g, sConflictDesc, m_lb.FontBold, c.rcLabel, m_lb.ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
            if ( m_lb.dbgShowGrid )
              g.DrawRectangle( m_lb.GridPen( false ), c.rcLabel );
          }

          if ( c.rcProp.Width > 0 && c.rcProp.Height > 0 )
          {
            string sConflictProps = cfs.GrouppedPropNamesF( i );
            // Gray (144, 144, 144) sets secondary text, property names here and notes below, apart
            // from the main text.
            TextRenderer.DrawText( g, sConflictProps, m_lb.FontBold, c.rcProp, Color.FromArgb( 144, 144, 144 ), Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
            if ( m_lb.dbgShowGrid )
              g.DrawRectangle( m_lb.GridPen( false ), c.rcProp );
          }
        }
        if ( m_lb.dbgShowGrid && m.rcConflictsBounds.Width > 0 && m.rcConflictsBounds.Height > 0 )
          g.DrawRectangle( m_lb.GridPen( false ), m.rcConflictsBounds );

        // props
        for ( int i = 0; i < lstProps.Count; i++ )
        {
          CFoundItemProps4Contact.TPropValue oField = lstProps[i];
          CContactMetrics.CPropMetrics c = m.lstProps[i];

          // conflict icon
          if ( c.rcIcon.Width > 0 && c.rcIcon.Height > 0 )
          {
            g.DrawImage( global::DuplicateRemover.Properties.Resources.CtlCD_Warning_18x17, c.rcIcon );

            if ( m_lb.dbgShowGrid )
              g.DrawRectangle( m_lb.GridPen( false ), c.rcIcon );
          }

          // property value
          TextRenderer.DrawText( g, oField.Value, m_lb.Font, c.rcValue, m_lb.ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine );
          if ( c.rcNote.Width > 0 )
          {
            TextRenderer.DrawText( g, oField.ValueNote, m_lb.Font, c.rcNote, Color.FromArgb( 144, 144, 144 ), Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine );
            if ( m_lb.dbgShowGrid )
              g.DrawRectangle( m_lb.GridPen( false ), c.rcNote );
          }

          if ( m_lb.dbgShowGrid )
            g.DrawRectangle( m_lb.GridPen( false ), c.rcValue );
        }
        if ( m_lb.dbgShowGrid )
          g.DrawRectangle( m_lb.GridPen( false ), m.rcPropsBounds );
      }

      /// <summary>
      /// Result text for the tip, taken from the language map. A conflict gets a full description
      /// built against the group's original. An unknown value is asserted and shown as its enum
      /// name.
      /// </summary>
      private string ItemResult_Text(CListItem oItem)
      {
        switch ( oItem.Result )
        {
          case EFoundItemResult.ErrorBackup:
            return Lang( "ttResult_ErrorBackup" );
          case EFoundItemResult.ErrorMerge:
            return Lang( "ttResult_ErrorMerge" );
          case EFoundItemResult.ErrorDelete:
            return Lang( "ttResult_ErrorDelete" );
          case EFoundItemResult.ErrorOpen:
            return Lang( "ttResult_ErrorOpen" );
          case EFoundItemResult.Error:
            return Lang( "ttResult_Error" );
          case EFoundItemResult.None:
            return string.Empty;
          case EFoundItemResult.Modified:
            return Lang( "ttResult_Modified" );
          case EFoundItemResult.Conflict:
            return oItem.GroupItem.Conflicts.GrouppedDescFull4All( oItem.Group.Original ); // special, to avoid deviations
          case EFoundItemResult.Deleted:
            return Lang( "ttResult_Deleted" );
          case EFoundItemResult.Merged:
            return Lang( "ttResult_Merged" );
          case EFoundItemResult.Dismissed:
            return Lang( "ttResult_Dismissed" );
          case EFoundItemResult.Skipped:
            return Lang( "ttResult_Skipped" );
          default:
            Globals.Log.Assert( false, "CtlContactsDuplicates.CToolTip.ItemResult_Text", "663" );
            return oItem.Result.ToString();
        }
      }
      /// <summary>
      /// Size is the text plus padding on all four sides, clamped to the screen limit. Only
      /// NoPrefix is passed, so unlike the default flags line breaks in the text are kept.
      /// </summary>
      private Size ItemResult_OnMeasure(CListItem oItem, Graphics g)
      {
        Size siMaxSize = GetTooltipMaxSize();

        string s = ItemResult_Text( oItem );
        Size siText = MeasureText( g, s, m_lb.Font, TextFormatFlags.NoPrefix );
        Size siMetricsBounds = new Size( siText.Width + padContentResult.X + padContentResult.X, siText.Height + padContentResult.Y + padContentResult.Y );

        // we don't need more that maximum available
        if ( siMetricsBounds.Width > siMaxSize.Width )
          siMetricsBounds.Width = siMaxSize.Width;
        if ( siMetricsBounds.Height > siMaxSize.Height )
          siMetricsBounds.Height = siMaxSize.Height;

        return siMetricsBounds;
      }
      /// <summary>
      /// Draws at the padding offset; only NoPrefix and EndEllipsis are set, so multi-line text is
      /// drawn as measured.
      /// </summary>
      private void ItemResult_OnCustomDraw(CListItem oItem, Graphics g)
      {
        string s = ItemResult_Text( oItem );
        TextRenderer.DrawText( g, s, m_lb.Font, new Point( padContentResult.X, padContentResult.Y ), m_lb.ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix );
      }
    }
    /// <summary>
    /// Layout of one list row in client coordinates, or buffer coordinates after Offset. A
    /// zero-size rectangle means the part is absent; drawing checks sizes, and hit-testing cannot
    /// match an empty rectangle.
    /// </summary>
    class CListItemMetrics
    {
      public Padding padBorder;

      public Rectangle rcBounds;
      public Rectangle rcBorder;
      public Rectangle rcFocusRect;
      public Rectangle rcContent;
      /// <summary>
      /// Dismiss whole group
      /// </summary>
      public Rectangle rcDismissButton;
      /// <summary>
      /// Selective merge
      /// </summary>
      public Rectangle rcMergeButton;
      public Rectangle rcResultPicture;
      public Rectangle rcResultLabel;
      public Rectangle rcItemResultBounds; // (rcResultPicture | rcResultLabel).UnionWith
      public Rectangle rcDetailsPicture;
      public Rectangle rcDetailsLabel;
      public Rectangle rcDetailsBounds;
      public Rectangle rcCheckbox;
      public Rectangle rcPhotoDefault;
      public Rectangle rcPhotoCustom;
      public Rectangle rcPhotoCustomBorder;

      public Rectangle rcDisplayTitleMax;
      public Rectangle rcPropsBounds;
      public Rectangle[] arPropsCells;

      /// <summary>
      /// Gives the rectangle used for invalidation and for the tooltip anchor of each control; the
      /// title gives its full available area.
      /// </summary>
      public Rectangle GetControlRect(EListItemControl eCtl)
      {
        switch ( eCtl )
        {
          case EListItemControl.Checkbox:
            return rcCheckbox;
          case EListItemControl.DisplayTitle:
            return rcDisplayTitleMax;
          case EListItemControl.DismissButton:
            return rcDismissButton;
          case EListItemControl.MergeButton:
            return rcMergeButton;
          case EListItemControl.ItemResult:
            return rcItemResultBounds;
          case EListItemControl.Details:
            return rcDetailsBounds;
          default:
            Globals.Log.Assert( false, dbgMODULENAME, "85" );
            return new Rectangle();
        }
      }
      /// <summary>
      /// Moves every rectangle by pos; OnDrawItem uses this to map the row into a buffer that
      /// starts at (0,0).
      /// </summary>
      public void Offset(Point pos)
      {
        rcBounds.Offset( pos );
        rcBorder.Offset( pos );
        rcFocusRect.Offset( pos );
        rcContent.Offset( pos );
        rcDismissButton.Offset( pos );
        rcMergeButton.Offset( pos );
        rcResultPicture.Offset( pos );
        rcResultLabel.Offset( pos );
        rcItemResultBounds.Offset( pos );
        rcDetailsPicture.Offset( pos );
        rcDetailsLabel.Offset( pos );
        rcDetailsBounds.Offset( pos );
        rcCheckbox.Offset( pos );
        rcPhotoDefault.Offset( pos );
        rcPhotoCustom.Offset( pos );
        rcPhotoCustomBorder.Offset( pos );

        rcDisplayTitleMax.Offset( pos );
        rcPropsBounds.Offset( pos );
        for ( int i = 0, c = arPropsCells == null ? 0 : arPropsCells.Length; i < c; i++ )
          arPropsCells[i].Offset( pos );
      }
    }
    /// <summary>
    /// State of the single row under the mouse: its index, cached metrics, the hovered or pressed
    /// control and that control's state. It also owns the tooltip.
    /// </summary>
    class CHotItem
    {
      private CtlContactsDuplicates m_lb;

      public CToolTip ToolTip { get; private set; }

      public int index;
      public CListItemMetrics metrics;
      public EListItemControl eControl;
      public EListItemControlState eControlState;

      public CHotItem(CtlContactsDuplicates lb)
      {
        m_lb = lb;

        ToolTip = new CToolTip( m_lb );
        Clear();
      }

      public void Clear()
      {
        index = -1;
        metrics = null;
        eControl = EListItemControl.None;
        eControlState = EListItemControlState.Normal;

        ToolTip.Clear();
      }
      public bool IsControlPressed { get { return eControl != EListItemControl.None && ( ( eControlState & EListItemControlState.Pressed ) == EListItemControlState.Pressed ); } }
      public bool IsControlMouseOver { get { return eControl != EListItemControl.None && ( ( eControlState & EListItemControlState.MouseOver ) == EListItemControlState.MouseOver ); } }
      /// <summary>
      /// Checked against the current Items, so an index left over from removed rows reads as
      /// invalid.
      /// </summary>
      public bool IsIndexValid { get { return index >= 0 && index < m_lb.Items.Count; } }
      public CListItem Item { get { return IsIndexValid ? (CListItem)m_lb.Items[index] : null; } }
      /// <summary>
      /// The metrics are rebuilt only when the row's rectangle has moved or resized, for example
      /// after scrolling.
      /// </summary>
      public void UpdateMetrics()
      {
        if ( !IsIndexValid )
          return;
        Rectangle rc = m_lb.GetItemRectangle( index );
        if ( metrics == null || metrics.rcBounds != rc )
          metrics = m_lb.GetItemMetrics( index );
      }
      /// <summary>
      /// With bExactDT the title rectangle is narrowed to the width measured at the last draw, so
      /// repaint and link behavior cover only the text.
      /// </summary>
      public Rectangle GetControlRect(EListItemControl eCtl, bool bExactDT = true)
      {
        if ( metrics == null ) { Globals.Log.Assert( false, dbgMODULENAME, "126" ); return new Rectangle(); }
        Rectangle rcRes = metrics.GetControlRect( eCtl );
        if ( bExactDT && eCtl == EListItemControl.DisplayTitle )
        {
          if ( !IsIndexValid ) { Globals.Log.Assert( false, dbgMODULENAME, "134" ); }
          else
            rcRes.Width = Item.DisplayTitleWidth;
        }
        return rcRes;
      }

    }
    enum EListItem
    {
      Header,
      Item
    }
    /// <summary>
    /// One list row. A header row represents its group and shows the group's original contact; an
    /// item row shows one contact of the group.
    /// </summary>
    class CListItem
    {
      private CFoundItem m_groupItem;

      public static CListItem CreateHeader(CFoundGroup group)
      {
        return new CListItem( EListItem.Header, group, null );
      }
      public static CListItem CreateItem(CFoundGroup group, CFoundItem item)
      {
        return new CListItem( EListItem.Item, group, item );
      }

      /// <summary>
      /// The assertion also covers headers, which require the group to have an original.
      /// </summary>
      private CListItem(EListItem eType, CFoundGroup Group, CFoundItem GroupItem)
      {
        this.eType = eType;
        this.Group = Group;

        m_groupItem = GroupItem;

        DisplayTitleWidth = 0;

        Globals.Log.Assert( this.GroupItem != null, "CtlContactsDuplicates.CListItem.CListItem", "GroupItem != null" );
      }

      public EListItem eType { get; private set; }
      public CFoundGroup Group { get; private set; }
      public CFoundItem GroupItem { get { return eType == EListItem.Header ? Group.Original : m_groupItem; } }
      public bool IsOriginal { get { return GroupItem != null && GroupItem.Key == Group.Original.Key; } }

      public CFoundItemProps4Contact GroupItemProps { get { return GroupItem != null ? GroupItem.CachedProps as CFoundItemProps4Contact : null; } }
      public Bitmap PhotoPreview { get { CFoundItemProps4Contact props = GroupItemProps; return props == null ? null : props.PhotoPreview; } }
      /// <summary>
      /// "ERROR" is shown when the contact has no contact properties; a null title becomes empty.
      /// </summary>
      public string DisplayTitle { get { CFoundItemProps4Contact props = GroupItemProps; return props == null ? "ERROR" : ( props.DisplayTitle ?? "" ); } }
      public bool DisplayTitle_IsLink
      {
        get
        {
          if ( eType == EListItem.Item )
            return !IsKilled;
          // For a header, GroupItem is Group.Original, so IsOriginal holds and the title is a link
          // exactly when the group's checkboxes are disabled.
          return IsOriginal && !IsCheckboxesEnabled;
        }
      }
      /// <summary>
      /// Written during each draw; until the row is painted it stays 0, so the title cannot be
      /// hovered or clicked.
      /// </summary>
      public int DisplayTitleWidth { get; set; }
      /// <summary>
      /// Cached property list for the grid; null makes the next paint rebuild it.
      /// </summary>
      public System.Collections.Generic.List<CFoundItemProps4Contact.TPropValue> DisplayProps { get; set; }
      public EFoundItemResult Result { get { CFoundItem item = GroupItem; return item != null ? item.Result : EFoundItemResult.Error; } }
      public bool IsKilled { get { CFoundItem item = GroupItem; return item != null && item.IsKilled; } }
      public bool IsSkipped { get { CFoundItem item = GroupItem; return item != null && item.IsSkipped; } }
      public EFoundItemResult GroupResult { get { return Group != null ? Group.GetGroupResult() : EFoundItemResult.Error; } }
      public bool Checked
      {
        get { return GroupItem != null && GroupItem.Selected; }
        set
        {
          if ( GroupItem != null )
            GroupItem.Selected = value;
        }
      }
      /// <summary>
      /// A checkbox is active only when both the contact and its group are selectable for
      /// processing.
      /// </summary>
      public bool IsCheckboxEnabled { get { return GroupItem != null && GroupItem.IsSelectable4Processing && IsCheckboxesEnabled; } }
      public bool IsCheckboxesEnabled { get { return Group != null && Group.IsSelectable4Processing; } }
      /// <summary>
      /// Merge is enabled when the group is selected for processing.
      /// </summary>
      public bool IsMergeButtonEnabled { get { return Group != null && Group.IsSelected4Processing; } }
      public bool IsDismissButtonEnabled { get { return IsCheckboxesEnabled; } }

      public override string ToString() { return DisplayTitle; }
    }

    private CHotItem m_HotItem;

    /// <summary>
    /// Bit flags: MouseOver plus Pressed means the button is held over the control; Pressed alone
    /// means it is held but the cursor moved off.
    /// </summary>
    [Flags]
    enum EListItemControlState
    {
      Normal = 0,
      MouseOver = 0x1,
      Pressed = 0x2
    }
    enum EListItemControl
    {
      None,
      Checkbox,
      DisplayTitle,
      DismissButton,
      MergeButton,
      ItemResult,
      Details,
    }
    enum EMouseEvent
    {
      Move,
      Down,
      Up,
    }

    /// <summary>
    /// Cached widths of the details label; zero means not measured yet.
    /// </summary>
    int m_nDetailsLabelWidth4Header_;
    int m_nDetailsLabelWidth4Item_;
    #endregion

    public enum EToolTipType
    {
      None,
      Contact,
      ItemResult,
    }

    /// <summary>
    /// Rows are drawn through an off-screen buffer unless CustomDrawDoubleBuffered is turned off.
    /// </summary>
    public CtlContactsDuplicates()
    {
      m_HotItem = new CHotItem( this );
      CustomDrawDoubleBuffered = true;
    }

    /// <summary>
    /// Fractions are truncated, so 13 at 1.25 becomes 16.
    /// </summary>
    private void ScaleSize(ref Size size, SizeF factor)
    {
      size.Width = (int)( size.Width * factor.Width );
      size.Height = (int)( size.Height * factor.Height );
    }
    private void ScalePadding(ref Padding pad, SizeF factor)
    {
      pad.Left = (int)( pad.Left * factor.Width );
      pad.Top = (int)( pad.Top * factor.Height );
      pad.Right = (int)( pad.Right * factor.Width );
      pad.Bottom = (int)( pad.Bottom * factor.Height );
    }
    public static Dictionary<string, string> mapLang { get; set; }
    /// <summary>
    /// Falls back to the key itself when no map is set or the key is missing, so untranslated text
    /// shows the key name.
    /// </summary>
    private static string Lang(string key)
    {
      try { return mapLang[key]; }
      catch ( NullReferenceException ) { return key; }
      catch ( KeyNotFoundException ) { return key; }
    }
    /// <summary>
    /// The whole control repaints because every row layout depends on the row width.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      Invalidate();
      base.OnResize( e );
    }

    /// <summary>
    /// Multiplies the current sizes and paddings by factor in place, so each call scales the values
    /// it finds. Then it clears the cached heights, widths, checkbox size and pens so they are
    /// rebuilt at the new scale. Rows measured earlier keep their heights until the list is
    /// rebuilt.
    /// </summary>
    public void InitScaleFactor( SizeF factor)
    {
      m_scaleFactor = factor;

      ScaleSize( ref m_sizeHeaderButton, factor );
      ScaleSize( ref m_padBorder, factor );

      ScalePadding( ref m_padHeaderContent, factor );
      ScalePadding( ref m_padHeaderContentCD, factor );
      ScalePadding( ref m_padItemContent, factor );
      ScalePadding( ref m_padItemContentOriginalCD, factor );

      m_nDefaultItemContentHeight_ = 0;
      m_nDefaultHeaderContentHeight_ = 0;

      m_nResultLabelMaxWidth_ = 0;
      m_sizeResultPictureMax_ = new Size( 0, 0 );
      m_sizeCheckbox_ = new Size( 0, 0 );

      m_penGrid1 = null;
      m_penGrid2 = null;
      m_penBorder = null;
      m_penFocus = null;
    }

    /// <summary>
    /// Rebuilds all rows from the found groups. The hot item is cleared first so no index points
    /// into the old rows. Items are added in Normal draw mode and owner drawing is switched back on
    /// afterwards, which makes the ListBox measure the rows through OnMeasureItem. A failure while
    /// adding is logged, and the rows added so far stay.
    /// </summary>
    public void InitGroups()
    {
      BeginUpdate();
      ClearHotItem();
      Items.Clear();
      DrawMode = DrawMode.Normal;

      try
      {
        // A missing group collection gives an empty list.
        int cGroups = Wizard.fp.oFoundGroups == null ? 0 : Wizard.fp.oFoundGroups.Count;
        for ( int i = 0; i < cGroups; i++ )
        {
          CFoundGroup g = Wizard.fp.oFoundGroups[i];

          EFoundItemResult eGroupResult = g.GetGroupResult();
          System.Collections.Generic.List<CFoundItem> items = null;
          // A group adds its header and, unless filtered out, each item; killed and skipped items
          // are left out unless their debug flags are set.
          if ( dbgShowDismissedGroups || eGroupResult != EFoundItemResult.Dismissed )
          {
            Items.Add( CListItem.CreateHeader( g ) );
            items = g.GetAllItems( true, false );
            for ( int j = 0; j < items.Count; j++ )
            {
              CFoundItem item = items[j];
              if ( dbgShowKilledDuplicates || !item.IsKilled )
              {
                if ( dbgShowSkippedItems || !item.IsSkipped )
                  Items.Add( CListItem.CreateItem( g, item ) );
              }
            }
          }
        }
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.InitGroups", ex );
      }

      DrawMode = DrawMode.OwnerDrawVariable;
      // ItemHeight cannot exceed 255 in a ListBox, hence the cap on the tallest row.
      if ( Type.GetType( "Mono.Runtime" ) != null ) // Mono pages and scrolls by ItemHeight: the tallest row keeps every row reachable
      {
        int cyMax = 1;
        for ( int i = 0; i < Items.Count; i++ ) cyMax = Math.Max( cyMax, CalcItemHeight( i ) );
        ItemHeight = Math.Min( 255, cyMax );
      }
      SelectionMode = SelectionMode.One;
      EndUpdate();
      // Hit-tests at the current cursor so hover state matches the new rows without waiting for a
      // mouse move.
      UpdateHotItem( PointToClient( WinApi.GetCursorPos() ), EMouseEvent.Move );
    }
    public void RefreshGroups()
    {
      InitGroups();
    }

    /// <summary>
    /// Row heights depend on the number of property rows, so the cached heights and widths are
    /// cleared and the whole list is rebuilt; a null pcMaxPhoneProps keeps the current limit.
    /// </summary>
    public void SetPropsCells(int cRows, int cCols, int? pcMaxPhoneProps = null)
    {
      m_cPropsRows = cRows;
      m_cPropsCols = cCols;
      m_cMaxPhoneProps = pcMaxPhoneProps == null ? m_cMaxPhoneProps : (int)pcMaxPhoneProps;
      m_nDefaultItemContentHeight_ = 0;
      m_nDefaultHeaderContentHeight_ = 0;
      m_nResultLabelMaxWidth_ = 0;
      RefreshGroups();
    }
    /// <summary>
    /// Width holds the column count and Height the row count.
    /// </summary>
    public Size GetPropsCells()
    {
      return new Size( m_cPropsCols, m_cPropsRows );
    }

    /// <summary>
    /// Reloads the row's contact from the store by EntryID and StoreID, clears its cached grid
    /// properties and repaints it. When the contact is the group's original, it is shown twice, on
    /// the header and on its item row, so the other row is cleared and repainted too.
    /// </summary>
    private void ReloadItem(int iItem)
    {
      try
      {
        CListItem item = (CListItem)Items[iItem];
        item.GroupItem.CachedProps.Load( item.GroupItem.EntryID, item.GroupItem.StoreID );
        item.DisplayProps = null;
        this.Invalidate( GetItemRectangle( iItem ) );
        if ( item.IsOriginal )
        {
          int iLinkedItem = -1, iStart = -1, cItems = 0;
          if ( iStart < 0 || cItems <= 0 )
            GetGroupInfo( iItem, out iStart, out cItems );

          // From an item row the linked row is the group header at iStart; from the header, the
          // item rows are searched for the original.
          if ( item.eType == EListItem.Item )
            iLinkedItem = iStart;
          else
          {
            Globals.Log.Assert( item.eType == EListItem.Header, "CtlContactsDuplicates.ReloadItem", "1154" );
            for ( int i = iStart + 1; i < iStart + 1 + cItems; i++ )
            {
              CListItem itemCheck = (CListItem)Items[i];
              if ( itemCheck.IsOriginal )
              {
                iLinkedItem = i;
                break;
              }
            }
          }
          if ( iLinkedItem < 0 )
          {
            Globals.Log.Assert( false, "CtlContactsDuplicates.ReloadItem", "iLinkedItem >= 0" );
          }
          else
          {
            CListItem itemLinked = (CListItem)Items[iLinkedItem];
            itemLinked.DisplayProps = null;
            this.Invalidate( GetItemRectangle( iLinkedItem ) );
          }
        }
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.ReloadItem", ex );
      }
    }
    public void RefreshAfterMergeAll()
    {
      RefreshAfterMerge( 0, Items.Count - 1 );
    }
    /// <summary>
    /// Walks the range from the bottom up. Rows to keep are reloaded, while rows now hidden are
    /// collected in descending order, so removing them in that order leaves the remaining indices
    /// valid. Update paints the reloaded rows before any removal.
    /// </summary>
    private void RefreshAfterMerge(int iFrom, int iTo)
    {
      System.Collections.Generic.List<int> ari = null;
      for ( int i = iTo; i >= iFrom; i-- )
      {
        CListItem item = (CListItem)Items[i];
        if ( item.eType == EListItem.Item )
        {
          bool bDel = false;
          if ( item.IsKilled )
            bDel = !dbgShowKilledDuplicates;
          else if ( item.IsSkipped )
            bDel = !dbgShowSkippedItems;
          if ( !bDel )
          {
            ReloadItem( i );
          }
          else
          {
            if ( ari == null ) ari = new System.Collections.Generic.List<int>();
            ari.Add( i );
          }
        }
      }
      this.Update();
      if ( ari != null && ari.Count > 0 )
      {
        BeginUpdate();
        ClearHotItem();
        try
        {
          for ( int i = 0; i < ari.Count; i++ )
            Items.RemoveAt( ari[i] );
          // After removals the range ends ari.Count rows earlier. Each row's height is computed
          // again because border padding depends on being last in the group and content padding on
          // checkbox state. A row whose height changed is removed and reinserted so the ListBox
          // measures it again.
          for ( int i = iTo - ari.Count; i >= iFrom; i-- )
          {
            int cyOld = GetItemHeight( i );
            int cyNew = CalcItemHeight( i );
            if ( cyOld != cyNew )
            {
              CListItem item = (CListItem)Items[i];
              Items.RemoveAt( i );
              Items.Insert( i, item );
            }
          }
        }
        catch ( Exception ex2 )
        {
          Globals.Log.Error( "CtlContactsDuplicates.RefreshAfterMerge.Remove", ex2 );
        }
        EndUpdate();
        UpdateHotItem( PointToClient( WinApi.GetCursorPos() ), EMouseEvent.Move );
      }
    }
    /// <summary>
    /// Removes the header and all its rows from the bottom up. Example: header 10 with 3 items
    /// removes 13, 12, 11, then 10.
    /// </summary>
    private void RefreshAfterDismiss(int iItem)
    {
      if ( dbgShowDismissedGroups )
      {
        Invalidate();
        return;
      }

      int iHeader = -1;
      int cItems = 0;
      if ( !GetGroupInfo( iItem, out iHeader, out cItems ) )
      {
        Globals.Log.Assert( false, "CtlContactsDuplicates.RefreshAfterDismiss", "0" );
        return;
      }

      BeginUpdate();
      ClearHotItem();
      for ( int i = iHeader + cItems; i >= iHeader; i-- )
        Items.RemoveAt( i );
      EndUpdate();
      UpdateHotItem( PointToClient( WinApi.GetCursorPos() ), EMouseEvent.Move );
    }

    #region Recalculate contents
    /// <summary>
    /// Header content height is the tallest of the bold-underline header font, the button height
    /// and the tallest result picture; for 16, 32 and 22 it is 32.
    /// </summary>
    private int DefaultHeaderContentHeight { get { if ( m_nDefaultHeaderContentHeight_ <= 0 ) { m_nDefaultHeaderContentHeight_ = FontHeaderUnderlineBold.Height; if ( m_nDefaultHeaderContentHeight_ < m_sizeHeaderButton.Height ) m_nDefaultHeaderContentHeight_ = m_sizeHeaderButton.Height; if ( m_nDefaultHeaderContentHeight_ < ResultPictureMaxSize.Height ) m_nDefaultHeaderContentHeight_ = ResultPictureMaxSize.Height; } return m_nDefaultHeaderContentHeight_; } }
    /// <summary>
    /// Item content height is the title line plus one font line per property row, or the default
    /// photo height if taller; for 16 + 4 * 15 = 76 against a 96-pixel photo it is 96.
    /// </summary>
    private int DefaultItemContentHeight { get { if ( m_nDefaultItemContentHeight_ <= 0 ) { int cyText = FontUnderlineBold.Height + m_cPropsRows * Font.Height; int cyPhoto = PhotoDefaultSize.Height; m_nDefaultItemContentHeight_ = ( cyText > cyPhoto ? cyText : cyPhoto ); } return m_nDefaultItemContentHeight_; } }
    #endregion

    /// <summary>
    /// Maps a result to its icon and localized label. All error kinds share one icon and label,
    /// None yields nothing, and Modified yields something only with dbgShowModifiedResult.
    /// </summary>
    private static void GetResultPictureAndLabel(EFoundItemResult eResult, out Bitmap bmpPicture, out string sLabel)
    {
      bmpPicture = null;
      sLabel = string.Empty;

      switch ( eResult )
      {
        case EFoundItemResult.ErrorBackup:
        case EFoundItemResult.ErrorMerge:
        case EFoundItemResult.ErrorDelete:
        case EFoundItemResult.ErrorOpen:
        case EFoundItemResult.Error:
          bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Error_24x22;
          sLabel = Lang( "lblResult_Error" );
          break;
        case EFoundItemResult.None:
          break;
        case EFoundItemResult.Modified:
          if ( dbgShowModifiedResult ) // some dummyness, used as intermediate state for other tasks
          {
            bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Saved_24x22;
            sLabel = Lang( "lblResult_Modified" );
          }
          break;
        case EFoundItemResult.Conflict:
          bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Warning_24x22;
          sLabel = Lang( "lblResult_Conflict" );
          break;
        case EFoundItemResult.Deleted:
          bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Check_24x22;
          sLabel = Lang( "lblResult_Deleted" );
          break;
        case EFoundItemResult.Merged:
          bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Check_24x22;
          sLabel = Lang( "lblResult_Merged" );
          break;
        case EFoundItemResult.Dismissed:
          bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Dismissed_24x22;
          sLabel = Lang( "lblResult_Dismissed" );
          break;
        case EFoundItemResult.Skipped:
          bmpPicture = global::DuplicateRemover.Properties.Resources.CtlCD_Dismissed_24x22;
          sLabel = Lang( "lblResult_Skipped" );
          break;
        default:
          Globals.Log.Assert( false, "CtlContactsDuplicates.GetResultPictureAndLabel", "" );
          break;
      }
    }

    #region Measure result picture & label
    int m_nResultLabelMaxWidth_;
    /// <summary>
    /// Width of the widest label among all results, so the result area has the same width on every
    /// row and the areas line up.
    /// </summary>
    private int ResultLabelMaxWidth
    {
      get
      {
        if ( m_nResultLabelMaxWidth_ <= 0 )
          RecalcResultPictureLabelMaxSize_();
        return m_nResultLabelMaxWidth_;
      }
    }
    Size m_sizeResultPictureMax_ = new Size( 0, 0 );
    private Size ResultPictureMaxSize
    {
      get
      {
        if ( m_sizeResultPictureMax_.Width <= 0 || m_sizeResultPictureMax_.Height <= 0 )
          RecalcResultPictureLabelMaxSize_();
        return m_sizeResultPictureMax_;
      }
    }

    /// <summary>
    /// Visits every result value; the picture maximum is taken from the unscaled bitmaps and then
    /// scaled. If no label exists the width stays 0 and the next access tries again.
    /// </summary>
    private void RecalcResultPictureLabelMaxSize_()
    {
      System.Collections.Generic.List<string> lstResults = new System.Collections.Generic.List<string>();
      Array arResults = Enum.GetValues( typeof( EFoundItemResult ) );

      m_sizeResultPictureMax_ = new Size( 0, 0 );
      foreach ( EFoundItemResult eResult in arResults )
      {
        Bitmap bmp = null;
        String sLabel = null;
        GetResultPictureAndLabel( eResult, out bmp, out sLabel );
        if ( !string.IsNullOrEmpty( sLabel ) )
          lstResults.Add( sLabel );
        if ( bmp != null )
        {
          if ( m_sizeResultPictureMax_.Width < bmp.Size.Width )
            m_sizeResultPictureMax_.Width = bmp.Size.Width;
          if ( m_sizeResultPictureMax_.Height < bmp.Size.Height )
            m_sizeResultPictureMax_.Height = bmp.Size.Height;
        }
      }
      ScaleSize( ref m_sizeResultPictureMax_, m_scaleFactor );
      if ( lstResults.Count == 0 )
      {
        Globals.Log.Assert( false, "CtlContactsDuplicates.RecalcResultPictureLabelMaxSize_", "lstResults.Count > 0 " );
        return;
      }
      m_nResultLabelMaxWidth_ = MeasureMaxTextWidth( FontHeader, lstResults );
    }
    #endregion

    #region CheckBox
    /// <summary>
    /// Falls back to 13 by 13 when no Graphics can be created or the renderer fails.
    /// </summary>
    private Size CheckBoxRenderer_GetGlyphSize()
    {
      Graphics g = null;
      Size siRes = new Size( 13, 13 );
      try
      {
        g = CreateGraphics();
        siRes = CheckBoxRenderer.GetGlyphSize( g, CheckBoxState.CheckedNormal );
      }
      catch { }
      finally
      {
        if ( g != null ) g.Dispose();
      }
      return siRes;
    }
    #endregion

    #region Header details
    /// <summary>
    /// Returns width of detail label with header font
    /// </summary>
    private int DetailsLabelWidth4Header
    {
      // Measured once in the header font and cached.
      get
      {
        if ( m_nDetailsLabelWidth4Header_ == 0 )
          m_nDetailsLabelWidth4Header_ = MeasureTextWidth( FontHeader, Lang( "lblDetails" ) );
        return m_nDetailsLabelWidth4Header_;
      }
    }

    /// <summary>
    /// Returns width of detail label with item font
    /// </summary>
    private int DetailsLabelWidth4Item
    {
      get
      {
        if ( m_nDetailsLabelWidth4Item_ == 0 )
          m_nDetailsLabelWidth4Item_ = MeasureTextWidth( Font, Lang( "lblDetails" ) );
        return m_nDetailsLabelWidth4Item_;
      }
    }

    #endregion

    #region helper GDI
    /// <summary>
    /// Measure text 'as standartly as possible and natural'
    /// </summary>
    private static Size MeasureText(Graphics g, string text, Font font, TextFormatFlags? flags = null)
    {
      // The unlimited proposed size puts no limit on the measured width; the default flags measure
      // a single line without ellipsis.
      return System.Windows.Forms.TextRenderer.MeasureText( g, text, font, new Size( Int32.MaxValue, Int32.MaxValue ), flags == null ? DEFAULT_TEXT_FORMAT4MEASURE : (TextFormatFlags)flags );
    }
    private static Size MeasureText(Graphics g, string text, Font font, Size proposedSize, TextFormatFlags? flags = null)
    {
      return System.Windows.Forms.TextRenderer.MeasureText( g, text, font, proposedSize, flags == null ? DEFAULT_TEXT_FORMAT4MEASURE : (TextFormatFlags)flags );
    }
    /// <summary>
    /// Creates and disposes its own Graphics; any failure gives 0.
    /// </summary>
    private int MeasureTextWidth(Font fnt, string text, TextFormatFlags? flags = null)
    {
      int cxRes = 0;
      Graphics g = null;
      try
      {
        g = CreateGraphics();
        cxRes = MeasureText( g, text, fnt, flags ).Width;
      }
      catch { cxRes = 0; }
      finally
      {
        if ( g != null ) g.Dispose();
      }
      return cxRes;
    }
    /// <summary>
    /// Returns the widest string in one Graphics; any failure gives 0 for the whole list.
    /// </summary>
    private int MeasureMaxTextWidth(Font fnt, List<string> lstText, TextFormatFlags? flags = null)
    {
      int cxRes = 0;
      Graphics g = null;
      try
      {
        cxRes = 0;
        g = CreateGraphics();
        for ( int i = 0; i < lstText.Count; i++ )
        {
          int cx = MeasureText( g, lstText[i], fnt, flags ).Width;
          if ( cxRes < cx )
            cxRes = cx;
        }
      }
      catch { cxRes = 0; }
      finally
      {
        if ( g != null ) g.Dispose();
      }
      return cxRes;
    }
    #endregion

    #region CalcItemHeight

    /// <summary>
    /// Picks one of four paddings. When the group's checkboxes are disabled, headers and the
    /// original's item row get the CD variants; every other row gets the normal header or item
    /// padding. An invalid index returns the item padding after an assertion.
    /// </summary>
    private Padding GetItemContentPadding(int index)
    {
      CListItem item = ( index < 0 || index >= Items.Count ) ? null : Items[index] as CListItem;
      if ( item == null ) { Globals.Log.Assert( false, "CtlContactsDuplicates.GetItemContentPadding", "0" ); return m_padItemContent; }
      if ( !item.IsCheckboxesEnabled )
      {
        if ( item.eType == EListItem.Header )
          return m_padHeaderContentCD;
        if ( item.IsOriginal )
          return m_padItemContentOriginalCD;
      }

      if ( item.eType == EListItem.Header ) return m_padHeaderContent;
      return m_padItemContent;
    }
    /// <summary>
    /// Lays out row index inside rcBounds, which defaults to the row's current ListBox rectangle.
    /// With bOnlyBorderPadding only the vertical border gaps are computed, which CalcItemHeight
    /// needs while a row is measured and has no rectangle yet. Returns null for an invalid index.
    /// </summary>
    private CListItemMetrics GetItemMetrics(int index, Rectangle? rcBounds = null, bool bOnlyBorderPadding = false)
    {
      CListItem item = ( index < 0 || index >= Items.Count ) ? null : Items[index] as CListItem;
      // The original's item row in a group whose checkboxes are disabled is drawn in a fixed form,
      // with no checkbox, title, result or details, and one extra row of properties.
      bool bIsFixedOriginal = item != null && item.eType != EListItem.Header && item.IsOriginal && !item.IsCheckboxesEnabled;
      CListItemMetrics m = null;
      if ( item == null )
      {
        Globals.Log.Assert( false, "CtlContactsDuplicates.GetItemMetrics", "0" );
        return null;
      }

      m = new CListItemMetrics();

      // first - border padding, m_padBorder gives 'space between two borders'
      m.padBorder = new Padding( BorderPadding.Width, 0, BorderPadding.Width, 0 );
      // With a border padding of 8 by 8, the first header gets 8 on top and later headers get 4; a
      // group's last item gets 4 at the bottom, or 8 in the last group.
      if ( item.eType == EListItem.Header )
      {
        // first item should have padding for displaying first border
        if ( index == 0 )
          m.padBorder.Top = BorderPadding.Height;
        else
          m.padBorder.Top = BorderPadding.Height / 2;
      }
      else
      {
        // last items in group should have padding for displaying last border
        if ( IsLastItemInGroup( index ) )
        {
          if ( !IsLastGroup( index ) )
            m.padBorder.Bottom = BorderPadding.Height / 2;
          else
            m.padBorder.Bottom = BorderPadding.Height;
        }
      }
      if ( bOnlyBorderPadding )
        return m;

      Padding padItemContent = GetItemContentPadding( index );

      // borders

      m.rcBounds = rcBounds == null ? GetItemRectangle( index ) : (Rectangle)rcBounds;

      // The border rectangle is the row minus the border gaps, and the content rectangle sits
      // inside it by the content padding.
      m.rcBorder = new Rectangle(
        m.rcBounds.Left + m.padBorder.Left, m.rcBounds.Top + m.padBorder.Top,
        m.rcBounds.Width - m.padBorder.Horizontal, m.rcBounds.Height - m.padBorder.Vertical );

      // The focus rectangle lies halfway between border and content. With padding 8,2,8,8 it
      // starts 4 right and 1 down from the border, is 8 narrower and 5 shorter, so it ends 4
      // inside on the right and bottom.
      m.rcFocusRect = new Rectangle(
        m.rcBorder.Left + ( padItemContent.Left >> 1 ), m.rcBorder.Top + ( padItemContent.Top >> 1 ),
        m.rcBorder.Width - ( padItemContent.Horizontal >> 1 ), m.rcBorder.Height - ( padItemContent.Vertical >> 1 ) );

      m.rcContent = new Rectangle(
        m.rcBorder.Left + padItemContent.Left, m.rcBorder.Top + padItemContent.Top,
        m.rcBorder.Width - padItemContent.Horizontal, m.rcBorder.Height - padItemContent.Vertical );

      // Headers of disabled groups show the details area at the right edge with the result area to
      // its left; active groups show Merge at the right with Dismiss to its left.
      if ( item.eType == EListItem.Header )
      {
        if ( !item.IsCheckboxesEnabled )
        {
          // result label
          m.rcResultLabel = new Rectangle( 0, 0, ResultLabelMaxWidth, FontHeader.Height );
          // The label takes the widest result label and is right-aligned and vertically centered
          // in the content.
          m.rcResultLabel.Offset( m.rcContent.Right - m.rcResultLabel.Width, m.rcContent.Top + ( m.rcContent.Height - m.rcResultLabel.Height ) / 2 );
          // result picrture
          m.rcResultPicture = new Rectangle( new Point( 0, 0 ), ResultPictureMaxSize );
          m.rcResultPicture.Offset( m.rcResultLabel.Left - m.rcResultPicture.Width - 2, m.rcContent.Top + ( m.rcContent.Height - m.rcResultPicture.Height ) / 2 );

          // details label
          m.rcDetailsLabel = new Rectangle( 0, 0, DetailsLabelWidth4Header, FontHeader.Height );
          m.rcDetailsLabel.Offset( m.rcContent.Right - m.rcDetailsLabel.Width, m.rcContent.Top + ( m.rcContent.Height - m.rcDetailsLabel.Height ) / 2 );
          // details picture
          m.rcDetailsPicture = new Rectangle( new Point( 0, 0 ), DetailsPictureSize );
          m.rcDetailsPicture.Offset( m.rcDetailsLabel.Left - m.rcDetailsPicture.Width - 2, m.rcContent.Top + ( m.rcContent.Height - m.rcDetailsPicture.Height ) / 2 );
          // details hover bounds = rcDetailsPicture + rcDetailsLabel
          m.rcDetailsBounds = new Rectangle(
            m.rcDetailsPicture.Left,
            Math.Min( m.rcDetailsPicture.Top, m.rcDetailsLabel.Top ),
            m.rcDetailsLabel.Right - m.rcDetailsPicture.Left,
            Math.Max( m.rcDetailsPicture.Bottom, m.rcDetailsLabel.Bottom ) - Math.Min( m.rcDetailsPicture.Top, m.rcDetailsLabel.Top ) );

          // The result parts move left by the details width plus a 4-pixel gap.
          m.rcResultLabel.Offset( -( m.rcDetailsBounds.Width + 4 ), 0 );
          m.rcResultPicture.Offset( -( m.rcDetailsBounds.Width + 4 ), 0 );
        }
        else
        {
          // in group, headerbuttons
          if ( !m_bHeaderButtonsMeasured )
          {
            // Buttons are as wide as the longer of the two labels plus 10, and only ever get wider
            // than the configured size.
            int cxMerge = Math.Max( MeasureTextWidth( FontHeader, Lang( "btnDismiss" ) ), MeasureTextWidth( FontHeader, Lang( "btnMerge" ) ) ) + 10;
            if ( cxMerge > HeaderButtonSize.Width )
              HeaderButtonSize = new Size( cxMerge, HeaderButtonSize.Height );
            m_bHeaderButtonsMeasured = true;
          }

          // dismiss/merge buttons
          m.rcMergeButton = new Rectangle( new Point( 0, 0 ), HeaderButtonSize );
          m.rcMergeButton.Offset( m.rcContent.Right - m.rcMergeButton.Width, m.rcContent.Top + ( m.rcContent.Height - m.rcMergeButton.Height ) / 2 );
          m.rcDismissButton = new Rectangle( new Point( 0, 0 ), HeaderButtonSize );
          // Dismiss sits left of Merge with the content's right padding between them, on the same
          // top line.
          m.rcDismissButton.Offset( m.rcMergeButton.Left - m.rcDismissButton.Width - padItemContent.Right, m.rcMergeButton.Top );
        }
      }

      // checkbox
      if ( item.eType == EListItem.Header )
        m.rcCheckbox = new Rectangle();
      else
      {
        // Checkbox at the content's left edge, centered vertically.
        m.rcCheckbox = new Rectangle( new Point( 0, 0 ), CheckboxSize );
        m.rcCheckbox.Offset( m.rcContent.Left, m.rcContent.Top + ( m.rcContent.Height - m.rcCheckbox.Height ) / 2 );
      }

      // photo
      if ( item.eType == EListItem.Header )
      {
        m.rcPhotoDefault = new Rectangle();
        m.rcPhotoCustom = new Rectangle();
        m.rcPhotoCustomBorder = new Rectangle();
      }
      else
      {
        // The default photo slot is reserved even when a custom photo exists; the custom photo is
        // centered in it and framed by the border padding.
        Bitmap bmp = item.PhotoPreview;
        m.rcPhotoDefault = new Rectangle( new Point( 0, 0 ), PhotoDefaultSize );
        m.rcPhotoDefault.Offset( m.rcCheckbox.Right + padItemContent.Left, m.rcContent.Top + ( m.rcContent.Height - m.rcPhotoDefault.Height ) / 2 );
        if ( bmp == null )
        {
          m.rcPhotoCustom = new Rectangle();
          m.rcPhotoCustomBorder = new Rectangle();
        }
        else
        {
          m.rcPhotoCustom = new Rectangle( 0, 0, bmp.Width, bmp.Height );
          m.rcPhotoCustom.Offset( m.rcPhotoDefault.Left + ( m.rcPhotoDefault.Width - m.rcPhotoCustom.Width ) / 2, m.rcPhotoDefault.Top + ( m.rcPhotoDefault.Height - m.rcPhotoCustom.Height ) / 2 );
          m.rcPhotoCustomBorder = new Rectangle( m.rcPhotoCustom.Left - PhotoCustomBorderPadding.Width, m.rcPhotoCustom.Top - PhotoCustomBorderPadding.Height, m.rcPhotoCustom.Width + 2 * PhotoCustomBorderPadding.Width - 1, m.rcPhotoCustom.Height + 2 * PhotoCustomBorderPadding.Height - 1 );
        }
      }

      // display title
      if ( item.eType == EListItem.Header )
      {
        // The header title runs from the content's left edge to just before the buttons or, for a
        // disabled group, before the result picture.
        m.rcDisplayTitleMax = m.rcContent;
        if ( item.IsCheckboxesEnabled )
        {
          m.rcDisplayTitleMax.Width = m.rcDismissButton.Left - padItemContent.Right - m.rcDisplayTitleMax.Left;
        }
        else
        {
          m.rcDisplayTitleMax.Width = m.rcResultPicture.Left - padItemContent.Right - m.rcDisplayTitleMax.Left;
        }
      }
      else
      {
        // title
        m.rcDisplayTitleMax = new Rectangle( m.rcPhotoDefault.Right + padItemContent.Left, m.rcContent.Top, m.rcContent.Right - ( m.rcPhotoDefault.Right + padItemContent.Right ), FontUnderlineBold.Height );

        // The item title starts right of the photo and is one bold-underline line high. A result
        // area is reserved only for a result other than None, and for Modified only with the debug
        // flag.
        bool bResult = item.Result != EFoundItemResult.None && ( item.Result != EFoundItemResult.Modified || dbgShowModifiedResult );
        if ( !bIsFixedOriginal && bResult )
        {
          // result label
          m.rcResultLabel = new Rectangle( 0, 0, ResultLabelMaxWidth, FontUnderlineBold.Height );

          // result picrture
          m.rcResultPicture = new Rectangle( new Point( 0, 0 ), ResultPictureMaxSize );
          // The picture is first centered within the title's line height; the offsets below then
          // place it at the title row.
          m.rcResultPicture.Offset( 0, ( FontUnderlineBold.Height - m.rcResultPicture.Height ) / 2 ); // center in title row

          m.rcResultLabel.Offset( m.rcDisplayTitleMax.Right - m.rcResultLabel.Width, m.rcDisplayTitleMax.Top );

          // The picture sits 2 pixels left of the right-aligned label; the union of both is the
          // result area used for hover and the tooltip.
          m.rcResultPicture.Offset( m.rcResultLabel.Left - m.rcResultPicture.Width - 2, m.rcDisplayTitleMax.Top );

          // summary section
          m.rcItemResultBounds = new Rectangle(
            m.rcResultPicture.Left,
            m.rcResultPicture.Top < m.rcResultLabel.Top ? m.rcResultPicture.Top : m.rcResultLabel.Top,
            m.rcResultLabel.Right - m.rcResultPicture.Left,
            ( m.rcResultPicture.Bottom > m.rcResultLabel.Bottom ? m.rcResultPicture.Bottom : m.rcResultLabel.Bottom ) -
            ( m.rcResultPicture.Top < m.rcResultLabel.Top ? m.rcResultPicture.Top : m.rcResultLabel.Top ) );
        }

        if ( !bIsFixedOriginal )
        {
          // details label
          m.rcDetailsLabel = new Rectangle( 0, 0, DetailsLabelWidth4Item, FontUnderlineBold.Height );

          // details picture
          m.rcDetailsPicture = new Rectangle( new Point( 0, 0 ), DetailsPictureSize );
          m.rcDetailsPicture.Offset( 0, ( FontUnderlineBold.Height - m.rcDetailsPicture.Height ) / 2 ); // center in title row

          m.rcDetailsLabel.Offset( m.rcDisplayTitleMax.Right - m.rcDetailsLabel.Width, m.rcDisplayTitleMax.Top );

          // The details picture likewise sits 2 pixels left of its label, which is right-aligned
          // at the title's right edge.
          m.rcDetailsPicture.Offset( m.rcDetailsLabel.Left - m.rcDetailsPicture.Width - 2, m.rcDisplayTitleMax.Top );

          // details hover bounds = rcDetailsPicture + rcDetailsLabel
          m.rcDetailsBounds = new Rectangle(
            m.rcDetailsPicture.Left,
            Math.Min( m.rcDetailsPicture.Top, m.rcDetailsLabel.Top ),
            m.rcDetailsLabel.Right - m.rcDetailsPicture.Left,
            Math.Max( m.rcDetailsPicture.Bottom, m.rcDetailsLabel.Bottom ) - Math.Min( m.rcDetailsPicture.Top, m.rcDetailsLabel.Top ) );

          // summary section
          m.rcResultLabel.Offset( -( m.rcDetailsBounds.Width + 4 ), 0 );
          // The result area moves left by the details width plus 4, so both fit at the right of
          // the title row.
          m.rcResultPicture.Offset( -( m.rcDetailsBounds.Width + 4 ), 0 );
          m.rcItemResultBounds.Offset( -( m.rcDetailsBounds.Width + 4 ), 0 );
        }

        // The clickable title ends the content padding before the result area, or before the
        // details area when there is no result.
        if ( m.rcItemResultBounds.Width > 0 )
          m.rcDisplayTitleMax.Width = m.rcItemResultBounds.Left - padItemContent.Right - m.rcDisplayTitleMax.Left;
        else if ( m.rcDetailsBounds.Width > 0 )
          m.rcDisplayTitleMax.Width = m.rcDetailsBounds.Left - padItemContent.Right - m.rcDisplayTitleMax.Left;

        // A zero-height title is neither drawn nor hit, and the property grid starts at the
        // content top.
        if ( bIsFixedOriginal )
          m.rcDisplayTitleMax.Height = 0;
      }

      // props
      if ( item.eType == EListItem.Header )
      {
        m.rcPropsBounds = new Rectangle();
        m.arPropsCells = null;
      }
      else
      {
        // The grid spans from the title's left edge to the right of the details area, split into
        // equal cells with the content padding between columns. Example: 500 wide with 2 columns
        // and a gap of 8 gives cells of (500-8)/2 = 246.
        int cxHSpace = padItemContent.Left;
        int cxSpaces = ( m_cPropsCols - 1 ) * cxHSpace;
        int cxWidthTotal = ( ( m.rcDetailsBounds.Width > 0 ) ? m.rcDetailsBounds.Right : m.rcDisplayTitleMax.Right ) - m.rcDisplayTitleMax.Left;
        int cxWidthCell = ( cxWidthTotal - cxSpaces ) / m_cPropsCols;
        int cyProp = Font.Height;
        int cBodyRows = m_cPropsRows + ( bIsFixedOriginal ? 1 : 0 );
        int cBodyCols = m_cPropsCols;
        m.rcPropsBounds = new Rectangle( m.rcDisplayTitleMax.Left, m.rcDisplayTitleMax.Bottom, cBodyCols * cxWidthCell + cxSpaces, cBodyRows * cyProp );

        m.arPropsCells = new Rectangle[cBodyRows * cBodyCols];
        for ( int iRow = 0; iRow < cBodyRows; iRow++ )
        {
          for ( int iCol = 0; iCol < cBodyCols; iCol++ )
          {
            // Properties fill cells in index order. With 4 rows and 2 columns, cell (row 1, column
            // 1) is index 1 + 1*4 = 5 in Vertical order and 1 + 1*2 = 3 in Horizontal order.
            int iCell = PropsOrder == EPropsOrder.Vertical ? iRow + iCol * cBodyRows : iCol + iRow * cBodyCols;
            m.arPropsCells[iCell] = new Rectangle( m.rcPropsBounds.Left + iCol * ( cxWidthCell + cxHSpace ), m.rcPropsBounds.Top + iRow * cyProp, cxWidthCell, cyProp );
          }
        }
      }

      if ( bIsFixedOriginal )
      {
        // Only the size is cleared, so the photo keeps the position computed from the checkbox's
        // right edge.
        m.rcCheckbox.Size = new Size();
      }

      return m;
    }

    private bool IsGroupCollapsed(int iItem)
    {
      return false;
    }

    private bool GetGroupInfo(int iItem, out int iHeader, out int cItems)
    {
      int x;
      return GetGroupInfoEx( iItem, out iHeader, out cItems, out x );
    }

    /// <summary>
    /// Walks back to the nearest header, then forward while the group key matches; cItems counts
    /// the rows after the header. iOtherSelectableItem is the first row other than iItem with an
    /// active checkbox, searched backward first. Example: header 10, items 11..13, iItem 12: it
    /// checks 11, then 13, and cItems is 3.
    /// </summary>
    private bool GetGroupInfoEx(int iItem, out int iHeader, out int cItems, out int iOtherSelectableItem)
    {
      string sKey = ( (CListItem)Items[iItem] ).Group.Key;
      int iEnd = -1;
      iHeader = -1;
      cItems = 0;
      iOtherSelectableItem = -1;
      for ( int i = iItem; i >= 0; i-- )
      {
        CListItem item = (CListItem)Items[i];
        if ( item.eType == EListItem.Header )
        {
          iHeader = i;
          break;
        }
        if ( i != iItem && iOtherSelectableItem < 0 && item.IsCheckboxEnabled ) iOtherSelectableItem = i;
      }
      if ( iHeader < 0 )
      {
        Globals.Log.Assert( false, "CtlContactsDuplicates.GetGroupInfo", "iHeader" );
        iOtherSelectableItem = -1;
        return false;
      }
      iEnd = iItem;
      for ( int i = iItem + 1; i < Items.Count; i++ )
      {
        CListItem item = (CListItem)Items[i];
        if ( item.Group.Key != sKey )
          break;
        iEnd = i;
        if ( i != iItem && iOtherSelectableItem < 0 && item.IsCheckboxEnabled ) iOtherSelectableItem = i;
      }

      cItems = iEnd - iHeader;
      Globals.Log.Assert( cItems >= 1, "CtlContactsDuplicates.GetGroupInfo", "cItems" );

      return true;
    }

    /// <summary>
    /// A row is last in its group when the next row is missing or belongs to another group key.
    /// </summary>
    private bool IsLastItemInGroup(int iItem)
    {
      CListItem item = (CListItem)Items[iItem];
      CListItem itemNext = ( iItem + 1 ) >= Items.Count ? null : (CListItem)Items[iItem + 1];

      return itemNext == null || itemNext.Group.Key != item.Group.Key;
    }

    /// <summary>
    /// True when no header follows this row.
    /// </summary>
    private bool IsLastGroup(int iItem)
    {
      bool bRes = true;

      for ( int i = iItem + 1; i < Items.Count; i++ )
      {
        CListItem itemNext = (CListItem)Items[i];
        if ( itemNext.eType == EListItem.Header )
        {
          bRes = false;
          break;
        }
      }

      return bRes;
    }
    #endregion


    #region DrawItem and helpers
    /// <summary>
    /// Drops every font, height and width cached from Font so they are rebuilt in the new font.
    /// </summary>
    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged( e );

      m_fntUnderline_ = null;
      m_fntBold_ = null;
      m_fntUnderlineBold_ = null;

      m_fntHeaderBold_ = null;
      m_fntHeaderUnderlineBold_ = null;

      m_nDefaultItemContentHeight_ = 0;
      m_nDefaultHeaderContentHeight_ = 0;

      m_nResultLabelMaxWidth_ = 0;
    }
    /// <summary>
    /// Only the checkbox, title, Dismiss and Merge act on click; the result and details areas only
    /// carry tooltips. Exceptions are logged.
    /// </summary>
    private void OnClickItem(int iItem, EListItemControl eControl = EListItemControl.None, Rectangle? rcControl = null)
    {
      try
      {
        CListItem item = (CListItem)Items[iItem];

        switch ( eControl )
        {
          case EListItemControl.Checkbox:
            OnClickItemCheckbox( iItem, rcControl );
            break;
          case EListItemControl.DisplayTitle:
            OnClickItemTitle( iItem );
            break;
          case EListItemControl.DismissButton:
            OnClickItemDismissButton( iItem );
            break;
          case EListItemControl.MergeButton:
            OnClickItemMergeButton( iItem );
            break;
          case EListItemControl.ItemResult:
            break;
          case EListItemControl.Details:
            break;
          case EListItemControl.None:
            break;
          default:
            Globals.Log.Assert( eControl == EListItemControl.None, "CtlContactsDuplicates.OnClickItem", "eControl" );
            break;
        }
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnClickItem", ex );
      }
    }
    /// <summary>
    /// Clicking a title that is not a link does nothing; otherwise the contact goes to ClickTitle
    /// and is reloaded if the handler asks.
    /// </summary>
    private void OnClickItemTitle(int iItem)
    {
      try
      {
        CListItem item = (CListItem)Items[iItem];
        if ( !item.DisplayTitle_IsLink ) return;
        if ( ClickTitle != null )
        {
          bool bRefresh = false;
          ClickTitle( this, item.GroupItem, out bRefresh );
          if ( bRefresh )
            ReloadItem( iItem );
        }
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnClickItemTitle", ex );
      }
    }

    /// <summary>
    /// Dismissing needs an enabled button. When Globals.Lib.GetRest() is not 0,
    /// CForms.ShowBuyFullVersion must return true. The user must then confirm a message naming the
    /// header contact. After that the group is dismissed, the conflict count in Wizard.fp.Stats is
    /// recomputed, the rows are removed and GroupDismissed is raised.
    /// </summary>
    private void OnClickItemDismissButton(int iItem)
    {
      try
      {
        CListItem itemRoot = (CListItem)Items[iItem];
        if ( !itemRoot.IsDismissButtonEnabled ) return;

        if ( Globals.Lib.GetRest() != 0 && !CForms.ShowBuyFullVersion( FormMergeContacts.BuyOnlineUtmSource, FormMergeContacts.BuyOnlineUtmMedium, false, false ) )
          return;

        int iGroup = -1, cItems = 0;
        GetGroupInfo( iItem, out iGroup, out cItems );
        CListItem itemHeader = (CListItem)Items[iGroup];

        // confirmation
        if ( System.Windows.Forms.MessageBox.Show( this, string.Format( Lang( "MsgDismissWarning" ), itemHeader.DisplayTitle ), Globals.Lang["LID_TITLE"], MessageBoxButtons.YesNo ) != System.Windows.Forms.DialogResult.Yes )
          return;

        itemRoot.Group.DismissGroup();
        Wizard.fp.Stats.Conflicts_ = Wizard.fp.oFoundGroups.ConflictsCount();

        RefreshAfterDismiss( iItem );

        if ( GroupDismissed != null )
          GroupDismissed( this, itemRoot.Group );
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnClickItemDismissButton", ex );
      }
    }

    /// <summary>
    /// The ClickMerge handler performs the merge, after which the range from the header to the
    /// group's last item (iGroup + cItems) is refreshed. Nothing happens without a handler.
    /// </summary>
    private void OnClickItemMergeButton(int iItem)
    {
      try
      {
        CListItem itemRoot = (CListItem)Items[iItem];
        int iGroup = 0, cItems = 0;
        if ( !itemRoot.IsMergeButtonEnabled ) return;
        if ( ClickMerge == null ) return;
        if ( !GetGroupInfo( iItem, out iGroup, out cItems ) ) { Globals.Log.Assert( false, "CtlContactsDuplicates.OnClickItemMergeButton", "0" ); return; }
        ClickMerge( this, itemRoot.Group );
        RefreshAfterMerge( iGroup, iGroup + cItems );
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnClickItemMergeButton", ex );
      }

    }

    /// <summary>
    /// Toggles a checkbox. The row must be an enabled item with at least two selectable contacts
    /// and another selectable row in the group. With exactly two selectable, both change together,
    /// so such a pair is always both checked or both unchecked. The first checked selectable row,
    /// or the first selectable one when none is checked, becomes the group original through
    /// SwapOriginal. Broken rules throw and are logged.
    /// </summary>
    private void OnClickItemCheckbox(int iItem, Rectangle? rcCheckbox = null)
    {
      CListItem itemRoot = null;
      bool bGroupSelectionChanged = false;
      try
      {
        itemRoot = (CListItem)Items[iItem];
        CFoundGroup group = itemRoot.Group;
        CListItem itemNewOriginal = null;
        bool bNewOriginalSet = false;
        bool bSelectionNew = !itemRoot.Checked;

        // calc for descriptors
        int iGroupStart = -1, iGroupBodyCount = 0;
        int iOtherSelectable = -1;
        int cSelectable = 0;
        if ( !itemRoot.IsCheckboxEnabled ) return;

        if ( !GetGroupInfoEx( iItem, out iGroupStart, out iGroupBodyCount, out iOtherSelectable ) )
          throw new Exception( "GetGroupInfoEx" );

        if ( itemRoot.eType != EListItem.Item ) throw new Exception( "Item.Type != EListItem.Item" );

        cSelectable = itemRoot.Group.Selectable4ProcessingCount( true );
        if ( cSelectable < 2 || iOtherSelectable < 0 ) throw new Exception( "cCheckableItems < 2" );

        // toggle state
        itemRoot.Checked = bSelectionNew;
        bGroupSelectionChanged = true;
        // Uses the checkbox rectangle passed by the caller, or computes it from fresh metrics.
        Invalidate( rcCheckbox.HasValue ? rcCheckbox.Value : GetItemMetrics( iItem ).rcCheckbox );
        if ( cSelectable == 2 )
        {
          CListItem itemOther = (CListItem)Items[iOtherSelectable];
          Rectangle rcOtherCB = GetItemMetrics( iOtherSelectable ).rcCheckbox;
          itemOther.Checked = bSelectionNew;
          bGroupSelectionChanged = true;
          Invalidate( rcOtherCB );
        }

        // if check - rebuild rules
        for ( int i = iGroupStart + 1; i < iGroupStart + 1 + iGroupBodyCount; i++ )
        {
          CListItem itemCheck = (CListItem)Items[i];
          if ( !itemCheck.IsCheckboxEnabled ) continue;
          if ( itemCheck.Checked )
          {
            itemNewOriginal = itemCheck;
            break;
          }
          if ( itemNewOriginal == null )
            itemNewOriginal = itemCheck;
        }

        if ( itemNewOriginal == null ) throw new Exception( "oNewOriginal == null" );

        // Only a change of original swaps; its index is looked up among the group's duplicates by
        // key.
        if ( itemNewOriginal.GroupItem.Key != group.Original.Key )
        {
          // calc new original
          int iNewOriginal = group.Duplicates.FindItemIndexByKey( itemNewOriginal.GroupItem.Key );
          if ( iNewOriginal == -1 ) throw new Exception( "Group.Duplicates.FindItemIndexByKey( oNewOriginal ) == -1" );
          group.SwapOriginal( iNewOriginal );
          bNewOriginalSet = true;
        }

        // A new original changes what the header shows, so the header row repaints; otherwise only
        // the Merge button, whose enabled state follows the selection.
        if ( bNewOriginalSet )
        {
          // modified -> re-render whole group
          this.Invalidate( GetItemRectangle( iGroupStart ) );
        }
        else
        {
          // re-render header
          this.Invalidate( GetItemMetrics( iGroupStart ).rcMergeButton );
        }
        this.Update();
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnClickItemCheckbox", ex );
      }
      finally
      {
        if ( bGroupSelectionChanged )
          if ( GroupSelectionChanged != null ) GroupSelectionChanged( this, itemRoot == null ? null : itemRoot.Group );
      }
    }

    protected override void OnMeasureItem(MeasureItemEventArgs e)
    {
      if ( e.Index >= 0 )
        e.ItemHeight = CalcItemHeight( e.Index );
    }

    /// <summary>
    /// Height is vertical border gaps plus vertical content padding plus the default content
    /// height. Example: an item row not last in its group with padding 8,2,8,8 and content 96 is 0
    /// + 10 + 96 = 106, and the last item of a non-final group adds 4. Errors give 0.
    /// </summary>
    private int CalcItemHeight(int iItem)
    {
      try
      {
        CListItem itemRoot = (CListItem)Items[iItem];
        Padding padItemContent = GetItemContentPadding( iItem );

        CListItemMetrics im = GetItemMetrics( iItem, null, true );

        switch ( itemRoot.eType )
        {
          case EListItem.Header:
            return im.padBorder.Vertical + padItemContent.Vertical + DefaultHeaderContentHeight;
          case EListItem.Item:
            return im.padBorder.Vertical + padItemContent.Vertical + DefaultItemContentHeight;
          default:
            throw new Exception( "Invalid item type" );
        }
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.CalcItemHeight", ex );
        return 0;
      }
    }

    /// <summary>
    /// BufferedGraphics.Render has no target-point argument, so the private "targetLoc" field is
    /// set through reflection, the buffer is rendered and the old value is restored. Errors are
    /// logged.
    /// </summary>
    private static void BufferedGraphics_Render(BufferedGraphics bufferedGraphics, Point targetLoc)
    {
      try
      {
        System.Reflection.FieldInfo oFI = bufferedGraphics.GetType().GetField( "targetLoc", System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.Instance );
        if ( oFI == null ) // Mono: the buffer is drawn at its private "size" rectangle
        {
          oFI = bufferedGraphics.GetType().GetField( "size", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
          Rectangle rcOld = (Rectangle)oFI.GetValue( bufferedGraphics );
          // The private rectangle takes the row location while keeping its size, then is put back
          // after rendering.
          oFI.SetValue( bufferedGraphics, new Rectangle( targetLoc, rcOld.Size ) );
          bufferedGraphics.Render();
          oFI.SetValue( bufferedGraphics, rcOld );
          return;
        }
        Point ptTargetLocOld = (Point)oFI.GetValue( bufferedGraphics );
        if ( targetLoc != ptTargetLocOld )
          oFI.SetValue( bufferedGraphics, targetLoc );
        bufferedGraphics.Render();
        if ( ptTargetLocOld != targetLoc )
          oFI.SetValue( bufferedGraphics, ptTargetLocOld );
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.BufferedGraphics_Render", ex );
      }
    }

    public bool CustomDrawDoubleBuffered { get; set; }

    /// <summary>
    /// With buffering, a buffer the size of the row is allocated at (0,0) and the metrics are
    /// shifted by minus the row location so drawing lands in it; the buffer is then rendered at the
    /// row location and disposed in finally. Empty bounds are logged and skipped.
    /// </summary>
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
      BufferedGraphics bufferedGraphics = null;

      if ( e.Index < 0 ) return;
      if ( e.Bounds.Width <= 0 || e.Bounds.Height <= 0 ) { Globals.Log.Warning( "CtlContactsDuplicates.OnDrawItem", "invalid bounds = " + e.Bounds.ToString() ); return; }

      try
      {
        CListItem item = (CListItem)Items[e.Index];
        CListItemMetrics im = GetItemMetrics( e.Index, e.Bounds );

        Rectangle rcStartForTemp = new Rectangle( new Point( 0, 0 ), e.Bounds.Size );
        Graphics g = e.Graphics;

        // Create temporary BufferedGraphics and buffered Graphics
        if ( CustomDrawDoubleBuffered )
        {
          bufferedGraphics = BufferedGraphicsManager.Current.Allocate( e.Graphics, rcStartForTemp );
          g = bufferedGraphics.Graphics;
          im.Offset( new Point( -e.Bounds.Location.X, -e.Bounds.Location.Y ) );
        }

        switch ( item.eType )
        {
          case EListItem.Header:
            OnDrawItem_DrawHeader( g, item, im, e.Index, e.State );
            break;
          case EListItem.Item:
            OnDrawItem_DrawItem( g, item, im, e.Index, e.State );
            break;
          default:
            throw new Exception( "Invalid item type" );
        }

        // draw double buffered in non-double buffered form (save memory)
        if ( CustomDrawDoubleBuffered )
          BufferedGraphics_Render( bufferedGraphics, e.Bounds.Location );
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnDrawItem", ex );
      }
      finally
      {
        if ( bufferedGraphics != null )
        {
          bufferedGraphics.Dispose();
          bufferedGraphics = null;
        }
      }
    }

    /// <summary>
    /// Header painting: background, gray fill for a disabled group, then a 2-pixel border on top,
    /// left and right with no bottom line, so the card continues into the item rows.
    /// </summary>
    private void OnDrawItem_DrawHeader(Graphics g, CListItem item, CListItemMetrics im, int index, DrawItemState eItemState)
    {
      bool bSelected = ( ( eItemState & DrawItemState.Selected ) == DrawItemState.Selected );
      string sDisplayTitle = item.DisplayTitle;

      bool bDimm = !item.IsCheckboxesEnabled;

      // proper background
      using ( SolidBrush brBack = new SolidBrush( BackColor ) )
        g.FillRectangle( brBack, im.rcBounds );

      if ( bDimm )
        g.FillRectangle( Brushes.LightGray, im.rcBorder );

      g.DrawLine( BorderPen, im.rcBorder.Left, im.rcBorder.Top, im.rcBorder.Right - 1, im.rcBorder.Top );
      g.DrawLine( BorderPen, im.rcBorder.Left, im.rcBorder.Top + 1, im.rcBorder.Right - 1, im.rcBorder.Top + 1 );
      g.DrawLine( BorderPen, im.rcBorder.Left, im.rcBorder.Top, im.rcBorder.Left, im.rcBorder.Bottom - 1 );
      g.DrawLine( BorderPen, im.rcBorder.Left + 1, im.rcBorder.Top, im.rcBorder.Left + 1, im.rcBorder.Bottom - 1 );
      g.DrawLine( BorderPen, im.rcBorder.Right - 1, im.rcBorder.Top, im.rcBorder.Right - 1, im.rcBorder.Bottom - 1 );
      g.DrawLine( BorderPen, im.rcBorder.Right - 2, im.rcBorder.Top, im.rcBorder.Right - 2, im.rcBorder.Bottom - 1 );

      if ( bSelected && dbgShowFocusRect )
        g.DrawRectangle( FocusPen, im.rcFocusRect );

      // display title
      Font fntDT = !item.DisplayTitle_IsLink ? FontHeaderBold : FontHeaderUnderlineBold;
      // Link titles turn red while hovered or pressed; the measured width feeds title hit-testing
      // and invalidation.
      Color clrDT = OnDrawItem_GetDisplayTitleColor( item, index );
      item.DisplayTitleWidth = MeasureText( g, sDisplayTitle, fntDT, im.rcDisplayTitleMax.Size ).Width;

      TextRenderer.DrawText( g, sDisplayTitle, fntDT, im.rcDisplayTitleMax, clrDT, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
      if ( dbgShowGrid )
        g.DrawRectangle( GridPen( bDimm ), im.rcDisplayTitleMax );

      // buttons
      if ( im.rcDismissButton.Width > 0 )
        ButtonRenderer.DrawButton( g, im.rcDismissButton, Lang( "btnDismiss" ), FontHeader, false, OnDrawItem_GetPushButtonState( item, index, EListItemControl.DismissButton ) );
      // Button appearance comes from OnDrawItem_GetPushButtonState; disabled groups have empty
      // button rectangles and show none.
      if ( im.rcMergeButton.Width > 0 )
        ButtonRenderer.DrawButton( g, im.rcMergeButton, Lang( "btnMerge" ), FontHeader, false, OnDrawItem_GetPushButtonState( item, index, EListItemControl.MergeButton ) );

      // res parts
      if ( im.rcResultLabel.Width > 0 || im.rcResultPicture.Width > 0 )
      {
        Bitmap bmpRP = null;
        string sRL = null;
        // The header shows the result of the whole group, not of its original contact.
        GetResultPictureAndLabel( item.GroupResult, out bmpRP, out sRL );
        if ( im.rcResultLabel.Width > 0 && !string.IsNullOrEmpty( sRL ) )
          TextRenderer.DrawText( g, sRL, FontHeader, im.rcResultLabel, ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
        if ( im.rcResultPicture.Width > 0 && bmpRP != null )
          g.DrawImage( bmpRP, im.rcResultPicture );
      }

      // details parts
      if ( im.rcDetailsPicture.Width > 0 && im.rcDetailsPicture.Height > 0 )
        g.DrawImage( DetailsPicture, im.rcDetailsPicture );
      if ( im.rcDetailsLabel.Width > 0 && im.rcDetailsLabel.Height > 0 )
      {
        TextRenderer.DrawText( g, Lang( "lblDetails" ), FontHeader, im.rcDetailsLabel, ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
      }
      if ( dbgShowGrid )
        if ( im.rcDetailsBounds.Width > 0 && im.rcDetailsBounds.Height > 0 )
          g.DrawRectangle( GridPen( bDimm ), im.rcDetailsBounds );

      if ( dbgShowGrid )
        g.DrawRectangle( GridPen( bDimm ), im.rcContent );
    }
    /// <summary>
    /// Item painting: background, gray fill when the contact is killed or its group is disabled,
    /// and 2-pixel side borders. The bottom border is drawn only for the group's last row, closing
    /// the card.
    /// </summary>
    private void OnDrawItem_DrawItem(Graphics g, CListItem item, CListItemMetrics im, int index, DrawItemState eItemState)
    {
      CFoundItemProps4Contact props = item.GroupItem.CachedProps as CFoundItemProps4Contact;
      Bitmap bmpPhoto = props == null ? null : props.PhotoPreview;

      bool bInvalidSelection = item.IsKilled || !item.IsCheckboxesEnabled;
      bool bSelected = ( ( eItemState & DrawItemState.Selected ) == DrawItemState.Selected );
      string sDisplayTitle = item.DisplayTitle;
      bool bLastItemInGroup = IsLastItemInGroup( index );

      // proper background
      using ( SolidBrush brBack = new SolidBrush( BackColor ) )
        g.FillRectangle( brBack, im.rcBounds );

      if ( bInvalidSelection )
        g.FillRectangle( Brushes.LightGray, im.rcBorder );

      if ( bSelected && dbgShowFocusRect )
        g.DrawRectangle( FocusPen, im.rcFocusRect );
      if ( dbgShowGrid )
        g.DrawRectangle( GridPen( bInvalidSelection ), im.rcContent );

      g.DrawLine( BorderPen, im.rcBorder.Left, im.rcBorder.Top, im.rcBorder.Left, im.rcBorder.Bottom - 1 );
      g.DrawLine( BorderPen, im.rcBorder.Left + 1, im.rcBorder.Top, im.rcBorder.Left + 1, im.rcBorder.Bottom - 1 );
      g.DrawLine( BorderPen, im.rcBorder.Right - 1, im.rcBorder.Top, im.rcBorder.Right - 1, im.rcBorder.Bottom - 1 );
      g.DrawLine( BorderPen, im.rcBorder.Right - 2, im.rcBorder.Top, im.rcBorder.Right - 2, im.rcBorder.Bottom - 1 );

      if ( bLastItemInGroup )
      {
        g.DrawLine( BorderPen, im.rcBorder.Left, im.rcBorder.Bottom - 1, im.rcBorder.Right - 1, im.rcBorder.Bottom - 1 );
        g.DrawLine( BorderPen, im.rcBorder.Left, im.rcBorder.Bottom - 2, im.rcBorder.Right - 1, im.rcBorder.Bottom - 2 );
      }

      // checkbox
      if ( im.rcCheckbox.Width > 0 && im.rcCheckbox.Height > 0 )
        CheckBoxRenderer.DrawCheckBox( g, im.rcCheckbox.Location, OnDrawItem_GetCheckBoxState( item, index ) );

      // photo
      if ( bmpPhoto == null )
      {
        g.DrawImage( PhotoDefault, im.rcPhotoDefault );
      }
      else
      {
        g.DrawImage( bmpPhoto, im.rcPhotoCustom );
        g.DrawRectangle( Pens.Gray, im.rcPhotoCustomBorder );
      }

      // display title
      if ( im.rcDisplayTitleMax.Height > 0 )
      {
        // Item titles use the regular or underlined Font; the bold fonts belong to headers and the
        // tooltip.
        Font fntDT = !item.DisplayTitle_IsLink ? Font : FontUnderline;
        Color clrDT = OnDrawItem_GetDisplayTitleColor( item, index );
        item.DisplayTitleWidth = MeasureText( g, sDisplayTitle, fntDT, im.rcDisplayTitleMax.Size ).Width;

        TextRenderer.DrawText( g, sDisplayTitle, fntDT, im.rcDisplayTitleMax, clrDT, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine );
        if ( dbgShowGrid )
          g.DrawRectangle( GridPen( bInvalidSelection ), im.rcDisplayTitleMax );
      }

      // res parts
      if ( im.rcResultLabel.Width > 0 || im.rcResultPicture.Width > 0 )
      {
        Bitmap bmpRP = null;
        string sRL = null;
        GetResultPictureAndLabel( item.Result, out bmpRP, out sRL );
        if ( im.rcResultLabel.Width > 0 && !string.IsNullOrEmpty( sRL ) )
          TextRenderer.DrawText( g, sRL, Font, im.rcResultLabel, ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
        if ( im.rcResultPicture.Width > 0 && bmpRP != null )
          g.DrawImage( bmpRP, im.rcResultPicture );
      }

      // details parts
      if ( im.rcDetailsPicture.Width > 0 && im.rcDetailsPicture.Height > 0 )
        g.DrawImage( DetailsPicture, im.rcDetailsPicture );
      if ( im.rcDetailsLabel.Width > 0 && im.rcDetailsLabel.Height > 0 )
      {
        TextRenderer.DrawText( g, Lang( "lblDetails" ), Font, im.rcDetailsLabel, ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter );
      }
      if ( dbgShowGrid )
        if ( im.rcDetailsBounds.Width > 0 && im.rcDetailsBounds.Height > 0 )
          g.DrawRectangle( GridPen( bInvalidSelection ), im.rcDetailsBounds );

      // props grid
      int cCells = im.arPropsCells == null ? 0 : im.arPropsCells.Length;

      if ( dbgShowGrid )
        g.DrawRectangle( GridPen( bInvalidSelection ), im.rcPropsBounds );

      // Built lazily with one row more than the grid so the fixed original's extra row has data;
      // drawing stops at the smaller of cell count and list length.
      if ( item.DisplayProps == null )
        item.DisplayProps = props.GetDisplayProps( ( m_cPropsRows + 1 ) * m_cPropsCols, m_cMaxPhoneProps, true );
      for ( int i = 0; i < cCells && i < item.DisplayProps.Count; i++ )
      {
        CFoundItemProps4Contact.TPropValue oField = item.DisplayProps[i];
        Rectangle rcFull = im.arPropsCells[i];
        Rectangle rcFirst = rcFull;
        Rectangle rcRest = new Rectangle();

        // When a note exists and at least its first letter fits, the value takes only its measured
        // width and the gray note gets the rest. Example: a 200-wide cell, a 150-wide value and an
        // 8-wide letter: 150 < 192, so the note gets 50.
        if ( !string.IsNullOrEmpty( oField.ValueNote ) )
        {
          int cxValue = MeasureText( g, oField.Value, Font ).Width;
          int cxNoteFirstLetter = MeasureText( g, oField.ValueNote.Substring( 0, 1 ), Font ).Width;
          if ( cxValue < rcFull.Width - cxNoteFirstLetter )
          {
            rcFirst = new Rectangle( rcFull.Left, rcFull.Top, cxValue, rcFull.Height );
            rcRest = new Rectangle( rcFirst.Right, rcFull.Top, rcFull.Right - rcFirst.Right, rcFull.Height );
          }
        }

        // Phone values are clipped at the start so their last digits stay visible.
        DrawTextEx( g, oField.Value, Font, rcFirst, ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, oField.IsPhone );
        if ( rcRest.Width > 0 )
          TextRenderer.DrawText( g, oField.ValueNote, Font, rcRest, Color.FromArgb( 144, 144, 144 ), Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine );

        if ( dbgShowGrid )
          g.DrawRectangle( GridPen( bInvalidSelection ), rcFull );
      }
    }

    /// <summary>
    /// Draws text normally unless bEllipsisAtStart is set. Then the ellipsis flags are cleared; XOR
    /// clears them because each is tested set first. If the text is too wide, leading characters
    /// are dropped one at a time until "..." plus the rest fits, and just "..." is drawn if nothing
    /// fits. Example: "+1 555 123 4567" may become "...23 4567". This costs one measurement per
    /// dropped character.
    /// </summary>
    private static void DrawTextEx(Graphics g, string sValue, Font fnt, Rectangle rcValue, Color clrFore, Color clrBack, TextFormatFlags flags, bool bEllipsisAtStart)
    {
      int cxWidth = 0;
      int cValue = string.IsNullOrEmpty( sValue ) ? 0 : sValue.Length;
      String sClipped = null;

      if ( cValue <= 0 ) return;
      if ( !bEllipsisAtStart )
      {
        TextRenderer.DrawText( g, sValue, fnt, rcValue, clrFore, clrBack, flags );
        return;
      }
      if ( ( flags & TextFormatFlags.EndEllipsis ) != 0 )
        flags = flags ^ TextFormatFlags.EndEllipsis;

      if ( ( flags & TextFormatFlags.WordEllipsis ) != 0 )
        flags = flags ^ TextFormatFlags.WordEllipsis;

      if ( ( flags & TextFormatFlags.PathEllipsis ) != 0 )
        flags = flags ^ TextFormatFlags.PathEllipsis;

      cxWidth = MeasureText( g, sValue, fnt ).Width;
      if ( cxWidth <= rcValue.Width )
      {
        TextRenderer.DrawText( g, sValue, fnt, rcValue, clrFore, clrBack, flags );
        return;
      }

      for ( int i = 1; i < cValue; i++ )
      {
        sClipped = "..." + sValue.Substring( i );
        if ( MeasureText( g, sClipped, fnt ).Width <= rcValue.Width )
          break;
        sClipped = null;
      }

      if ( sClipped == null ) sClipped = "...";
      TextRenderer.DrawText( g, sClipped, fnt, rcValue, clrFore, clrBack, flags );
    }

    private Color OnDrawItem_GetDisplayTitleColor(CListItem item, int index)
    {
      if ( !item.DisplayTitle_IsLink )
        return ForeColor;
      // Any hot state of the title, hover or press, selects the pressed color.
      if ( index == m_HotItem.index && m_HotItem.eControl == EListItemControl.DisplayTitle && m_HotItem.eControlState != EListItemControlState.Normal )
        return LinkColorPressed;
      return LinkColor;
    }
    /// <summary>
    /// Disabled buttons are drawn disabled. Only the hot control reacts: MouseOver or Pressed alone
    /// shows Hot, and both together show Pressed.
    /// </summary>
    private PushButtonState OnDrawItem_GetPushButtonState(CListItem item, int index, EListItemControl eButton)
    {
      bool bIsEnabled = false;
      switch ( eButton )
      {
        case EListItemControl.MergeButton:
          bIsEnabled = item.IsMergeButtonEnabled;
          break;
        case EListItemControl.DismissButton:
          bIsEnabled = item.IsDismissButtonEnabled;
          break;
        default:
          Globals.Log.Assert( false, "CtlContactsDuplicates.OnDrawItem_GetPushButtonState", "1654" );
          bIsEnabled = false;
          break;
      }

      if ( !bIsEnabled )
        return PushButtonState.Disabled;
      if ( index != m_HotItem.index || eButton != m_HotItem.eControl )
        return PushButtonState.Normal;

      switch ( m_HotItem.eControlState )
      {
        case EListItemControlState.MouseOver:
        case EListItemControlState.Pressed:
          return PushButtonState.Hot;
        case EListItemControlState.MouseOver | EListItemControlState.Pressed:
          return PushButtonState.Pressed;
        default:
          Globals.Log.Assert( m_HotItem.eControlState == EListItemControlState.Normal, "CtlContactsDuplicates.OnDrawItem_GetPushButtonState", "1684" );
          return PushButtonState.Normal;
      }
    }
    /// <summary>
    /// The checkbox uses the same mapping as the buttons, with checked or unchecked variants;
    /// inactive checkboxes show their disabled variant.
    /// </summary>
    private CheckBoxState OnDrawItem_GetCheckBoxState(CListItem item, int index)
    {
      if ( !item.IsCheckboxEnabled )
        return item.Checked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;

      if ( m_HotItem.index != index || m_HotItem.eControl != EListItemControl.Checkbox )
        return item.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;

      switch ( m_HotItem.eControlState )
      {
        case EListItemControlState.MouseOver:
        case EListItemControlState.Pressed:
          return item.Checked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot;
        case EListItemControlState.MouseOver | EListItemControlState.Pressed:
          return item.Checked ? CheckBoxState.CheckedPressed : CheckBoxState.UncheckedPressed;
        default:
          Globals.Log.Assert( m_HotItem.eControlState == EListItemControlState.Normal, "CtlContactsDuplicates.OnDrawItem_GetPushButtonState", "1713" );
          return item.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
      }
    }
    /// <summary>
    /// Fills only the strip below the last row, since each row paints its own background; nothing
    /// is painted when the rows reach past the client bottom.
    /// </summary>
    private void OnDrawBackgroud(IntPtr hdc)
    {
      Graphics g = null;
      Rectangle rcClient = ClientRectangle;
      Rectangle rcRest;
      if ( Items.Count == 0 )
        rcRest = rcClient;
      else
      {
        int yItemsBottom = GetItemRectangle( Items.Count - 1 ).Bottom;
        if ( yItemsBottom > rcClient.Bottom ) return;
        rcRest = new Rectangle( rcClient.Left, yItemsBottom, rcClient.Width, rcClient.Height - yItemsBottom );
      }
      try
      {
        g = Graphics.FromHdcInternal( hdc );
        using ( SolidBrush brBack = new SolidBrush( BackColor ) )
          g.FillRectangle( brBack, rcRest );
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnDrawBackgroud", ex );
      }
      finally
      {
        if ( g != null ) g.Dispose();
      }
    }
    #endregion
    /// <summary>
    /// Erase requests return 1 as handled, with owner-drawn mode filling only the empty area below
    /// the rows. Scrolling and wheel messages re-hit-test because content moves under a still
    /// cursor. Button-down messages pass through OnBeforeMouseDown first. Navigation keys turn into
    /// scroll messages, and KEYDOWN never reaches the base ListBox, so keys do not move the
    /// selection.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      switch ( m.Msg )
      {
        case (int)WinApi.WM.ERASEBKGND:
          if ( DrawMode == DrawMode.Normal )
            base.WndProc( ref m );
          else
            OnDrawBackgroud( m.WParam );

          m.Result = new IntPtr( 1 );
          return;
        case (int)WinApi.WM.HSCROLL:
        case (int)WinApi.WM.VSCROLL:
        case (int)WinApi.WM.MOUSEWHEEL:
        case (int)WinApi.WM.MOUSEHWHEEL:
          base.WndProc( ref m );
          UpdateHotItem( PointToClient( WinApi.GetCursorPos() ), EMouseEvent.Move );
          return;

        case (int)WinApi.WM.LBUTTONDOWN:
        case (int)WinApi.WM.RBUTTONDOWN:
          OnBeforeMouseDown( ref m );
          base.WndProc( ref m );
          return;

        case (int)WinApi.WM.KEYDOWN:
          Keys eKey = (Keys)(int)m.WParam;
          switch ( eKey )
          {
            case Keys.Right:
            case Keys.Down:
              // Right and Down both scroll one line down; Left and Up one line up.
              WinApi.SendMessage( Handle, (uint)WinApi.WM.VSCROLL, (IntPtr)(int)WinApi.SB.LINEDOWN, IntPtr.Zero );
              break;
            case Keys.Left:
            case Keys.Up:
              WinApi.SendMessage( Handle, (uint)WinApi.WM.VSCROLL, (IntPtr)(int)WinApi.SB.LINEUP, IntPtr.Zero );
              break;
            case Keys.Next:
              WinApi.SendMessage( Handle, (uint)WinApi.WM.VSCROLL, (IntPtr)(int)WinApi.SB.PAGEDOWN, IntPtr.Zero );
              break;
            case Keys.Prior:
              WinApi.SendMessage( Handle, (uint)WinApi.WM.VSCROLL, (IntPtr)(int)WinApi.SB.PAGEUP, IntPtr.Zero );
              break;
            case Keys.Home:
              WinApi.SendMessage( Handle, (uint)WinApi.WM.VSCROLL, (IntPtr)(int)WinApi.SB.TOP, IntPtr.Zero );
              break;
            case Keys.End:
              WinApi.SendMessage( Handle, (uint)WinApi.WM.VSCROLL, (IntPtr)(int)WinApi.SB.BOTTOM, IntPtr.Zero );
              break;
          }
          m.Result = IntPtr.Zero;
          return;
      }
      base.WndProc( ref m );
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      if ( AutoFocus && !Focused )
        Focus();
      base.OnMouseEnter( e );
    }
    protected override void OnMouseLeave(EventArgs e)
    {
      // A point far outside the list matches no row, which clears the hot item.
      UpdateHotItem( new Point( -1000, -1000 ), EMouseEvent.Move );
      base.OnMouseLeave( e );
    }
    protected override void OnMouseMove(MouseEventArgs e)
    {
      UpdateHotItem( e.Location, EMouseEvent.Move );
      base.OnMouseMove( e );
    }
    /// <summary>
    /// Runs before the ListBox handles the press. When the pressed row is cut off at the bottom,
    /// or (Mono) lies past as many rows as fit at ItemHeight, selecting it would scroll the list,
    /// so TopIndex is restored to keep the control under the mouse.
    /// </summary>
    protected virtual void OnBeforeMouseDown(ref Message m)
    {
      // LParam carries the press point in client coordinates.
      Point pt = WinApi.MAKEPOINTS( m.LParam );
      UpdateHotItem( pt, EMouseEvent.Down );

      // Only a left press on a control of a row other than the selected one is handled here.
      if ( m_HotItem.IsIndexValid && m_HotItem.IsControlMouseOver && m.Msg == (int)WinApi.WM.LBUTTONDOWN && m_HotItem.index != SelectedIndex )
      {
        Rectangle rcItem = GetItemRectangle( m_HotItem.index );
        // A row is treated as partly hidden when its bottom passes the client bottom or, by the
        // fixed-height count, it lies past the rows that fit: 600 / 110 gives 5.
        if ( rcItem.Bottom > ClientRectangle.Bottom || m_HotItem.index >= TopIndex + ClientSize.Height / Math.Max( 1, ItemHeight ) )
        {
          BeginUpdate();
          int iTop = TopIndex;
          SelectedIndex = m_HotItem.index;
          if ( TopIndex != iTop )
            TopIndex = iTop;
          EndUpdate();
        }
      }
    }
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown( e );
    }
    /// <summary>
    /// A click happens only when the button is released over the same control it was pressed on.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      try
      {
        bool bClickControl = false;
        UpdateHotItem( e.Location, EMouseEvent.Up, out bClickControl );
        if ( bClickControl )
          OnClickItem( m_HotItem.index, m_HotItem.eControl );
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.OnMouseUp", ex );
      }
      finally
      {
        base.OnMouseUp( e );
      }
    }

    /// <summary>
    /// These overloads hide the ListBox ones and add the vertical check from IndexFromPointEx;
    /// calls made through a ListBox reference still reach the base version.
    /// </summary>
    public int IndexFromPoint(Point p)
    {
      Rectangle rcItm;
      return IndexFromPointEx( p, out rcItm );
    }
    public int IndexFromPoint(int x, int y)
    {
      Rectangle rcItm;
      return IndexFromPointEx( new Point( x, y ), out rcItm );
    }
    /// <summary>
    /// Returns -1 with an empty rectangle when the point is on no row.
    /// </summary>
    public int IndexFromPointEx(Point pt, out Rectangle rcItem)
    {
      int iResult = -1;

      iResult = base.IndexFromPoint( pt );
      if ( iResult < 0 || iResult >= Items.Count )
      {
        rcItem = new Rectangle();
        return -1;
      }

      rcItem = GetItemRectangle( iResult );

      if ( pt.Y < rcItem.Top || pt.Y >= rcItem.Bottom ) // in ListBox.IndexFromPointEx controlHandle.ClientRectangle.Contains(cx, cy) is used, ignoring X-axis so we need to check Y
        return -1;

      return iResult;
    }
    private void ClearHotItem()
    {
      SetHotItem_( -1 );
    }
    /// <summary>
    /// Moves the hot item to another row. The old control is invalidated if it showed a hover or
    /// press state. The new row starts with no control and fresh metrics. Clearing also resets the
    /// cursor and hides the tooltip.
    /// </summary>
    private void SetHotItem_(int indexNew)
    {
      int indexOld = m_HotItem.index;
      if ( indexNew == indexOld ) return;
      try
      {
        bool bOldIndexValid = m_HotItem.IsIndexValid;
        EListItemControl eOldControl = m_HotItem.eControl;
        EListItemControlState eOldControlState = m_HotItem.eControlState;

        bool bOldInvalidationNeeded = bOldIndexValid && eOldControl != EListItemControl.None && eOldControlState != EListItemControlState.Normal;
        Rectangle rcOldInvalidate = new Rectangle();
        if ( bOldInvalidationNeeded )
        {
          m_HotItem.UpdateMetrics();
          rcOldInvalidate = m_HotItem.GetControlRect( m_HotItem.eControl );
        }
        if ( indexNew < 0 )
        {
          m_HotItem.Clear();
          if ( bOldIndexValid )
          {
            if ( bOldInvalidationNeeded )
            {
              Globals.Log.InfoFormat1( "CtlContactsDuplicates.SetHotItem_", "this.Invalidate( {0} )", rcOldInvalidate.ToString() );
              this.Invalidate( rcOldInvalidate );
            }
          }
          if ( this.Cursor != this.DefaultCursor )
            this.Cursor = this.DefaultCursor;
        }
        else
        {
          Globals.Log.Assert( indexNew >= 0 && indexNew < Items.Count, "CtlContactsDuplicates.SetHotItem_", "indexNew.IsValid" );
          m_HotItem.index = indexNew;
          m_HotItem.metrics = GetItemMetrics( indexNew );
          m_HotItem.eControl = EListItemControl.None;
          m_HotItem.eControlState = EListItemControlState.Normal;
          if ( bOldIndexValid )
          {
            if ( bOldInvalidationNeeded )
            {
              Globals.Log.InfoFormat1( "CtlContactsDuplicates.SetHotItem_", "this.Invalidate( {0} )", rcOldInvalidate.ToString() );
              this.Invalidate( rcOldInvalidate );
            }
          }
        }
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.SetHotItem_", ex );
      }
    }
    private void UpdateHotItem(Point ptMouse, EMouseEvent eMouseEvent)
    {
      bool bControlClicked = false;
      UpdateHotItem( ptMouse, eMouseEvent, out bControlClicked );
    }
    /// <summary>
    /// Core of mouse handling. While a control is held, later moves and the release keep the
    /// pressed row even if the cursor leaves it. Otherwise the row under the cursor becomes hot.
    /// The control under the cursor is found, the state machine below gives the new control and
    /// state, changed controls are invalidated, the cursor is set, and the tooltip is set or
    /// updated.
    /// </summary>
    private void UpdateHotItem(Point ptMouse, EMouseEvent eMouseEvent, out bool bControlClicked)
    {
      bControlClicked = false;
      try
      {
        bool bMouseInItem = false;
        bool bItemChanged = false;
        EListItemControl eMouseControl = EListItemControl.None;

        bMouseInItem = m_HotItem.index >= 0
          && m_HotItem.index < Items.Count
          && m_HotItem.IsControlPressed
          && eMouseEvent != EMouseEvent.Down;

        Rectangle rcMouseEventItem;
        int iMouseEventItem;
        if ( !bMouseInItem )
        {
          iMouseEventItem = IndexFromPointEx( ptMouse, out rcMouseEventItem );
          if ( iMouseEventItem < 0 || iMouseEventItem >= Items.Count )
          {
            // Leaving all rows clears the hot item and paints at once.
            if ( m_HotItem.index != iMouseEventItem )
            {
              ClearHotItem();
              Update();
            }
            return;
          }
          if ( m_HotItem.index != iMouseEventItem )
          {
            SetHotItem_( iMouseEventItem );
            bItemChanged = true;
          }
        }
        if ( m_HotItem.index < 0 || m_HotItem.index >= Items.Count ) return;

        m_HotItem.UpdateMetrics();

        {
          // Controls are tested in this order: checkbox, title (only over its measured text),
          // Dismiss, Merge, result area, details. Empty rectangles never match.
          if ( ptMouse.X >= m_HotItem.metrics.rcCheckbox.Left && ptMouse.X < m_HotItem.metrics.rcCheckbox.Right && ptMouse.Y >= m_HotItem.metrics.rcCheckbox.Top && ptMouse.Y < m_HotItem.metrics.rcCheckbox.Bottom )
            eMouseControl = EListItemControl.Checkbox;
          else if ( ptMouse.X >= m_HotItem.metrics.rcDisplayTitleMax.Left && ptMouse.X < m_HotItem.metrics.rcDisplayTitleMax.Right && ptMouse.Y >= m_HotItem.metrics.rcDisplayTitleMax.Top && ptMouse.Y < m_HotItem.metrics.rcDisplayTitleMax.Bottom
            && ( ptMouse.X < m_HotItem.metrics.rcDisplayTitleMax.Left + m_HotItem.Item.DisplayTitleWidth ) )
            eMouseControl = EListItemControl.DisplayTitle;
          else if ( ptMouse.X >= m_HotItem.metrics.rcDismissButton.Left && ptMouse.X < m_HotItem.metrics.rcDismissButton.Right && ptMouse.Y >= m_HotItem.metrics.rcDismissButton.Top && ptMouse.Y < m_HotItem.metrics.rcDismissButton.Bottom )
            eMouseControl = EListItemControl.DismissButton;
          else if ( ptMouse.X >= m_HotItem.metrics.rcMergeButton.Left && ptMouse.X < m_HotItem.metrics.rcMergeButton.Right && ptMouse.Y >= m_HotItem.metrics.rcMergeButton.Top && ptMouse.Y < m_HotItem.metrics.rcMergeButton.Bottom )
            eMouseControl = EListItemControl.MergeButton;
          else if ( ptMouse.X >= m_HotItem.metrics.rcItemResultBounds.Left && ptMouse.X < m_HotItem.metrics.rcItemResultBounds.Right && ptMouse.Y >= m_HotItem.metrics.rcItemResultBounds.Top && ptMouse.Y < m_HotItem.metrics.rcItemResultBounds.Bottom )
            eMouseControl = EListItemControl.ItemResult;
          else if ( ptMouse.X >= m_HotItem.metrics.rcDetailsBounds.Left && ptMouse.X < m_HotItem.metrics.rcDetailsBounds.Right && ptMouse.Y >= m_HotItem.metrics.rcDetailsBounds.Top && ptMouse.Y < m_HotItem.metrics.rcDetailsBounds.Bottom )
            eMouseControl = EListItemControl.Details;
          else
            eMouseControl = EListItemControl.None;
        }

        EListItemControl eOldControl = m_HotItem.eControl;
        EListItemControlState eOldState = m_HotItem.eControlState;
        bool bOldIsPressed = m_HotItem.IsControlPressed;

        EListItemControl eNewControl = eOldControl;
        EListItemControlState eNewState = eOldState;

        switch ( eMouseEvent )
        {
          // Down presses the control under the cursor, or clears the state over empty space.
          case EMouseEvent.Down:
            eNewControl = eMouseControl;
            if ( eMouseControl == EListItemControl.None )
              eNewState = EListItemControlState.Normal;
            else
              eNewState = EListItemControlState.MouseOver | EListItemControlState.Pressed;
            break;
          // Up reports a click when the pressed control is still under the cursor and returns it
          // to hover; otherwise hover follows the cursor.
          case EMouseEvent.Up:
            if ( bOldIsPressed && eNewControl == eMouseControl )
            {
              bControlClicked = true;
              eNewState = EListItemControlState.MouseOver;
            }
            else
            {
              eNewControl = eMouseControl;
              if ( eMouseControl == EListItemControl.None )
                eNewState = EListItemControlState.Normal;
              else
                eNewState = EListItemControlState.MouseOver;
            }
            break;
          // While held, only the MouseOver bit changes as the cursor leaves or returns, so a
          // button shows Hot off the control and Pressed back on it.
          case EMouseEvent.Move:
            if ( bOldIsPressed )
            {
              if ( m_HotItem.eControl == eMouseControl )
                eNewState |= EListItemControlState.MouseOver;
              else if ( ( eNewState & EListItemControlState.MouseOver ) == EListItemControlState.MouseOver )
                eNewState ^= EListItemControlState.MouseOver;
            }
            else
            {
              eNewControl = eMouseControl;
              if ( eMouseControl == EListItemControl.None )
                eNewState = EListItemControlState.Normal;
              else
                eNewState = EListItemControlState.MouseOver;
            }
            break;
          default:
            throw new Exception( "Assert2116" );
        }

        m_HotItem.eControl = eNewControl;
        m_HotItem.eControlState = eNewState;

        bool bIsPendingUpdate = false;
        // The same control is repainted only when its state changed. On a change of control, the
        // old one is repainted when it had a visible state, then the new one.
        if ( eOldControl == eNewControl )
        {
          if ( eOldState != eNewState )
          {
            Rectangle rcRefresh = m_HotItem.GetControlRect( eNewControl );
            Globals.Log.InfoFormat1( "CtlContactsDuplicates.UpdateHotItem", "this.Invalidate( {0} )", rcRefresh.ToString() );
            this.Invalidate( rcRefresh );
          }
        }
        else
        {
          if ( eOldControl != EListItemControl.None && eOldState != EListItemControlState.Normal )
          {
            Rectangle rcRefresh = m_HotItem.GetControlRect( eOldControl );
            Globals.Log.InfoFormat1( "CtlContactsDuplicates.UpdateHotItem", "this.Invalidate( {0} )", rcRefresh.ToString() );
            this.Invalidate( rcRefresh );
            bIsPendingUpdate = true;
          }
          if ( eNewControl != EListItemControl.None && eNewState != EListItemControlState.Normal )
          {
            Rectangle rcRefresh = m_HotItem.GetControlRect( eNewControl );
            Globals.Log.InfoFormat1( "CtlContactsDuplicates.UpdateHotItem", "this.Invalidate( {0} )", rcRefresh.ToString() );
            this.Invalidate( rcRefresh );
          }
        }

        // Paints the old control's invalidated area right away, before the cursor and tooltip
        // changes below.
        if ( bIsPendingUpdate )
          this.Update();

        // The hand cursor shows only while hovering a title that is a link.
        Cursor cCursor = ( m_HotItem.eControl == EListItemControl.DisplayTitle
          && m_HotItem.Item.DisplayTitle_IsLink
          && ( m_HotItem.eControlState & EListItemControlState.MouseOver ) == EListItemControlState.MouseOver ) ? WinApi.CursorHand : this.DefaultCursor;
        if ( cCursor != Cursor )
          Cursor = cCursor;

        // A new row rebuilds the tooltip; within the same row it only follows the hot control.
        if ( bItemChanged )
          m_HotItem.ToolTip.Set();
        else
          m_HotItem.ToolTip.Update();
      }
      catch ( Exception ex )
      {
        Globals.Log.Error( "CtlContactsDuplicates.UpdateHotItem", ex );
      }
    }
  }
}
