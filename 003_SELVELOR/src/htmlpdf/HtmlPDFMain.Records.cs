// The records HtmlPDFMain keeps for the web-browser route (bands of the rendered
// page, pages, sections, bookmarks) and the COM interfaces it draws through. The metafile record
// structs and the PDF link/bookmark records are DORRINIX's (DORRINIX.COp.Str*), aliased in
// htmlpdfmain.cs: one definition serves both.
using System;
using System.Runtime.InteropServices;

namespace htmlpdf
{
	/// <summary>A horizontal strip of the rendered page, drawn into one metafile.</summary>
	internal class ClsBand
	{
		internal int band;
		internal int page;
		internal int y;
		internal int height;
		internal int BotStripHeight;
		internal bool IsLastSectBand;
		internal short[] pBandRecY;
	}

	/// <summary>A PDF page made of bands.</summary>
	internal class ClsPage
	{
		internal int sect;
		internal int y;
		internal int FirstBand;
		internal int bands;
		internal bool BitmapMethod;
		internal bool HasExtraInfo;
	}

	/// <summary>A part of the document between forced page breaks.</summary>
	internal class ClsSect
	{
		internal int y;
		internal int height;
		internal int pages;
		internal int bands;
	}

	internal class ClsBookmark
	{
		internal int level;
		internal int page;
		internal int y;
		internal string text;
	}

	/// <summary>IE's element rendering interface (mshtml IHTMLElementRender).</summary>
	[ComImport, Guid("3050F669-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IHTMLElementRender
	{
		[PreserveSig] int DrawToDC(IntPtr hDC);
		[PreserveSig] int SetDocumentPrinter(string bstrPrinterName, IntPtr hDC);
	}

	/// <summary>OLE's IViewObject, through which IE 9 and later draw the document.</summary>
	[ComImport, Guid("0000010d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IViewObject
	{
		[PreserveSig] int Draw(int dwDrawAspect, int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcTargetDev,
			IntPtr hdcDraw, ref DORRINIX.COp.RECT lprcBounds, ref DORRINIX.COp.RECT lprcWBounds, IntPtr pfnContinue, int dwContinue);
	}
}
