/*
 * Places a DIB in the PDF content stream as an image XObject reference, storing the pixel data in
 * the pict table so that identical images are kept once. WriteImage2 first filters raster
 * operations and colour usage and handles pattern fills. It converts unusual formats to 24- or
 * 32-bit DIBs through GDI and copies the source rectangle row by row into PDF sample order,
 * optionally skipping rows. It then reuses a matching pict entry or appends a new deflated one.
 * Finally it writes any graphics-state operator, a cm matrix and "/imgN Do", returning true only
 * when that reference was written.
 */
using System;
using System.Runtime.InteropServices;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    public partial class PDFPdn : CFct
    {
        /// <summary>
        /// Forwards with IsAlphaBlend false, so the ordinary raster-operation checks apply.
        /// </summary>
        internal bool WriteImage(int SrcX, int SrcY, int SrcWidth, int SrcHeight,
           int DestX, int DestY, int DestWidth, int DestHeight,
           IntPtr pInfoPtr, IntPtr pImagePtr, byte[] pImage,
           int dwRop, int iUsageSrc)
        {
            return WriteImage2(SrcX, SrcY, SrcWidth, SrcHeight,
                DestX, DestY, DestWidth, DestHeight,
                  pInfoPtr, pImagePtr, pImage,
                  dwRop, iUsageSrc, false);
        }


        internal bool WriteImage2(int SrcX, int SrcY, int SrcWidth, int SrcHeight,
            int DestX, int DestY, int DestWidth, int DestHeight,
            IntPtr pInfoPtr, IntPtr pImagePtr, byte[] pImage,
             int dwRop, int iUsageSrc, bool IsAlphaBlend)
        {
            string line;
            int i, j;
            ClsPdfOut p = pPdf;
            byte[] lpData = null; // alpha channel bytes
            int PdfBitsPerPixel;

            RGBQUAD[] lpRgbQuad = null;
            IntPtr lpInfo;
            IntPtr lpImage = IntPtr.Zero;
            LOGBRUSH logBrush;
            logBrush = new LOGBRUSH();

            int nPictIdx = -1;
            int PictNbr = -1;

            int nLines;
            bool topDown = false;

            bool IsAlphaTransBlend = false;

            // get image data
            if (SrcWidth <= 0 || SrcHeight <= 0)
                return false;

            // For blends, per-pixel alpha is chosen only when dwRop's low byte is 0 and its top
            // byte is 1, e.g. 0x01000000.
            if (IsAlphaBlend && (dwRop & 0xFF)==0)            
            {
                IsAlphaTransBlend = (dwRop >> 24)==1;                
            }

            if (!IsAlphaBlend) 
            {
                // Pattern operations need the current brush; if GetLogBrush sets its out flag,
                // nothing is drawn.
                if (dwRop==PATCOPY || dwRop==PATINVERT || dwRop==MERGECOPY) 
                {
                  bool tmp;
                  logBrush=GetLogBrush(out tmp);                  
                  if(tmp)                    
                      return false;

                  if (dwRop==PATCOPY) 
                  {
                      WriteColor(logBrush.lbColor,false);      
                      // PATCOPY just fills the destination rectangle with the brush colour and
                      // returns false, since no image is placed. y values are negated like the cm
                      // matrix at the end: DestX 10, DestY 20, 100x50 gives "10 -20 100 -50 re f".
                      line=String.Format("{0} {1} {2} {3} re f ",
                          DestX,-(DestY),DestWidth,-DestHeight);

                      WritePdfText(p,line,false);
                      return false;
                  }

                  // MERGECOPY and PATINVERT continue only with a solid brush.
                  if(logBrush.lbStyle!=BS_SOLID)
                    return false;
                }
            }


            // Only DIB_RGB_COLORS continues past this point.
            if (iUsageSrc!=DIB_RGB_COLORS)
              return false;

            if(!(iUsageSrc==DIB_RGB_COLORS || 
                // DIB_PAL_COLORS: logical pallete matches terget device's
                iUsageSrc==1 || 
                // DIB_PAL_INDICES: pallete is already in device's logical pallete
                iUsageSrc==2))
                {
                    return false;
              }


            // Ordinary blits continue only for these raster operations; alpha blends skip the
            // check.
            if (!IsAlphaBlend && dwRop!=SRCCOPY && dwRop!=SRCINVERT &&
                dwRop!=SRCPAINT  && dwRop!=SRCAND &&
                dwRop!=MERGECOPY && dwRop!=PATINVERT)
                return false;

            // SubPictId advances on every call. With a positive TerPictId, the pair (TerPictId,
            // SubPictId) finds an image stored earlier, and all decoding is skipped in favour of
            // that index.
            SubPictId++;
            if (TerPictId>0) 
            {
                for(i=0;i<TotalPicts;i++) 
                {
                    if (pict[i].pMem==null)
                        continue;
                    if (pict[i].TerPict == TerPictId && pict[i].SubPict == SubPictId) 
                    {
                        nPictIdx=i;
                        break;
                    }
                }
            }

            if (nPictIdx < 0)
            {
                lpInfo = pInfoPtr;
                BITMAPINFOHEADER bmpInfo;
                bmpInfo = new BITMAPINFOHEADER();
                bmpInfo = (BITMAPINFOHEADER)Marshal.PtrToStructure(pInfoPtr, typeof(BITMAPINFOHEADER));
                int BitsPerPixel = bmpInfo.biBitCount;

                // Per-pixel alpha needs 32-bit pixels; otherwise the blend is treated as plain.
                if (IsAlphaTransBlend && bmpInfo.biBitCount != 32)
                    IsAlphaTransBlend = false;

                bool HaveToDIB = false;
                if (dwRop==PATINVERT) 
                {
                    // PATINVERT takes its source size from the destination.
                    SrcWidth=DestWidth;
                    SrcHeight=DestHeight;
                } 
                else 
                {
                    // A GDI round trip is needed for a compressed DIB, a non-RGB usage, or a bit
                    // count outside 1, 2, 4, 8 and 24 (32 is allowed only with per-pixel alpha).
                    if (bmpInfo.biCompression!=0)
                        HaveToDIB=true;
                    if (!HaveToDIB && iUsageSrc!=0) // 0=DIB_RGB_COLORS
                        HaveToDIB=true;
                    if (!HaveToDIB && BitsPerPixel!=1 && BitsPerPixel!=2 &&
                        BitsPerPixel!=4 && BitsPerPixel!=8 && BitsPerPixel!=24) 
                    {
                        if(!IsAlphaTransBlend || BitsPerPixel!=32)
                            HaveToDIB=true;
                    }
                }

                if (HaveToDIB) 
                {     
                    IntPtr hBitmap;
                    IntPtr screen_hdc;
                    int iRet;

                    // The DIB is loaded into a screen-compatible bitmap and read back as
                    // uncompressed 24-bit, or 32-bit when alpha is kept.
                    screen_hdc = Win32.GetDC(IntPtr.Zero);

                    int iPlanes = GetDeviceCaps(screen_hdc,PLANES);
                    int iBitCount = GetDeviceCaps(screen_hdc,BITSPIXEL);
                    // CreateBitmap Width、 Height、szBitmap型态参数Planes、BitCount
                    hBitmap = Win32.CreateBitmap(bmpInfo.biWidth, bmpInfo.biHeight,(uint)iPlanes,(uint)iBitCount,null);

                    if (hBitmap == IntPtr.Zero) 
                        return false;

                    iRet = iUsageSrc == 1 ? DIB_PAL_COLORS : DIB_RGB_COLORS;
                    iRet = Win32.SetDIBits(screen_hdc, hBitmap, 0, (uint)bmpInfo.biHeight, pImagePtr, pInfoPtr, (uint)iRet); 
                    if (iRet == 0)
                    { 
                        DeleteObject(hBitmap);
                        Win32.ReleaseDC(IntPtr.Zero,screen_hdc);
           
                        return false;
                    }

                    int lpHeightChecking = bmpInfo.biHeight;
                
                    bmpInfo.biPlanes = 1; 
                    bmpInfo.biBitCount = 24;
                    if (IsAlphaTransBlend)
                        bmpInfo.biBitCount = 32;

                    bmpInfo.biCompression = BI_RGB; 
                    bmpInfo.biSizeImage = 0;
                    bmpInfo.biXPelsPerMeter = 0;
                    bmpInfo.biYPelsPerMeter = 0;
                    bmpInfo.biClrUsed = 0;
                    bmpInfo.biClrImportant = 0;
                    // The first GetDIBits passes a null buffer so GDI only fills in the header,
                    // including biSizeImage, which sizes pImage for the second call.
                    iRet = Win32.GetDIBits(screen_hdc, hBitmap, 0, (uint)lpHeightChecking,
                        null, ref bmpInfo, DIB_RGB_COLORS);           

                    if(iRet == 0)
                        return false;
                    pImage = new byte[(uint)bmpInfo.biSizeImage + 1];

                    iRet = Win32.GetDIBits(screen_hdc, hBitmap, 0, (uint)bmpInfo.biHeight,
                      pImage, ref bmpInfo, DIB_RGB_COLORS);

                    if(iRet == 0)
                        return false;

                    DeleteObject(hBitmap);
                    Win32.ReleaseDC(IntPtr.Zero,screen_hdc);
                }
           
                // A negative biHeight marks a top-down DIB; nLines is the absolute row count.
                nLines = bmpInfo.biHeight;
                if (nLines < 0) 
                {
                    topDown=true;
                    nLines=-nLines;
                } else 
                {
                    topDown=false; // bottom_up
                }

                if (bmpInfo.biBitCount!=0) 
                { // no jpeg or png
                    // The source rectangle is clamped inside the bitmap: width 120 at SrcX 50 on a
                    // 100-pixel-wide bitmap becomes width 100 at SrcX 0. A biBitCount of 0 (JPEG
                    // or PNG) skips the clamp.
                    if (SrcWidth>bmpInfo.biWidth)
                        SrcWidth = bmpInfo.biWidth;
                    if (SrcX+SrcWidth>bmpInfo.biWidth) 
                    {
                        SrcX=bmpInfo.biWidth-SrcWidth;
                        if (SrcX<0) SrcX=0;
                    }

                    if (SrcHeight>nLines)
                        SrcHeight=nLines;
                    if (SrcY+SrcHeight>nLines) 
                    {
                        SrcY=nLines-SrcHeight;
                        if (SrcY<0) SrcY=0;
                    }
                }

                // LinesSkip is the source-row step and LinesDest the number of rows the PDF image
                // declares.
                int LinesSkip=1;
                int LinesDest=SrcHeight; // for pict lines on PDF file


                if (IsAlphaTransBlend) {
                    PdfBitsPerPixel=24;
                } else {
                    PdfBitsPerPixel=bmpInfo.biBitCount;
                    // Depths above 8, and raster operations that IsImplementedRop rejects, are
                    // written as 24-bit RGB. Only 1–8-bit data with an implemented operation keeps
                    // its index format.
                    if (PdfBitsPerPixel<1 || PdfBitsPerPixel>8 || !IsImplementedRop(dwRop))
                    {
                        PdfBitsPerPixel=24;
                    }
                    else
                        if (PropPictQuality<5 && BitsPerPixel>1)
                        {
                            if ( PropPictQuality==1 ||
                                (SrcWidth>FW_BOLD*PropPictQuality && SrcHeight>FW_BOLD*PropPictQuality))
                            {
                                // Row thinning applies only when PropPictQuality is below 5 and
                                // the depth is above 1. If FW_BOLD*PropPictQuality is 1400 and
                                // SrcHeight is 3000, LinesSkip is 3000/1400+1 = 3 and LinesDest is
                                // 2999/3+1 = 1000. Quality 1 always thins and adds one more to the
                                // step.
                                LinesSkip=SrcHeight/(FW_BOLD*PropPictQuality)+1;
                                if (PropPictQuality==1)
                                    LinesSkip++;
                                LinesDest=(SrcHeight-1)/LinesSkip+1;
                            }
                        }
                }

                // Bytes per output row: 10 pixels at 4 bits give (40+7)/8 = 5; at 24 bits they
                // give 30.
                int Width2WritePdf=(SrcWidth*PdfBitsPerPixel + 7)/8;

                // The buffer is sized for every source row even when rows are skipped; k records
                // how much is actually filled.
                byte[] lpImageData_out =new byte[Width2WritePdf*SrcHeight ]; 
            
                if (IsAlphaTransBlend) 
                {
                    // One alpha byte per pixel, collected alongside the RGB output.
                    lpData=new byte[SrcWidth*SrcHeight];
                } 
                else 
                {
                    lpData=null;
                }

                // pick up colors
                BitsPerPixel=bmpInfo.biBitCount;
                if (BitsPerPixel>0 && BitsPerPixel<=8) 
                {
                    // The colour table starts right after the BITMAPINFOHEADER.
                    lpImage=lpInfo+Marshal.SizeOf(bmpInfo);
                    int temp_nums= 1<<BitsPerPixel;

                    // The table holds at least 2^bpp entries, raised to biClrImportant or
                    // biClrUsed when either is larger.
                    if (bmpInfo.biClrImportant>0 && bmpInfo.biClrImportant>temp_nums)
                        temp_nums = (int)bmpInfo.biClrImportant;
                    if (bmpInfo.biClrUsed>0 && bmpInfo.biClrUsed>temp_nums)
                        temp_nums = (int)bmpInfo.biClrUsed;
                    lpRgbQuad = new RGBQUAD[temp_nums];

                    for(int q=0;q<temp_nums;q++)
                    {
                        lpRgbQuad[q] = new RGBQUAD();
                        lpRgbQuad[q] = (RGBQUAD)Marshal.PtrToStructure(lpImage + q * Marshal.SizeOf(lpRgbQuad[q]), typeof(RGBQUAD));
                    }
                }

                // For DIB_PAL_INDICES, the first entries, up to MaxSysColors, are replaced by
                // SysColor.
                if (iUsageSrc == DIB_PAL_INDICES && lpRgbQuad != null) 
                {
                    int n=1<<BitsPerPixel;
                    if (n > MaxSysColors) n=MaxSysColors;              
                    for(int i9=0; i9<n;++i9)
                        lpRgbQuad[i9]=SysColor[i9];
                }

                int k=0; // dest index
                j=0;     // alpha index
                int wBytesPerLine; int SrcRowOffset;

                wBytesPerLine=(bmpInfo.biBitCount*bmpInfo.biWidth+7)/8;

                // Rows are padded to 4 bytes: 10 pixels at 24 bits take 30 bytes, stored in 32.
                SrcRowOffset=4*((wBytesPerLine+4-1)/4); // rows are aligned to 4 bytes
                int SrcOffset;
                int Bit8Max=8;
                int factor=4;
                byte Red,Green,Blue;
                int Alpha;
                int ColorIdx;
                int dstx,dsty;
                int x,y,m;
            
                for (y=SrcY; y<SrcY+SrcHeight; y++) 
                {
                    // Bottom-up DIBs store the last row first, so row y sits at index
                    // biHeight-1-y.
                    if (topDown)
                        SrcOffset=SrcRowOffset*y;
                    else
                        SrcOffset=SrcRowOffset*(bmpInfo.biHeight-1-y);

                    if (BitsPerPixel==0) 
                    { // jpeg or png
                        for (x=SrcX; x<SrcX+SrcWidth; x++) 
                        {
                            dstx=DestX+(x-SrcX);
                            dsty=DestY+(y-SrcY);
                            // SetBitmapPixel returns the next output index, which becomes k.
                            k=SetBitmapPixel(lpImageData_out,k,dstx,dsty,0,0,0,logBrush.lbColor,dwRop);
                        }
                    } 
                    else if (BitsPerPixel>0 && BitsPerPixel<8)
                    {
                        if (IsImplementedRop(dwRop))
                        {
                            // This copies packed bytes starting at the bit position of SrcX.
                            for (m=0; m<Width2WritePdf; m++)
                            {
                                // Output bytes are copied from any bit position. At 4 bits with
                                // SrcX 3, bitPos is 12, so source byte 1 is shifted left 4 and the
                                // high half of byte 2 is ORed in. The int-to-byte cast drops bits
                                // shifted past the top.
                                int bitPos=SrcX*BitsPerPixel+m*8;
                                int b=pImage[SrcOffset+bitPos/8]<<(bitPos%8);
                                if (bitPos%8!=0 && bitPos/8+1<SrcRowOffset)
                                    b|=pImage[SrcOffset+bitPos/8+1]>>(8-bitPos%8);
                                lpImageData_out[k]=(byte)b;
                                k++;
                            }
                            // Advancing y by LinesSkip-1 plus the loop's own increment moves to
                            // the next sampled row.
                            if (LinesSkip>1)
                                y+=LinesSkip-1;
                        }
                        else
                        {
                            // For 4 bits, mask is 0x0F and two pixels share a byte: pixel 2 is
                            // shifted by 4 (high half) and pixel 3 by 0 (low half).
                            byte mask=0;
                            for (i=0; i<BitsPerPixel; i++)
                                mask+=(byte)(1<<i);
                            int PixelsPerByte=8/BitsPerPixel;
                            for (x=SrcX; x<SrcX+SrcWidth; x++)
                            {
                                byte Bits=pImage[SrcOffset+x/PixelsPerByte];
                                int shift=(PixelsPerByte-1-x%PixelsPerByte)*BitsPerPixel;
                                Bits>>=shift;
                                ColorIdx=Bits & mask;
                                dstx=DestX+(x-SrcX);
                                dsty=DestY+(y-SrcY);
                                k=SetBitmapPixel(lpImageData_out,k,dstx,dsty,
                                    lpRgbQuad[ColorIdx].rgbRed,lpRgbQuad[ColorIdx].rgbGreen,lpRgbQuad[ColorIdx].rgbBlue,
                                    logBrush.lbColor,dwRop);
                            }
                        }
                    }
                    else if (BitsPerPixel==8)
                    {
                        if (IsImplementedRop(dwRop))
                        {
                            for (m=SrcX; m<SrcX+SrcWidth; m++)
                            {
                                lpImageData_out[k]=pImage[SrcOffset+m];
                                k++;
                            }
                            if (LinesSkip>1)
                                y+=LinesSkip-1;
                        }
                        else
                        {
                            for (x=SrcX; x<SrcX+SrcWidth; x++)
                            {
                                ColorIdx=pImage[SrcOffset+x];
                                dstx=DestX+(x-SrcX);
                                dsty=DestY+(y-SrcY);
                                k=SetBitmapPixel(lpImageData_out,k,dstx,dsty,
                                    lpRgbQuad[ColorIdx].rgbRed,lpRgbQuad[ColorIdx].rgbGreen,lpRgbQuad[ColorIdx].rgbBlue,
                                    logBrush.lbColor,dwRop);
                            }
                        }
                    }
                    else if (BitsPerPixel==24)
                    {
                        // 24-bit DIB pixels are stored blue, green, red; the output order is red,
                        // green, blue.
                        i=SrcX*3;
                        for (x=SrcX; x<SrcX+SrcWidth; x++) 
                        {
                            Blue=pImage[SrcOffset+i];
                            i++;
                            Green=pImage[SrcOffset+i];
                            i++;
                            Red=pImage[SrcOffset+i];
                            i++;

                            if(IsImplementedRop(dwRop)) 
                            {
                                lpImageData_out[k]=Red;
                                k++;
                                lpImageData_out[k]=Green;
                                k++;
                                lpImageData_out[k]=Blue;
                                k++;

                                // Each channel is rounded to a multiple of 8: 100 becomes 104 and
                                // 250 becomes 248, while 251 and above become 255.
                                if (PropRoundImageData)
                                {
                                    for(m=0;m<3;m++) 
                                    {
                                        byte temp = lpImageData_out[k-m-1];
                                        if (temp>=(Byte.MaxValue-factor))
                                            lpImageData_out[k-m-1]=Byte.MaxValue;
                                        else
                                            lpImageData_out[k-m-1]=(byte)(((temp+factor)/Bit8Max) * Bit8Max);
                                    }
                                }
                            } 
                            else 
                            {
                                dstx=DestX+(x-SrcX);
                                dsty=DestY+(y-SrcY);
                                k=SetBitmapPixel(lpImageData_out,k,dstx,dsty,Red,Green,Blue,
                                    logBrush.lbColor,dwRop);
                            }
                        }
                    } 
                    else 
                    { // 32 bits with alpha channel
                        i=SrcX*4;
                        for (x=SrcX; x<SrcX+SrcWidth; x++) 
                        {
                            Blue=pImage[SrcOffset+i];
                            i++;
                            Green=pImage[SrcOffset+i];
                            i++;
                            Red=pImage[SrcOffset+i];
                            i++;
                            Alpha=pImage[SrcOffset+i];
                            i++;

                            // Colours are divided by alpha: red 64 at alpha 128 gives (64<<8)/128
                            // = 128, and results are capped at 255. Alpha 0 and 255 are left
                            // unchanged.
                            if (Alpha!=0 && Alpha!=Byte.MaxValue) 
                            {
                                int TmpRed = (Red << 8) / Alpha;
                                int TmpGreen = (Green << 8) / Alpha;
                                int TmpBlue = (Blue << 8) / Alpha;
                                Red = TmpRed>255?(byte)255:(byte)TmpRed;
                                Green = TmpGreen > 255 ? (byte)255 : (byte)TmpGreen;
                                Blue = TmpBlue > 255 ? (byte)255 : (byte)TmpBlue;
                            }

                            lpImageData_out[k] = Red;
                            k++;
                            lpImageData_out[k] = Green;
                            k++;
                            lpImageData_out[k] = Blue;
                            k++;

                            // The alpha byte goes to lpData for the separate mask image.
                            lpData[j]=(byte)Alpha;
                            j++;
                            if(PropRoundImageData) 
                            {
                                for(m=0;m<3;m++) 
                                {
                                    byte temp = lpImageData_out[k-m-1];

                                    if (temp>=(Byte.MaxValue-factor)) 
                                        lpImageData_out[k-m-1]=Byte.MaxValue;
                                    else                                    
                                        lpImageData_out[k-m-1]=(byte)(((temp+factor)/Bit8Max)*Bit8Max);
                                }
                            }
                        }
                    }
                }

                // k is the number of output bytes produced.
                int _lpSurfBitmapSize_ = k;

                if (IsAlphaTransBlend) {
                    // The mask gets k/3 alpha values (one per RGB pixel). Its id is stored as
                    // AlphaPictId and must match for reuse.
                    PictNbr=MakeAlphaPictId(lpData,_lpSurfBitmapSize_/3,SrcWidth,LinesDest);
                } else {
                    PictNbr=-1;
                }

                nPictIdx=-1;
                for(i=0;i<TotalPicts;i++) 
                { // picture exists already
                    // An entry is reused only if it is not itself a mask and has the same byte
                    // size, palette presence, palette colours, mask id and every pixel byte.
                    if (pict[i].pMemSize==_lpSurfBitmapSize_ && pict[i].pMem!=null &&!pict[i].IsAlphaChannel)
                    {
                        if(lpRgbQuad==null && pict[i].pColor!=null)
                            continue;
                        if (lpRgbQuad!=null && pict[i].pColor==null)
                            continue;
                        if(lpRgbQuad!=null) {
                            int nbr_of_colors=lpRgbQuad.Length;
                            if (nbr_of_colors!=pict[i].pColor.Length)
                                continue;
                            for(m=0;m<nbr_of_colors;m++) 
                            {
                                if (lpRgbQuad[m].rgbRed!=pict[i].pColor[m].rgbRed
                                    || lpRgbQuad[m].rgbGreen!=pict[i].pColor[m].rgbGreen
                                    || lpRgbQuad[m].rgbBlue!=pict[i].pColor[m].rgbBlue)
                                    break;
                            }
                            if(m!=nbr_of_colors)
                                continue;
                        }
                        if (pict[i].AlphaPictId != PictNbr)
                            continue;

                        for(m=0;m<_lpSurfBitmapSize_;m++)
                            if (pict[i].pMem[m]!=lpImageData_out[m])
                                break;
                        if(m==_lpSurfBitmapSize_)
                        {
                            nPictIdx=i;
                            break;
                        }
                    }
                }

                // add new picture
                if (nPictIdx < 0)
                {
                    int InflatLen;
                    byte[] lpBitmapBits=SsDeflate(lpImageData_out,
                        _lpSurfBitmapSize_,out InflatLen,true);

                    if (TotalPicts>=MaxPicts) 
                    {
                        // The table grows by a quarter, or by 10 when a quarter adds nothing:
                        // MaxPicts 40 becomes 50.
                        int nMax=MulDiv(MaxPicts,5,4);
                        if (nMax<=TotalPicts)
                            nMax=TotalPicts+10;

                        if(pict==null)
                            pict=new ClsPdfPict[nMax+1];
                        else
                            pict = ReAlloc(pict,nMax+1);
                
                        if (pict==null)
                        {
                            PrintError(23,"DoStretchDiBits");
                            return false;
                        }
                        MaxPicts=nMax;
                    }

                    pict[TotalPicts]=new ClsPdfPict();
                    this.pict[TotalPicts].pStream = lpBitmapBits;
                    this.pict[TotalPicts].len = InflatLen;

                    // The undeflated bytes stay in pMem so later calls can compare against them.
                    this.pict[TotalPicts].pMem = lpImageData_out;
                    this.pict[TotalPicts].pMemSize = _lpSurfBitmapSize_;
                    this.pict[TotalPicts].width = SrcWidth;
                    this.pict[TotalPicts].height = LinesDest;

                    this.pict[TotalPicts].BitCount = PdfBitsPerPixel;
                    this.pict[TotalPicts].TerPict = TerPictId;
                    this.pict[TotalPicts].SubPict = SubPictId;
                    this.pict[TotalPicts].IsXparent = PictXparent;
                    this.pict[TotalPicts].XparentColor = PictXparentColor;
                    this.pict[TotalPicts].HasAlphaChannel = IsAlphaTransBlend;
                    this.pict[TotalPicts].AlphaPictId = PictNbr;
                    this.pict[TotalPicts].IsAlphaChannel = false;
                    this.pict[TotalPicts].IsJpeg = false;
                    // A palette is stored only for index formats of 1–8 bits.
                    if (PdfBitsPerPixel>0 && PdfBitsPerPixel<=8)
                        this.pict[TotalPicts].pColor=lpRgbQuad;

                    // An obj of -1 marks the image as not yet written as an object.
                    this.pict[TotalPicts].obj=-1; // not already write the Object obj=-1.

                    nPictIdx=TotalPicts;
                    TotalPicts++;
                }
            }

            // With an alpha mask, dwRop is cleared so no blend state is selected.
            if (pict[nPictIdx].HasAlphaChannel && pict[nPictIdx].AlphaPictId>=0)
                dwRop=0;// no raster operation with alpha channel
            // Each handled raster operation selects a named graphics state; dwRop 1 and 2 map to
            // SSMULT and SSDIFF.
            if (dwRop==SRCAND) 
            {
                WritePdfText(p,"/SRCAND gs ",false);
            }
            else if(dwRop==SRCPAINT) 
            {
                WritePdfText(p,"/SRCPAINT gs ",false);
            }
            else if(dwRop==1)
            {
                WritePdfText(p, "/SSMULT gs ", false);
            }
            else if(dwRop==2)
            {
                WritePdfText(p, "/SSDIFF gs ", false);
            }
            else if(dwRop==PATINVERT) 
            {
                WritePdfText(p,"/PATINVERT gs ",false);
            }

            // The image fills the unit square, which cm stretches over the destination: DestX 10,
            // DestY 20, 100x50 gives "100 0 0 50 10 -70 cm", placing the bottom edge at -70.
            DestY=-(DestY+DestHeight);

            line=String.Format("{0} 0 0 {1} {2} {3} cm ",
              DestWidth,DestHeight,DestX,DestY);
            
            WritePdfText(p,line,false);
            // The XObject name is "img" followed by the pict index.
            line=String.Format("/img{0} Do ",nPictIdx);
            WritePdfText(p,line,false);
            return true;
        }
    }
}
