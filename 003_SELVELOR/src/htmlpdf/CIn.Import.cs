/*
 * Imports HTML into the editor control `tern` and turns form fields and images into embedded
 * controls and pictures. HtsRead takes markup from a local file, from an HTTP download saved as a
 * temporary file, or from a string. It builds a fresh parse state in `GV.HtmlPtr`, with a
 * 101-entry group array and font stack. It then calls ImportHtmlData(1), loops over GetHtmlWord
 * and ProcessHtmlControl, and finishes with ImportHtmlData(2). Inside the loop, synthetic table,
 * tr and td tags are injected so that malformed tables still nest. ImportHtmlField and
 * ImportHtmlPict each add a one-character placeholder tied to a picture id, and HtsSetPicture
 * reuses the sizes that ImportHtmlPict left in `GV.TagTbl`.
 */
using System;
using System.Linq;
using htmlpdf;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace htmlpdf
{
    partial class CIn:COp
    {
        /// <summary>
        /// With `input` 0, pInFile is a path or URL; any other value means HtmlData holds the
        /// markup itself. It returns false only if the name is blank, a download fails or the file
        /// cannot be opened; after that point rc stays true. The `dest` value is kept on the parse
        /// state and used when the import is finalised.
        /// </summary>
        public bool HtsRead(int input, string pInFile, string HtmlData, string dest)
        {
            System.IO.FileStream hFile = null;
            hc.ClsHtml html;
            hc.ClsHtmlGroup[] group;
            hc.StrStackFont[] stack;
            SELVELOR.tc.StrTerField field;
            int i, j, pageh, pagew;
            bool rc = true;
            bool IsHttpFile = false;
            string LocalName = "";
            char[] PrevBuf = null;
            int BufLen = 0;
            // The thread's hash code makes the temporary download name different for each calling
            // thread.
            int thrdid = System.Threading.Thread.CurrentThread.GetHashCode();
            PDFSubMain par;

            // When a target frame is set, the call may resolve to another window object; it is
            // then forwarded there, so the content loads into that window instead of GV.
            if (GV.TargetFrame != "")
            {
                par = GetWindowPointer(true);
                if (par != GV)
                    return par.HtsRead(input, pInFile, HtmlData, dest);
            }

            if (input == 0)
            {
                string InFile = pInFile;

                InFile = InFile.Trim();

                if (InFile.Length == 0)
                    return false;

                // There are three cases. An HTTP name is downloaded. A non-local name, while the
                // current document itself came from HTTP, is resolved against GV.FileName and
                // downloaded. Anything else is opened directly as a local path.
                IsHttpFile = GV.HtsIsHttpFile(InFile);
                if (IsHttpFile)
                {
                    // Get file from HTTP and store it in the project temporary directory

                    if (GV.ProjectDir.Length > 0)
                        LocalName = GV.ProjectDir + "\\hts_";
                    else
                        LocalName = GV.DefBasePictFile;

                    // Add the thread id to the name in case 
                    // multiple requests come in at the same time.
                    LocalName = LocalName + "TMP" + thrdid.ToString() + ".HTM";

                    // A failed download returns before any parser or editor state has been
                    // touched.
                    if (!GV.HtsInternetGet(InFile, LocalName, true))
                        return false;
                }
                else if (GV.HtsIsHttpFile(GV.FileName) && !GV.HtsIsLocalFile(pInFile))
                {
                    // The current document came over HTTP and pInFile is not a local file, so
                    // pInFile is treated as relative to GV.FileName. IsHttpFile is set so that the
                    // temporary copy is deleted at the end.
                    IsHttpFile = true;

                    MakeHttpPath(GV.FileName, pInFile, out InFile);

                    if (GV.ProjectDir.Length > 0)
                        LocalName = GV.ProjectDir + "\\hts_";
                    else
                        LocalName = GV.DefBasePictFile;

                    // Add the thread id to the name in case 
                    // multiple requests come in at the same time.
                    LocalName = LocalName + "TMP" + thrdid.ToString() + ".HTM";

                    if (!GV.HtsInternetGet(InFile, LocalName, true))
                        return false;
                }
                else
                {
                    LocalName = InFile;
                }

                try
                {
                    // FileShare.Read lets other readers keep the file open. An IOException ends
                    // the read with false.
                    hFile = new System.IO.FileStream(LocalName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                }
                catch (System.IO.IOException)
                {
                    return false;
                }

                // The resolved name is stored, so the URL is kept rather than the temporary file.
                // Relative names in later reads then resolve against it through the second branch
                // above.
                GV.FileName = InFile;
            }
            else
            {
                // String input is copied into a char buffer, and the parser reads from buf and
                // BufLen instead of a file stream.
                PrevBuf = HtmlData.ToCharArray();
                BufLen = HtmlData.Length;

                if (False(True(GV.HtsOpFlags & 1)))
                    GV.FileName = "";
            }
            tern.TerSetHtmlAutoSpacing(true);
            tern.TerGetReadOnly();

            // `GV.HtmlPtr` holds the only live parse state; it is set to null again when the read
            // ends.
            GV.HtmlPtr = new hc.ClsHtml();
            html = GV.HtmlPtr;

            html.InBody = true;
            html.ParaEnded = true;
            html.dest = dest;

            html.CurForm = -1;
            html.CurField = -1;
            html.IgnoreText = false;

            // Bullet defaults start as black, at the point size of the first entry of GV.HtsFont.
            html.BltColor = SELVELOR.tc.CLR_BLACK;
            html.BltSize = GV.HtsFont[0].PointSize;
            html.BltFontFace = "";
            html.BltStyle = 0;

            html.CurCharSet = html.NewCharSet = GV.DocWinCharSet;
            html.PrevWord = "";
            html.PageBeginY = 0;

            // The page size is read for section 0; only the height is kept on the parse state.
            tern.TerGetPageOrientEx(0, out pagew, out pageh);

            html.PageHeight = pageh;
            html.LeftMarg = tern.TerGetSectParam(0, 15); // PAR_LEFTMARG);

            tern.GetTerFields(out field);

            html.WinWidth = field.TerWinRect.Width;

            // Only the values 177 and 178 mark the locale as right-to-left; any other value leaves
            // InRtlLocale unchanged.
            switch (tern.TerGetParam(60))
            {
                case 177: case 178:
                    html.InRtlLocale = true;
                    break;
            }

            GV.SaveHtml = new hc.ClsSaveHtml();

            // Exactly one input source is set on the parse state: hFile for files, or buf and
            // BufLen for strings.
            if (input == 0)
            {
                html.hFile = hFile;
            }
            else
            {
                html.buf = PrevBuf;
                html.BufLen = BufLen;
                html.hFile = null;
            }

            // The group array has MaxHtmlGroups + 1 = 101 slots, and every one is created up front
            // so that html.GroupLevel can index it directly. Slot 0 is the base level, given white
            // backgrounds, a black border with spacing 20 and no style id.
            GV.MaxHtmlGroups = 100;
            html.group = group = new hc.ClsHtmlGroup[GV.MaxHtmlGroups + 1];

            for (j = 0; j < GV.MaxHtmlGroups + 1; j++)
            {
                group[j] = new hc.ClsHtmlGroup();
            }

            group[0].html = html;
            group[0].TextBkColor = System.Drawing.Color.White;
            group[0].ParaBkColor = System.Drawing.Color.White;
            group[0].DivBkColor = System.Drawing.Color.White;

            group[0].ParaBorderColor = SELVELOR.tc.CLR_BLACK;
            group[0].ParaBorderSpace = 20;

            group[0].EleClass = "";
            group[0].EleName = "";
            group[0].EleId = "";
            group[0].StyId = -1;

            group[0].sty = new hc.ClsHtsStyle();
            group[0].InnerObjectLevel = -1;
            group[0].TextAftObject = false;
            group[0].ParaAftObject = false;

            // This runs after group 0's defaults are assigned, so whatever it records reflects
            // those values.
            SaveGroupProps(html, 0, true);

            // The font stack also has 101 entries, each from init(). A LastStackFont of -1 marks
            // the stack as empty.
            html.StackFont = stack = new hc.StrStackFont[101];

            for (j = 0; j < stack.Length; j++)
            {
                hc.StrStackFont x = new hc.StrStackFont();

                stack[j] = x.init();
            }

            html.LastStackFont = -1;

            BuildWinObject();

            // Action 1 always returns true in ImportHtmlData, so the word loop always runs.
            if (ImportHtmlData(1, group[html.GroupLevel], group[html.GroupLevel],
                null))
            {
                // Call GetHtmlWord to read a word/control char from the Html file, until there
                // are no more words in the file or a command to end was found in the file.

                rc = true;
                // `i` holds the last ProcessHtmlControl result. A result of 1 or 2 ends the loop,
                // and 2 additionally reports an abort below.
                i = 0;

                while (true)
                {
                    // The previous word and whether it opened a group are captured before the next
                    // read. The table repair checks below compare that previous tag with the new
                    // current word.
                    string NextWordString;
                    bool NextWordIsGroupBegin;

                    if (html.IsControlWord)
                        NextWordString = html.CurWord;
                    else
                        NextWordString = "";

                    NextWordIsGroupBegin = html.GroupBegin;

                    if (!GetHtmlWord(html))
                        break;

                    // The local array is reloaded each pass so that it matches html.group if
                    // processing replaced the array.
                    group = html.group;

                    // If we are in a table and NextWord contains a wrong word, insert the proper command

                    if (OurCmp(NextWordString, "table"))
                    {
                        // After an opening table tag, an opening tr is injected before text, a td
                        // or a nested opening table. For example, "<table><td>x" is handled as
                        // "<table><tr><td>x".
                        if (NextWordIsGroupBegin && html.InTable && string.Compare(html.CurWord, "tr", true) != 0)
                        {
                            // A table can't hold text or a cell directly, so create a table row first
                            if (HtmlIsTextWord(html) || (html.IsControlWord && OurCmp(html.CurWord, "td") ||
                                html.IsControlWord && OurCmp(html.CurWord, "table") && html.GroupBegin))
                            {
                                // SetFakeTag makes the parser state look like the synthetic tag,
                                // and ProcessHtmlControl handles it. ResetFakeTag then restores
                                // the real word, which is still processed at the end of the pass.
                                // NextWordString is updated so later checks see the synthetic tag
                                // as the previous one.
                                SetFakeTag(html, "tr", true);
                                i = ProcessHtmlControl(html, group, stack);
                                if (i == 1 || i == 2)
                                    break;
                                ResetFakeTag(html);
                                NextWordString = "tr";
                                NextWordIsGroupBegin = true;
                            }
                        }
                    }

                    // If we are in a table and NextWord contains a wrong word, insert the proper command

                    if (OurCmp(NextWordString, "tr") && NextWordIsGroupBegin == false && html.InTable &&
                        html.IsControlWord && html.GroupBegin && OurCmp(html.CurWord, "table"))
                    {
                        // After a closing tr inside a table, an opening table tag first gets a
                        // synthetic non-opening table tag injected before it.
                        SetFakeTag(html, "table", false);
                        i = ProcessHtmlControl(html, group, stack);
                        if (i == 1 || i == 2)
                            break;
                        ResetFakeTag(html);
                        NextWordString = "table";
                        NextWordIsGroupBegin = false;
                    }

                    if (OurCmp(NextWordString, "tr") && NextWordIsGroupBegin == false && html.InTable)
                    {
                        // After a closing tr, any word that is not a table-structure tag (text or
                        // another control word) ends the table through a synthetic table tag.
                        // Whitespace-only text is exempt: for the word "   ", the loop runs j to
                        // 3, which equals WordLen, so NextWordIsPlain becomes false and nothing is
                        // injected.
                        if (!html.IsControlWord || html.IsControlWord && !OurCmp(html.CurWord, "table") && !OurCmp(html.CurWord, "tr") && !OurCmp(html.CurWord, "td") && !OurCmp(html.CurWord, "th") && !OurCmp(html.CurWord, "tbody") && !OurCmp(html.CurWord, "thead"))
                        {
                            bool NextWordIsPlain;

                            NextWordIsPlain = true;

                            if (!html.IsControlWord)
                            {
                                for (j = 0; j < html.WordLen; j++)
                                {
                                    if (html.CurWord[j] != ' ')
                                        break;
                                }

                                if (j == html.WordLen)
                                    NextWordIsPlain = false;
                            }

                            if (NextWordIsPlain)
                            {
                                SetFakeTag(html, "table", false);
                                i = ProcessHtmlControl(html, group, stack);
                                if (i == 1 || i == 2)
                                    break;
                                ResetFakeTag(html);
                                NextWordString = "table";
                                NextWordIsGroupBegin = false;
                            }
                        }
                    }

                    // After a closing tr, a td or an opening table starts a new synthetic row. For
                    // example, "</tr><td>" becomes "</tr><tr><td>".
                    if (OurCmp(NextWordString, "tr") && NextWordIsGroupBegin == false && html.InTable && string.Compare(html.CurWord, "tr", true) != 0)
                    {
                        if (html.IsControlWord && OurCmp(html.CurWord, "td") || html.IsControlWord &&
                            OurCmp(html.CurWord, "table") && html.GroupBegin)
                        {
                            SetFakeTag(html, "tr", true);
                            i = ProcessHtmlControl(html, group, stack);
                            if (i == 1 || i == 2)
                                break;
                            ResetFakeTag(html);
                            NextWordString = "tr";
                            NextWordIsGroupBegin = true;
                        }
                    }

                    if (OurCmp(NextWordString, "tr"))
                    {
                        // After an opening tr, text, another tr or an opening table that is not a
                        // td or th gets a synthetic opening td. For example, "<tr>hello" becomes
                        // "<tr><td>hello".
                        if (NextWordIsGroupBegin && html.InTable && string.Compare(html.CurWord, "td", true) != 0 &&
                            string.Compare(html.CurWord, "th", true) != 0)
                        {
                            if (HtmlIsTextWord(html) || (html.IsControlWord && OurCmp(html.CurWord, "tr") ||
                                html.IsControlWord && OurCmp(html.CurWord, "table") && html.GroupBegin))
                            {
                                SetFakeTag(html, "td", true);
                                i = ProcessHtmlControl(html, group, stack);
                                if (i == 1 || i == 2)
                                    break;
                                ResetFakeTag(html);
                                NextWordString = "td";
                                NextWordIsGroupBegin = true;
                            }
                        }
                    }

                    // If we are in a table and NextWord contains a wrong word, insert the proper command
                    if (OurCmp(NextWordString, "td") || OurCmp(NextWordString, "th"))
                    {
                        // After a closing td or th, an opening tr first gets a synthetic closing
                        // tr. For example, "</td><tr>" becomes "</td></tr><tr>".
                        if (!NextWordIsGroupBegin && html.InTable && html.IsControlWord && html.GroupBegin && OurCmp(html.CurWord, "tr"))
                        {
                            SetFakeTag(html, "tr", false);
                            i = ProcessHtmlControl(html, group, stack);
                            if (i == 1 || i == 2)
                                break;
                            ResetFakeTag(html);
                            NextWordString = "tr";
                            NextWordIsGroupBegin = false;
                        }
                    }
                    // Process this word
                    i = ProcessHtmlControl(html, group, stack);

                    if (i == 1 || i == 2)
                        break;
                }

                // A result of 2 shows an abort message and prints the parser position, the word
                // flags and the current word.
                if (i == 2)
                {
                    ShowMessage("Read aborted", null, MessageBoxButtons.OK);
                    OurPrintf("pos: ", html.FilePos, "control: ", html.IsControlWord, "beg group:", html.GroupBegin, "end group: ", html.GroupEnd, " word: ", html.CurWord, " word len", html.WordLen);
                }
            }

            // make sure any trailing text gets sent to the editor
            SendHtmlText(html);

            // Tables still open when input ends are closed one level at a time until InTable
            // clears.
            while (html.InTable)
                TerminateTable(html);

            // Finalisation always runs with the base group, even after an abort.
            ImportHtmlData(2, group[0], group[0], null);

            if (hFile != null)
                hFile.Close();

            // Only temporary downloads are deleted; a local input file is left in place.
            if (IsHttpFile)
                System.IO.File.Delete(LocalName);

            stack = null;
            group = null;
            // The shared pointer is cleared so that no stale parse state outlives the read.
            GV.HtmlPtr = html = null;

            return rc;
        }

        /// <summary>
        /// Runs HtsRead with the link style and colour taken from the editor's own fields, with bit
        /// 128 cleared from the style, then restores the previous GV values. A successful read
        /// leaves the editor marked unmodified.
        /// </summary>
        public bool
       HtsReadFromTer(bool FromFile, string InFile, string data, string key)
        {
            int OldLinkStyle = 0;
            System.Drawing.Color OldLinkColor = Color.Blue;
            SELVELOR.tc.StrTerField fields;

            OldLinkStyle = GV.LinkStyle;
            OldLinkColor = GV.LinkColor;

            tern.GetTerFields(out fields);

            GV.LinkStyle = fields.LinkStyle;
            hc.ResetUintFlag(ref GV.LinkStyle, 128);
            GV.LinkColor = fields.LinkColor;

            // FromFile maps to input 0. A null dest means no jump to a named position after
            // loading.
            bool rc = HtsRead(FromFile ? 0 : 1, InFile, data, null);

            GV.LinkColor = OldLinkColor;
            GV.LinkStyle = OldLinkStyle;

            if (rc)
                tern.TerSetModify(false);
            return rc;
        }

        /// <summary>
        /// Replaces picture `pict` with the image in PictFile. The old picture's size flags, frame
        /// and alignment word are read first, and are then applied to the newly inserted picture.
        /// </summary>
        public bool HtsSetPicture(
            int pict,
            int PictType,
            string PictFile
            )
        {
            int frame;
            int wordos;
            int sizeFlags;
            System.Drawing.Rectangle sizes;
            int i, iWidth, iHeight, OldPict = pict;

            if (!tern.TerGetPictInfo(pict, out sizeFlags, out sizes, out frame, out wordos))
                return false;

            if (!tern.TerSetFontId(pict))
                return false;

            // The insert returns a new picture id; the attributes below apply to that id, while
            // the tag lookup uses the original id.
            if ((pict = tern.TerInsertPictureFile(PictFile, false, frame, false)) == 0)
                return false;

            /* Set picture's size */
            for (i = 0; i < GV.TotalTags; i++)
            {
                // This looks for a type-2 tag on the old id, the kind ImportHtmlPict saves with
                // the declared width in int1 and height in int2.
                if (GV.TagTbl[i].type == 2 && GV.TagTbl[i].id == OldPict)
                    break;
            }

            if (i < GV.TotalTags)
            {
                iWidth = GV.TagTbl[i].int1;
                iHeight = GV.TagTbl[i].int2;

                // A negative stored size falls back to the old picture's size. For example, int1 =
                // -50 and int2 = 120 give a size of (sizes.Width, 120).
                if (iWidth < 0)
                    iWidth = sizes.Width;

                if (iHeight < 0)
                    iHeight = sizes.Height;

                tern.TerSetPictSize(pict, iWidth, iHeight);
            }

            /* Set picture's attributes */
            tern.TerSetPictInfo(pict, sizeFlags, frame, wordos);
            tern.TerRepaint(false);

            return true;
        }

        /// <summary>
        /// Dispatches import steps. Action 1 prepares the editor, 2 finalises it, 4 imports a text
        /// line, 5 a picture and 6 a form field. Any other action does nothing and returns true.
        /// </summary>
        internal bool ImportHtmlData(
        int action,
        hc.ClsHtmlGroup CurGroup,
        hc.ClsHtmlGroup NextGroup,
        string data)
        {
            hc.ClsHtml html;
            SELVELOR.tc.StrTerField fields;

            switch (action)
            {
                case 1:
                    {
                        html = CurGroup.html;

                        tern.TerSetFlags8(true, 256);

                        tern.GetTerFields(out fields);

                        // An editor holding a single line of length one is cleared, so imported
                        // text starts on an empty document.
                        if (fields.TotalLines == 1 && fields.LineLen == 1)
                            tern.TerSetLine(0, "", null);

                        // The background and text colour trackers are reset here; whether the
                        // parse sets them decides what action 2 applies.
                        GV.NewWinBkColor = GV.TextDefBkColor;
                        GV.BkColorSet = false;
                        GV.TextColorSet = false;

                        tern.TerSetFlags3(true, 65536);

                        // Only the top window shows the wait cursor; action 2 restores the arrow
                        // under the same test.
                        if (GV == GV.TopHtn)
                            tern.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    }
                    break;
                case 2:
                    html = CurGroup.html;

                    GV.HtsSetTarget("");

                    // Table layout is adjusted only when the parse found at least one table.
                    if (html.TableFound)
                        tern.TerAdjustHtmlTable();

                    GV.IsHtmlFile = true;
                    tern.TerRepaginate(false);

                    // When a destination name was given, the view moves to it after repagination,
                    // so the position is up to date.
                    if (True(html.dest) && html.dest.Length > 0)
                        GV.HtsPositionName(html.dest);

                    tern.TerSetModify(false);

                    System.Drawing.Color TextColor;
                    // The default text colour is black unless the document set one during parsing.
                    TextColor = GV.TextColorSet ? GV.CurTextColor : System.Drawing.Color.Black;
                    tern.TerSetDefTextColor(TextColor, false);
                    GV.CurTextColor = TextColor;

                    // The page background is applied when the document set one or the new value
                    // differs from the current one.
                    if (GV.BkColorSet || GV.NewWinBkColor != GV.CurWinBkColor)
                    {
                        GV.CurWinBkColor = GV.NewWinBkColor;
                        tern.TerSetPageBkColor(GV.CurWinBkColor);
                    }

                    tern.TerRepaint(true);

                    // Frames are sized and created only after the document is laid out, and only
                    // for a window-backed editor; the frameset page is then made read-only.
                    if (GV.frame.TotalFrames > 0 && tern.UseWindow)
                    {
                        CalcFrameSizes(GV.frame);
                        CreateFrames(GV.frame);
                        tern.TerSetReadOnly(true);
                    }

                    if (GV == GV.TopHtn)
                        tern.Cursor = System.Windows.Forms.Cursors.Arrow;

                    if (!True(GV.HtsFlags & 128))
                        tern.TerSetFlags(true, 32768);

                    // This clears flag 65536, which action 1 set, so the two calls bracket the
                    // whole import.
                    tern.TerSetFlags3(false, 65536);

                    break;
                case 4:
                    return ImportHtmlTextLine(CurGroup, data);
                case 5:
                    return ImportHtmlPict(CurGroup);
                case 6:
                    return ImportHtmlField(CurGroup, true, false);
            }

            return true;
        }

        /// <summary>
        /// Builds a Windows Forms control for GV.InField[html.CurField] by field type, inserts it
        /// as an editor picture and records the picture id on the field. With no current field, or
        /// with an unhandled type, it returns true without inserting anything. A failed control
        /// insert returns false before any placeholder is added.
        /// </summary>
        internal bool ImportHtmlField(hc.ClsHtmlGroup group, bool InHtmlRead, bool repaint)
        {
            int iPict = 0, iWidth = -1, iHeight = -1;
            string temp = "";
            BorderStyle borderstyle = BorderStyle.Fixed3D;
            bool success = false;

            hc.ClsHtml html = group.html;
            if (html.CurField >= 0)
            {
                string InStr;
                TextBox txt;
                /* --------- Add the input field --------- */

                hc.ClsField field = GV.InField[html.CurField];

                // The inline style can override the size and choose the border. Both border sizes
                // zero gives None, equal sizes give FixedSingle, and anything else gives Fixed3D.
                // Because both default to 20, a style without border-top or border-left yields
                // FixedSingle, while a field with no style attribute keeps Fixed3D.
                if (ExtractHtmlAttrib(html.CtrlArgs, "style", out temp))
                {
                    string value;
                    int size, top = 20, left = 20;
                    System.Drawing.Color colour;
                    bool bpresent, bset;

                    /* width & height of control */
                    if (ExtractSpanStyleAttrib(temp, "width", out value))
                    {
                        iWidth = SizeToTwips(value, true, true, ref success);
                        iWidth = TwipsToScrX(iWidth);
                    }
               
                    if (ExtractSpanStyleAttrib(temp, "height", out value))
                    {
                        iHeight = SizeToTwips(value, true, true, ref success);
                        iHeight = TwipsToScrX(iHeight);
                    }

                    if (ExtractSpanStyleAttrib(temp, "border-top", out value))
                    {
                        GetStyBorder(html, value, out bpresent, out size, out bset, out colour);
                        if (bpresent)
                            top = size;
                        else
                            top = 0;
                    }
                    if (ExtractSpanStyleAttrib(temp, "border-left", out value))
                    {
                        GetStyBorder(html, value, out bpresent, out size, out bset, out colour);
                        if (bpresent)
                            left = size;
                        else
                            left = 0;
                    }
                    if (top == 0 && left == 0)
                        borderstyle = BorderStyle.None;
                    else if (top == left) 
                        borderstyle = BorderStyle.FixedSingle;
                    else borderstyle = BorderStyle.Fixed3D;
                }
               
                // Width precedence is the inline style width first, then the group style width
                // when bit 131072 is set, then character width times (size + 3). For example, size
                // 20 with SysCharWidth 8 gives 184. The default height is 7/4 of a character
                // height, so 16 gives 28.
                if (field.type == 0)
                {
                    txt = new TextBox();
                    field.CtlName = "TextBox";
                    field.ctl = txt;


                    if (True(group.StyPropUsed & 131072))
                        txt.Width = TwipsToScrX(group.sty.width);
                    else
                        txt.Width = GV.SysCharWidth * (field.size + 3);
                    if (iWidth > 0)
                        txt.Width = iWidth;

                    // Paragraph flag bit 1 centres the text and bit 2 right-aligns it; otherwise
                    // the TextBox default applies.
                    if (True(group.ParaFlags & 1))
                        txt.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                    else if (True(group.ParaFlags & 2))
                        txt.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

                    if (True(group.StyPropUsed & 262144))
                        txt.Height = TwipsToScrY(group.sty.height);
                    else
                        txt.Height = GV.SysCharHeight * 7 / 4;
                    if (iHeight > 0)
                        txt.Height = iHeight;

                    // TerInsertControl returns the picture id for the control, and 0 aborts the
                    // field.
                    if ((iPict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                        return false;

                    if (field.MaxLength > 0)
                        txt.MaxLength = field.MaxLength;

                    txt.BorderStyle = borderstyle;

                    InitControl(field);
                }
                else if (field.type == 1)
                {
                    System.Windows.Forms.RadioButton b;
                    int j;

                    // When the new radio button is checked, earlier checked radios in the same
                    // form with the same name are unchecked. This keeps at most one radio per name
                    // checked, following the order in the document.
                    for (j = 0; j < GV.TotalFields - 1; j++)
                    {
                        if (GV.InField[j].FormId == html.CurForm &&
                            GV.InField[j].type == 1 && OurCmp(GV.InField[j].name, field.name) &&
                            True(field.iData) && True(GV.InField[j].iData))
                        {
                            GV.InField[j].iData = 0;
                            b = (System.Windows.Forms.RadioButton)GV.InField[j].ctl;
                            b.Checked = True(GV.InField[j].iData);
                        }
                    }

                    field.CtlName = "RadioButton";
                    b = new RadioButton();
                    field.ctl = b;
                    b.Width = GV.SysCharHeight;
                    b.Height = GV.SysCharHeight;
                    // AutoCheck is off, so the click and check-change handlers, not Windows Forms,
                    // decide the checked state.
                    b.AutoCheck = false;
                    if ((iPict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                        return false;
                    InitControl(field);

                    b.Click += new EventHandler(RadioButtonClick);

                    // Just in case somebody uses the spacebar to check the radio
                    b.CheckedChanged += new EventHandler(RadioButtonCheckedChanged);
                }
                else if (field.type == 5)
                {
                    CheckBox c = new CheckBox();
                    field.CtlName = "CheckBox";
                    field.ctl = c;

                    c.Width = GV.SysCharHeight;
                    c.Height = GV.SysCharHeight;
                    if ((iPict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                        return false;
                    InitControl(field);
                }
                else if (field.type == 2 || field.type == 3)
                {
                    int len = 4;

                    Button bt = new Button();
                    field.ctl = bt;
                    field.CtlName = "Button";
                    // The button width comes from the label length plus 3 characters. Without a
                    // label, "Submit" (9 characters) is used for type 2 and "Reset" (8) for type
                    // 3, so SysCharWidth 8 gives 72 or 64.
                    if (True(field.pData))
                        len = field.pData.Length + 3;
                    else if (field.type == 2)
                        len = "Submit".Length + 3;
                    else if (field.type == 3)
                        len = "Reset".Length + 3;
                    bt.Width = GV.SysCharWidth * len;
                    bt.Height = GV.SysCharHeight * 7 / 4;
                    if ((iPict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                        return false;
                    InitControl(field);

                    bt.Click += new EventHandler(ButtonClick);
                }
                else if (field.type == 4)
                {
                    int check_height;

                    txt = new TextBox();
                    field.CtlName = "TextBox";
                    field.ctl = txt;

                    /* width & height of control */
                    if (True(group.StyPropUsed & 131072))
                        txt.Width = TwipsToScrX(group.sty.width);
                    else
                        txt.Width = GV.SysCharWidth * (field.cols + 3);
                    if (iWidth > 0)
                        txt.Width = iWidth;

                    // The default height for this multi-line box is (rows + 1) character heights.
                    // For example, 4 rows at 16 gives 80.
                    if (True(group.StyPropUsed & 262144))
                        txt.Height = TwipsToScrY(group.sty.height);
                    else
                        txt.Height = GV.SysCharHeight * (field.rows + 1);
                    if (iHeight > 0)
                        txt.Height = iHeight;

                    check_height = txt.Height;

                    txt.Multiline = true;
                    if ((iPict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                        return false;

                    txt.BorderStyle = borderstyle;

                    InitControl(field);

                    if (txt.Height != check_height)  /* if not a 3D border, height was adjusted by system so change it back */
                        tern.TerSetPictSize(iPict, txt.Width, txt.Height);
                }
                else if (field.type == 7)
                {
                    txt = new TextBox();
                    field.CtlName = "TextBox";
                    field.ctl = txt;
                    txt.Width = GV.SysCharWidth * (field.size + 3);
                    txt.Height = GV.SysCharHeight * 7 / 4;
                    // The password box ignores style sizes and always uses the size-based width
                    // and the 7/4 character height.
                    txt.PasswordChar = '*';
                    if ((iPict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId,
                                 false)) == 0) return false;

                    if (field.MaxLength > 0)
                        txt.MaxLength = field.MaxLength;

                    txt.BorderStyle = borderstyle;

                    InitControl(field);
                }
                else if (field.type == 8)
                {
                    // An image-type input becomes a picture. InLinkAnchor adds the link flag, and
                    // ImportHtmlPict assigns anchor id 2 + CurField. No placeholder is appended
                    // here because ImportHtmlPict appends its own.
                    group.InLinkAnchor = true;
                    if (!ImportHtmlPict(group))
                        return false;
                }
                else if (field.type == 9)
                {
                    iPict = CreateListBox(group);
                }
                else
                    return true;

                // The picture id is stored on the field, linking the form data to the inserted
                // object.
                field.pict = iPict;

                if (field.type != 8)
                {
                    InStr = new String('\u0018', 1);
                    int Tid = 0;
                    if (html.InTable) Tid = html.table[html.TableLevel].CellId;

                    if (InHtmlRead)
                        tern.TerAppendTextEx2(InStr, iPict, -1, Tid, html.group[html.GroupLevel].ParaFID, html.group[html.GroupLevel].InsertBefCell, html.group[html.GroupLevel].InsertBefFrame, false);
                    else
                        tern.TerInsertObjectId(iPict, repaint);

                }
            }
            return true;
        }

        /// <summary>
        /// Handles an img tag. It reads ALIGN, WIDTH, HEIGHT, ISMAP, USEMAP, style, SRC and ALT,
        /// inserts the picture from base64 data or a file, and appends a placeholder. When no
        /// picture results, it sends the ALT text as document text instead. A group with style bit
        /// 64 set returns at once without doing anything.
        /// </summary>
        internal bool ImportHtmlPict(hc.ClsHtmlGroup group)
        {
            string AlignStr;
            string sStyle;
            int align = 0, iPict = 0, iWidth = 0, frame = 0, iHeight = 0, OutLen, usFlags, tag;
            int n = 0;
            int PctWid = 0, PctHt = 0, map = 0;
            bool success = false;
            byte[] pData= null;
            int dataLen = 0;

            if (True(group.style & 64))
                return true;

            hc.ClsHtml html = group.html;

            html.ParaEnded = false;

            if (html.InTable)
                n = html.table[html.TableLevel].CellId;

            html.LineBreak = false;

            // ALIGN maps to a vertical code (MIDDLE 1, BOTTOM 0, TOP 2) or to a frame (LEFT 1,
            // RIGHT 2). Unrecognised values keep both at 0.
            if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out AlignStr))
            {
                if (OurCmp(AlignStr, "MIDDLE"))
                    align = 1;
                else if (OurCmp(AlignStr, "BOTTOM"))
                    align = 0;
                else if (OurCmp(AlignStr, "TOP"))
                    align = 2;
                else if (OurCmp(AlignStr, "LEFT"))
                    frame = 1;
                else if (OurCmp(AlignStr, "RIGHT"))
                    frame = 2;
            }
            // Only positive results are converted to screen units. A negative result is kept as is
            // and later becomes a percentage size: -40 gives PctWid 40 and iWidth -1.
            if (ExtractHtmlAttrib(html.CtrlArgs, "WIDTH", out AlignStr))
            {
                iWidth = SizeToTwips(AlignStr, true, true, ref success);
                if (iWidth > 0)
                    iWidth = TwipsToScrX(iWidth);
            }

            if (ExtractHtmlAttrib(html.CtrlArgs, "HEIGHT", out AlignStr))
            {
                iHeight = SizeToTwips(AlignStr, false, true, ref success);
                if (iHeight > 0)
                    iHeight = TwipsToScrX(iHeight);
            }

            bool ismap = ExtractHtmlAttrib(html.CtrlArgs, "ISMAP", out AlignStr);
            if (ExtractHtmlAttrib(html.CtrlArgs, "usemap", out AlignStr))
            {
                // A leading '#' is skipped before the map name lookup, so "#nav" is looked up as
                // "nav".
                int j = 0;
                if (AlignStr[j] == '#') j++;
                map = tern.TerImageMapNameToId(AlignStr.Substring(j));
            }

            /* check STYLE width height */
            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out sStyle))
            {
                int temp;

                if (ExtractSpanStyleAttrib(sStyle, "width", out GV.TempString))
                {
                    temp = SizeToTwips(GV.TempString, true, true, ref success);
                    if (temp > 0)
                        iWidth = TwipsToScrX(temp);
                }

                if (ExtractSpanStyleAttrib(sStyle, "height", out GV.TempString))
                {
                    temp = SizeToTwips(GV.TempString, true, true, ref success);
                    if (temp > 0)
                        iHeight = TwipsToScrY(temp);
                }
            }


            /* Insert picture */
            if (ExtractHtmlAttrib(html.CtrlArgs, "SRC", out AlignStr))
            {
                /* Use file name to insert picture */
                AlignStr = AlignStr.Trim();
                // embedded data: <img src="data:image/png;base64,

                if (AlignStr.StartsWith("data:image") && html.pBase64 != null)
                {
                    // Inline base64 data is used only when the parser collected a payload. The
                    // payload is cleared after one use, so a later image cannot reuse it.
                    pData = DecodeBase64(html, html.pBase64, html.Base64Len, out dataLen);
                    html.pBase64 = null;
                    html.Base64Len = 0;
                }

                if (pData == null)
                {
                    if (AlignStr.Length > 8 && strcmpi(AlignStr.Substring(0, 8), "file:///") == 0)
                        AlignStr = AlignStr.Substring(8);


                    if (AlignStr.Length > 7 && strcmpi(AlignStr.Substring(0, 7), "file://") == 0)
                        AlignStr = AlignStr.Substring(7);


                    if (AlignStr.Length > 5 && strcmpi(AlignStr.Substring(0, 5), "file:") == 0)
                        AlignStr = AlignStr.Substring(5);


                    XlateHexChars(ref AlignStr);
                    AlignStr = AlignStr.Trim();


                    OutLen = AlignStr.Length;

                    // A CSS-style wrapper is removed. "url(a.png)" has length 10, so Substring(4,
                    // 5) leaves "a.png".
                    if (AlignStr.StartsWith("url(") && AlignStr.EndsWith(")"))
                    {
                        AlignStr = AlignStr.Substring(4, OutLen - 4 - 1);
                    }

                    OutLen = AlignStr.Length;

                    if (AlignStr.StartsWith("./"))
                    {
                        AlignStr = AlignStr.Substring(2);

                    }
                }

                // A decode or image-format failure is swallowed and leaves iPict at 0. The tag
                // then falls through to the ALT text handling.
                if (pData != null)
                {
                    System.Drawing.Image img = null;
                    try
                    {
                        MemoryStream ms = new MemoryStream(pData);
                        img = System.Drawing.Image.FromStream(ms);
                    }
                    catch (Exception) { }

                    if (img != null)
                        iPict = tern.TerPictFromImage(img, align, true, null);
                }
                else
                {
                    /* Tell Tern this is a link, if it is */
                    if ((iPict = InsertHtmlPict(AlignStr, align)) != 0)
                        tern.TerPictLinkName(iPict, false, ref AlignStr);
                }

                if (iPict != 0)
                {
                    if (True(group.style & 64))
                        tern.TerSetFontStyle(iPict, 64, true); // picture must stay together

                    // A type-2 tag keeps the declared width and height before the percentage
                    // conversion below, for HtsSetPicture to reapply later. A negative height
                    // alone does not create one.
                    if (iWidth != 0 || iHeight > 0)
                    {
                        if ((tag = SaveTag(2, iPict, "")) >= 0)
                        {
                            GV.TagTbl[tag].int1 = iWidth;
                            GV.TagTbl[tag].int2 = iHeight;
                        }
                    }

                    if (ExtractHtmlAttrib(html.CtrlArgs, "USEMAP", out AlignStr))
                        SaveTag(4, iPict, AlignStr);


                    // The flags always include 128, and 16384 is added inside a link anchor or for
                    // ISMAP. The anchor id is 0 by default and 1 for ISMAP. An image input field
                    // overrides both with 2 + CurField, so field 3 gives 5.
                    usFlags = 128;

                    if (group.InLinkAnchor)
                        usFlags |= 16384;

                    if (group.InAnchor)
                        html.AnchorTextFound = true;

                    int AnchorId = 0;

                    if (ismap)
                    {
                        AnchorId = 1;
                        usFlags |= 16384;
                    }


                    if (html.CurField >= 0 && GV.InField[html.CurField].type == 8)
                        AnchorId = 2 + html.CurField;

                    tern.TerSetPictInfo(iPict, usFlags, align, AnchorId);

                    // Negative sizes become percentages, and -1 marks that dimension for
                    // TerSetPictSize.
                    if (iWidth < 0)
                    {
                        PctWid = -iWidth;
                        iWidth = -1;
                    }
                    if (iHeight < 0)
                    {
                        PctHt = -iHeight;
                        iHeight = -1;
                    }

                    if (iWidth > 0 || iHeight > 0)
                    {
                        tern.TerSetPictSize(iPict, iWidth, iHeight);
                    }
                    // For a percentage-height picture in a table with a fixed row height, the
                    // picture is shrunk to the row height when editor font parameter 4 for it
                    // exceeds that height.
                    if (PctHt > 0 && html.InTable)
                    {
                        hc.ClsHtmlTable table = GetTablePtr(html);

                        if (table.RowHeight > 0 && tern.TerGetFontParam(iPict, 4) > table.RowHeight)
                        {
                            iHeight = TwipsToScrX(table.RowHeight);
                            tern.TerSetPictSize(iPict, iWidth, iHeight);
                        }
                    }

                    if (PctWid > 0 || PctHt > 0)
                    {
                        tern.TerSetPictPctSize(iPict, PctWid, PctHt, html.InTable, false);
                    }

                    if (frame != 0)
                        tern.TerSetPictFrame(iPict, frame, false);

                    if (map > 0)
                        tern.TerSetPictMapId(iPict, map);

                    // Inside an open field, the picture takes that field's font and code.
                    if (html.FieldId > 0)
                        tern.TerGetFieldFont(iPict, html.FieldId, html.FieldCode);

                    // The placeholder ties the picture into the text flow, in the current cell and
                    // paragraph.
                    AlignStr = new String('\u0018', 1);
                    tern.TerAppendTextEx2(AlignStr, iPict, -1, n, group.ParaFID, group.InsertBefCell, group.InsertBefFrame, false);

                    if (ExtractHtmlAttrib(html.CtrlArgs, "ALT", out AlignStr))
                        tern.TerPictAltInfo(iPict, false, ref AlignStr);

                    // Listeners are notified of the new picture id only after it is fully
                    // configured and placed.
                    GV.FirePictId(iPict);


                    return true;
                }
            }

                // The ALT text is reached when there was no SRC or no picture was created. Pending
                // text is sent first so the ALT text keeps its position in the flow.
                if (ExtractHtmlAttrib(html.CtrlArgs, "ALT", out AlignStr))
                {
                    bool bconverted = false;
                    string string2 = "";
                    string src = "", src2="";
                    SendHtmlText(html);

                    // Convert to unicode if UTF-8 specified
                    if (html.IsUTF8)
                         bconverted = ConvertUTF8(html, AlignStr, out string2);

                    // With no field already open, the ALT text is wrapped as field 20, with the
                    // SRC value (converted from UTF-8 when applicable) as its code. The field is
                    // sent and cleared again below.
                    if (html.FieldId == 0 && ExtractHtmlAttrib(html.CtrlArgs, "SRC", out src))
                    {
                        bool convertsrc = false;
                        html.FieldId = 20;
                        if (html.IsUTF8)
                           convertsrc = ConvertUTF8(html, src, out src2);
                        if (convertsrc)
                            html.FieldCode = src2;
                        else
                            html.FieldCode = src;
                    }

                    if (bconverted)
                    {
                        // OutBufLen is kept equal to the appended length, so OutBuf and its count
                        // stay in step.
                        html.OutBuf = html.OutBuf + string2;
                        html.OutBufLen += string2.Length;
                    }
                    else
                    {
                        html.OutBuf = html.OutBuf + AlignStr;
                        html.OutBufLen += AlignStr.Length;
                    }

                    // The wrapped text is sent while field 20 is active, then the field is reset
                    // so following text is not included in it.
                    if (html.FieldId == 20)
                    {
                        SendHtmlText(html);
                        html.FieldId = 0;
                        html.FieldCode = "";
                    }
                }

            return true;
        }
    }
}
