/*
 * Builds the editor's WinForms main menu and connects it to editing commands. Each clickable item
 * is an OurMenuItem tagged with a command id. A click goes through MenuClick to HtsCommand, which
 * dispatches that id either to e or to tern. Only top-level menus get a Popup handler. When one
 * opens, MenuPopup walks its items, recursing into submenus, and sets each leaf's Enabled and
 * Checked state from HtsMenuEnable and HtsMenuSelect. Command id 0 marks an item with no action,
 * and separators are recognised only by their "-" text, so the helpers here must be used for the
 * handlers to work.
 */
using System;
using System.Windows.Forms;
using SELVELOR;

namespace htmlpdf
{
  // Used for menu subject to enable/ unable and checked 
  internal class CMnu : COp
  {
    /// <summary>
    /// Passes the PDFSubMain on to the COp base constructor; this class declares no fields of its
    /// own.
    /// </summary>
    internal CMnu(PDFSubMain Htn) : base (Htn) {}
    
    /// <summary>
    /// Creates a leaf item with its command id, wired to MenuClick, with the shortcut text hidden.
    /// If parent is null, the item is built but attached nowhere, and since nothing is returned it
    /// is dropped.
    /// </summary>
    internal void AddMenuItem(MenuItem parent, string text, int CmdId) 
    {
      OurMenuItem item = new OurMenuItem();
      item.Text = text;
      // MenuClick reads CmdId back from the sender, so an item whose CmdId stays 0 does nothing
      // when clicked.
      item.Click += new System.EventHandler(this.MenuClick);
      item.CmdId = CmdId;
      item.ShowShortcut = false;
        
      if (parent != null)
      {
        parent.MenuItems.Add(item);
      }
      return;
    }

    /// <summary>
    /// Context-menu variant that can also show a keyboard shortcut. A shortcut of 0 (Shortcut.None)
    /// leaves the item's default shortcut unchanged.
    /// </summary>
    internal void AddMenuItem(ContextMenu parent, string text, int CmdId, bool ShowShortcut, Shortcut shortcut) 
    {
      OurMenuItem item = new OurMenuItem();
      item.Text = text;
      item.Click += new System.EventHandler(this.MenuClick);
      item.CmdId = CmdId;
      item.ShowShortcut = ShowShortcut;
      if (shortcut!=0)
      {
	item.Shortcut = shortcut;
      }
      if (parent != null)
      {
        parent.MenuItems.Add(item);
      }
      return;
    }

    /// <summary>
    /// A "-" caption is the WinForms convention for a separator line. MenuPopup skips items with
    /// this text, which is why a plain MenuItem rather than an OurMenuItem is enough here.
    /// </summary>
    internal void AddSeparator(ContextMenu parent) 
    {
      MenuItem item = new MenuItem("-");

      if (parent != null)
      {
        parent.MenuItems.Add(item);
      }
      return;
    }

    internal void AddSeparator(MenuItem parent) 
    {
      MenuItem item = new MenuItem("-");
      if (parent != null)
      {
        parent.MenuItems.Add(item);
      }
      return;
    }

    /// <summary>
    /// Creates a nested submenu with CmdId 0, so MenuClick ignores it. It gets no Popup handler of
    /// its own; its children are refreshed because MenuPopup recurses into any item that has
    /// children. The item is returned so the caller can fill it.
    /// </summary>
    internal OurMenuItem AddSubMenu(MenuItem parent, string text) 
    {
      OurMenuItem item = new OurMenuItem();

      item.Text = text;
      item.CmdId = 0;
      
      if (parent != null)
      {
        parent.MenuItems.Add(item);
      }
      return item;
    }
    
    /// <summary>
    /// Top-level menus are the only items wired to MenuPopup, so opening one refreshes the enabled
    /// and checked state of everything beneath it. Unlike the other helpers, parent is not checked
    /// for null here.
    /// </summary>
    internal OurMenuItem AddTopMenu(MainMenu parent, String text) 
    {	
      OurMenuItem item = new OurMenuItem();
      item.Popup += new System.EventHandler(this.MenuPopup);
      item.Text = text;
      
      parent.MenuItems.Add(item);
      return item;
    }
    
    /// <summary>
    /// Adds a clickable entry directly on the menu bar, routed through MenuClick like other items
    /// but with no Popup refresh.
    /// </summary>
    internal OurMenuItem AddTopMenuItem(MainMenu parent, string text, int CmdId)
    {
      OurMenuItem item = new OurMenuItem();
      item.Click += new System.EventHandler(this.MenuClick);

      item.Text = text;
      item.CmdId = CmdId;
      parent.MenuItems.Add(item);
      return item;
    }
    
