// Written for issue 8 from CMnu's calls: the command ids, flags and font ids the menu module hands to
// the text control and to the owner under the name TS.
namespace htmlpdf
{
	internal static class TS
	{
		// tern.TerCommand ids
		internal const int TE_UNDO = 1, TE_REDO = 2, TE_CUT = 3, TE_COPY = 4, TE_PASTE = 5,
			TE_PRINT = 6, TE_PRINT_PREVIEW = 7, TE_PRINT_OPTIONS = 8;
		// tern.TerDeleteCells
		internal const int TCTL_DEL_ROW = 1, TCTL_DEL_COL = 2;
		// tern.TerMenuSelect answer of a checked item
		internal const int TP_MENU_VALUE = 1;
		// header level, list types, misc paragraph types (HTS_HDR_, HTS_LIST_, HTS_MISCPARA_)
		internal const int HDR_NONE = 0;
		internal const int HTF_NORMAL = 0, HTF_OL = 1, HTF_UL = 2, HTF_DD = 5, HTF_PRE = 1;
		internal const int HTF_BEGIN_LI = 8192, HTF_EDIT = 1;
		// HtsFlags
		internal const int HTF_VIEWER_WARN = 0x100;
		// HtsWrite output
		internal const int HTF_WRITE_NO_EXPORT = 0;

		/// <summary>The HTML reader's fixed font ids (CIn.ProcessHtmlControl).</summary>
		internal enum HTMLFontId
		{
			HTML_NORMAL = 0, HTML_ADDRESS = 8, HTML_PRE = 9, HTML_CODE = 13, HTML_VAR = 14, HTML_KBD = 15,
			HTML_SAMP = 16, HTML_LINEBREAK = 17, HTML_EXAMPLE = 18, HTML_TT = 19
		}
	}
}
