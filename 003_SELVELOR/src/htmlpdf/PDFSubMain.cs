namespace htmlpdf
{
using System;
using System.Runtime.CompilerServices;
using System.Drawing;

	/// <summary>
	/// Owns one document window. The editing, input, output, menu, image, script and misc work is
	/// split across eight parts that all share this object's fields, so state set by one part is
	/// read by another without being passed along.
	/// </summary>
	public class PDFSubMain
	{

		internal PDFSubMain ActiveHtn;
		// HtsFlags bits and the list indent taken back inside a table (read by CIn)
		internal readonly int HTS_FLAG_NO_FORM_SHADING = 0x10000;
		internal readonly int HTS_FLAG_USE_LEFT_LIST_TEXT_ALIGN = 0x20000;
		internal readonly int TABLE_LIST_INDENT = 360;
		internal int		HtsFlags;

		internal hc.ClsTag			[]TagTbl;
		/// <summary>
		/// Fixed table of 20 font entries. Code that indexes it has to keep the index within 0 to
		/// 19.
		/// </summary>
		internal hc.StrFont			[]HtsFont = new hc.StrFont[20];
		/// <summary>
		/// Open cell, row and header-cell flags are kept in fixed tables of 20 entries and open
		/// list items in 10, so any index used with them has to stay below those bounds.
		/// </summary>
		internal bool				[]CellOpen = new bool[20];
		internal bool				[]RowOpen = new bool[20];
		internal bool				[]OpenCellIsHdr = new bool[20];
		internal bool               []LiOpen = new bool[10];
		internal hc.ClsHtsStyle		[]HtsStyle = null;
		internal int TotalTags, MaxTags;
		internal int TotalStyles, MaxStyles;


		internal hc.ClsForm			[]form;
		internal hc.ClsField		[]InField;
		internal int MaxForms, MaxFields;
		internal int TotalForms, TotalFields;
		internal int NextFieldId;

		internal int MaxHtmlGroups;

		internal int UsfList;
		internal hc.ClsFrame frame;

		internal hc.ClsHtml			HtmlPtr;
		internal hc.ClsSaveHtml		SaveHtml;
		internal hc.StrAnim			HtsAnim;

		internal int SentForm, SentField;

		internal int				DebugInt;

		internal int ScriptLen, ScriptObject;
		internal int ScriptErrorObject;
		internal int ScriptLang;
		internal String pScript;
		internal String pStyleBuf;
		internal string ClassSuffix;

		/// <summary>
		/// Default prefix for picture file names. It is exposed and changed through
		/// PictureNamePrefix.
		/// </summary>
		internal string DefBasePictFile = "HTS_";
		/// <summary>
		/// Starts empty rather than null, so string work on it does not meet a null before a
		/// download folder is set.
		/// </summary>
		internal string DownloadDir = "";
	
		internal int BaseFontSize;
		internal Color CurTextColor;
		internal Color LinkColor;
		internal int LinkStyle;
		internal bool TextColorSet;
		internal bool BkColorSet;
		internal string FileName;
		internal string ParentWinPath;
		internal string WinPath;
		internal string FrameName;
		internal int FrameNo;
		internal PDFSubMain FrmParentHtn;
		internal PDFSubMain FrmHtn;

		internal bool DivForPara;
		internal bool FontTagOpen;
		internal bool SpanTagOpen;
		internal bool IsHtmlFile;
		internal string DefTarget, TargetFrame;
		internal string LinkBase;
		internal string TempString, TempString1;
		internal int  DlgInt1, DlgInt2, DlgInt3, DlgInt4, DlgInt5;
		internal int  DlgResult;
		internal string DlgString1, DlgString2, DlgString3, DlgString4, DlgString5;
		internal Color DlgColor1;
		internal bool DlgCancel;
		internal int  FlowSpanType;
		internal string DocTitle;
		internal string BkndPictFile;
		internal Color CurWinBkColor;
		internal int StyleTagOpen;
		internal char BulletChar, ParaChar;
		internal char []DocCharMap;
		internal string DocHtmlCharSet;
		internal int  DocWinCharSet;
		internal bool IsAsianSys, ParaOpened;
		internal bool UseCharMap, InRtfToHtml;
		internal string SrcTagDir;
		internal string ProjectDir;
		internal int ParaSpaceBefore, ParaSpaceAfter;

		internal int SysCharHeight, SysCharWidth;

		internal int ScrResX;
		internal int ScrResY;
		internal int LastError;
		internal bool InDrawEval;
		internal int HtsFlags2;
		internal bool InViewMode;
		internal string DlgTypeface;
		internal Color NewWinBkColor;
		internal bool IgnoreActiveWnd;
		internal int PictCount;
		internal int  HtsOpFlags;
		internal Color TextDefBkColor;

		internal SELVELOR.PDFTextControl tern;
		internal CInit init = null;
		internal CMisc misc = null;
		internal CEdit edit = null;
		internal CScr scr = null;
		internal CIn  inp = null;
		internal COut outp = null;
		internal CMnu mnu = null;
		internal CImg img = null;
		internal PDFSubMain TopHtn;

		public PDFSubMain( SELVELOR.PDFTextControl Tern )
		{
			// Every part reference is cleared first. CommonInit then assigns all of them before
			// any initialisation runs.
			tern = null;
			init = null;
			misc = null;
			edit = null;
			scr = null;
			inp = null;
			outp = null;
			mnu = null;
			img = null;

			// CommonInit must run before HtsInitialize, because init is null until CommonInit
			// creates it.
			CommonInit( Tern );
			// The single-argument form passes true, so it matches calling the two-argument form
			// with standalone set to true.
			init.HtsInitialize(true);
			return;
		}

		/// <summary>
		/// Same setup as the first constructor, except the caller chooses the standalone flag.
		/// </summary>
		public PDFSubMain( SELVELOR.PDFTextControl Tern, bool standalone )
		{
			tern = null;
			init = null;
			misc = null;
			edit = null;
			scr = null;
			inp = null;
			outp = null;
			mnu = null;
			img = null;

			CommonInit( Tern );
			init.HtsInitialize(standalone);
			return;
		}

		/// <summary>
		/// Builds a window for script use. The window path, parent path, class suffix and script
		/// object are handed to HtsInitialize2 in place of the standalone flag.
		/// </summary>
		public PDFSubMain( SELVELOR.PDFTextControl Tern,
			  String ScriptWinPath, String ScriptParentWinPath, String ScriptClassSuffix, int ScriptObj   )
		{
			tern = null;
			init = null;
			misc = null;
			edit = null;
			scr = null;
			inp = null;
			outp = null;
			mnu = null;
			img = null;

			// Must come before HtsInitialize2, which is called on init and so needs the part
			// object to exist.
			CommonInit( Tern );
			init.HtsInitialize2( ScriptWinPath, ScriptParentWinPath, ScriptClassSuffix, ScriptObj );
			return;
		}

		/// <summary>
		/// Builds the hts menu.
		/// </summary>
		/// <returns> the menu</returns>
		public  System.Windows.Forms.MainMenu BuildMenu()
		{
			// Needs mnu, so it is only valid after a constructor has run CommonInit.
			return mnu.BuildMenu();
		}

		/// <summary>
		/// Every part is given this object as its owner. SetRef runs only after all eight parts
		/// exist, so anything a part looks up through the owner during SetRef is already assigned.
		/// </summary>
		private void CommonInit( SELVELOR.PDFTextControl Tern )
		{
			// tern is set before any part is built, so a part constructor that reads the control
			// through the owner finds it.
			tern = Tern;
			init = new CInit( this );
			misc = new CMisc( this );
			edit = new CEdit( this );
			scr = new CScr( this );
			inp = new CIn( this );
			outp = new COut( this );
			mnu = new CMnu( this );
			img = new CImg( this );
			// The SetRef calls are kept as a separate pass after construction. Merging each SetRef
			// into its own construction step would let an earlier part see later parts as null.
			init.SetRef();
			misc.SetRef();
			edit.SetRef();
			scr.SetRef();
			inp.SetRef();
			outp.SetRef();
			mnu.SetRef();
			img.SetRef();

			return;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected void Dispose( bool disposing )
		{
			return;
		}


		public event EventBkPict BkPict;
		public event EventChildFrameFile ChildFrameFile;
		public event EventChildFrameName ChildFrameName;
		public event EventClose Close;
		public event EventDocBase DocBase;
		public event EventFileTitle FileTitle;
		public event EventForm Form;
		public event EventInternalLink InternalLink;
		public event EventLink Link;
		public event EventLinkInfo LinkInfo;
		public event EventLinkUrl LinkUrl;
		public event EventPictId PictId;
		public event EventPicture Picture;
		public event EventSavePicture SavePicture;

		/// <summary>
		/// The handlers with ref parameters can replace the name they are given, and the Fire
		/// methods hand that new value back to their callers.
		/// </summary>
		public delegate void EventBkPict( Object Sender );
		public delegate void EventChildFrameFile( Object Sender, ref string name );
		public delegate void EventChildFrameName( Object Sender, string name );
		public delegate void EventClose( Object Sender, string FileName );
		public delegate void EventDocBase( Object Sender, string FileBase );
		public delegate void EventFileTitle( Object Sender, string title );
		public delegate void EventForm( Object Sender, int form );
		public delegate void EventInternalLink( Object Sender, string name );
		public delegate void EventLink( Object Sender, string url );
		public delegate void EventLinkInfo( Object Sender, string info );
		public delegate void EventLinkUrl( Object Sender, string url );
		public delegate void EventPictId( Object Sender, int pict );
		/// <summary>
		/// Picture is the only event that returns a value. With several handlers attached, a
		/// multicast delegate returns the result of the last one.
		/// </summary>
		public delegate int EventPicture( Object Sender, ref string PictFile );
		public delegate void EventSavePicture( Object Sender, ref string FileName );

		/// <summary>
		/// Each Fire method checks for handlers first. With no subscribers it does nothing instead
		/// of throwing.
		/// </summary>
		internal void FireBkPict()
		{
			if ( BkPict != null )
				 BkPict( this );
		}

		/// <summary>
		/// Because name is passed by ref, a handler can replace the child frame file name the
		/// caller goes on to use.
		/// </summary>
		internal void FireChildFrameFile( ref string name )
		{
			if ( ChildFrameFile != null )
				 ChildFrameFile( this, ref name );
		}

		internal void FireChildFrameName( string name )
		{
			if ( ChildFrameName != null )
				 ChildFrameName( this, name );
		}

		internal void FireClose( string FileName )
		{
			if ( Close != null )
				 Close( this, FileName );
		}

		internal void FireDocBase( string FileBase )
		{
			if ( DocBase != null )
				 DocBase( this, FileBase );
		}

		internal void FireFileTitle( string title )
		{
			if ( FileTitle != null )
				 FileTitle( this, title );
		}

		internal void FireForm( int form )
		{
			if ( Form != null )
				 Form( this, form );
		}

		internal void FireInternalLink( string name )
		{
			if ( InternalLink != null )
				 InternalLink( this, name );
		}

		internal void FireLink( string url )
		{
			if ( Link != null )
				 Link( this, url );
		}

		internal void FireLinkInfo( string info )
		{
			if ( LinkInfo != null )
				 LinkInfo( this, info );
		}

		internal void FireLinkUrl( string url )
		{
			if ( LinkUrl != null )
				 LinkUrl( this, url );
		}

		internal void FirePictId( int pict )
		{
			if ( PictId != null )
				 PictId( this, pict );
		}

		/// <summary>
		/// Returns 0 when nothing is subscribed. Callers therefore see 0 both when no handler
		/// exists and when a handler returns 0.
		/// </summary>
		internal int FirePicture( ref string PictFile )
		{
			if ( Picture != null )
				return Picture( this, ref PictFile );
			else
				return 0;
		}

		/// <summary>
		/// A handler may change FileName through the ref parameter, and the caller sees the changed
		/// name.
		/// </summary>
		internal void FireSavePicture( ref string FileName )
		{
			if ( SavePicture != null )
				 SavePicture( this, ref FileName );
		}


		/// <summary>
		/// Passes the frame set and flag straight to the misc part.
		/// </summary>
		public  bool FrameSetReadOnly( hc.ClsFrame FrameSet, bool ReadOnly )
		{
			return misc.FrameSetReadOnly( FrameSet, ReadOnly );
		}

		/// <summary>
		/// Creates a new text control that is not joined to any PDFSubMain. It is meant to be
		/// passed to a constructor.
		/// </summary>
		public  static SELVELOR.PDFTextControl HtnTern()
		{
			return new SELVELOR.PDFTextControl();
		}

		/// <summary>
		/// Add a selection item to the current select window
		/// </summary>
		/// <param name=""CtlId"> (int)control id</param>
		/// <param name=""text"> (string)text to display in select max of 256 characters</param>
		/// <param name=""value"> (string)form data returned for this item</param>
		/// <param name=""selected"> (boolean)true= item is selected(highlighted)</param>
		/// <param name=""insert"> (boolean)true= insert item at end of list</param>
		/// <returns> boolean = TRUE if set, FALSE otherwise.</returns>
		public  bool HtsAddSelectionItem( int CtlId, string text, string value, bool selected, bool insert )
		{
			// Passes the call straight to the edit part. Ranges and error results are decided
			// there.
			return edit.HtsAddSelectionItem( CtlId, text, value, selected, insert );
		}

		/// <summary>
		/// Clears and removes all the html controls and buffers from the main window.
		/// </summary>
		/// <returns> Boolean value</returns>
		public  bool HtsClearWindow()
		{
			// Passes the call to the init part, which owns the clearing of controls and buffers.
			return init.HtsClearWindow();
		}

		/// <summary>
		/// Closes an open md or rtf file
		/// </summary>
		/// <param name=""output"">(int)enum HtdOutput type of file to open</param>
		/// <param name=""OutFile"">(string)destination file to save</param>
		/// <returns>true if saved ok else return false</returns>
		public  bool HtsClose(int output, String OutFile, out String phBuf)
		{
			// phBuf is an out parameter, so it is always assigned when this call returns normally.
			return outp.HtsClose( output, OutFile, out phBuf );
		}

		/// <summary>
		/// process win32 wm_command message
		/// </summary>
		/// <param name=""CmdId"">(int)window command id</param>
		/// <returns></returns>
		/// <returns> Boolean value</returns>
		public  bool HtsCommand(int CmdId)
		{
			// Menu command ids are routed to the menu part.
			return mnu.HtsCommand( CmdId );
		}

		/// <summary>
		/// Disposes the control, then clears the reference so the disposed control is no longer
		/// reached through this object.
		/// </summary>
		public void TernDispose()
		{
			// After this runs, tern is null until some other code assigns it again.
			tern.Dispose();
			tern = null;
		}

		/// <summary>
		/// removes a selection item from the current select window
		/// </summary>
		/// <param name=""CtlId""> (int)control id</param>
		/// <returns> boolean on complete</returns>
		public bool HtsDelSelectionItem(int CtlId)
		{
			return edit.HtsDelSelectionItem( CtlId );
		}

		/// <summary>
		/// Edit or insert an html form command at the current point of cursor. Form command
		/// must be set before calling edit commands.
		/// </summary>
		/// <param name=""NewForm"">(boolean)true to insert new form, false edit the current form
		/// at the current position</param>
		/// <param name=""id"">(int)id of this form for document object or 0 to assign</param>
		/// <param name=""method"">(int)method Not used Set to 0</param>
		/// <param name=""action"">(string)storage If not set the value will contain the target
		/// program and parameters. If set it contains the program name only.</param>
		/// <param name=""ShowDialog"">(bool)True to display and use the edit form settings dialog.</param>
		/// <returns> the form id</returns>
		public int HtsEditFormId( bool NewForm, int id, int method, string action, bool ShowDialog )
		{
			// Passing 0 as id asks for an id to be assigned, as the summary states. The value
			// returned is the form id.
			return edit.HtsEditFormId( NewForm, id, method, action, ShowDialog );
		}

		/// <summary>
		/// Inserts a horizontal rule at the current cursor point.
		/// </summary>
		/// <param name=""width"">(int)width of rule in logical units; 0 to 1000</param>
		/// <param name=""thickness"">(int)thickness of rule</param>
		/// <param name=""align"">(int)rule alignment</param>
		/// <param name=""repaint"">(boolean)true to repaint immediately else false</param>
		/// <returns> (boolean)true if successful then update contents of lines and add
		/// the rule there. The value of contents should be a char with tag value 0x9f
		/// followed by TAG_RULE. Additionally, actually adding the rule to the line requires
		/// setting the line width to the width of the window and at the index set the
		/// WIDTH to 40 chars, Height to 1.2, aux to the rule struct pointer, the type
		/// to HTS_TAG_RULE and class name to htbrule.</returns>
		public  bool HtsEditRule(int width, int thickness, int align, bool repaint)
		{
			return edit.HtsEditRule( width, thickness, align, repaint );
		}

		/// <summary>
		/// Gets the active html window
		/// </summary>
		/// <returns> pdfSubMain</returns>
		public  PDFSubMain HtsGetActiveWnd()
		{
			return misc.HtsGetActiveWnd();
		}

		/// <summary>
		/// get the current default path of the active app
		/// </summary>
		/// <param name=""path"">(out string)path to the app</param>
		/// <returns> boolean on complete</returns>
		public  bool HtsGetCurPath(out string path)
		{
			return misc.HtsGetCurPath( out path );
		}

		/// <summary>
		/// returns the field data at the form and field index location. This call must be used
		/// until the last field returns 0 id.
		/// </summary>
		/// <param name=""FormNo"">(int)index into array (should be 0 to start)</param>
		/// <param name=""FieldNo"">(int)index into array (should be 0 to start</param>
		/// <param name=""name"">(out string)name of field</param>
		/// <param name=""IntData"">(out int)int data return</param>
		/// <param name=""TextData"">(out string)text data return</param>
		/// <returns> (int)type of data 0 = last = no more data, 1 = text, 2 = int</returns>
		public  int HtsGetFieldData(int FormNo, int FieldNo, out string name, out int IntData, out string TextData)
		{
			// Callers loop on this until the returned type is 0. The out values are meaningful
			// only when the type is not 0.
			return edit.HtsGetFieldData( FormNo, FieldNo, out name, out IntData, out TextData );
		}

		/// <summary>
		/// gets the current file name. Errors are usually returned as a null string
		/// </summary>
		/// <returns> (string)file name</returns>
		public  string HtsGetFileName( )
		{
			return misc.HtsGetFileName();
		}

		/// <summary>
		/// Gets the font size of the selection. Fontsize can be an absolute or relative font size.
		/// </summary>
		/// <param name=""relative"">(out bool)flag to indicate relative font size computed</param>
		/// <returns> (int)font size</returns>
		public  int HtsGetFontSize(out bool relative)
		{
			return edit.HtsGetFontSize( out relative );
		}

		/// <summary>
		/// gets a specific form instance parameters and other data
		/// </summary>
		/// <param name=""FormNo"">(int)form index into table to return</param>
		/// <param name=""action"">(string)name of the action</param>
		/// <param name=""method"">(string)method of action</param>
		/// <returns> (int) -1 = does not exist id = ok</returns>
		public  int HtsGetFormInfo(int FormNo, out string action, out string method)
		{
			// A return of -1 means the form index does not exist. In that case the out strings
			// should not be relied on.
			return edit.HtsGetFormInfo( FormNo, out action, out method );
		}

		/// <summary>
		/// return the current html window frame name
		/// </summary>
		/// <param name=""frame"">(out string)window name</param>
		/// <returns> boolean</returns>
		public  bool HtsGetFrameName(out string name)
		{
			return misc.HtsGetFrameName( out name );
		}

		/// <summary>
		/// Return the link information if the current cursor point is inside the link
		/// </summary>
		/// <param name=""LinkHref"">(out string)link href name</param>
		/// <param name=""LinkName"">(out string)link name</param>
		/// <returns> if link found true else link fields are undefined</returns>
		public  bool HtsGetLinkData(out string LinkHref, out string LinkName)
		{
			// The out values are undefined when this returns false, so read them only after a true
			// result.
			return edit.HtsGetLinkData( out LinkHref, out LinkName );
		}

		/// <summary>
		/// Similar to HtnGetLinkData except returns an additional link target fields.
		/// </summary>
		/// <param name=""LinkHref"">(out string)link href name</param>
		/// <param name=""LinkName"">(out string)link name</param>
		/// <param name=""LinkTarget"">(out string)link frame target</param>
		/// <returns> boolean, name, target</returns>
		public  bool HtsGetLinkDataEx(out string LinkHref, out string LinkName, out string LinkTarget)
		{
			return edit.HtsGetLinkDataEx( out LinkHref, out LinkName, out LinkTarget );
		}

		/// <summary>
		/// Gets the current paragraph info attributes.
		/// </summary>
		/// <param name=""HdrLevel"">(out int)hdrlevel ( 0 = non, H1 to H6)</param>
		/// <param name=""ListType"">(out int)listtype (HTS_LIST_NONE,HTS_LIST_ORDERED,
		/// HTS_LIST_UNORDERED, HTS_LIST_MENU_DIR, HTS_LIST_DEF)</param>
		/// <param name=""ListLevel"">(out int)listlevel (0-9)</param>
		/// <param name=""ParaAuxId"">(out int)paraauxid (HTML_INDEX_CENTER, HTML_INDEX_LEFT,
		/// HTML_INDEX_RIGHT, 0 = not aux</param>
		/// <param name=""MiscType"">(out int)misctype (MDPARA= md paragraph, DIVPARA = div paragraph,
		/// 0 = html para</param>
		/// <returns> (boolean)true if attributes found</returns>
		public  bool HtsGetParaAttrib(out int HdrLevel, out int ListType, out int ListLevel, out int ParaAuxId, out int MiscType)
		{
			return edit.HtsGetParaAttrib( out HdrLevel, out ListType, out ListLevel, out ParaAuxId, out MiscType );
		}

		/// <summary>
		/// Return tag data associated with this window if the handle_id matches a window tag assigned to it.
		/// Only data type HTS_TAG_USERDATA will be returned.
		/// </summary>
		/// <param name=""type"">(int)type of tage requested, only HTS_TAG_USERDATA supported</param>
		/// <param name=""id"">(int)user tag-id</param>
		/// <param name=""start"">(int)1st index on first call else zero to resume idle</param>
		/// <param name=""int1"">(int)intdata assigned to the tag</param>
		/// <param name=""int2"">(int)intdata2 assigned to the tag</param>
		/// <param name=""str1"">(string)string data assigned to the tag</param>
		/// <param name=""str2"">(string)string2 data assigned to the tag</param>
		/// <returns> (int)(-1) if not found else insert location in h1_buf</returns>
		public  int HtsGetTagData(
									int	type,		//type of tage requested, only HTS_TAG_USERDATA supported
									int	id,
									int start,		//1st index on first call else zero to resume search
									out int int1,	//intdata assigned to the tag
									out int int2,	//intdata2 assigned to the tag
									out String str1,	//string data assigned to the tag
									out String str2	//string2 data assigned to the tag
								  )
		{
			// start is the first index on the first call and zero on later calls, so a search
			// continues from where the previous call stopped.
			return misc.HtsGetTagData( type, id, start,
										out int1, out int2, out str1, out str2 );
		}

		/// <summary>
		/// return the current html frame anchor target
		/// </summary>
		/// <param name=""target"">(out string)target name</param>
		/// <returns> (boolean)true if buffer is valid, else false</returns>
		public  bool HtsGetTarget(out string target)
		{
			return misc.HtsGetTarget( out target );
		}

		/// <summary>
		/// Return an html window pointer using the window text buffer path and file name.
		/// </summary>
		/// <returns> return htn pointer if exists or null if not found</returns>
		public  PDFSubMain HtsGetTopWin()
		{
			// Returns null when no matching window is found.
			return init.HtsGetTopWin();
		}

		/// <summary>
		/// Gets user tag string previously set by the user using the HtsSetUserTag function.
		/// returns the character string associated with the tag on the current line, beginning
		/// at the insertion point. Example: ＜tag＞ string ＜/tag＞
		/// </summary>
		/// <param name=""id"">(int)identifier number for this tag instance</param>
		/// <param name=""str"">(out string) buffer to receive the string</param>
		/// <returns> bool true if string was returned, false if end of tag string else error</returns>
		public  bool HtsGetUserTag( int id, out string str )
		{
			return misc.HtsGetUserTag( id, out str );
		}

		public  int HtsGetUsfList()
		{
			return misc.HtsGetUsfList();
		}

		/// <summary>
		/// Add a button field to the current html window; not all parameters will be used
		/// </summary>
		/// <param name=""name"">(string)name of field</param>
		/// <param name=""type"">(int)type (enum HTS_TAG_BUTTON or HTS_TAG_CHECKBOX)</param>
		/// <param name=""IsChecked"">(boolean)state of checkbox (true = checked)</param>
		/// <param name=""value"">(string)return value</param>
		/// <param name=""repaint"">(boolean)true to repaint window</param>
		/// <returns> (int)the (Field) control id</returns>
		public  int HtsInsertButtonField(string name, int type, bool IsChecked, string value, bool repaint)
		{
			return edit.HtsInsertButtonField( name, type, IsChecked, value, repaint );
		}

		/// <summary>
		/// Insert a hyper-link at the current cursor point. NOTE: entire link must be inserted
		/// at this one point including the property ie. link must have text with it's tag
		/// or image with it's tag.
		/// </summary>
		/// <param name=""LinkText"">(string)link text or null if image link</param>
		/// <param name=""LinkPict"">(string)name of picture or null if text link</param>
		/// <param name=""LinkHref"">(string)link return value (url,json,etc)</param>
		/// <param name=""LinkName"">(string)name of this link instance reference</param>
		/// <param name=""IsMap"">(boolean)true if picture image map checked</param>
		/// <param name=""repaint"">(boolean)true if window repaint is desired</param>
		/// <returns> boolean true if link inserted</returns>
		public  bool HtsInsertLink(string LinkText, string LinkPict, string LinkHref, string LinkName, bool IsMap, bool repaint)
		{
			// The whole link, with its text or picture, has to be inserted in this one call. It
			// cannot be built up across several calls.
			return edit.HtsInsertLink( LinkText, LinkPict, LinkHref, LinkName, IsMap, repaint );
		}

		/// <summary>
		/// Insert an image picture at the current point. This command should not be used
		/// to alter an image link at the current cursor position.To modify a link, use
		/// either HtnInsertLink or HtnUpdateLink commands.
		/// </summary>
		/// <param name=""file"">(string)picture file name</param>
		/// <param name=""align"">(int)align202 (enum HTS_ALIGN)</param>
		/// <param name=""IsMap"">(boolean)enable/disable image map</param>
		/// <param name=""IsInput"">(boolean)insert buttom type</param>
		/// <param name=""repaint"">(boolean)true to repaint window now</param>
		/// <returns> (int) the control id number of the picture</returns>
		public  int HtsInsertPicture(string file, int align, bool IsMap, bool IsInput, bool repaint)
		{
			// Not for changing an existing image link. HtsInsertLink or HtsUpdateLink handle that
			// case.
			return edit.HtsInsertPicture( file, align, IsMap, IsInput, repaint );
		}

		/// <summary>
		/// inserts a single rule (hr) at the current cursor point
		/// </summary>
		/// <param name=""repaint"">(bool)true to repaint else false</param>
		/// <returns> (int) line index number of where it was inserted else error</returns>
		public bool HtsInsertRule(bool repaint)
		{
			return edit.HtsInsertRule( repaint );
		}

		/// <summary>
		/// Insert a list select box field with all the current selections made
		/// </summary>
		/// <param name=""name"">(string)name of this control</param>
		/// <param name=""MultSelect"">(boolean)true to use multiple select selections</param>
		/// <param name=""NumLines"">(int)number of select items to display</param>
		/// <param name=""repaint"">(boolean)true to repaint window</param>
		/// <returns> (int) the control id</returns>
		public  int HtsInsertSelectField(string name, bool MultSelect, int NumLines, bool repaint)
		{
			return edit.HtsInsertSelectField( name, MultSelect, NumLines, repaint );
		}

		/// <summary>
		/// Insert a text entry window at the current cursor point.
		/// </summary>
		/// <param name=""name"">(string)tag name of text field</param>
		/// <param name=""type"">(int)type (enum HTS_TAG_TEXTAREA, HTS_TAG_PASSWORD, or HTS_TAG_TEXT)
		/// </param>
		/// <param name=""NumCols"">(int)max number of display columns</param>
		/// <param name=""MaxCols"">(int)max number of characters that can be entered</param>
		/// <param name=""NumRows"">(int)rows for textarea else set to 0</param>
		/// <param name=""InitText"">(string)text to display (max of 256 chars)</param>
		/// <param name=""repaint"">(boolean)true to repaint window</param>
		/// <returns> (int)contol id of the edit field or negative number if error</returns>
		public  int HtsInsertTextField(string name, int type, int NumCols, int MaxCols, int NumRows, string InitText, bool repaint)
		{
			// A negative return means an error, so check the sign before using the value as a
			// control id.
			return edit.HtsInsertTextField( name, type, NumCols, MaxCols, NumRows, InitText, repaint );
		}

		/// <summary>
		/// get a url file from the internet. Url is any Internet valid protocol: Example: http:, file:, gopher:,
		/// ftp:, etc. OutFile is either null (no file cache) or the path and file name
		/// to cache (this will always be a tempfile.htm). If OutFile is not null the files
		/// will be cached until deleted by the user. GetFromCache determines wether insternet
		/// gets in to temp file or returns temp file. It will check the time stamp of
		/// url and get the netfile again if the cached netfile is older.
		/// </summary>
		/// <param name=""url"">(string) url path and file name to get</param>
		/// <param name=""OutFile"">(string) path/filename to save the file; null means store
		/// in a temp</param>
		/// <param name=""GetFromCache"">(boolean) true means only download existing internetfile</param>
		/// <returns> boolean</returns>
		public  bool HtsInternetGet(string url, string OutFile, bool GetFromCache)
		{
			// A null OutFile asks for temporary storage, as the parameter description states.
			return misc.HtsInternetGet( url, OutFile, GetFromCache );
		}

		/// <summary>
		/// return windows view mode flag
		/// </summary>
		/// <returns> TRUE = view mode - cannot edit else FALSE if edit mode</returns>
		public  bool HtsInViewMode()
		{
			return misc.HtsInViewMode();
		}

		/// <summary>
		/// returns true if internet path
		/// </summary>
		/// <param name=""path"">(string)path and file name to test</param>
		/// <returns> true if internet path else false</returns>
		public  bool HtsIsHttpFile(string path)
		{
			return misc.HtsIsHttpFile( path );
		}

		/// <summary>
		/// returns true if local file path
		/// </summary>
		/// <param name=""path"">(string)path and file name to test</param>
		/// <returns> true if local path else false</returns>
		public  bool HtsIsLocalFile(string path)
		{
			return misc.HtsIsLocalFile( path );
		}

		/// <summary>
		/// set menu item select flag
		/// </summary>
		/// <param name=""MenuId"">(int) window menu id</param>
		/// <returns> boolean true if set</returns>
		public  bool HtsMenuEnable(int MenuId)
		{
			return mnu.HtsMenuEnable( MenuId );
		}

		/// <summary>
		/// set menu item selected flag
		/// </summary>
		/// <param name=""MenuId"">(int)window menu id</param>
		/// <returns> boolean true if set</returns>
		public  bool HtsMenuSelect(int MenuId)
		{
			return mnu.HtsMenuSelect( MenuId );
		}

		/// <summary>
		/// Check if current doc needs saving
		/// </summary>
		/// <returns> (boolean) true if save is required</returns>
		public  bool HtsModified()
		{
			return misc.HtsModified();
		}

		/// <summary>
		/// clear mem and start a new md file; does not return until operation is complete
		/// </summary>
		/// <returns> boolean true on complete</returns>
		public  bool HtsNewFile()
		{
			return inp.HtsNewFile();
		}

		/// <summary>
		/// Display a open file dialog and open md with results
		/// </summary>
		/// <returns> (boolean) true if open file had result else false</returns>
		public  bool HtsOpenFile()
		{
			return inp.HtsOpenFile();
		}

		/// <summary>
		/// Sets the selected paragraph to normal, clearing any header or list attriutes.
		/// </summary>
		/// <param name=""repaint"">(boolean)true to repaint now</param>
		/// <returns> boolean</returns>
		public  bool HtsParaNormal(bool repaint)
		{
			return edit.HtsParaNormal( repaint );
		}

		/// <summary>
		/// set the cursor to a new line position
		/// </summary>
		/// <param name=""name"">(string)target name</param>
		/// <returns> boolean</returns>
		public  bool HtsPositionName(string name)
		{
			return edit.HtsPositionName( name );
		}

		/// <summary>
		/// read an rtf, md or html file to be opened
		/// </summary>
		/// <param name=""input"">(int)typR_INPUT_FILE, HTD_INPUT_BUFFER</param>
		/// <param name=""pInFile"">(string)source file to open if file mode</param>
		/// <param name=""HtmlData"">(string)pointer to the data if string mode</param>
		/// <param name=""dest"">(string)ranges from 1 to size of rtf text</param>
		/// <returns> boolean ok</returns>
		public  bool HtsRead(int input, String pInFile, String HtmlData, String dest)
		{
			// input chooses whether pInFile or HtmlData is read.
			return inp.HtsRead( input, pInFile, HtmlData, dest );
		}

		/// <summary>
		/// Opens an HTML string and an optional external html filepath
		/// </summary>
		/// <param name=""FromFile"">(boolean)true if opening an html from a file</param>
		/// <param name=""InFile"">(String)filepath starting with http: or file: estc.</param>
		/// <param name=""data"">(String)html data as a string</param>
		/// <param name=""key"">(string)character key if any, Unused at this time</param>
		/// <param name=""InFile"">(String)html data as a string</param>
		/// <returns> boolean</returns>
		public  bool HtsReadFromTer(Boolean FromFile, String InFile, String data, String key)
		{
			// key is taken but described as unused.
			return inp.HtsReadFromTer( FromFile, InFile, data, key );
		}

		/// <summary>
		/// redraws the entire contents of the current window
		/// </summary>
		/// <returns> boolean</returns>
		public  bool HtsReformat()
		{
			return edit.HtsReformat();
		}

		/// <summary>
		/// converts the current windows owned RTF text to HTML file
		/// </summary>
		/// <param name=""BasePictFile"">(string)base name to add to picture written to disk.
		/// If null the default filename prefix is used, which by default is HTS_.</param>
		/// <returns> (boolean)true if main text, headers and footers are converted
		/// ok</returns>
		public  bool HtsRtfToHtml(String BasePictFile)
		{
			// A null BasePictFile falls back to the default picture prefix.
			return edit.HtsRtfToHtml( BasePictFile );
		}

		/// <summary>
		/// converts the current windows owned RTF text to HTML file
		/// </summary>
		/// <param name=""BasePictFile"">(string)base name of output file to write, which will
		/// be attached to all the key words to ensure unique filenames. html text, rtf,
		/// bmp, and gif are all filename extensions added to this base name string. If
		/// null the default filename prefix string is added, which by default is 'htn_'.</param>
		/// <param name=""flags"">(int)converion flags, HTD_RTF_.. etc.</param>
		/// <returns> boolean</returns>
		public  bool HtsRtfToHtmlEx(String BasePictFile, int flags)
		{
			return edit.HtsRtfToHtmlEx( BasePictFile, flags );
		}

		/// <summary>
		/// save the current md to a file
		/// </summary>
		/// <param name=""output"">(int)HTS_OUTPUT_FILE=save hts/md file else or write HTML true</param>
		/// <param name=""OutFile"">(string)file name to write</param>
		/// <param name=""HtmlText"">(out string)if output is string return parameter or null if output is file</param>
		/// <returns> (boolean)true if saved ok else return false</returns>
		public  bool HtsSave(int output, String OutFile, out String HtmlText)
		{
			// HtmlText is always assigned as an out parameter. The summary says it is null when
			// output goes to a file.
			return outp.HtsSave( output, OutFile, out HtmlText );
		}

		/// <summary>
		/// Saves an HTML string and an optional external html filepath
		/// </summary>
		/// <param name=""ToFile"">(boolean)true if opening an html from a file</param>
		/// <param name=""OutFile"">(String)filepath starting with http: or file: else null</param>
		/// <param name=""buf"">(string)html data as a string</param>
		/// <param name=""key"">(string)character key if any;unused at this time</param>
		/// <returns> boolean</returns>
		public  bool HtsSaveFromTer(Boolean ToFile, String OutFile, out String buf, String key)
		{
			// buf is an out parameter, so it is set even when writing to a file.
			return outp.HtsSaveFromTer( ToFile, OutFile, out buf, key );
		}

		/// <summary>
		/// select an html window; if passed win is null skip and use path input
		/// </summary>
		/// <param name=""win"">(HTWIN)pointer to window or null if using input path param</param>
		/// <returns> (boolean)true if set</returns>
		public bool HtsSetActiveWnd( PDFSubMain htn )
		{
			// Makes the given window the active one through the misc part.
			return misc.HtsSetActiveWnd( htn );
		}

		/// <summary>
		/// convenient method to set the default global web browser background color by
		/// the app
		/// </summary>
		/// <param name=""color"">(int) background color</param>
		/// <returns> boolean</returns>
		public static bool HtsSetBkColor(Color color)
		{
			// Static, so the colour is global and not tied to one window instance.
			return CMisc.HtsSetBkColor( color );
		}


		/// <summary>
		/// set the window background picture
		/// </summary>
		/// <param name=""PictFile"">(string)fully qualified and drive letter included path
		/// to background image.</param>
		/// <returns> boolean if picture was loaded.</returns>
		public  bool HtsSetBkPict(String PictFile)
		{
			return edit.HtsSetBkPict( PictFile );
		}

		/// <summary>
		/// Set the current html window target anchor name to use if a target anchor is
		/// not set by the tags.
		/// </summary>
		/// <param name=""target"">(string)default target anchor</param>
		/// <returns> (boolean)true if no error</returns>
		public  bool HtsSetDefaultTarget(string target)
		{
			return misc.HtsSetDefaultTarget( target );
		}

		/// <summary>
		/// Set Html document title.
		/// </summary>
		/// <param name=""title"">(string) html title to set. Title is added to the title tag</param>
		/// <returns> boolean true.</returns>
		public  bool HtsSetDocTitle(string title)
		{
			return misc.HtsSetDocTitle( title );
		}

		/// <summary>
		/// set the current download path for internet urls
		/// </summary>
		/// <param name=""path"">(string)path to default download directory</param>
		/// <returns> boolean</returns>
		public  bool HtsSetDownloadDir(string path)
		{
			return misc.HtsSetDownloadDir( path );
		}

		/// <summary>
		/// sets or resets misc HTS window flags to control top level window operation
		/// </summary>
		/// <param name=""set"">(boolean)true to set flags else reset flags</param>
		/// <param name=""flags"">(int)flags</param>
		/// <returns> current flag settings</returns>
		public  int HtsSetFlags(bool set, int flags)
		{
			// Returns the flag settings that result from this change, not a success flag.
			return misc.HtsSetFlags( set, flags );
		}

		/// <summary>
		/// set misc window flags
		/// </summary>
		/// <param name=""set"">(boolean)true to set flags else false</param>
		/// <param name=""flags"">(int)flags</param>
		/// <returns> boolean</returns>
		public  int HtsSetFlags2(bool set, int flags)
		{
			return misc.HtsSetFlags2( set, flags );
		}

		/// <summary>
		/// Create and set/reset an html font
		/// </summary>
		/// <param name=""font"">(int)font name index or HTD_USER_FONT to create a new font</param>
		/// <param name=""typeface"">(string)null or a new typename to use</param>
		/// <param name=""PointSize"">(int)Pointsize in points or -1 for no change</param>
		/// <param name=""style"">(int)(if >0) font style enum FontStyle</param>
		/// <param name=""TextColor"">(Color)text color to set for this font or ref Color.Empty for no change</param>
		/// <param name=""TextBkColor"">(Color)text background color to set for this font or ref Color.Empty for
		/// no change</param>
		/// <param name=""repaint"">(boolean)true to repaint the window immediately</param>
		/// <returns> (boolean)true if set</returns>
		public  bool HtsSetFont(int font, string typeface, int PointSize, int style, Color TextColor, Color TextBkColor, bool repaint)
		{
			// Color.Empty for a colour, or -1 for PointSize, leaves that setting unchanged.
			return misc.HtsSetFont( font, typeface, PointSize, style, TextColor, TextBkColor, repaint );
		}

		/// <summary>
		/// set font through a dialog box selection
		/// </summary>
		/// <param name=""font"">(int)font name index or HTD_USER_FONT to create a new font</param>
		/// <returns> boolean</returns>
		public  Boolean HtsSetFontDlg(int font)
		{
			return misc.HtsSetFontDlg( font );
		}

		/// <summary>
		/// Set the font size of the selection. Fontsize can be an absolute or relative
		/// font size.
		/// </summary>
		/// <param name=""size"">(int)font value; absolute font size modulo 100 or relative font
		/// size</param>
		/// <param name=""relative"">(boolean)false is absolute size. true is relative font size.</param>
		/// <param name=""repaint"">(boolean)true : repaints display else false</param>
		/// <returns> (boolean) true = set else error</returns>
		public  bool HtsSetFontSize(int size, bool relative, bool repaint)
		{
			// Whether size is read as absolute or relative depends on the relative flag.
			return edit.HtsSetFontSize( size, relative, repaint );
		}

		/// <summary>
		/// Set the system font sizes for the six headers
		/// </summary>
		/// <param name=""size1"">(int)size 1 (largest)</param>
		/// <param name=""size2"">(int)size 2</param>
		/// <param name=""size3"">(int)size 3</param>
		/// <param name=""size4"">(int)size 4</param>
		/// <param name=""size5"">(int)size 5</param>
		/// <param name=""size6"">(int)size 6</param>
		/// <param name=""size7"">(int)size 7</param>
		/// <returns> boolean</returns>
		public static bool HtsSetFontSizeTbl(int size1, int size2, int size3, int size4, int size5, int size6, int size7)
		{
			// Static, so the size table is shared by every window. It takes seven sizes even
			// though the summary speaks of six headers.
			return CEdit.HtsSetFontSizeTbl( size1, size2, size3, size4, size5, size6, size7 );
		}

		/// <summary>
		/// Set the start of form defintion area
		/// </summary>
		/// <param name=""IsForm"">(boolean)true if html form else false to clear</param>
		/// <param name=""repaint"">(boolean)true if to repaint</param>
		/// <returns> boolean</returns>
		public bool HtsSetForm(bool IsForm, bool repaint)
		{
			return edit.HtsSetForm( IsForm, repaint );
		}

		/// <summary>
		/// Set or reset the text form id attribute
		/// </summary>
		/// <param name=""FormId"">(int)form id to set; or zero to clear</param>
		/// <returns> boolean </returns>
		public  bool HtsSetFormId(int FormId)
		{
			// Zero clears the form id instead of setting one.
			return edit.HtsSetFormId( FormId );
		}

		/// <summary>
		/// Set the current html window frame name
		/// </summary>
		/// <param name=""frame"">(string)frame name</param>
		/// <returns> boolean</returns>
		public  bool HtsSetFrameName(string name)
		{
			return misc.HtsSetFrameName( name );
		}

		/// <summary>
		/// Set the current paragraph header top level size
		/// </summary>
		/// <param name=""HdrLevel"">(int)header top level. 0=P, 1=H1, 2=H2,.. 6=H6, 7=TITLE,
		/// enum HTS_HDR_..</param>
		/// <param name=""repaint"">(boolean)true to repaint window now</param>
		/// <returns> (boolean)true if set</returns>
		public  bool HtsSetHeader(int HdrLevel, bool repaint)
		{
			// HdrLevel runs from 0 for a plain paragraph, through 1 to 6 for H1 to H6, to 7 for
			// the title.
			return edit.HtsSetHeader( HdrLevel, repaint );
		}

		/// <summary>
		/// Set the default Href hyper link text color
		/// </summary>
		/// <param name=""style"">(int)html link display style  0= not underlined, 1=underlined</param>
		/// <param name=""TextColor"">(int)hyper link text</param>
		/// <returns> (boolean)true if set</returns>
		public  bool HtsSetLinkInfo(int style, Color TextColor)
		{
			return misc.HtsSetLinkInfo( style, TextColor );
		}

		/// <summary>
		/// (Windows only)set Link colors through a dialog box selection
		/// </summary>
		/// <returns></returns>
		/// <returns> boolean</returns>
		public  Boolean HtsSetLinkInfoDlg()
		{
			return misc.HtsSetLinkInfoDlg();
		}

		/// <summary>
		/// Sets the start of list definition area.
		/// </summary>
		/// <param name=""ListType"">(int)list type; HTS_LIST_.. enum</param>
		/// <param name=""ListLevel"">(int)nested list level</param>
		/// <param name=""DtDd"">(int)HTS_DDTD_.. enum; used to define definition list entries</param>
		/// <param name=""repaint"">(boolean)true to repaint window now</param>
		/// <returns> boolean</returns>
		public  bool HtsSetList(int ListType, int ListLevel, int DtDd, bool repaint)
		{
			return edit.HtsSetList( ListType, ListLevel, DtDd, repaint );
		}

		/// <summary>
		/// Sets numbered list definition area.
		/// </summary>
		/// <param name=""ListType"">(int)list type; HTS_LIST_.. enum</param>
		/// <param name=""ListLevel"">(int)nested list level</param>
		/// <param name=""DtDd"">(int)HTS_DDTD_.. enum</param>
		/// <param name=""nbr"">(int)number for start of list</param>
		/// <param name=""repaint"">(boolean)true to repaint window now</param>
		/// <returns> boolean</returns>
		public  bool HtsSetListEx(int ListType, int ListLevel, int DtDd, int nbr, bool repaint)
		{
			// Same as HtsSetList, with nbr giving the number the list starts at.
			return edit.HtsSetListEx( ListType, ListLevel, DtDd, nbr, repaint );
		}

		/// <summary>
		/// misc paragraph type (e.g., html, md, div)
		/// </summary>
		/// <param name=""type"">(int) misc paragraph type; HTS_MISCPARA_.. enum</param>
		/// <param name=""repaint"">(boolean)true to repaint window now</param>
		/// <returns> boolean</returns>
		public  bool HtsSetMiscParaType(int type, bool repaint)
		{
			return edit.HtsSetMiscParaType( type, repaint );
		}

		/// <summary>
		/// Set the current html background window color
		/// </summary>
		/// <param name=""color"">(int) background color</param>
		/// <param name=""set"">(bool)true to set, false to clear</param>
		/// <returns> boolean</returns>
		public  bool HtsSetNewBkColor(Color color, bool set)
		{
			// The set flag chooses between applying the colour and clearing it.
			return edit.HtsSetNewBkColor( color, set );
		}

		/// <summary>
		/// set the current html default text color
		/// </summary>
		/// <param name=""color"">(int) text color</param>
		/// <returns> boolean</returns>
		public  bool HtsSetNewTextColor(Color color)
		{
			return edit.HtsSetNewTextColor( color );
		}

		/// <summary>
		/// set spacing before or after paragraph for Html and Md paragraphs
		/// </summary>
		/// <param name=""space"">(boolean)true to add space else false</param>
		/// <param name=""repaint"">(boolean)true to repaint window now</param>
		/// <returns> boolean</returns>
		public  bool HtsSetParaSpace(bool space, bool repaint)
		{
			return edit.HtsSetParaSpace( space, repaint );
		}

		/// <summary>
		/// Set the picture file name for use by HtsInsertPicture
		/// </summary>
		/// <param name=""name"">(string) base file name to use. For a complete path and file name
		/// set name to FullPath + FileName</param>
		/// <returns> (boolean)true if set</returns>
		public  bool HtsSetPictFileBase(string name)
		{
			return edit.HtsSetPictFileBase( name );
		}
	
		/// <summary>
		/// set an image picture id from the external image list
		/// </summary>
		/// <param name=""pict"">(int)picture id</param>
		/// <param name=""PictType"">(int)picture format (HTS_GIF or HTS_BMP)</param>
		/// <param name=""PictFile"">(string) path and file name of picture in PictType
		/// format</param>
		/// <returns> bool</returns>
		public  bool HtsSetPicture(int pict, int PictType, string PictFile)
		{
			return inp.HtsSetPicture( pict, PictType, PictFile );
		}
		

		/// <summary>
		/// Set the html editor view mode. If true no changes can be made to the window
		/// contents or user interaction allowed.
		/// </summary>
		/// <param name=""ReadOnly"">(boolean)true if window is to remain view mode else false
		/// for edit mode</param>
		/// <returns> return prior settings</returns>
		public  bool HtsSetReadOnly(bool ReadOnly)
		{
			// Returns the previous setting, so a caller can save it and restore it later.
			return misc.HtsSetReadOnly( ReadOnly );
		}

		/// <summary>
		/// Set table attributes for the current Html table
		/// </summary>
		/// <param name=""width"">(int)tale width; 0 to 1000</param>
		/// <param name=""repaint"">(boolean)true if repaint now</param>
		/// <returns> boolean</returns>
		public  bool HtsSetTableWidth(int width, bool repaint)
		{
			return edit.HtsSetTableWidth( width, repaint );
		}

		/// <summary>
		/// set the current html frame anchor target
		/// </summary>
		/// <param name=""target"">(string) frame name to target</param>
		/// <returns> (boolean)true if buffer is valid, else false</returns>
		public  bool HtsSetTarget(string target)
		{
			return misc.HtsSetTarget( target );
		}

		/// <summary>
		/// Sets user tag with an identifer number for a character string to be inserted
		/// at the current insertion point when Writing an Md, Html or Rtf file with write
		/// commands. Html tags placed in string must be preceeded by Ctrl-Esc= char byte
		/// 0x1b. Example HtsSetUserTag(255,"＜hr＞"); When the Write function is called and
		/// writing the current modifcation of the file, the tag value 255 will be expanded
		/// at the point of insertion to "＜hr＞" which is place a horizontal rule at the point.
		/// </summary>
		/// <param name=""id"">(int identifier number for this tag instance</param>
		/// <param name=""str"">(string) buffer to insert into the text stream from the tag</param>
		/// <returns> boolean</returns>
		public bool HtsSetUserTag(int id, string str)
		{
			// Html tags inside str must be preceded by the 0x1b byte, as the summary describes,
			// for them to be expanded when writing.
			return misc.HtsSetUserTag( id, str );
		}

		/// <summary>
		/// Update an Href hyper-link
		/// </summary>
		/// <param name=""LinkHref"">(string)return value</param>
		/// <param name=""LinkName"">(string)name of link</param>
		/// <param name=""repaint"">(booean)true to repaint</param>
		/// <returns> boolean</returns>
		public  bool HtsUpdateLink(string LinkHref, string LinkName, bool repaint)
		{
			return edit.HtsUpdateLink( LinkHref, LinkName, repaint );
		}

		/// <summary>
		/// Update an Href hyper-link
		/// </summary>
		/// <param name=""LinkHref"">(string)link return value</param>
		/// <param name=""LinkName"">(string)name of this link</param>
		/// <param name=""LinkTarget"">(string)target anchor of this link</param>
		/// <param name=""repaint"">(boolean)true to repaint</param>
		/// <returns> boolean</returns>
		public  bool HtsUpdateLinkEx(string LinkHref, string LinkName, string LinkTarget, bool repaint)
		{
			return edit.HtsUpdateLinkEx( LinkHref, LinkName, LinkTarget, repaint );
		}

		/// <summary>
		/// Save the RTF data to a file
		/// </summary>
		/// <param name=""output"">(int)HTS_OUTPUT_FILE (save an html file)</param>
		/// <param name=""OutFile"">(string)file to save</param>
		/// <param name=""HtmlText"">(work)if ouput is to a buffer</param>
		/// <param name=""WriteSelection"">(boolean)if true write only the current region
		/// else write entire doc.</param>
		/// <returns> boolean</returns>
		public  bool HtsWrite(int output, String OutFile, out String HtmlText, bool WriteSelection)
		{
			// HtmlText is assigned as an out parameter whichever output mode is used.
			return outp.HtsWrite( output, OutFile, out HtmlText, WriteSelection );
		}

		/// <summary>
		/// Debugging printout function.
		/// </summary>
		/// <param name=""msg""></param>
		/// <returns> none</returns>
		public bool OurPrintf( params Object[] msg )
		{
			// Forwards the arguments as they are to the misc part.
			return misc.OurPrintf( msg );
		}

		/// <summary>
		/// Debugging printout function
		/// </summary>
		/// <param name=""msg""></param>
		/// <returns></returns>
		public static bool StcPrintf( params Object[] msg )
		{
			return CMisc.StcPrintf( msg );
		}

		/// <summary>
		/// Reads and writes DefBasePictFile directly. A null value is stored as it is, unlike
		/// ProjectFolder.
		/// </summary>
		[System.ComponentModel.Category("Operating Mode")]
		[System.ComponentModel.Description("Prefix string to add to the SRC tag file name.")]
		public string PictureNamePrefix
		{
			get
			{
				return DefBasePictFile;
			}
			set
			{
				DefBasePictFile = value;
			}
		}

		/// <summary>
		/// Wraps ProjectDir for the designer property grid.
		/// </summary>
		[System.ComponentModel.Category("Operating Mode")]
		[System.ComponentModel.Description("Projet Folder Name, Example c:\\inetpub\\wwwroot\\MyProject.")]
		public string ProjectFolder
		{
			get
			{
				return ProjectDir;
			}
			set
			{
				ProjectDir = value;
				// Null is turned into an empty string, so reading ProjectDir after a set never
				// gives null.
				if ( ProjectDir == null )
					ProjectDir = "";
			}
		}

		/// <summary>
		/// Stores the value with no null check, so SrcTagDir can be null if a caller sets it to
		/// null.
		/// </summary>
		[System.ComponentModel.Category("Operating Mode")]
		[System.ComponentModel.Description("Folder name to add to the SRC tag file name.")]
		public string SrcTagFolder
		{
			get
			{
				return SrcTagDir;
			}
			set
			{
				SrcTagDir = value;
			}
		}
	}
} //end namespace htmlpdf
