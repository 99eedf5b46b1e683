/*
 * Writes one Link annotation for each PdfLnk entry whose type is 0 or 1 and whose obj is not
 * negative. Each goes into the object number already held in obj, through BeginPdfObject2. Type 1
 * entries become GoTo actions aimed at another type 2 entry with the same url (compared
 * case-insensitively), falling back to their own page and position. Type 0 entries become URI
 * actions. Type 2 entries serve only as targets, and the method always returns true.
 */
using System;
using pc = DORRINIX.COp;

namespace DORRINIX
{
  public partial class PDFPdn : CFct
  {
    private bool WriteHlinkObj()
    {
      ClsPdfOut p=this.pPdf;


      for (int i = 0; i < TotalPdfLnks; i++) 
      {
        if (PdfLnk[i].type == 0 || PdfLnk[i].type == 1) 
        {
        
          if (PdfLnk[i].obj >= 0)
          {
            BeginPdfObject2(PdfLnk[i].obj);

            WritePdfText(p,"<<",true);
            p.indents+=2;

            // The zero border hides the frame and /H /I inverts on click. /F is 4 (the Print flag)
            // only in PDF/A-1b mode.
            string line=String.Format("/Type /Annot /Subtype /Link /Border [0 0 0] /H /I /F {0} ",PdfA1b?4:0);
            WritePdfText(p,line,true);

            // y is the top edge and the box extends downward: x 100, y 700, width 50, height 12
            // gives [100 700 150 688].
            line=String.Format("/Rect [{0} {1} {2} {3}] ",PdfLnk[i].x,PdfLnk[i].y,
                                        PdfLnk[i].x+PdfLnk[i].width,PdfLnk[i].y-PdfLnk[i].height);
            WritePdfText(p,line,true);

            if (PdfLnk[i].type == 1) // page reference
            {
              int j;
              // Linear search: the first matching type 2 entry wins, and j equals TotalPdfLnks
              // when none matches.
              for (j = 0; j < TotalPdfLnks; j++) 
              {
                if (j != i && PdfLnk[j].type == 2  &&  string.Compare(PdfLnk[i].url,PdfLnk[j].url,true)==0) 
                  break;
              }


              if(j < TotalPdfLnks)
              {
                line=String.Format("/A <</S /GoTo /D [{0} /XYZ {1} {2} null ] ",
                          PdfLnk[j].page,PdfLnk[j].x,PdfLnk[j].y);                
                
              } else {
                line=String.Format("/A <</S /GoTo /D [{0} /XYZ {1} {2} null ] ",
                        PdfLnk[i].page,PdfLnk[i].x,PdfLnk[i].y);                
              }
              WritePdfText(p,line,true);

              line=">> ";
              WritePdfText(p,line,true);
            } 
            else // URL reference
            {  
              WritePdfText(p,"/A <</S /URI /URI",false);
              // The URL is written as a PDF string with the encrypt flag and the annotation's own
              // object number.
              WritePdfString(PdfLnk[i].url,encrypt,PdfLnk[i].obj);
              WritePdfText(p," >> ",true);
            }

            p.indents-=2;
            WritePdfText(p,">>",true);

            this.EndPdfObject();
          }
        }
      
      }

      return true;
    }
  }
}