    /// <summary>
    /// Builds the full menu bar. The order of the AddTopMenu calls sets the left-to-right order of
    /// the menus, and the order of the AddMenuItem calls sets the order within each menu. Each
    /// item's command id is what HtsCommand, HtsMenuEnable and HtsMenuSelect later switch on.
    /// </summary>
    public MainMenu BuildMenu()
    {
      MainMenu OurMenu = new MainMenu();
      
      // File menu

      OurMenuItem fileMenu = (OurMenuItem)AddTopMenu(OurMenu, "&File");
      
      AddMenuItem(fileMenu, "&New...", HTM_NEW);
      AddMenuItem(fileMenu, "&Open...", HTM_OPEN);
      AddMenuItem(fileMenu, "&Save", HTM_SAVE);
      AddMenuItem(fileMenu, "&Save &As", HTM_SAVE_AS);
      AddSeparator(fileMenu);

      AddMenuItem(fileMenu, "&Print...", HTM_PRINT);
      AddMenuItem(fileMenu, "Printer Setup...", HTM_PRINT_OPTIONS);
      AddMenuItem(fileMenu, "Printer Pre&view", HTM_PRINT_PREVIEW);
      AddSeparator(fileMenu);

      AddMenuItem(fileMenu, "E&xit", HTM_EXIT);

      // Edit menu
      OurMenuItem editMenu = (OurMenuItem)AddTopMenu(OurMenu, "&Edit");

      AddMenuItem(editMenu, "&Cut", HTM_CUT);
      AddMenuItem(editMenu, "Copy", HTM_COPY);
      AddSeparator(editMenu);

      AddMenuItem(editMenu, "&Edit Link...", HTM_EDIT_LINK);
      AddSeparator(editMenu);
      AddMenuItem(editMenu, "&Form Table...", HTM_EDIT_FORM_ID);
      AddMenuItem(editMenu, "&Set Form Id...", HTM_SET_FORM_ID);
      AddSeparator(editMenu);
      AddMenuItem(editMenu, "&Horizontal Rule...", HTM_EDIT_RULE);
      AddSeparator(editMenu);
      AddMenuItem(editMenu, "&Add Selection Item...", HTM_ADD_SELECT_ITEM);
      AddMenuItem(editMenu, "&Delete Selection Item", HTM_DEL_SELECT_ITEM);

      OurMenuItem viewMenu = (OurMenuItem)AddTopMenu(OurMenu, "&View");

      AddMenuItem(viewMenu, "&Viewer", HTM_VIEWER);
      AddMenuItem(viewMenu, "&Editor", HTM_EDITOR);
      AddSeparator(viewMenu);
      
      AddMenuItem(viewMenu, "&Fonts...", HTM_FONTS);
      AddMenuItem(viewMenu, "&Link...", HTM_LINK);
      AddSeparator(viewMenu);
      //updated during pop up
      AddMenuItem(viewMenu, "&Paragraph &Marker", HTM_SHOW_PARA_MARK);
      AddMenuItem(viewMenu, "&Hidden Text", HTM_SHOW_HIDDEN);
      AddSeparator(viewMenu);
      AddMenuItem(viewMenu, "&Reformat", HTM_REFORMAT);
      
      // Insert Object
      OurMenuItem objectMenu = (OurMenuItem)AddTopMenu(OurMenu, "&Insert");
      
      AddMenuItem(objectMenu, "&Picture...", HTM_INSERT_PICT);
      AddMenuItem(objectMenu, "&Link...", HTM_INSERT_LINK);
      AddSeparator(objectMenu);
      AddMenuItem(objectMenu, "&Horizontal Rule", HTM_INSERT_RULE);
      AddSeparator(objectMenu);
      AddMenuItem(objectMenu, "&Text Field...", HTM_INSERT_TEXT_FIELD);
      AddMenuItem(objectMenu, "&Button Field...", HTM_INSERT_BUTTON_FIELD);
      AddMenuItem(objectMenu, "&Image Field...", HTM_INSERT_IMAGE_FIELD);
      AddMenuItem(objectMenu, "&Selection Field...", HTM_INSERT_SELECT_FIELD);
      
      // Style menu
      OurMenuItem styleMenu = (OurMenuItem)AddTopMenu(OurMenu, "&Style");
      
      AddMenuItem(styleMenu, "&Normal Style", HTM_CHAR_NORMAL);
      AddMenuItem(styleMenu, "&Bold", HTM_BOLD);
      AddMenuItem(styleMenu, "&Italic", HTM_ITALIC);
      AddMenuItem(styleMenu, "&Underline", HTM_ULINE);
      AddMenuItem(styleMenu, "Su&perscript", HTM_SUPSCR);
      AddMenuItem(styleMenu, "Su&bscript", HTM_SUBSCR);
      AddMenuItem(styleMenu, "&Strike", HTM_STRIKE);
      AddSeparator(styleMenu);

      AddMenuItem(styleMenu, "Font &Color...", HTM_FONT_COLOR);
      AddMenuItem(styleMenu, "Font Si&ze...", HTM_FONT_SIZE);
      
      // Paragraph menu
      OurMenuItem paraMenu = (OurMenuItem)AddTopMenu(OurMenu, "&Paragraph");
      
      AddMenuItem(paraMenu, "&Normal", HTM_PARA_NORMAL);
      AddSeparator(paraMenu);
      
      // Align, Header and List are nested submenus; their items are refreshed through MenuPopup's
      // recursion when the Paragraph menu opens.
      OurMenuItem alignM = (OurMenuItem)AddSubMenu(paraMenu, "&Align");

      AddMenuItem(alignM, "Left", HTM_LEFT);
      AddMenuItem(alignM, "Right", HTM_RIGHT);
      AddMenuItem(alignM, "Center", HTM_CENTER);
      AddMenuItem(alignM, "Justify", HTM_JUSTIFY);

      OurMenuItem headingM = (OurMenuItem)AddSubMenu(paraMenu, "&Header");
      
      AddMenuItem(headingM, "Header 1", HTM_HDR1);
      AddMenuItem(headingM, "Header 2", HTM_HDR2);
      AddMenuItem(headingM, "Header 3", HTM_HDR3);
      AddMenuItem(headingM, "Header 4", HTM_HDR4);
      AddMenuItem(headingM, "Header 5", HTM_HDR5);
      AddMenuItem(headingM, "Header 6", HTM_HDR6);
      AddMenuItem(headingM, "Header 7", HTM_HDR7);
      
      OurMenuItem listM = (OurMenuItem)AddSubMenu(paraMenu, "&List");
      
      AddMenuItem(listM, "Bulleted List", HTM_LIST_UL);
      AddMenuItem(listM, "Numbered List", HTM_LIST_OL);
      AddMenuItem(listM, "Definition Tern", HTM_LIST_DT);
      AddMenuItem(listM, "Definition Description", HTM_LIST_DD);
      AddSeparator(listM);
      
      AddMenuItem(listM, "Level 1", HTM_LIST_LVL1);
      AddMenuItem(listM, "Level 2", HTM_LIST_LVL2);
      AddMenuItem(listM, "Level 3", HTM_LIST_LVL3);
      AddMenuItem(listM, "Level 4", HTM_LIST_LVL4);
      AddMenuItem(listM, "Level 5", HTM_LIST_LVL5);
      AddMenuItem(listM, "Level 5", HTM_LIST_LVL6);
      AddMenuItem(listM, "Level 7", HTM_LIST_LVL7);
      AddSeparator(listM);
      
      AddMenuItem(listM, "Begin List Item", HTM_NEW_LIST_ITEM);
      
      AddSeparator(paraMenu);
      
      AddMenuItem(paraMenu, "Preformatted", HTM_PRE);
      AddMenuItem(paraMenu, "Para Space", HTM_PARA_SPACE);
      AddSeparator(paraMenu);
      
      AddMenuItem(paraMenu, "Form", HTM_PARA_FORM);
      
      // Table menu
      OurMenuItem tableMenu = (OurMenuItem)AddTopMenu(OurMenu, "&Table");
      // Other is added to the bar right after Table, so it appears to the right of Table even
      // though Table's items are added afterwards.
      OurMenuItem otherMenu = (OurMenuItem)AddTopMenu(OurMenu, "&Other");
      
      AddMenuItem(tableMenu, "Create Table", HTM_TBL_CREATE);
      AddSeparator(tableMenu);
      
      AddMenuItem(tableMenu, "Insert Row", HTM_TBL_INSERT_ROW);
      AddMenuItem(tableMenu, "Append Row", HTM_TBL_APPEND_ROW);
      AddMenuItem(tableMenu, "Insert Column", HTM_TBL_INSERT_COL);
      AddMenuItem(tableMenu, "Append Column", HTM_TBL_APPEND_COL);
      AddSeparator(tableMenu);
      
      AddMenuItem(tableMenu, "Delete Row", HTM_TBL_DELETE_ROW);
      AddMenuItem(tableMenu, "Delete Column", HTM_TBL_DELETE_COL);
      AddSeparator(tableMenu);
      
      AddMenuItem(tableMenu, "Cell Color", HTM_TBL_CELL_COLOR);
      AddMenuItem(tableMenu, "Set Cell Width Flag", HTM_TBL_CELL_WIDTH_FLAG);
      return OurMenu;
    }
    
