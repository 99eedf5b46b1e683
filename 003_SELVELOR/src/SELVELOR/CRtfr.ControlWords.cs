/*
 * Applies one RTF control word, held in a lowercased local copy, to the reader's state while an
 * RTF stream is parsed. Three layers of state change here. The group array rtf.group holds
 * character, paragraph, border, frame and table properties for each nesting level. The per-read
 * object rtf holds the section being built, the output buffer, flags and counters. The editor
 * object e holds document settings, section 0, table rows, cells and frames. Text collected in
 * rtf.OutBuf goes on through SendRtfText, and helpers such as ReadRtfFontTable or SkipRtfGroup
 * read or skip whole destinations, moving the reader on themselves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace SELVELOR
{
    partial class CRtfr: COp
    {
		/*--- ProcessRtfControl ---------------------------------------------------*/
/**
 *	Process and apply the control word.
 *
 * @param	rtf		pointer to RTF control structure.
 * 
 * @return	0 = success.
 * 			1 = out of memory.
 * 			2 = internal error, cell or source.
 * 			3 = text could not be sent.
*/
		internal int ProcessRtfControl(tc.ClsRtf rtf)
		{
			// z and pColor are filled only by the branches that need the active font or colour
			// table, which they take from GetRtfGroup.
			tc.StrRtfGroup		z;
			tc.StrRtfColor []	pColor;
			tc.StrRtfGroup [] pGroup = rtf.group;

			// Matching ignores case because it works on this lowercased copy. RtfCmp returns 0
			// when the two words are equal, so every test below compares against 0.
			string _string = rtf.CurWord.ToLower();
			// group starts as the current nesting level. Several branches read rtf.GroupLevel
			// again after calls that may have moved the reader.
			int group = rtf.GroupLevel;
			int i;
			// Every control word resets IgnoreCount on the current level.
			pGroup[group].IgnoreCount = 0;

			// Pending text is sent before the word changes any property, so buffered characters
			// keep the formatting they were read with. The listed words are exempt because their
			// branches add a character to rtf.OutBuf themselves and send it with the buffered
			// text, or, like tx, only touch tab data. A failed send returns 3.
			if (RtfCmp (_string, "par") != 0 && RtfCmp (_string, "line") != 0
				&& RtfCmp (_string, "lbr") != 0 && RtfCmp (_string, "cell") != 0
				&& RtfCmp (_string, "nestcell") != 0 && RtfCmp (_string, "tab") != 0
				&& RtfCmp (_string, "tx") != 0 && RtfCmp (_string, "u") != 0 
				&& !SendRtfText (rtf))
				return 3;

			// DoNothing splits the dispatch into two chains. A match in the first chain leaves it
			// true and the method returns 0 at the check after that chain. Otherwise it becomes
			// false and the second chain is tried.
			bool DoNothing = true;
			if (RtfCmp (_string, "rtf") == 0)
			{
				// An \rtf word that directly follows an opening brace reinitialises the group at
				// the current level.
				if (rtf.PrevGroupBegin)
					InitRtfGroup (rtf, rtf.GroupLevel);
			}
    
			else if (RtfCmp (_string, "sstecf") == 0
					|| RtfCmp (_string, "sstern") == 0
					|| RtfCmp (_string, "sstej") == 0)
			{
				// TeVersion keeps the raw parameter. A value below 19001, on a read where
				// e.RtfInput is below 2, turns on the same DontBalanceFarEastText setting that
				// \dntblnsbdb sets.
				rtf.TeVersion = rtf.IntParam;
				if (e.RtfInput < 2 && rtf.TeVersion < 19001)
					e.DontBalanceFarEastText = true;
			}
    
			else if (RtfCmp (_string, "info") == 0)
			{
				// Document information is read only when e.RtfInput is below 2. For other input
				// modes the whole destination is skipped, so its text never reaches the document.
				if (e.RtfInput < 2)
					ReadRtfInfo (rtf);
				else
					SkipRtfGroup (rtf);
			}
    
			else if (RtfCmp (_string, "revtbl") == 0)
			{
				// The reviewer table is read when e.RtfInput is below 2 or when WF8_INIT_AUTHORS
				// is set in TerFlags8. Otherwise it is skipped.
				if (e.RtfInput < 2 || True (e.TerFlags8 & tc.WF8_INIT_AUTHORS))
					ReadRtfReviewers (rtf);
				else
					SkipRtfGroup (rtf);
			}

			else if (RtfCmp (_string, "revised") == 0)
				pGroup[group].revised = true;

			else if (RtfCmp (_string, "deleted") == 0)
				pGroup[group].deleted = true;
    
			else if (RtfCmp (_string, "oldcprops") == 0)
			{
				// \oldcprops marks the parent level's font as changed and flags this level. The
				// group > 0 test keeps the parent index from reaching -1 at the outermost level.
				if (group > 0)
				{
					pGroup[group-1].FontChanged = true;
					pGroup[group].gflags2 |= tc.RTF_OLD_CPROPS;
				}
			}
    
			else if (RtfCmp (_string, "oldpprops") == 0)
			{
				// Same pattern as \oldcprops, for paragraph properties.
				if (group > 0)
				{
					pGroup[group-1].ParaChanged = true;
					pGroup[group].gflags2 |= tc.RTF_OLD_PPROPS;
				}
			}
    
			else if (RtfCmp (_string, "revauth") == 0
					|| RtfCmp (_string, "crauth") == 0
					|| RtfCmp (_string, "prauth") == 0
					|| RtfCmp (_string, "revauthdel") == 0)
			{
				// The parameter is an author's RTF id, and the loop maps it to that author's index
				// in e.reviewer. An id with no match returns 0 and leaves the group unchanged.
				// Example: with reviewers whose RtfId values are 5 and 9, \revauth9 stores 1 in
				// InsRev.
				long _long = rtf.IntParam;
    			for (i = 0; (i < e.TotalReviewers); i++)
				{
    				if (e.reviewer[i].RtfId == _long)
						break;
				}
    			if (i >= e.TotalReviewers)
					return 0;

				// The word decides which revision role receives the reviewer index: insertion,
				// character format, paragraph format or deletion.
				if (RtfCmp (_string, "revauth") == 0)
					pGroup[group].InsRev = i;
				else if (RtfCmp (_string, "crauth") == 0)
					pGroup[group].FmtRev = i;
				else if (RtfCmp (_string, "prauth") == 0)
					pGroup[group].ParaFmtRev = i;
				else
					pGroup[group].DelRev = i;
			}
    
			else if (RtfCmp (_string, "revdttm") == 0 || RtfCmp (_string, "crdate") == 0
					|| RtfCmp (_string, "prdate") == 0 || RtfCmp (_string, "revdttmdel") == 0)
			{
				// The parameter packs minute, hour, day, month and year into bit fields, which
				// GetBitVal extracts. The year field counts from 1900.
				uint _uint = (uint)rtf.IntParam;

				int minute = (int)GetBitVal (_uint, 5, 6);
				int hour = (int)GetBitVal (_uint, 10, 5);
				int day = (int)GetBitVal (_uint, 15, 5);
				int month = (int)GetBitVal (_uint, 19, 4);
				int year = (int)GetBitVal (_uint, 28, 9) + 1900;
				tc.ClsDateTime Time = new tc.ClsDateTime ();

				// Values that do not form a real date make the DateTime constructor throw, and the
				// code falls back to today's date. Example: a parameter of 0 decodes to month 0
				// and day 0, which throws, so Time.dt becomes DateTime.Today.
				try
				{
					Time.dt = new DateTime (year, month, day, hour, minute, 0);
				}
				catch
				{
					Time.dt = DateTime.Today;
				}

				// As with the author words, the word picks the revision slot that receives the
				// time.
				if (RtfCmp (_string, "revdttm") == 0)
					pGroup[group].InsTime = Time;
				else if (RtfCmp (_string, "crdate") == 0)
					pGroup[group].FmtTime = Time;
				else if (RtfCmp (_string, "prdate") == 0)
					pGroup[group].ParaFmtTime = Time;
				else
					pGroup[group].DelTime = Time;
			}
    
			else if (RtfCmp (_string, "revisions") == 0)
			{
				// Change tracking is switched on only when e.RtfInput is below 2. Other modes
				// return with nothing changed.
				if (e.RtfInput >= 2)
					return 0;

				rtf.EnableTracking = true;
			}
    
			else if (RtfCmp (_string, "atrfstart") == 0 && (e.RtfInput < 2 || e.InUndo))
				BeginRtfCommentedText (rtf);
    
			else if (RtfCmp (_string, "atrfend") == 0 && (e.RtfInput < 2 || e.InUndo))
				EndRtfCommentedText (rtf);
    
			else if (RtfCmp (_string, "atnid") == 0 && (e.RtfInput < 2 || e.InUndo))
				GetRtfCommentInfo (rtf, 1);
    
			else if (RtfCmp (_string, "atnauthor") == 0 && (e.RtfInput < 2 || e.InUndo))
				GetRtfCommentInfo (rtf, 2);
    
			else if (RtfCmp (_string, "annotation") == 0 && (e.RtfInput < 2 || e.InUndo))
				GetRtfCommentInfo (rtf, 3);
    
			else if (RtfCmp (_string, "deflang") == 0)
			{
				// rtf.lang keeps the default for the rest of this read and the current level
				// always takes it. The document default in e.DefLang changes only when e.RtfInput
				// is below 2.
				rtf.lang = rtf.IntParam;

				if (e.RtfInput < 2)
					e.DefLang = rtf.lang;

				pGroup[group].lang = rtf.lang;
			}

			else if (RtfCmp (_string, "lang") == 0)
			{
				// \lang1024 is ignored and leaves the level's language as it was.
				if (rtf.IntParam == 1024)
					return 0;
				pGroup[group].lang = rtf.IntParam;

				// Text direction is re-derived from the language only once a direction is already
				// set on this level, that is, when CharFlow is not RT_NONE, for instance after
				// \rtlch or \ltrch. A right-to-left language then switches the level to RTL, and
				// any other language switches it to LTR.
				if (pGroup[group].CharFlow != tc.RT_NONE)
				{
					if (IsRtlLang (pGroup[group].lang))
					{
						pGroup[group].rtlch = true;
						pGroup[group].CharFlow = tc.RT_RTL;
					}
					else
					{
						pGroup[group].rtlch = false;
						pGroup[group].CharFlow = tc.RT_LTR;
					}
				}
			}

			else if (RtfCmp (_string, "mac") == 0)
				rtf.mac = true;

			else if (RtfCmp (_string, "viewkind") == 0)
			{
				// Many document-wide words below share one pattern: when e.RtfInput is 2 or more
				// the word returns 0 and changes nothing.
				if (e.RtfInput >= 2)
					return 0;

				e.ViewKind = rtf.IntParam;
			}
    
			else if (RtfCmp (_string, "background") == 0)
			{
				// The group is kept and marked with RTF_COLOR_PAGE_BK only when e.RtfInput is
				// below 2. Otherwise its contents are skipped.
				if (e.RtfInput < 2)
					pGroup[group].gflags |= tc.RTF_COLOR_PAGE_BK;
				else
					SkipRtfGroup (rtf);
			}
    
			else if (RtfCmp (_string, "formprot") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;

				// Form protection also makes the whole editor read-only through TerArg.ReadOnly.
				e.ProtectForm = true;
				e.TerArg.ReadOnly = true;
			}
    
			else if (RtfCmp (_string, "jexpand") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.ExpandJustification = true;
			}

			else if (RtfCmp (_string, "jcompress") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				
				e.ExpandJustification = false;
			}

			else if (RtfCmp (_string, "nofeaturethrottle") == 0)
			{
				// These compatibility words also need a positive parameter. A parameter of 0 or
				// less leaves the setting as it was.
				if (e.RtfInput >= 2 || rtf.IntParam <= 0)
					return 0;
				
				e.UseW2007Features = true;
			}

			else if (RtfCmp (_string, "nouicompat") == 0)
			{
				if (e.RtfInput >= 2 || rtf.IntParam <= 0)
					return 0;

				e.NoW2003Features = true;
			}

			else if (RtfCmp (_string, "noindnmbrts") == 0)
			{
				if (e.RtfInput >= 2 || rtf.IntParam <= 0)
					return 0;

				e.UseIndentBefTab = true;
			}

			else if (RtfCmp (_string, "dntblnsbdb") == 0)
			{
				if (e.RtfInput >= 2 || rtf.IntParam <= 0)
					return 0;
	
				e.DontBalanceFarEastText = true;
			}

			else if (RtfCmp (_string, "deftab") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// The default tab width is stored in the parameter's units, with no conversion.
				e.DefTabWidth = rtf.IntParam;
			}
    
			else if (RtfCmp (_string, "margl") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// Document margins are written both to the editor's first section and to the
				// section being built in rtf.sect. A negative value is replaced by 720 twips (half
				// an inch) before the conversion to inches.
				if (rtf.IntParam < 0)
					rtf.IntParam = 720;
    			e.TerSect[0].LeftMargin = rtf.sect.LeftMargin = TwipsToInches (rtf.IntParam);
				// RTF_SECT_FORMAT in rtf.flags2 records that a left margin was given. Of the
				// margin words, only the left-margin ones set it.
				rtf.flags2 |= RTF_SECT_FORMAT;
			}
    
			else if (RtfCmp (_string, "margr") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;

				if (rtf.IntParam < 0)
					rtf.IntParam = 720;
    			e.TerSect[0].RightMargin = rtf.sect.RightMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "margt") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// A negative top margin sets SF_ABS_TOP_MARGIN on both sections and is then used
				// as a positive value. A non-negative margin clears the flag. Example: \margt-1440
				// sets the flag and converts a top margin of 1440 twips.
				if (rtf.IntParam < 0)
				{
    				e.TerSect[0].flags |= tc.SF_ABS_TOP_MARGIN;
    				rtf.sect.flags |= tc.SF_ABS_TOP_MARGIN;
					rtf.IntParam = -rtf.IntParam;
				}
				else
				{
    				tc.ResetUintFlag (ref e.TerSect[0].flags, tc.SF_ABS_TOP_MARGIN);
    				tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_ABS_TOP_MARGIN);
				}
    			e.TerSect[0].TopMargin = rtf.sect.TopMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "margb") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// Same rule as the top margin, using SF_ABS_BOT_MARGIN.
				if (rtf.IntParam < 0)
				{
    				e.TerSect[0].flags |= tc.SF_ABS_BOT_MARGIN;
    				rtf.sect.flags |= tc.SF_ABS_BOT_MARGIN;
					rtf.IntParam = -rtf.IntParam;
				}
				else
				{
    				tc.ResetUintFlag (ref e.TerSect[0].flags, tc.SF_ABS_BOT_MARGIN);
    				tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_ABS_BOT_MARGIN);
				}
    			e.TerSect[0].BotMargin = rtf.sect.BotMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "gutter") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// The gutter is kept on the editor, and \sectd copies it into each new section.
				e.GutterMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "paperw") == 0 || RtfCmp (_string, "paperh") == 0)
			{
				// The raw twip values are kept on rtf so that \sectd can apply them again later.
				// The document paper size is updated first, then the current section's size in
				// inches.
				if (RtfCmp (_string, "paperw") == 0)
					rtf.PaperWidth = rtf.IntParam;
				if (RtfCmp (_string, "paperh") == 0)
					rtf.PaperHeight = rtf.IntParam;
				SetRtfDocPaperSize (rtf);
				if (RtfCmp (_string, "paperw") == 0)
					rtf.sect.PprWidth = TwipsToInches (rtf.IntParam);
				if (RtfCmp (_string, "paperh") == 0)
					rtf.sect.PprHeight = TwipsToInches (rtf.IntParam);
				SetRtfSectPaperSize (rtf);
				rtf.flags2 |= 4;
			}
    
			else if (RtfCmp (_string, "landscape") == 0)
				rtf.sect.IsPortrait = e.IsPortrait = false;
    
			else if (RtfCmp (_string, "htmautsp") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// Any nonzero parameter turns HTML auto spacing on. \sbauto and \saauto take
				// effect only while it is on.
				e.UseHtmlAutoSpacing = rtf.IntParam != 0;
			}
    
			else if (RtfCmp (_string, "ftnnar") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// FmtRtfFootnoteNbr uses the footnote and endnote number formats set here when
				// \chftn numbers a note.
				e.FootnoteNumFmt = tc.FNOTE_ARABIC;
			}
    
			else if (RtfCmp (_string, "ftnnalc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.FootnoteNumFmt = tc.FNOTE_LOWER_ALPHA;
			}
    
			else if (RtfCmp (_string, "ftnnauc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.FootnoteNumFmt = tc.FNOTE_UPPER_ALPHA;
			}
    
			else if (RtfCmp (_string, "ftnnrlc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.FootnoteNumFmt = tc.FNOTE_LOWER_ROMAN;
			}
    
			else if (RtfCmp (_string, "ftnnruc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.FootnoteNumFmt = tc.FNOTE_UPPER_ROMAN;
			}
    
			else if (RtfCmp (_string, "aftnnar") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.EndnoteNumFmt = tc.FNOTE_ARABIC;
			}
    
			else if (RtfCmp (_string, "aftnnalc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.EndnoteNumFmt = tc.FNOTE_LOWER_ALPHA;
			}
    
			else if (RtfCmp (_string, "aftnnauc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.EndnoteNumFmt = tc.FNOTE_UPPER_ALPHA;
			}
    
			else if (RtfCmp (_string, "aftnnrlc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.EndnoteNumFmt = tc.FNOTE_LOWER_ROMAN;
			}
    
			else if (RtfCmp (_string, "aftnnruc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.EndnoteNumFmt = tc.FNOTE_UPPER_ROMAN;
			}
    
			else if (RtfCmp (_string, "aenddoc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// \aenddoc clears EndnoteAtSect, so endnotes are not placed at each section end.
				e.EndnoteAtSect = false;
			}
    
			else if (RtfCmp (_string, "notabind") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.NoTabIndent = true;
			}

			else if (RtfCmp (_string, "ftnrestart") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				// RTF_FTNREST is checked at each \sect, where it resets the footnote counter to 0.
				rtf.flags2 |= RTF_FTNREST;
			}

			else if (RtfCmp (_string, "noultrlspc") == 0)
			{
				if (e.RtfInput >= 2)
					return 0;
				e.TerOpFlags2 |= tc.OPF2_NO_CELL_SP;
			}

			else if (RtfCmp (_string, "rtldoc") == 0)
			{
				if (e.RtfInput < 2)
					e.DocTextFlow = tc.DTFLOW_RIGHT;
				// rtf.DocFlow is set for every input mode. Only the editor-wide e.DocTextFlow
				// depends on e.RtfInput.
				rtf.DocFlow = tc.DTFLOW_RIGHT;
			}

			else if (RtfCmp (_string, "ltrdoc") == 0)
			{
				if (e.RtfInput < 2)
					e.DocTextFlow = tc.DTFLOW_LEFT;
				rtf.DocFlow = tc.DTFLOW_LEFT;
			}

			else if (RtfCmp (_string, "sectd") == 0)
			{
				// \sectd is ignored inside a table and inside a header or footer.
				if (!False (pGroup[group].InTable) || !False (e.RtfInHdrFtr))
					return 0;

    			// The section being built starts again from the initial section, so properties of
    			// earlier sections do not carry over.
    			rtf.sect = e.TerSect[rtf.InitSect].Copy ();

				if (e.RtfInput < 2 || True (e.TerFlags3 & tc.WF3_ORG_PG_SPLIT))
				{
    				// RTF_FACING, set by an earlier \facingp, makes each reset section split even
    				// and odd pages when the input mode allows it.
    				if (True (rtf.flags1 & RTF_FACING))
						rtf.sect.flags |= tc.SF_SPLIT_EVEN_ODD_PAGES;
				}

				// The border slot selector and the page border slots are cleared, so every section
				// has to give its page borders again.
				pGroup[group].BorderType = 0;
				tc.ResetUintFlag (ref rtf.sect.flags, 73728);

    			for (i = tc.BRDR_TYPE_PAGE_TOP; i <= tc.BRDR_TYPE_PAGE_RIGHT; i++)
				{
        			pGroup[group].BorderWidth[i] = pGroup[group].BorderSpace[i] = 0;
    				pGroup[group].BorderColor[i] = tc.CLR_AUTO;
				}

    			// If \paperw and \paperh were both seen, their sizes and the editor's orientation
    			// are applied again. Otherwise a landscape section gets its copied width and
    			// height swapped; for example, 8.5 by 11 becomes 11 by 8.5.
    			if (rtf.PaperWidth > 0 && rtf.PaperHeight > 0)
				{
    				rtf.sect.PprWidth = TwipsToInches (rtf.PaperWidth);
    				rtf.sect.PprHeight = TwipsToInches (rtf.PaperHeight);
    				rtf.sect.IsPortrait = e.IsPortrait;
					SetRtfSectPaperSize (rtf);
				}
				else
				{
    				if (!rtf.sect.IsPortrait)
					{
        				float tmp = rtf.sect.PprWidth;
        				rtf.sect.PprWidth = rtf.sect.PprHeight;
        				rtf.sect.PprHeight = tmp;
					}
				}

    			// Section flow goes back to RT_NONE until \rtlsect or \ltrsect, and the gutter
    			// comes from the document value.
    			rtf.SectFlow = tc.RT_NONE;
    			rtf.sect.gutter = e.GutterMargin;
			}
    
			else if (RtfCmp (_string, "linemod") == 0)
			{
    			// \linemod sets the line numbering step and turns on SF_RESTART_LINENUM for the
    			// section.
    			rtf.sect.flags |= tc.SF_RESTART_LINENUM;
    			rtf.sect.LineStep = rtf.IntParam;
			}
    
			else if (RtfCmp (_string, "marglsxn") == 0)
			{
				// Section margin words change only rtf.sect. They follow the same negative-value
				// rules as the document margin words.
				if (rtf.IntParam < 0)
					rtf.IntParam = 720;
				rtf.sect.LeftMargin = TwipsToInches (rtf.IntParam);
				rtf.flags2 |= RTF_SECT_FORMAT;
			}
    
			else if (RtfCmp (_string, "margrsxn") == 0)
			{
				if (rtf.IntParam < 0)
					rtf.IntParam = 720;
    			rtf.sect.RightMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "margtsxn") == 0)
			{
				// A negative section top margin sets the flag and loses its sign. The bottom
				// margin below works the same way.
				if (rtf.IntParam < 0)
				{
    				rtf.IntParam = -rtf.IntParam;
    				rtf.sect.flags |= tc.SF_ABS_TOP_MARGIN;
				}
				else
    				tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_ABS_TOP_MARGIN);
    			rtf.sect.TopMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "margbsxn") == 0)
			{
				if (rtf.IntParam < 0)
				{
    				rtf.IntParam = -rtf.IntParam;
    				rtf.sect.flags |= tc.SF_ABS_BOT_MARGIN;
				}
				else
    				tc.ResetUintFlag ( ref rtf.sect.flags, tc.SF_ABS_BOT_MARGIN);
    			rtf.sect.BotMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "guttersxn") == 0)
    			rtf.sect.gutter = TwipsToInches (rtf.IntParam);
    
			else if (RtfCmp (_string, "pgbrdrt") == 0)
    			pGroup[group].BorderType = tc.BRDR_TYPE_PAGE_TOP;
    
			else if (RtfCmp (_string, "pgbrdrb") == 0)
    			pGroup[group].BorderType = tc.BRDR_TYPE_PAGE_BOT;
    
			else if (RtfCmp (_string, "pgbrdrl") == 0)
    			pGroup[group].BorderType = tc.BRDR_TYPE_PAGE_LEFT;
    
			else if (RtfCmp (_string, "pgbrdrr") == 0)
    			pGroup[group].BorderType = tc.BRDR_TYPE_PAGE_RIGHT;
    
			else if (RtfCmp (_string, "pgbrdrhead") == 0)
    			rtf.sect.flags |= tc.SF_PAGE_BORDER_HEADER;
    
			else if (RtfCmp (_string, "pgbrdrfoot") == 0)
    			rtf.sect.flags |= tc.SF_PAGE_BORDER_FOOTER;
    
			else if (RtfCmp (_string, "pgbrdropt") == 0)
    			rtf.sect.BorderOpts = rtf.IntParam;
    
			else if (RtfCmp (_string, "headery") == 0)
			{
				// Negative header and footer distances are replaced by 720 twips.
				if (rtf.IntParam < 0)
					rtf.IntParam = 720;
    			rtf.sect.HdrMargin = TwipsToInches (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "footery") == 0)
			{
				if (rtf.IntParam < 0)
					rtf.IntParam = 720;
    			rtf.sect.FtrMargin = TwipsToInches (rtf.IntParam);
			}

			else if (RtfCmp (_string, "sbknone") == 0)
    			tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_BRK_NEXT_PAGE);

			else if (RtfCmp (_string, "sbkpage") == 0)
    			rtf.sect.flags |= tc.SF_BRK_NEXT_PAGE;
    
			else if (RtfCmp (_string, "sbkeven") == 0)
    			rtf.sect.flags |= (tc.SF_BRK_NEXT_PAGE | tc.SF_BRK_EVEN_PAGE);
    
			else if (RtfCmp (_string, "sbkodd") == 0)
    			rtf.sect.flags |= (tc.SF_BRK_NEXT_PAGE | tc.SF_BRK_ODD_PAGE);
    
			else if (RtfCmp (_string, "pgnstart") == 0)
			{
				// \pgnstart sets the first page number and restarts numbering. \pgnstarts below
				// sets only the number, and \pgnrestart sets only the flag.
				rtf.sect.FirstPageNo = (short)rtf.IntParam;
				rtf.sect.flags |= tc.SF_RESTART_PAGENO;
			}

			else if (RtfCmp (_string, "pgnstarts") == 0)
    			rtf.sect.FirstPageNo = (short)rtf.IntParam;
    
			else if (RtfCmp (_string, "pgnrestart") == 0)
    			rtf.sect.flags |= tc.SF_RESTART_PAGENO;
    
			else if (RtfCmp (_string, "titlepg") == 0)
			{
				// The title page flag is taken only when e.RtfInput is below 2 or WF3_ORG_PG_SPLIT
				// is set.
				if (e.RtfInput >= 2 && !True (e.TerFlags3 & tc.WF3_ORG_PG_SPLIT))
					return 0;

    			rtf.sect.flags |= tc.SF_TITLE_PAGE;
			}
    
			else if (RtfCmp (_string, "facingp") == 0)
			{
				// RTF_FACING is recorded in every input mode, because \sectd reads it for later
				// sections and \headerl and \footerl need it before they read their groups.
				if (e.RtfInput < 2 || True (e.TerFlags3 & tc.WF3_ORG_PG_SPLIT))
    				rtf.sect.flags |= tc.SF_SPLIT_EVEN_ODD_PAGES;
    			rtf.flags1 |= RTF_FACING;
			}
    
			else if (RtfCmp (_string, "pgncont") == 0)
			{
				// \pgncont continues the page numbering: the first page number becomes 0 and the
				// restart flag is cleared.
				rtf.sect.FirstPageNo = 0;
				rtf.sect.flags = tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_RESTART_PAGENO);
			}
    
			else if (RtfCmp (_string, "vertal") == 0)
			{
				// On a level marked RTF_CELL the word is ignored. Otherwise the section's vertical
				// alignment bits are cleared before the new alignment is set.
				if (!False (pGroup[group].gflags & tc.RTF_CELL))
					return 0;

				tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_VERT_ALIGN);
    			rtf.sect.flags |= tc.SF_VERT_ALIGN_TOP;
			}
    
			else if (RtfCmp (_string, "vertalc") == 0)
			{
				if (!False (pGroup[group].gflags & tc.RTF_CELL))
					return 0;

				tc.ResetUintFlag (ref rtf.sect.flags, tc.SF_VERT_ALIGN);
    			rtf.sect.flags |= tc.SF_VERT_ALIGN_CENTER;
			}
    
			else if (RtfCmp (_string, "pgndec") == 0)
    			rtf.sect.PageNumFmt = tc.PGN_DECIMAL;
    
			else if (RtfCmp (_string, "pgnucrm") == 0)
    			rtf.sect.PageNumFmt = tc.PGN_UPPER_ROMAN;
    
			else if (RtfCmp (_string, "pgnlcrm") == 0)
    			rtf.sect.PageNumFmt = tc.PGN_LOWER_ROMAN;
    
			else if (RtfCmp (_string, "pgnucltr") == 0)
    			rtf.sect.PageNumFmt = tc.PGN_UPPER_ALPHA;
    
			else if (RtfCmp (_string, "pgnlcltr") == 0)
    			rtf.sect.PageNumFmt = tc.PGN_LOWER_ALPHA;
    
			else if (RtfCmp (_string, "cols") == 0)
    			rtf.sect.columns = rtf.IntParam;

			else if (RtfCmp (_string, "linebetcol") == 0)
    			rtf.sect.flags |= tc.SF_COL_LINE;
    
			else if (RtfCmp (_string, "colsx") == 0)
    			rtf.sect.ColumnSpace = TwipsToInches (rtf.IntParam);
    
			else if (RtfCmp (_string, "colno") == 0)
    			rtf.SectColNo = rtf.IntParam - 1;
    
			else if (RtfCmp (_string, "colw") == 0)
			{
				// rtf.SectColNo comes from the last \colno, converted to a 0-based index. Widths
				// and spaces are stored only when that index fits the arrays, and they stay in
				// twips. Example: \colno2\colw3000 stores 3000 in ColWidth[1], while \colno0 gives
				// -1 and the following \colw is dropped.
				if (rtf.SectColNo < 0 || rtf.SectColNo >= rtf.sect.ColWidth.Length)
					return 0;
    			rtf.sect.ColWidth[rtf.SectColNo] = rtf.IntParam;
    			rtf.sect.flags |= tc.SF_COL_WIDTHS;
			}
    
			else if (RtfCmp (_string, "colsr") == 0)
			{
				if (rtf.SectColNo < 0 || rtf.SectColNo >= rtf.sect.ColSpace.Length)
					return 0;
    			rtf.sect.ColSpace[rtf.SectColNo] = rtf.IntParam;
    			rtf.sect.flags |= tc.SF_COL_WIDTHS;
			}
    
			else if (RtfCmp (_string, "pgwsxn") == 0 || RtfCmp (_string, "pghsxn") == 0)
			{
				// These words update only rtf.sect, whereas \paperw and \paperh also set the
				// document size.
				if (RtfCmp (_string, "pgwsxn") == 0)
    				rtf.sect.PprWidth = TwipsToInches (rtf.IntParam);
				if (RtfCmp (_string, "pghsxn") == 0)
    				rtf.sect.PprHeight = TwipsToInches (rtf.IntParam);
				SetRtfSectPaperSize (rtf);
				rtf.flags2 |= 4;
			}
    
			else if (RtfCmp (_string, "lndscpsxn") == 0)
    			rtf.sect.IsPortrait = false;
    
			else if (RtfCmp (_string, "binfsxn") == 0)
    			rtf.sect.FirstPageBin = rtf.IntParam;
    
			else if (RtfCmp (_string, "binsxn") == 0)
    			rtf.sect.bin = rtf.IntParam;

			else if (RtfCmp (_string, "rtlsect") == 0)
			{
    			// rtf.SectFlow mirrors the section's flow, and \sectd resets it to RT_NONE.
    			rtf.sect.flow = tc.RT_RTL;
    			rtf.SectFlow = tc.RT_RTL;
			}

			else if (RtfCmp (_string, "ltrsect") == 0)
			{
    			rtf.sect.flow = tc.RT_LTR;
    			rtf.SectFlow = tc.RT_LTR;
			}

			else if (RtfCmp (_string, "sectlinegrid") == 0)
    			rtf.sect.LineSpace = rtf.IntParam;
    
			else if (RtfCmp (_string, "sectspecifyl") == 0)
    			rtf.sect.flags |= tc.SF_LINE_PITCH;
    
			else if (RtfCmp (_string, "sect") == 0)
			{
				// A section break is ignored inside a table and inside a header or footer.
				if (!False (pGroup[group].InTable) || !False (e.RtfInHdrFtr))
					return 0;

				// Buffered text is sent first so the section marker comes after it. SECT_CHAR is
				// then sent on its own as a one-character buffer.
				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;

				rtf.OutBuf = new String (tc.SECT_CHAR, 1);
				rtf.OutBufLen = 1;

				if (!SendRtfText (rtf))
					return 3;

				// The new section starts with default paragraph properties. The header and footer
				// ignore flags are cleared so that each kind can be read again for this section.
				SetRtfParaDefault (rtf, pGroup);

				tc.ResetUintFlag (ref rtf.flags, RTF_IGNORE_HEADER | RTF_IGNORE_FOOTER);
				tc.ResetUintFlag (ref rtf.flags1, RTF_IGNORE_HEADERF | RTF_IGNORE_FOOTERF);
				tc.ResetUintFlag (ref rtf.flags1, LFLAG_FHDR_FFTR);
				tc.ResetUintFlag (ref rtf.flags1, LFLAG_HDR_FTR);
				rtf.ExistingHdrFtr = false;
    			// Because \chftn increments the counter before formatting, setting it to 0 makes
    			// numbering start again at 1 in the new section.
    			if (True (rtf.flags2 & RTF_FTNREST))
					rtf.FootnoteNo = 0;
			}
    
			else if (RtfCmp (_string, "header") == 0)
			{
	   			// Once a \header has been read in this section, another is skipped unless
	   			// DeletedPrevHdrFtr allows it to replace the earlier one. Headers inside a
	   			// revision table are always skipped. A skipped group marks its level with
	   			// XMG_NO_HEADER.
	   			if ((True (rtf.flags & RTF_IGNORE_HEADER) && !DeletedPrevHdrFtr (rtf, 524288))
						|| True (rtf.flags1 & RTF_IN_REVTBL))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				// Pending text is sent and paragraph defaults restored, then group is read again
				// from rtf.GroupLevel before that level is marked as a header.
				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf,pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_HEADER;
				// The header kind is announced by sending its marker character on its own, and
				// rtf.HdrFtrChar remembers which kind is open.
				rtf.HdrFtrChar = tc.PHA_HEADER;
				rtf.OutBuf = new String (tc.PHA_HEADER, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;

				// Setting RTF_IGNORE_HEADER sends any later \header in this section down the skip
				// path above until \sect clears it.
				e.RtfInHdrFtr = tc.RTF_HEADER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= (RTF_IGNORE_HEADER | RTF_HDRFTR);
				rtf.flags1 |= RTF_RIGHT_PAGE;
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "headerr") == 0)
			{
	   			// A right-page header takes the same steps as \header, using its own ignore flag
	   			// in rtf.flags1 and its own marker.
	   			if ((True (rtf.flags1 & RTF_IGNORE_HEADERR) && !DeletedPrevHdrFtr (rtf, RTF_IGNORE_HEADER_R))
						|| True (rtf.flags1 & RTF_IN_REVTBL))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf, pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_HEADER;
				rtf.HdrFtrChar = tc.PHA_FP_PAGE;
				rtf.OutBuf = new String (tc.PHA_FP_PAGE, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				e.RtfInHdrFtr = tc.RTF_HEADER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= RTF_HDRFTR;
				rtf.flags1 |= (RTF_IGNORE_HEADERR | RTF_RIGHT_PAGE);
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "headerl") == 0)
			{
	   			if ((True (rtf.flags1 & RTF_IGNORE_HEADERL) && !DeletedPrevHdrFtr (rtf, RTF_IGNORE_HEADER_L))
						|| True (rtf.flags1 & RTF_IN_REVTBL))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				// Left-page headers are read only after \facingp or when rtf.InXml is set.
				// Otherwise the group is skipped without setting XMG_NO_HEADER.
				if (False (rtf.flags1 & RTF_FACING) && !rtf.InXml)
				{
					SkipRtfGroup (rtf);
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf,pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_HEADER;
				rtf.HdrFtrChar = tc.PHA_FP_LEFT;
				rtf.OutBuf = new String (tc.PHA_FP_LEFT, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				e.RtfInHdrFtr = tc.RTF_HEADER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= RTF_HDRFTR;
				rtf.flags1 |= (RTF_IGNORE_HEADERL | RTF_RIGHT_PAGE);
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "headerf") == 0)
			{
	   			// A first-page header is also skipped when the section has no title page flag,
	   			// unless rtf.InXml is set.
	   			if ((True (rtf.flags1 & RTF_IGNORE_HEADERF) && !DeletedPrevHdrFtr (rtf, RTF_IGNORE_HEADER_F))
							|| True (rtf.flags1 & RTF_IN_REVTBL)
							||  (False (rtf.sect.flags & tc.SF_TITLE_PAGE) && !rtf.InXml))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf,pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_HEADER;
				rtf.HdrFtrChar = tc.PHA_FP_FIRST;
				rtf.OutBuf = new String (tc.PHA_FP_FIRST, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				e.RtfInHdrFtr = tc.RTF_HEADER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= RTF_HDRFTR;
				rtf.flags1 |= (RTF_RIGHT_PAGE | RTF_IGNORE_HEADERF);
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "footer") == 0)
			{
    			// Footers follow the header rules, with their own ignore flags and markers, and
    			// they set e.RtfInHdrFtr to RTF_FOOTER. A skipped footer also marks its level with
    			// XMG_NO_HEADER.
    			if ((True (rtf.flags & RTF_IGNORE_FOOTER) && !DeletedPrevHdrFtr (rtf, 1048576))
						|| True (rtf.flags1 & RTF_IN_REVTBL))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf, pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_FOOTER;
				rtf.HdrFtrChar = tc.PHA_FOOTER;
				rtf.OutBuf = new String (tc.PHA_FOOTER, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				e.RtfInHdrFtr = tc.RTF_FOOTER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= (RTF_IGNORE_FOOTER | RTF_HDRFTR);
				rtf.flags1 |= RTF_RIGHT_PAGE;
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "footerr") == 0)
			{
    			// Right-page footer: the same steps with RTF_IGNORE_FOOTERR.
    			if ((True (rtf.flags1 & RTF_IGNORE_FOOTERR) && !DeletedPrevHdrFtr (rtf, RTF_IGNORE_FOOTER_R))
							|| True (rtf.flags1 & RTF_IN_REVTBL))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf, pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_FOOTER;
				rtf.HdrFtrChar = tc.PHA_FP_FDR_PAGE;
				rtf.OutBuf = new String (tc.PHA_FP_FDR_PAGE, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				e.RtfInHdrFtr = tc.RTF_FOOTER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= RTF_HDRFTR;
				rtf.flags1 |= (RTF_IGNORE_FOOTERR | RTF_RIGHT_PAGE);
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "footerl") == 0)
			{
    			// Left-page footer: the same skip rule with RTF_IGNORE_FOOTERL.
    			if ((True (rtf.flags1 & RTF_IGNORE_FOOTERL) && !DeletedPrevHdrFtr (rtf, RTF_IGNORE_FOOTER_L))
							|| True (rtf.flags1 & RTF_IN_REVTBL))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				// As with \headerl, left-page footers need facing pages or XML input.
				if (RtfCmp (_string, "footerl") == 0 && False (rtf.flags1 & RTF_FACING) && !rtf.InXml)
				{
					SkipRtfGroup (rtf);
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
					return 3;

				SetRtfParaDefault (rtf, pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_FOOTER;
				rtf.HdrFtrChar = tc.PHA_FP_FDR_LEFT;

				rtf.OutBuf = new String (tc.PHA_FP_FDR_LEFT, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;

				e.RtfInHdrFtr = tc.RTF_FOOTER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= RTF_HDRFTR;
				rtf.flags1 |= (RTF_IGNORE_FOOTERL | RTF_RIGHT_PAGE);
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "footerf") == 0)
			{
    			// As with \headerf, first-page footers need the title page flag or XML input.
    			if ((True (rtf.flags1 & RTF_IGNORE_FOOTERF) && !DeletedPrevHdrFtr (rtf, RTF_IGNORE_FOOTER_F))
							|| True (rtf.flags1 & RTF_IN_REVTBL)
							||  (False (rtf.sect.flags & tc.SF_TITLE_PAGE)  && !rtf.InXml))
				{
					SkipRtfGroup (rtf);
					pGroup[group].XmgFlags |= tc.XMG_NO_HEADER;
					return 0;
				}

				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				SetRtfParaDefault (rtf, pGroup);
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_FOOTER;
				rtf.HdrFtrChar = tc.PHA_FP_FDR_FIRST;
				rtf.OutBuf = new String (tc.PHA_FP_FDR_FIRST, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				e.RtfInHdrFtr = tc.RTF_FOOTER;
				rtf.flags = tc.ResetUintFlag (ref rtf.flags, RTF_FIRST_FHDRFTR);
				rtf.flags |= RTF_HDRFTR;
				rtf.flags1 |= (RTF_RIGHT_PAGE | RTF_IGNORE_FOOTERF);
				pGroup[group].gflags2 |= tc.RTF_USE_FHDR;
			}
    
			else if (RtfCmp (_string, "uc") == 0)
				pGroup[group].UcIgnoreCount = rtf.IntParam;

			else if (RtfCmp (_string, "u") == 0)
				DoRtfUnicodeChar (rtf, group);
    
			else if (RtfCmp (_string, "upr") == 0)
				pGroup[group].gflags2 |= tc.RTF_UPR_FIRST;
    
			else if (RtfCmp (_string, "ud") == 0)
				pGroup[group].gflags2 |= tc.RTF_UD_FIRST;
    
			else if (RtfCmp (_string, "fonttbl") == 0)
			{
				// The destination readers return 1 or 2 on failure, and the method passes that
				// code on. Any other result counts as success, and the word ends with 0.
				int res = ReadRtfFontTable (rtf);
    			switch (res)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}
    
			else if (RtfCmp (_string, "sscontainer") == 0)
    			rtf.TopColorGroup = tc.PHA_CONTAINER_PG;
    
			else if (RtfCmp (_string, "colortbl") == 0)
			{
				int res = ReadRtfColorTable (rtf);
				switch (res)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}
    
			else if (RtfCmp (_string, "deff") == 0)
			{
				// A negative default font number is clamped to 0.
				int _long = rtf.IntParam;
			
				if (_long < 0)
					_long = 0;
    			pGroup[group].DefFont = _long;
			}

			else if (RtfCmp (_string, "stylesheet") == 0)
			{
				if (True (pGroup[group].gflags2 & tc.RTF_UPR_FIRST) && False (pGroup[group].gflags2 & tc.RTF_UD_FIRST))
				{
					SkipRtfGroup (rtf);
					return 0;
				}

    			pGroup[group].gflags |= tc.RTF_IN_STYLESHEET;
			}

			else if (RtfCmp (_string, "s") == 0)
			{
				// Negative style numbers become 0. Inside the stylesheet the number names the
				// style being defined. In body text, InitGroupFromStyle loads that style's
				// properties into the current level.
				if (rtf.IntParam < 0)
					rtf.IntParam = 0;
    			if (True (pGroup[group].gflags & tc.RTF_IN_STYLESHEET))
					pGroup[group].ParaStyId = rtf.IntParam;
    			else
					InitGroupFromStyle (rtf, rtf.IntParam, tc.STY_PARA, false);
			}
    
			else if (RtfCmp (_string, "cs") == 0)
			{
				// Inside the stylesheet, \cs also sets RTF_IN_DSTYLE on the level.
				if (True (pGroup[group].gflags & tc.RTF_IN_STYLESHEET))
				{
					pGroup[group].CharStyId = rtf.IntParam;
					pGroup[group].gflags |= tc.RTF_IN_DSTYLE;
				}
				else
					InitGroupFromStyle (rtf, rtf.IntParam, tc.STY_CHAR, false);
			}
    
			else if (RtfCmp (_string, "ts") == 0)
			{
				// Outside the stylesheet \ts is ignored. Inside it, the level is flagged and the
				// rest of the group is skipped.
				if (!True (pGroup[group].gflags & tc.RTF_IN_STYLESHEET))
					return 0;

				pGroup[group].gflags2 |= tc.RTF_TS_STYLE;
				SkipRtfGroup (rtf);
			}
    
			else if (RtfCmp (_string, "contextualspace") == 0)
			{
    			// group is read again from rtf.GroupLevel before the flag and mask are set.
    			group = rtf.GroupLevel;
    			pGroup[group].flags |= tc.RTF_CONTEXSPACE;
    			pGroup[group].ParaMask |= tc.PAGM_EXT_HTML;
			}
			else if (RtfCmp (_string, "snext") == 0)
			{
				if (!True (pGroup[group].gflags & tc.RTF_IN_STYLESHEET))
					return 0;
    			pGroup[group].NextStyId = rtf.IntParam;
			}
    
			else if (RtfCmp (_string, "object") == 0)
			{
				int res = ReadRtfObject (rtf);
				switch (res)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}

			else if (RtfCmp (_string, "shp") == 0)
			{
				// rtf.ShpGroup records the level at which the shape or shape group began.
				rtf.ShpGroup = group;
    			pGroup[group].gflags |= tc.RTF_IN_SHP;
			}
    
			else if (RtfCmp (_string, "shpgrp") == 0)
			{
				rtf.ShpGroup = group;
    			pGroup[group].gflags |= tc.RTF_IN_SHPGRP;
			}
    
			else if (RtfCmp (_string, "shpinst") == 0)
			{
				// \shpinst is read as a single shape or as a shape group, depending on which word
				// opened the level. With neither, nothing happens.
				if (True (pGroup[group].gflags & tc.RTF_IN_SHP))
					ReadRtfShape (rtf);
				else if (True (pGroup[group].gflags & tc.RTF_IN_SHPGRP))
					ReadRtfShpGrp (rtf);
			}

			else if (RtfCmp (_string, "shprslt") == 0)
			{
				// On a cell level outside any shape, the picture is extracted only if a \shppict
				// was seen. Inside a shape group, or when no picture was seen, the group is
				// skipped. Otherwise an open row outside a table has its row, cell and last-x ids
				// cleared. The group is then skipped if a row is still open, or else kept and
				// marked RTF_SHPRSLT.
				if (True (pGroup[group].gflags & tc.RTF_CELL)
						&& False (pGroup[group].gflags & tc.RTF_IN_SHP)
						&& False (pGroup[group].gflags & tc.RTF_IN_SHPGRP))
				{
					if (!True (rtf.flags & tc.RTF_HAS_PICT))
						return 0;
					ExtractRtfPict (rtf);
				}
				else if (True (pGroup[group].gflags & tc.RTF_IN_SHPGRP))
					SkipRtfGroup (rtf);
				else if (False (rtf.flags & tc.RTF_HAS_PICT))
					SkipRtfGroup (rtf);
				else
				{
    				if (!pGroup[group].InTable && e.RtfCurRowId > 0)
        				e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;

					if (e.RtfCurRowId > 0)
						SkipRtfGroup (rtf);
					else
						pGroup[group].gflags |= tc.RTF_SHPRSLT;
				}
			}
    
			else if (RtfCmp (_string, "shppict") == 0)
			{
				// Inside a shape the word is ignored. Elsewhere RTF_HAS_PICT records that a shape
				// picture exists, which decides how \nonshppict, \shprslt and \sv are handled.
				if  (True (pGroup[group].gflags & tc.RTF_IN_SHP))
					return 0;

				rtf.flags |= RTF_HAS_PICT;
			}
    
			else if (RtfCmp (_string, "nonshppict") == 0)
			{
				// A \nonshppict group is read only when no \shppict picture was seen first.
				// Otherwise it is skipped.
				if (False (rtf.flags & RTF_HAS_PICT))
					return 0;
				SkipRtfGroup (rtf);
			}
    
			else if (RtfCmp (_string, "sn") == 0)
			{
				// The shape property name is read, and only fillBlip is acted on. It marks this
				// level, and its parent when there is one, as using a picture fill.
				string key;
				ReadRtfShapeParam (rtf, out key);

				if (strcmpi (key, "fillBlip") != 0)
					return 0;
    			if (group > 0)
					pGroup[group-1].shape.FrmFlags |= tc.PHA_FILL_PICT;
    			pGroup[group].shape.FrmFlags |= tc.PHA_FILL_PICT;
			}
    
			else if (RtfCmp (_string, "sv") == 0)
			{
				// Property values are read as pictures only when RTF_HAS_PICT is set; otherwise
				// they are skipped. If the fill flag, a valid fill picture and a current paragraph
				// frame are all present, that frame becomes a text box filled with the picture
				// instead of a colour.
				if (True (rtf.flags & RTF_HAS_PICT))
				{
					ReadRtfShapeProp (rtf, "pict");

					if (!True (pGroup[group].shape.FrmFlags & tc.PHA_FILL_PICT)  ||  pGroup[group].shape.FillPict <= 0
							|| e.RtfParaFID <= 0)
						return 0;

					e.ParaFrame[e.RtfParaFID].ShapeType = tc.PHA_SHAPE_TEXT_BOX;
					tc.ResetUintFlag (ref e.ParaFrame[e.RtfParaFID].flags, tc.PHA_FILL_COLOR);
					e.ParaFrame[e.RtfParaFID].flags |= tc.PHA_FILL_PICT;
					e.ParaFrame[e.RtfParaFID].FillPict = pGroup[group].shape.FillPict;
				}
				else
					SkipRtfGroup (rtf);
			}
    
			else if (RtfCmp (_string, "ssanimseq") == 0)
				pGroup[group].gflags |= tc.RTF_IN_ANIMREC;
    
			else if (RtfCmp (_string, "ssanimloops") == 0)
			{
				// Either animation parameter marks the level as holding animation data.
				pGroup[group].AnimLoops = rtf.IntParam;
				pGroup[group].gflags |= tc.RTF_READ_ANIMREC;
			}
    
			else if (RtfCmp (_string, "ssanimdelay") == 0)
			{
				pGroup[group].AnimDelay = rtf.IntParam;
				pGroup[group].gflags |= tc.RTF_READ_ANIMREC;
			}
    
			else if (RtfCmp (_string, "pict") == 0 || RtfCmp (_string, "sscontrol") == 0)
			{
				// \pict and \sscontrol are both read by ReadRtfPicture, and its failure codes are
				// passed on.
				int res = ReadRtfPicture (rtf, 0, 0);
				switch (res)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}
    
			else if (RtfCmp (_string, "sslinkpictw") == 0)
				pGroup[group].LinkPictWidth = rtf.IntParam;
    
			else if (RtfCmp (_string, "sslinkpicth") == 0)
				pGroup[group].LinkPictHeight = rtf.IntParam;

			else if (RtfCmp (_string, "subpictid") == 0)
			{
				// The picture id applies only to the single PICT_CHAR sent here. Earlier text is
				// sent first, and the id is reset to 0 after the send so that following text does
				// not carry it.
				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
					return 3;
				group = rtf.GroupLevel;
				pGroup[group].PictId = rtf.IntParam;
				rtf.OutBuf = new String (tc.PICT_CHAR, 1);
				rtf.OutBufLen = 1;
				if (!SendRtfText (rtf))
					return 3;
				pGroup[group].PictId = 0;
			}
    
			else if (RtfCmp (_string, "tc") == 0)
			{
				// A TC entry field starts on this level with no field code. Unless WF7_HIDE_TC is
				// set, the hidden attribute is removed so the entry text stays visible.
				pGroup[group].FieldId = tc.PHA_TC_ENTRY_FIELD;
				rtf.FieldCode = null;
				if (False (e.TerFlags7 & tc.WF7_HIDE_TC))
					tc.ResetUintFlag (ref pGroup[group].style, tc.CFM_HIDDEN);
			}
    
			else if (RtfCmp (_string, "tcl") == 0)
			{
				// \tcl outside a TC entry is ignored. The level number goes into the field code
				// string; for example \tcl2 gives "\tcl2". Unhiding then walks outward through
				// enclosing levels while they belong to the same TC entry.
				if (pGroup[group].FieldId != tc.PHA_TC_ENTRY_FIELD)
					return 0;
				rtf.FieldCode = "\\tcl" + rtf.IntParam.ToString ();
				if (False (e.TerFlags7 & tc.WF7_HIDE_TC))
				{
					for (int x = group; x >= 0; x--)
					{
						if (pGroup[x].FieldId != tc.PHA_TC_ENTRY_FIELD)
							break;
						tc.ResetUintFlag (ref pGroup[x].style, tc.CFM_HIDDEN);
					}
				}
			}

			else if (RtfCmp (_string, "xe") == 0)
			{
				// When the previous field was an index entry, a space is added to the buffer and
				// sent before the new entry begins.
				if (rtf.PrevField == tc.PHA_FP_INDEX_ENTRY_FIELD)
				{
					rtf.OutBuf += ' ';
					rtf.OutBufLen++;
					if (!SendRtfText (rtf))
						return 3;
				}
				pGroup[group].FieldId = tc.PHA_FP_INDEX_ENTRY_FIELD;
			}
    
			else if (RtfCmp (_string, "plain") == 0)
    			SetRtfFontDefault (rtf, pGroup);
    
			else if (RtfCmp (_string, "loch") == 0)
    			pGroup[group].CharType = tc.CHAR_LOW_ANSI;
    
			else if (RtfCmp (_string, "hich") == 0)
				pGroup[group].CharType = tc.CHAR_HIGH_ANSI;

			else if (RtfCmp (_string, "dbch") == 0)
    			pGroup[group].CharType = tc.CHAR_DOUBLE;

			else if (RtfCmp (_string, "fcs") == 0)
    			pGroup[group].SaRun = True (rtf.IntParam);
    
			else if (RtfCmp (_string, "cchs") == 0)
			{
				// Character sets above 255 become MAC_CHARSET, and the value is copied into the
				// double-byte and high-ANSI slots as well.
				pGroup[group].CharSet = rtf.IntParam;
				if (pGroup[group].CharSet > 255)
    				pGroup[group].CharSet = MAC_CHARSET;
				pGroup[group].CharSetDB = pGroup[group].CharSet;
				pGroup[group].CharSetHi = pGroup[group].CharSet;
			}
    
			else if (RtfCmp (_string, "rtlch") == 0)
			{
				// Switching to right-to-left turns a double-byte character type into low ANSI.
				// e.RtfUsesCharFlow records that the stream sets character direction.
				pGroup[group].rtlch = true;
				pGroup[group].CharFlow = tc.RT_RTL;
    			if (pGroup[group].CharType == tc.CHAR_DOUBLE)
					pGroup[group].CharType = tc.CHAR_LOW_ANSI;
    			e.RtfUsesCharFlow = true;
			}
    
			else if (RtfCmp (_string, "ltrch") == 0)
			{
				pGroup[group].rtlch = false;
				pGroup[group].CharFlow = tc.RT_LTR;
				e.RtfUsesCharFlow = true;
			}
    
			else if (RtfCmp (_string, "f") == 0 || RtfCmp (_string, "af") == 0)
			{
				// Font numbers below RTF_UNICODE_FONTS index the font table directly. Larger or
				// negative numbers are searched for by FontId from RTF_UNICODE_FONTS upward. If no
				// slot matches, x ends at z.MaxRtfFonts and the word changes nothing.
				int n = rtf.IntParam;
				z = GetRtfGroup (rtf);
				bool useTypeFace = true;
				group = rtf.GroupLevel;

				int x;
				if (n >= 0 && n < tc.RTF_UNICODE_FONTS)
					x = n;
				else
				{
					x = tc.RTF_UNICODE_FONTS;
					while (x < z.MaxRtfFonts)
					{
						if (z.font[x].InUse && z.font[x].FontId == n)
							break;
						x++;
					}
				}

				if (x < z.MaxRtfFonts)
				{
					// The character type and direction set by \loch, \hich, \dbch and \rtlch
					// decide which face fields receive the font. Right-to-left sets the
					// complex-script fields, double-byte the DB fields, left-to-right low ANSI the
					// main fields, and high ANSI the Hi fields. In the double-byte and high-ANSI
					// cases, \f, but not \af, also updates the main fields.
					if (pGroup[group].rtlch)
					{
						pGroup[group].TypeFaceCs = z.font[x].name;
						pGroup[group].FontFamilyCs = z.font[x].family;
						pGroup[group].CharSetCs = z.font[x].CharSet;
					}

					if (pGroup[group].CharType == tc.CHAR_DOUBLE)
					{
						pGroup[group].TypeFaceDB = z.font[x].name;
						pGroup[group].FontFamilyDB = z.font[x].family;
						pGroup[group].CharSetDB = z.font[x].CharSet;
						if (RtfCmp (_string, "f") == 0)
						{
							pGroup[group].TypeFace = z.font[x].name;
							pGroup[group].FontFamily = z.font[x].family;
							pGroup[group].CharSet = z.font[x].CharSet;
						}
					}
					else if (!pGroup[group].rtlch && pGroup[group].CharType == tc.CHAR_LOW_ANSI)
					{
						pGroup[group].TypeFace = z.font[x].name;
						pGroup[group].FontFamily = z.font[x].family;
						pGroup[group].CharSet = z.font[x].CharSet;
						// A low-ANSI font with a Japanese or Chinese character set falls back to
						// ANSI_CHARSET unless the level's language is Asian.
						switch (pGroup[group].CharSet)
						{
							case SHIFTJIS_CHARSET:
							case GB2312_CHARSET:
							case CHINESEBIG5_CHARSET:
								if (!IsAsianLang (pGroup[group].lang))
    								pGroup[group].CharSet = ANSI_CHARSET;
								break;
						}
					}
					else if (pGroup[group].CharType == tc.CHAR_HIGH_ANSI)
					{
						pGroup[group].TypeFaceHi = z.font[x].name;
						pGroup[group].FontFamilyHi = z.font[x].family;
						pGroup[group].CharSetHi = z.font[x].CharSet;
						if (RtfCmp (_string, "f") == 0)
						{
							pGroup[group].TypeFace = z.font[x].name;
							pGroup[group].FontFamily = z.font[x].family;
							pGroup[group].CharSet = z.font[x].CharSet;
						}
					}
					else if (RtfCmp (_string, "f") == 0)
					{
						pGroup[group].TypeFace = z.font[x].name;
						pGroup[group].FontFamily = z.font[x].family;
						pGroup[group].CharSet = z.font[x].CharSet;
    					if (!pGroup[group].rtlch)
						{
							pGroup[group].TypeFaceHi = z.font[x].name;
							pGroup[group].FontFamilyHi = z.font[x].family;
							pGroup[group].CharSetHi = z.font[x].CharSet;
							pGroup[group].TypeFaceDB = z.font[x].name;
							pGroup[group].FontFamilyDB = z.font[x].family;
							pGroup[group].CharSetDB = z.font[x].CharSet;
						}
						pGroup[group].TypeFaceCs = z.font[x].name;
						pGroup[group].FontFamilyCs = z.font[x].family;
						pGroup[group].CharSetCs = z.font[x].CharSet;
					}

					// The mask bit records which font property was given explicitly. Double-byte
					// or associated runs (SaRun) and right-to-left text use their own bits instead
					// of STYM_FACE.
					useTypeFace = true;

					if (pGroup[group].CharType == tc.CHAR_DOUBLE || pGroup[group].SaRun)
					{
    					pGroup[group].CharMask |= tc.STYM_DOUBLE_BYTE;
    					useTypeFace = false;
					}

					if (pGroup[group].rtlch)
					{
    					pGroup[group].CharMask |= tc.STYM_RTL_CHAR;
    					useTypeFace = false;
					}

					if (useTypeFace)
    					pGroup[group].CharMask |= tc.STYM_FACE;
				}
			}

			else if (RtfCmp (_string, "fs") == 0)
			{
				group = rtf.GroupLevel;
				// The size is stored unconverted in PointSize2, and STYM_POINTSIZE marks it as
				// given.
				pGroup[group].PointSize2 = rtf.IntParam;
				pGroup[group].CharMask |= tc.STYM_POINTSIZE;
			}

			else if (RtfCmp (_string, "sscharaux") == 0)
			{
				group = rtf.GroupLevel;
				// The aux id is kept only outside HTML mode and outside region fields.
				if (!e.HtmlMode && pGroup[group].FieldId != tc.PHA_FP_REGION_FIELD)
					pGroup[group].AuxId = rtf.IntParam;
			}

			else if (RtfCmp (_string, "cf") == 0)	/* color foreground */
			{
				z = GetRtfGroup (rtf);
				pColor = z.color;
				group = rtf.GroupLevel;
				// A missing parameter and an index beyond the colour table both select entry 0. In
				// groups with EXT_HTML_FLAGS an automatic colour is replaced by black.
				if (rtf.param.Length == 0)
					rtf.IntParam = 0;
				if (rtf.IntParam >= z.TotalRtfColors)
					rtf.IntParam = 0;	// treat invalid control word values as zero
				
				if (rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
				{
					pGroup[group].TextColor = pColor[rtf.IntParam].color;
					if (True (pGroup[group].flags & EXT_HTML_FLAGS) && IsSameColor (pGroup[group].TextColor, tc.CLR_AUTO))
						pGroup[group].TextColor = tc.CLR_BLACK;
    
					pGroup[group].CharMask |= tc.STYM_COLOR;
				}
			}

			else if (RtfCmp (_string, "ulc") == 0)	/* color underline */
			{
				z = GetRtfGroup (rtf);
				pColor = z.color;
				group = rtf.GroupLevel;
				// For the underline colour a missing parameter means entry 0, and an out-of-range
				// index leaves the colour unchanged.
				if (rtf.param.Length == 0)
					rtf.IntParam = 0;
				if (rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
					pGroup[group].UlineColor = pColor[rtf.IntParam].color;
			}
    
			else if (RtfCmp (_string, "chbghoriz") == 0 || RtfCmp (_string, "chbgvert") == 0
						|| RtfCmp (_string, "chbgfdiag") == 0 || RtfCmp (_string, "chbgbdiag") == 0
						|| RtfCmp (_string, "chbgcross") == 0 || RtfCmp (_string, "chbgdcross") == 0
						|| RtfCmp (_string, "chbgdkhoriz") == 0 || RtfCmp (_string, "chbgdkvert") == 0
						|| RtfCmp (_string, "chbgdkfdiag") == 0 || RtfCmp (_string, "chbgdkbdiag") == 0
						|| RtfCmp (_string, "chbgdkcross") == 0 || RtfCmp (_string, "chbgdkdcross") == 0)
				pGroup[group].CharBkPat = tc.PAT_CLR_BK;

			else if (RtfCmp (_string, "chcfpat") == 0 || RtfCmp (_string, "chcbpat") == 0)
			{
				z = GetRtfGroup (rtf);
				pColor = z.color;
				group = rtf.GroupLevel;
				if (rtf.param.Length == 0)
					rtf.IntParam = 0;
				// Out-of-range indexes are ignored. For the background, an entry 0 that is
				// automatic becomes white. In groups with EXT_HTML_FLAGS the background is then
				// set to white whatever the index.
				if (rtf.IntParam < 0 || rtf.IntParam >= z.TotalRtfColors)
					return 0;

				if (RtfCmp (_string, "chcfpat") == 0)
    				pGroup[group].CharPatFC = pColor[rtf.IntParam].color;
				else
				{
    				if (rtf.IntParam == 0 && pColor[0].color == tc.CLR_AUTO)
						pGroup[group].CharPatBC = tc.CLR_WHITE;
					else
    					pGroup[group].CharPatBC = pColor[rtf.IntParam].color;
					if (!True (pGroup[group].flags & EXT_HTML_FLAGS))
						return 0;
    				pGroup[group].CharPatBC = tc.CLR_WHITE;
				}
			}
    
			else if (RtfCmp (_string, "cb") == 0 || RtfCmp (_string, "highlight") == 0) /* color background */
			{
				z = GetRtfGroup (rtf);
				pColor = z.color;
				group = rtf.GroupLevel;

				// Index 0, which includes a missing parameter, restores the editor's default text
				// background. An out-of-range nonzero index leaves the colour as it was, but
				// STYM_HILITE is set in every case.
				if (rtf.param.Length == 0)
					rtf.IntParam = 0;
				if (rtf.IntParam == 0)
					pGroup[group].TextBkColor = e.TextDefBkColor;
				else if (rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
					pGroup[group].TextBkColor = pColor[rtf.IntParam].color;

				pGroup[group].CharMask |= tc.STYM_HILITE;
			}
    
			else if (RtfCmp (_string, "b") == 0)
			{
				group = rtf.GroupLevel;
				// Most character attributes below toggle the same way. A nonzero parameter sets
				// the style bit. Zero clears it and also records it in StyleOff, so an explicit
				// off can be told apart from never set. StyleMask records that the attribute was
				// given either way.
				if (True (True (rtf.IntParam)))
					pGroup[group].style |= tc.CFM_BOLD;
				else
				{
					pGroup[group].style &= ~tc.CFM_BOLD;
					pGroup[group].StyleOff |= tc.CFM_BOLD;
				}
    			pGroup[group].StyleMask |= tc.CFM_BOLD;
			}

			else if (RtfCmp (_string, "sshlink") == 0)
			{
				group = rtf.GroupLevel;
				// \sshlink only sets or clears CFM_OUTLINE, without touching StyleOff or
				// StyleMask.
				if (True (True (rtf.IntParam)))
					pGroup[group].style |= tc.CFM_OUTLINE;
				else
					pGroup[group].style &= ~tc.CFM_OUTLINE;
			}
    
			else if (RtfCmp (_string, "i") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_ITALIC;
				else
				{
					pGroup[group].style &= ~tc.CFM_ITALIC;
					pGroup[group].StyleOff |= tc.CFM_ITALIC;
				}
    			pGroup[group].StyleMask |= tc.CFM_ITALIC;
			}
    
			else if (RtfCmp (_string, "v") == 0)
			{
				group = rtf.GroupLevel;
				// Inside a TC entry, hiding is applied to this level and to each enclosing level
				// of the same entry. This mirrors the unhiding done by \tc and \tcl.
				if (True (rtf.IntParam) && pGroup[group].FieldId == tc.PHA_TC_ENTRY_FIELD)
				{
					for (int x = group; x >= 0 && pGroup[x].FieldId == tc.PHA_TC_ENTRY_FIELD; x--)
						pGroup[x].style |= tc.CFM_HIDDEN;
				}
				else if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_HIDDEN;
				else
					pGroup[group].style &= ~tc.CFM_HIDDEN;
    			pGroup[group].StyleMask |= tc.CFM_HIDDEN;
			}
    
			else if (RtfCmp (_string, "dn") == 0)
			{
				group = rtf.GroupLevel;
				// A parameter written as "0" gives no offset. Otherwise an IntParam of 0 defaults
				// to 6. The value is treated as half-points, so with 20 twips per point \dn6 gives
				// an offset of -60 twips.
				if (rtf.param == "0")
    				pGroup[group].offset = 0;
				else
				{
    				if (rtf.IntParam == 0)
						rtf.IntParam = 6;
    				pGroup[group].offset = -PointsToTwips (rtf.IntParam) / 2;
				}
    			pGroup[group].CharMask |= tc.STYM_OFFSET;
			}
    
			else if (RtfCmp (_string, "sub") == 0)
			{
				group = rtf.GroupLevel;
				// Subscript is only ever set here. \nosupersub clears it together with
				// superscript.
				pGroup[group].style |= tc.CFM_SUBSCRIPT;
				pGroup[group].StyleMask |= tc.CFM_SUBSCRIPT;
			}
    
			else if (RtfCmp (_string, "nosupersub") == 0)
			{
				pGroup[group].style = tc.ResetUintFlag (ref pGroup[group].style, tc.CFM_SUBSCRIPT | tc.CFM_SUPERSCRIPT);
				pGroup[group].StyleMask |= tc.CFM_SUBSCRIPT | tc.CFM_SUPERSCRIPT;
			}
    
			else if (RtfCmp (_string, "strike") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_STRIKEOUT;
				else
				{
					pGroup[group].style &= ~tc.CFM_STRIKEOUT;
					pGroup[group].StyleOff |= tc.CFM_STRIKEOUT;
				}
				pGroup[group].StyleMask |= tc.CFM_STRIKEOUT;
			}

			else if (RtfCmp (_string, "striked") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_DBLSTRIKE;
				else
				{
					pGroup[group].style &= ~tc.CFM_DBLSTRIKE;
					pGroup[group].StyleOff |= tc.CFM_DBLSTRIKE;
				}
				pGroup[group].StyleMask |= tc.CFM_DBLSTRIKE;
			}
    
			else if (RtfCmp (_string, "protect") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_PROTECTED;
				else
				{
					pGroup[group].style &= ~tc.CFM_PROTECTED;
					pGroup[group].StyleOff |= tc.CFM_PROTECTED;
				}
    			pGroup[group].StyleMask |= tc.CFM_PROTECTED;
			}
    
			else if (RtfCmp (_string, "ul") == 0 || RtfCmp (_string, "ulw") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_UNDERLINE;
				else
				{
					pGroup[group].style &= ~tc.CFM_UNDERLINE;
					pGroup[group].StyleOff |= tc.CFM_UNDERLINE;
				}
    			pGroup[group].StyleMask |= tc.CFM_UNDERLINE;
			}

			else if (RtfCmp (_string, "uld") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_UNDERLINETYPE;
				else
				{
					pGroup[group].style &= ~tc.CFM_UNDERLINETYPE;
					pGroup[group].StyleOff |= tc.CFM_UNDERLINETYPE;
				}
    			pGroup[group].StyleMask |= tc.CFM_UNDERLINETYPE;
			}

			else if (RtfCmp (_string, "uldb") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_WORD_UNDERLINE;
				else
				{
					pGroup[group].style &= ~tc.CFM_WORD_UNDERLINE;
					pGroup[group].StyleOff |= tc.CFM_WORD_UNDERLINE;
				}
    			pGroup[group].StyleMask |= tc.CFM_WORD_UNDERLINE;
			}

			else if (RtfCmp (_string, "embo") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_EMBOSS;
				else
				{
					pGroup[group].style &= ~tc.CFM_EMBOSS;
					pGroup[group].StyleOff |= tc.CFM_EMBOSS;
				}
    			pGroup[group].StyleMask |= tc.CFM_EMBOSS;
			}
    
			else if (RtfCmp (_string, "ulnone") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].style &= ~(tc.CFM_UNDERLINE | tc.CFM_WORD_UNDERLINE);
				pGroup[group].StyleOff |= tc.CFM_UNDERLINE | tc.CFM_WORD_UNDERLINE;
				pGroup[group].StyleMask |= tc.CFM_UNDERLINE | tc.CFM_WORD_UNDERLINE;
			}
    
			else if (RtfCmp (_string, "expnd") == 0)
			{
				// Expansion given in quarter points is converted to twips at 5 twips per quarter
				// point. \expnd4 gives 20, and \expnd-1 gives -5.
				pGroup[group].expand = rtf.IntParam * 20 / 4;
				pGroup[group].CharMask |= tc.STYM_EXPAND;
			}
    
			else if (RtfCmp (_string, "expndtw") == 0)
			{
				// \expndtw is already in twips and is stored as given.
				pGroup[group].expand = rtf.IntParam;
				pGroup[group].CharMask |= tc.STYM_EXPAND;
			}
    
			else if (RtfCmp (_string, "charscalex") == 0)
			{
				// Horizontal scale is stored as the difference from 100 percent: \charscalex150
				// gives 50 and \charscalex100 gives 0.
				pGroup[group].CharScaleX = rtf.IntParam - 100;
				pGroup[group].CharMask |= tc.STYM_SCALEX;
			}
    
			else if (RtfCmp (_string, "up") == 0)
			{
				group = rtf.GroupLevel;
				if (rtf.param == "0")
    				pGroup[group].offset = 0;
				else
				{
    				if (rtf.IntParam == 0)
						rtf.IntParam = 6;
    				pGroup[group].offset = PointsToTwips (rtf.IntParam) / 2;
				}
    			pGroup[group].CharMask |= tc.STYM_OFFSET;
			}
    
			else if (RtfCmp (_string, "super") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].style |= tc.CFM_SUPERSCRIPT;
				pGroup[group].StyleMask |= tc.CFM_SUPERSCRIPT;
			}
    
			else if (RtfCmp (_string, "scaps") == 0 || RtfCmp (_string, "caps") == 0)
			{
				group = rtf.GroupLevel;
				// _long holds the style bit chosen by the word, and the toggle then follows the \b
				// pattern.
				int _long = RtfCmp (_string, "scaps") == 0 ? tc.CFM_SMALLCAPS : tc.CFM_CAPS;
				if (True (rtf.IntParam))
					pGroup[group].style |= _long;
				else
				{
    				pGroup[group].style &= ~_long;
    				pGroup[group].StyleOff |= _long;
				}
    			pGroup[group].StyleMask |= _long;
			}
    
			else if (RtfCmp (_string, "ssleftline") == 0)
			{
				group = rtf.GroupLevel;
				if (True (rtf.IntParam))
					pGroup[group].style |= tc.CFM_SSLEFTLINE;
				else
				{
    				pGroup[group].style &= ~tc.CFM_SSLEFTLINE;
    				pGroup[group].StyleOff |= tc.CFM_SSLEFTLINE;
				}
    			pGroup[group].StyleMask |= tc.CFM_SSLEFTLINE;
			}
    
			else if (RtfCmp (_string, "tab") == 0)
			{
				// The tab character is only added to the buffer and goes out with the next send.
				// That is why \tab is exempt from the early send at the top.
				rtf.OutBuf = rtf.OutBuf + new String ('\t', 1);
				rtf.OutBufLen++;
			}
			else if (RtfCmp (_string, "chpgn") == 0)
			{
				// Buffered text is sent first. Then "1" is sent marked with PHA_FP_PAGENO_FIELD,
				// and the field id is cleared afterwards so that only this character carries it. A
				// failed send here returns 1.
				if (rtf.OutBufLen > 0 && !SendRtfText (rtf))
    				return 1;
				rtf.OutBuf = "1";
				rtf.OutBufLen = 1;
				rtf.group[group].FieldId = tc.PHA_FP_PAGENO_FIELD;
				if (!SendRtfText (rtf))
    				return 1;
				rtf.group[group].FieldId = tc.PHA_NONE;
			}
    
			else if (RtfCmp (_string, "page") == 0)
			{
				// A page break is dropped inside tables, headers, footers and shapes. Otherwise
				// PAGE_CHAR is added and sent along with any buffered text.
				if (!False (pGroup[group].InTable) || !False (e.RtfInHdrFtr) || !False (pGroup[group].gflags & tc.RTF_IN_SHP))
					return 0;

				rtf.OutBuf = rtf.OutBuf + new String (tc.PAGE_CHAR, 1);
				rtf.OutBufLen++;

				if (!SendRtfText (rtf))
					return 3;
			}
    
			else if (RtfCmp (_string, "column") == 0)
			{
				// Column breaks are dropped inside tables. Otherwise the break character is only
				// added to the buffer and goes out with the next send.
				if (!False (pGroup[group].InTable))
					return 0;
				rtf.OutBuf = rtf.OutBuf + new String ('\u0016', 1);
				rtf.OutBufLen++;
			}
    
			else if (RtfCmp (_string, "zwnj") == 0)
			{
				// \zwnj adds PARA_BREAK_SEC_CHAR and sends the buffer at once.
				rtf.OutBuf = rtf.OutBuf + new String (tc.PARA_BREAK_SEC_CHAR, 1);
				rtf.OutBufLen++;
				if (!SendRtfText (rtf)) 
					return 3;
			}
    
			else if (RtfCmp (_string, "par") == 0 || RtfCmp (_string, "line") == 0
						|| RtfCmp (_string, "lbr") == 0)
			{
				// \par ends with e.ParaChar, while \line and \lbr add a line-break character. \lbr
				// also stores its parameter in CharId, which is reset after the send so that only
				// this character carries it.
				if (RtfCmp (_string, "par") == 0)
					rtf.OutBuf = rtf.OutBuf + new String (e.ParaChar, 1);
				else
				{
					rtf.OutBuf = rtf.OutBuf + new String ('\u000F', 1);
					if (RtfCmp (_string, "lbr") == 0)
						pGroup[group].CharId = rtf.IntParam;
				}
				rtf.OutBufLen++;
				if (!SendRtfText (rtf))
					return 3;
				pGroup[group].CharId = tc.PHA_NONE;
			}
    
			else if (RtfCmp (_string, "pard") == 0)
    			SetRtfParaDefault (rtf, pGroup);
    
			else if (RtfCmp (_string, "ql") == 0)
			{
				group = rtf.GroupLevel;
				// Each alignment word clears the other alignment flags before setting its own, so
				// the last alignment word in a paragraph wins.
				pGroup[group].flags &= ~(tc.RTF_JUSTIFY | tc.RTF_ALIGN_RIGHT | tc.RTF_ALIGN_JUST);
				pGroup[group].flags |= tc.RTF_ALIGN_LEFT;
				pGroup[group].ParaMask |= tc.PAGM_ALIGN;
			}
    
			else if (RtfCmp (_string, "qr") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].flags &= ~(tc.RTF_JUSTIFY | tc.RTF_ALIGN_LEFT | tc.RTF_ALIGN_JUST);
				pGroup[group].flags |= tc.RTF_ALIGN_RIGHT;
				pGroup[group].ParaMask |= tc.PAGM_ALIGN;
			}
    
			else if (RtfCmp (_string, "qc") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].flags &= ~(tc.RTF_JUSTIFY | tc.RTF_ALIGN_LEFT | tc.RTF_ALIGN_RIGHT);
				pGroup[group].flags |= tc.RTF_ALIGN_JUST;
				pGroup[group].ParaMask |= tc.PAGM_ALIGN;
			}

			else if (RtfCmp (_string, "rtlpar") == 0)
			{
				// \rtlpar also right-aligns the paragraph and marks both alignment and flow as
				// given. \ltrpar changes only the flow.
				pGroup[group].flow = tc.RT_RTL;
				pGroup[group].flags &= ~(tc.RTF_JUSTIFY | tc.RTF_ALIGN_LEFT);
				pGroup[group].flags |= tc.RTF_ALIGN_RIGHT;
				pGroup[group].ParaMask |= tc.PAGM_ALIGN | tc.PAGM_FLOW;
			}

			else if (RtfCmp (_string, "ltrpar") == 0)
			{
				pGroup[group].flow = tc.RT_LTR;
				pGroup[group].ParaMask |= tc.PAGM_ALIGN | tc.PAGM_FLOW;
			}
    
			else if (RtfCmp (_string, "qj") == 0 || RtfCmp (_string, "qk") == 0)
			{
				// \qj and \qk both select full justification.
				group = rtf.GroupLevel;
				pGroup[group].flags &= ~(tc.RTF_ALIGN_RIGHT | tc.RTF_ALIGN_LEFT | tc.RTF_ALIGN_JUST);
				pGroup[group].flags |= tc.RTF_JUSTIFY;
				pGroup[group].ParaMask |= tc.PAGM_ALIGN;
			}
    
			else if (RtfCmp (_string, "fi") == 0)
			{
				group = rtf.GroupLevel;
				// The first-line indent is stored unconverted.
				pGroup[group].FirstIndent = rtf.IntParam;
				pGroup[group].ParaMask |= 524288;
			}

			else if (RtfCmp (_string, "li") == 0)
			{
				group = rtf.GroupLevel;
				// \li sets both the plain and the flow-relative left indent, while \lin below sets
				// only the flow-relative one. \ri and \rin work the same way.
				pGroup[group].LeftIndent = pGroup[group].LeftIndentFlow = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_INDENT_FLOW;
			}
    
			else if (RtfCmp (_string, "ri") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].RightIndent = pGroup[group].RightIndentFlow = rtf.IntParam;
				// Right indents above 32000 are treated as 0.
				if (pGroup[group].RightIndent > 32000)
					pGroup[group].RightIndent = pGroup[group].RightIndentFlow = 0;
				pGroup[group].ParaMask |= tc.PAGM_INDENTS;
			}
    
			else if (RtfCmp (_string, "lin") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].LeftIndentFlow = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_INDENT_FLOW;
			}
    
			else if (RtfCmp (_string, "rin") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].RightIndentFlow = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_INDENTS;
			}
    
			else if (RtfCmp (_string, "sb") == 0)
			{
				group = rtf.GroupLevel;

				pGroup[group].SpaceBefore = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_SPACE;
			}
    
			else if (RtfCmp (_string, "sbauto") == 0)
			{
				group = rtf.GroupLevel;
				// Automatic spacing applies only when HTML auto spacing is on and the parameter is
				// exactly 1. The explicit spacing is then cleared and the auto flag set.
				if (!e.UseHtmlAutoSpacing || rtf.IntParam != 1)
					return 0;
    			pGroup[group].SpaceBefore = 0;
    			pGroup[group].flags |= tc.RTF_SPACE_BEF_AUTO;
    			pGroup[group].ParaMask |= tc.PAGM_SPACE;
			}
    
			else if (RtfCmp (_string, "sa") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].SpaceAfter = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_SPACE;
			}
    
			else if (RtfCmp (_string, "saauto") == 0)
			{
				group = rtf.GroupLevel;
				if (!e.UseHtmlAutoSpacing || rtf.IntParam != 1)
					return 0;
    			pGroup[group].SpaceAfter = 0;
    			pGroup[group].flags |= tc.RTF_SPACE_AFT_AUTO;
    			pGroup[group].ParaMask |= tc.PAGM_SPACE;
			}
    
			else if (RtfCmp (_string, "sl") == 0)
			{
				// \sl1 is treated as 0. The multiple flag is cleared here, and a following \slmult
				// decides how SpaceBetween is read.
				pGroup[group].flags &= ~(tc.RTF_SL_MULT);
				pGroup[group].SpaceBetween = rtf.IntParam;
				if (pGroup[group].SpaceBetween == 1)
					pGroup[group].SpaceBetween = 0;
    			pGroup[group].ParaMask |= tc.PAGM_SPACE;
			}
    
			else if (RtfCmp (_string, "slmult") == 0)
			{
				group = rtf.GroupLevel;
				// With \slmult1, a SpaceBetween equal to SL_DEFAULT_SPACE becomes the multiple
				// flag with LineSpacing 0. A positive value becomes extra spacing in percent above
				// 240. Example: \sl360\slmult1 gives MulDiv(120, 100, 240) = 50. In both cases
				// SpaceBetween is then cleared.
				if (rtf.IntParam == 1)
				{
					if (pGroup[group].SpaceBetween == tc.SL_DEFAULT_SPACE)
					{
						pGroup[group].flags |= (tc.RTF_SL_MULT);
						pGroup[group].LineSpacing = 0;
					}
					else if (pGroup[group].SpaceBetween > 0)
					{
						pGroup[group].LineSpacing = MulDiv (pGroup[group].SpaceBetween - 240, 100, 240);
						pGroup[group].flags &= ~tc.RTF_SL_MULT;
					}
					pGroup[group].SpaceBetween = 0;
				}
	    		pGroup[group].ParaMask |= tc.PAGM_SPACE;
			}
    
			else if (RtfCmp (_string, "keep") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_KEEP_WITH_NEXT;
				pGroup[group].ParaMask |= tc.PAGM_KEEP;
			}

			else if (RtfCmp (_string, "keepn") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].flags |= tc.RTF_KEEP_ALL_WITH_NEXT;
				pGroup[group].ParaMask |= 32;
			}
    
			else if (RtfCmp (_string, "widowctrl") == 0)
			{
				// \widowctrl also sets rtf.SetWidowOrphan, while \widctlpar affects only the
				// paragraph.
				rtf.SetWidowOrphan = true;
				pGroup[group].pflags |= tc.RTF_WIDOW_CTRL;
				pGroup[group].ParaMask |= tc.PAGM_WIDOW;
			}
    
			else if (RtfCmp (_string, "widctlpar") == 0)
			{
				pGroup[group].pflags |= tc.RTF_WIDOW_CTRL;
				pGroup[group].ParaMask |= tc.PAGM_WIDOW;
			}

			else if (RtfCmp (_string, "ssparnw") == 0)
				pGroup[group].pflags |= tc.RTF_PARA_NOWRAP;

			else if (RtfCmp (_string, "ssparaaux") == 0)
				pGroup[group].ParaAuxId = rtf.IntParam;

			else if (RtfCmp (_string, "nowidctlpar") == 0)
			{
				// \nowidctlpar clears widow control but still sets the mask, so the off state
				// counts as given.
				pGroup[group].pflags = tc.ResetUintFlag (ref pGroup[group].pflags, tc.RTF_WIDOW_CTRL);
				pGroup[group].ParaMask |= tc.PAGM_WIDOW;
			}
    
			else if (RtfCmp (_string, "pagebb") == 0)
			{
				pGroup[group].pflags |= tc.RTF_PAGE_BREAK_BEFORE;
				pGroup[group].ParaMask |= tc.PAGM_PAGE_BREAK;
			}
    
			else if (RtfCmp (_string, "outlinelevel") == 0)
			{
				pGroup[group].OutlineLevel = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_HEADING;
			}
    
			else if (RtfCmp (_string, "pn") == 0)
			{
				// When ReadRtfBullet returns anything other than 1 or 2, the bullet mask is set on
				// the level.
				int res = ReadRtfBullet (rtf);
				switch (res)
				{
					case 1: return 1;
					case 2: return 2;
					default:
						pGroup[group].ParaMask |= tc.PAGM_BULLET;
						break;
				}
			}
    
			else if (RtfCmp (_string, "listtable") == 0)
			{
    			// The list table flag is set on the level before ReadRtfList runs.
    			pGroup[group].flags |= tc.RTF_PN_LIST;
				
				int res = ReadRtfList (rtf);
				switch (res)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}
			
			else if (RtfCmp (_string, "listoverridetable") == 0)
			{
				// After the override table is read, lists are marked as read and FixStyleList
				// updates style list references.
				pGroup[group].flags |= tc.RTF_LIST_OVER;
				int res = ReadRtfListOr (rtf);
				switch (res)
				{
					case 1: return 1;
					case 2: return 2;
				}
				rtf.ListRead = true;
				FixStyleList (rtf);
			}
			
			else if (RtfCmp (_string, "ls") == 0)
			{
				// The list override number is stored on the level and marked as given.
				pGroup[group].RtfLs = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_PP_LIST;
			}
			
			else if (RtfCmp (_string, "ilvl") == 0)
			{
				pGroup[group].ListLvl = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_TAB_LEVEL;
			}
    
			else if (RtfCmp (_string, "listtext") == 0)
    			SkipRtfGroup (rtf);
    
			else if (RtfCmp (_string, "chbrdr") == 0)
			{
				// A character box is applied only for a nonzero parameter outside groups with
				// EXT_HTML_FLAGS. Otherwise the border style is cleared and recorded as off.
				if (True (rtf.IntParam) && False (pGroup[group].flags & EXT_HTML_FLAGS))
				{
					pGroup[group].BorderType = tc.BRDR_TYPE_CHAR_BOX;
					pGroup[group].style |= tc.CFM_BORDER;
				}
				else
				{
					pGroup[group].style &= ~tc.CFM_BORDER;
					pGroup[group].StyleOff |= tc.CFM_BORDER;
				}
			}

			else if (RtfCmp (_string, "box") == 0)
			{
				// Border side words only choose which slot of BorderWidth, BorderSpace and
				// BorderColor the following \brdr* words fill.
				pGroup[group].BorderType = tc.BRDR_TYPE_BOX;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}

			else if (RtfCmp (_string, "brdrt") == 0)
			{
				pGroup[group].BorderType = 0;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}
    
			else if (RtfCmp (_string, "brdrb") == 0)
			{
				pGroup[group].BorderType = 1;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}

			else if (RtfCmp (_string, "brdrl") == 0)
			{
				pGroup[group].BorderType = 2;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}

			else if (RtfCmp (_string, "brdrr") == 0)
			{
				pGroup[group].BorderType = 3;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}
    
			else if (RtfCmp (_string, "brdrbtw") == 0)
			{
				pGroup[group].BorderType = 18;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}
    
			else if (RtfCmp (_string, "brdrs") == 0)
			{
				// x is the slot chosen by the last side word. For section borders the values are
				// also copied into rtf.sect. Slots 4 to 7 get a width of 20. The paragraph border
				// mask is set in every case.
				int x = pGroup[group].BorderType;
				pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_SINGLE;

    			SetRtfParaBorders (ref pGroup[group], x);
				if (IsSectionBorder (x))
				{
    				SetRtfSectBorders (ref pGroup[group], x);
    				rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_SINGLE;
				}

				else if (x == 4)
					pGroup[group].BorderWidth[4] = 20;
    			else if (x == 5)
					pGroup[group].BorderWidth[5] = 20;
    			else if (x == 6)
					pGroup[group].BorderWidth[6] = 20;
    			else if (x == 7)
					pGroup[group].BorderWidth[7] = 20;
						
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}
    
			else if (RtfCmp (_string, "brdrnone") == 0)
			{
				// Here and for the multi-line styles below, the slot's width is set to 0. Only
				// section borders go on to update rtf.sect; for other slots the word returns
				// before any mask is set.
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_NONE;

    			pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_NONE;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}
    
			else if (RtfCmp (_string, "brdrsh") == 0)
			{
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_SHADOW;

    			pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_SHADOW;
				pGroup[group].ParaMask |= tc.PAGM_BORDER;
			}
    
			else if (RtfCmp (_string, "brdrtnthsg") == 0 || RtfCmp (_string, "brdrtnthmg") == 0
					|| RtfCmp (_string, "brdrtnthlg") == 0)
			{
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_THIN_THICK;

    			pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_FIRST_THICK_LINE;
			}
    
			else if (RtfCmp (_string, "brdrtnthtnsg") == 0 || RtfCmp (_string, "brdrtnthtnmg") == 0
					|| RtfCmp (_string, "brdrtnthtnlg") == 0)
			{
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_BOTH_THICK;

    			pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_BOTH_THICK;
			}
    
			else if (RtfCmp (_string, "brdrthtnsg") == 0 || RtfCmp (_string, "brdrthtnmg") == 0
					|| RtfCmp (_string, "brdrthtnlg") == 0)
			{
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_THIN_THICK;

    			pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_THIN_THICK;
			}
    
			else if (RtfCmp (_string, "brdrthtnthg") == 0 || RtfCmp (_string, "brdrthtnthmg") == 0
					|| RtfCmp (_string, "brdrthtnthlg") == 0)
			{
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_LAST_THICK;

    			pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_LAST_THICK;
			}
    
			else if (RtfCmp (_string, "brdrth") == 0)
			{
				// \brdrth sets a width of 50 and RTF_BORDER_THICK before the section check.
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_THICK;
				SetRtfParaBorders (ref pGroup[group], x);
    			pGroup[group].flags |= tc.RTF_BORDER_THICK;
    			pGroup[group].BorderWidth[x] = 50;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
			}
    
			else if (RtfCmp (_string, "brdrw") == 0)
			{
				// Widths above 20 mark the border thick. Outside a table row any width is stored.
				// Inside a row, only a positive width is stored, and 0 only when the cell border
				// type is none, so \brdrw0 after \brdrs keeps the earlier width.
				int x = pGroup[group].BorderType;
    			SetRtfParaBorders (ref pGroup[group], x);
				if (rtf.IntParam > 20)
					pGroup[group].flags |= tc.RTF_BORDER_THICK;

				if (e.RtfCurRowId == 0)
					pGroup[group].BorderWidth[x] = rtf.IntParam;
				else if (rtf.IntParam > 0)
    				pGroup[group].BorderWidth[x] = rtf.IntParam;
				else if (pGroup[group].CellBorderType == tc.PGN_PD_BORDER_TYPE_NONE)
					pGroup[group].BorderWidth[x] = 0;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
			}
    
			else if (RtfCmp (_string, "brdrdb") == 0)
			{
				// \brdrdb and \brdrtriple set a width of 50 and a flag bit, then update rtf.sect
				// for section borders.
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_DOUBLE;
    			SetRtfParaBorders (ref pGroup[group], x);
    			pGroup[group].flags |= 256;
    			pGroup[group].BorderWidth[x] = 50;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_DOUBLE;
			}
    
			else if (RtfCmp (_string, "brdrtriple") == 0)
			{
				int x = pGroup[group].BorderType;
    			pGroup[group].CellBorderType = tc.PGN_PD_BORDER_TYPE_TRIPLE;
    			SetRtfParaBorders (ref pGroup[group], x);
    			pGroup[group].flags |= 256;
    			pGroup[group].BorderWidth[x] = 50;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
    			rtf.sect.BorderType = tc.PGN_PD_BORDER_TYPE_TRIPLE;
			}
    
			else if (RtfCmp (_string, "brdrcf") == 0)
			{
				// A missing colour index falls back to 0. A valid index colours the slot, the
				// paragraph box colour when RTF_PARA_BOX is set, and rtf.sect.BorderColor for
				// section borders. An invalid index leaves them unchanged.
				z = GetRtfGroup (rtf);
				pColor = z.color;
				if (rtf.param.Length == 0)
					rtf.IntParam = 0;
				int x = pGroup[group].BorderType;
				if (rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
    				pGroup[group].BorderColor[x] = pColor[rtf.IntParam].color;
    			SetRtfParaBorders (ref pGroup[group], x);
				if (True (pGroup[group].flags & tc.RTF_PARA_BOX) && rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
    				pGroup[group].ParaBorderColor = pColor[rtf.IntParam].color;
				if (rtf.param.Length == 0)
					rtf.IntParam = 0;
				if (rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
    				pGroup[group].BorderColor[x] = pColor[rtf.IntParam].color;
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
				if (rtf.IntParam >= 0 && rtf.IntParam < z.TotalRtfColors)
    				rtf.sect.BorderColor = pColor[rtf.IntParam].color;
			}
    
			else if (RtfCmp (_string, "brsp") == 0)
			{
				// \brsp stores the spacing for the chosen slot and also as the level's
				// BorderMargin.
				group = rtf.GroupLevel;
				int x = pGroup[group].BorderType;
    			SetRtfParaBorders (ref pGroup[group], x);
				pGroup[group].BorderSpace[x] = rtf.IntParam;
    			pGroup[group].BorderMargin = rtf.IntParam;
				
				if (!IsSectionBorder (x))
					return 0;

    			SetRtfSectBorders (ref pGroup[group], x);
			}
    
			else if (RtfCmp (_string, "shading") == 0)
			{
				group = rtf.GroupLevel;
				pGroup[group].ParShading = rtf.IntParam;
				pGroup[group].ParaMask |= tc.PAGM_SHADING;
			}
    
			else if (RtfCmp (_string, "cbpat") == 0)
			{
				z = GetRtfGroup (rtf);
				pColor = z.color;
				// For both paragraph pattern words an out-of-range colour index is ignored.
				if (rtf.IntParam < 0 || rtf.IntParam >= z.TotalRtfColors)
					return 0;
				pGroup[group].ParaBkColor = pColor[rtf.IntParam].color;
				pGroup[group].ParaMask |= tc.PAGM_BACKGROUND;
			}
    
			else if (RtfCmp (_string, "cfpat") == 0)
			{
				z = GetRtfGroup (rtf);
				pColor = z.color;
				if (rtf.IntParam < 0 || rtf.IntParam >= z.TotalRtfColors)
					return 0;
				pGroup[group].ParaBkColor = pColor[rtf.IntParam].color;
				// \cfpat also zeroes ParShading.
				pGroup[group].ParShading = 0;
			}
 
			else
				DoNothing = false;

			// Words matched in the first chain end here. The second chain handles frames, drawing
			// objects, tabs, tables, cells, fields, notes and special characters.
			if (DoNothing)
				return 0;

			if (RtfCmp (_string, "phpg") == 0)
			{
				// Each frame word first drops an open table row, setting the current row, cell and
				// last cell x to 0, when this level is not in a table and the table is not inside
				// a frame. The words mark the frame position as relative and set RTF_DO_STACK_X
				// and RTF_DO_STACK_Y.
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			group = rtf.GroupLevel;
    			pGroup[group].FrmFlags |= tc.PHA_BASED_ON_PAGE | tc.PHA_RELATIVE_Y;
    			// HPageGroup records the level whose frame was anchored horizontally to the page.
    			// \dobxpage sets it too.
    			pGroup[group].HPageGroup = group;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "pvpg") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].FrmFlags |= tc.PHA_BASED_ON_SECT | tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "pvmrg") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].FrmFlags |= tc.PHA_BASED_ON_MARGIN | tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "posxr") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].FrmFlags |= tc.PHA_ALIGN_RIGHT | tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "posxc") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].FrmFlags |= tc.PHA_ALIGN_CENTER | tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "posyc") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			// Vertical centring is not applied to frames that carry PHA_ALLOW_IN_CELL.
    			if (False (pGroup[group].FrmFlags2 & tc.PHA_ALLOW_IN_CELL))
				{
    				pGroup[group].FrmFlags |= tc.PHA_ALIGN_VERT_CENTER | tc.PHA_RELATIVE_Y;
    				pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
				}
			}
			else if (RtfCmp (_string, "posyb") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
				pGroup[group].FrmFlags2 |= tc.PHA_RVERT_ALIGN;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "posx") == 0 || RtfCmp (_string, "posnegx") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			// \posx and \posnegx store the offset as given, including negative values.
    			pGroup[group].ParaFrameInfo.x = rtf.IntParam;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "posxi") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].ParaFrameInfo.x = 0;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}

			else if (RtfCmp (_string, "posy") == 0 || RtfCmp (_string, "posnegy") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].ParaFrameInfo.y = rtf.IntParam;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "posyt") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].ParaFrameInfo.y = 0;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
    			// \posyt also anchors the frame to the margin unless it is already based on the
    			// section.
    			if (False (pGroup[group].FrmFlags & tc.PHA_BASED_ON_SECT))
    				pGroup[group].FrmFlags |= tc.PHA_BASED_ON_MARGIN;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "absw") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			pGroup[group].ParaFrameInfo.width = rtf.IntParam;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
			else if (RtfCmp (_string, "absh") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
    			// A negative height sets PHA_HEIGHT_SET and is stored as its absolute value; for
    			// example \absh-720 gives height 720 with the flag.
    			pGroup[group].ParaFrameInfo.height = Math.Abs (rtf.IntParam);
    			if (rtf.IntParam < 0)
    				pGroup[group].FrmFlags |= tc.PHA_HEIGHT_SET;
    			pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
    			pGroup[group].gflags |= tc.RTF_DO_STACK_X | tc.RTF_DO_STACK_Y;
			}
    
			else if (RtfCmp (_string, "dfrmtxtx") == 0)
			{
				if (!pGroup[group].InTable && e.RtfCurRowId > 0 && !rtf.TableInFrame)
					e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
				// One distance applies to both the left and right sides, and negative values are
				// taken as positive.
				pGroup[group].ParaFrameInfo.DistFromTextLeft = Math.Abs (rtf.IntParam);
				pGroup[group].ParaFrameInfo.DistFromTextRight = Math.Abs (rtf.IntParam);
			}
    
			else if (RtfCmp (_string, "nowrap") == 0)
    			pGroup[group].FrmFlags |= tc.PHA_STRUCTURED_WRAP;
    
			else if (RtfCmp (_string, "absnoovrlp") == 0)
			{
				// \absnoovrlp sets the no-overlap flag only for a nonzero parameter.
				if (True (rtf.IntParam))
    				pGroup[group].FrmFlags2 |= tc.PHA_NO_OVERLAP;
			}
    
			else if (RtfCmp (_string, "frmtxtblr") == 0 || RtfCmp (_string, "frmtxtbrl") == 0
						|| RtfCmp (_string, "frmtxtbrlv") == 0)
				pGroup[group].TextAngle = 270;
    
			else if (RtfCmp (_string, "frmtxbtlr") == 0)
				pGroup[group].TextAngle = 90;

			else if (RtfCmp (_string, "do") == 0)
			{
    			// \do starts a drawing object. The level is flagged, rtf gets RTF_DRAW_INIT, no
    			// frame is current (RtfParaFID 0) and the text angle is reset.
    			pGroup[group].gflags |= tc.RTF_IS_DRAWING | tc.RTF_WAS_DRAWING | tc.RTF_IN_PARA_FRAME;
    			rtf.flags |= tc.RTF_DRAW_INIT;
    			e.RtfParaFID = 0;
    			pGroup[group].TextAngle = 0;
			}
    
			else if (RtfCmp (_string, "dptxbtlr") == 0)
				pGroup[group].TextAngle = 90;
    
			else if (RtfCmp (_string, "dptxtbrl") == 0)
				pGroup[group].TextAngle = 270;
    
			else if (RtfCmp (_string, "dobxpage") == 0)
			{
    			pGroup[group].FrmFlags |= tc.PHA_BASED_ON_PAGE;
    			pGroup[group].HPageGroup = group;
			}
    
			else if (RtfCmp (_string, "dobypage") == 0)
    			pGroup[group].FrmFlags |= tc.PHA_BASED_ON_SECT;
    
			else if (RtfCmp (_string, "dobymargin") == 0)
    			pGroup[group].FrmFlags |= tc.PHA_BASED_ON_MARGIN;
    
			else if (RtfCmp (_string, "dodhgt") == 0)
			{
				pGroup[group].ParaFrameInfo.ZOrder = rtf.IntParam;
				// A Z order of 0 is stored as -1.
				if (pGroup[group].ParaFrameInfo.ZOrder == 0)
					pGroup[group].ParaFrameInfo.ZOrder = -1;
			}
    
			else if (RtfCmp (_string, "dptxbxmar") == 0)
				pGroup[group].TextBoxMargin = rtf.IntParam;
    
			else if (RtfCmp (_string, "dptxbx") == 0)
    			pGroup[group].FrmFlags |= tc.PHA_NEW_SHAPE | tc.PHA_RELATIVE_Y;
    
			else if (RtfCmp (_string, "dpgroup") == 0)
			{
    			pGroup[group].gflags |= tc.RTF_IS_GROUP;
    			// DpGroupCount counts nested drawing groups and stops at 10. \dpendgroup lowers
    			// it, but not below 0.
    			if (pGroup[group].DpGroupCount < 10)
					pGroup[group].DpGroupCount++;
			}

			else if (RtfCmp (_string, "dpendgroup") == 0)
			{
    			e.RtfParaFID = 0;
    			if (pGroup[group].DpGroupCount > 0)
					pGroup[group].DpGroupCount--;
				tc.ResetUintFlag (ref pGroup[group].gflags, tc.RTF_IS_GROUP);
			}

			else if (RtfCmp (_string, "dpline") == 0)
			{
    			// e.RtfParaFID is cleared before the paragraph character is sent and used after
    			// the send as the new line frame. Its x and ParaY become -1 so that \dpptx and
    			// \dppty know the first point is still missing, and width and height become 1.
    			e.RtfParaFID = 0;
    			tc.ResetUintFlag (ref pGroup[group].gflags, tc.RTF_IS_GROUP);
				pGroup[group].FrmFlags |= (tc.PHA_LINE_FRAME | tc.PHA_RELATIVE_Y);
    			rtf.OutBuf = rtf.OutBuf + new String (e.ParaChar, 1);
    			rtf.OutBufLen++;
    			e.RtfParaFID = 0;
    			if (!SendRtfText (rtf)) 
					return 3;
				e.ParaFrame[e.RtfParaFID].x = e.ParaFrame[e.RtfParaFID].ParaY = -1;
    			e.ParaFrame[e.RtfParaFID].width = e.ParaFrame[e.RtfParaFID].height = 1;
    			e.ParaFrame[e.RtfParaFID].LineType = 0;
			}
    
			else if (RtfCmp (_string, "dprect") == 0)
			{
				e.RtfParaFID = 0;
				tc.ResetUintFlag (ref pGroup[group].gflags, tc.RTF_IS_GROUP);
    			pGroup[group].FrmFlags |= (tc.PHA_POLYGON | tc.PHA_RELATIVE_Y);
    			rtf.OutBuf = rtf.OutBuf + new String (e.ParaChar, 1);
    			rtf.OutBufLen++;
    			if (!SendRtfText (rtf)) 
					return 3;
			}
    
			else if (RtfCmp (_string, "dppolycount") == 0)
			{
				long _long = rtf.IntParam;
				// Only point counts 2 and 4 are handled. A count of 2 makes a polyline built as a
				// structured shape whose first point is still missing; 4 makes a polygon. Other
				// counts change nothing.
				switch (_long)
				{
					case 2:
					case 4:
	                    e.RtfParaFID = 0;
    					tc.ResetLongFlag (ref pGroup[group].gflags, tc.RTF_IS_GROUP);
						pGroup[group].FrmFlags |= (_long == 2) ? tc.PHA_POLYLINE : tc.PHA_POLYGON;
						pGroup[group].FrmFlags |= tc.PHA_RELATIVE_Y;
					
						if (_long == 2)
							pGroup[group].FrmFlags2 |= tc.PHA_STRUCT_SHAPE;

    			        rtf.OutBuf = rtf.OutBuf + new String (e.ParaChar, 1);
    			        rtf.OutBufLen++;
    			        if (!SendRtfText (rtf)) 
							return 3;
						if (_long == 2)
						{
							e.ParaFrame[e.RtfParaFID].x = e.ParaFrame[e.RtfParaFID].ParaY = -1;
    						e.ParaFrame[e.RtfParaFID].width = e.ParaFrame[e.RtfParaFID].height = 1;
						}
						break;
				}
			}
			
			else if (RtfCmp (_string, "dptxbxtext") == 0)
			{
				// A text box's text has no current frame. The level gets RTF_DP_CONTROL and loses
				// RTF_IS_GROUP.
				e.RtfParaFID = 0;
    			pGroup[group].gflags |= tc.RTF_DP_CONTROL;
    			tc.ResetUintFlag (ref pGroup[group].gflags, tc.RTF_IS_GROUP);
			}

			else if (RtfCmp (_string, "dpptx") == 0 && e.RtfParaFID > 0)
			{
    			// j is the innermost drawing group. Points are shifted by that group's x origin
    			// once RTF_IS_GROUP is clear. The first point sets x, and the next sets width as
    			// the difference: \dpptx100 then \dpptx400 gives x 100 and width 300. Once a y
    			// difference also exists, LinePointsToRect turns both points into the frame
    			// rectangle.
    			int j = pGroup[group].DpGroupCount - 1;
				if (j >= 0 && False (pGroup[group].gflags & tc.RTF_IS_GROUP))
					rtf.IntParam += pGroup[group].DpGroupX[j];
				if (e.ParaFrame[e.RtfParaFID].x < 0)
					e.ParaFrame[e.RtfParaFID].x = (int)rtf.IntParam;
				else
				{
					e.ParaFrame[e.RtfParaFID].width = (int)rtf.IntParam - e.ParaFrame[e.RtfParaFID].x;
    				pGroup[group].gflags |= tc.RTF_DP_RECT_XSET;
					if (True (pGroup[group].gflags & tc.RTF_DP_LINE_YSET))
						LinePointsToRect (e.RtfParaFID, e.ParaFrame[e.RtfParaFID].x, e.ParaFrame[e.RtfParaFID].ParaY,
								e.ParaFrame[e.RtfParaFID].x + e.ParaFrame[e.RtfParaFID].width,
								e.ParaFrame[e.RtfParaFID].ParaY + e.ParaFrame[e.RtfParaFID].height);
				}
			}

			else if (RtfCmp (_string, "dppty") == 0 && e.RtfParaFID > 0)
			{
    			// The y coordinate follows the same rules, setting ParaY first and then both
    			// height and MinHeight.
    			int j = pGroup[group].DpGroupCount - 1;
				if (j >= 0 && False (pGroup[group].gflags & tc.RTF_IS_GROUP))
					rtf.IntParam += pGroup[group].DpGroupY[j];
    			if (e.ParaFrame[e.RtfParaFID].ParaY < 0)
    				e.ParaFrame[e.RtfParaFID].ParaY = (int)rtf.IntParam;
				else
				{
					e.ParaFrame[e.RtfParaFID].MinHeight = e.ParaFrame[e.RtfParaFID].height = (int)rtf.IntParam
							- e.ParaFrame[e.RtfParaFID].ParaY;
    				pGroup[group].gflags |= tc.RTF_DP_LINE_YSET;
					if (True (pGroup[group].gflags & tc.RTF_DP_RECT_XSET))
						LinePointsToRect (e.RtfParaFID, e.ParaFrame[e.RtfParaFID].x, e.ParaFrame[e.RtfParaFID].ParaY,
								e.ParaFrame[e.RtfParaFID].x + e.ParaFrame[e.RtfParaFID].width,
								e.ParaFrame[e.RtfParaFID].ParaY + e.ParaFrame[e.RtfParaFID].height);
				}
			}

			else if (RtfCmp (_string, "dpx") == 0)
			{
				// While a group is open, \dpx sets that group's origin plus the parent's origin,
				// so origins add up: outer \dpx100 then inner \dpx50 give 100 and 150. Otherwise
				// the frame's x is the innermost origin plus the parameter, and OrgX matches it. A
				// PHA_RELATIVE_X_IN_INCH frame then has the section left margin subtracted once
				// and the flag cleared.
				int j = pGroup[group].DpGroupCount - 1;
				if (True (pGroup[group].gflags & tc.RTF_IS_GROUP))
				{
					if (j >= 0)
						pGroup[group].DpGroupX[j] = (int)rtf.IntParam;
					if (j - 1 >= 0)
						pGroup[group].DpGroupX[j] += pGroup[group].DpGroupX[j - 1];
				}
				else if (e.RtfParaFID > 0)
				{
					if (True (e.ParaFrame[e.RtfParaFID].flags & tc.PHA_DONT_SAVE))
						e.ParaFrame[e.RtfParaFID].x = 0;
					if (j >= 0)
						e.ParaFrame[e.RtfParaFID].x = (int)pGroup[group].DpGroupX[j];
					e.ParaFrame[e.RtfParaFID].OrgX = e.ParaFrame[e.RtfParaFID].x;
					e.ParaFrame[e.RtfParaFID].OrgX += (int)rtf.IntParam;
					e.ParaFrame[e.RtfParaFID].x += (int)rtf.IntParam;
					if (True (e.ParaFrame[e.RtfParaFID].flags & tc.PHA_RELATIVE_X_IN_INCH))
					{
						e.ParaFrame[e.RtfParaFID].x -= (int)InchesToTwips (rtf.sect.LeftMargin);
						e.ParaFrame[e.RtfParaFID].flags = tc.ResetUintFlag (ref e.ParaFrame[e.RtfParaFID].flags,
											tc.PHA_RELATIVE_X_IN_INCH);
					}
				}
			}
    
			else if (RtfCmp (_string, "dpy") == 0)
			{ 
				// \dpy follows the same rules for y, without OrgX or the margin adjustment.
				int j = pGroup[group].DpGroupCount - 1;
				if (True (pGroup[group].gflags & tc.RTF_IS_GROUP))
				{
					if (j >= 0)
						pGroup[group].DpGroupY[j] = (int)rtf.IntParam;
					if (j - 1 >= 0)
						pGroup[group].DpGroupY[j] += pGroup[group].DpGroupY[j - 1];
				}
				else if (e.RtfParaFID > 0)
				{
					if (True (e.ParaFrame[e.RtfParaFID].flags & tc.PHA_DONT_SAVE))
						e.ParaFrame[e.RtfParaFID].ParaY = 0;
					if (j >= 0)
						e.ParaFrame[e.RtfParaFID].ParaY = (int)pGroup[group].DpGroupY[j];
    				e.ParaFrame[e.RtfParaFID].ParaY += (int)rtf.IntParam;
				}
			}

			else if (RtfCmp (_string, "dpxsize") == 0 && e.RtfParaFID > 0)
			{
				// Size words are ignored for structured shapes set up by \dppolycount2, whose size
				// comes from their points.
				if (False (pGroup[group].FrmFlags2 & tc.PHA_STRUCT_SHAPE))
				{
    				group = rtf.GroupLevel;
    				e.ParaFrame[e.RtfParaFID].width = (int)rtf.IntParam;
    				tc.ResetUintFlag (ref e.ParaFrame[e.RtfParaFID].flags, tc.PHA_EXACT);
				}
			}
    
			else if (RtfCmp (_string, "dpysize") == 0 && e.RtfParaFID > 0)
			{
				if (False (pGroup[group].FrmFlags2 & tc.PHA_STRUCT_SHAPE))
				{
    				group = rtf.GroupLevel;
    				e.ParaFrame[e.RtfParaFID].MinHeight = e.ParaFrame[e.RtfParaFID].height = (int)rtf.IntParam;
				}
			}
    
			else if (RtfCmp (_string, "dplinehollow") == 0 && e.RtfParaFID > 0)
    			pGroup[group].gflags |= tc.RTF_DP_HOLLOW;

			else if (RtfCmp (_string, "dplinesolid") == 0 && e.RtfParaFID > 0)
    			e.ParaFrame[e.RtfParaFID].flags |= tc.PHA_LINE_COLOR;
    
			else if (RtfCmp (_string, "dplinedot") == 0 && e.RtfParaFID > 0)
    			e.ParaFrame[e.RtfParaFID].flags |= tc.PHA_LINE_COLOR | tc.PHA_LINE_DOT;
    
			else if (RtfCmp (_string, "dplinew") == 0 && e.RtfParaFID > 0)
			{
    			// The line width is stored. A positive width also turns on the line colour unless
    			// the object is hollow.
    			e.ParaFrame[e.RtfParaFID].LineWdth = (int)rtf.IntParam;
				if (rtf.IntParam > 0 && False (pGroup[group].gflags & tc.RTF_DP_HOLLOW))
    				e.ParaFrame[e.RtfParaFID].flags |= tc.PHA_LINE_COLOR;
			}
    
			else if (RtfCmp (_string, "dplinecor") == 0 && e.RtfParaFID > 0)
					e.ParaFrame[e.RtfParaFID].LineColor = ToColor ((int)rtf.IntParam,
															(int)e.ParaFrame[e.RtfParaFID].LineColor.G,
															(int)e.ParaFrame[e.RtfParaFID].LineColor.B);

			else if (RtfCmp (_string, "dplinecog") == 0 && e.RtfParaFID > 0)
					e.ParaFrame[e.RtfParaFID].LineColor = ToColor ((int)e.ParaFrame[e.RtfParaFID].LineColor.R,
															(int)rtf.IntParam, (int)e.ParaFrame[e.RtfParaFID].LineColor.B);
    
			else if (RtfCmp (_string, "dplinecob") == 0 && e.RtfParaFID > 0)
					e.ParaFrame[e.RtfParaFID].LineColor = ToColor ((int)e.ParaFrame[e.RtfParaFID].LineColor.R,
															(int)e.ParaFrame[e.RtfParaFID].LineColor.G, (int)rtf.IntParam);

			else if (RtfCmp (_string, "dpfillbgcr") == 0 && e.RtfParaFID > 0)
					e.ParaFrame[e.RtfParaFID].BackColor = ToColor ((int)rtf.IntParam,
															(int)e.ParaFrame[e.RtfParaFID].BackColor.G,
															(int)e.ParaFrame[e.RtfParaFID].BackColor.B);
    
			else if (RtfCmp (_string, "dpfillbgcg") == 0 && e.RtfParaFID > 0)
					e.ParaFrame[e.RtfParaFID].BackColor = ToColor ((int)e.ParaFrame[e.RtfParaFID].BackColor.R, (int)rtf.IntParam,
																(int)e.ParaFrame[e.RtfParaFID].BackColor.B);
    
			else if (RtfCmp (_string, "dpfillbgcb") == 0 && e.RtfParaFID > 0)
					e.ParaFrame[e.RtfParaFID].BackColor = ToColor ((int)e.ParaFrame[e.RtfParaFID].BackColor.R, (int)e.ParaFrame[e.RtfParaFID].BackColor.G,
																(int)rtf.IntParam);
    
			else if (RtfCmp (_string, "dpfillbggray") == 0 && e.RtfParaFID > 0)
			{
				// A gray value from 0 to 200 maps to a level from 255 down to 0. For example,
				// \dpfillbggray100 gives 255 - 25500/200 = 255 - 127 = 128 in each channel.
				long _long = 255 - rtf.IntParam * 255 / 200;
				e.ParaFrame[e.RtfParaFID].BackColor = ToColor ((int)_long, (int)_long, (int)_long);
			}

			else if (RtfCmp (_string, "dpfillpat") == 0 && e.RtfParaFID > 0)
			{
				e.ParaFrame[e.RtfParaFID].FillPattern = (int)rtf.IntParam;
				// Fill pattern 1 on a white background uses CLR_WHITE_FORCE instead of plain
				// white.
				if (e.ParaFrame[e.RtfParaFID].FillPattern == 1 && IsSameColor (e.ParaFrame[e.RtfParaFID].BackColor, tc.CLR_WHITE))
					e.ParaFrame[e.RtfParaFID].BackColor = tc.CLR_WHITE_FORCE;
			}

			else if (RtfCmp (_string, "tqr") == 0)
				rtf.CurTabType = tc.TAB_RIGHT;
    
			else if (RtfCmp (_string, "tqdec") == 0)
				rtf.CurTabType = tc.TAB_DEC;
    
			else if (RtfCmp (_string, "tqc") == 0)
				rtf.CurTabType = tc.TAB_CENTER;
    
			else if (RtfCmp (_string, "tldot") == 0)
				rtf.CurTabFlags = tc.TAB_FILL_DOTTED;
    
			else if (RtfCmp (_string, "tlhyph") == 0)
				rtf.CurTabFlags = tc.TAB_FILL_HYPH;
    
			else if (RtfCmp (_string, "tlul") == 0)
				rtf.CurTabFlags = tc.TAB_FILL_UL;
    
			else if (RtfCmp (_string, "tx") == 0)
			{
				// \tx adds a tab stop using the type and fill chosen by the preceding \tq* and
				// \tl* words. A stop with the same position and type is not added twice, and stops
				// beyond RTF_MAX_TABS are dropped. Type and fill are reset afterwards so they
				// apply to one stop only. The tab mask is set even when nothing was added.
				group = rtf.GroupLevel;
				int j = pGroup[group].tab.count;
				if (j < tc.RTF_MAX_TABS)
				{
					int k;
					for (k = 0; k < j; k++)
					{
						if (pGroup[group].tab.pos[k] == rtf.IntParam && pGroup[group].tab.type[k] == rtf.CurTabType)
							break;
					}
					if (k == j)
					{
						pGroup[group].tab.pos[j] = rtf.IntParam;
						pGroup[group].tab.type[j] = rtf.CurTabType;
						pGroup[group].tab.flags[j] = rtf.CurTabFlags;
						pGroup[group].tab.count++;
					}
				}
				rtf.CurTabType = rtf.CurTabFlags = tc.PHA_NONE;
				pGroup[group].ParaMask |= tc.PAGM_TAB;
			}

			else if (RtfCmp (_string, "sssubtable") == 0)
			{
				// \sssubtable puts the level one deeper than its containing level and sets
				// RTF_SSTABLED, so \intbl leaves the level alone.
				int containing = pGroup[group].level;
				rtf.flags1 |= RTF_SSTABLED;
				SetRtfTblLevel (rtf, group, containing + 1, containing);
			}
		
			else if (RtfCmp (_string, "itap") == 0)
			{
				// \itap is ignored in hyperlink text, and a negative depth becomes 0. The level is
				// e.RtfInitLevel plus the depth, minus one when no table is embedded and the
				// current cell differs from the initial cell. Example: with RtfInitLevel 1, \itap2
				// gives 3, or 2 in that case.
				int level = (int)rtf.IntParam;
				if (True (pGroup[group].style & (tc.CFM_HYPERLINK)))
					return 0;
				if (level < 0)
					level = 0;

				pGroup[group].level = e.RtfInitLevel + level;
				if (!rtf.EmbedTable && e.RtfCurCellId != e.RtfInitCellId)
					pGroup[group].level--;
			}
		
			else if (RtfCmp (_string, "nonesttables") == 0)
				SkipRtfGroup (rtf);
		
			else if (RtfCmp (_string, "nesttableprops") == 0)
			{
				// The nested flag is always set. When the level is already above 1 without
				// RTF_TABLE_LEVEL_SET, nothing more happens. Otherwise the level rises by one and
				// the flag is set.
				pGroup[group].gflags |= tc.RTF_IN_NESTED;
				if (pGroup[group].level > 1 && !True (pGroup[group].gflags2 & tc.RTF_TABLE_LEVEL_SET))
					return 0;

   				pGroup[group].level++;
				pGroup[group].gflags2 |= tc.RTF_TABLE_LEVEL_SET;
			}
		
			else if (RtfCmp (_string, "trowd") == 0)
			{
				// BeginRtfTable sets up the row and reports a failure code through x, which is
				// returned. On success, all row mask flags of the current row are cleared.
				int x;
				if (!BeginRtfTable (rtf, pGroup, group, out x))
					return x;

				if (e.RtfCurRowId > 0)
					tc.ResetUintFlag (ref e.TableRow[e.RtfCurRowId].flags, tc.ROWM_ALL_MASK);
			}
			else if ((RtfCmp (_string, "row") == 0 || RtfCmp (_string, "nestrow") == 0) && False (rtf.flags & RTF_FIND_FLAGS))
			{
				// RTF_FIND_FLAGS, set by \sstblend, keeps this branch from running. TABLE_CHAR is
				// sent unless a column is being pasted into a row that already exists. In that
				// case, if a start column is set and the input is not INPUT_EXTERNAL_REFORMAT, the
				// existing cells are deleted.
				pGroup[group].InTable = true;
				if (!rtf.PastingColumn || False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
				{
					// The preferred row width is worked out before the row end is sent, and only
					// outside undo.
					if (True (e.TableRow[e.RtfCurRowId].flags & (tc.RWF_PREF_WIDTH | tc.RWF_FORM_PREF_WIDTH | tc.RWF_AUTO_PERCENT)) && !e.InUndo)
						SetRowPrefWidth (rtf, e.RtfCurRowId);
    				rtf.OutBuf += tc.TABLE_CHAR;
    				rtf.OutBufLen++;
    				if (!SendRtfText (rtf))
						return 3;
				}
				else if (rtf.PastingColumn && rtf.InitTblCol >= 0 && e.RtfInput != tc.INPUT_EXTERNAL_REFORMAT
						&& True (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					DelExistingCells (e.RtfCurRowId);

				// Table indent and space-before values collected on the level by \tblind,
				// \tblindtype, \trwwidthb and \trftswidthb are copied into the row.
				e.TableRow[e.RtfCurRowId].TblIndType = pGroup[group].TblIndType;
				e.TableRow[e.RtfCurRowId].TblInd = pGroup[group].TblInd;
				e.TableRow[e.RtfCurRowId].RowSpaceBefType = pGroup[group].RowSpaceBefType;
				e.TableRow[e.RtfCurRowId].RowSpaceBef = pGroup[group].RowSpaceBef;

				// The row's border bits come from the level's cell border widths. Each bit that is
				// set copies its width into TableRow.BorderWidth at indexes 0 to 3, in top,
				// bottom, left, right order.
				i = e.RtfCurRowId;
				e.TableRow[i].border = 0;
				if (True (pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_TOP]))
 					e.TableRow[i].border |= tc.RBRDR_TOP;
				if (True (pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_BOT]))
					e.TableRow[i].border |= tc.RBRDR_BOTTOM;
				if (True (pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_LEFT]))
					e.TableRow[i].border |= tc.RBRDR_LEFT;
				if (True (pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_RIGHT]))
					e.TableRow[i].border |= tc.RBRDR_RIGHT;
				if (True (e.TableRow[i].border & tc.RBRDR_TOP))
					e.TableRow[i].BorderWidth[1-1] = pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_TOP];
				if (True (e.TableRow[i].border & tc.RBRDR_BOTTOM))
					e.TableRow[i].BorderWidth[2-1] = pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_BOT];
				if (True (e.TableRow[i].border & tc.RBRDR_LEFT))
					e.TableRow[i].BorderWidth[3-1] = pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_LEFT];
				if (True (e.TableRow[i].border & tc.RBRDR_RIGHT))
					e.TableRow[i].BorderWidth[4-1] = pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_RIGHT];

				// A failed CopyRtfRow returns 2. Otherwise the auxiliary row flags are cleared and
				// spaces stop being skipped.
				if (!CopyRtfRow (rtf, pGroup, group))
					return 2;

				tc.ResetUintFlag (ref e.TableAux[e.RtfCurRowId].flags, tc.TRWF_ALL_MASK);

				rtf.SkipSpaces = false;
			}
			else if (RtfCmp (_string, "intbl") == 0)
			{
				// A nonzero \intbl puts the level in a table. Unless \sssubtable set the level, it
				// becomes e.RtfInitLevel + 1, or e.RtfInitLevel when no table is embedded. With
				// embedding the method returns before InitialCell is reset. \intbl0 takes the
				// level out of the table.
				if (True (rtf.IntParam))
				{
    				pGroup[group].InTable = true;
    				rtf.SkipSpaces = false;
					if (False (rtf.flags1 & RTF_SSTABLED))
					{
    					pGroup[group].level = e.RtfInitLevel + 1;
    					if (!rtf.EmbedTable)
							pGroup[group].level--;
					}

					if (rtf.EmbedTable)
						return 0;

					rtf.InitialCell = 0;
				}
				else
    				pGroup[group].InTable = false;
			}
    
			else if (RtfCmp (_string, "sstrid") == 0)
			{
				// \sstrid applies only to a new row. If an existing row from index 1 up already
				// uses the same id, 0 is stored instead.
				if (e.RtfCurRowId > 0 && False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
				{
					int id = rtf.IntParam;
					for (int k = 1; k < e.TotalTableRows; k++)
					{
						if (True (e.TableRow[k].flags & tc.RWF_ROW_EXISTS) && e.TableRow[k].id == id)
						{
							id = 0;
							break;
						}
					}
					e.TableRow[e.RtfCurRowId].id = id;
				}
			}

			else if (RtfCmp (_string, "trhdr") == 0)
			{
				// The row property words share a guard: they act only on a current row that does
				// not yet have RWF_ROW_EXISTS. Otherwise they are ignored.
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;

				e.TableRow[e.RtfCurRowId].flags |= tc.RWF_HEADER_ROW;
			}
			else if (RtfCmp (_string, "trkeep") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;

				e.TableRow[e.RtfCurRowId].flags |= tc.RWF_NO_SPLIT_ROW;
			}
			else if (RtfCmp (_string, "trautofit") == 0)
			{
				// \trautofit also needs a nonzero parameter and WF7_SCOPE_ONLY clear.
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS)
						|| rtf.IntParam == 0 || !False (e.TerFlags7 & tc.WF7_SCOPE_ONLY))
					return 0;

				e.TableRow[e.RtfCurRowId].flags |= (tc.RWF_FORM_PREF_WIDTH | tc.RWF_AUTO_PERCENT);
			}
			else if (RtfCmp (_string, "trwwidth") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;

				// The width goes into both PrefWidth and FixWidth.
				e.TableRow[e.RtfCurRowId].PrefWidth = (int)rtf.IntParam;
				e.TableRow[e.RtfCurRowId].FixWidth = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "trftswidth") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;

				// RWF_PREF_WIDTH is cleared first. Then 1 selects auto width, 2 percent and 3 a
				// preferred width; any other value leaves only the cleared state.
				tc.ResetUintFlag (ref e.TableRow[e.RtfCurRowId].flags, tc.RWF_PREF_WIDTH);
                                                                                                        
				if (rtf.IntParam == 1)
					e.TableRow[e.RtfCurRowId].flags |= tc.RWF_PREF_AUTO_WIDTH;
				else if (rtf.IntParam == 2)
					e.TableRow[e.RtfCurRowId].flags |= tc.RWF_AUTO_PERCENT;
				else if (rtf.IntParam == 3)
					e.TableRow[e.RtfCurRowId].flags |= tc.RWF_PREF_WIDTH;
			}
			else if (RtfCmp (_string, "trgaph") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				e.TableRow[e.RtfCurRowId].CellMargin = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "trpaddl") == 0)
			{
				// Explicit padding is skipped when that side is ADJUST_TO_FIT or when the row's
				// band differs from the band given on this level.
				if (e.RtfCurRowId <= 0  ||  !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS)
						|| e.TableRow[e.RtfCurRowId].LeftPad == tc.ADJUST_TO_FIT
						|| e.TableAux[e.RtfCurRowId].RowBand != pGroup[group].RowBand)
					return 0;

				e.TableRow[e.RtfCurRowId].LeftPad = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "trpaddfl") == 0)
			{
				// The \trpaddf* words set automatic padding only when their parameter is 0.
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS) || rtf.IntParam != 0)
					return 0;
				e.TableRow[e.RtfCurRowId].LeftPad = tc.PAD_AUTO;
			}
			else if (RtfCmp (_string, "trpaddr") == 0)
			{
				if (e.RtfCurRowId <= 0  ||  !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS)
						|| e.TableRow[e.RtfCurRowId].RightPad == tc.ADJUST_TO_FIT
						|| e.TableAux[e.RtfCurRowId].RowBand != pGroup[group].RowBand)
					return 0;

				e.TableRow[e.RtfCurRowId].RightPad = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "trpaddfr") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS) || rtf.IntParam != 0)
					return 0;
				e.TableRow[e.RtfCurRowId].RightPad = tc.PAD_AUTO;
			}
			else if (RtfCmp (_string, "trpaddt") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS)
						|| e.TableRow[e.RtfCurRowId].TopPad == tc.ADJUST_TO_FIT
						|| e.TableAux[e.RtfCurRowId].RowBand != pGroup[group].RowBand)
					return 0;

				e.TableRow[e.RtfCurRowId].TopPad = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "trpaddft") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS) || rtf.IntParam != 0)
					return 0;
				e.TableRow[e.RtfCurRowId].TopPad = tc.PAD_AUTO;
			}
			else if (RtfCmp (_string, "trpaddb") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS)
						|| e.TableRow[e.RtfCurRowId].BotPad == tc.ADJUST_TO_FIT
						|| e.TableAux[e.RtfCurRowId].RowBand != pGroup[group].RowBand)
					return 0;

				e.TableRow[e.RtfCurRowId].BotPad = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "trpaddfb") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS) || rtf.IntParam != 0)
					return 0;
				e.TableRow[e.RtfCurRowId].BotPad = tc.PAD_AUTO;
			}

			else if (RtfCmp (_string, "irowband") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				// The level always takes the band, but the row keeps only the first band it is
				// given, while it is still ROW_UNINIT.
				pGroup[group].RowBand = (int)rtf.IntParam;
				if (e.TableAux[e.RtfCurRowId].RowBand != tc.ROW_UNINIT)
					return 0;
				e.TableAux[e.RtfCurRowId].RowBand = (int)rtf.IntParam;
			}

			else if (RtfCmp (_string, "lastrow") == 0)
			{
				// \lastrow is also ignored when WF8_EXCLUDE_LAST_ROW is set.
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS) || !False (e.TerFlags8 & tc.WF8_EXCLUDE_LAST_ROW))
					return 0;
				e.TableRow[e.RtfCurRowId].flags |= tc.RWF_LAST_ROW;
			}

			else if (RtfCmp (_string, "trqr") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				e.TableRow[e.RtfCurRowId].flags |= tc.RWF_RIGHT_ALIGN;
			}
			else if (RtfCmp (_string, "trqc") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				e.TableRow[e.RtfCurRowId].flags |= tc.RWF_CENTERJUST;
			}
			else if (RtfCmp (_string, "trleft") == 0)
			{
				if (e.RtfCurRowId > 0 && False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
				{
    				// For a new row the raw indent goes into RtfRowIndent. Unless
    				// WF4_ALLOW_NEG_IND is set, a negative indent moves into AddedIndent and the
    				// indent becomes 0; for example \trleft-108 gives AddedIndent 108.
    				// rtf.PrevCellX takes the parameter in every case.
    				int tmp = rtf.IntParam;
    				e.TableAux[e.RtfCurRowId].RtfRowIndent = tmp;
    				if (tmp < 0 && False (e.TerFlags4 & tc.WF4_ALLOW_NEG_IND))
					{
    					e.TableRow[e.RtfCurRowId].AddedIndent = -tmp;
    					tmp = 0;
					}
					else
						e.TableRow[e.RtfCurRowId].AddedIndent = 0;
    				e.TableRow[e.RtfCurRowId].indent = tmp;
				}
				rtf.PrevCellX = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "tblind") == 0)
			{
				// Stored on the level and copied into the row at \row.
				pGroup[group].TblInd = rtf.IntParam;
			}
			else if (RtfCmp (_string, "tblindtype") == 0)
			{
				pGroup[group].TblIndType = rtf.IntParam;
			}
			else if (RtfCmp (_string, "trwwidthb") == 0)
			{
				pGroup[group].RowSpaceBef = rtf.IntParam;
			}
			else if (RtfCmp (_string, "trftswidthb") == 0)
			{
				pGroup[group].RowSpaceBefType = rtf.IntParam;
			}
			else if (RtfCmp (_string, "trrh") == 0)
			{
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				e.TableRow[e.RtfCurRowId].MinHeight = rtf.IntParam;
			}
			else if (RtfCmp (_string, "trbrdrt") == 0)
			{
				pGroup[group].BorderType = tc.BRDR_TYPE_CELL_TOP;
				// Row border words choose a cell slot and give it a width of one screen pixel
				// converted to twips. A later \brdrw replaces that width.
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_TOP] = ScrToTwipsY (1);
			}
			else if (RtfCmp (_string, "trbrdrb") == 0)
			{	pGroup[group].BorderType = tc.BRDR_TYPE_CELL_BOT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_BOT] = ScrToTwipsY (1);
			}

			else if (RtfCmp (_string, "trbrdrl") == 0)
			{
				pGroup[group].BorderType = tc.BRDR_TYPE_CELL_LEFT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_LEFT] = ScrToTwipsX (1);
			}
			else if (RtfCmp (_string, "trbrdrr") == 0)
			{
				pGroup[group].BorderType = tc.BRDR_TYPE_CELL_RIGHT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_RIGHT] = ScrToTwipsX (1);
			}

			else if (RtfCmp (_string, "rtlrow") == 0)
			{
    			// rtf.CellFlow changes even when the row guard then returns.
    			rtf.CellFlow = tc.RT_RTL;
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				e.TableRow[e.RtfCurRowId].flow = tc.RT_RTL;
			}

			else if (RtfCmp (_string, "ltrrow") == 0)
			{
    			rtf.CellFlow = tc.RT_LTR;
				if (e.RtfCurRowId <= 0 || !False (e.TableRow[e.RtfCurRowId].flags & tc.RWF_ROW_EXISTS))
					return 0;
				e.TableRow[e.RtfCurRowId].flow = tc.RT_LTR;
			}
			else if (RtfCmp (_string, "ssdelcell") == 0 || RtfCmp (_string, "sswholetablerows") == 0)
			{
				// Both words end column pasting and clear the insert positions, and \ssdelcell
				// also stops table embedding.
				rtf.InitTblCol = -1;
				rtf.PastingColumn = false;
				if (RtfCmp (_string, "ssdelcell") == 0)
					rtf.EmbedTable = false;
				rtf.InsertAftCell = rtf.InsertBefCell = 0;
			}

			else if (RtfCmp (_string, "sstblend") == 0)
			{
				// \sstblend acts only while RTF_BEGIN_VERT_CELL is set. It sets RTF_FIND_FLAGS,
				// after which the \row, \nestrow, \cell and \nestcell branches are passed over.
				if (!True (rtf.flags & RTF_BEGIN_VERT_CELL))
					return 0;
				rtf.flags |= RTF_FIND_FLAGS;
			}

			else if (RtfCmp (_string, "clpadl") == 0)
				pGroup[group].ClTopPad = rtf.IntParam;

			else if (RtfCmp (_string, "clpadfl") == 0)
			{
				// Each \clpadf* word takes effect only with parameter 3, setting the width flag
				// for its side.
				if (rtf.IntParam != 3)
					return 0;
				pGroup[group].ClPadFlags |= tc.CELL_PAD_W_TOP;
			}
       	
			else if (RtfCmp (_string, "clpadt") == 0)
				pGroup[group].ClLeftPad = rtf.IntParam;

			else if (RtfCmp (_string, "clpadft") == 0)
			{
				if (rtf.IntParam != 3)
					return 0;
				pGroup[group].ClPadFlags |= tc.CELL_PAD_W_LEFT;
			}
       	
			else if (RtfCmp (_string, "clpadr") == 0)
				pGroup[group].ClRightPad = rtf.IntParam;

			else if (RtfCmp (_string, "clpadfr") == 0)
			{
				if (rtf.IntParam != 3)
					return 0;
				pGroup[group].ClPadFlags |= tc.CELL_PAD_W_RIGHT;
			}
       	
			else if (RtfCmp (_string, "clpadb") == 0)
				pGroup[group].ClBotPad = rtf.IntParam;

			else if (RtfCmp (_string, "clpadfb") == 0)
			{
				if (rtf.IntParam != 3)
					return 0;
				pGroup[group].ClPadFlags |= tc.CELL_PAD_W_BOT;
			}

			else if (RtfCmp (_string, "clwwidth") == 0)
				pGroup[group].clwWidth = rtf.IntParam;
    
			else if (RtfCmp (_string, "clftswidth") == 0)
				pGroup[group].clftsWidth = rtf.IntParam;

			else if (RtfCmp (_string, "cellx") == 0)
			{
				// A failed CreateRtfCell returns 2. Otherwise the level is marked as in a table.
				if (!CreateRtfCell (rtf, pGroup, group))
					return 2;

				pGroup[group].InTable = true;
			}
    
			else if (RtfCmp (_string, "clmrg") == 0)
				rtf.flags |= RTF_MERGE_PREV_CELL;
	    
			else if (RtfCmp (_string, "clvmrg") == 0)
				rtf.flags1 |= RTF_VMERGE_PREV_CELL;
    
			else if ((RtfCmp (_string, "cell") == 0 || RtfCmp (_string, "nestcell") == 0) && False (rtf.flags & RTF_FIND_FLAGS))
			{
    			// If an earlier cell end already marked the current cell, SetRtfTableInfo updates
    			// the level first. If the level is in a table but the current row was cleared, for
    			// instance by a frame word, the row, cell and last x saved in rtf.OpenRowId,
    			// OpenCellId and OpenLastCellX are restored. After the cell character is sent, the
    			// cell is marked CAF_NO_PREF_WIDTH.
    			if (e.RtfCurCellId > 0 && True (e.CellAux[e.RtfCurCellId].flags & tc.CAF_NO_PREF_WIDTH))
				{
        			SetRtfTableInfo (ref pGroup[group]);
				}
				if (pGroup[group].InTable && e.RtfCurRowId <= 0 && rtf.OpenRowId > 0)
				{
					e.RtfCurRowId = rtf.OpenRowId;
					e.RtfCurCellId = rtf.OpenCellId;
					e.RtfLastCellX = rtf.OpenLastCellX;
				}
    			rtf.OutBuf = rtf.OutBuf + new String (e.CellChar, 1);
    			rtf.OutBufLen++;

    			if (!SendRtfText (rtf))
					return 3;

    			if (e.RtfCurCellId > 0)
					e.CellAux[e.RtfCurCellId].flags |= tc.CAF_NO_PREF_WIDTH;
			}

			else if (RtfCmp (_string, "clvertalt") == 0)
				pGroup[group].CellFlags = tc.ResetUintFlag (ref pGroup[group].CellFlags, tc.CELLM_VALIGN);
    
			else if (RtfCmp (_string, "clvertalc") == 0)
				pGroup[group].CellFlags |= tc.CELLM_VALIGN_CENTER;
    
			else if (RtfCmp (_string, "clvertalb") == 0)
				pGroup[group].CellFlags |= tc.CELLM_VALIGN_BOTTOM;
    
			else if (RtfCmp (_string, "ssclvertalbs") == 0)
				pGroup[group].CellFlags |= tc.CELLM_VALIGN_STRETCH;
    
			else if (RtfCmp (_string, "clbrdrt") == 0)
			{
    			// Cell border words choose a slot and set its width to 0 until a following \brdrs,
    			// \brdrw or similar word sets it.
    			pGroup[group].BorderType = tc.BRDR_TYPE_CELL_PAGE_TOP;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_PAGE_TOP] = 0;
			}

			else if (RtfCmp (_string, "clbrdrb") == 0)
			{
    			pGroup[group].BorderType = tc.BRDR_TYPE_CELL_PAGE_BOT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_PAGE_BOT] = 0;
			}

			else if (RtfCmp (_string, "clbrdrl") == 0)
			{
    			pGroup[group].BorderType = tc.BRDR_TYPE_CELL_PAGE_LEFT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_PAGE_LEFT] = 0;
			}

			else if (RtfCmp (_string, "clbrdrr") == 0)
			{
    			pGroup[group].BorderType = tc.BRDR_TYPE_CELL_PAGE_RIGHT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_PAGE_RIGHT] = 0;
			}

			else if (RtfCmp (_string, "cldglu") == 0)
			{
				pGroup[group].BorderType = tc.BRDR_TYPE_CELL_DIAG_UP_RIGHT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_DIAG_UP_RIGHT] = 0;
			}

			else if (RtfCmp (_string, "cldgll") == 0)
			{
    			pGroup[group].BorderType = tc.BRDR_TYPE_CELL_DIAG_DOWN_RIGHT;
				pGroup[group].BorderWidth[tc.BRDR_TYPE_CELL_DIAG_DOWN_RIGHT] = 0;
			}

			else if (RtfCmp (_string, "clshdng") == 0)
				pGroup[group].CellShading = rtf.IntParam / 100;

			else if (RtfCmp (_string, "clcfpat") == 0 || RtfCmp (_string, "clcbpat") == 0)
			{
				// Out-of-range indexes are ignored. An automatic cell background becomes white,
				// and CELLM_PATTERN_COLOR marks the pattern colour as given.
				z = GetRtfGroup (rtf);
				pColor = z.color;
				if (rtf.IntParam < 0 || rtf.IntParam >= z.TotalRtfColors)
					return 0;
				if (RtfCmp (_string, "clcfpat") == 0)
					pGroup[group].CellPatFC = pColor[rtf.IntParam].color;
				else
				{
					pGroup[group].CellPatBC = pColor[rtf.IntParam].color;
					if (IsSameColor (pGroup[group].CellPatBC, tc.CLR_AUTO))
						pGroup[group].CellPatBC = tc.CLR_WHITE;
				}
    			pGroup[group].CellFlags |= tc.CELLM_PATTERN_COLOR;
			}
			else if (RtfCmp (_string, "sscolspan") == 0)
			{
				pGroup[group].CellColSpan = (int)rtf.IntParam;
			}
			else if (RtfCmp (_string, "cltxbtlr") == 0 || RtfCmp (_string, "cltxbtrl") == 0)
    			pGroup[group].TextAngle = 90;

			else if (RtfCmp (_string, "cltxtblr") == 0 || RtfCmp (_string, "cltxtbrl") == 0)
    			pGroup[group].TextAngle = 270;

			else if (RtfCmp (_string, "bkmkstart") == 0)
			{
				// Bookmarks are read unless bit 65536 of e.TerFlags9 is set, in which case the
				// group is skipped; \sstag below follows the same rule.
				if (False (e.TerFlags9 & 65536))
				{
					int x = ReadRtfBookmark (rtf);
					switch (x)
					{
						case 1: return 1;
						case 2: return 2;
					}
				}
				else
					SkipRtfGroup (rtf);
			}

			else if (RtfCmp (_string, "sstag") == 0)
			{
				if (False (e.TerFlags9 & 65536))
				{
					int x = ReadRtfTag (rtf);
					switch (x)
					{
						case 1: return 1;
						case 2: return 2;
					}
				}
				else
					SkipRtfGroup (rtf);
			}

			else if (RtfCmp (_string, "field") == 0)
			{
				int x = ReadRtfField (rtf);
				switch (x)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}
    
			else if (RtfCmp (_string, "fldrslt") == 0)
			{
				// The field result is kept as included text only inside a field group with a valid
				// data field name. Otherwise it is skipped.
				if (True (pGroup[group].gflags & RTF_IN_FIELD) && IsValidDataFieldName(rtf))
					pGroup[group].FieldId = tc.PHA_INCLUDE_TEXT_FIELD;
				else
					SkipRtfGroup (rtf);
			}

			else if (RtfCmp (_string, "formfield") == 0)
			{
				int x = ReadRtfFormField (rtf);
				switch (x)
				{
					case 1: return 1;
					case 2: return 2;
					default: break;
				}
			}
			else if (RtfCmp (_string, "footnote") == 0)
			{
    			// A footnote group is marked as a footnote event and loses any rest-of-page flag
    			// it carried.
    			pGroup[group].style |= tc.CFM_FOOTNOTE_EVENT;
    			pGroup[group].style &= ~tc.CFM_REST_OF_PAGE;
    			rtf.flags2 |= 64;
			}

			else if (RtfCmp (_string, "ftnalt") == 0)
			{
    			// When the last \chftn numbered a footnote reference (RTF_FTNNXT1), that number is
    			// taken back. The footnote counter drops by one, the endnote counter rises by one,
    			// and the level's EndnoteMarker becomes the formatted endnote number. The flag is
    			// then cleared.
    			pGroup[group].style |= tc.CFM_ENDNOTE_EVENT;
    			rtf.flags2 |= 64;
    			if (True (rtf.flags2 & RTF_FTNNXT1))
				{
					rtf.FootnoteNo--;
					rtf.EndnoteNo++;
					string sTmp = "";
					FmtRtfFootnoteNbr (rtf, out sTmp, rtf.EndnoteNo, e.EndnoteNumFmt);
					pGroup[group].EndnoteMarker = sTmp;
					rtf.flags2 = tc.ResetUintFlag (ref rtf.flags2, RTF_FTNNXT1);
				}
			}

			else if (RtfCmp (_string, "chftn") == 0)
			{
				string sTmp;
    			// In text outside a note, \chftn numbers the next reference: the counter rises and
    			// the formatted number is sent with RTF_FTNNRN set and e.FootnoteRest cleared. If
    			// the send left text in FootnoteRest, the level gets CFM_REST_OF_PAGE. Inside a
    			// note, the current endnote or footnote number is only added to the buffer.
    			if (False (pGroup[group].style & tc.CFM_FOOTNOTE_EVENT))
				{
    				rtf.FootnoteNo++;
					FmtRtfFootnoteNbr (rtf, out sTmp, rtf.FootnoteNo, e.FootnoteNumFmt);
    				rtf.OutBuf += sTmp;
    				rtf.OutBufLen = rtf.OutBuf.Length;
    				e.FootnoteRest = "";
    				rtf.flags2 |= RTF_FTNNRN;
    				if (!SendRtfText (rtf))
						return 3;
    				rtf.flags2 = tc.ResetUintFlag (ref rtf.flags2, RTF_FTNNRN);
					if (e.FootnoteRest.Length > 0)
    					pGroup[group].style |= tc.CFM_REST_OF_PAGE;
    				rtf.flags2 |= RTF_FTNNXT1;	// flag so we don't conflict with a planted space after the note
				}
				else
				{
					if (True (pGroup[group].style & tc.CFM_ENDNOTE_EVENT))
						FmtRtfFootnoteNbr (rtf, out sTmp, rtf.EndnoteNo, e.EndnoteNumFmt);
					else
						FmtRtfFootnoteNbr (rtf, out sTmp, rtf.FootnoteNo, e.FootnoteNumFmt);
    				rtf.OutBuf = rtf.OutBuf + sTmp;
    				rtf.OutBufLen = rtf.OutBuf.Length;
				}
			}

			else if (RtfCmp (_string, "bullet") == 0)
				SendRtfSpecChar (rtf, (char)0x95, 0);
			else if (RtfCmp (_string, "emdash") == 0)
				SendRtfSpecChar (rtf, (char)0x97, 0);
			else if (RtfCmp (_string, "endash") == 0)
				SendRtfSpecChar (rtf, (char)0x96, 0);
			else if (RtfCmp (_string, "lquote") == 0)
				SendRtfSpecChar (rtf, (char)0x91, 0);
			else if (RtfCmp (_string, "rquote") == 0)
				SendRtfSpecChar (rtf, (char)0x92, 0);
			else if (RtfCmp (_string, "ldblquote") == 0)
				SendRtfSpecChar (rtf, (char)0x93, 0);
			else if (RtfCmp (_string, "rdblquote") == 0)
				SendRtfSpecChar (rtf, (char)0x94, 0);
    
			else if (pGroup[rtf.GroupLevel].ControlCount == 1 && rtf.IgnoreText)
			{
				// When this word is the first control word of its group and rtf.IgnoreText is set,
				// the whole group is skipped unless the word is one of the listed exemptions.
				// SkipRtfGroup failures are passed on.
				if (!(RtfCmp (_string, "caps") == 0 || RtfCmp (_string, "deleted") == 0 || RtfCmp (_string, "expnd") == 0
						|| RtfCmp (_string, "expndtw") == 0 || RtfCmp (_string, "kerning") == 0 || RtfCmp (_string, "outl") == 0
						|| RtfCmp (_string, "revised") == 0 || RtfCmp (_string, "revauth") == 0 || RtfCmp (_string, "revdttm") == 0
						|| RtfCmp (_string, "scaps") == 0 || RtfCmp (_string, "shad") == 0 || RtfCmp (_string, "cchs") == 0
						|| RtfCmp (_string, "lang") == 0 || RtfCmp (_string, "widctlpar") == 0
						|| RtfCmp (_string, "background") == 0))
				{
					int x = SkipRtfGroup (rtf);
					switch (x)
					{
						case 1: return 1;
						case 2: return 2;
					}
				}
			}
			else if (pGroup[rtf.GroupLevel].ControlCount == 1 && (RtfCmp (_string, "pntext") == 0 || RtfCmp (_string, "pntextb") == 0))
			{
				// A \pntext or \pntextb group is skipped when that word is the group's first
				// control word.
				int x = SkipRtfGroup (rtf);
				switch (x)
				{
					case 1: return 1;
					case 2: return 2;
				}
			}
			// Words that no branch handled are ignored and count as success.
			return 0;
		}
	}
}
