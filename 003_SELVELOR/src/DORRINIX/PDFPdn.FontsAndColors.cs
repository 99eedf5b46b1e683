/*
 * Turns the metafile device context's drawing state into PDF content-stream operators and writes
 * the font resources those operators use. Before a drawing operation, PreProcess opens a PDF
 * graphics state and saves a matching snapshot with PushState. It then writes the world transform
 * and replays the DC's clip region and current GDI path as PDF path operators, negating y for
 * PDF's upward axis. The font helpers read big-endian TrueType tables from FontFile entries.
 * ValidateFontData checks cmap coverage, UpdateInUseGlyphTable adds the parts of composite glyphs
 * to the in-use set, and the CIDSet and CMap writers turn that set into stream objects. Those
 * writers share the pPdf output object: text gathered while StreamType is 2 is deflated,
 * optionally encrypted with the object number, and then flushed between stream and endstream.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using pc = DORRINIX.COp;

namespace DORRINIX
{
   public partial class PDFPdn : CFct
   {
      /// <summary>
      /// Emits the PDF prologue for one drawing operation. The world transform is written on every
      /// call. Outside a path, the method also writes q and saves the matching snapshot, so the two
      /// stay paired. Still outside a path, the DC's clip region becomes an even-odd clip path and
      /// any GDI path recorded in the DC is replayed. Always returns true.
      /// </summary>
      internal bool PreProcess(bool UsableInPath)
      {
         string msg;
         pc.ClsPdfOut o = this.pPdf;

         if (!this.WritingPath)
         {
            WritePdfText(o, "q ", false);
            PushState();
         }

         WriteWorldTransform();

         if (!this.WritingPath)
         {
            OP_POINT pt = new OP_POINT();

            /*    Write out clip region to current path                                                                                 */
            IntPtr hRegion = Win32.CreateRectRgn(0, 0, 1, 1);

            // GetClipRgn copies the clip into hRegion and returns 1 only when the DC has a clip
            // region. With no clip (0) or an error (-1), nothing is written. The 1x1 region only
            // serves as the target of the copy and is deleted afterwards.
            if (Win32.GetClipRgn(this.hMetaDC, hRegion) == 1)
            {
               // Called with a zero size and a null buffer, GetRegionData returns the byte count
               // the RGNDATA block needs; the second call fills the allocated block.
               int dwCount = Win32.GetRegionData(hRegion, 0, IntPtr.Zero);

               if (dwCount > 0)
               {
                  IntPtr pRegionData = Marshal.AllocCoTaskMem(dwCount);

                  if (Win32.GetRegionData(hRegion, dwCount, pRegionData) > 0)
                  {
                     // RGNDATAHEADER holds four 32-bit fields (size, type, rectangle count, region
                     // size) followed by a 16-byte bounding rectangle. So the count sits at byte 8
                     // and the rectangle list starts at byte 32.
                     int rectCount = 8;
                     IntPtr ptr1 = (IntPtr)((long)pRegionData + rectCount);
                     int nRects = Marshal.ReadInt32(ptr1);

                     // GDI keeps the clip in device coordinates. Mapping each corner through the
                     // inverse of CurXm takes it back to the space the PDF path is drawn in. When
                     // CurXm is singular, no clip is emitted at all.
                     System.Drawing.Drawing2D.Matrix CurInvertXM = new System.Drawing.Drawing2D.Matrix(CurXm.eM11, CurXm.eM12,
                                                         CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);
                     if (CurInvertXM.IsInvertible)
                     {
                        CurInvertXM.Invert();

                        // Each rectangle becomes its own closed subpath of one path. GDI region
                        // rectangles do not overlap, so the even-odd rule clips to their union.
                        if (nRects > 1)
                        {
                           int headerSize = 32;               /* if more than one rectangle, need a bigger header */
                                                              /*                            and use increment of 16       */

                           for (int i = 0; i < nRects; i++)
                           {
                              // headerSize walks the RECT list (left, top, right, bottom): 32, 48,
                              // 64 and so on.
                              var ptr = (IntPtr)((long)pRegionData + headerSize);
                              pc.StrRectangle rect = new pc.StrRectangle();

                              rect = (pc.StrRectangle)Marshal.PtrToStructure(ptr, typeof(pc.StrRectangle));

                              msg = "";
                              pt.x = rect.BoundsLeft;
                              pt.y = rect.BoundsTop;
                              ApplyMatrix(CurInvertXM, ref pt);
                              // y is negated because GDI y grows downwards and PDF y grows
                              // upwards. With an identity inverse, the corner (10, 20) gives "10
                              // -20 m ".
                              msg += string.Format("{0} {1} m ", pt.x, -pt.y);


                              pt.x = rect.BoundsRight;
                              pt.y = rect.BoundsTop;
                              ApplyMatrix(CurInvertXM, ref pt);
                              msg += string.Format("{0} {1} l ", pt.x, -pt.y);


                              pt.x = rect.BoundsRight;
                              pt.y = rect.BoundsBottom;
                              ApplyMatrix(CurInvertXM, ref pt);
                              msg += string.Format("{0} {1} l ", pt.x, -pt.y);

                              pt.x = rect.BoundsLeft;
                              pt.y = rect.BoundsBottom;
                              ApplyMatrix(CurInvertXM, ref pt);
                              msg += string.Format("{0} {1} l ", pt.x, -pt.y);


                              pt.x = rect.BoundsLeft;
                              pt.y = rect.BoundsTop;
                              ApplyMatrix(CurInvertXM, ref pt);
                              msg += string.Format("{0} {1} l ", pt.x, -pt.y);

                              msg += "h ";
                              this.WritePdfText(o, msg, false);

                              headerSize += 16;

                           }
                           // W* sets the clip with the even-odd rule, and n ends the path without
                           // painting it, so the outline itself never shows on the page.
                           WritePdfText(o, "W* n ", true);
                        }
                        else
                        {
                           int headerSize = 16;               /* if only one rectangle, need a smaller header */
                                                              /*                     and use increment of 0   */


                           var ptr = (IntPtr)((long)pRegionData + headerSize);
                           pc.StrRectangle rect = new pc.StrRectangle();

                           // With one rectangle, the header's bounding rectangle at offset 16 is
                           // read instead; for a one-rectangle region, it covers the same area.
                           rect = (pc.StrRectangle)Marshal.PtrToStructure(ptr, typeof(pc.StrRectangle));

                           msg = "";
                           pt.x = rect.BoundsLeft;
                           pt.y = rect.BoundsTop;
                           ApplyMatrix(CurInvertXM, ref pt);
                           msg += string.Format("{0} {1} m ", pt.x, -pt.y);


                           pt.x = rect.BoundsRight;
                           pt.y = rect.BoundsTop;
                           ApplyMatrix(CurInvertXM, ref pt);
                           msg += string.Format("{0} {1} l ", pt.x, -pt.y);


                           pt.x = rect.BoundsRight;
                           pt.y = rect.BoundsBottom;
                           ApplyMatrix(CurInvertXM, ref pt);
                           msg += string.Format("{0} {1} l ", pt.x, -pt.y);

                           pt.x = rect.BoundsLeft;
                           pt.y = rect.BoundsBottom;
                           ApplyMatrix(CurInvertXM, ref pt);
                           msg += string.Format("{0} {1} l ", pt.x, -pt.y);


                           pt.x = rect.BoundsLeft;
                           pt.y = rect.BoundsTop;
                           ApplyMatrix(CurInvertXM, ref pt);
                           msg += string.Format("{0} {1} l ", pt.x, -pt.y);


                           this.WritePdfText(o, msg, false);
                           WritePdfText(o, "W* n ", true);
                        }
                     }
                  }
                  Marshal.FreeCoTaskMem(pRegionData);
               }
            }
            Win32.DeleteObject(hRegion);
         }

         if (!this.WritingPath)
         {
            this.hMetaDC = GetMetaDC();


            // With null buffers and a zero size, GetPath returns how many points the DC's current
            // path holds, or -1 on failure. A path of one point or fewer is not replayed.
            int dwCount = Win32.GetPath(this.hMetaDC, IntPtr.Zero, IntPtr.Zero, 0);


            if (dwCount > 1)
            {
               // Each POINT is two 32-bit integers (8 bytes), and each type is one byte; both
               // buffers get one spare slot.
               IntPtr ppt = Marshal.AllocCoTaskMem((dwCount + 1) * 8);
               IntPtr pType = Marshal.AllocCoTaskMem(dwCount + 1);

               // The starting pointers are kept for the frees, because the read loop advances ppt
               // and pType.
               IntPtr ppt_save = ppt;
               IntPtr pType_save = pType;

               Win32.GetPath(this.hMetaDC, ppt, pType, dwCount);

               int[] xx = new int[dwCount + 1];
               int[] yy = new int[dwCount + 1];
               byte[] type = new byte[dwCount + 1];

               for (int i = 0; i < dwCount; i++)
               {
                  xx[i] = Marshal.ReadInt32(ppt);
                  ppt = (IntPtr)((long)ppt + 4);
                  yy[i] = Marshal.ReadInt32(ppt);
                  ppt = (IntPtr)((long)ppt + 4);
                  type[i] = Marshal.ReadByte(pType);
                  pType = (IntPtr)((long)pType + 1);
               }

               // When PathFlag is set, n is written first, which ends any current PDF path without
               // painting it.
               if (this.PathFlag != 0)
               {
                  WritePdfText(o, "n ", true);
               }

               for (int i = 0; i < dwCount; i++)
               {
                  msg = "";
                  // PT_MOVETO is tested by equality before the bit tests. Its value, 6, shares
                  // bits with PT_LINETO (2) and PT_BEZIERTO (4), so a bitwise test would send a
                  // move into the line case.
                  if (True(type[i] == PT_MOVETO))
                     msg += string.Format("{0} {1} m ", xx[i], -yy[i]);
                  else if (True(type[i] & PT_LINETO))
                     msg += string.Format("{0} {1} l ", xx[i], -yy[i]);
                  else if (True(type[i] & PT_BEZIERTO))
                  {
                     // A Bézier segment uses three consecutive points: two control points and an
                     // end point. A run cut short at the end of the path writes nothing.
                     if ((i + 2) < dwCount)
                     {
                        msg += string.Format("{0} {1} {2} {3} {4} {5} c ",
                                          xx[i], -yy[i], xx[i + 1], -yy[i + 1], xx[i + 2], -yy[i + 2]);
                        // Skipping two points leaves i on the segment's end point, so the
                        // close-figure test reads that point's flags.
                        i += 2;
                     }
                  }

                  // PT_CLOSEFIGURE is OR-ed onto a line or Bézier end point, so a closing segment
                  // writes its operator followed by h.
                  if (True(type[i] & PT_CLOSEFIGURE))
                     msg += "h ";

                  // Only the text for the last point is written with the final argument set to
                  // true.
                  if (msg.Length > 0)
                     this.WritePdfText(o, msg, i + 1 >= dwCount);
               }
               Marshal.FreeCoTaskMem(ppt_save);
               Marshal.FreeCoTaskMem(pType_save);
            }
         }
         return true;
      }

      /// <summary>
      /// Saves the transform, path flags, mapping mode, clip rectangle and brush index into state,
      /// at the depth counter StateCount kept on pPdf. Only depths 0 to 49 get a snapshot. The
      /// counter still advances past that, so depth keeps counting while nothing more is stored.
      /// Always returns true.
      /// </summary>
      internal bool PushState()
      {
         pc.ClsPdfOut o = this.pPdf;

         /*     Write current CTM                          */
         if (o.StateCount >= 0 && o.StateCount < 50)
         {
            this.state[o.StateCount] = new pc.ClsState();
            state[o.StateCount].sx = this.CurSx;
            state[o.StateCount].sy = this.CurSy;
            state[o.StateCount].tx = this.CurTx;
            state[o.StateCount].ty = this.CurTy;
            state[o.StateCount].PathFlag = this.PathFlag;
            state[o.StateCount].PathWritten = this.PathWritten;
            state[o.StateCount].WritingPath = this.WritingPath;
            state[o.StateCount].PathEndWritten = this.PathEndWritten;
            state[o.StateCount].xm = this.CurXm;
            state[o.StateCount].StMapMode = this.CurMapMode;
            state[o.StateCount].StIntersectClipRect = this.IntersectClipRect;
            state[o.StateCount].StClipRect = this.ClipRect;
            state[o.StateCount].StCurBrushIdx = this.CurBrushIdx;
         }
         o.StateCount++;
         return true;
      }

      /// <summary>
      /// Replaces the PDF current transformation matrix with xm. PDF cm only concatenates, so the
      /// method first writes the inverse of CurXm, which cancels the transform in force. It then
      /// writes xm and records it as CurXm. Nothing is written while a path is open, unless its end
      /// has already been written. Always returns true.
      /// </summary>
      internal bool ResetWorldTransform(XFORM xm)
      {
         pc.ClsPdfOut o = this.pPdf;
         if (this.WritingPath == false || this.PathEndWritten == true)
         {
            string msg;
            /*       Undo current CTM     */
            System.Drawing.Drawing2D.Matrix CurInvertXM = new System.Drawing.Drawing2D.Matrix(CurXm.eM11, CurXm.eM12,
                                                          CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);

            // A singular CurXm cannot be cancelled, so xm is concatenated onto it. Example: a
            // CurXm that scales by 2 writes "0.5 0 0 0.5 0 0 cm " first.
            if (CurInvertXM.IsInvertible)
            {
               CurInvertXM.Invert();
               float[] fm = CurInvertXM.Elements;
               // Matrix.Elements come in the order m11, m12, m21, m22, dx, dy. Only the y
               // translation is negated, matching the y flip used for coordinates.
               msg = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                                     FloatToStr(fm[0]), FloatToStr(fm[1]), 
                                     FloatToStr(fm[2]), FloatToStr(fm[3]), 
                                     FloatToStr(fm[4]), FloatToStr(-fm[5]));
               WritePdfText(o, msg, true);
            }

            msg = string.Format("{0} {1} {2} {3} {4} {5} cm ", 
                                  FloatToStr(xm.eM11), FloatToStr(xm.eM12), 
                                  FloatToStr(xm.eM21), FloatToStr(xm.eM22),
                                  FloatToStr(xm.eDx), FloatToStr(-xm.eDy));
            WritePdfText(o, msg, true);
            this.CurXm = xm;
         }
         return true;
      }


      /// <summary>
      /// Snaps a point to a coordinate seen in the last 20 stored points when they differ by at
      /// most 1. An entry close in both x and y is returned whole and is not stored again.
      /// Otherwise, x and y snap separately to the first close entry, and the result goes into the
      /// HistX/HistY ring. Example: with (100, 50) stored, (101, 49) becomes (100, 50), while (101,
      /// 80) becomes (100, 80) and is stored.
      /// </summary>
      internal bool RoundAdj(ref int x, ref int y)
      {
         int i;

         for (i = 0; i < 20; i++)
         {
            if (Math.Abs(HistX[i] - x) <= 1 && Math.Abs(HistY[i] - y) <= 1)
            {
               x = HistX[i];
               y = HistY[i];
               return true;
            }
         }

         for (i = 0; i < 20; i++)
         {
            if (Math.Abs(HistX[i] - x) <= 1)
            {
               x = HistX[i];
               break;
            }
         }

         for (i = 0; i < 20; i++)
         {
            if (Math.Abs(HistY[i] - y) <= 1)
            {
               y = HistY[i];
               break;
            }
         }

         HistX[HistIdx] = x;
         HistY[HistIdx] = y;

         // HistIdx wraps from 19 to 0, so the oldest of the 20 entries is overwritten next.
         HistIdx++;
         if (HistIdx >= 20)
            HistIdx = 0;

         return true;
      }

      /// <summary>
      /// Emulates one pixel of a raster operation in 24-bit memory. It reads the destination pixel
      /// at (x, y) from the metafile DC, combines it per dwRop, and writes red, green and blue at
      /// off. It returns the offset past those three bytes, so calls can be chained along a row.
      /// </summary>
      internal int SetBitmapPixel(byte[] pMem, int off, int x, int y,
                     byte red, byte green, byte blue, uint PatColor, int dwRop)
      {
         /*     off is where to write (3 bytes)  x is how far across  y is which row   */

         uint pixel = Win32.GetPixel(this.hMetaDC, x, y);

         // GetPixel returns a COLORREF, with red in the low byte, green in the next byte and blue
         // in the third.
         byte red_a = (byte)(pixel & 0xFF);
         byte grn_a = (byte)((pixel >> 8) & 0xFF);
         byte blu_a = (byte)((pixel >> 16) & 0xFF);


         int multiplier = 8;                                   /* reduce to 5 bits, ie. make things smaller...               */

         int factor = 4;                                       /* add factor back in to account for contrast                 */

         // SRCPAINT, SRCAND and SRCINVERT combine destination and source per channel with OR, AND
         // and XOR.
         if (dwRop == SRCPAINT)
         {
            pMem[off++] = (byte)(red_a | red);
            pMem[off++] = (byte)(grn_a | green);
            pMem[off++] = (byte)(blu_a | blue);
         }
         else if (dwRop == SRCAND)
         {
            pMem[off++] = (byte)(red_a & red);
            pMem[off++] = (byte)(grn_a & green);
            pMem[off++] = (byte)(blu_a & blue);
         }
         else if (dwRop == SRCINVERT)
         {
            pMem[off++] = (byte)(red_a ^ red);
            pMem[off++] = (byte)(grn_a ^ green);
            pMem[off++] = (byte)(blu_a ^ blue);
         }
         else if (dwRop == PATINVERT)
         {
            // PATINVERT ignores the destination and writes the pattern color lightened by 80 per
            // channel. A channel of 175 or more is left alone, so the sum stays within 255.
            // Example: 100 becomes 180, and 200 stays 200.
            byte PatRed = (byte)(PatColor & 0xFF);
            byte PatGrn = (byte)((PatColor >> 8) & 0xFF);
            byte PatBlu = (byte)((PatColor >> 16) & 0xFF);

            byte FROST = (byte)80;
            if (PatRed < 255 - FROST) PatRed += FROST;
            if (PatGrn < 255 - FROST) PatGrn += FROST;
            if (PatBlu < 255 - FROST) PatBlu += FROST;

            pMem[off++] = PatRed;
            pMem[off++] = PatGrn;
            pMem[off++] = PatBlu;

         }
         else if (dwRop == MERGECOPY)
         {
            // MERGECOPY is computed here as source XOR pattern, without the destination.
            byte PatRed = (byte)(PatColor & 0xFF);
            byte PatGrn = (byte)((PatColor >> 8) & 0xFF);
            byte PatBlu = (byte)((PatColor >> 16) & 0xFF);

            pMem[off++] = (byte)(red ^ PatRed);
            pMem[off++] = (byte)(green ^ PatGrn);
            pMem[off++] = (byte)(blue ^ PatBlu);
         }

         // For the other operations, each written channel is rounded to the nearest multiple of 8,
         // with ties going up, and values of 251 or more become 255. Example: 99 gives (103 / 8) *
         // 8 = 96, 100 gives 104, and 252 gives 255.
         if (dwRop != PATINVERT)
         {
            for (int i = 0; i < 3; i++)
            {
               byte sample = pMem[off - i - 1];

               if (sample >= (255 - factor))
               {
                  pMem[off - i - 1] = (255);
               }
               else
                  pMem[off - i - 1] = (byte)(((sample + factor) / multiplier) * multiplier);
            }
         }

         return off;
      }

      private bool SetLinkBase(int idx)
      {

         string tmp = "";
         char slash = '\\';
         string lnk = this.LinkBase;
         if (lnk.Length != 0)
         {
            if (this.PdfLnk[idx].type != 0)
            {
               return true;
            }
            tmp = this.PdfLnk[idx].url;
            int len = tmp.Length;
            if (len == 0)
            {
               return true;
            }
            if (tmp.IndexOf("http://") == 0)
            {
               return true;
            }
            if (tmp.IndexOf("https://") == 0)
            {
               return true;
            }
            if (tmp.IndexOf("www.") == 0)
            {
               return true;
            }
            if (tmp.IndexOf("file://") == 0)
            {
               return true;
            }
            if (tmp[0] == '\\')
            {
               return true;
            }
            for (int i = 0; i < len; i++)
            {
               if (tmp[i] == ':')
               {
                  return true;
               }
            }
            // The separator is / when the base looks like a web address, and a backslash
            // otherwise.
            if (lnk.IndexOf("http://") == 0)
            {
               slash = '/';
            }
            if (lnk.IndexOf("https://") == 0)
            {
               slash = '/';
            }
            if (lnk.IndexOf("www.") == 0)
            {
               slash = '/';
            }
            this.PdfLnk[idx].url = lnk;
            len = this.PdfLnk[idx].url.Length;
            if (len == 0)
            {
               return true;
            }
            if (this.PdfLnk[idx].url[len - 1] != slash && tmp[0] != slash)
            {
               this.PdfLnk[idx].url = this.PdfLnk[idx].url + slash;
               len = this.PdfLnk[idx].url.Length;
            }
            this.PdfLnk[idx].url = this.PdfLnk[idx].url + tmp;
         }
         return true;
      }

      /// <summary>
      /// Splits a COLORREF-style value, with red in the low byte, into a fresh RGBQUAD at idx; the
      /// top byte is ignored.
      /// </summary>
      internal void SetSysColor(int idx, int clr)
      {
         this.SysColor[idx] = new pc.RGBQUAD();
         this.SysColor[idx].rgbRed = (byte)(clr & 0xFF);
         this.SysColor[idx].rgbGreen = (byte)((clr >> 8) & 0xFF);
         this.SysColor[idx].rgbBlue = (byte)((clr >> 16) & 0xFF);
      }

      public static bool StcPrintf(params object[] msg)
      {
         return CMisc.StcPrintf(msg);
      }

      /// <summary>
      /// Computes a TrueType table checksum: the sum of the table's 32-bit words, wrapping modulo
      /// 2^32. The count is rounded up to whole words, so a count of 10 reads three words (12
      /// bytes), and those padding bytes must exist in pData.
      /// </summary>
      internal uint TableCheckSum(byte[] pData, int off, int count)
      {
         uint checkSum = 0;
         int nlongs = (count + 3) / 4;
         for (int i = 0; i < nlongs; i++)
         {
            var l = pc.MakeUint(pData, ref off);
            // The words are big-endian in the font, so each is swapped before it is added.
            checkSum += FixLong(l);
         }

         return checkSum;
      }

      /// <summary>
      /// Lays out a UTF-16 run with Uniscribe and returns its extent packed as height &lt;&lt; 16 |
      /// width, or 0 when any step fails. It fills the optional dx with logical widths, order with
      /// the visual order, and CaretPos with each character's leading-edge x. When a glyph buffer
      /// is given, it shapes and places the first script item, leaving the glyph count in NumGlyphs
      /// and the advance widths in pGlyphWidth. NumGlyphs comes in as the buffer's capacity.
      /// </summary>
      internal int UniscribeCharacterPlacement(IntPtr hDC, ushort[] text, int count, int[] dx,
                                    IntPtr order, int[] CaretPos, IntPtr glyphs,
                                    ref int NumGlyphs, int[] pGlyphWidth)
      {
         int retVal = 0;
         IntPtr pSsa = IntPtr.Zero;
         IntPtr pSize = IntPtr.Zero;
         IntPtr psc = IntPtr.Zero;
         // ok drops to false at the first failing call, and every later step is skipped. The cache
         // and the analysis are still freed at the end.
         bool ok = true;

         /*    SSA_METAFILE | SSA_GCP | SSA_GLYPHS | SSA_BREAK | SSA_FALLBACK    */
         if (Win32.ScriptStringAnalyse(hDC, text, count, (int)(count * 1.5 + 16), -1, 2784,
                          0, IntPtr.Zero, IntPtr.Zero, null, IntPtr.Zero, null, out pSsa) != 0)
            ok = false;

         if (ok && dx != null && Win32.ScriptStringGetLogicalWidths(pSsa, dx) != 0)
            ok = false;

         if (ok && Win32.ScriptStringGetOrder(pSsa, order) != 0)
            ok = false;

         if (ok && CaretPos != null)
         {
            for (int i = 0; i < count; i++)
            {
               if (Win32.ScriptStringCPtoX(pSsa, i, false, out CaretPos[i]) != 0)
               {
                  ok = false;
                  break;
               }
            }
         }

         if (ok && glyphs != IntPtr.Zero)
         {
            var pwOutGlyphs = new ushort[count];
            var pwLogClust = new ushort[NumGlyphs + 1];
            // ScriptItemize may return at most 2 items and needs one extra slot for its
            // terminating item. Only the first item's analysis feeds shaping and placing.
            var si = new SCRIPT_ITEM[3];
            int nItems = 0;

            if (Win32.ScriptItemize(text, count, 2, IntPtr.Zero, IntPtr.Zero, ref si[0], ref nItems) != 0)
               ok = false;
            else if (Win32.ScriptShape(hDC, ref psc, text, count, NumGlyphs, ref si[0].a, glyphs, pwOutGlyphs, pwLogClust, ref NumGlyphs) != 0)
               ok = false;
            else
            {
               var Abc = new ABC[NumGlyphs + 1];

               var pGoffset = new GOFFSET[NumGlyphs];

               if (Win32.ScriptPlace(hDC, ref psc, glyphs, NumGlyphs, pwLogClust, ref si[0].a, pGlyphWidth, pGoffset, Abc) != 0)
                  ok = false;
            }
         }

         if (ok)
            pSize = Win32.ScriptString_pSize(pSsa);

         if (pSize != IntPtr.Zero)
         {
            SIZE size = (SIZE)Marshal.PtrToStructure(pSize, typeof(SIZE));

            // Example: an extent of 120 by 16 gives (16 << 16) | 120 = 1048696.
            retVal = ((size.cy << 16) | size.cx);
         }

         Win32.ScriptFreeCache(ref psc);
         Win32.ScriptStringFree(ref pSsa);

         return retVal;
      }

      /// <summary>
      /// Adds the glyphs that composite glyphs are built from to the in-use table of FontFile[idx].
      /// pGlyphOff holds glyf-relative offsets, so entry g is a glyph's start and entry g+1 is its
      /// end. The component records of a composite are walked until one lacks MORE_COMPONENTS,
      /// names a glyph index of GlyphCount or more, or runs past the glyph's end. Always returns
      /// true.
      /// </summary>
      internal bool UpdateInUseGlyphTable(int idx, int[] pGlyphOff, int GlyphCount)
      {
         int pOffset;
         var pFontData = this.FontFile[idx].FontData;
         int ARGS_ARE_WORDS = 1;
         int WE_HAVE_A_SCALE = 8;
         int MORE_COMPONENTS = 32;
         int WE_HAVE_AN_X_AND_Y_SCALE = 64;
         int WE_HAVE_A_TWO_BY_TWO = 128;

         int pOffset2 = GetFontTablePtr(pFontData, "glyf", out pOffset);
         if (pOffset2 != 0)
         {
            // TotalGlyphs is read again on each pass, so glyphs appended to the list during the
            // loop are visited too.
            for (int i = 0; i < this.FontFile[idx].TotalGlyphs; i++)
            {
               var GlyphIdx = this.FontFile[idx].glyph[i];
               int off = pGlyphOff[GlyphIdx];
               var nextGlyphOff = pGlyphOff[GlyphIdx + 1];
               off += pOffset2;
               var indexGlyph = new pc.ClsGlyph(pFontData, ref off);
               // Glyph header fields are big-endian, so FixShort swaps the contour count before
               // the sign test; a negative count marks a composite.
               var numContours = FixShort(indexGlyph.NumContours);
               if (numContours < 0)
               {
                  int pGlyf = off;

                  while (pGlyf - pOffset2 < pGlyphOff[GlyphIdx + 1])
                  {
                     var cGlyph = new pc.ClsCompoundGlyph(pFontData, ref pGlyf);

                     var cg = FixShort(cGlyph.GlyphIdx);
                     if (cg >= GlyphCount)
                        break;
                     else
                        AddToGlyphTable(IntPtr.Zero, idx, cg, 0, 0, 0);

                     var flags = FixShort(cGlyph.flags);
                     if (False(flags & MORE_COMPONENTS))
                        break;

                     // The two arguments take 4 bytes when ARGS_ARE_WORDS is set (16 bits each)
                     // and 2 bytes otherwise.
                     if (True(flags & ARGS_ARE_WORDS))
                        pGlyf += 4;
                     else
                        pGlyf += 2;

                     // Next comes the optional transform, as the TrueType composite format lays it
                     // out: a 2x2 matrix (8 bytes), separate x and y scales (4 bytes) or one scale
                     // (2 bytes).
                     if (True(flags & WE_HAVE_A_TWO_BY_TWO))
                        pGlyf += 8;
                     else if (True(flags & WE_HAVE_AN_X_AND_Y_SCALE))
                        pGlyf += 4;
                     else if (True(flags & WE_HAVE_A_SCALE))
                        pGlyf += 2;
                  }
               }
            }
         }
         return true;
      }


      internal bool UseEOFillMode()
      {
         this.hMetaDC = GetMetaDC();
         // GetPolyFillMode returns 1 (ALTERNATE) for even-odd filling and 2 (WINDING) for nonzero
         // filling.
         return Win32.GetPolyFillMode(this.hMetaDC) == 1;
      }

      /// <summary>
      /// Checks whether the font can show every character of str at or above 32. When pGlyphs is
      /// given, it also fills a 256-entry table from character code to one-byte glyph index.
      /// Characters are matched against the first cmap table, and any left unmatched are looked up
      /// through GetGlyphIndex on hDC. Returns true only when the final loop passes all StrSize
      /// characters, so an empty string returns true.
      /// </summary>
      internal bool ValidateFontData(IntPtr hDC, byte[] FontData, int FontDataSize,
                      ushort[] str, int StrSize, byte[] pGlyphs)
      {

         var WideGlyph = new bool[StrSize + 1];
         int i;

         if (pGlyphs != null)
         {
            for (i = 0; i < 256; i++)
               pGlyphs[i] = (byte)0;
         }

         for (i = 0; i < StrSize; i++)
            WideGlyph[i] = false;

         int off = 0;
         // The offset table and the directory entries are big-endian, hence FixShort and FixLong
         // on every field.
         var ofs = new pc.ClsOffset(FontData, ref off);

         var cnt = FixShort(ofs.NumTables);

         for (i = 0; i < cnt; i++)
         {
            int off2;

            var pTableDir = new pc.ClsTableDir(FontData, ref off);

            string tag = pTableDir.type;
            int pData = off2 = FixLong(pTableDir.offset);
            int length = FixLong(pTableDir.length);

            // The scan stops at the first table that extends past FontDataSize, so a truncated
            // font is not read beyond its end.
            int more = pData + length;
            if (more > FontDataSize)
               break;
            if (tag == "cmap")
            {
               var cmapHdr = new pc.ClsCmapHdr(FontData, ref pData);
               var nt = FixShort(cmapHdr.NumSubtables);

               // Only cmap version 0 with 0 to 100 subtables is read; anything else ends the scan.
               if (FixShort(cmapHdr.version) != 0 || nt < 0 || nt > 100)
                  break;
               for (int j = 0; j < nt; j++)
               {
                  int lpOff;
                  var cmapSubTable = new pc.ClsCmapSubTable(FontData, ref pData);
                  // Subtable offsets count from the start of the cmap table, which is held in
                  // off2.
                  var pData2 = off2 + (int)FixLong(cmapSubTable.offset);
                  if (pData2 >= FontDataSize)
                     break;

                  var format = pc.MakeUshort(FontData, ref pData2);
                  var formatType = FixShort(format);
                  var PlatformId = FixShort(cmapSubTable.PlatformId);
                  var PlatformSpecId = FixShort(cmapSubTable.PlatformSpecId);

                  // A Windows Unicode subtable (platform 3, encoding 1, format 4) ends the search
                  // when there are no characters to check.
                  if (PlatformId == 3 && PlatformSpecId == 1 && formatType == 4 && StrSize == 0)
                     break;

                  // Format 0 maps each byte code directly to a glyph byte, so every character
                  // below 256 counts as covered.
                  if (formatType == 0)
                  {
                     pData2 = off2 + (int)FixLong(cmapSubTable.offset);
                     var cmapFmt = new pc.ClsCmapFmt(FontData, ref pData2);

                     if (pGlyphs != null)
                     {
                        for (lpOff = 0; lpOff < 256; lpOff++)
                           pGlyphs[lpOff] = cmapFmt.glyphs[lpOff];
                     }

                     for (lpOff = 0; lpOff < StrSize; lpOff++)
                     {
                        if (str[lpOff] < 256)
                           WideGlyph[lpOff] = true;
                     }
                  }
                  else if (formatType == 4)
                  {
                     pData2 = off2 + (int)FixLong(cmapSubTable.offset);
                     ushort lp;
                     var cmapFmt4 = new pc.ClsCmapFmt4(FontData, ref pData2);
                     // The header stores twice the segment count; for example, 20 means 10
                     // segments.
                     int segCount = FixShort(cmapFmt4.SegCount) / 2;
                     // Format 4 stores the end codes first, then a reserved pad word, then the
                     // start codes. So startCode here holds segment ends and endCode holds segment
                     // starts, and the range test below checks start <= ch <= end.
                     int pSegCodeStart = pData2;
                     var startCode = new ushort[segCount + 1];
                     for (i = 0; i < segCount; i++)
                     {
                        lp = pc.MakeUshort(FontData, ref pSegCodeStart);
                        startCode[i] = FixShort(lp);
                     }
                     pc.MakeUshort(FontData, ref pSegCodeStart);
                     var endCode = new ushort[segCount + 1];
                     for (i = 0; i < segCount; i++)
                     {
                        lp = pc.MakeUshort(FontData, ref pSegCodeStart);
                        endCode[i] = FixShort(lp);
                     }
                     for (lpOff = 0; lpOff < StrSize; lpOff++)
                     {
                        if (str[lpOff] >= 32)
                        {
                           int dup;
                           // A character that already appeared earlier in str counts as covered
                           // without another search.
                           for (dup = 0; dup < lpOff; dup++)
                           {
                              if (str[dup] == str[lpOff])
                                 break;
                           }

                           if (dup < lpOff)
                              WideGlyph[lpOff] = true;
                           else
                           {
                              for (i = 0; i < segCount; i++)
                              {
                                 if (endCode[i] <= str[lpOff] && startCode[i] >= str[lpOff])
                                 {
                                    WideGlyph[lpOff] = true;
                                    break;
                                 }
                              }
                              // A character in no segment stops this loop; the remaining
                              // characters are left to the GDI lookup below.
                              if (i == segCount)
                                 break;
                           }
                        }
                     }
                  }
               }
               // Only the first cmap table is examined; the directory scan ends after it.
               break;
            }
         }
         // Unmatched characters at or above 32 fall back to GDI. The loop breaks, making the
         // result false, when there is no DC, when 0xFFFF reports no glyph, or when a code below
         // 256 maps to a glyph too large for the byte table.
         for (i = 0; i < StrSize; i++)
         {
            if (str[i] >= 32 && !WideGlyph[i])
            {
               if (hDC == IntPtr.Zero)
                  break;

               var GlyphIdx = GetGlyphIndex(hDC, str[i]);
               if (GlyphIdx == 0xFFFF)
                  break;
               if (str[i] < 256)
               {
                  if (GlyphIdx >= 256)
                     break;
                  if (pGlyphs != null)
                     pGlyphs[str[i]] = (byte)GlyphIdx;
               }
            }
         }

         return i == StrSize;
      }

      /// <summary>
      /// Writes a subset font's CIDSet stream: one bit per glyph index, most significant bit first,
      /// set for each glyph in use. Returns the new object number. Example: glyphs 0 and 9 give a
      /// size of (9 + 1) / 8 + 1 = 2 bytes, holding 0x80 and 0x40.
      /// </summary>
      private int WriteCIDSetObject(int FontFileIdx)
      {
         pc.ClsPdfOut o = this.pPdf;
         int ObjectNbr = 0;
         bool DoFilters = true;

         string filter = "";
         byte[] pMemC = null;
         if (encrypt)
         {
            DoFilters = true;                /* no alternative yet  */
         }

         var nf = this.FontFile[FontFileIdx].TotalGlyphs;
         var maxGlyphIdx = 0;

         for (int i = 0; i < nf; i++)
         {
            if (this.FontFile[FontFileIdx].glyph[i] > maxGlyphIdx)
               maxGlyphIdx = this.FontFile[FontFileIdx].glyph[i];
         }

         var CIDSetSize = (maxGlyphIdx + 1) / 8 + 1;

         pMemC = new byte[CIDSetSize];

         for (int i = 0; i < CIDSetSize; i++)
            pMemC[i] = (byte)0;

         for (int i = 0; i < nf; i++)
         {
            var bytePtr = this.FontFile[FontFileIdx].glyph[i];
            int index = bytePtr / 8;
            int position = bytePtr % 8;
            pMemC[index] |= (byte)(0x80 >> position);
         }

         // While StreamType is 2, the stream body is built in o.pResource. It is reset to 0 before
         // the object header and dictionary are written.
         o.StreamType = 2;
         o.ResourceLen = 0;
         o.indents = 8;

         if (DoFilters)
         {
            int resLen = 0;
            // A compressed result is copied byte for byte into the char buffer and tagged
            // FlateDecode. An empty result falls back to hex.
            var pRsrc = SsDeflate(pMemC, CIDSetSize, out resLen, false);

            if (resLen > 0)
            {
               o.pResource = new char[resLen];
               for (int i = 0; i < resLen; i++)
               {
                  o.pResource[i] = (char)pRsrc[i];
               }

               o.ResourceLen = resLen;
               filter = "FlateDecode";
            }
            else
            {
               DoFilters = false;
            }
         }

         // On the hex path, each byte becomes two hex digits, the line is flushed every 5000
         // bytes, and > ends the string, as ASCIIHexDecode requires.
         if (!DoFilters)
         {
            int nLitLen = 5000;
            int lpOff2 = 0;

            for (int i = 0; i < CIDSetSize; i++)
            {
               if (lpOff2 >= nLitLen)
               {
                  FlushPdfLine(o);
                  lpOff2 = 0;
               }
               char c = (char)pMemC[i];
               PutPdfHexChar(o, c);
               lpOff2++;
            }

            WritePdfText(o, ">", true);
            filter = "ASCIIHexDecode";
         }

         o.StreamType = 0;
         o.indents = 0;

         ObjectNbr = BeginPdfObject();
         WritePdfText(o, "<<", false);
         // The Length goes through enc.AesLen because this dictionary is written before the body
         // is encrypted below.
         string msg = string.Format("/Filter /{0} /Length {1}",filter, enc.AesLen(o.ResourceLen)); 
         WritePdfText(o, msg, false);

         WritePdfText(o, ">>", true);
         WritePdfTextCrLf(o, "stream", true);

         o.indents = 0;
         // PDF derives each object's key from its object and generation numbers (here 0), so
         // encryption can only run after BeginPdfObject. For AES, the buffer first gets 33 more
         // bytes for the longer output.
         if (encrypt && o.ResourceLen > 0)
         {
            if(DoAes)
               o.pResource = ReAlloc(o.pResource , o.ResourceLen+32+1);
            enc.EncryptString(o.pResource, ref o.ResourceLen, ObjectNbr, 0);
         }

         FlushPdfResource(o);
         WritePdfText(o, "\r\nendstream", true);
         EndPdfObject();

         return ObjectNbr;
      }

      /// <summary>
      /// Writes a ToUnicode-style CMap stream. Each glyph in use is mapped from its 2-byte index to
      /// up to three UTF-16 units taken from MapChar1 to MapChar3, with zero units left out. The
      /// object number is stored in CMapObjNbr and also returned. The body is built, deflated,
      /// encrypted and flushed as in the CIDSet writer.
      /// </summary>
      private int WriteCMapObject(int FontFileIdx, string FontName)
      {
         pc.ClsPdfOut o = this.pPdf;
         int ObjectNbr = 0;
         bool DoFilters = true;

         if (encrypt)
         {
            DoFilters = true;                /* no alterantive yet  */
         }

         o.StreamType = 2;
         o.ResourceLen = 0;
         o.indents = 8;

         WritePdfText(o, "/CIDInit /ProcSet findresource begin", true);
         WritePdfText(o, "12 dict begin", true);
         WritePdfText(o, "begincmap", true);
         WritePdfText(o, "/CIDSystemInfo", true);
         string msg = string.Format("<< /Registry ({0}) /Ordering ({1}) /Supplement 0 >> def",FontName, FontName);
         WritePdfText(o, msg, true);

         msg = string.Format("/CMapName /{0} def",FontName);
         WritePdfText(o, msg, true);
         WritePdfText(o, "/CMapType 2 def", true);
         // One codespace range covers every 2-byte code, matching the 4-digit hex codes written
         // below.
         WritePdfText(o, "1 begincodespacerange", true);
         WritePdfText(o, "<0000> <FFFF>", true);
         WritePdfText(o, "endcodespacerange", true);

         // The CMap syntax allows at most 100 entries per beginbfchar block. Example: 250 glyphs
         // give three blocks of 100, 100 and 50.
         int loopCnt = this.FontFile[FontFileIdx].TotalGlyphs / 100 + 1;
         for (int i = 0; i < loopCnt; i++)
         {
            int start = i * 100;
            int last = (i + 1) * 100;
            if (last > this.FontFile[FontFileIdx].TotalGlyphs)
               last = this.FontFile[FontFileIdx].TotalGlyphs;

            msg = string.Format("{0} beginbfchar",last-start);
            WritePdfText(o, msg, true);
            for (int j = start; j < last; j++)
            {
               var GlyphIdx = this.FontFile[FontFileIdx].glyph[j];
               WritePdfText(o, "<", false);
               PutPdfHexChar(o, (char)(GlyphIdx >> 8));
               PutPdfHexChar(o, (char)(GlyphIdx & 0xFF));
               WritePdfText(o, "> <", false);

               // Example: glyph 0x0024 mapped to U+0041 writes <0024> <0041>. Further units, as in
               // a surrogate pair, go inside the same brackets.
               var c = this.FontFile[FontFileIdx].MapChar1[j];

               PutPdfHexChar(o, (char)(c >> 8));
               PutPdfHexChar(o, (char)(c & 0xFF));

               c = this.FontFile[FontFileIdx].MapChar2[j];

               if (c != 0)
               {
                  PutPdfHexChar(o, (char)(c >> 8));
                  PutPdfHexChar(o, (char)(c & 0xFF));
               }

               c = this.FontFile[FontFileIdx].MapChar3[j];
               if (c != 0)
               {
                  PutPdfHexChar(o, (char)(c >> 8));
                  PutPdfHexChar(o, (char)(c & 0xFF));
               }
               WritePdfText(o, ">", true);
            }
            WritePdfText(o, "endbfchar", true);
         }
         WritePdfText(o, "endcmap", true);
         WritePdfText(o, "CMapName currentdict /CMap defineresource pop", true);
         WritePdfText(o, "end", true);
         WritePdfText(o, "end", true);

         o.StreamType = 0;
         o.indents = 0;

         ObjectNbr = BeginPdfObject();
         this.FontFile[FontFileIdx].CMapObjNbr = ObjectNbr;

         msg = "";
         // Here deflation runs after BeginPdfObject. An empty result leaves the stream
         // uncompressed, with only a Length in the dictionary.
         if (DoFilters)
         {
            int pLen2 = 0;
            var pMem2 = SsDeflate(o.pResource, o.ResourceLen, out pLen2, false);
            if (pLen2 > 0)
            {
               o.pResource = pMem2;
               o.ResourceLen = pLen2;
               msg = string.Format("<</Filter /FlateDecode /Length {0}>>",enc.AesLen(o.ResourceLen));
            }
            else
            {
               DoFilters = false;
            }
         }
         if (!DoFilters)
         {
            msg = string.Format("<</Length {0}>>",enc.AesLen(o.ResourceLen));
         }
         WritePdfTextCrLf(o, msg, true);

         WritePdfTextCrLf(o, "stream", true);

         o.indents = 0;
         if (encrypt && o.ResourceLen > 0)
         {
            if(DoAes)
               o.pResource = ReAlloc(o.pResource , o.ResourceLen+32+1);
            enc.EncryptString(o.pResource, ref o.ResourceLen, ObjectNbr, 0);
         }

         FlushPdfResource(o);
         WritePdfText(o, "\r\nendstream", true);
         EndPdfObject();

         return ObjectNbr;
      }

      internal bool WriteColor(uint color, bool IsForeground)
      {
         return WriteColor2(color, IsForeground, false);
      }

      /// <summary>
      /// Writes a COLORREF, with red in the low byte, as three PDF components from 0 to 1. They are
      /// followed by RG (stroking color) or rg (non-stroking color); with NoOp, only the numbers
      /// are written. Always returns true.
      /// </summary>
      internal bool WriteColor2(uint color, bool IsForeground, bool NoOp)
      {
         string tmp;
         byte red = (byte)(color & 0xFF);
         byte grn = (byte)((color >> 8) & 0xFF);
         byte blu = (byte)((color >> 16) & 0xFF);

         string opFunc = IsForeground ? "RG" : "rg";

         pc.ClsPdfOut o = this.pPdf;

         if (NoOp)
            opFunc = "";

         // Black and white take a short single write, for example "1 1 1 rg ".
         if (red == 0 && grn == 0 && blu == 0)
         {
            tmp = string.Format("0 0 0 {0} ", opFunc);
            WritePdfText(o, tmp, false);
         }
         else if (red == 0xFF && grn == 0xFF && blu == 0xFF)
         {
            tmp = string.Format("1 1 1 {0} ", opFunc);
            WritePdfText(o, tmp, false);
         }
         else
         {
            if (red == 0)
               WritePdfText(o, "0.0 ", false);
            else if (red == 255)
               WritePdfText(o, "1.0 ", false);
            else
            {
               // Other values are scaled into 0 to 1; for example, 128 becomes 128 / 255, about
               // 0.502, before FloatToStr formats it.
               tmp = string.Format("{0} ", FloatToStr(red / 255.0f));
               WritePdfText(o, tmp, false);
            }

            if (grn == 0)
               WritePdfText(o, "0.0 ", false);
            else if (grn == 255)
               WritePdfText(o, "1.0 ", false);
            else
            {
               tmp = string.Format("{0} ", FloatToStr(grn / 255.0f));
               WritePdfText(o, tmp, false);
            }

            if (blu == 0)
               WritePdfText(o, "0.0 ", false);
            else if (blu == 255)
               WritePdfText(o, "1.0 ", false);
            else
            {
               tmp = string.Format("{0} ", FloatToStr(blu / 255.0f));
               WritePdfText(o, tmp, false);
            }

            tmp = string.Format("{0} ", opFunc);
            WritePdfText(o, tmp, false);
         }
         return true;
      }
   }
}
