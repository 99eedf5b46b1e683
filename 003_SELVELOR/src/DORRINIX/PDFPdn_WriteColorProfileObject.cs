/*
 * Builds the PDF object that carries the colour profile stream and returns that object's number.
 * The profile bytes are deflated into pPdf's staged resource buffer. If deflation yields no bytes,
 * the hex text from GetColorProfile is written through WritePdfText instead. BeginPdfObject is
 * called only after the body is staged, so the new number can be handed to the encryption step.
 * The dictionary, the staged body and the end markers follow in that order.
 */
using System;
using pc = DORRINIX.COp;

namespace DORRINIX
{  
  public partial class PDFPdn : CFct
  {
    //==============================================================
    // WriteColorProfileObject
    //==============================================================
    private int WriteColorProfileObject()
    {
      ClsPdfOut p=pPdf;

      int PdfObjectNbr=0;
      bool compress=true;
      string strFilter="";
      int Len=0;
      // StreamType 2 with ResourceLen reset to 0 starts a fresh staged body; StreamType goes back
      // to 0 before the dictionary is written.
      p.StreamType=2;
      p.ResourceLen=0;
      p.indents=8;
      if(compress)
      {
        int nLen=0;
        // profile binary
        byte[] lpProfile=GetColorProfileBin();
        Len=lpProfile.Length;
        // SsDeflate reports the compressed size through nLen; a size of 0 switches to the hex
        // branch below.
        byte[] lpBitmapBits=SsDeflate(lpProfile,Len,out nLen,false);
        if(nLen>0)
        {
          p.pResource = new char[nLen];
          // Each compressed byte is widened to one char, so pResource holds exactly nLen byte
          // values.
          for(int j=0; j<nLen; j++)
            p.pResource[j]=(char)lpBitmapBits[j];
          p.ResourceLen = nLen;
          strFilter = "FlateDecode";
        }
        else
          compress=false;
      }

      if(!compress)
      { // profile hex
        string profile=GetColorProfile();
        Len=profile.Length;
        WritePdfText(p,profile,true);
        // The ">" is the ASCIIHexDecode end-of-data marker.
        WritePdfText(p,">",true);        
        strFilter="ASCIIHexDecode";
      }

      p.StreamType=0;
      p.indents=0;
      
      // The same object number is passed to EncryptString below.
      PdfObjectNbr= BeginPdfObject();

      p.indents=0;
      string line=String.Format("<</Length {0}",enc.AesLen(p.ResourceLen));
      WritePdfText(p,line,false);

      // /N 3 with a /DeviceRGB alternate declares a three-component ICC stream.
      line=String.Format("/N 3 /Alternate /DeviceRGB /Filter /{0}>>",strFilter);
      WritePdfText(p,line,true);

      WritePdfTextCrLf(p,"stream",true);
      p.indents=0;

      if(encrypt && p.ResourceLen>0) 
      {
        if(DoAes)
        {          
          // Under AES the buffer gets 33 spare chars first; EncryptString takes ResourceLen by
          // reference, so the flushed length may differ from the compressed one.
          p.pResource=ReAlloc(p.pResource,p.ResourceLen+32+1);
        }
        enc.EncryptString(p.pResource,ref p.ResourceLen,PdfObjectNbr,0);
      }
      
      FlushPdfResource(p);
      WritePdfText(p,"\r\nendstream",true);
      EndPdfObject();
      
      return PdfObjectNbr;
    }
  }
}