    /// <summary>
    /// Runs the action for one command id. Returns true when a case handled it and false for any id
    /// without a case, including the ids of submenus. Many cases forward a command code to tern;
    /// the others call a matching Hts method on e.
    /// </summary>
    public bool HtsCommand(int MenuId)
    {
      // Receives the out message from the save and write calls, which this method does not use.
      string unused;
      switch(MenuId)
      {
	// File sub menu
      case HTM_EXIT:
	e.FireClose(e.FileName);
	break;
      case HTM_UNDO:
	tern.TerCommand((int)TS.TE_UNDO);
	break;
      case HTM_PRINT_PREVIEW:
	tern.TerCommand((int)TS.TE_PRINT_PREVIEW);
	break;
      case HTM_COPY:
	tern.TerCommand((int)TS.TE_COPY);
	break;
      case HTM_SAVE:
	e.TopHtn.HtsSave(0,e.FileName,out unused);
	break;
      case HTM_SAVE_AS:
	string SaveAsFile = e.FileName;
	// The dialog starts from the current file name and writes the chosen name back through ref. A
	// zero return skips the save, so cancelling writes nothing.
	if(GetFileName(false, ref SaveAsFile, "htm", "HTML Format(*.HTM)|*.HTM|") != 0)
	  e.TopHtn.HtsSave(0,SaveAsFile,out unused);
	break;
      case HTM_EXPORT_X:
	e.TopHtn.HtsWrite((int)TS.HTF_WRITE_NO_EXPORT,e.FileName,out unused, false);
	break;
      case HTM_NEW:
	e.TopHtn.HtsNewFile();
	break;
      case HTM_OPEN:
	e.TopHtn.HtsOpenFile();
	break;
        // View sub menu
      case HTM_EDITOR:
	// Editor mode only changes anything when currently in view mode. It clears read-only, then
	// reformats so the layout matches the new mode.
	PDFSubMain htn=e.TopHtn;
	if(e.InViewMode)
	{
	  htn.HtsSetReadOnly(false);
	  htn.HtsReformat();
	}
	break;
      case HTM_VIEWER:
	htn=e.TopHtn;
	if(!e.InViewMode)
	{
	  // Because of short-circuiting, the prompt appears only when the file is modified and the
	  // HTF_VIEWER_WARN bit is clear. Answering No takes the empty branch and stays in the editor.
	  // A Yes answer, an unmodified file or a set warn bit all switch to read-only viewing.
	  if(htn.HtsModified() && ((htn.HtsFlags & (int)TS.HTF_VIEWER_WARN)==0)
									       && (DialogResult.No==ShowMessage
		   ("File Modified. A Hyperlink Jump in the Viewer Mode may Lose the Modifications. Do You Still Wish to Switch to the Viewer Mode?", "", MessageBoxButtons.YesNo)))
	  {
	  }else
	  {
	    htn.HtsSetReadOnly(true);
	    htn.HtsReformat();
	  }
	}
	break;
      case HTM_REDO:
	tern.TerCommand((int)TS.TE_REDO);
	break;
      case HTM_PRINT_OPTIONS:
	tern.TerCommand((int)TS.TE_PRINT_OPTIONS);
	break;
      case HTM_FONTS:
	e.HtsSetFontDlg(-1);
	break;
      case HTM_LINK:
	e.HtsSetLinkInfoDlg();
	break;
      case HTM_PRINT:
	tern.TerPrint(true);
	break;
      case HTM_REFORMAT:
	e.TopHtn.HtsReformat();
	break;
      case HTM_HDR1:
	// Header commands pass their level number, 1 to 7, straight through as the first argument.
	e.HtsSetHeader(1, true);
	break;
      case HTM_HDR2:
	e.HtsSetHeader(2, true);
	break;
      case HTM_HDR3:
	e.HtsSetHeader(3, true);
	break;
      case HTM_HDR4:
	e.HtsSetHeader(4, true);
	break;
      case HTM_HDR5:
	e.HtsSetHeader(5, true);
	break;
      case HTM_HDR6:
	e.HtsSetHeader(6, true);
	break;
      case HTM_HDR7:	
	e.HtsSetHeader(7, true);
	break;
      case HTM_PRE:	
	e.HtsSetMiscParaType((int)TS.HTF_PRE, true);
	break;
      case HTM_PARA_NORMAL:	
	e.HtsParaNormal(true);
	break;
      case HTM_RIGHT:	
	tern.SetTerParaFmt((int)tc.TFPA_ALIGNRIGHT, true, true);
	break;
      case HTM_LEFT:	
	tern.SetTerParaFmt((int)tc.TFPA_ALIGNLEFT, true, true);
	break;
      case HTM_CENTER:	
	tern.SetTerParaFmt((int)tc.TFPA_ALIGNCENTER, true, true);
	break;
      case HTM_JUSTIFY:	
	tern.SetTerParaFmt((int)tc.TFPA_ALIGNJUSTIFY, true, true);
	break;
      case HTM_BOLD:	
	tern.SetTerCharStyle((int)tc.TFCH_BOLD, true, true);
	break;
      case HTM_ITALIC:	
	tern.SetTerCharStyle((int)tc.TFCH_ITALIC, true, true);
	break;
      case HTM_ULINE:	
	tern.SetTerCharStyle((int)tc.TFCH_ULINE, true, true);
	break;
      case HTM_SUPSCR:	
	tern.SetTerCharStyle((int)tc.TFCH_SUPSCR, true, true);
	break;
      case HTM_SUBSCR:
	tern.SetTerCharStyle((int)tc.TFCH_SUBSCR, true, true);
	break;
      case HTM_STRIKE:	
	tern.SetTerCharStyle((int)tc.TFCH_STRIKE, true, true);
	break;
      case HTM_CHAR_NORMAL:	
	// Normal Style ORs seven style bits into one mask, including TFCH_DULINE, which has no menu
	// item of its own. It passes false where the single-style commands pass true.
	tern.SetTerCharStyle((int)(tc.TFCH_ULINE | tc.TFCH_SUPSCR | tc.TFCH_SUBSCR 
	    | tc.TFCH_STRIKE | tc.TFCH_ITALIC | tc.TFCH_BOLD | tc.TFCH_DULINE), false, true);
	break;
      case HTM_LIST_UL:	
	// The arguments are list type, level and a third value. The level commands pass type 0 with
	// levels 1 to 7. The DT, DD and new-item commands all pass HTF_DD and differ only in the third
	// value: 0, 1 and 2.
	e.HtsSetList((ushort)TS.HTF_UL, 0, 0, true);
	break;
      case HTM_LIST_OL:	
	e.HtsSetList((ushort)TS.HTF_OL, 0, 0, true);
	break;
      case HTM_LIST_LVL1:	
	e.HtsSetList(0, 1, 0, true);
	break;
      case HTM_LIST_LVL2:	
	e.HtsSetList(0, 2, 0, true);
	break;
      case HTM_LIST_LVL3:	
	e.HtsSetList(0, 3, 0, true);
	break;
      case HTM_LIST_LVL4:	
	e.HtsSetList(0, 4, 0, true);
	break;
      case HTM_LIST_LVL5:	
	e.HtsSetList(0, 5, 0, true);
	break;
      case HTM_LIST_LVL6:
	e.HtsSetList(0, 6, 0, true);
	break;
      case HTM_LIST_LVL7:	
	e.HtsSetList(0, 7, 0, true);
	break;
      case HTM_LIST_DT:	
	e.HtsSetList((ushort)TS.HTF_DD, 0, 0, true);
	break;
      case HTM_LIST_DD:
	e.HtsSetList((ushort)TS.HTF_DD, 0, 1, true);
	break;
      case HTM_NEW_LIST_ITEM:	
	e.HtsSetList((ushort)TS.HTF_DD, 0, 2, true);
	break;
      case HTM_INSERT_RULE:	
	e.HtsInsertRule(true);
	break;
      case HTM_EDIT_RULE:	
	e.HtsEditRule(0, 0, 0, true);
	break;
      case HTM_INSERT_PICT:	
	e.HtsInsertPicture(null, 0, false, false, true);
	break;
      case HTM_INSERT_LINK:	
	e.HtsInsertLink(null,null, null, null, false, true);
	break;
      case HTM_EDIT_FORM_ID:	
	e.HtsEditFormId(false, 0, 0, null, true);
	break;
      case HTM_PARA_FORM:	
	// Toggle: the current checked state is read through HtsMenuSelect and its negation is passed
	// on, so each click flips the paragraph's form setting.
	e.HtsSetForm(!HtsMenuSelect(HTM_PARA_FORM), true);
	break;
      case HTM_SET_FORM_ID:	
	e.HtsSetFormId(-1);
	break;
      case HTM_INSERT_TEXT_FIELD:	
	e.HtsInsertTextField(null, 0, 0, 0, 0, null, true);
	break;
      case HTM_INSERT_BUTTON_FIELD:	
	e.HtsInsertButtonField(null, 0, false, null, true);
	break;
      case HTM_INSERT_IMAGE_FIELD:	
	e.HtsInsertPicture(null, 0, false, true, true);
	break;
      case HTM_INSERT_SELECT_FIELD:	
	e.HtsInsertSelectField(null, false, 0, true);
	break;
      case HTM_ADD_SELECT_ITEM:
	e.HtsAddSelectionItem(-1, null, null, true, true);
	break;
      case HTM_DEL_SELECT_ITEM:
	e.HtsDelSelectionItem(-1);
	break;
      case HTM_TBL_CREATE:
	tern.TerCreateTable(-1, -1, true);
	break;
      case HTM_TBL_INSERT_ROW:	
	tern.TerInsertTableRow(true, true);
	break;
      case HTM_TBL_APPEND_ROW:	
	tern.TerInsertTableRow(false, true);
	break;
      case HTM_TBL_DELETE_ROW:	
	tern.TerDeleteCells((int)TS.TCTL_DEL_ROW, true);
	break;
      case HTM_TBL_INSERT_COL:	
	tern.TerInsertTableCol(true, true, true);
	break;
      case HTM_TBL_APPEND_COL:	
	tern.TerInsertTableCol(false, true, true);
	break;
      case HTM_TBL_DELETE_COL:
	tern.TerDeleteCells((int)TS.TCTL_DEL_COL, true);
	break;
      case HTM_CUT:	
	tern.TerCommand((int)TS.TE_CUT);
	break;
      case HTM_PASTE:	
	tern.TerCommand((int)TS.TE_PASTE);
	break;
      case HTM_FONT_SIZE:
	e.HtsSetFontSize(0, true, true);
	break;
      case HTM_EDIT_LINK:	
	e.HtsUpdateLink(null,null,true);
	break;
      case HTM_TBL_CELL_WIDTH_FLAG:
	tern.TerHtmlCellWidthFlag(0, 0, true);
	break;
      case HTM_PARA_SPACE:	
	// Same toggle pattern as Form: the negation of the current checked state is applied.
	e.HtsSetParaSpace(!HtsMenuSelect(HTM_PARA_SPACE), true);
	break;
      case HTM_TBL_CELL_COLOR:	
	tern.TerCellColor(0, tc.CLR_BLACK, true);
	break;
      default:
	return false;
      }
      return true;
    }
    
