/*
 * Exposes a flat set of internal entry points that each forward, with the same arguments in the
 * same order and nothing added, to one of six helper members reached through the base class hc:
 * scr, inp, outp, edit, init and misc. The return value, and any out or ref result, comes straight
 * from the helper, so behavior, error handling and side effects all belong to that helper. No
 * state is kept here beyond what the base constructor sets up from the PDFSubMain passed in.
 * Changing a helper's signature means editing the matching wrapper, since each wrapper names its
 * target explicitly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace htmlpdf
{
	/// <summary>
	/// Deriving from hc is what makes scr, inp, outp, edit, init and misc reachable without
	/// qualification; none of them is declared in this class.
	/// </summary>
	public class CFct : hc
	{
    // This _just_ gives us the ability to call internal/protected functions from another compilation unit.
    internal CFct(PDFSubMain Htn) : base(Htn)
    {
    }

    /// <summary>
    /// Script-related calls (adding a form, building a script line or the window object,
    /// initialising, loading the script and its engine) all go to scr.
    /// </summary>
    internal bool AddFormToScript(int CurForm) { return scr.AddFormToScript(CurForm);}
    internal bool BuildScript(string ScriptLine, bool load) { return scr.BuildScript(ScriptLine, load);}
    internal bool BuildWinObject() { return scr.BuildWinObject();}
    /// <summary>
    /// Frame work is split across helpers: size calculation and resizing go to inp, destroying and
    /// locating frame windows go to init, and the modification check and frame lookups go to misc.
    /// </summary>
    internal bool CalcFrameSizes(hc.ClsFrame FrameSet) { return inp.CalcFrameSizes(FrameSet);}
    internal bool CallDialogBox(Form dlg) { return misc.CallDialogBox(dlg);}
    internal bool CanInsertField(bool msg) { return edit.CanInsertField(msg);}
    internal bool DestroyFrameWindows(hc.ClsFrame FrameSet) { return init.DestroyFrameWindows(FrameSet);}
    internal bool ExpandFields() { return inp.ExpandFields();}
    internal bool ExpandForms() { return inp.ExpandForms();}
    /// <summary>
    /// OutText is assigned by inp.ExtractHtmlAttrib itself; the wrapper neither sets nor inspects
    /// it, so its value on a false return is whatever the helper assigns.
    /// </summary>
    internal bool ExtractHtmlAttrib(string args, string locate, out string OutText) { return inp.ExtractHtmlAttrib(args, locate, out OutText);}
    internal int FindFirstFormField(int BeginLine) { return outp.FindFirstFormField(BeginLine);}
    internal string FloatToStr(float nbr) { return misc.FloatToStr(nbr);}
    internal string FloatToStr(float nbr, int dec) { return misc.FloatToStr(nbr, dec);}
    internal bool FrameModified(hc.ClsFrame FrameSet) { return misc.FrameModified(FrameSet);}
    internal int GetFileLength(string FlName) { return misc.GetFileLength(FlName);}
    /// <summary>
    /// file is passed by ref, so any path the helper writes replaces the caller's variable; the int
    /// result is returned unchanged.
    /// </summary>
    internal int GetFileName(bool open, ref string file, string DefExt, string filter) { return outp.GetFileName(open, ref file, DefExt, filter);}
    internal int GetFlagHdr(int flag) { return misc.GetFlagHdr(flag);}
    internal int GetFlagListLevel(int flag) { return misc.GetFlagListLevel(flag);}
    internal int GetFlagListType(int flag) { return misc.GetFlagListType(flag);}
    internal int GetFlagMisc(int flag) { return misc.GetFlagMisc(flag);}
    internal hc.ClsFrame GetFramePtr(PDFSubMain htn) { return misc.GetFramePtr(htn);}
    internal hc.ClsFrame GetFramePtrII(hc.ClsFrame FrameSet, PDFSubMain htn) { return misc.GetFramePtrII(FrameSet,htn);}
    internal bool GetNewListName(int counter, out string name) { return edit.GetNewListName(counter, out name);}
    internal int GetParaFlag(int flag, int BitOffset, int BitCount) { return misc.GetParaFlag(flag, BitOffset, BitCount);}
    internal bool GetParaRange(int LineNo, out int FirstLine, out int LastLine) { return edit.GetParaRange(LineNo, out FirstLine, out LastLine);}
    internal PDFSubMain GetWindowPointer(bool CheckTarget) { return misc.GetWindowPointer(CheckTarget);}
    internal int HexStrToDec(string str, int len) { return misc.HexStrToDec(str, len);}
    /// <summary>
    /// HtsInit takes the standalone flag together with the script window arguments that
    /// HtsInitialize and HtsInitialize2 take separately; all three forward to init.
    /// </summary>
    internal bool HtsInit(bool standalone, string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj) { return init.HtsInit(standalone, ScriptWinPath, ScriptParentWinPath, ScriptClassSuffix, ScriptObj);}
    internal bool HtsInitialize(bool standalone) { return init.HtsInitialize(standalone);}
    internal bool HtsInitialize2(string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj) { return init.HtsInitialize2(ScriptWinPath, ScriptParentWinPath, ScriptClassSuffix, ScriptObj);}
    internal bool ImportHtmlField(hc.ClsHtmlGroup group, bool InHtmlRead, bool repaint) { return inp.ImportHtmlField(group, InHtmlRead, repaint);}
    internal bool InitScript() { return scr.InitScript();}
    internal int InsertHtmlPict(string pFile, int align) { return inp.InsertHtmlPict(pFile, align);}
    internal bool IsFrameTop(PDFSubMain htn) { return misc.IsFrameTop(htn);}
    internal bool IsSameFile(string path1, string path2) { return misc.IsSameFile(path1, path2);}
    internal bool IsSlash(char chr) { return misc.IsSlash(chr);}
    internal bool LineIsBullet(int line) { return outp.LineIsBullet(line);}
    internal bool LoadScript() { return scr.LoadScript();}
    internal bool LoadScriptEngine() { return scr.LoadScriptEngine();}
    internal PDFSubMain LocateFrameWin(PDFSubMain htn, hc.ClsFrame FrameSet, string target) { return init.LocateFrameWin(htn, FrameSet, target);}
    /// <summary>
    /// LogPrintf and OurPrintf pass their params array on to misc as a single argument, so how the
    /// items are formatted is decided entirely there.
    /// </summary>
    internal bool LogPrintf(params object[] msg) { return misc.LogPrintf(msg);}
    internal bool MakeHttpPath(string FileBase, string file, out string path) { return misc.MakeHttpPath(FileBase, file, out path);}
    internal bool OurPrintf(params object[] msg) { return misc.OurPrintf(msg);}
    internal bool ParaSpaceEnabled(int ParaAuxId) { return edit.ParaSpaceEnabled(ParaAuxId);}
    internal int PointSizeToSize(int PointSize, int font) { return misc.PointSizeToSize(PointSize, font);}
    internal bool PrintError(string desc, int code) { return misc.PrintError(desc, code);}
    internal bool ResetForms() { return init.ResetForms();}
    internal bool ResetOneTag(int tag) { return misc.ResetOneTag(tag);}
    internal bool ResetTags() { return misc.ResetTags();}
    internal bool ResizeFrames(hc.ClsFrame FrameSet) { return inp.ResizeFrames(FrameSet);}
    /// <summary>
    /// The ten arguments are forwarded by position; several adjacent ones share a type (the two
    /// Colors, and FontSize, PointSize, CurCharSet and expand as ints), so a reordering in misc
    /// would still compile while delivering values to the wrong parameter.
    /// </summary>
    internal int RetrieveFont(int font, int style, Color TextColor, Color TextBkColor, bool InAnchor, int FontSize, int PointSize, string FontFace, int CurCharSet, int expand) { return misc.RetrieveFont(font, style, TextColor, TextBkColor, InAnchor, FontSize, PointSize, FontFace, CurCharSet, expand);}
    internal int SaveTag(int type, int id, string data1) { return misc.SaveTag(type, id, data1);}
    internal bool SendFormData(int frm) { return edit.SendFormData(frm);}
    /// <summary>
    /// The SetFlag wrappers take flag by ref, so misc updates the caller's variable directly and
    /// the bool is only misc's result.
    /// </summary>
    internal bool SetFlagHdr(ref int flag, int value) { return misc.SetFlagHdr(ref flag, value);}
    internal bool SetFlagListLevel(ref int flag, int value) { return misc.SetFlagListLevel(ref flag, value);}
    internal bool SetFlagListType(ref int flag, int value) { return misc.SetFlagListType(ref flag, value);}
    internal bool SetFlagMisc(ref int flag, int value) { return misc.SetFlagMisc(ref flag, value);}
    /// <summary>
    /// The two SetFrameParent overloads route to different helpers: the one-argument form calls
    /// init and the two-argument form calls misc, so editing one target does not change the other.
    /// </summary>
    internal bool SetFrameParent(PDFSubMain ParentHtn) { return init.SetFrameParent(ParentHtn);}
    internal bool SetFrameParent(PDFSubMain e, PDFSubMain PrntHtn) { return misc.SetFrameParent(e, PrntHtn);}
    internal bool SetFrameTop(PDFSubMain e, PDFSubMain TopHtn) { return misc.SetFrameTop(e, TopHtn);}
    /// <summary>
    /// Unlike the SetFlag wrappers, flag arrives by value here, so the updated flag reaches the
    /// caller only through the returned int; callers must store it.
    /// </summary>
    internal int SetParaFlag(int flag, int BitOffset, int BitCount, int value) { return misc.SetParaFlag(flag, BitOffset, BitCount, value);}
    internal bool SetPictFileName(int pict, string BasePictFile) { return edit.SetPictFileName(pict, BasePictFile);}
    internal bool SetRuleParam(int width, int thickness, int align, ref int LeftIndent, ref int RightIndent, ref int FirstIndent, ref int SpaceBefore, ref int SpaceAfter, ref int SpaceBetween, ref int shading, ref int ParaFlags) { return edit.SetRuleParam(width, thickness, align, ref LeftIndent, ref RightIndent, ref FirstIndent, ref SpaceBefore, ref SpaceAfter, ref SpaceBetween, ref shading, ref ParaFlags);}
    internal bool SetTopHtn(PDFSubMain e, PDFSubMain TopPtr) { return misc.SetTopHtn(e, TopPtr);}
    /// <summary>
    /// The DialogResult is returned as misc.ShowMessage produced it, so callers branch on the
    /// button chosen there.
    /// </summary>
    internal DialogResult ShowMessage(string msg1, string msg2, MessageBoxButtons buttons) { return misc.ShowMessage(msg1, msg2, buttons);}
    internal int SizeToPointSize(int size, int PointSize, int font) { return misc.SizeToPointSize(size, PointSize, font);}
    internal char SlashChar(string path) { return misc.SlashChar(path);}
    internal string SlashStr(string path) { return misc.SlashStr(path);}
    internal bool SplitPath(string path, out string pDir, out string pFile) { return misc.SplitPath(path, out pDir, out pFile);}
    internal int strcmpi(string str1, string str2) { return misc.strcmpi(str1, str2);}
    internal bool TernClosing() { return init.TernClosing();}
    internal double ToDouble(string txt) { return misc.ToDouble(txt);}
    internal double ToDouble(System.Windows.Forms.TextBox item) { return misc.ToDouble(item);}
    internal double ToDouble(string txt, bool neutral) { return misc.ToDouble(txt, neutral);}
    internal double ToDouble(System.Windows.Forms.TextBox item, bool DoCmToInches) { return misc.ToDouble(item, DoCmToInches);}
    internal double ToDouble(string txt, out bool error, bool neutral) { return misc.ToDouble(txt, out error, neutral);}
    /// <summary>
    /// ToInt has string, TextBox and string-with-error forms, each forwarding to the misc overload
    /// with the same parameters.
    /// </summary>
    internal int ToInt(string txt) { return misc.ToInt(txt);}
    internal int ToInt(System.Windows.Forms.TextBox item) { return misc.ToInt(item);}
    internal int ToInt(string txt, out bool error) { return misc.ToInt(txt, out error);}
    /// <summary>
    /// Both translators take str by ref, so misc may replace the caller's string variable; the bool
    /// result is misc's.
    /// </summary>
    internal bool XlateCrLf(ref string str, bool CrLfToN) { return misc.XlateCrLf(ref str, CrLfToN);}
    internal bool XlateHexChars(ref string str) { return misc.XlateHexChars(ref str);}
  }
}
