// The start-up and tear-down module the owner and CFct's forwarders reach
// (HtsInitialize from the PDFSubMain constructors). It sets the owner's defaults (the HTML element
// fonts, the control's special characters, frames, forms, paths) and clears or closes a window.
using System;
using System.Drawing;
using SELVELOR;

namespace htmlpdf
{
	internal class CInit : COp
	{
		internal CInit(PDFSubMain Htn) : base(Htn)
		{
		}

		internal bool HtsInitialize(bool standalone)
		{
			return HtsInit(standalone, "", "", "", 0);
		}

		internal bool HtsInitialize2(string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj)
		{
			return HtsInit(false, ScriptWinPath, ScriptParentWinPath, ScriptClassSuffix, ScriptObj);
		}

		/// <summary>
		/// Sets the window's defaults. A standalone window is its own top window; a script window
		/// keeps its window paths, class suffix and script object.
		/// </summary>
		internal bool HtsInit(bool standalone, string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj)
		{
			e.TopHtn = e;
			e.ActiveHtn = e;
			e.WinPath = ScriptWinPath ?? "";
			e.ParentWinPath = ScriptParentWinPath ?? "";
			e.ClassSuffix = ScriptClassSuffix ?? "";
			e.ScriptObject = ScriptObj;
			e.FileName = e.FrameName = e.DefTarget = e.TargetFrame = e.LinkBase = "";
			e.TempString = e.TempString1 = e.DocTitle = e.BkndPictFile = e.SrcTagDir = e.ProjectDir = "";
			e.DlgString1 = e.DlgString2 = e.DlgString3 = e.DlgString4 = e.DlgString5 = "";
			e.DlgTypeface = e.DocHtmlCharSet = e.pScript = e.pStyleBuf = "";
			e.frame = new hc.ClsFrame().init();
			e.DocWinCharSet = 0;
			e.BaseFontSize = 3;
			e.ParaSpaceBefore = 0;
			e.ParaSpaceAfter = 200;
			e.LinkColor = Color.Blue;
			e.LinkStyle = tc.TFCH_ULINE;
			e.CurTextColor = Color.Black;
			e.TextDefBkColor = e.CurWinBkColor = e.NewWinBkColor = Color.White;
			e.ScrResX = e.ScrResY = 96;
			e.SysCharWidth = 8;
			e.SysCharHeight = 16;

			SELVELOR.tc.StrTerField field;
			tern.GetTerFields(out field);             // the control's document is set up by now
			e.ParaChar = tern.ParaChar;
			e.BulletChar = (char)0xB7;

			// The reader's fixed element fonts: 0 normal text, 1-7 the headings (the HTML
			// sizes 6 down to 1), 8 address, 9 blockquote, 10 menu list, 11 directory list,
			// 12 preformatted, 13 code, 14 variable, 15 keyboard, 16 sample, 17 line break,
			// 18 example, 19 typewriter.
			string serif = "Times New Roman", mono = "Courier New";
			int[] hdr = { hc.FontSize[5], hc.FontSize[4], hc.FontSize[3], hc.FontSize[2], hc.FontSize[1], hc.FontSize[0], hc.FontSize[0] };
			SetFont(0, serif, hc.FontSize[2], 0);
			for (int i = 1; i <= 7; i++)
				SetFont(i, serif, hdr[i - 1], tc.TFCH_BOLD);
			SetFont(8, serif, hc.FontSize[2], tc.TFCH_ITALIC);
			SetFont(9, serif, hc.FontSize[2], 0);
			SetFont(10, serif, hc.FontSize[2], 0);
			SetFont(11, serif, hc.FontSize[2], 0);
			SetFont(12, mono, hc.FontSize[1], 0);
			SetFont(13, mono, hc.FontSize[1], 0);
			SetFont(14, serif, hc.FontSize[2], tc.TFCH_ITALIC);
			SetFont(15, mono, hc.FontSize[1], tc.TFCH_BOLD);
			SetFont(16, mono, hc.FontSize[1], 0);
			SetFont(17, serif, hc.FontSize[2], 0);
			SetFont(18, mono, hc.FontSize[1], 0);
			SetFont(19, mono, hc.FontSize[1], 0);

			ResetForms();
			return true;
		}

		private void SetFont(int font, string typeface, int PointSize, int style)
		{
			e.HtsFont[font].typeface = typeface;
			e.HtsFont[font].PointSize = PointSize;
			e.HtsFont[font].style = style;
			e.HtsFont[font].TextColor = Color.Black;
			e.HtsFont[font].TextBkColor = Color.White;
			e.HtsFont[font].InUse = false;
		}

		/// <summary>Empties the window: text, forms, fields, styles, tags and frames.</summary>
		internal bool HtsClearWindow()
		{
			tern.Command = 625;                       // select all
			tern.Command = 606;                       // delete the selection
			ResetForms();
			e.TotalStyles = 0;
			e.TotalTags = 0;
			DestroyFrameWindows(e.frame);
			for (int i = 0; i < e.HtsFont.Length; i++)
				e.HtsFont[i].InUse = false;
			e.FileName = "";
			e.DocTitle = "";
			tern.TerSetModify(false);
			return true;
		}

		internal PDFSubMain HtsGetTopWin()
		{
			return e.TopHtn ?? e;
		}

		/// <summary>Closes the windows of the frames of FrameSet (nested sets too) and empties it.</summary>
		internal bool DestroyFrameWindows(hc.ClsFrame FrameSet)
		{
			if (FrameSet == null)
				return true;
			for (int i = 0; i < FrameSet.TotalFrames; i++)
			{
				hc.ClsFrame f = FrameSet.child[i];
				if (f == null)
					continue;
				if (f.IsFrameSet)
					DestroyFrameWindows(f);
				else if (f.htn != null)
				{
					if (f.htn.frame != null)
						f.htn.init.DestroyFrameWindows(f.htn.frame);
					if (f.htn.tern != null)
						f.htn.tern.Dispose();
					f.htn = null;
				}
			}
			FrameSet.TotalFrames = 0;
			return true;
		}

		internal PDFSubMain LocateFrameWin(PDFSubMain htn, hc.ClsFrame FrameSet, string target)
		{
			return misc.LocateFrameWin(htn, FrameSet, target);
		}

		/// <summary>Drops the forms and the fields (their controls too).</summary>
		internal bool ResetForms()
		{
			for (int i = 0; i < e.TotalFields; i++)
				if (e.InField[i] != null && e.InField[i].ctl != null)
					e.InField[i].ctl.Dispose();
			e.TotalForms = e.TotalFields = 0;
			e.NextFieldId = 1;
			e.SentForm = e.SentField = 0;
			return true;
		}

		internal bool SetFrameParent(PDFSubMain ParentHtn)
		{
			return misc.SetFrameParent(e, ParentHtn);
		}

		/// <summary>The control is closing: its frames and fields go, and the owner reports the close.</summary>
		internal bool TernClosing()
		{
			DestroyFrameWindows(e.frame);
			ResetForms();
			e.FireClose(e.FileName);
			return true;
		}
	}
}