    /// <summary>
    /// Decides whether an item is enabled. This depends on the numeric order of the command
    /// constants. Ids outside HTM_HDR1 to HTM_TBL_CELL_COLOR are enabled by default, with a few
    /// exceptions. Ids inside that range are disabled in read-only mode and, in edit mode, are
    /// judged from the cursor's context. A new editing command whose id falls outside the range
    /// skips all of the context checks.
    /// </summary>
    public bool HtsMenuEnable(int MenuId)
    {
      bool ReadOnly=tern.TerGetReadOnly();
      
      if((MenuId<HTM_HDR1 || MenuId >HTM_TBL_CELL_COLOR))
      {
	// Fonts and Link are disabled while the text is editable, so they are usable only in read-only
	// (viewer) mode.
	if(!ReadOnly)
	{
	  if((MenuId==HTM_FONTS || MenuId==HTM_LINK))
	    return false;
	}
	      
	if(MenuId==HTM_COPY)
	{
	  // This code treats a zero result from TerMenuEnable as enabled.
	  return (tern.TerMenuEnable((int)TS.TE_COPY)==0);
	}
	if(MenuId==HTM_PRINT_PREVIEW)
	{
	  return (tern.TerMenuEnable((int)TS.TE_PRINT_PREVIEW)==0);
	}
      }else
      {
	if(!ReadOnly)
	{
	  SELVELOR.tc.StrTerField fs;
	
	  // If the field snapshot cannot be read, the context-dependent item is disabled.
	  if(!tern.GetTerFields(out fs))return false;
	  // Collects the cursor context: the table value and paragraph flags of the current line, the
	  // paragraph's own flags, the character flags of the effective font, and the field id of the
	  // font at the cursor.
	  tern.TerGetLineInfo(fs.CurLine, out int unused, out int iTableTab,
	        out unused, out unused, out unused,
			  out unused, out int iPara, out unused);

	  tern.TerGetParaInfo(fs.CurLine, out unused, out unused,
		out unused, out unused, out unused, out int iPFlags,
		  out unused, out unused, out unused, out unused, out unused, out unused);
    
	  int iFont=tern.TerGetEffectiveFont();
	  tern.GetFontInfo(iFont, out string unused2,out unused, out int iCFlags);
	  int iEffFontId=tern.TerGetFontFieldId(tern.TerGetCurFont(fs.CurLine, fs.CurCol));
	
	  // Inside a paragraph flagged TPF_READONLY, only rule editing, form id editing and the listed
	  // table operations stay available. Cell Color is not in that list, so it is disabled there.
	  if((iPara & tc.TPF_READONLY)!=0 &&
		     (MenuId!=HTM_EDIT_RULE &&
	      MenuId!=HTM_EDIT_FORM_ID && MenuId!=HTM_EDIT_FORM_ID &&
	      MenuId!=HTM_TBL_APPEND_ROW && MenuId!=HTM_TBL_APPEND_COL &&
	      MenuId!=HTM_TBL_INSERT_ROW && MenuId!=HTM_TBL_INSERT_COL &&
	      MenuId!=HTM_TBL_DELETE_ROW && MenuId!=HTM_TBL_DELETE_COL &&
	      MenuId!=HTM_TBL_CELL_WIDTH_FLAG))
	    return false;
	
	  // These character-type commands and Font Size are enabled only when the current highlight
	  // category is text.
	  if(MenuId==HTM_CHAR_TYPE_NORMAL || MenuId==HTM_EXAMPLE ||
	      MenuId==HTM_KBD || MenuId==HTM_SAMP ||
	      MenuId==HTM_VAR || MenuId==HTM_TT ||
	      MenuId==HTM_FONT_SIZE)
	    return fs.HilightType==(int)tc.SelCat.CAT_TEXT;

	  switch(MenuId)
	  {
	  case HTM_EDIT_RULE:
	    return ((iPara & tc.TPF_READONLY)!=0);

	  case HTM_INSERT_LINK:
	    // Insert Link and Edit Link are exact complements. Insert needs no link or anchor flag and
	    // a font that is not the line-break id. Edit needs either one of those flags or the
	    // line-break id. So for any cursor position exactly one of the two is enabled.
	    return ((iCFlags & (tc.TFCH_LINK|tc.TFCH_ANCHOR))==0) && (iEffFontId!=(int)TS.HTMLFontId.HTML_LINEBREAK);

	  case HTM_EDIT_LINK:
	    return ((iCFlags & (tc.TFCH_LINK|tc.TFCH_ANCHOR))!=0) || (iEffFontId==(int)TS.HTMLFontId.HTML_LINEBREAK);

	  case HTM_SET_FORM_ID:
	    return ((iPFlags & (int)TS.HTF_EDIT)!=0);

	  case HTM_PARA_SPACE:
	    return ParaSpaceEnabled(iPFlags);

	  case HTM_INSERT_TEXT_FIELD:
	  case HTM_INSERT_BUTTON_FIELD:
	  case HTM_INSERT_IMAGE_FIELD:
	  case HTM_INSERT_SELECT_FIELD:
	    return CanInsertField(false);

	  case HTM_ADD_SELECT_ITEM:
	  case HTM_DEL_SELECT_ITEM:
	    int iField;
	    // Finds the first input field whose control has focus. If none has focus, iField ends
	    // equal to TotalFields and both items are disabled.
	    for(iField=0; iField<this.e.TotalFields; iField++)
	    {
	      if(this.e.InField[iField].ctl!=null && this.e.InField[iField].ctl.Focused)
		break;
	    }
	    // Only option-type fields qualify. Adding is always allowed on them, but deleting needs
	    // iData of 0 or more. For example, a focused option field with iData -1 enables Add and
	    // disables Delete.
	    if(iField<this.e.TotalFields && this.e.InField[iField].type==(int)tc.InFieldType.FT_OPTION)
	      return MenuId==HTM_ADD_SELECT_ITEM || this.e.InField[iField].iData>=0;
	    else
	      return false;

	  case HTM_TBL_CREATE:
	    return true;

	  case HTM_TBL_INSERT_ROW:
	  case HTM_TBL_APPEND_ROW:
	  case HTM_TBL_INSERT_COL:
	  case HTM_TBL_APPEND_COL:
	  case HTM_TBL_DELETE_ROW:
	  case HTM_TBL_DELETE_COL:
	  case HTM_TBL_CELL_WIDTH_FLAG:
	  case HTM_TBL_CELL_COLOR:
	    // Row, column and cell commands require a positive table value for the cursor line, as
	    // returned by TerGetLineInfo.
	    return (iTableTab>0);

	  case HTM_CUT:
	     return (tern.TerMenuEnable((int)TS.TE_CUT)==0);
	  }
	  // Any other in-range id is enabled while editing, as long as the paragraph checks above did
	  // not disable it.
	  return true;
	}
	// In read-only mode, every id in the range is disabled.
	return false;
      }
      return true;
    }
    
