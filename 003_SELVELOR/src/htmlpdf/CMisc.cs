using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using System.IO;
using System.Runtime.InteropServices;


// Miscellaneous

namespace htmlpdf {
    #region ClsUtil_Misc
    //
    // Miscellaneous
    //

    class CMisc : COp {
        #region class

        internal CMisc(PDFSubMain Htn) : base(Htn) {
        }

        private static readonly object CacheLock = new object();
        #endregion

        #region CallDialogBox
        //-----------------------------------------------------------------------------
        //  This function simplifies the call to dialog box.  The dialog is shown,    
        //  disposed and the focus is returned to the editor.                          
        //                                                                             
        //  Arguments:  dlg  --  Dialog to show                                        
        //  Return Values:  TRUE on OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        internal bool CallDialogBox(Form dlg) {
            // The dialog is always disposed, even on Cancel, so it cannot be shown again after
            // this call.
            bool status = DialogResult.OK == dlg.ShowDialog(); dlg.Dispose();
            tern.Focus();
            return status;
        }
        #endregion

        #region CenterDlgBox
        //-----------------------------------------------------------------------------
        //  Centers the dialog over the editor window.                                 
        //  1. Get the screen position of the editor window.  This is the size and     
        //     place to center the dialog over                                         
        //  2. Offset the dialog to place it centered over the editor window           
        //                                                                             

        internal bool CenterDlgBox(Form dlg) {
            //1. Get the window rectangle of hWndParent.  This is the size and placed to 
            //   center dialog over                                                      
            Point pt = tern.PointToScreen(new Point(0, 0));
            // This centres over the editor control, not the whole form. For example, an editor at
            // screen x 100 that is 600 wide, with a dialog 200 wide, gives x = 100 + 200 = 300. A
            // dialog larger than the editor gets a position left of or above the editor.
            int x = pt.X + (tern.Width - dlg.Width) / 2;
            int y = pt.Y + (tern.Height - dlg.Height) / 2;

            dlg.Left = x;
            dlg.Top = y;

            return true;
        }
        #endregion

        #region CheckDlgValue
        //-----------------------------------------------------------------------------
        //  Validate the given value using BeginRange and EndRange.                    
        //  <<NOTE:  Form must be the owner of the TextBox                             
        //                                                                             
        //  Arguments:  form       --  Form owning the text box                       
        //              Type        -  I for int, F for floating point                 
        //              TextBox    --  Text box holding the value                     
        //              BeginRange -  Begin range of the value                        
        //              EndRange   --  End range of the value                         
        //                                                                             
        //  Return Values:  TRUE if value within range, FALSE otherwise                
        //-----------------------------------------------------------------------------

        internal bool CheckDlgValue(Form form, char type, TextBox tb,
           float BeginRange, float EndRange) {

            float val = 0;
            bool bError = false;
            if (type == 'I') {
                // 'I' uses ToInt, which accepts a trailing "%", "px" or "pt" and rounds a decimal
                // such as "2.6" to 3. Any other type letter is parsed as a floating point number
                // in the current culture.
                val = ToInt(tb.Text, out bError);
            }
            else {
                try {
                    val = (float)Convert.ToDouble(tb.Text);
                }
                catch (Exception) { bError = true; }
            }

            // Both bounds are inclusive.
            if (!bError && val >= BeginRange && val <= EndRange)
                return true;

            MessageBox.Show("Invalid value or value out of range",
                "", MessageBoxButtons.OK);
            // Focus goes back to the bad box so the user can correct it right away.
            tb.Focus();
            return false;
        }
        #endregion

        #region ChooseFont
        //-----------------------------------------------------------------------------
        //  Create the ChooseFont dialog                                               
        //                                                                             
        //  Arguments:  typeface  -   Name of the current typeface                     
        //              PointSize  -   Current pointsize.                              
        //              style  -   Current style flag                                  
        //              color  -   Current color                                       
        //                                                                             
        //  Return Values:  TRUE if successful, FALSE if cancelled                     
        //-----------------------------------------------------------------------------

        internal bool ChooseFont(ref string typeface, ref int PointSize, ref int style,
            ref Color color) {

            FontDialog dlg = new FontDialog();

            FontStyle fs = FontStyle.Regular;

            // This is the editor's style bit layout: 1 underline, 2 bold, 4 italic, 8 strikeout.
            // The same bits are rebuilt below after the dialog closes.
            if (True(style & 2)) fs |= FontStyle.Bold;
            if (True(style & 4)) fs |= FontStyle.Italic;
            if (True(style & 1)) fs |= FontStyle.Underline;
            if (True(style & 8)) fs |= FontStyle.Strikeout;

            Font font = new Font(typeface, PointSize, fs);
            dlg.Font = font;
            dlg.Color = color;
            dlg.FontMustExist = true;
            dlg.ShowColor = true;

            if (dlg.ShowDialog() == DialogResult.Cancel) return false;

            font = dlg.Font;

            // The point size is cut to a whole number, so for example 10.5 becomes 10.
            PointSize = (int)font.SizeInPoints;
            style = 0;
            if (font.Bold) style |= 2;
            if (font.Italic) style |= 4;
            if (font.Underline) style |= 1;
            if (font.Strikeout) style |= 8;
            typeface = font.Name;
            color = dlg.Color;
            // Bits not covered by these four flags are dropped from style. On Cancel every ref
            // argument stays unchanged.
            font.Dispose();

            return true;
        }
        #endregion

        #region DlgEditColor
        //-----------------------------------------------------------------------------
        //  Create the ChooseColor dialog                                              
        //                                                                             
        //  Arguments:  InColor   -   Current color of user                            
        //              FullOpen  -   Allows user to specify a color not in the default
        //                            custom color table                               
        //                                                                             
        //  Return Values:  OutColor if successful,  InColor if failed or IDCANCEL    
        //-----------------------------------------------------------------------------

        internal Color DlgEditColor(Control parent, Color InColor, bool FullOpen) {

            ColorDialog dlg = new ColorDialog();

            int[] custom_colors = new int[16];
            // DlgCancel stays true unless the user presses OK, so callers can tell Cancel apart
            // from picking the same colour.
            e.DlgCancel = true;

            //  Create the suggested list of 16 grayscale colors

            float grayval = 255.0f / 16.0f;
            int grayscale;
            for (int i = 0; i < 16; i++) {
                // This builds 16 grays, from 15 up to 255 in steps of about 15.9. Each Win32
                // custom colour is 0x00BBGGRR, and equal channels make gray.
                grayscale = (byte)((i + 1.0f) * grayval);
                custom_colors[i] = (grayscale << 16) + (grayscale << 8) + grayscale;
            }

            //  Create the dialog

            dlg.Color = InColor;
            // The auto colour cannot be shown in the dialog, so white is offered in its place.
            if (dlg.Color == hc.CLR_AUTO)
                dlg.Color = hc.CLR_WHITE;

            dlg.CustomColors = custom_colors;
            dlg.AllowFullOpen = FullOpen;

            bool status = DialogResult.OK == dlg.ShowDialog();

            parent.Focus();


            if (status) {
                e.DlgCancel = false;
                return dlg.Color;
            }
            else return InColor;
        }
        #endregion

        #region FloatToStr
        //-----------------------------------------------------------------------------
        //  Convert a numeric string to convert only two decimal places                
        //-----------------------------------------------------------------------------

        internal String FloatToStr(float nbr) {
            return FloatToStr(nbr, 2);
        }

        internal String FloatToStr(float nbr, int dec) {
            string s;
            string txt = "";

            // The sign is handled apart from the digits. If nothing is printed after it (a value
            // that rounds to zero), the "-" is removed below so zero never shows a sign.
            if (nbr < 0) { txt += "-"; nbr = -nbr; }

            int nb = (int)nbr;

            if (dec > 0) {
                nbr -= nb;       // Take only fractional part
                int mult = 1;
                for (int i = 0; i < dec; i++) mult *= 10; // Takes next two digits
                float tmp = nbr * mult;
                int nb2 = (int)tmp;
                nbr = tmp - nb2;
                // The decimal part is rounded half up. When that carries into the whole part, as
                // with 1.999 at two places giving 2, the decimal digits are reset.
                if (nbr >= 0.5) nb2++;
                if (nb2 >= mult) { nb++; nb2 = 0; }
                // A zero whole part prints nothing, so 0.5 gives ".50". Zero decimals are left
                // off, so 3.0 gives "3".
                if (nb > 0) {
                    s = nb.ToString(); txt += s;
                }
                if (nb2 > 0) {
                    txt += ".";
                    s = nb2.ToString();

                    int len = s.Length;
                    // Leading zeros are added back, so 1.05 gives "1.05" and not "1.5". Trailing
                    // zeros are kept: 2.5 gives "2.50".
                    if (len < dec)
                        s = new string('0', (dec - len)) + s;

                    txt += s;
                }
            }
            else if (nb > 0) { s = nb.ToString(); txt += s; }

            if (txt == "-") txt = "";
            // Only an empty result becomes "0", so zero and tiny values print as "0".
            if (txt == "") txt = "0";
            return txt;
        }
        #endregion

