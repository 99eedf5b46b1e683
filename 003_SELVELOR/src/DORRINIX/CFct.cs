/*
 * Gives the class a flat set of internal helpers, each of which forwards one call unchanged to one
 * of three members inherited from the base class. The PDF-named calls go to pdo, the number
 * formatting, parsing, file length, error and message box calls go to misc, and both SsDeflate
 * overloads go to dfl. Arguments, return values and out parameters pass straight through, so a
 * derived class can call these as if they were its own members. The class keeps no state of its
 * own, so any rules on call order or failure come from the targets.
 */
using System.Windows.Forms;
using System.Drawing;	// Fonts, Colors
using pc = DORRINIX.COp;

namespace DORRINIX
{
    public class CFct : pc
    {
        /// <summary>
        /// Adds nothing to construction; any setup comes from the base class's parameterless
        /// constructor.
        /// </summary>
        internal CFct()
        {
        }

        /// <summary>
        /// Pdn is handed unchanged to the base constructor, which does whatever setup depends on
        /// it.
        /// </summary>
        internal CFct(PDFPdn Pdn)
            : base(Pdn)
        {
        }

        //--------------------------------- BeginPdfDict ---------------
        internal bool BeginPdfDict()
        {
            // The bool comes from pdo as is; this layer neither checks it nor logs a failure.
            return pdo.BeginPdfDict();
        }
        //--------------------------------- BeginPdfObject
        internal int BeginPdfObject()
        {
            // Returns pdo's int result untouched, so its meaning is whatever pdo assigns.
            return pdo.BeginPdfObject();
        }
        //--------------------------------- BeginPdfObject2
        internal int BeginPdfObject2(int obj)
        {
            // Unlike BeginPdfObject, the caller supplies the obj number here, and it is passed
            // through unchanged.
            return pdo.BeginPdfObject2(obj);
        }
        //--------------------------------- EndPdfDict ---------------
        internal bool EndPdfDict()
        {
            return pdo.EndPdfDict();
        }
        //--------------------------------- EndPdfObject ---------------
        internal int EndPdfObject()
        {
            // Returns pdo's int result unchanged, in the same way as the Begin calls.
            return pdo.EndPdfObject();
        }
        //--------------------------------- FloatToStr ---------------
        internal string FloatToStr(float nbr)
        {
            // Leaves the choice of decimal places to misc's one-argument overload.
            return misc.FloatToStr(nbr);
        }
        //--------------------------------- FloatToStr ---------------
        internal string FloatToStr(float nbr, int dec)
        {
            // The dec count is forwarded as given, so any rounding or range handling is done by
            // misc.
            return misc.FloatToStr(nbr, dec);
        }
        //--------------------------------- FlushPdfContent ---------------
        internal bool FlushPdfContent(ClsPdfOut pdf)
        {
            // Each Flush and Put helper below takes the ClsPdfOut target explicitly and passes
            // that same instance on to pdo.
            return pdo.FlushPdfContent(pdf);
        }
        //--------------------------------- FlushPdfLine ---------------
        internal bool FlushPdfLine(ClsPdfOut pdf)
        {
            return pdo.FlushPdfLine(pdf);
        }
        //--------------------------------- FlushPdfResource  ---------------
        internal bool FlushPdfResource(ClsPdfOut pdf)
        {
            return pdo.FlushPdfResource(pdf);
        }
        //--------------------------------- GetFileLength  ---------------
        internal int GetFileLength(string FlName)
        {
            // FlName is passed as given; misc decides what happens for a missing file.
            return misc.GetFileLength(FlName);
        }
        //--------------------------------- PdfNewDoc ---------------
        internal bool PdfNewDoc()
        {
            return pdo.PdfNewDoc();
        }
        //--------------------------------- PrintError ---------------
        internal bool PrintError(int code, string desc)
        {
            // code and desc reach misc unchanged, and its bool is returned without being
            // inspected.
            return misc.PrintError(code, desc);
        }
        //--------------------------------- PutPdfChar ---------------
        internal bool PutPdfChar(ClsPdfOut pdf, char CurChar)
        {
            return pdo.PutPdfChar(pdf, CurChar);
        }
        //--------------------------------- PutPdfHexChar  ---------------
        internal bool PutPdfHexChar(ClsPdfOut pdf, char ChrCurChar)
        {
            return pdo.PutPdfHexChar(pdf, ChrCurChar);
        }
        //--------------------------------- PutPdfSpecChar  ---------------
        internal bool PutPdfSpecChar(ClsPdfOut pdf, char CurChar)
        {
            return pdo.PutPdfSpecChar(pdf, CurChar);
        }
        //--------------------------------- ShowMessage ---------------
        internal DialogResult ShowMessage(string msg1, string msg2, MessageBoxButtons buttons)
        {
            // The DialogResult from misc is returned directly, so the caller sees which button was
            // chosen.
            return misc.ShowMessage(msg1, msg2, buttons);
        }
        //--------------------------------- SsDeflate  ---------------
        internal byte[] SsDeflate(byte[] InBuf, int InLen, out int pOutLen, bool HiComp)
        {
            // pOutLen is assigned inside dfl's call, so this wrapper sets no default of its own
            // before returning.
            return dfl.SsDeflate(InBuf, InLen, out pOutLen, HiComp);
        }
        /// <summary>
        /// The compiler picks this overload for char arrays, and it routes to dfl's matching char
        /// overload.
        /// </summary>
        internal char[] SsDeflate(char[] InBuf, int InLen, out int pOutLen, bool HiComp)
        {
            return dfl.SsDeflate(InBuf, InLen, out pOutLen, HiComp);
        }
        //--------------------------------- strcmpi  ---------------
        internal int strcmpi(string str1, string str2)
        {
            return misc.strcmpi(str1, str2);
        }
        //--------------------------------- ToDouble ---------------
        internal double ToDouble(string txt)
        {
            return misc.ToDouble(txt);
        }
        /// <summary>
        /// Only this overload and the matching ToInt overload pass misc's error flag back to the
        /// caller.
        /// </summary>
        internal double ToDouble(string txt, out bool error)
        {
            return misc.ToDouble(txt, out error);
        }
        //--------------------------------- ToInt ---------------
        internal int ToInt(string txt)
        {
            return misc.ToInt(txt);
        }
        internal int ToInt(string txt, out bool error)
        {
            return misc.ToInt(txt, out error);
        }
        //--------------------------------- WritePdfDict  ---------------
        internal bool WritePdfDict(string name, string pVal, int val, bool DoEncrypt, int obj)
        {
            // All five arguments reach pdo unchanged, including DoEncrypt and the obj number.
            return pdo.WritePdfDict(name, pVal, val, DoEncrypt, obj);
        }
        //--------------------------------- WritePdfDict2  ---------------
        internal bool WritePdfDict2(string name, string pVal, int val, bool DoEncrypt, int obj, bool IsUnicode)
        {
            // Same as WritePdfDict, plus the IsUnicode flag, which is passed straight on.
            return pdo.WritePdfDict2(name, pVal, val, DoEncrypt, obj, IsUnicode);
        }
        //--------------------------------- WritePdfDictU ---------------
        internal bool WritePdfDictU(string name, string pVal, int val, bool DoEncrypt, int obj)
        {
            // A separate pdo entry point with the same parameter list as WritePdfDict.
            return pdo.WritePdfDictU(name, pVal, val, DoEncrypt, obj);
        }
        //--------------------------------- WritePdfHexString ---------------
        internal bool WritePdfHexString(byte[] ptr, int len)
        {
            // len is forwarded with the array, so the count is supplied by the caller and not
            // taken from ptr.Length.
            return pdo.WritePdfHexString(ptr, len);
        }
        //--------------------------------- WritePdfString ---------------
        internal bool WritePdfString(string str, bool DoEncrypt, int obj)
        {
            return pdo.WritePdfString(str, DoEncrypt, obj);
        }
        //--------------------------------- WritePdfText ---------------
        internal bool WritePdfText(ClsPdfOut pdf, string text, bool flush = false)
        {
            // flush defaults to false, so two-argument calls pass an explicit false to pdo.
            return pdo.WritePdfText(pdf, text, flush);
        }
        /// <summary>
        /// The byte overload has no default for flush, so callers must always give it.
        /// </summary>
        internal bool WritePdfText(ClsPdfOut pdf, byte[] bytes, int len, bool flush)
        {
            return pdo.WritePdfText(pdf, bytes, len, flush);
        }
        //--------------------------------- WritePdfText2 ---------------
        internal bool WritePdfText2(ClsPdfOut pdf, string text, bool flush, int StreamType)
        {
            // StreamType is passed through untouched; its meaning is defined by pdo.
            return pdo.WritePdfText2(pdf, text, flush, StreamType);
        }
        //--------------------------------- WritePdfTextCrLf ---------------
        internal bool WritePdfTextCrLf(ClsPdfOut pdf, string text, bool flush)
        {
            return pdo.WritePdfTextCrLf(pdf, text, flush);
        }
    }
}