    /// <summary>
    /// Returns whether an item shows a check mark. Print Preview is answered first, before the font
    /// and paragraph lookups, so a later lookup failure cannot affect it. If any lookup fails, the
    /// method returns false, which leaves the item unchecked.
    /// </summary>
    public bool HtsMenuSelect(int MenuId)
    {
      if(MenuId == HTM_PRINT_PREVIEW)
      {
	return (tern.TerMenuSelect((int)TS.TE_PRINT_PREVIEW)==(int)TS.TP_MENU_VALUE);
      }

      int iFont=tern.TerGetEffectiveFont();
      // Character flags and the HTML font id come from the effective font and drive the style and
      // character-type checks below.
      tern.TerGetPictInfo(iFont, out int iCFlags, out System.Drawing.Rectangle unused2, out int unused3, out int iFontId);

      if(!e.HtsGetParaAttrib(out int iHdr, out int iListType, out int iListLevel, out int iPFlags, out int iMiscParaType))return false;
      
      SELVELOR.tc.StrTerField fs;
      
      if(!tern.GetTerFields(out fs))return false;

      // This call overwrites the iPFlags value from HtsGetParaAttrib, so every later flag test
      // uses the paragraph flags from TerGetParaInfo.
      if(!tern.TerGetParaInfo(fs.CurLine, out unused3, out unused3,
      				  out unused3, out unused3, out unused3,
      				  out iPFlags, out unused3, out unused3,
      				  out unused3, out unused3, out unused3, out int iAlignFlags))return false;
    
      switch(MenuId)
      {
      case HTM_SHOW_PARA_MARK:	
	return fs.ShowParaMark;
      case HTM_SHOW_HIDDEN:	
	return fs.ShowHiddenText;
      case HTM_VIEWER:	
	return e.HtsInViewMode();
      case HTM_EDITOR:	
	return (!e.HtsInViewMode());
      case HTM_BOLD:	
	return ((iCFlags & tc.TFCH_BOLD) !=0);
      case HTM_ITALIC:	
	return ((iCFlags & tc.TFCH_ITALIC) !=0);
      case HTM_ULINE:	
	return ((iCFlags & tc.TFCH_ULINE) !=0);
      case HTM_SUPSCR:	
	return ((iCFlags & tc.TFCH_SUPSCR) !=0);
      case HTM_SUBSCR:	
	return ((iCFlags & tc.TFCH_SUBSCR) !=0);
      case HTM_STRIKE:	
	return ((iCFlags & tc.TFCH_STRIKE) !=0);
      case HTM_EXAMPLE:	
	return (iFontId==(int)TS.HTMLFontId.HTML_EXAMPLE);
      case HTM_KBD:	
	return (iFontId==(int)TS.HTMLFontId.HTML_KBD);
      case HTM_SAMP:	
	return (iFontId==(int)TS.HTMLFontId.HTML_SAMP);
      case HTM_VAR:	
	return (iFontId==(int)TS.HTMLFontId.HTML_VAR);
      case HTM_TT:	
	return (iFontId==(int)TS.HTMLFontId.HTML_TT);
      case HTM_PARA_NORMAL:	
	return (iHdr==(int)TS.HDR_NONE && iMiscParaType==(int)TS.HTF_NORMAL && iListType==0);
      case HTM_RIGHT:	
	return (iAlignFlags & tc.TFPA_ALIGNRIGHT) !=0;
      case HTM_CENTER:	
	return (iAlignFlags & tc.TFPA_ALIGNCENTER) !=0;
      case HTM_JUSTIFY:	
	return (iAlignFlags & tc.TFPA_ALIGNJUSTIFY) !=0;
      case HTM_LEFT:	
	// Left is checked whenever none of the right, center or justify bits is set, so it acts as the
	// default alignment.
	return ((iAlignFlags & (tc.TFPA_ALIGNRIGHT|tc.TFPA_ALIGNCENTER|tc.TFPA_ALIGNJUSTIFY))==0);
      case HTM_PARA_SPACE:	
	// Para Space is checked only when there is positive spacing before or after the paragraph and
	// ParaSpaceEnabled accepts the paragraph flags.
	return ((fs.ParaSpaceBefore>0 || fs.ParaSpaceAfter>0) && ParaSpaceEnabled(iPFlags));
      case HTM_HDR1:
	return (iHdr==1);
      case HTM_HDR2:	
	return (iHdr==2);
      case HTM_HDR3:	
	return (iHdr==3);
      case HTM_HDR4:	
	return (iHdr==4);
      case HTM_HDR5:	
	return (iHdr==5);
      case HTM_HDR6:	
	return (iHdr==6);
      case HTM_HDR7:	
	return (iHdr==7);
      case HTM_LIST_OL:	
	return (iListType==(int)TS.HTF_OL);
      case HTM_LIST_UL:	
	return (iListType==(int)TS.HTF_UL);
      case HTM_LIST_DT:	
	// DT and DD share the HTF_DD list type and are told apart by the HTF_DD bit in the paragraph
	// flags: set means DT, clear means DD.
	return (iListType==(int)TS.HTF_DD && ((iPFlags & tc.HTF_DD)!=0));
      case HTM_LIST_DD:	
	return (iListType==(int)TS.HTF_DD && ((iPFlags & tc.HTF_DD)==0));
      case HTM_LIST_LVL1:	
	return (iListLevel==1);
      case HTM_LIST_LVL2:	
	return (iListLevel==2);
      case HTM_LIST_LVL3:	
	return (iListLevel==3);
      case HTM_LIST_LVL4:	
	return (iListLevel==4);
      case HTM_LIST_LVL5:	
	return (iListLevel==5);
      case HTM_LIST_LVL6:	
	return (iListLevel==6);
      case HTM_LIST_LVL7:	
	return (iListLevel==7);
      case HTM_NEW_LIST_ITEM:	
	// This compares the whole flag value for equality rather than testing one bit, so any other
	// paragraph flag being set leaves this item unchecked.
	return (iPFlags==(int)TS.HTF_BEGIN_LI);
      case HTM_BLOCKQUOTE:	
	return iMiscParaType==1;
      case HTM_ADDRESS:	
	return iMiscParaType==2;
      case HTM_PRE:	
	return iMiscParaType==4;
      case HTM_PARA_FORM:	
	return (iPFlags & (int)TS.HTF_EDIT)!=0;
      }
      return false;
    }

