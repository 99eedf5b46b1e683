// Written for issue 6 from the callers in this folder (see shared/gaps/selvelor).
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    public partial class PDFTextControl : System.Windows.Forms.Control
    {
        internal CRtfr Rtfr;
        internal CDraw Draw;
        internal CXml Xml;
        internal CXmo Xmo;
        internal CDrg Drg;
        internal tc.StrFont[] TerFont;
        internal tc.ClsLinePtr[] text;
        internal tc.StrParaFrame[] ParaFrame;
        internal tc.StrFrame[] frame;
        internal tc.StrTableRow[] TableRow;
        internal tc.StrStyleId[] StyleId;
        internal tc.StrCell[] cell;
        internal int RtfParaFID;
        internal int CurFrame;
        internal tc.ClsStory[] story;
        internal int RtfCurRowId;
        internal int CurLine;
        internal tc.StrTerArg TerArg;
        internal tc.StrDragObj[] DragObj;
        internal int TotalLines;
        internal System.Drawing.Graphics TerGr;
        internal int RtfCurCellId;
        internal tc.StrSect[] TerSect;
        internal int TerWinOrgY;
        internal int TerWinOrgX;
        internal tc.StrPfmt[] PfmtId;
        internal int RtfInput;
        internal bool InPrinting;
        internal int PaintFlag;
        internal bool ScrRtl;
        internal tc.StrLineSeg[] pScrSeg;
        internal tc.StrBlt[] TerBlt;
        internal COp.RECT TerWinRect;
        internal int HilightEndRow;
        internal int TerWinWidth;
        internal int TerWinHeight;
        internal int NextX;
        internal int RtfLastCellX;
        internal int CurScrSeg;
        internal int RulerFontHeight;
        internal int HilightBegRow;
        internal System.Drawing.Graphics BufGr;
        internal int HilightType;
        internal int CurCol;
        internal tc.StrSect1[] TerSect1;
        internal int CurFmtId;
        internal string TempString;
        internal COp.RECT TerRect;
        internal int BeginLine;
        internal char ParaChar;
        internal int[] RowY;
        internal tc.StrTableAux[] TableAux;
        internal tc.StrList[] list;
        internal string[] MsgString;
        internal IntPtr hTerWnd;
        internal int CurObject;
        internal int CurPage;
        internal int SpaceBef;
        internal int HilightEndCol;
        internal int MouseLine;
        internal int ScrFrameAngle;
        internal string TempString1;
        internal int CurPfmt;
        internal tc.StrPageInfo[] PageInfo;
        internal int SpaceAft;
        internal int TerFlags;
        internal int TerFlags3;
        internal int TerOpFlags2;
        internal int TotalFonts;
        internal int CurSID;
        internal tc.StrRtfParaFrameInfo RtfParaFrameInfo;
        internal tc.StrScrCtl[] ScrCtl;
        internal int TextBorder;
        internal int HilightBegCol;
        internal tc.StrPendPict[] PendPict;
        internal int BkPictId;
        internal tc.StrCellAux[] CellAux;
        internal COp.RECT ClipRect;
        internal bool EditingParaStyle;
        internal int TerFlags2;
        internal int TotalSID;
        internal COp.RECT PageBoxRect;
        internal tc.StrPrtFont[] PrtFont;
        internal COp.RECT RulerRect;
        internal int TerOpFlags;
        internal tc.StrCharTag[] CharTag;
        internal int TotalStories;
        internal IntPtr hBufDC;
        internal tc.StrListOr[] ListOr;
        internal bool PaintEnabled;
        internal int[] RowHeight;
        internal tc.FlagWord RtfInHdrFtr;
        internal bool ShowParaMark;
        internal COp.RECT VRulerRect;
        internal int CurRow;
        internal bool InUndo;
        internal tc.StrTableStyle[] TblStyle;
        internal char CellChar;
        internal bool HtmlMode;
        internal tc.StrOpGr[] OpGr;
        internal int TotalLists;
        internal int WinHeight;
        internal int ScrYOffset;
        internal bool BorderShowing;
        internal System.Drawing.Color CurBackColor;
        internal COp.RECT DirtyRect;
        internal int TerFlags9;
        internal int TotalScrSeg;
        internal int TotalSects;
        internal string[] pRtfInfo;
        internal tc.StrReviewer[] reviewer;
        internal bool EnableTransparent;
        internal int FootnoteRestFont;
        internal bool FullCellHilight;
        internal bool InPrintPreview;
        internal int ParaShading;
        internal int TerFlags7;
        internal tc.StrTab[] TerTab;
        internal int FirstFramePage;
        internal System.Drawing.Color ParaBackColor;
        internal bool StretchHilight;
        internal System.Drawing.Color TextDefBkColor;
        internal int ToolBarHeight;
        internal int TotalPages;
        internal System.Drawing.Bitmap BkPictBM;
        internal bool CaretEnabled;
        internal bool CaretHidden;
        internal int CurLineY;
        internal char[] LineText;
        internal int[] RowX;
        internal int StatusLineWidth;
        internal ushort[] TempCfmt;
        internal int TotalParaFrames;
        internal int TotalTableRows;
        internal int TotalTblStyles;
        internal bool UseWin;
        internal System.Drawing.Bitmap BufBM;
        internal int ClipTblLevel;
        internal int DefTabWidth;
        internal bool ExpandLineFmt;
        internal tc.StrHlSeg[] HlSeg;
        internal int MouseStopLine;
        internal bool RulerPending;
        internal System.Drawing.Bitmap ScrollBM;
        internal System.Drawing.Font TerCurFont;
        internal int TerFlags4;
        internal int TerFlags5;
        internal System.Windows.Forms.Control TerTlb;
        internal int TotalListOr;
        internal int WmParaFID;
        internal ushort[] pLineCharWidth;
        internal int BorderSpill;
        internal int BoxRight;
        internal System.Drawing.Color CurForeColor;
        internal int FrameShading;
        internal int MouseCol;
        internal int ParaBoxSpace;
        internal bool PictureClicked;
        internal bool RtfInEquation;
        internal int ScrResX;
        internal int TerFlags8;
        internal int TotalScrCtls;
        internal System.Drawing.Imaging.ImageAttributes WmImageAttr;
        internal bool transparent;
        internal char[] wrap;
        internal bool CharBoxLeft;
        internal bool CharBoxRight;
        internal string DocName;
        internal int FirstPage2Frame;
        internal System.Drawing.Color FrameBkColor;
        internal int MaxRtfGroups;
        internal int RtfInitLevel;
        internal System.Drawing.Brush ToolbarBrush;
        internal int WrapFlag;
        internal bool CommentEnd;
        internal System.Drawing.Region CurClipRgn;
        internal int EndnoteNumFmt;
        internal int FootnoteNumFmt;
        internal string FootnoteRest;
        internal ushort[] LineCfmt;
        internal System.Windows.Forms.Control PvTlb;
        internal bool RepaintRuler;
        internal int RtfInitCellId;
        internal System.Drawing.Font RulerFont;
        internal System.Drawing.Color StatusBkColor;
        internal tc.StrTextMet TerTextMet;
        internal int TotalFrames;
        internal int CommandId;
        internal bool InRtfRead;
        internal int MaxRtfColors;
        internal bool OnWmPaint;
        internal int OverhangFont;
        internal int ScrResY;
        internal bool ShowVRuler;
        internal int StatusBarHeight;
        internal int StatusRowPos;
        internal int TotalCells;
        internal int UndoRef;
        internal System.Windows.Forms.Cursor WheelCur;
        internal int WheelY;
        internal System.IntPtr hMemDC;
        internal int BoxLeft;
        internal bool CaretEngaged;
        internal bool ClipEmbTable;
        internal bool CommentBegin;
        internal int InputFontId;
        internal bool IsPortrait;
        internal int MaxTblStyles;
        internal int MessageId;
        internal int MouseStopCol;
        internal bool MouseStopTimerOn;
        internal int MouseX;
        internal int MouseY;
        internal System.Drawing.Color PageBorderLineColor;
        internal int PaintEndLine;
        internal System.Drawing.Color ParaBoxColor;
        internal int ParaBoxSpaceBot;
        internal int ParaBoxSpaceTop;
        internal int RulerLineX;
        internal int SectLine;
        internal int TdnModified;
        internal int TotalHlSegs;
        internal int TotalPendPicts;
        internal int TotalPfmts;
        internal int TotalReviewers;
        internal bool UseHtmlAutoSpacing;
        internal bool ViewPageHdrFtr;
        internal ushort[] WrapCfmt;
        internal System.Drawing.Color CommentBkColor;
        internal System.Drawing.Color CommentBorderColor;
        internal int DefTabType;
        internal int DispTextHt;
        internal bool DontBalanceFarEastText;
        internal bool HilightTimerOn;
        internal bool InPainting;
        internal int MaxLinesPerWin;
        internal int MouseStopX;
        internal bool PageBoxShowing;
        internal bool PageBreakShowing;
        internal int PaintFrameFlags;
        internal bool ParaFrameSpace;
        internal int RepageBeginLine;
        internal bool RtfUsesCharFlow;
        internal System.Drawing.Color StatusColor;
        internal int StatusFontHeight;
        internal System.Drawing.Color TextBorderColor;
        internal bool UseFarEastLayout;
        internal bool WheelShowing;
        internal int WinYOffsetLine;
        internal int WrapSect;
        internal bool bullet;
        internal IntPtr hBufBM;
        internal int BkPictFlag;
        internal int BoxPage;
        internal bool CommentsFound;
        internal bool DblClickHilight;
        internal int DefLang;
        internal int DocTextFlow;
        internal bool DrawBknd;
        internal bool EditPageHdrFtr;
        internal bool EndnoteAtSect;
        internal bool ExpandJustification;
        internal int ExtraSpaceScrX;
        internal bool FontsReleased;
        internal bool FrameRefreshEnabled;
        internal bool HideChanges;
        internal int ImgDenX;
        internal int ImgDenY;
        internal System.Drawing.Bitmap InitBkBM;
        internal int LastFramePage;
        internal string LinkPictPlaceHolder;
        internal int MaxFonts;
        internal int MaxHlSegs;
        internal int MaxPendPicts;
        internal int MaxScrCtls;
        internal int MaxTwipsSize;
        internal bool ModifyProtectColor;
        internal bool MouseStopDone;
        internal int MouseStopY;
        internal System.Drawing.Color PageBkColor;
        internal int PaintBegLine;
        internal int PaintId;
        internal int ParaSpcAft;
        internal int ParaSpcBef;
        internal bool PictureHilighted;
        internal bool ProtectForm;
        internal int PrtCurPage;
        internal IntPtr PrtRgn;
        internal int PrtStateLevel;
        internal bool ReformatTable;
        internal System.Drawing.Font RulerFontBold;
        internal int RulerSection;
        internal bool ShadeBegin;
        internal bool ShadeEnd;
        internal int StatusColPos;
        internal int StatusLinePos;
        internal int TdnBegLine;
        internal int TdnCurLine;
        internal int TdnHilightType;
        internal string TdnText;
        internal int TdnWinOrgY;
        internal System.Drawing.Color[] ThemeColor;
        internal int TotalOpGrs;
        internal bool TrackChanges;
        internal int UndoCount;
        internal bool UseIndentBefTab;
        internal bool UseW2007Features;
        internal bool VerySmallMovement;
        internal bool WheelTimerDownOn;
        internal bool WheelTimerUpOn;
        internal int WinWidth;
        internal IntPtr hBkPictDC;
        internal IntPtr hRulerFont;
        internal System.IntPtr hTerCurFont;
        internal System.Drawing.Graphics BkPictGr;
        internal int BorderMarg;
        internal bool CloseDC;
        internal int DblClickEndCol;
        internal string DlgText1;
        internal int FirstComment;
        internal int FirstFreeCellId;
        internal int FirstPageHeight;
        internal int FrameCellId;
        internal bool FrameClicked;
        internal int FrameHeight;
        internal int FrameRowId;
        internal bool FrameTabsHilighted;
        internal bool FramesSorted;
        internal int GutterMargin;
        internal bool HilightAtCurPos;
        internal bool HilightWithColCursor;
        internal bool InDragDrop;
        internal int LastComment;
        internal int LeftBorderWidth;
        internal string LinkPictDir;
        internal int MaxSects;
        internal int MinTwipsSize;
        internal int MouseOverShoot;
        internal bool MouseStopMsgOn;
        internal bool MovingControl;
        internal bool NoW2003Features;
        internal System.Drawing.Bitmap OrigBufBM;
        internal int OrigScrResX;
        internal int OrigScrResY;
        internal System.Drawing.Color PageBorderColor;
        internal System.Drawing.Pen PagePen;
        internal tc.StrRtfParaFrameInfo PrevRtfParaFrameInfo;
        internal int PrtLeftMarg;
        internal System.Drawing.Drawing2D.GraphicsState PrtState;
        internal bool RedrawBorder;
        internal string RtfDefFont;
        internal int STYLE_PARAGRAPH;
        internal bool ScrSegNonText;
        internal bool ShowPageBreak;
        internal bool SpellPending;
        internal System.Drawing.Font StatusFont;
        internal int TabFlags;
        internal bool TblSelCursShowing;
        internal int TdnCurCol;
        internal int TdnHilightBegCol;
        internal int TdnHilightBegRow;
        internal int TdnHilightEndCol;
        internal int TdnHilightEndRow;
        internal int TerFlags6;
        internal int TotalBlts;
        internal int TotalCharTags;
        internal int TsFrameY;
        internal bool UseTextMap;
        internal string UserDir;
        internal int VRulerPage;
        internal bool VRulerPending;
        internal int VerScrollPos;
        internal int VerThumbSize;
        internal System.Windows.Forms.Cursor WheelFullCur;
        internal int WheelX;
        internal int WinYOffset;
        internal bool WmWashed;
        internal IntPtr hBkPictBM;
        internal System.IntPtr hOldBufBM;
        internal IntPtr hStatusFont;
        internal bool BatchMode;
        internal int BotBorderHeight;
        internal int BreakChars;
        internal int ClipNumRowsInCol;
        internal int ClipNumTblRows;
        internal bool ContainsParaFrames;
        internal int CurTextHeight;
        internal int CurUndoType;
        internal int CursDirection;
        internal int DblClickEndRow;
        internal int DefInpLang;
        internal int DlgInt1;
        internal int FileFormat;
        internal bool FirstPalette;
        internal bool HasOptionalHyph;
        internal bool HasOverlayingFrames;
        internal bool InDialogBox;
        internal bool InWebServer;
        internal bool InsertMode;
        internal int LVL0_ALPHAL;
        internal int LVL0_ALPHAU;
        internal int LVL0_ARABIC;
        internal int LVL0_BULLET;
        internal int LVL0_CARDTEXT;
        internal int LVL0_HEBREW;
        internal int LVL0_NONE;
        internal int LVL0_ORDINAL;
        internal int LVL0_ORDTEXT;
        internal int LVL0_ROMANL;
        internal int LVL0_ROMANU;
        internal int LVL0_ZERO;
        internal int LinkStyle;
        internal int MinThumbHt;
        internal bool MouseOnTextLine;
        internal int NextSpace;
        internal int NextTab;
        internal bool NoTabIndent;
        internal int PageX;
        internal bool PagesShowing;
        internal bool PosPageHdrFtr;
        internal System.Drawing.Printing.PaperKind PprKind;
        internal int PrevComment;
        internal int PrevCursCol;
        internal int PrevCursLine;
        internal int PrevCursLineY;
        internal int PrevCursPage;
        internal int PrtLeftMargin;
        internal int PrtTopMargin;
        internal int RepaintNo;
        internal int RestrictStyles;
        internal int RtfDefCharSet;
        internal string RtfDefFontFamily;
        internal string[] RtfInfo;
        internal int RtfNegIndent;
        internal int STYLE_CHARACTER;
        internal bool ShowPageBorder;
        internal int TabAlign;
        internal System.Drawing.Color TextDefColor;
        internal bool ToolBarFillStyles;
        internal int TopBorderHeight;
        internal int TrackRev;
        internal tc.ClsDateTime TrackTime;
        internal int UnitResX;
        internal int UnitResY;
        internal int ViewKind;
        internal System.Windows.Forms.Cursor WheelDownCur;
        internal System.Windows.Forms.Cursor WheelUpCur;
        internal int WrapAddLines;
        internal int[] WrapCharWidth;
        internal bool WrapPending;
        internal int ZoomPercent;
        internal IntPtr hPrevBkPictBM;
        internal bool mbcs;
        internal bool repaginating;
        internal tc.StrUndo[] undo;
        internal void TerCreateControl() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool DeselectTerText(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool SelectTerText(int p0, int p1, int p2, int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SendMessageToParent(object p0, int p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool SetTerCursorPos(int p0, int p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool FireDoDNS(PDFTextControl p0, int p1, int p2, string p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InsertTerText(string p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerAdjustHtmlTable() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerDeleteBlock(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetLine(int p0, out string p1, out int[] p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerInsertPictureFile(string p0, bool p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerLocateFieldChar(int p0, object p1, bool p2, ref int p3, ref int p4, bool p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerPictAltInfo(object p0, bool p1, ref string p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerPictLinkName(object p0, bool p1, ref string p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerPixToTextPos(int p0, int p1, int p2, out int p3, ref int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerTextPosToPix(int p0, int p1, int p2, out int p3, out int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Validate() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FirePostPaint(PDFTextControl p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool GetFontInfo(int p0, out string p1, out int p2, out int p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal string GetTerBuffer() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InDesignMode() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InsertRtfBuf(string p0, int p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetTerCharStyle(int p0, bool p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetTerDefaultFont(object p0, object p1, object p2, object p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerAbsToRowCol(int p0, out int p1, out int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerCommand(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerEnableTracking(bool p0, string p1, bool p2, int p3, System.Drawing.Color p4, int p5, System.Drawing.Color p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal char[] TerFileToMem(string p0, out int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetCaretPos() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetCurFont(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetEffectiveFont() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetLineParam(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetParam(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerGetReadOnly() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerInsertText(string p0, int p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerLocateStyleChar(int p0, bool p1, ref int p2, ref int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerPastePicture(string p0, object p1, int p2, int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerRepaginate(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerRepaint(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerRowColToAbs(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerSearchReplace(ref string p0, string p1, int p2, int p3, ref int p4, out int p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerSetBkPictId(int p0, int p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerSetFlags(bool p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerSetPictSize(int p0, object p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int DefCellMargin;
    }
}