        #region FrameModified
        //-----------------------------------------------------------------------------
        //  Determine whether any TeRegExx fields within the specified frame have been 
        //  modified... return TRUE if so  
        //-----------------------------------------------------------------------------

        internal bool FrameModified(hc.ClsFrame FrameSet) {
            for (int i = 0; i < FrameSet.TotalFrames; i++) {
                hc.ClsFrame f = FrameSet.child[i];
                if (f.IsFrameSet) {     // recurse if it's a nested frameset
                    // Nested frame sets are walked depth first, and the first modified frame ends
                    // the search.
                    if (FrameModified(f))
                        return true;
                }
                else {
                    SELVELOR.tc.StrTerField field;
                    // A frame whose fields cannot be read counts as unmodified.
                    if (f.htn.tern.GetTerFields(out field) && field.modified)
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region FrameSetReadOnly
        //-----------------------------------------------------------------------------
        //   Set TeRegExx ReadOnly flag all windows within the specified frame set
        //-----------------------------------------------------------------------------

        public bool FrameSetReadOnly(hc.ClsFrame FrameSet, bool ReadOnly) {
            for (int i = 0; i < FrameSet.TotalFrames; i++) {
                hc.ClsFrame f = FrameSet.child[i];
                if (f.IsFrameSet) {     // recurse if it's a nested frameset
                    // The nested set is handed to its own window's FrameSetReadOnly, not handled
                    // by direct recursion here. This method only returns true when such a nested
                    // call does, and a true result stops the walk early.
                    if (f.htn.FrameSetReadOnly(f, ReadOnly))
                        return true;
                }
                else
                    f.htn.tern.TerSetReadOnly(ReadOnly);
            }
            return false;
        }
        #endregion

        #region GetFileLength
        //-----------------------------------------------------------------------------
        //  Get the size of a specified file    
        //-----------------------------------------------------------------------------

        internal int GetFileLength(String FlName) {
            StreamReader fl;
            try {
                fl = new StreamReader(FlName);
            }
            catch (Exception) { return -1; }
            // The length is taken by seeking to the end and returned as an int. A missing or
            // unreadable file gives -1.
            long filesize = fl.BaseStream.Seek(0, SeekOrigin.End);
            fl.Close();
            int FileSize = (int)filesize;
            return FileSize;
        }
        #endregion

        #region GetFlagHdr
        /// <summary>
        /// Paragraph flag layout used by the Get/SetFlag methods, 3 bits each: list level in bits
        /// 0-2, list type in bits 3-5, header in bits 6-8, misc in bits 9-11. Each field holds
        /// 0..7.
        /// </summary>
        internal int GetFlagHdr(int flag) {
            int offset = 6, bitcount = 3;
            return GetParaFlag(flag, offset, bitcount);
        }
        #endregion

        #region GetFlagListLevel
        internal int GetFlagListLevel(int flag) {
            int offset = 0, bitcount = 3;
            return GetParaFlag(flag, offset, bitcount);
        }
        #endregion

        #region GetFlagListType
        internal int GetFlagListType(int flag) {
            int offset = 3, bitcount = 3;
            return GetParaFlag(flag, offset, bitcount);
        }
        #endregion

        #region GetFlagMisc
        internal int GetFlagMisc(int flag) {
            int offset = 9, bitcount = 3;
            return GetParaFlag(flag, offset, bitcount);
        }
        #endregion

        #region GetFramePtr
        internal hc.ClsFrame GetFramePtr(PDFSubMain htn) {
            // The frame set hangs off the window that is the frame parent. A window without child
            // frames has no frame entry, so null is returned.
            if (e.FrmParentHtn == htn)
                return e.frame;
            else if (e.frame.TotalFrames == 0)
                return null;
            else return GetFramePtrII(e.frame, htn);
        }

        internal hc.ClsFrame GetFramePtrII(hc.ClsFrame FrameSet, PDFSubMain htn) {
            if (FrameSet.TotalFrames > 0) {
                for (int i = 0; i < FrameSet.TotalFrames; i++) {
                    hc.ClsFrame f = FrameSet.child[i];
                    if (!f.IsFrameSet) {
                        if (f.htn == htn) return f;
                    }
                    else {
                        hc.ClsFrame nf = GetFramePtrII(f, htn);
                        if (nf != null)
                            return nf;
                    }
                }
            }
            return null;
        }
        #endregion

        #region GetParaFlag
        /// <summary>
        /// A mask of BitCount one-bits is shifted to the offset. For example, offset 3 and count 3
        /// give mask 0x38, and flag 0x2A gives (0x28 &gt;&gt; 3) = 5.
        /// </summary>
        internal int GetParaFlag(int flag, int BitOffset, int BitCount) {
            int mask = 1;
            for (int i = 1; i < BitCount; i++)
                mask = mask * 2 + 1;

            mask <<= BitOffset;
            int val = flag & mask;
            return val >> BitOffset;
        }
        #endregion

        #region GetTopWindowPointer
        //-----------------------------------------------------------------------------
        //  Find the top window pointer. Basically, if only single window is used, the 
        //  top window pointer and the window pointer will be the same.  If frame is  
        //  used, the top window pointer is different from the window pointer.  The   
        //  window pointer is the current active window and top window pointer is the 
        //  main window                                                                
        //-----------------------------------------------------------------------------

        internal PDFSubMain GetTopWindowPointer() {
            // A window with no top pointer set is treated as its own top.
            if (e == e.TopHtn || e.TopHtn == null)
                return e;
            return e.TopHtn;
        }
        #endregion

        #region GetWindowPointer
        //-----------------------------------------------------------------------------
        //  Function determines if the Target Window is different than the Current      
        //  Window.  I CurWindow is told, Target window is returned.                    
        //  Retrieve the target window                                                  
        //                                                                              
        //  Arguments:  CheckTarget  -    Whether to get the target browser            
        //                                                                              
        //  Return Values:  Target window pointer or the current window pointer         
        //-----------------------------------------------------------------------------

        internal PDFSubMain GetWindowPointer(bool CheckTarget) {
            // When there is no top window, or CheckTarget is false, the current window is always
            // returned.
            PDFSubMain CurPtr = e, NewHtn1 = null, NewHtn2 = null;
            if (e.TopHtn != null)
                if (CheckTarget) {
                    String target;
                    hc.ClsFrame OurFrame;
                    if (e == e.TopHtn) {
                        // IgnoreActiveWnd on the top window turns off both target and
                        // active-window redirection.
                        if (e.IgnoreActiveWnd)
                            return e;
                        target = e.TargetFrame;
                        OurFrame = e.frame;
                        NewHtn2 = e.ActiveHtn;
                    }
                    else {
                        PDFSubMain p = e.TopHtn;
                        if (p.IgnoreActiveWnd)
                            return CurPtr;
                        target = p.TargetFrame;
                        OurFrame = p.frame;
                        NewHtn2 = p.ActiveHtn;
                    }
                    // Target names are compared ignoring case. If a named target cannot be found,
                    // the code falls back to the active window. That fallback is used only when
                    // this is the top window and the active window is a different one.
                    if (target.Length > 0) {
                        if (String.Compare(target, "_top", true) == 0)
                            NewHtn1 = e.TopHtn;
                        else if (String.Compare(target, "_parent", true) == 0)
                            NewHtn1 = e.FrmParentHtn;
                        else if (String.Compare(target, "_self", true) == 0)
                            NewHtn1 = e;
                        else {
                            // Locate the window and display the specified target
                            NewHtn1 = LocateFrameWin(e.TopHtn, OurFrame, target);
                        }
                        if (NewHtn1 != null)
                            return NewHtn1;
                    }
                    if (e == e.TopHtn && NewHtn2 != null && NewHtn2 != e.TopHtn)
                        return NewHtn2;
                }
            return e;
        }
        #endregion

        #region HexStrToDec
        //-----------------------------------------------------------------------------
        //  Convert hexadecimal string to decimal                                      
        //                                                                             
        //  Arguments:  str  -  string to convert                                      
        //              len  -  length of the hexadecimal string arg 1                 
        //                                                                             
        //  Return Values:  integer conversion of the string                           
        //-----------------------------------------------------------------------------

        internal int HexStrToDec(String str, int len) {
            // Exactly len characters are read from the right, so len must not exceed the string
            // length. Characters other than 0-9 or A-F add nothing, but they still move the place
            // value: "G1" gives 1, and "1G" gives 16.
            int num = 0;
            int factor = 1, k;
            str = str.ToUpper();
            for (int i = len - 1; i >= 0; i--) {
                k = str[i];
                if (k >= '0' && k <= '9')
                    num += factor * (k - '0');
                if (k >= 'A' && k <= 'F')
                    num += factor * (k - 'A' + 10);
                factor *= 16;
            }

            return num;
        }
        #endregion

        #region HtsGetActiveWnd
        //-----------------------------------------------------------------------------
        //  This method gets the active browser window pointer                        
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  Pointer to the currently active viewer                     
        //-----------------------------------------------------------------------------

        public PDFSubMain HtsGetActiveWnd() {
            return GetTopWindowPointer().ActiveHtn;
        }
        #endregion

        #region HtsGetActiveWnd2
        //-----------------------------------------------------------------------------
        //  This method gets the browser window pointer of a frame by frame name       
        //                                                                             
        //  Arguments:  name  -  name of the target frame w/i set                      
        //                                                                             
        //  Return Values:  If success  -  pointer contating the frame of name in arg1 
        //-----------------------------------------------------------------------------

        public PDFSubMain HtsGetActiveWnd2(String name) {
            return LocateFrameWin(e, e.frame, name);
        }
        #endregion

        #region HtsGetCurPath
        //-----------------------------------------------------------------------------
        //  Gets the directory of the current viewer window      
        //                                                      
        //  Arguments:  path   -  place to receive the path      
        //                                                      
        //  Return values:  TRUE if succeeded  FALSE otherwise  
        //-----------------------------------------------------------------------------

        public bool HtsGetCurPath(out String path) {
            path = e.FileName;
            // The trailing slash or colon is not included. "c:\\a\\b.htm" gives "c:\\a", and a
            // bare file name gives an empty path.
            int i = path.Length - 1;
            for (; i >= 0; i--)
                if (IsSlash(path[i]) || path[i] == ':') break;
            if (i >= 0)
                path = path.Substring(0, i);
            else
                path = "";

            return true;
        }
        #endregion

        #region HtsGetFileName
        //-----------------------------------------------------------------------------
        //  Returns the name of the file displayed in the active display window        
        //-----------------------------------------------------------------------------

        public String HtsGetFileName() {
            return e.FileName;
        }
        #endregion

        #region HtsGetFLameName
        //-----------------------------------------------------------------------------
        //  Returns Frame Name for the Native Window   
        //-----------------------------------------------------------------------------

        public bool HtsGetFrameName(out String name) {
            name = e.FrameName;

            // Assure parent frame set is updated

            hc.ClsFrame f = GetFramePtr(e);
            // This assignment only happens when the name is already equal, so it does not change
            // the frame entry.
            if (f != null && f.name == name)
                f.name = name;

            return true;
        }
        #endregion

        #region HtsGetTagData
        //-----------------------------------------------------------------------------
        //  Retrieves a tag based on type id  
        //                                   
        //  Arguments:  type  -  type    
        //              id    -  id      
        //              start -  start    
        //              int1  -  int1     
        //              int2  -  int2     
        //              str1  -  str1     
        //              str2  -  str2     
        //                                   
        //  Return Values:  Tag index or -1   
        //-----------------------------------------------------------------------------

        public int HtsGetTagData(int type, int id, int start, out int int1, out int int2,
            out String str1, out String str2) {
            int1 = int2 = 0;
            str1 = str2 = "";
            int tag = start;

            for (; tag < e.TotalTags; tag++) {
                // The search starts at start, so a caller can pass the last index + 1 to find the
                // next tag with the same type and id. The result is -1 when none is left.
                if (e.TagTbl[tag].type == type
                        && e.TagTbl[tag].id == id) break;
            }
            if (tag == e.TotalTags) return -1;
            int1 = e.TagTbl[tag].int1;
            int2 = e.TagTbl[tag].int2;
            if (True(e.TagTbl[tag].data1))
                str1 = e.TagTbl[tag].data1;
            else str1 = "";
            if (True(e.TagTbl[tag].data2))
                str2 = e.TagTbl[tag].data2;
            else str2 = "";
            return tag;
        }
        #endregion

        #region HtsGetTarget
        //-----------------------------------------------------------------------------
        //  This method gets target frame                                              
        //                                                                             
        //  Arguments:  target   -   To receive the current target frame               
        //                                                                             
        //  Return Values:  TRUE if OK.  FALSE otherwise                               
        //-----------------------------------------------------------------------------

        public bool HtsGetTarget(out String target) {
            PDFSubMain e = GetTopWindowPointer();
            target = e.TargetFrame;
            return true;
        }
        #endregion

        #region HtsGetUserTag
        //-----------------------------------------------------------------------------
        //  Retrieves a user defined tag                                               
        //                                                                             
        //  Arguments:  id    -  id number                                             
        //              str   -   pointer to where to stoer the data                   
        //                                                                             
        //  Return Values:  TRUE if successful.  FALS if failed                       
        //-----------------------------------------------------------------------------

        public bool HtsGetUserTag(int id, out String str) {
            int a;
            String a1;
            // Type 5 marks user tags, and HtsSetUserTag uses the same value. Only the first
            // matching tag is read.
            return HtsGetTagData(5, id, 0, out a, out a, out str, out a1) >= 0;
        }
        #endregion

        #region HtsGetUsfList
        //-----------------------------------------------------------------------------
        //  This method retrieves the USF list handle                       
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  USF list handle                                            
        //-----------------------------------------------------------------------------

        public int HtsGetUsfList() {
            return e.UsfList;
        }
        #endregion

        #region HtsInternetGet
        //-----------------------------------------------------------------------------
        //  This method downloads file pointed to by URL                               
        //                                                                             
        //  Arguments:  url    -   Absolute URL of the remote file                     
        //              OutFile -   File to save to                                    
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise.                               
        //-----------------------------------------------------------------------------

        public bool HtsInternetGet(String url, String OutFile, bool GetFromCache) {
            // The thread hash code goes into the temp file name, so threads downloading at the
            // same time never write the same temp file.
            int threadId = System.Threading.Thread.CurrentThread.GetHashCode();

            // No download is done when HtsFlags bit 16384 is set or when the editor reports
            // HFLAG_SET_CELL_SPACE.
            if (True(e.HtsFlags & 16384)) return false;
            if (True(tern.TerSetFlags7(true, 0) & HFLAG_SET_CELL_SPACE)) return false;

            // The whole lookup, download and copy run under one lock object that never changes,
            // so replacing the cache array in ReAlloc does not let callers in concurrently.
            lock (CacheLock) {
                int i;

                //  Search for within cache for a local cache file

                for (i = 0; i < hc.TotalCache; i++)
                    if (hc.cache[i].url != null && String.Compare(hc.cache[i].url, url, true) == 0) {
                        // An entry whose local file has vanished is cleared (url set to null) so
                        // it is never matched again. The search then goes on to the next entry.
                        if (File.Exists(hc.cache[i].name)) break;
                        hc.cache[i].url = null;
                    }

                //  Retrieve file

                if (i == hc.TotalCache || !GetFromCache) {

                    //  Download file

                    String DownLoadDir = e.DownloadDir;
                    if (DownLoadDir.Length == 0)
                        DownLoadDir = e.ProjectDir;

                    if (DownLoadDir.Length > 0 && !DownLoadDir.EndsWith(SlashStr(DownLoadDir)))
                        DownLoadDir += SlashStr(DownLoadDir);   // add trailing slash

                    // The temp name uses the cache index i. For a new entry i equals TotalCache,
                    // which is the slot recorded just below.
                    String temp_location = DownLoadDir + "HTS_" + threadId.ToString() +
                        "_" + i.ToString() + ".tmp";

                    if (!tern.TerInternetGet(url, temp_location)) return false;

                    //  Record file name in local cache

                    if (i == hc.TotalCache) {
                        // The cache grows 1000 entries at a time, so ReAlloc is seldom needed.
                        if (hc.TotalCache >= hc.MaxCache) {
                            hc.MaxCache = hc.TotalCache + 1000;
                            hc.cache = ReAlloc(hc.cache, hc.MaxCache);
                        }
                        hc.TotalCache++;
                        hc.cache[i].url = url;
                        hc.cache[i].name = temp_location;
                    }
                }

                //  Copy from the cache file to the temp file

                File.Copy(hc.cache[i].name, OutFile, true);
            }
            return true;
        }
        #endregion

        #region HtsInViewMode
        //-----------------------------------------------------------------------------
        //  See if the window is set for ReadOnly                                  
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  TRUE if Readonly FALSE if not                              
        //-----------------------------------------------------------------------------

        public bool HtsInViewMode() {
            return e.InViewMode;
        }
        #endregion

        #region HtsIsHttpFile
        //-----------------------------------------------------------------------------
        //  Check if the file is remote http file                                      
        //                                                                             
        //  Arguments:  path  -  file or url to check                                  
        //                                                                             
        //  Return Values:  TRUE if remote.  FALSE otherwise.                          
        //-----------------------------------------------------------------------------

        public bool HtsIsHttpFile(String path) {
            // The test is case sensitive, so "HTTP:" counts as not remote.
            return (path.StartsWith("http:") || path.StartsWith("https:"));
        }
        #endregion

        #region HtsIsLocalFile
        //-----------------------------------------------------------------------------
        //  Check if the file is local disk file                                       
        //                                                                             
        //  Note that we make no attempt to validate an actual drive letter.           
        //-----------------------------------------------------------------------------

        public bool HtsIsLocalFile(String path) {
            // Any second-character colon or any backslash counts as local, so a UNC path also
            // passes. The drive letter is not checked.
            if (path.Length >= 2 && path[1] == ':') return true;
            for (int length = path.Length, i = 0; i < length; i++)
                if (path[i] == '\\') return true;
            return false;
        }
        #endregion

        #region HtsModified
        //-----------------------------------------------------------------------------
        //  Routine returns TRUE if document has been modified since the last load or  
        //  save.  It checks for document changes, but not for formatting changes      
        //-----------------------------------------------------------------------------

        public bool HtsModified() {
            if (IsFrameTop(e))
                return FrameModified(e.frame);
            else {
                SELVELOR.tc.StrTerField field;
                return tern.GetTerFields(out field) && field.modified;
            }
        }
        #endregion

        #region HtsSetActiveWnd
        //-----------------------------------------------------------------------------
        //  This method sets the active browser window pointer  
        //                                                      
        //  Arguments:  NewHtn   -  Htn to make active          
        //                                                      
        //  Return values:  TRUE                                
        //-----------------------------------------------------------------------------

        public bool HtsSetActiveWnd(PDFSubMain NewHtn) {
            PDFSubMain e = GetTopWindowPointer();
            e.ActiveHtn = NewHtn;
            return true;
        }
        #endregion

        #region HtsSetBkColor
        //-----------------------------------------------------------------------------
        //  Set the background color of cells without background color (color above   
        //  default is ignored)                                                        
        //                                                                             
        //                                                                             
        //  Arguments:   color   -  Background color to use used globallyu             
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise.                               
        //-----------------------------------------------------------------------------

        public static bool HtsSetBkColor(Color color) {
            hc.DefBkColor = color;
            return true;
        }
        #endregion

        #region HtsSetDefaultTarget
        //-----------------------------------------------------------------------------
        //  This method sets the default target HTML frame on Html files where no      
        //  setting is specified                                                       
        //                                                                             
        //  Arguments:  target   -   New default HTML target                           
        //                                                                             
        //  Return Values:  TRUE is OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool HtsSetDefaultTarget(String target) {
            // True on a string is taken here as "has usable content"; anything else clears the
            // default target.
            if (True(target)) e.DefTarget = target;
            else e.DefTarget = "";
            return true;
        }
        #endregion

        #region HtsSetDocTitle
        //-----------------------------------------------------------------------------
        //  This method sets the document title window caption       
        //                                                           
        //  Arguments:  title   --  title string                     
        //                                                           
        //  Return Values:  TRUE if OK, FALSE otherwise              
        //-----------------------------------------------------------------------------

        public bool HtsSetDocTitle(String title) {
            PDFSubMain e = GetTopWindowPointer();
            if (title != null && title.Length > 0)
                e.DocTitle = title;
            else
                e.DocTitle = "";
            return true;
        }
        #endregion

        #region HtsSetDownloadDir
        //-----------------------------------------------------------------------------
        //  Specifies default directory to be used when downloading anchor links       
        //                                                                             
        //  Arguments:  path  --  target directory path                                
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool HtsSetDownloadDir(String path) {
            e.DownloadDir = path;
            int len = path.Length;
            // A path ending in a slash or drive colon is stored as given. Any other non-empty path
            // gets the slash style it already uses: "/" if it holds one, otherwise "\\".
            if (len > 0 && !IsSlash(path[len - 1]) && path[len - 1] != ':')
                e.DownloadDir += SlashStr(path);  // add trailing slash
            return true;
        }
        #endregion

        #region HtsSetFlags
        //-----------------------------------------------------------------------------
        //  This method sets the global behavior flags to suit the application's needs 
        //                                                                             
        //  Arguments:  set   -  True to turn flags on, false to turn off              
        //              flags  -  New flags to set                                     
        //                                                                             
        //  Return Values:  flags currently in effect                                  
        //-----------------------------------------------------------------------------

        public int HtsSetFlags(bool set, int flags) {
            if (set)
                e.HtsFlags |= flags;
            else
                e.HtsFlags = hc.ResetUintFlag(ref e.HtsFlags, flags);
            return e.HtsFlags;
        }

        public int HtsSetFlags2(bool set, int flags) {
            if (set)
                e.HtsFlags2 |= flags;
            else
                e.HtsFlags2 = hc.ResetUintFlag(ref e.HtsFlags2, flags);
            return e.HtsFlags2;
        }
        #endregion

        #region HtsSetFont
        //-----------------------------------------------------------------------------
        //  This method sets the new source font 0 through 9                           
        //                                                                             
        //  Arguments:  FontID     -  The font number to set                           
        //              typeface  -  text typeface or NULL to not change it            
        //              PointSize  -  point size > 0 or 0 to not change it             
        //              style  -  font style or -1 to not change it                    
        //                clr_TEXT   -  text color or CLR_AUTO to not change it        
        //                clr_BACK   -  text background color  or CLR_AUTO to not change
        //              repaint  -  TRUE to repaint                                    
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool HtsSetFont(int font, String typeface, int PointSize, int style,
            Color TextColor, Color TextBkColor, bool repaint) {

            SELVELOR.tc.StrTerField field;
            Rectangle rc = new Rectangle();

            if (font < 0 || font >= 20) return false;

            if (!tern.GetTerFields(out field)) return false;

            // The complement of the slot's old style is kept so each matching font can drop the
            // slot's previous style bits while keeping bits of its own before the new style is
            // added.
            int ntotal_font = field.TotalFonts, yPt = ~e.HtsFont[font].style;

            for (int i = 0; i < ntotal_font; i++) {
                Color LinkBkColor, LinkTextColor;
                int flag;

                // Fonts the editor cannot describe are skipped, and so are fonts with flag bit 128
                // set.
                if (!tern.TerGetTextColor(i, out LinkTextColor, out LinkBkColor) ||
                        !tern.TerGetPictInfo(i, out flag, out rc, out int zz, out int art) ||
                        True(flag & 128))
                    continue;

                // Only fonts created for this slot are touched: the plain number, the +20 link
                // form and the +40 anchor form (see RetrieveFont). This is why the slot index is
                // limited to below 20.
                if (art != font && art - 20 != font && art - 40 != font)
                    continue;

                int style1;
                Color clr_Text;
                // Plain and +40 fonts take the new style and text colour. Fonts in the 20..39 link
                // range keep their own style and link colour, so HtsSetLinkInfo settings are not
                // lost.
                if (art < 20 || art >= 40) {
                    style1 = flag & yPt;
                    style1 |= style;
                    clr_Text = TextColor;
                }
                else {
                    style1 = flag;
                    clr_Text = LinkTextColor;
                }
                int charset = tern.TerGetFontAux1Id(i);

                // Convert the relative size to a point size
                int tmp = SizeToPointSize(charset, PointSize, font);

                // Recreating a font in place can drop its field link, so the field id and code are
                // read first and put back after the recreate.
                int FontFieldId = tern.TerGetFontFieldId(i);
                tern.TerGetFontFieldCode(i, out String FontFieldCode);
                tern.TerCreateFont3(i, false, typeface, tmp, style1,
                    clr_Text, TextBkColor, 0, art, 1, 0, 0, e.DocWinCharSet);

                if (FontFieldId > 0) tern.TerSetFontField(i, FontFieldId, FontFieldCode);
            }

            //  Update the source font

            e.HtsFont[font].typeface = typeface; e.HtsFont[font].PointSize = PointSize;
            e.HtsFont[font].style = style; e.HtsFont[font].TextColor = TextColor;
            // InUse is cleared so the next RetrieveFont builds the base font again with these
            // values.
            e.HtsFont[font].TextBkColor = TextBkColor; e.HtsFont[font].InUse = false;

            if (repaint)
                tern.DeselectTerText(true);

            return true;
        }
        #endregion

        #region HtsSetFontDlg
        //-----------------------------------------------------------------------------
        //  This method displays the set source font dialog box, asking user to select 
        //  one of the 10 fonts                                                        
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool HtsSetFontDlg(int font) {
            // An index out of range opens a picker dialog, and the picked index is read from
            // DlgResult. -1 means the picker was cancelled, and the method still returns true.
            if (font < 0 || font >= 20) {
                CallDialogBox(new htsdlg_select_font_ele(e));
                font = e.DlgResult;
            }

            if (font != -1) {
                // ChooseFont writes straight into the slot. If its typeface, size or colour is
                // changed, HtsSetFont is then called with those values to rebuild every font from
                // this slot.
                if (!ChooseFont(ref e.HtsFont[font].typeface, ref e.HtsFont[font].PointSize,
                    ref e.HtsFont[font].style, ref e.HtsFont[font].TextColor))
                    return false;

                e.HtsSetFont(font, e.HtsFont[font].typeface, e.HtsFont[font].PointSize,
                    e.HtsFont[font].style, e.HtsFont[font].TextColor,
                    e.HtsFont[font].TextBkColor, true);
            }
            return true;
        }
        #endregion

        #region HtsSetFrameName
        //-----------------------------------------------------------------------------
        //  This method sets the current Frame NAme                                    
        //                                                                             
        //  Arguments:  name   -  Frame name                                           
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool HtsSetFrameName(String name) {
            if (name != null) e.FrameName = name; else e.FrameName = "";
            return true;
        }
        #endregion

        #region HtsSetLinkInfo
        //-----------------------------------------------------------------------------
        //  This method sets additional parameters for anchor link styles              
        //                                                                             
        //                                                                             
        //  <<NOTE: The additional parameters take effet for all anchor fonts, and     
        //          will apply on the next document load                               
        //                                                                             
        //  Arguments:  style  -  additional styles for Anchor links                  
        //              TextColor   -  Color for all links                             
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool HtsSetLinkInfo(int style, Color TextColor) {
            SELVELOR.tc.StrTerField field;
            Rectangle rc = new Rectangle();

            if (!tern.GetTerFields(out field)) return false;

            int ntotal_font = field.TotalFonts;

            for (int i = 0; i < ntotal_font; i++) {
                int size, art;
                // Only fonts numbered 20..39 (the link range set up by RetrieveFont) are rebuilt.
                // The new style always carries bit 16384, so RetrieveFont keeps such fonts in that
                // range.
                if (!tern.GetFontInfo(i, out string typeface, out size, out int style1) ||
                   !tern.TerGetTextColor(i, out Color TextColor1, out Color TextBkColor) ||
                    !tern.TerGetPictInfo(i, out int flag, out rc, out int zz, out art) ||
                    True(style1 & 128) || art < 20 || art >= 40)
                    continue;

                int FontFieldId = tern.TerGetFontFieldId(i);
                tern.TerGetFontFieldCode(i, out string FontFieldCode);
                tern.TerCreateFont3(i, false, typeface, size, style | 16384,
                    TextColor, TextBkColor, 0, art, 1, 0, 0, e.DocWinCharSet);

                if (FontFieldId > 0) tern.TerSetFontField(i, FontFieldId, FontFieldCode);
            }

            //  Update the source font

            e.LinkStyle = style;
            e.LinkColor = TextColor;

            // The fields are read again after the loop and written back, so the loop's font
            // changes are in place before the text is deselected and repainted.
            if (!tern.GetTerFields(out field)) return false;
            tern.SetTerFields(field); tern.DeselectTerText(true);

            return true;
        }
        #endregion

        #region HtsSetLinkInfoDlg
        //-----------------------------------------------------------------------------
        //  This method displays dialog so the user can specify the additional anchor  
        //  link behaviors.                                                            
        //                                                                             
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  TRUE if OK pressed, FALSE otherwisr                        
        //-----------------------------------------------------------------------------

        public bool HtsSetLinkInfoDlg() {
            // Cancelling the dialog returns true and changes nothing. On OK the result is
            // HtsSetLinkInfo's.
            return (!CallDialogBox(new htsdlg_select_link_attrib(e))
                || HtsSetLinkInfo(e.DlgInt1, e.DlgColor1));
        }
        #endregion

        #region HtsSetReadOnly
        //-----------------------------------------------------------------------------
        //  Dynamically toggles the current display window accessability              
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  TRUE  - if success. FALSE otherwise                        
        //-----------------------------------------------------------------------------

        public bool HtsSetReadOnly(bool ReadOnly) {
            e.InViewMode = ReadOnly;   // set HTN's flag, too

            if (IsFrameTop(e)) {
                FrameSetReadOnly(e.frame, ReadOnly);
                // At the top of a frame set the child frames get the requested mode, but the top
                // window itself is always set read-only.
                return tern.TerSetReadOnly(true);
            }
            else
                return tern.TerSetReadOnly(ReadOnly);
        }
        #endregion

        #region HtsSetTarget
        //-----------------------------------------------------------------------------
        //  This method set the default target to go to on HTML link jumps            
        //  Do not need to validate the target.  HtsLoadURL will do it -- too           
        //                                                                             
        //  Arguments:  target   -  target frame name or specific resource name        
        //                                                                             
        //  Return Values:  TRUE  if OK. FALSE otherwise                               
        //-----------------------------------------------------------------------------

        public bool HtsSetTarget(String target) {
            PDFSubMain e = GetTopWindowPointer();
            if (True(target)) e.TargetFrame = target; else e.TargetFrame = "";
            return true;
        }
        #endregion

        #region HtsSetUserTag
        //-----------------------------------------------------------------------------
        //  Saves a user defined tag, replacing an existing tag with the same id       
        //                                                                             
        //  Arguments:  str  --  String to save as data                                
        //              id   -   id of the tag                                         
        //                                                                             
        //  Return Values:  TRUE if successful, FALSE otherwise                        
        //-----------------------------------------------------------------------------

        public bool HtsSetUserTag(int id, String str) {
            int tag = 0;
            for (; tag < e.TotalTags; tag++)
                if (e.TagTbl[tag].type == 5 && e.TagTbl[tag].id == id) break;

            // Remove the old tag

            if (tag < e.TotalTags) ResetOneTag(tag);

            // A null or empty string only removes the old tag, so it works as a delete and returns
            // true.
            if (False(str) || str.Length == 0 || SaveTag(5, id, str) >= 0)
                return true; else return false;
        }
        #endregion

        #region IsFrameTop
        //-----------------------------------------------------------------------------
        //  See if the specified HTN window is the top of a frameset                   
        //-----------------------------------------------------------------------------

        internal bool IsFrameTop(PDFSubMain htn) {
            // Only a top window with at least one child frame counts. A plain single window is not
            // a frame top.
            return (htn == e.TopHtn && e.frame.TotalFrames > 0);
        }
        #endregion

        #region IsSameFile
        //-----------------------------------------------------------------------------
        //  Function checks if two files are the same file. This checks for URL and   
        //  local files.                                                               
        //                                                                             
        //  Arguments:  path1  -  first file path to check                             
        //              path2  -  second file path to check                            
        //                                                                             
        //  Return Values:  TRUE if same.  FALSE if not                                
        //-----------------------------------------------------------------------------

        internal bool IsSameFile(String path1, String path2) {

            SplitPath(path1, out string dir1, out string file1);
            SplitPath(path2, out string dir2, out string file2);
            // File names must match ignoring case. A missing directory on either side matches any
            // directory, so "a.htm" equals "c:\\x\\a.htm".
            if (String.Compare(file1, file2, true) != 0) return false;

            if (dir1.Length == 0 || dir2.Length == 0 || String.Compare(dir1, dir2, true) == 0)
                return true;

            return false;
        }
        #endregion

        #region IsSlash
        //-----------------------------------------------------------------------------
        //  Check if the char is forward or backward slash for PathCompare func        
        //-----------------------------------------------------------------------------

        internal bool IsSlash(char chr) {
            return (chr == '/' || chr == '\\');
        }
        #endregion

        #region LocateFrameWin
        //-----------------------------------------------------------------------------
        //  finds the window pointer in a frameset by frame name                       
        //                                                                             
        //  Arguments:  target  -  frame to target w/i set                             
        //              FrameSet  -  ptr to frame set to search                        
        //                                                                             
        //  Return Values:  htn window of the frame     or   NULL if not found         
        //-----------------------------------------------------------------------------

        internal PDFSubMain LocateFrameWin(PDFSubMain e, hc.ClsFrame FrameSet, String target) {
            // Names are matched ignoring case, and the first match in depth first order wins. A
            // frame window that holds its own frame set is searched too, so targets inside nested
            // documents can be found.
            if (FrameSet.TotalFrames > 0) {
                for (int i = 0; i < FrameSet.TotalFrames; i++) {

                    PDFSubMain g;
                    hc.ClsFrame f = FrameSet.child[i];
                    if (f.IsFrameSet) {     // recursively check nested frame set
                        g = LocateFrameWin(e, f, target);
                        if (g != null) return g;
                        continue;
                    }

                    // Check this window

                    if (String.Compare(f.name, target, true) == 0)
                        return f.htn;

                    // It's TopWindow... check its children

                    if (f.htn != null && f.htn.frame.TotalFrames > 0) {
                        g = LocateFrameWin(f.htn, f.htn.frame, target);
                        if (g != null) return g;
                    }
                }
            }

            return null;
        }
        #endregion

        #region LogPrintf
        //-----------------------------------------------------------------------------
        //  This sends a log message to the Htmvu development log file using the same 
        //  syntax as printf.                                                          
        //                                                                             
        //  Arguments:  msg   -  message to write to the log file                      
        //              ...   -  with the specified arguments                          
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        public bool LogPrintf(params Object[] msg) {
            string str = "";

            foreach (Object o in msg) {
                if (str.Length > 0) str += " ";
                if (o != null) str += o.ToString(); else str += "null object";
            }
            return OurPrintf(str, true);
        }
        #endregion

        #region MakeHttpPath
        internal bool MakeHttpPath(String FileBase, String file, out String path) {
            path = FileBase;
            int i = path.Length - 1;
            for (; i > 0; i--) {
                if (path[i] == '/') break;
            }
            path = path.Substring(0, i);
            if (String.Compare(path, "http:/", true) == 0)
                path = FileBase;
            path = path + "/";
            path = path + file;

            return true;
        }
        #endregion

        #region OurPrintf
        //-----------------------------------------------------------------------------
        //  This method sends a message to the Htmvu development debug window, or if   
        //  LogIt is true, it writes the message to the development log file.          
        //                                                                             
        //  Arguments:  msg   -  message to write to the debug window                  
        //              ...   -  with the specified arguments                          
        //                                                                             
        //  Return Values:  TRUE message sent, FALSE otherwise                         
        //-----------------------------------------------------------------------------

        public bool OurPrintf(params Object[] msg) {
            String str = "";

            foreach (Object o in msg) {
                if (str.Length > 0) str += " ";
                if (o != null) str += o.ToString(); else str += "null object";
            }
            return OurPrintf(str, false);
        }

        /// <summary>
        /// Shared sink for the debug helpers. With LogIt set it appends one timestamped line to a
        /// fixed log file and returns false only when that file cannot be opened; otherwise it
        /// appends to the child window of a "DBWin" window, and does nothing when no such window
        /// exists. It returns true in both of those cases.
        /// </summary>
        private static bool OurPrintf(Object msg, bool LogIt) {
            IntPtr h1, h2;
            string fname = "c:\\temp\\ter.log";

            String str = msg.ToString();

            if (LogIt) {
                StreamWriter sw = null;
                try {
                    sw = new StreamWriter(fname, true, Encoding.ASCII);
                }
                catch (Exception) { return false; }
                string s = DateTime.Now.ToString();
                sw.Write(s); sw.Write(" --> "); sw.WriteLine(str); sw.Close(); return true;
            }
            // GetWindow with 5 asks for the first child of the found window, which receives the
            // text. If either lookup yields a zero handle the message is dropped, but the method
            // still returns true.
            if (IntPtr.Zero != (h1 = Win32.FindWindow("DBWin", null))) {
                if (IntPtr.Zero != (h2 = Win32.GetWindow(h1, 5))) {
                    bool bProcessNow = false;
                    int i, len = str.Length;
                    for (i = 0; i < len; i++)
                        if (str[i] < ' ') break;
                    // The test compares the index of the first control character with 32, not with
                    // the string length. So any text under 32 characters, or text with a control
                    // character in its first 32, takes the path that sends the line break as a
                    // second message. Longer plain text gets "\r\n" appended before the single
                    // send.
                    if (i < 32) bProcessNow = true;
                    if (!bProcessNow)
                        str += "\r\n";
                    // Each send is three messages in a fixed order: select a range at 0x7FFF,
                    // replace the selection with the text, then scroll the caret into view.
                    // Selecting first puts the caret at the end, so the replace appends instead of
                    // overwriting.
                    Win32.SendMessage(h2, 0x0B1, (IntPtr)0x7FFF, (IntPtr)0x7FFF);
                    Win32.SendMessage(h2, 0x0C2, IntPtr.Zero, str);
                    Win32.SendMessage(h2, 0x0B7, IntPtr.Zero, IntPtr.Zero);
                    if (bProcessNow) {
                        str = "\r\n";
                        Win32.SendMessage(h2, 0x0B1, (IntPtr)0x7FFF, (IntPtr)0x7FFF);
                        Win32.SendMessage(h2, 0x0C2, IntPtr.Zero, str);
                        Win32.SendMessage(h2, 0x0B7, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
            return true;
        }
        #endregion

        #region PointSizeToSize
        //-----------------------------------------------------------------------------
        //  Transfor a pointsize to size                                               
        //-----------------------------------------------------------------------------

        internal int PointSizeToSize(int PointSize, int font) {
            // With HtsFlags2 bit 64 set, the point size is converted to pixels at the screen
            // resolution. For example, 12pt at 96 dpi gives 16.
            if (True(e.HtsFlags2 & 64))
                return MulDiv(PointSize, e.ScrResY, 72);

            if (font < 0) font = 0;
            // A size equal to the slot's own size gives 0, meaning "no size", except during RTF to
            // HTML conversion. Slots at 20 or above skip this test.
            if (font < 20 && PointSize == e.HtsFont[font].PointSize
                         && !e.InRtfToHtml) return 0;

            for (int i = 6; i >= 0; i--)
                if (PointSize >= hc.FontSize[i]) return 100 + i + 1;

            return 0;
        }
        #endregion

        #region PrintError
        //-----------------------------------------------------------------------------
        //  Default error handding callback function, prints to a dialog box           
        //                                                                             
        //  Arguments:  code   -   Error code                                          
        //              desc   -   Description message of the error                    
        //                                                                             
        //  Return Values:  Always FALSE                                               
        //-----------------------------------------------------------------------------

        internal bool PrintError(string desc, int code) {
            e.LastError = code;
            ShowMessage(desc, "Error", MessageBoxButtons.OK);
            return false;
        }
        #endregion

        #region ResetOneTag
        //-----------------------------------------------------------------------------
        //  Reset an individual tag.  If TeRegEx is alloced, data will be freed also   
        //                                                                             
        //  Arguments:  tag   -   Tag that need to be reset                            
        //                                                                             
        //  Return Values:  TRUE if OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        internal bool ResetOneTag(int tag) {

            // Free slots have type 0. SaveTag reuses the first such slot, so clearing the type is
            // what frees a tag.
            if (e.TagTbl[tag].type != 0) {
                e.TagTbl[tag].data1 = e.TagTbl[tag].data2 = null;
                e.TagTbl[tag].type = 0;
            }
            return true;
        }
        #endregion

        #region ResetTags
        //-----------------------------------------------------------------------------
        //  This function is invoked each time a new HTS file is loaded by Htmvu or   
        //  when OnClose() is received.  Modules can use this function to reset        
        //  module tags.                                                               
        //                                                                             
        //  Arguments:  None                                                           
        //                                                                             
        //  Return Values:  None                                                       
        //-----------------------------------------------------------------------------

        internal bool ResetTags() {
            for (int i = 0; i < e.TotalTags; i++) {
                ResetOneTag(i);
            }

            // The table is dropped entirely, so the next SaveTag allocates a fresh 50-entry table.
            e.TagTbl = null; e.TotalTags = e.MaxTags = 0;
            return true;
        }
        #endregion

        #region RetrieveFont
        //-----------------------------------------------------------------------------
        //  Retrieves an already created font based on the given attributes. This      
        //  searches all the available fonts, and returns the on that matches          
        //  these attributes. If none matches, a new font is created.                  
        //                                                                             
        //  Arguments:  font    -  Source font ID                                      
        //              style    - Text style                                          
        //              clr_TEXT  - Text settings                                      
        //              clr_BACK  - Background settings                                
        //              InAnchor  - TRUE in anchor                                     
        //              size  - size override  (if values)                             
        //              PointSize  - point size override  (0=no override)              
        //              FontFace  - non-empty overrides typeface                       
        //                                                                             
        //  Return Values:  FontID or 0 on failure                                     
        //-----------------------------------------------------------------------------

        internal int RetrieveFont(int font, int style, Color TextColor, Color TextBkColor,
            bool InAnchor, int size, int PointSize, String FontFace, int CurCharSet, int expand) {
            // The base font of a slot is created lazily on first use and cached in FontId.
            // HtsSetFont clears InUse, which forces a recreate here with the new settings the next
            // time the slot is used.
            if (!e.HtsFont[font].InUse) {
                e.HtsFont[font].FontId = tern.TerCreateFont3(-1, true, e.HtsFont[font].typeface,
                    e.HtsFont[font].PointSize, e.HtsFont[font].style, e.HtsFont[font].TextColor,
                    e.HtsFont[font].TextBkColor, 0, font, 1, 0, 0, e.DocWinCharSet);
                // A negative id from the editor means creation failed. InUse stays false so the
                // next call tries again, and 0 is returned as the failure value.
                if (e.HtsFont[font].FontId < 0)
                    return 0;
                e.HtsFont[font].InUse = true;
            }

            // A null or empty FontFace means "use the slot's typeface"; any other value forces a
            // separate font below.
            bool ZeroLength = (FontFace == null || !(FontFace.Length > 0));

            // The cached base font is reused only when nothing differs from the slot. Black text
            // and a white background count as "no override" rather than as real colours, so they
            // never force a new font. Any requested style bit the slot lacks, an anchor, a size or
            // point size, a face, a different charset or a non-zero expand all force a new font.
            if ((style & e.HtsFont[font].style) != style
                || (!IsSameColor(e.HtsFont[font].TextColor, TextColor)
                    && !IsSameColor(TextColor, Color.Black))
                || (!IsSameColor(e.HtsFont[font].TextBkColor, TextBkColor)
                    && !IsSameColor(TextBkColor, Color.White))
                || InAnchor || True(size) || True(PointSize)
                || !ZeroLength
                || CurCharSet != e.DocWinCharSet
                || True(expand)) {
                // The slot's own style bits are always kept. A request can add bits here but never
                // remove them.
                style |= e.HtsFont[font].style;
                int art = font;
                // The number passed to the editor records the slot plus its kind: 0..19 for a
                // plain source font, +20 when style bit 16384 is set, and +40 for other anchors.
                // For example, slot 3 inside an anchor gives 43, or 23 with bit 16384 set.
                // HtsSetFont and HtsSetLinkInfo decode these same ranges.
                if (True(style & 16384)) art += 20;
                else if (InAnchor) art += 40;

                int tmp = SizeToPointSize(size, e.HtsFont[font].PointSize, font);
                // An explicit point size wins over the relative size. When the relative size is 0,
                // SizeToPointSize just returns the slot's point size.
                if (True(PointSize)) tmp = PointSize;

                return tern.TerCreateFont3(-1, true,
                ZeroLength ? e.HtsFont[font].typeface : FontFace,
                tmp, style, IsSameColor(TextColor, Color.Black) ?
                e.HtsFont[font].TextColor : TextColor, IsSameColor(TextBkColor, Color.White)
                    ? e.HtsFont[font].TextBkColor : TextBkColor,
                0, art, 1, 0, expand, CurCharSet);
            }
            return e.HtsFont[font].FontId;
        }
        #endregion

        #region SaveTag
        //-----------------------------------------------------------------------------
        //  Save a tag in the local storage someplace                                  
        //                                                                             
        //  Arguments:  type   -   Type of the tag                                     
        //              id     -   Tag id                                              
        //              data1  -   Tag string                                          
        //                                                                             
        //  Return Values:  Tag index if OK, -1 otherwise                              
        //-----------------------------------------------------------------------------

        internal int SaveTag(int type, int id, String data1) {
            int tag = 0;

            // Freed slots are reused first, so tag indexes are not stable after a reset.
            for (; tag < e.TotalTags; tag++)
                if (e.TagTbl[tag].type == 0) break;

            if (tag == e.TotalTags) {
                if (e.TotalTags >= e.MaxTags) {
                    // New tables are filled with objects because callers write fields straight
                    // into the entries. Whether ReAlloc fills the added slots is not visible here.
                    if (e.MaxTags == 0) {
                        e.TagTbl = new hc.ClsTag[50];
                        for (int z = 0; z < 50; z++)
                            e.TagTbl[z] = new hc.ClsTag();
                        e.MaxTags = 50;
                    }
                    else {
                        e.TagTbl = ReAlloc(e.TagTbl, e.MaxTags + 50);
                        e.MaxTags += 50;
                    }
                }
                // After the growth above there is always room, so the new slot is counted.
                if (e.MaxTags > e.TotalTags) e.TotalTags++;
            }

            if (tag == e.TotalTags) return -1;
            e.TagTbl[tag].type = type;
            e.TagTbl[tag].id = id;
            e.TagTbl[tag].data1 = data1;
            e.TagTbl[tag].data2 = null;

            return tag;
        }
        #endregion

        #region SetFlagHdr
        internal bool SetFlagHdr(ref int flag, int value) {
            int offset = 6, bitcount = 3;
            flag = SetParaFlag(flag, offset, bitcount, value);
            return true;
        }
        #endregion

        #region SetFlagListLevel
        internal bool SetFlagListLevel(ref int flag, int value) {
            int offset = 0, bitcount = 3;
            flag = SetParaFlag(flag, offset, bitcount, value);
            return true;
        }
        #endregion

        #region SetFlagListType
        internal bool SetFlagListType(ref int flag, int value) {
            int offset = 3, bitcount = 3;
            flag = SetParaFlag(flag, offset, bitcount, value);
            return true;
        }
        #endregion

        #region SetFlagMisc
        internal bool SetFlagMisc(ref int flag, int value) {
            int offset = 9, bitcount = 3;
            flag = SetParaFlag(flag, offset, bitcount, value);
            return true;
        }
        #endregion

        #region SetFrameParent
        internal bool SetFrameParent(PDFSubMain e, PDFSubMain PrntHtn) {
            e.FrmParentHtn = PrntHtn;
            return true;
        }
        #endregion

        #region SetFrameTop
        internal bool SetFrameTop(PDFSubMain e, PDFSubMain TopHtn) {
            e.TopHtn = TopHtn;
            return true;
        }
        #endregion

        #region SetParaFlag
        /// <summary>
        /// The value is masked to the field width after shifting, so values too large spill into
        /// nothing. Bits outside the field are kept. For example, SetParaFlag(0x1FF, 3, 3, 2) gives
        /// 0x1D7.
        /// </summary>
        internal int SetParaFlag(int flag, int BitOffset, int BitCount, int value) {
            int mask = 1;
            for (int i = 1; i < BitCount; i++)
                mask = mask * 2 + 1;
            mask <<= BitOffset;
            value <<= BitOffset;
            value &= mask;
            flag &= ~mask;
            return (flag | value);
        }
        #endregion

        #region SetTopHtn
        //-----------------------------------------------------------------------------
        //  Set the Top Htn for the specified HTN struct  (both point to the same       
        //  structure for a single html file, but Top points to main Htn of a frameset  
        //-----------------------------------------------------------------------------

        internal bool SetTopHtn(PDFSubMain e, PDFSubMain TopPtr) {
            e.TopHtn = TopPtr;
            return true;
        }
        #endregion

        #region ShowMessage
        //-----------------------------------------------------------------------------
        //  This method displays a message box and restores the focus to the editor    
        //  if it had the focus before                                                 
        //                                                                             
        //  Arguments:  msg1  -   Text message to be displayed                         
        //              msg2  -   Caption for the title bar of the msg box             
        //              buttons  -   Buttons to display                                
        //                                                                             
        //  Return Values: MessageBox answer code                                      
        //-----------------------------------------------------------------------------

        internal DialogResult ShowMessage(String msg1, String msg2, MessageBoxButtons buttons) {
            // Focus is given back only if the editor had it before, so showing a message never
            // takes focus from another control.
            bool b = tern.Focused;

            DialogResult res = MessageBox.Show(msg1, msg2, buttons);

            if (b)
                tern.Focus();

            return res;
        }
        #endregion

        #region SizeToPointSize
        //-----------------------------------------------------------------------------
        //  Converts from relative size (+4, -2, 1, 2, 3,..., etc.)                    
        //                                                                             
        //  Arguments:  size  -  integer calue representing relational size            
        //              PointSize  -  basefont pointsize                               
        //              font  -  index 0-10  if font == -1 treated as (font == 0)      
        //                                                                             
        //  Return Values:  point size                                                 
        //-----------------------------------------------------------------------------

        internal int SizeToPointSize(int size, int PointSize, int font) {

            bool AbsValue = false;
            if (size == 0) return PointSize;

            // The relative size is passed to the editor before any clamping. That is the raw value
            // RetrieveFont and HtsSetFont read back through TerGetFontAux1Id.
            tern.TerSetNextFontAux1Id(size);

            // A value above 100 marks an absolute HTML size (1..7), as returned by
            // PointSizeToSize. Lower values are relative steps.
            if (size > 100) {
                size -= 100;
                AbsValue = true;
            }

            if (size > 7) size = 7;
            if (size < 1) size = 1;

            // The size is clamped to 1..7. Absolute sizes, and fonts outside 1..7, take the table
            // value directly. Otherwise the gap between that step and the base font size is added
            // to the given point size.
            if (AbsValue || font < 1 || font > 7)
                return hc.FontSize[size - 1];
            else
                return PointSize + hc.FontSize[size - 1] - hc.FontSize[e.BaseFontSize];
        }
        #endregion

        #region SlashChar
        //-----------------------------------------------------------------------------
        //  Get the appropriate forward/backward for working on GetPath/PutPath        
        //  methods. If a forward slash is found, prefer it, otherwise use             
        //  backward slashes.                                                          
        //                                                                             
        //  Arguments:  path -  current path or url.                                   
        //                                                                             
        //  Return Values:  Slash character.                                          
        //-----------------------------------------------------------------------------

        internal char SlashChar(String path) {

            // Any forward slash makes the whole path use '/', so mixed paths get forward slashes.
            if (path.IndexOf('/') >= 0) return '/'; else return '\\';
        }
        #endregion

        #region SlashStr
        //-----------------------------------------------------------------------------
        //  This routine returns a forward or back slash char as a one char string.    
        //                                                                             
        //  Arguments:  path  -  full pathname or URL                                  
        //                                                                             
        //  Return Values:  forward or back slash string.                              
        //-----------------------------------------------------------------------------

        internal string SlashStr(String path) {
            return new String(new char[] { SlashChar(path) }, 0, 1);
        }
        #endregion

        #region SplitPath
        //-----------------------------------------------------------------------------
        //  This function splits a full path/url into components parts                
        //                                                                             
        //  Arguments:  path   -  full path/url to split                               
        //              pDir  -  outputs                                               
        //              pFile  -  outputs                                              
        //                                                                             
        //  Return Values:  TRUE is OK, FALSE otherwise                                
        //-----------------------------------------------------------------------------

        internal bool SplitPath(String path, out String pDir, out String pFile) {

            pFile = pDir = "";
            int i = path.Length - 1;
            for (; i >= 0; i--)
                if (IsSlash(path[i]) || path[i] == ':') break;
            if (i >= 0) {
                // The directory keeps its trailing slash or colon. "c:\\a\\b.htm" gives "c:\\a\\"
                // and "b.htm".
                pDir = path; pDir = path.Substring(0, i + 1); pFile = path.Substring(i + 1);
            }
            else {
                pFile = path; pDir = "";
            }
            return true;
        }
        #endregion

        #region StcPrintf
        //-----------------------------------------------------------------------------
        //  This sends debug messages to the Htmvu development system window           
        //-----------------------------------------------------------------------------

        public static bool StcPrintf(params Object[] msg) {
            string str = "";

            foreach (Object o in msg) {
                if (str.Length > 0) str += " ";
                if (o != null) str += o.ToString(); else str += "null object";
            }
            return OurPrintf(str, false);
        }
        #endregion

        #region strcmpi
        //-----------------------------------------------------------------------------
        //  Case insensitive strcmp                                                    
        //                                                                             
        //  Arguments:  str1, str2 - strings to compare                                
        //                                                                             
        //  Return Values:   0 -- match.  -1, +1 - mismatch                            
        //-----------------------------------------------------------------------------

        internal int strcmpi(String str1, String str2) {
            return String.Compare(str1, str2, true);
        }
        #endregion

        #region StuffListBox
        //-----------------------------------------------------------------------------
        //  Stuffs a text string t listbox at next available position                  
        //-----------------------------------------------------------------------------

        internal bool StuffListBox(Form form, ListBox box, string text, int val) {
            box.Items.Add(new hc.ClsBox(text, val));
            return true;
        }
        #endregion

        #region ToDouble
        //-----------------------------------------------------------------------------
        //  Convert a string to floating point #  Our general purpose routine          
        //                                                                             
        //  Arguments:  txt -  String to translate                                     
        //                                                                             
        //  Return Values:    Converted value or 0 on fail                             
        //-----------------------------------------------------------------------------

        internal double ToDouble(String txt) {
            bool error;
            return ToDouble(txt, out error, true);
        }

        internal double ToDouble(TextBox item) {
            return ToDouble(item.Text, false);
        }
        //-----------------------------------------------------------------------------
        //  Convert a string to floating point, controlling whether language-neutral    
        //  conversion is performed.                                                    
        //                                                                             
        //  Arguments:  txt -  String to translate                                     
        //              neutral - whether to use the invariant number format           
        //                                                                             
        //  Return Values:    Converted value or 0 on fail                             
        //-----------------------------------------------------------------------------

        internal double ToDouble(String txt, bool neutral) {
            bool error;
            return ToDouble(txt, out error, neutral);
        }

        internal double ToDouble(TextBox item, bool DoCmToInches) {
            double numVut = ToDouble(item.Text, false);
            if (DoCmToInches)
                numVut = CmToInches((float)numVut);
            return numVut;
        }
        //-----------------------------------------------------------------------------
        //  Convert a string to floating point, controlling whether language-neutral    
        //  conversion is performed.                                                    
        //                                                                             
        //  Arguments:  txt -  String to translate                                     
        //              error - True if conversion failed.                             
        //              neutral - whether to use the invariant number format           
        //                                                                             
        //  Return Values:    Converted value or 0 on fail                             
        //-----------------------------------------------------------------------------

        internal double ToDouble(String txt, out bool error, bool neutral) {
            error = false;
            try {
                // Force invariant cuture for neutral format...
                if (neutral) {
                    System.Globalization.NumberFormatInfo
                        n = (System.Globalization.NumberFormatInfo)
                        System.Globalization.CultureInfo.InvariantCulture.GetFormat(typeof(System.Globalization.NumberFormatInfo));
                    // The invariant format always reads '.' as the decimal point whatever the
                    // user's locale. The other path follows the current culture.
                    return double.Parse(txt, n);
                }
                else
                    return Convert.ToDouble(txt);
            }
            catch (Exception) { error = true; return 0.0; }
        }
        #endregion

        #region ToInt
        //-----------------------------------------------------------------------------
        //  Convert a string to integer number                                         
        //                                                                             
        //  Arguments:  txt -   value to be converted                                  
        //                                                                             
        //  Return Values:   converted value                                           
        //-----------------------------------------------------------------------------

        internal int ToInt(String txt) {
            bool error;
            return ToInt(txt, out error);
        }

        internal int ToInt(TextBox item) {
            return ToInt(item.Text);
        }

        internal int ToInt(String txt, out bool error) {
            txt = txt.ToLower();
            int len = txt.Length;
            // Units are removed in this order: "%", then "px", then "pt". Only one of each is
            // removed, so "10pt" gives 10.
            if (len >= 1 && txt.EndsWith("%"))
                txt = txt.Substring(0, len - 1);

            len = txt.Length;
            if (len >= 2 && txt.EndsWith("px"))
                txt = txt.Substring(0, len - 2);

            len = txt.Length;
            if (len >= 2 && txt.EndsWith("pt"))
                txt = txt.Substring(0, len - 2);

            error = false;
            try {
                return Convert.ToInt32(txt);
            }
            catch (Exception) { error = true; }

            // Text that is not a whole number is parsed as a double in the invariant format and
            // rounded half up: "2.5" gives 3. Text that is not a number at all gives 0, with error
            // set either way. Negative values round toward zero after the 0.5 is added: "-2.7"
            // gives -2.
            return (int)(ToDouble(txt) + 0.5);
        }
        #endregion

        #region XlateCrLf
        //-----------------------------------------------------------------------------
        //  Converts Crs and LFs to "\n" and vice-versa for targetstring               
        //                                                                             
        //  Arguments:  str -  value to be converted                                   
        //                                                                             
        //  Return Values:  converted string                                           
        //-----------------------------------------------------------------------------

        internal bool XlateCrLf(ref String str, bool CrLfToN) {
            if (!False(str)) {
                char[] nbr = str.ToCharArray();
                int len = str.Length;
                if (len < 2) return true;
                // The array keeps its length because each two-character pair is swapped for
                // another pair. Lone "\r" or "\n" characters are left as they are.
                for (int i = 0; i < len - 1; i++) {
                    if (CrLfToN && nbr[i] == '\r' && nbr[i + 1] == '\n') {
                        nbr[i] = '\\'; nbr[i + 1] = 'n';
                    }
                    if (!CrLfToN && nbr[i] == '\\' && nbr[i + 1] == 'n') {
                        nbr[i] = '\r'; nbr[i + 1] = '\n';
                    }
                }
                str = new String(nbr);
            }
            return true;
        }
        #endregion

        #region XlateHexChars
        //-----------------------------------------------------------------------------
        //  Converts hex escapes back t ochars in url   
        //-----------------------------------------------------------------------------

        internal bool XlateHexChars(ref String str) {
            if (!False(str)) {
                // The output never grows, since each "%xx" becomes one char. The buffer is twice
                // the size only as room to spare.
                char[] nbr = new Char[str.Length * 2];
                int len = str.Length;
                if (len == 0) return true;
                int i, j;
                for (i = 0, j = 0; i < len; i++, j++) {
                    // A '%' needs two more characters before the end. A "%xx" in the last three
                    // characters is copied as text, not decoded. Bad hex digits add nothing, so
                    // "%zz" becomes char 0.
                    if (i + 2 < len && str[i] == '%') {
                        int val = HexStrToDec(str.Substring(i + 1, 2), 2);
                        nbr[j] = (char)val; i += 2;
                    }
                    else nbr[j] = str[i];
                }
                nbr[j] = '\0';
                str = new String(nbr, 0, j);
            }
            return true;
        }
        #endregion
    }
    #endregion
}
