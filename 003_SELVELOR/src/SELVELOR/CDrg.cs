/*
 * Turns requests that arrive as a numeric message and a size into calls on the editing control
 * held in parent, and keeps a change snapshot for an outside text consumer. For most messages
 * TerApi opens a named file mapping keyed by the control's window handle, reads a fixed header
 * struct from its start, calls the matching control method, writes results and any text back into
 * the same block, then unmaps it. Text travels as one byte per character right after the header,
 * at the offset the header's size field gives. The Tdn methods compare the control's live cursor,
 * selection, scroll and modified state with copies kept in its Tdn fields: TerTdnGetChanges
 * reports what moved as absolute positions and refreshes those copies, while TerTdnMakeChanges
 * applies an incoming delete, insert and selection. Conversions between absolute positions and
 * row/column go through wrappers that keep bit 1 of TerFlags4 set during the call.
 */
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    /// <summary>
    /// The control given to the constructor goes to the COp base; every method below acts on the
    /// control held in parent, and TerTdnActivate rejects any other control.
    /// </summary>
    class CDrg:COp
    {
        #region Struct
        /// <summary>
        /// Header for message 3024. size is the header length and also the offset of the text,
        /// TextLen is the count of one-byte characters after it, and ReturnVal carries the result
        /// back. Fields are laid out in declaration order and each bool marshals as a 4-byte value,
        /// which gives the 16 bytes the //4 notes add up to.
        /// </summary>
        internal struct StrInsertTerText
        {
            internal int size; //4
            internal int TextLen;  //4
            internal bool repaint; //4
            internal bool ReturnVal; //4
        };
        /// <summary>
        /// Header for API_TerInsertText. It matches StrInsertTerText except for FontId and ParaId,
        /// which are passed on to TerInsertText, giving 24 bytes in all.
        /// </summary>
        internal struct StrTerInsertText
        {
            internal int size; //4
            internal int TextLen;  //4
            internal int FontId;   //4
            internal int ParaId;   //4
            internal bool repaint; //4
            internal bool ReturnVal; //4
        };
        /// <summary>
        /// Header for message 3046: LineNo and ParamType go in, and ReturnVal comes out.
        /// </summary>
        internal struct StrTerGetLineParam
        {
            internal int size; //4
            internal int LineNo;  //4
            internal int ParamType;   //4
            internal int ReturnVal;  //4
        };
        /// <summary>
        /// Header for API_TerGetParam: ParamType goes in, and ReturnVal comes out.
        /// </summary>
        internal struct StrTerGetParam
        {
            internal int size; //4
            internal int ParamType;  //4
            internal int ReturnVal;   //4
        };
        /// <summary>
        /// Header for API_TerPixToTextPos: x and y go in, line comes out, and col is both read and
        /// written. It has no success field.
        /// </summary>
        internal struct StrTerPixToTextPos
        {
            internal int size; //4
            internal int RelativeTo; //4
            internal int x;  //4
            internal int y;   //4
            internal int line;   //4
            internal int col; //4
        };
        /// <summary>
        /// Header for API_TerTextPosToPix, the reverse mapping: line and col go in, x, y and a
        /// success flag come out.
        /// </summary>
        internal struct StrTerTextPosToPix
        {
            internal int size; //4
            internal int RelativeTo; //4
            internal int x;  //4
            internal int y;   //4
            internal int line;   //4
            internal int col; //4
            internal bool ReturnVal; //4
        }
        /// <summary>
        /// Header for API_TerAbsToRowCol: abs goes in, row and col come out.
        /// </summary>
        internal struct StrTerAbsToRowCol
        {
            internal int size; //4
            internal int abs;  //4
            internal int row;   //4
            internal int col; //4
        };
        /// <summary>
        /// Header for API_TerRowColToAbs: row and col go in, abs comes out.
        /// </summary>
        internal struct StrTerRowColToAbs
        {
            internal int size; //4
            internal int abs;  //4
            internal int row;   //4
            internal int col; //4
        };
        /// <summary>
        /// Header for API_TerGetCurFont: line and col go in, FontId comes out.
        /// </summary>
        internal struct StrTerGetCurFont
        {
            internal int size; //4
            internal int FontId;  //4
            internal int line;   //4
            internal int col; //4
        };
        internal struct StrTerGetEffectiveFont
        {
            internal int size; //4
            internal int FontId;  //4
        };
        internal struct StrTerGetReadOnly
        {
            internal int size; //4
            internal bool ReturnVal; //4
        };
        /// <summary>
        /// Header for API_SetTerCursorPos: target line and column plus the repaint flag, with a
        /// success result.
        /// </summary>
        internal struct StrSetTerCursorPos
        {
            internal int size; //4
            internal int line;  //4
            internal int col;   //4
            internal bool repaint; //4
            internal bool ReturnVal; //4
        };
        /// <summary>
        /// Header for API_SelectTerText: start and end line and column plus repaint.
        /// </summary>
        internal struct StrSelectTerText
        {
            internal int size; //4
            internal int FirstLine;  //4
            internal int FirstCol;   //4
            internal int LastLine; //4
            internal int LastCol; //4
            internal bool repaint; //4
            internal bool ReturnVal; //4
        };
        /// <summary>
        /// The deselect and delete headers carry only the repaint flag and the result.
        /// </summary>
        internal struct StrDeselectTerText
        {
            internal int size; //4
            internal bool repaint; //4
            internal bool ReturnVal; //4
        };
        internal struct StrTerDeleteBlock
        {
            internal int size; //4
            internal bool repaint; //4
            internal bool ReturnVal; //4
        };
        internal struct StrTerGetCaretPos
        {
            internal int size; //4
            internal int ReturnVal;  //4
        };
        /// <summary>
        /// Header for API_TerSearchReplace. After the header come SearchLen bytes of search text,
        /// then ReplaceLen bytes of replacement, then the output area. BufLen is the output
        /// capacity on entry and the needed or written length on return, and EndPos is updated in
        /// place.
        /// </summary>
        internal struct StrTerSearchReplace
        {
            internal int size; //4
            internal int SearchLen;  //4
            internal int ReplaceLen;   //4
            internal int flags; //4
            internal int StartPos; //4
            internal int EndPos; //4
            internal int BufLen; //4
            internal int ReturnVal; //4
        };
        /// <summary>
        /// Header for API_GetFontInfo: FontId goes in. TypeFaceLen is the name buffer capacity on
        /// entry and the needed length on return, and the name is written right after the header.
        /// </summary>
        internal struct StrGetFontInfo
        {
            internal int size; //4
            internal int FontId;  //4
            internal int TypeFaceLen;   //4
            internal int PointSize; //4
            internal int styles; //4
            internal bool ReturnVal; //4
        };
        /// <summary>
        /// Header for API_GetTerLine; the line comes back as two bytes per character after the
        /// header.
        /// </summary>
        internal struct StrGetTerLine
        {
            internal int size; //4
            internal int LineNo;  //4
            internal int ReturnVal;   //4
        };
        /// <summary>
        /// Header for API_TerGetLine; the line comes back as three bytes per character after the
        /// header, laid out as shown in that branch.
        /// </summary>
        internal struct StrTerGetLine
        {
            internal int size; //4
            internal int LineNo;  //4
            internal int ReturnVal;   //4
        };
        /// <summary>
        /// Header for API_TerLocateStyleChar: style, present and forward go in, while line and col
        /// are read as the start and written as the found position.
        /// </summary>
        internal struct StrTerLocateStyleChar
        {
            internal int size; //4
            internal int style;  //4
            internal bool present;  //4
            internal int line;   //4
            internal int col;   //4
            internal bool forward;  //4
            internal bool ReturnVal;   //4
        };
        #endregion
        /// <summary>
        /// When true, the Tdn methods write trace lines through OurPrintf; the constructor starts
        /// it as false.
        /// </summary>
        internal bool debug;

        //-------------------------------------------------------
        internal CDrg(PDFTextControl Tern):base(Tern)
        {
            this.debug = false;
        }
        //-------------------------------------------------------
        internal System.IntPtr CreateMemMap(int MemSize, out System.IntPtr hMem)
        {
            // Opens an existing mapping whose name is "Tern" followed by the control's window
            // handle as text, so the sender must have created the mapping under that name
            // beforehand. The handle is requested with full access and as inheritable. Every
            // caller later passes both the out handle and the returned view to DelMemMap.
            hMem = Win32.OpenFileMappingW(Win32.FILE_MAP_ALL_ACCESS, true,
                "Tern" + this.parent.hTerWnd);

            // Maps MemSize bytes from offset zero. MemSize is the lParm of the message, and every
            // bounds check in TerApi is made against this same figure.
            return Win32.MapViewOfFile(hMem, Win32.FILE_MAP_ALL_ACCESS, 0, 0, MemSize);
        }
        //-------------------------------------------------------
        internal bool DelMemMap(System.IntPtr hMem, System.IntPtr pMem)
        {
            // Releases the view before closing the mapping handle. The results of both calls are
            // not inspected, and the method reports true whatever happens.
            Win32.UnmapViewOfFile(pMem);
            Win32.CloseHandle(hMem);
            return true;
        }
        //-------------------------------------------------------
        private static bool FitsInMap(long offset, long len, int MemSize)
        {
            // Takes long arguments so callers can add a header size and text lengths without int
            // overflow. Example: offset 16 and len 10 pass in a 26-byte map (16 + 10 = 26) but
            // fail in a 25-byte one; a negative length read from a header fails at once.
            return offset >= 0 && len >= 0 && offset + len <= MemSize;
        }
        //-------------------------------------------------------
        internal void DrgAbsToRowCol(int abs, out int row, out int col)
        {
            // Records whether bit 1 of TerFlags4 was set, as tested by True, and sets it for the
            // AbsToRowCol call. Afterwards the bit is cleared only if it was clear before, so the
            // caller's flag state is left as found.
            bool flag = True(this.parent.TerFlags4 & 1);
            this.parent.TerFlags4 |= 1;
            AbsToRowCol(abs, out row, out col);
            if (flag == false)
            {
                ResetTerFlag4(1);
            }
        }
        //-------------------------------------------------------
        internal int DrgRowColToAbs(int row, int col)
        {
            bool flag;
            int abs;

            // Same save, set and restore of bit 1 around RowColToAbs as in DrgAbsToRowCol.
            flag = True(this.parent.TerFlags4 & 1);
            this.parent.TerFlags4 |= 1;
            abs = RowColToAbs(row, col);
            if (flag == false)
            {
                ResetTerFlag4(1);
            }
            return abs;
        }
        //-------------------------------------------------------
        internal string PtrToStrA(IntPtr pText, int TextLen)
        {
            int i;
            char[] charArray;
            byte[] ByteArray;

            // Copies exactly TextLen bytes and does not look for a terminator, so embedded zero
            // bytes become characters. Callers check the range with FitsInMap first, and a TextLen
            // of 0 gives an empty string.
            ByteArray = new byte[TextLen];
            Marshal.Copy(pText, ByteArray, 0, TextLen);
            charArray = new char[TextLen];
            for (i = 0; i < TextLen; i++)
            {
                // Each byte is widened to the char with the same numeric value, so 0x41 becomes
                // 'A' and bytes above 127 map to U+0080 through U+00FF rather than through a code
                // page.
                charArray[i] = (char)ByteArray[i];
            }
            return new string(charArray, 0, TextLen);
        }
        //-------------------------------------------------------
        internal bool TerApi(int msg , int wParm , int lParm)
        {
            IntPtr hMem;
            int size;
            IntPtr pMem;
            IntPtr pText;
            string s;
            StrTerInsertText ti;
            StrInsertTerText InsTerText;
            StrTerPixToTextPos PixToTextPos;
            StrTerTextPosToPix TextPosToPix;
            StrTerAbsToRowCol AbsToRowCol;
            StrTerRowColToAbs RowColToAbs;
            StrTerGetCurFont GetCurFont;
            StrTerGetEffectiveFont GetEffFont;
            StrTerGetReadOnly GetReadOnly;
            StrSetTerCursorPos SetCursorPos;
            StrSelectTerText SelectText;
            StrDeselectTerText DeselectText;
            StrTerDeleteBlock DeleteBlock;
            StrTerGetCaretPos GetCaretPos;
            StrTerSearchReplace SearchReplace;
            StrGetFontInfo GetFontInfo;
            StrGetTerLine GetTerLine;
            StrTerGetLine GetTerLine2;
            StrTerGetParam GetParam;
            StrTerLocateStyleChar LocStyleChar;
            StrTerGetLineParam GetLineParam;
            int BufLen;
            bool BufsGood;
            bool ret;
            int[] charArray;
            int i;
            int len;
            int j;
            byte b;

            // msg selects the operation. Except for API_TerCommand, lParm is the size of the
            // shared block. The method returns true for every message, so results reach the sender
            // only through the fields written back into the block.
            if (msg == API_TerInsertText)
            {
                hMem = System.IntPtr.Zero;
                // Each branch below repeats the same map, read, call, write back and unmap
                // sequence. The header must be written back before DelMemMap unmaps the view.
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                ti = (StrTerInsertText)Marshal.PtrToStructure(
                    pMem, typeof(StrTerInsertText));
                // The text must lie wholly inside the map, as TextLen bytes starting at offset
                // size; otherwise the insert is skipped and ReturnVal reports false.
                if (FitsInMap(ti.size, ti.TextLen, size))
                {
                    // The text starts right after the header, whose length the sender stores in
                    // size.
                    pText = pMem + ti.size;
                    s = PtrToStrA(pText, ti.TextLen);
                    ti.ReturnVal = this.parent.TerInsertText(s, ti.FontId,
                        ti.ParaId, ti.repaint);
                }
                else
                {
                    ti.ReturnVal = false;
                }
                // Writing the struct back is how ReturnVal reaches the sender; bool fields go back
                // as 4-byte values.
                Marshal.StructureToPtr(ti, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == 3024)
            {
                // Message 3024 uses the shorter StrInsertTerText header, which has no font or
                // paragraph id, and calls InsertTerText after the same range check as above.
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                InsTerText = (StrInsertTerText)Marshal.PtrToStructure(
                    pMem, typeof(StrInsertTerText));
                if (FitsInMap(InsTerText.size, InsTerText.TextLen, size))
                {
                    pText = pMem + InsTerText.size;
                    s = PtrToStrA(pText, InsTerText.TextLen);
                    InsTerText.ReturnVal = this.parent.InsertTerText(s,
                        InsTerText.repaint);
                }
                else
                {
                    InsTerText.ReturnVal = false;
                }
                Marshal.StructureToPtr(InsTerText, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerCommand)
            {
                // This branch uses no shared block: lParm itself is passed as the command value.
                this.parent.TerCommand(lParm);
            }
            else if (msg == API_TerPixToTextPos)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                PixToTextPos = (StrTerPixToTextPos)Marshal.PtrToStructure(
                    pMem, typeof(StrTerPixToTextPos));
                // x and y come from the header. line is overwritten, while col is passed by ref,
                // so the value the sender placed there is the starting value TerPixToTextPos sees.
                this.parent.TerPixToTextPos(
                    PixToTextPos.RelativeTo,
                    PixToTextPos.x, PixToTextPos.y,
                    out PixToTextPos.line, ref PixToTextPos.col);
                Marshal.StructureToPtr(PixToTextPos, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerTextPosToPix)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                TextPosToPix = (StrTerTextPosToPix)Marshal.PtrToStructure(
                    pMem, typeof(StrTerTextPosToPix));
                TextPosToPix.ReturnVal =
                    this.parent.TerTextPosToPix(TextPosToPix.RelativeTo,
                        TextPosToPix.line, TextPosToPix.col,
                        out TextPosToPix.x, out TextPosToPix.y);
                Marshal.StructureToPtr(TextPosToPix, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerAbsToRowCol)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                AbsToRowCol = (StrTerAbsToRowCol)Marshal.PtrToStructure(
                    pMem, typeof(StrTerAbsToRowCol));
                // Converts through the control's own TerAbsToRowCol rather than the DrgAbsToRowCol
                // wrapper, so bit 1 of TerFlags4 is not forced here; the same holds for the
                // RowColToAbs branch.
                this.parent.TerAbsToRowCol(AbsToRowCol.abs,
                    out AbsToRowCol.row, out AbsToRowCol.col);
                Marshal.StructureToPtr(AbsToRowCol, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerRowColToAbs)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                RowColToAbs = (StrTerRowColToAbs)Marshal.PtrToStructure(
                    pMem, typeof(StrTerRowColToAbs));
                RowColToAbs.abs = this.parent.TerRowColToAbs(
                    RowColToAbs.row,
                    RowColToAbs.col);
                Marshal.StructureToPtr(RowColToAbs, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerGetCurFont)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                GetCurFont = (StrTerGetCurFont)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetCurFont));
                // The font id at the given line and column replaces the FontId field in the block.
                GetCurFont.FontId = this.parent.TerGetCurFont(GetCurFont.line,
                    GetCurFont.col);
                Marshal.StructureToPtr(GetCurFont, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerGetEffectiveFont)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                GetEffFont = (StrTerGetEffectiveFont)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetEffectiveFont));
                GetEffFont.FontId = this.parent.TerGetEffectiveFont();
                Marshal.StructureToPtr(GetEffFont, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerGetReadOnly)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                GetReadOnly = (StrTerGetReadOnly)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetReadOnly));
                GetReadOnly.ReturnVal = this.parent.TerGetReadOnly();
                Marshal.StructureToPtr(GetReadOnly, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_SetTerCursorPos)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                SetCursorPos = (StrSetTerCursorPos)Marshal.PtrToStructure(
                    pMem, typeof(StrSetTerCursorPos));
                // The sender's repaint flag is passed on unchanged; the same holds for the
                // selection, deselection and delete branches that follow.
                SetCursorPos.ReturnVal = this.parent.SetTerCursorPos(
                    SetCursorPos.line,
                    SetCursorPos.col,
                    SetCursorPos.repaint);
                Marshal.StructureToPtr(SetCursorPos, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_SelectTerText)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                SelectText = (StrSelectTerText)Marshal.PtrToStructure(
                    pMem, typeof(StrSelectTerText));
                SelectText.ReturnVal = this.parent.SelectTerText(
                    SelectText.FirstLine, SelectText.FirstCol,
                    SelectText.LastLine, SelectText.LastCol,
                    SelectText.repaint);
                Marshal.StructureToPtr(SelectText, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_DeselectTerText)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                DeselectText = (StrDeselectTerText)Marshal.PtrToStructure(
                    pMem, typeof(StrDeselectTerText));
                DeselectText.ReturnVal = this.parent.DeselectTerText(
                    DeselectText.repaint);
                Marshal.StructureToPtr(DeselectText, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerDeleteBlock)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                DeleteBlock = (StrTerDeleteBlock)Marshal.PtrToStructure(
                    pMem, typeof(StrTerDeleteBlock));
                DeleteBlock.ReturnVal = this.parent.TerDeleteBlock(
                    DeleteBlock.repaint);
                Marshal.StructureToPtr(DeleteBlock, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerGetCaretPos)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                GetCaretPos = (StrTerGetCaretPos)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetCaretPos));
                // The caret value is written into the int ReturnVal field; this header has no
                // inputs besides size.
                GetCaretPos.ReturnVal = this.parent.TerGetCaretPos();
                Marshal.StructureToPtr(GetCaretPos, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerSearchReplace)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                BufsGood = false;
                string search = "";
                string replace2 = "";
                pMem = this.CreateMemMap(size, out hMem);
                SearchReplace = (StrTerSearchReplace)Marshal.PtrToStructure(
                    pMem, typeof(StrTerSearchReplace));
                // Layout after the header is SearchLen bytes of search text, then ReplaceLen bytes
                // of replacement, then the output area. TextInMap stays true when a length is not
                // positive, and in that case the string stays empty.
                bool TextInMap = true;
                if (SearchReplace.SearchLen > 0)
                {
                    TextInMap = FitsInMap(SearchReplace.size,
                        SearchReplace.SearchLen, size);
                    if (TextInMap)
                    {
                        pText = pMem + SearchReplace.size;
                        search = PtrToStrA(pText, SearchReplace.SearchLen);
                    }
                }
                // The replacement is read only if the search text fit, and it starts at offset
                // size + SearchLen. Example: size 32, SearchLen 3 and ReplaceLen 4 need a map of
                // at least 39 bytes.
                if (SearchReplace.ReplaceLen > 0 && TextInMap)
                {
                    TextInMap = FitsInMap(
                        (long)SearchReplace.size + SearchReplace.SearchLen,
                        SearchReplace.ReplaceLen, size);
                    if (TextInMap)
                    {
                        pText = pMem + SearchReplace.size + SearchReplace.SearchLen;
                        replace2 = PtrToStrA(pText, SearchReplace.ReplaceLen);
                    }
                }
                BufLen = 0;
                // When either string fell outside the map, the short-circuit skips
                // TerSearchReplace and ret is false. search is passed by ref, so the control can
                // hand text back through it, and EndPos is updated in place.
                ret = TextInMap && this.parent.TerSearchReplace(
                    ref search, replace2,
                    SearchReplace.flags, SearchReplace.StartPos,
                    ref SearchReplace.EndPos, out BufLen);
                SearchReplace.ReturnVal = ret ? 1 : 0;
                // Flag bit 8 asks for text to be returned in the output area after the two input
                // strings.
                if (True(SearchReplace.flags & 8))
                {
                    if (BufLen > 0)
                    {
                        // A positive BufLen from the control is replaced by the length of the
                        // string now held in search.
                        BufLen = search.Length;
                    }
                    this.OurPrintf(new object[] { search });
                    // Adds one byte for the terminating zero. Example: search "abc" gives BufLen
                    // 3, which becomes 4.
                    BufLen++;
                    // The output must fit both in the sender's stated BufLen capacity and inside
                    // the map, after the two input strings.
                    BufsGood = BufLen <= SearchReplace.BufLen &&
                        FitsInMap((long)SearchReplace.size +
                            SearchReplace.SearchLen + SearchReplace.ReplaceLen,
                            BufLen, size);
                    // The needed size is reported back even when it does not fit, so the sender
                    // can learn how much room to give. On this failure path the reported size
                    // still includes the terminator.
                    SearchReplace.BufLen = BufLen;
                    if (ret == true && BufsGood != false)
                    {
                        if (SearchReplace.ReturnVal > 0)
                        {
                            j = 0;
                            pText = pMem + SearchReplace.size +
                                SearchReplace.SearchLen + SearchReplace.ReplaceLen;
                            // Writes BufLen bytes: the first BufLen - 1 characters of search, each
                            // cut to a byte, and then a zero. With "abc" this writes 'a', 'b',
                            // 'c', 0. When the control reported no text, BufLen is 1 and only the
                            // zero is written.
                            for (i = 0; i < SearchReplace.BufLen; i++)
                            {
                                b = 0;
                                if ((i + 1) < SearchReplace.BufLen)
                                {
                                    b = (byte)search[i];
                                }
                                Marshal.WriteByte(pText + j, b);
                                j++;
                            }
                        }
                        // On success the reported length excludes the terminator, so "abc" reports
                        // 3.
                        SearchReplace.BufLen -= 1;
                    }
                    else
                    {
                        // ReturnVal is forced to 0 when the search failed or the output did not
                        // fit, even if the control itself succeeded.
                        SearchReplace.ReturnVal = 0;
                    }
                }
                Marshal.StructureToPtr(SearchReplace, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_GetFontInfo)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                BufsGood = false;
                string typeface = "";
                pMem = this.CreateMemMap(size, out hMem);
                GetFontInfo = (StrGetFontInfo)Marshal.PtrToStructure(
                    pMem, typeof(StrGetFontInfo));
                // typeface comes back as a string, while PointSize and styles are written straight
                // into the header fields.
                ret = this.parent.GetFontInfo(
                    GetFontInfo.FontId, out typeface,
                    out GetFontInfo.PointSize, out GetFontInfo.styles);
                GetFontInfo.ReturnVal = ret;
                // TypeFaceLen must cover the name length plus terminator.
                // Example: "Arial" needs 6 bytes and passes when TypeFaceLen is at least 6.
                BufsGood = (typeface.Length + 1) <= GetFontInfo.TypeFaceLen &&
                    FitsInMap(GetFontInfo.size, typeface.Length + 1, size);
                // TypeFaceLen is overwritten with the needed size, terminator included, whether or
                // not the copy happens, so the sender learns how much room to give.
                GetFontInfo.TypeFaceLen = typeface.Length + 1;
                if (ret == true && BufsGood != false)
                {
                    j = 0;
                    pText = pMem + GetFontInfo.size;
                    len = typeface.Length;
                    // The name goes right after the header as one byte per character, each char
                    // cut to its low byte, and a zero is written after the loop.
                    for (i = 0; i < len; i++)
                    {
                        b = (byte)typeface[i];
                        Marshal.WriteByte(pText + j, b);
                        j++;
                    }
                    
                    Marshal.WriteByte(pText + j, (byte)0);
                }
                else
                {
                    // A name that does not fit turns a successful lookup into false.
                    GetFontInfo.ReturnVal = false;
                }
                Marshal.StructureToPtr(GetFontInfo, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_GetTerLine)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                BufsGood = false;
                pMem = this.CreateMemMap(size, out hMem);
                GetTerLine = (StrGetTerLine)Marshal.PtrToStructure(
                    pMem, typeof(StrGetTerLine));
                // LineNo is checked against TotalLines before text is indexed, so an out-of-range
                // line leaves BufsGood false and ReturnVal at -1.
                if (GetTerLine.LineNo >= 0 &&
                    GetTerLine.LineNo < this.parent.TotalLines)
                {
                    // This message returns two bytes per character: len text bytes, then len bytes
                    // from the second array. Example: a line with len 5 needs size + 10 bytes in
                    // the map. The 2L keeps the product in long arithmetic.
                    BufsGood = FitsInMap(GetTerLine.size,
                        2L * this.parent.text[GetTerLine.LineNo].len, size);
                }
                if (BufsGood != false)
                {
                    len = this.parent.text[GetTerLine.LineNo].len;
                    j = 0;
                    GetTerLine.ReturnVal = this.parent.TerGetLine(
                       GetTerLine.LineNo, out s, out charArray);
                    // Any count from TerGetLine that differs from the stored line length is
                    // treated as failure, and nothing is copied.
                    if (GetTerLine.ReturnVal != 
                        this.parent.text[GetTerLine.LineNo].len)
                    {
                        GetTerLine.ReturnVal = -1;
                    }
                    // An empty line, with len 0 and ReturnVal 0, writes nothing and reports 0.
                    if (GetTerLine.ReturnVal > 0)
                    {
                        pText = pMem + GetTerLine.size;
                        for (i = 0; i < len; i++)
                        {
                            b = (byte)s[i];
                            Marshal.WriteByte(pText + j, b);
                            j++;
                        }
                        // Second run: each int from charArray is cut to a single byte and written
                        // after the text bytes.
                        for (i = 0; i < len; i++)
                        {
                            b = (byte)charArray[i];
                            Marshal.WriteByte(pText + j, b);
                            j++;
                        }
                    }
                }
                else
                {
                    GetTerLine.ReturnVal = -1;
                }
                Marshal.StructureToPtr(GetTerLine, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerGetLine)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                BufsGood = false;
                pMem = this.CreateMemMap(size, out hMem);
                GetTerLine2 = (StrTerGetLine)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetLine));
                if (GetTerLine2.LineNo >= 0 &&
                    GetTerLine2.LineNo < this.parent.TotalLines)
                {
                    // This variant needs three bytes per character: len text bytes followed by len
                    // 16-bit values. Example: len 5 needs size + 15 bytes.
                    BufsGood = FitsInMap(GetTerLine2.size,
                        3L * this.parent.text[GetTerLine2.LineNo].len, size);
                }
                if (BufsGood != false)
                {
                    len = this.parent.text[GetTerLine2.LineNo].len;
                    j = 0;
                    GetTerLine2.ReturnVal = this.parent.TerGetLine(
                            GetTerLine2.LineNo, out s, out charArray);
                    if (GetTerLine2.ReturnVal != 
                        this.parent.text[GetTerLine2.LineNo].len)
                    {
                        GetTerLine2.ReturnVal = -1;
                    }
                    if (GetTerLine2.ReturnVal > 0)
                    {
                        pText = pMem + GetTerLine2.size;
                        for (i = 0; i < len; i++)
                        {
                            b = (byte)s[i];
                            Marshal.WriteByte(pText + j, b);
                            j++;
                        }
                        for (i = 0; i < len; i++)
                        {
                            // Each int is cast to Int16 and written as two bytes, so j advances
                            // twice per value. The values follow the text bytes with no padding,
                            // starting at offset size + len.
                            Int16 wb = (Int16)charArray[i];
                            Marshal.WriteInt16(pText + j, wb);
                            j++;
                            j++;
                        }
                    }
                }
                else
                {
                    GetTerLine2.ReturnVal = -1;
                }
                Marshal.StructureToPtr(GetTerLine2, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerGetParam)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                GetParam = (StrTerGetParam)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetParam));
                // The parameter selector is passed straight through; what it selects is up to
                // TerGetParam.
                GetParam.ReturnVal = this.parent.TerGetParam(
                    GetParam.ParamType);
                Marshal.StructureToPtr(GetParam, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == API_TerLocateStyleChar)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                LocStyleChar = (StrTerLocateStyleChar)Marshal.PtrToStructure(
                    pMem, typeof(StrTerLocateStyleChar));
                // line and col are passed by ref: they hold the search start on entry and the
                // found position on return, and both are written back along with the success flag.
                LocStyleChar.ReturnVal =
                    this.parent.TerLocateStyleChar(LocStyleChar.style,
                        LocStyleChar.present, ref LocStyleChar.line,
                        ref LocStyleChar.col, LocStyleChar.forward);
                Marshal.StructureToPtr(LocStyleChar, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            else if (msg == 3046)
            {
                hMem = System.IntPtr.Zero;
                size = lParm;
                pMem = System.IntPtr.Zero;
                pMem = this.CreateMemMap(size, out hMem);
                GetLineParam = (StrTerGetLineParam)Marshal.PtrToStructure(
                    pMem, typeof(StrTerGetLineParam));
                // Message 3046 returns the TerGetLineParam result for the given line and parameter
                // type in the int ReturnVal.
                GetLineParam.ReturnVal = this.parent.TerGetLineParam(
                    GetLineParam.LineNo, GetLineParam.ParamType);
                Marshal.StructureToPtr(GetLineParam, pMem, true);
                this.DelMemMap(hMem, pMem);
            }
            // Reached for every message; whether the operation succeeded is visible only in the
            // block.
            return true;
        }
        //-------------------------------------------------------
        public bool TerTdnActivate(PDFTextControl tern1)
        {
            // Only the control this object was built on can be activated.
            if (this.parent != tern1)
            {
                return false;
            }
            // Resets the snapshot to sentinel values: -1, empty text and highlight type 0. The
            // next TerTdnGetChanges then reports changes unless the live values happen to equal
            // these, and it sends the whole buffer if modified differs from -1.
            this.parent.TdnModified = -1;
            this.parent.TdnText = "";
            this.parent.TdnHilightType = 0;
            this.parent.TdnCurLine = -1;
            this.parent.TdnBegLine = -1;
            this.parent.TdnWinOrgY = -1;
            return true;
        }
        //-------------------------------------------------------
        public void TerTdnDoCorrection()
        {
            // Does nothing beyond a debug trace; the same holds for TerTdnEnter,
            // TerTdnHotKeyHappened, TerTdnLeave, TerTdnLocationChanged and TerTdnMove.
            if (this.debug)
            {
                this.OurPrintf(new object[] { "DoCorrection" });
            }
        }
        //-------------------------------------------------------
        public void TerTdnEnter()
        {
            if (this.debug)
            {
                this.OurPrintf(new object[] { "Enter" });
            }
        }
        //-------------------------------------------------------
        public void TerTdnGetChanges(out bool HaveChanges, out int start,
            out int NumChars, out string text, out int SelStart,
            out int SelNumChars, out int VisibleStart, out int VisibleNumChars)
        {
            int row;
            int col;
            int save;

            // SaveFormat is saved here because it is switched to 0 while the buffer text is read
            // and must be restored afterwards.
            save = this.parent.TerArg.SaveFormat;
            if (this.debug)
            {
                this.OurPrintf(new object[] { "GetChanges: start" });
            }

            //first locate any changes:
            HaveChanges = false;
            // Every out value stays zero or empty unless a change is found.
            VisibleNumChars = VisibleStart = SelNumChars = SelStart = NumChars = start = 0;
            text = "";
            // A change is any difference between the snapshot and the live modified counter,
            // cursor line, cursor column, BeginLine, TerWinOrgY or highlight type.
            HaveChanges = this.parent.TdnModified != this.parent.TerArg.modified ||
                this.parent.TdnCurLine != this.parent.CurLine ||
                this.parent.TdnCurCol != this.parent.CurCol ||
                this.parent.TdnBegLine != this.parent.BeginLine ||
                this.parent.TdnWinOrgY != this.parent.TerWinOrgY ||
                this.parent.TdnHilightType != this.parent.HilightType;
            // When the highlight type is unchanged and a highlight is active, its four corner
            // positions are compared too; with no highlight they are ignored.
            if (HaveChanges == false && this.parent.HilightType != 0)
            {
                if (this.parent.HilightBegRow != this.parent.TdnHilightBegRow)
                {
                    HaveChanges = true;
                }
                if (this.parent.HilightBegCol != this.parent.TdnHilightBegCol)
                {
                    HaveChanges = true;
                }
                if (this.parent.HilightEndRow != this.parent.TdnHilightEndRow)
                {
                    HaveChanges = true;
                }
                if (this.parent.HilightEndCol != this.parent.TdnHilightEndCol)
                {
                    HaveChanges = true;
                }
            }
            if (HaveChanges)
            {
                if (this.debug)
                {
                    this.OurPrintf(new object[] { "GetChanges: new changes" });
                }

                /*
                //the tricky section is to determine the new text,
                //selection, and visible text boundaries
                //
                //the new text is easy...It will be an empty string if nothing
                //has changed, otherwise it'll be the whole text in
                //the buffer
                */
                if (this.parent.TdnModified == this.parent.TerArg.modified)
                {
                    // Only the cursor, selection or view moved, so no text is sent.
                    start = 0;
                    NumChars = 0;
                    text = "";
                }
                else
                {
                    this.parent.TdnModified = this.parent.TerArg.modified;
                    // SaveFormat 0 is in force only while GetTerBuffer runs and is put back right
                    // after.
                    this.parent.TerArg.SaveFormat = 0;
                    start = 0;
                    // NumChars is the length of the text sent last time, so the consumer replaces
                    // that many characters from position 0 with the new full text. Example:
                    // previous text of 120 characters and a current buffer of 125 give start 0,
                    // NumChars 120 and text of length 125.
                    NumChars = this.parent.TdnText.Length;
                    this.parent.TdnText = text = this.parent.GetTerBuffer();
                    this.parent.TerArg.SaveFormat = save;
                    // Puts modified back to the value captured before the buffer was fetched,
                    // keeping the live counter equal to the snapshot.
                    this.parent.TerArg.modified = this.parent.TdnModified;
                    HaveChanges = true;
                }

                //the selection boundaries are expressed in absolute text
                //positions. if nothing is selected, both are 0
                if (this.parent.HilightType != 0)
                {
                    // Both ends go through DrgRowColToAbs, and SelNumChars is end minus start.
                    // Example: a highlight from absolute 2 to 5 gives SelStart 2 and SelNumChars
                    // 3.
                    SelStart = this.DrgRowColToAbs(this.parent.HilightBegRow,
                        this.parent.HilightBegCol);
                    SelNumChars = this.DrgRowColToAbs(this.parent.HilightEndRow,
                        this.parent.HilightEndCol) - SelStart;
                }
                else
                {
                    // With no highlight, the caret position is reported with zero length.
                    SelStart = this.DrgRowColToAbs(this.parent.CurLine,
                        this.parent.CurCol);
                    SelNumChars = 0;
                }
                // The snapshot is refreshed so the next call reports only newer changes;
                // TdnModified was refreshed above only when the text changed.
                this.parent.TdnHilightType = this.parent.HilightType;
                this.parent.TdnHilightBegRow = this.parent.HilightBegRow;
                this.parent.TdnHilightBegCol = this.parent.HilightBegCol;
                this.parent.TdnHilightEndRow = this.parent.HilightEndRow;
                this.parent.TdnHilightEndCol = this.parent.HilightEndCol;
                this.parent.TdnCurLine = this.parent.CurLine;
                this.parent.TdnCurCol = this.parent.CurCol;

                // the visible text (along with the selected text) is loaded
                // fully each time, so the visible boundaries are expressed in
                // absolute terms, but always spaning the entire buffer
                row = this.parent.CurLine;
                col = this.parent.CurCol;
                // Converts pixel (0,0) with RelativeTo 2 into a row and column. row is an out
                // value, and col starts from CurCol.
                this.parent.TerPixToTextPos(2, 0, 0, out row, ref col);
                VisibleStart = this.DrgRowColToAbs(row, col);
                // The visible range runs from that position to the end of the last line, taken at
                // its len column, so it always reaches the end of the buffer.
                VisibleNumChars = this.DrgRowColToAbs(this.parent.TotalLines - 1,
                    this.parent.text[parent.TotalLines - 1].len) - VisibleStart;
                // The scroll origin and BeginLine complete the snapshot.
                this.parent.TdnWinOrgY = this.parent.TerWinOrgY;
                this.parent.TdnBegLine = this.parent.BeginLine;
            }
        }
        //-------------------------------------------------------
        public void TerTdnHotKeyHappened()
        {
            if (this.debug)
            {
                this.OurPrintf(new object[] { "HotKeyHappened" });
            }
        }
        //-------------------------------------------------------
        public void TerTdnLeave()
        {
            if (this.debug)
            {
                this.OurPrintf(new object[] { "Leave" });
            }
        }
        //-------------------------------------------------------
        public void TerTdnLocationChanged()
        {
            if (this.debug)
            {
                this.OurPrintf(new object[] { "LocationChanged" });
            }
        }
        //-------------------------------------------------------
        public void TerTdnMakeChanges(ref int start, ref int NumChars,
            string text, ref int SelStart, ref int SelNumChars)
        {
            int row;
            int col;
            int row2;
            int col2;
            bool repaint;

            //corrections made by the webbrowser to the buffer
            //(could appear as changes made by the user to the
            //field when the htmledit is finally freed and the
            //form is submitted)

            int NewUndoRef = this.parent.UndoRef;
            // The trace branches on text being null so that its length is read only when it
            // exists.
            if (this.debug)
            {
                if (text == null)
                {
                    this.OurPrintf(new object[] { "MakeChanges: start",
                        start, "NumChars: ", NumChars, "Sel start: ",
                        SelStart, "sel num chars: ", SelNumChars });
                }
                else
                {
                    this.OurPrintf(new object[] { "MakeChanges: start",
                        start, "NumChars: ", NumChars, "text len: ",
                        text.Length, "Sel start: ", SelStart, "sel num chars: ",
                        SelNumChars });
                }
            }

            // the tricky part is to put back a selection that the user would have
            // perceived as being perfectly valid -- since the form is
            // submitted, the end-user never realized they had made any changes,
            // whatsoever, to the IE buffer
            this.DrgAbsToRowCol(start, out row, out col);
            // start is converted to a row and column first, and that position serves as both the
            // deletion start and the insertion point. A deletion covers NumChars characters from
            // start.
            if (NumChars > 0)
            {
                this.DrgAbsToRowCol(start + NumChars, out row2, out col2);
                // The modified counter before the delete tells the code below whether a deletion
                // took place.
                int saveModified = this.parent.TerArg.modified;
                // The range is selected without repaint so that TerDeleteBlock can remove it as a
                // block.
                this.parent.SelectTerText(row, col, row2, col2, false);
                // UndoRef is reset to the value read on entry before each edit, here and again
                // before the insert.
                this.parent.UndoRef = NewUndoRef;
                // The delete runs only when FireDoDNS returns true for this request.
                if (this.parent.FireDoDNS(this.parent, 1, 0, "") != false)
                {
                    this.parent.TerDeleteBlock(true);
                }
                // An unchanged modified counter means nothing was deleted, so the temporary
                // selection is dropped.
                if (saveModified == this.parent.TerArg.modified)
                {
                    this.parent.DeselectTerText(false);
                }
                else
                {
                    // When the deletion starts before the requested selection, the selection start
                    // is shifted back by NumChars. Example: start 10, NumChars 4 and SelStart 20
                    // give 16.
                    if (start < SelStart)
                    {
                        SelStart -= NumChars;
                    }
                }
            }
            // Insertion happens at start's row and column; a null or empty text skips it.
            if (text != null && (text.Length > 0))
            {
                // The cursor is moved only when it is not already there, and without repaint.
                if (row != this.parent.CurLine || col != this.parent.CurCol)
                {
                    this.parent.SetTerCursorPos(row, col, false);
                }
                // The insert repaints only when no cursor placement or selection follows, that is
                // when SelStart is negative and SelNumChars is 0.
                repaint = (SelStart < 0 && SelNumChars == 0);
                this.parent.UndoRef = NewUndoRef;
                // As with the delete, FireDoDNS decides whether the insert goes ahead.
                if (this.parent.FireDoDNS(this.parent, 2, 0, text) != false)
                {
                    this.parent.InsertTerText(text, repaint);
                }
                
            }
            // A zero-length selection request clears any existing highlight, repainting only when
            // no cursor move follows.
            if (SelNumChars == 0 && this.parent.HilightType != 0)
            {
                repaint = (SelStart < 0);
                this.parent.DeselectTerText(repaint);
            }
            // A negative SelStart leaves the cursor and selection as the edits left them.
            if (SelStart >= 0)
            {
                // The cursor move repaints only when no selection is drawn after it.
                repaint = (SelNumChars == 0);
                this.DrgAbsToRowCol(SelStart, out row, out col);
                this.parent.SetTerCursorPos(row, col, repaint);
                // A positive length selects from SelStart to SelStart + SelNumChars with repaint.
                if (SelNumChars > 0)
                {
                    this.DrgAbsToRowCol(SelStart + SelNumChars, out row2, out col2);
                    this.parent.SelectTerText(row, col, row2, col2, true);
                }
            }
        }
        //-------------------------------------------------------
        public void TerTdnMove()
        {
            // Debug trace only.
            if (this.debug)
            {
                this.OurPrintf(new object[] { "Move" });
            }
        }
        //-------------------------------------------------------
    }
}
