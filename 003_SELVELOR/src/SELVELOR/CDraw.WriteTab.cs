/*
 * Draws the on-screen form of a tab character at the current pen position, which is kept in the
 * shared Ter.NextX. It looks up the paragraph's tab stop to get a leader flag and claims a span of
 * the given width, moving Ter.NextX past it. On that span it may draw a tab arrow (when paragraph
 * marks are shown), a leader line picked by the flag, and the current font's underline or
 * strike-style lines. The leader flag is held in Ter.TabFlags only during the call and is set back
 * to 0 before returning.
 */
using System.Drawing;

namespace SELVELOR
{
  internal partial class CDraw : COp
  {
    internal bool WriteTab(Graphics gr, int line, int y, int RectY, int height, int BaseHeight, int width)
    {
      int p;
      RECT rect = default;
      byte flagVariable;
      int num;
      Pen pen;
      int index = Ter.PfmtId[Ter.text[line].pfmt].TabId;
      int x = Ter.NextX;
      if (Ter.TerArg.PageMode)
      {
        // In page mode the tab lookup takes x relative to the current frame's text start, so the
        // frame's x and left spacing are removed.
        x -= Ter.frame[Ter.CurFrame].x + Ter.frame[Ter.CurFrame].SpaceLeft;
      }
      // Both integer outputs go into the same variable and are unused; only the leader flag
      // returned here is kept.
      GetTabPos(Ter.text[line].pfmt, Ter.TerTab[index], x, out p, out p, out flagVariable, true);
      Ter.TabFlags = flagVariable;
      Ter.NextTab++;
      rect.left = Ter.NextX;
      // Moves the shared pen position past the tab, so the next segment is drawn after it.
      rect.right = (Ter.NextX = (rect.left + width));
      rect.top = RectY;
      rect.bottom = RectY + height;
      TerTextOut(gr, Ter.NextX, y, rect, null, 0, null, 0);
      if (Ter.ShowParaMark)
      {
        int num2 = 10;
        int num3 = 4;
        Point[] array = new Point[3];
        // Centres an arrow 10 wide in the span; for left 100 and right 140 this gives 115 to 125.
        int num4 = rect.left + (rect.right - rect.left) / 2 - num2 / 2;
        if (num4 < rect.left)
        {
          num4 = rect.left;
          num2 = rect.right - rect.left;
        }
        int num5 = num4 + num2;
        if (num5 > rect.right)
        {
          num5 = rect.right;
        }
        // Skips the arrow when the span is too narrow; with zero width the start is clamped to
        // 100, the end is 100, and 0 > 0 fails.
        if (num5 - num4 > num2 / 2)
        {
          // Arrow sits two-thirds down the base height, and at least one pixel below the top.
          int num6 = rect.top + 2 * BaseHeight / 3;
          if (num6 <= rect.top)
          {
            num6 = rect.top + 1;
          }
          DrawShadowLine(gr, num4, num6, num5, num6, Pens.Black, null);
          array[0].X = num5;
          array[0].Y = num6;
          array[1].X = num5 - num3;
          if (array[1].X < rect.left)
          {
            array[1].X = rect.left;
          }
          array[1].Y = num6 - num3 / 2;
          array[2].X = num5 - num3;
          if (array[2].X < rect.left)
          {
            array[2].X = rect.left;
          }
          array[2].Y = num6 + num3 / 2;
          // In right-to-left screens each arrow point is mirrored by RtlX, using the current
          // screen segment if one exists, else an empty segment.
          if (Ter.ScrRtl)
          {
            for (int v = 0; v < 3; v++)
            {
              ref Point reference = ref array[v];
              int x2 = array[v].X;
              int num7 = 0;
              int curFrame = Ter.CurFrame;
              tc.StrLineSeg str;
              if (True(Ter.pScrSeg))
              {
                str = Ter.pScrSeg[Ter.CurScrSeg];
              }
              else
              {
                tc.StrLineSeg strLineSeg = default(tc.StrLineSeg);
                str = strLineSeg;
              }
              reference.X = RtlX(x2, num7, curFrame, str);
            }
          }
          OurFillPolygon(gr, Brushes.Black, Color.Black, array);
        }
      }
      if (Ter.TabFlags == 1)
      {
        // The leader line is clamped inside the span, from RectY+1 to one pixel above the bottom.
        num = RectY + BaseHeight;
        if (num <= RectY)
        {
          num = RectY + 1;
        }
        if (num >= rect.bottom)
        {
          num = rect.bottom - 1;
        }
        DrawDottedLine(gr, rect.left, num, rect.right, num, Ter.CurForeColor);
      }
      else if (Ter.TabFlags == 2)
      {
        pen = new Pen(Ter.CurForeColor);
        num = RectY + BaseHeight - 2;
        if (num <= RectY)
        {
          num = RectY + 1;
        }
        if (num >= rect.bottom)
        {
          num = rect.bottom - 1;
        }
        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        DrawShadowLine(gr, rect.left, num, rect.right, num, pen, null);
        pen.Dispose();
      }
      else if (Ter.TabFlags == 4)
      {
        // Pen width is 1 when font style bit 2 is set, else 0.
        pen = new Pen(Ter.CurForeColor, True(Ter.TerFont[Ter.CurFmtId].style & 2) ? 1f : 0f);
        num = RectY + BaseHeight;
        if (num <= RectY)
        {
          num = RectY + 1;
        }
        if (num >= rect.bottom)
        {
          num = rect.bottom - 1;
        }
        DrawShadowLine(gr, rect.left, num, rect.right, num, pen, null);
        if (True(Ter.TerFont[Ter.CurFmtId].style & 256))
        {
          num += 2;
          DrawShadowLine(gr, rect.left, num, rect.right, num, pen, null);
        }
        pen.Dispose();
      }
      if (!HiddenText(Ter.CurFmtId))
      {
        Color color = IsSameColor(Ter.TerFont[Ter.CurFmtId].UlineColor, tc.CLR_AUTO) ? Ter.CurForeColor : Ter.TerFont[Ter.CurFmtId].UlineColor;
        pen = new Pen(color, 0f);
        // The mask joins bits 1 and 1048576; each bit set draws its own line at the same height,
        // solid for 1 and dotted for 1048576.
        if (True(Ter.TerFont[Ter.CurFmtId].style & 1048577))
        {
          int num2 = RectY + BaseHeight + Ter.ScrYOffset + 1;
          if (num2 >= rect.bottom)
          {
            num2 = rect.bottom - 1;
          }
          if (True(Ter.TerFont[Ter.CurFmtId].style & 1))
          {
            DrawShadowLine(gr, rect.left, num2, rect.right, num2, pen, null);
          }
          if (True(Ter.TerFont[Ter.CurFmtId].style & 1048576))
          {
            DrawDottedLine(gr, rect.left, num2, rect.right, num2, color);
          }
        }
        else if (True(Ter.TerFont[Ter.CurFmtId].style & 256))
        {
          // These two lines are placed from y and the font's own base height, not from RectY.
          DrawShadowLine(gr, rect.left, y + Ter.TerFont[Ter.CurFmtId].BaseHeight, rect.right, y + Ter.TerFont[Ter.CurFmtId].BaseHeight, pen, null);
          DrawShadowLine(gr, rect.left, y + Ter.TerFont[Ter.CurFmtId].BaseHeight + 2, rect.right, y + Ter.TerFont[Ter.CurFmtId].BaseHeight + 2, pen, null);
        }
        else if (True(Ter.TerFont[Ter.CurFmtId].style & 8))
        {
          num = RectY + BaseHeight + Ter.ScrYOffset + 1;
          // Raises the line by a third of the font's base height; for 15 this gives 15/2=7,
          // 7*2/3=4, with a minimum of 1.
          int num3 = Ter.TerFont[Ter.CurFmtId].BaseHeight / 2 * 2 / 3;
          if (num3 < 1)
          {
            num3 = 1;
          }
          num -= num3;
          if (num >= rect.bottom)
          {
            num = rect.bottom - 1;
          }
          DrawShadowLine(gr, rect.left, num, rect.right, num, pen, null);
        }
        pen.Dispose();
      }
      // Clears the flag so later segments do not reuse this tab's leader type.
      Ter.TabFlags = 0;
      return true;
    }
  }
}
