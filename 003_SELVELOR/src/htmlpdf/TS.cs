// The command ids, flags and font ids the menu module (CMnu) hands to the text control and to the
// owner under the name TS.
namespace htmlpdf
{
	internal static class TS
	{
		// tern.TerCommand ids (the control's)
		internal const int TE_UNDO = SELVELOR.PDFTextControl.TE_UNDO, TE_REDO = SELVELOR.PDFTextControl.TE_REDO,
			TE_CUT = SELVELOR.PDFTextControl.TE_CUT, TE_COPY = SELVELOR.PDFTextControl.TE_COPY,
			TE_PASTE = SELVELOR.PDFTextControl.TE_PASTE, TE_PRINT_PREVIEW = SELVELOR.PDFTextControl.TE_PRINT_PREVIEW,
			TE_PRINT_OPTIONS = SELVELOR.PDFTextControl.TE_PRINT_OPTIONS;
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
