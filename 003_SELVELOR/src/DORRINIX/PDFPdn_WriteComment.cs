/*
 * Joins the arguments with single spaces, substituting "null object" for nulls, and writes them as
 * a PDF comment line starting with "%"; it always returns true.
 */
using pc = DORRINIX.COp;

namespace DORRINIX
{
  public partial class PDFPdn : CFct
  {
    //=========================================================
    // WriteComment
    //=========================================================
    public bool WriteComment(params object[] msg)
    {
      string out_str="";
      ClsPdfOut p=this.pPdf;
      foreach(object v in msg)
      {
        // The separator is added only once text exists, so leading empty strings add no space.
        if(out_str.Length>0)
          out_str+=" ";
        if (v != null)
        {
          out_str += v.ToString();
        }
        else
        {
          out_str += "null object";
        }
      }

      WritePdfText(p," ",true);
      WritePdfText(p,"%",false);
      WritePdfText(p,out_str,true);
      return true;
    }    
  }
}