    /// <summary>
    /// The sender must be an OurMenuItem. Items with CmdId 0, such as submenus, are ignored, and
    /// HtsCommand's handled result is discarded.
    /// </summary>
    internal void MenuClick(object sender, System.EventArgs ev)
    {
      OurMenuItem mi = (OurMenuItem)sender;
      int CmdId = mi.CmdId;

      if (CmdId != 0)
      {
        HtsCommand(CmdId);
      }

      return;
    }

    /// <summary>
    /// Runs when a top-level menu opens and calls itself for nested submenus. Only leaf items get
    /// their Enabled and Checked state set; submenu items keep theirs. For example, opening
    /// Paragraph recurses into Align, where Left is checked if the paragraph has no right, center
    /// or justify bit.
    /// </summary>
    internal void MenuPopup(object sender, System.EventArgs ev)
    {
      OurMenuItem menu = (OurMenuItem)sender;

      foreach (MenuItem subMenu in menu.MenuItems)
      {
        if (subMenu.Text != "-")
        {
	  // Every item whose text is not "-" must be an OurMenuItem; a plain MenuItem with any other
	  // caption would make this cast throw.
	  OurMenuItem item = (OurMenuItem)subMenu;
          
	  if (item.MenuItems.Count > 0) // Submenu
          {
	    MenuPopup(item, ev);
	  }
          else
          {
	    int CmdId = item.CmdId;
            item.Enabled    = HtsMenuEnable(CmdId);
            item.Checked    = HtsMenuSelect(CmdId);
          }
        }
      }
      return;
    }    
  }
}
