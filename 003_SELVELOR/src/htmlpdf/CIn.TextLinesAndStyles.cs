using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using SELVELOR;

namespace htmlpdf
{
  partial class CIn: COp
  {
    /// <summary>
    /// Appends one run of text for a group, or queues it as a table caption. The font id is always
    /// built. A paragraph id is built only when some paragraph property differs from its default;
    /// otherwise ParaId stays 0. Always returns true.
    /// </summary>
    internal bool ImportHtmlTextLine(
      hc.ClsHtmlGroup group, string text)
    {
      int ParaId = 0;
      int ListBulletId = 0;
      hc.ClsHtml hi = group.html;
      bool ReadOnly;
      hc.ClsHtmlTable table;

      ReadOnly = tern.TerGetReadOnly();

      table = GetTablePtr(hi);
      // A lone space in an unordered list set in Symbol or Wingdings is dropped: nothing is
      // appended and no state changes.
      if (!(text.Length == 1 && text[0] == ' ' &&
        group.ListType == hc.HTM_LIST_UNORDER &&
        (strcmpi(group.FontFace, "Symbol") == 0 ||
        strcmpi(group.FontFace, "wingdings") == 0)))
      {
        int PointSize = group.PointSize;
        // A single form-cell character in a short table row gets a point size no larger than
        // RowHeight/20. Example: RowHeight 160 gives 8, so a size of 0 becomes 8, 12 is cut to 8,
        // and 6 stays.
        if (hi.InTable && table.RowHeight > 0
            && table.RowHeight < 180 && text.Length == 1
            && text[0] == tc.FORM_CELL)
        {
          if (PointSize == 0)
            PointSize = MulDiv(table.RowHeight, 1, 20);
          else if (PointSize > table.RowHeight / 20)
            PointSize = table.RowHeight / 20;

        }

        SetTextCharSet(hi, text);

        int font = group.font;
        // This ORs into the group's own style, so later text in the same group stays invisible
        // too.
        if (group.HiddenTblRow)
          group.style |= HTF_Invisible;

        int FontId = RetrieveFont(
          font, group.style, group.TextColor, group.TextBkColor, group.InAnchor,
          group.FontSize, PointSize, group.FontFace,
          hi.CurCharSet, group.expand);

        // Order matters: the field font and the flow font each build on the previous id.
        // OverrideFontId is applied last and replaces all of them.
        if (hi.FieldId > 0)
          FontId = tern.TerGetFieldFont(FontId, (int)hi.FieldId, hi.FieldCode);

        if (group.CharFlow != 0)
          FontId = tern.TerGetFlowFont(FontId, group.CharFlow);

        if (group.OverrideFontId > 0)
          FontId = group.OverrideFontId;

        if (group.InAnchor)
          hi.AnchorTextFound = true;

        hi.group[group.ListGroupIndex].ListTextWritten = true;

        bool right;
        int ListTextAlign;

        if (group.ListId != 0
                 && True(group.AuxFlags & HTF_LIST_BIT))
        {
          right = (group.ListType == hc.HTM_LIST_UNORDER);
          // Level 1 maps to 1, level 2 to 2, and any deeper level to 3. The value reaches
          // TerCreateListBulletId2 only for unordered lists not aligned with 1; every other case
          // passes -1.
          ListTextAlign =
              (group.ListLevel == 1) ? 1 :
              (group.ListLevel == 2) ? 2 : 3;

          if (True(e.HtsFlags & e.HTS_FLAG_USE_LEFT_LIST_TEXT_ALIGN))
            ListTextAlign = 1;

          ListBulletId = tern.TerCreateListBulletId2(group.ListOrId,
            group.ListLevel - 1,
            right && ListTextAlign != 1 ? ListTextAlign : -1);

        }

        int LeftIndent = group.LeftIndent;
        // Symbol-font list text inside a table loses TABLE_LIST_INDENT of indent. The result is
        // clamped so the indent never goes negative.
        if (group.font == hc.PFONT_SYMBOL && hi.InTable)
          LeftIndent -= e.TABLE_LIST_INDENT;

        if (LeftIndent < 0)
          LeftIndent = 0;


        // After a deleted break the text continues the previous paragraph. Its id is reused and
        // none of the properties below are applied.
        if (hi.LastBreakDeleted)
        {
          ParaId = hi.LastPfmt;
        }
        else if (group.SpaceBefore != 0 || group.SpaceAfter != 0 ||
          group.SpaceBetween != 0 || group.FirstIndent != 0 ||
          LeftIndent != 0 || group.RightIndent != 0 || group.shading != 0 ||
          group.ParaFlags != 0 || hi.InTable || group.ParaFlags1 != 0 ||
          group.AuxFlags != 0 || ListBulletId > 0 || group.ParaAux1Id != 0 ||
          group.ListId != 0 || group.ParaWidth > 0 || group.ParaHeight > 0 ||
          group.ParaFlow != 0 || group.ParaBkColor != tc.CLR_WHITE ||
          group.ParaBorderColor != tc.CLR_BLACK || group.DivId != 0)
        {
          int ShadingValue;

          if (group.ParaAux1Id != 0)
            tern.TerSetNextParaAux1Id(group.ParaAux1Id);

          // Cleared after use so the aux id attaches to this paragraph only, not to the next one
          // built from this group.
          group.ParaAux1Id = 0;

          // Form shading replaces the group's shading only for HTF_LIST_BIT_1_ONLY paragraphs,
          // only while the document is editable, and only when HTS_FLAG_NO_FORM_SHADING is off.
          if (True(group.AuxFlags & HTF_LIST_BIT_1_ONLY)
              && ReadOnly == false && !True(e.HtsFlags & e.HTS_FLAG_NO_FORM_SHADING))
            ShadingValue = tc.FORM_SHADING;
          else
            ShadingValue = group.shading;

          ParaId = tern.TerCreateParaIdEx(-1, true, LeftIndent, group.RightIndent,
              group.FirstIndent, 0, 0, group.AuxFlags, ShadingValue,
              group.ParaFlags1, group.SpaceBefore, group.SpaceAfter,
              group.SpaceBetween, group.ParaFlags, ListBulletId,
              group.ParaBkColor);

          // Each setter returns a new id. The result must be fed into the next call, or the
          // earlier property is lost.
          if (group.ParaWidth > 0 || group.ParaHeight > 0)
            ParaId = tern.TerSetParaIdWidthHeight(ParaId,
                 group.ParaWidth, group.ParaHeight);

          if (group.ParaFlow != 0)
            ParaId = tern.TerSetParaIdTextFlow(ParaId, group.ParaFlow);

          if (group.ParaBorderColor != hc.CLR_BLACK)
            ParaId = tern.TerSetParaIdBorderColor(ParaId,
                group.ParaBorderColor, group.ParaBorderSpace);

          if (group.DivId != 0)
            ParaId = tern.TerSetParaIdDiv(ParaId, group.DivId);

        }
        if (hi.InTable && table.SaveCaption)
        {
          // table caption must be put into associated cell

          hc.ClsCaption vCaption = new hc.ClsCaption();
          vCaption.pText = text;
          vCaption.FontId = FontId;
          vCaption.ParaId = ParaId;
          vCaption.pNext = null;
          // Captions form a singly linked list in arrival order. pCapLast always points at the
          // tail, so appending never walks the list.
          if (True(table.pCapFirst))
          {
            table.pCapLast.pNext = vCaption;
            table.pCapLast = vCaption;
          }
          else
            table.pCapFirst = table.pCapLast = vCaption;
        }
        else
        {
          int EmbedCellId = 0;
          int TableLevel;

          TableLevel = hi.TableLevel;
          // The table level is clamped to MAXTABLELEVEL-1. Text in a div opened inside a table
          // attaches to the enclosing level. A level below 0 means no table, so EmbedCellId stays
          // 0.
          if (TableLevel >= MAXTABLELEVEL)
            TableLevel = MAXTABLELEVEL - 1;

          if (True(hi.flags & HTF_DIV_OPENED) && hi.InTable)
            TableLevel--;

          if (TableLevel >= 0)
            EmbedCellId = hi.table[TableLevel].CellId;

          tern.TerAppendTextEx2(text, FontId, ParaId, EmbedCellId,
                   group.ParaFID, group.InsertBefCell,
                   group.InsertBefFrame, false);

          hi.LastFID = group.ParaFID;

        }
      }

      return true;
    }   // ImportHtmlTextLine

    /// <summary>
    /// Sets a form control's initial text and selection from the field data. Types not listed leave
    /// the control as it is. Always returns true.
    /// </summary>
    internal bool InitControl(hc.ClsField fld)
    {
      switch (fld.type)
      {
        case tc.TFLD_TYPE_TEXT:
        case tc.TFLD_TYPE_TEXTAREA:
  	    case tc.TFLD_TYPE_PASSWORD:
          {
            int fontsize;

            fontsize = 10;
            TextBox ctl = (TextBox)fld.ctl;
            if (True(fld.pData))
            {
              string value = fld.pData;
              if (value.Length >= 2 && 
                value[0] == '\r' && value[1] == '\n')
                value = value.Substring(1);
              ctl.Text = value;
            }
            else
              ctl.Text = "";

            if (fld.type == tc.TFLD_TYPE_TEXTAREA)
            {
              // The font is disposed together with the control. The box only grows, never shrinks.
              // Each line takes (10+3)*20 = 260 twips, converted to screen units, and the total
              // height is capped at 8*ScrResY.
              Font fnt = new Font("Courier New", fontsize);
              ctl.Font = fnt;
              ctl.Disposed += (s, a) => fnt.Dispose();
              int ln = ctl.Lines.Length;
              int nh = ln * (int)TwipsToScrX((fontsize + 3) * 20);

              if (nh > 8 * e.ScrResY)
                nh = 8 * e.ScrResY;

              if (nh > ctl.Height)
                ctl.Height = nh;
            }
           }
           break;
        case tc.TFLD_TYPE_RADIO:
          {
            RadioButton ctl = (RadioButton)fld.ctl;
            ctl.Text = fld.pData;
            ctl.Checked = True(fld.iData);
          }
          break;
        case tc.TFLD_TYPE_CHECKBOX:
          {
            CheckBox ctl = (CheckBox)fld.ctl;
            ctl.Text = fld.pData;
            ctl.Checked = True(fld.iData);
          }
          break;
        case tc.TFLD_TYPE_BUTTON:
          {
            Button ctl = (Button)fld.ctl;
            if (True(fld.pData))
              ctl.Text = fld.pData;
            else
              ctl.Text = "Submit";
          }
          break;
        case tc.TFLD_TYPE_RESET:
          {
            Button ctl = (Button)fld.ctl;
            if (True(fld.pData))
              ctl.Text = fld.pData;
            else
              ctl.Text = "Reset";
          }
          break;
        case tc.TFLD_TYPE_SELECT:
          {
            int j;
            hc.ClsSelectItem []items = fld.pItem;
            // iData holds the last item index, so count is one more. items must have at least that
            // many entries.
            int count = fld.iData + 1;
            bool dl = true;
            bool selected = false;
            // A size above 1 means a list box; otherwise the control is a combo box.
            if (fld.size > 1)
              dl = false;
            if (!dl)
            {
              ListBox ctl = (ListBox)fld.ctl;
              // Multi-select boxes are cleared first so that only the flagged items end up
              // selected. If no item is flagged, the first one is selected.
              if (fld.multiple)
              {
                for (j = 0; j < count; j++)
                  ctl.SetSelected(j, false);
              }
              for (j = 0; j < count; j++)
              {
                if (items[j].selected)
                {
                  if (fld.multiple)
                    ctl.SetSelected(j, true);
                  else
                    ctl.SelectedIndex = j;
                  selected = true;
                }
              }
              if (!selected && count > 0)
              {
                if (fld.multiple)
                  ctl.SetSelected(0, true);
                else
                  ctl.SelectedIndex = 0;
              }
            }
            else
            {
              ComboBox ctl = (ComboBox)fld.ctl;
              // A combo box keeps only the first flagged item.
              for (j = 0; j < count; j++)
              {
                if (items[j].selected)
                {
                  ctl.SelectedIndex = j;
                  selected = true;
                  break;
                }
              }
              if (!selected && ctl.Items.Count > 0)
                ctl.SelectedIndex = 0;
            }
          }
          break;
      }
      return true;

    }   // InitControl

    /// <summary>
    /// Returns the picture id, or 0 when the picture is filtered, cannot be found or fails to
    /// insert. A reference such as "url(./a.png)" is reduced to "a.png" before lookup.
    /// </summary>
    internal int InsertHtmlPict(
        string pFile, int align)
    {
      int ret;
      int PictId = 0;
      bool IsTemp = false;
      string PathBuf;

      PathBuf = pFile;
      PathBuf = PathBuf.Trim(); 
      int len = PathBuf.Length;
      if (PathBuf.StartsWith("url(") && PathBuf.EndsWith(")"))
        PathBuf = PathBuf.Substring(4, len - 4 - 1);
      len = PathBuf.Length;
      if (PathBuf.StartsWith("./"))
        PathBuf = PathBuf.Substring(2);

      // The handler may rewrite the path. PICT_FILTERED skips the picture without inserting
      // anything.
      ret = e.FirePicture(ref PathBuf);
      if (ret == hc.PICT_FILTERED)
        return 0;

      // LocatePicture runs only when the handler left the picture unresolved, or when either the
      // path or the document is on http. Otherwise the path is used as given.
      if ((ret == hc.PICT_NONE || e.HtsIsHttpFile(PathBuf) ||
           e.HtsIsHttpFile(e.FileName))
         && !LocatePicture(ref PathBuf, out IsTemp)
      ) return 0;

      PictId = tern.TerInsertPictureFile(PathBuf,
        false, align, false/*shape*/);

      if (PictId == 0)
      {
        if (IsTemp)
          System.IO.File.Delete(PathBuf);

        return 0;
      }

      // A downloaded temp copy is deleted whether or not the insert succeeded.
      if (IsTemp)
        System.IO.File.Delete(PathBuf);
      return PictId;

    }   // InsertHtmlPict

    /// <summary>
    /// Case-insensitive match of a whole entry in a comma-separated list. Wrapping both strings in
    /// commas stops partial matches: "bold,italic" does not contain "old". Spaces are not trimmed,
    /// so "bold, italic" does not match "italic".
    /// </summary>
    internal bool IsWordInList(string WordList, string word)
    {
      string l1 = ("," + WordList + ",").ToLower();
      string w1 = ("," + word + ",").ToLower();

      if (l1.Length < w1.Length)
       return false;
      int pos = l1.IndexOf(w1);
      if (pos >= 0)
        return true;
      else
        return false;
    }   // IsWordInList


    /// <summary>
    /// Only the last line is checked. An empty last line returns before LineBreak is reset, and a
    /// document with no lines leaves it set as well.
    /// </summary>
    internal bool LineBreakToPara(hc.ClsHtml html)
    {
      tc.StrTerField fi;
      tern.GetTerFields(out fi);

      int actual = fi.TotalLines - 1;  // last TER line
      if (actual >= 0)
      {
        tern.GetTerFieldsAlt(out fi, actual);

        string LineBuf;
        int[] fId;
        int slen = tern.TerGetLine(actual, out LineBuf, out fId);
        if (slen == 0)
          return true;

        if (LineBuf[slen - 1] == tc.FORM_LINEBREAK)
        {
          LineBuf = LineBuf.Substring(0, slen - 1) + '\u0015';
          tern.TerSetLine(actual, LineBuf, null);
        }
        html.LineBreak = false;
      }
      return true;
    }

    internal bool LoadStyle(hc.ClsHtml html)
    {
      string pStyle;
      char[] ptr = null;
      hc.ClsHtsStyle hss = new hc.ClsHtsStyle();
      int slen;
      int i, j;
      char c;
      string cbuf = null;

      if (e.pStyleBuf == null) return true;

      slen = e.pStyleBuf.Length;
      if (slen == 0)
      {
        e.pStyleBuf = null;
        return true;
      }
      ptr = new char[slen + 1];

      i = j = 0;
      while (i < slen)
      {
        char ch = e.pStyleBuf[i];
        if (ch == '<' && i + 3 < slen &&
             e.pStyleBuf[i + 1] == '!' &&
             e.pStyleBuf[i + 2] == '-' &&
             e.pStyleBuf[i + 3] == '-'
           )
        {
          // Together with the i++ at the end of the loop, this skips all four characters. The
          // "-->" branch skips three.
          i += 3;
        }
        else if (ch == '-' && i + 2 < slen &&
             e.pStyleBuf[i + 1] == '-' &&
             e.pStyleBuf[i + 2] == '>'
           )
        {
          i += 2;
        }
        else if (ch == '/' && i + 1 < slen && (e.pStyleBuf[i + 1] == '*'))
        {
          i += 2;
          // An unclosed comment swallows the rest of the buffer.
          while (i < slen)
          {
            if (e.pStyleBuf[i] == '*' && i + 1 < slen &&
                e.pStyleBuf[i + 1] == '/')
            {
              i++;
              break;
            }
            i++;
          }
        }
        else
        {
          ptr[j] = e.pStyleBuf[i];
          j++;
        }
        i++;
      }
      cbuf = new string(ptr, 0, slen);

      for (i = 0; i < slen; i++)
      {
        pStyle = cbuf;

        c = pStyle[i];
        switch (c)
        {
          case ' ':
          case '\t':
            continue;
        }

        // The link passed on starts at the word "import" and ends before ';'. If GetNestedStyles
        // returns false, the text is then scanned as a selector starting from the ';'.
        if (c == '@' && String.Compare(pStyle.Substring(i + 1), 0, "import", 0, 6) == 0)
        {
          string ImportLink = "";
          int firstp = i + 1;
          i++;
          while (i < slen)
          {
            if (pStyle[i] == ';')
              break;
            i++;
          }
          if (i > firstp)
          {
            ImportLink = pStyle.Substring(firstp, i - firstp);
            if (GetNestedStyles(html, ImportLink))
              continue;
          }

        }
        else if (c == '@' && String.Compare(pStyle.Substring(i + 1), 0, "media", 0, 5) == 0)
        {
          // DoMediaScript returns the index to continue from.
          i = DoMediaScript(html, pStyle, i, slen);
          continue;
        }

        int p1 = i;
        while (i < slen)
        {
          if (pStyle[i] == '{')
            break;
          i++;
        }

        // A missing '{' or an empty selector ends parsing, and the rest of the buffer is ignored.
        if (i == slen)
          break;
        int len1 = i - p1;
        if (len1 <= 0)
          break;
        int p2 = i + 1;
        while (i < slen)
        {
          if (pStyle[i] == '}')
            break;
          i++;
        }
        int len2 = i - p2;

        // The body is parsed first because ExtractStyles needs its properties. An unclosed body
        // runs to the end of the buffer.
        GetStyleProps(html, pStyle.Substring(p2), len2, out hss);
        ExtractStyles(html, pStyle.Substring(p1), len1, hss);
      }

      e.pStyleBuf = null;
      return true;

    }   // LoadStyle


    /// <summary>
    /// Turns a picture reference into an existing local file. http pictures, and relative paths in
    /// an http document, are downloaded to a temp file and IsTempFile is set; the caller deletes
    /// that file. Returns false when a download fails or the local file is missing.
    /// </summary>
    internal bool LocatePicture(ref string path, out bool IsTempFile)
    {
      string tmp;
      string fname = "";
      int thid = System.Threading.Thread.CurrentThread.GetHashCode();
      IsTempFile = false;

      string path1 = path;

      // extract filename extension
      int len = path1.Length;
      {
        int k;
        for (k = len - 1; k >= 0; k--)
          if (path1[k] == '.')
            break;
        // The extension is kept only when it has at most three characters after the dot: "a.png"
        // keeps ".png", while "a.jpeg" keeps nothing.
        if (k > 0 && k + 4 >= len)
          fname = path1.Substring(k);
      }

      // A dot inside a directory name, as in "x.d/pic", yields ".unk".
      if (fname.IndexOf("/") >= 0)
        fname = ".unk";

      if (e.HtsIsHttpFile(path))
      {
        // Temp names depend only on the thread's hash code and the extension. For example,
        // ProjectDir "C:\p", hash 12 and ".png" give "C:\p\hts_tmp12.png". A second download on
        // the same thread reuses that name, so each file must be consumed first.
        if (e.ProjectDir.Length > 0)
          tmp = e.ProjectDir + "\\hts_";
        else
        {
          tmp = "";
          if (strcmpi(e.DefBasePictFile, "HTS_") == 0)
            tmp += ".\\";
          tmp += e.DefBasePictFile;
        }
        tmp += ("tmp" + thid.ToString() + fname);
        if (!e.HtsInternetGet(path, tmp, true))
          return false;
        path = tmp;
        IsTempFile = true;
        return true;
      }

      // remove start //localhost
      path1 = path;
      // The match is case-insensitive, and both the prefix and the slash after it are removed.
      if (path1.ToUpper().IndexOf("//LOCALHOST") == 0)
      {
        path1 = path;
        path = path1.Substring("//LOCALHOST/".Length);
      }

      if (e.HtsIsHttpFile(e.FileName) && !e.HtsIsLocalFile(path))
      {
        // construct url
        MakeHttpPath(e.FileName, path, out path1);
        if (e.ProjectDir.Length > 0)
          tmp = e.ProjectDir + "\\hts_";
        else
        {
          tmp = "";
          if (strcmpi(e.DefBasePictFile, "HTS_") == 0)
            tmp += ".\\";
          tmp += e.DefBasePictFile;
        }
        tmp += ("tmp" + thid.ToString() + fname);
        if (!e.HtsInternetGet(path1, tmp, true))
        {
          return false;
        }
        path = tmp;
        IsTempFile = true;
      }
      else
      {
        // A directory part counts as absolute only with a drive colon, a "//" or a leading "\\".
        // Anything else is treated as relative.
        tern.TerGetDir(path, out path1);
        if (path1.Length > 0)
        {
          bool drv = false;
          len = path1.Length;
          int k;

          for (k = len - 1; k >= 0; k--)
          {
            if (path1[k] == ':') drv = true;
            if (path1[k] == '/' && k > 0 && path1[k - 1] == '/') drv = true;
            if (drv) break;
          }
          if (!drv && len >= 2 && path1[0] == '\\' && path1[1] == '\\')
            drv = true;
          if (!drv)
            path1 = "";
        }
        // Relative paths are joined to the document's directory. If there is none, they are joined
        // to ProjectDir, adding a separator when needed.
        if (path1.Length == 0 && path.Length > 0)
        {
          tern.TerGetDir(e.FileName, out path1);
          if (path1.Length > 0)
          {
            path1 += path;
            path = path1;
          }
          else if (e.ProjectDir.Length > 0)
          {
            if (IsSlash(path[0]))
              path = e.ProjectDir + path;
            else
              path = e.ProjectDir + SlashStr(e.ProjectDir) + path;
          }
        }
        if (!System.IO.File.Exists(path))
        {
          return false;
        }

      }
      return true;

    }   // LocatePicture

    /// <summary>
    /// Spaces and hyphens become underscores: "font-size x" becomes "font_size_x". Always returns
    /// true.
    /// </summary>
    internal bool NormalizeName(ref string name)
    {
      System.Text.StringBuilder s1 =
          new System.Text.StringBuilder(name);
      for (int k = 0; k < s1.Length; k++)
      {
        if (s1[k] == ' ')
          s1[k] = '_';
        if (s1[k] == '-')
          s1[k] = '_';
      }
      name = s1.ToString();
      return true;

    }   // NormalizeName

    /// <summary>
    /// Accepts a colour name, rgb(r,g,b) or hex. Empty input gives white with IsColor false. Names,
    /// including "transparent" (white), set IsColor true.
    /// </summary>
    internal Color OldExtractColor2(string str, out bool IsColor)
    {
      int start = 0;
      int[] color = new int[3];

      IsColor = false;
      str = str.Trim();
      if (str == "")
        return tc.CLR_WHITE;

      IsColor = true;
      // These literals keep red in the low byte: "red" is 0x0000ff and "blue" is 0xff0000.
      if (OurCmp(str, "aqua")) return ToColor(0xffff00);
      if (OurCmp(str, "black")) return ToColor(0);
      if (OurCmp(str, "blue")) return ToColor(0xff0000);
      if (OurCmp(str, "fuchsia")) return ToColor(0xff00ff);
      if (OurCmp(str, "gray")) return ToColor(0x808080);
      if (OurCmp(str, "grayText")) return ToColor(0x808080);
      if (OurCmp(str, "darkgray")) return ToColor(0xa9a9a9);
      if (OurCmp(str, "darkslategray")) return ToColor(0x4f4f2f);
      if (OurCmp(str, "lightgray")) return ToColor(0xc0c0c0);
      if (OurCmp(str, "green")) return ToColor(0x008000);
      if (OurCmp(str, "lime")) return ToColor(0x00ff00);
      if (OurCmp(str, "maroon")) return ToColor(0x000080);
      if (OurCmp(str, "navy")) return ToColor(0x800000);
      if (OurCmp(str, "olive")) return ToColor(0x008080);
      if (OurCmp(str, "purple")) return ToColor(0x800080);
      if (OurCmp(str, "red")) return ToColor(0x0000ff);
      if (OurCmp(str, "silver")) return ToColor(0xc0c0c0);
      if (OurCmp(str, "teal")) return ToColor(0x808000);
      if (OurCmp(str, "white")) return ToColor(0xffffff);
      if (OurCmp(str, "yellow")) return ToColor(0x00ffff);
      if (OurCmp(str, "aliceblue")) return ToColor(0xfff8f0);
      if (OurCmp(str, "aquamarine")) return ToColor(0xd4ff7f);
      if (OurCmp(str, "beige")) return ToColor(0xdcf5f5);
      if (OurCmp(str, "blanchedalmond")) return ToColor(0xcdebff);
      if (OurCmp(str, "brown")) return ToColor(0x2a2aa5);
      if (OurCmp(str, "cadetblue")) return ToColor(0xa09e5f);
      if (OurCmp(str, "chocolate")) return ToColor(0x1e69d2);
      if (OurCmp(str, "cornflowerblue")) return ToColor(0xed9564);
      if (OurCmp(str, "crimson")) return ToColor(0x3614dc);
      if (OurCmp(str, "darkblue")) return ToColor(0x8b0000);
      if (OurCmp(str, "darkgoldenrod")) return ToColor(0x0b86b8);
      if (OurCmp(str, "darkgreen")) return ToColor(0x006400);
      if (OurCmp(str, "darkmagenta")) return ToColor(0x8b008b);
      if (OurCmp(str, "darkorange")) return ToColor(0x008cff);
      if (OurCmp(str, "darkred")) return ToColor(0x00008b);
      if (OurCmp(str, "darkseagreen")) return ToColor(0x8fbc8f);
      if (OurCmp(str, "darkslategrey")) return ToColor(0x4f4f2f);
      if (OurCmp(str, "darkviolet")) return ToColor(0xd30094);
      if (OurCmp(str, "deepskyblue")) return ToColor(0xffbf00);
      if (OurCmp(str, "dodgerblue")) return ToColor(0xff901e);
      if (OurCmp(str, "floralwhite")) return ToColor(0xf0faff);
      if (OurCmp(str, "gainsboro")) return ToColor(0xdcdcdc);
      if (OurCmp(str, "antiquewhite")) return ToColor(0xd7ebfa);
      if (OurCmp(str, "azure")) return ToColor(0xfffff0);
      if (OurCmp(str, "bisque")) return ToColor(0xc4e4ff);
      if (OurCmp(str, "blueviolet")) return ToColor(0xe22b8a);
      if (OurCmp(str, "burlywood")) return ToColor(0x87b8de);
      if (OurCmp(str, "chartreuse")) return ToColor(0x00ff7f);
      if (OurCmp(str, "coral")) return ToColor(0x507fff);
      if (OurCmp(str, "cornsilk")) return ToColor(0xdcf8ff);
      if (OurCmp(str, "cyan")) return ToColor(0xffff00);
      if (OurCmp(str, "darkcyan")) return ToColor(0x8b8b00);
      if (OurCmp(str, "darkgrey")) return ToColor(0xa9a9a9);
      if (OurCmp(str, "darkkhaki")) return ToColor(0x6bb7bd);
      if (OurCmp(str, "darkolivegreen")) return ToColor(0x2f6b55);
      if (OurCmp(str, "darkorchid")) return ToColor(0xcc3299);
      if (OurCmp(str, "darksalmon")) return ToColor(0x7a96e9);
      if (OurCmp(str, "darkslateblue")) return ToColor(0x8b3d48);
      if (OurCmp(str, "darkturquoise")) return ToColor(0xd1ce00);
      if (OurCmp(str, "deeppink")) return ToColor(0x9314ff);
      if (OurCmp(str, "dimgrey")) return ToColor(0x696969);
      if (OurCmp(str, "firebrick")) return ToColor(0x2222b2);
      if (OurCmp(str, "forestgreen")) return ToColor(0x228b22);
      if (OurCmp(str, "ghostwhite")) return ToColor(0xfff8f8);
      if (OurCmp(str, "gold")) return ToColor(0x00d7ff);
      if (OurCmp(str, "greenyellow")) return ToColor(0x2fffad);
      if (OurCmp(str, "hotpink")) return ToColor(0xb469ff);
      if (OurCmp(str, "indigo")) return ToColor(0x82004b);
      if (OurCmp(str, "khaki")) return ToColor(0x8ce6f0);
      if (OurCmp(str, "lavenderblush")) return ToColor(0xf5f0ff);
      if (OurCmp(str, "lemonchiffon")) return ToColor(0xcdfaff);
      if (OurCmp(str, "lightcoral")) return ToColor(0x8080f0);
      if (OurCmp(str, "lightgoldenrodyellow")) return ToColor(0xd2fafa);
      if (OurCmp(str, "lightgrey")) return ToColor(0xd3d3d3);
      if (OurCmp(str, "lightsalmon")) return ToColor(0x7aa0ff);
      if (OurCmp(str, "lightskyblue")) return ToColor(0xface87);
      if (OurCmp(str, "lightsteelblue")) return ToColor(0xdec4b0);
      if (OurCmp(str, "limegreen")) return ToColor(0x32cd32);
      if (OurCmp(str, "magenta")) return ToColor(0xff00ff);
      if (OurCmp(str, "mediumblue")) return ToColor(0xcd0000);
      if (OurCmp(str, "mediumpurple")) return ToColor(0xdb7093);
      if (OurCmp(str, "mediumslateblue")) return ToColor(0xee687b);
      if (OurCmp(str, "mediumturquoise")) return ToColor(0xccd148);
      if (OurCmp(str, "midnightblue")) return ToColor(0x701919);
      if (OurCmp(str, "mistyrose")) return ToColor(0xe1e4ff);
      if (OurCmp(str, "navajowhite")) return ToColor(0xaddeff);
      if (OurCmp(str, "olivedrab")) return ToColor(0x238e6b);
      if (OurCmp(str, "orangered")) return ToColor(0x0045ff);
      if (OurCmp(str, "goldenrod")) return ToColor(0x20a5da);
      if (OurCmp(str, "honeydew")) return ToColor(0xf0fff0);
      if (OurCmp(str, "indianred")) return ToColor(0x5c5ccd);
      if (OurCmp(str, "ivory")) return ToColor(0xf0ffff);
      if (OurCmp(str, "lavender")) return ToColor(0xfae6e6);
      if (OurCmp(str, "lawngreen")) return ToColor(0x00fc7c);
      if (OurCmp(str, "lightblue")) return ToColor(0xe6d8ad);
      if (OurCmp(str, "lightcyan")) return ToColor(0xffffe0);
      if (OurCmp(str, "lightgreen")) return ToColor(0x90ee90);
      if (OurCmp(str, "lightpink")) return ToColor(0xc1b6ff);
      if (OurCmp(str, "lightseagreen")) return ToColor(0xaab220);
      if (OurCmp(str, "lightslategrey")) return ToColor(0x998877);
      if (OurCmp(str, "lightyellow")) return ToColor(0xe0ffff);
      if (OurCmp(str, "linen")) return ToColor(0xe6f0fa);
      if (OurCmp(str, "mediumaquamarine")) return ToColor(0xaacd66);
      if (OurCmp(str, "mediumorchid")) return ToColor(0xd355ba);
      if (OurCmp(str, "mediumseagreen")) return ToColor(0x71b33c);
      if (OurCmp(str, "mediumspringgreen")) return ToColor(0x9afa00);
      if (OurCmp(str, "mediumvioletred")) return ToColor(0x8515c7);
      if (OurCmp(str, "mintcream")) return ToColor(0xfafff5);
      if (OurCmp(str, "moccasin")) return ToColor(0xb5e4ff);
      if (OurCmp(str, "oldlace")) return ToColor(0xe6f5fd);
      if (OurCmp(str, "orange")) return ToColor(0x00a5ff);
      if (OurCmp(str, "orchid")) return ToColor(0xd670da);
      if (OurCmp(str, "palegoldenrod")) return ToColor(0xaae8ee);
      if (OurCmp(str, "paleturquoise")) return ToColor(0xeeeeaf);
      if (OurCmp(str, "papayawhip")) return ToColor(0xd5efff);
      if (OurCmp(str, "peru")) return ToColor(0x3f85cd);
      if (OurCmp(str, "plum")) return ToColor(0xdda0dd);
      if (OurCmp(str, "rosybrown")) return ToColor(0x8f8fbc);
      if (OurCmp(str, "saddlebrown")) return ToColor(0x13458b);
      if (OurCmp(str, "sandybrown")) return ToColor(0x60a4f4);
      if (OurCmp(str, "seashell")) return ToColor(0xeef5ff);
      if (OurCmp(str, "skyblue")) return ToColor(0xebce87);
      if (OurCmp(str, "slategrey")) return ToColor(0x908070);
      if (OurCmp(str, "springgreen")) return ToColor(0x7fff00);
      if (OurCmp(str, "tan")) return ToColor(0x8cb4d2);
      if (OurCmp(str, "tomato")) return ToColor(0x4763ff);
      if (OurCmp(str, "violet")) return ToColor(0xee82ee);
      if (OurCmp(str, "whitesmoke")) return ToColor(0xf5f5f5);
      if (OurCmp(str, "palegreen")) return ToColor(0x98fb98);
      if (OurCmp(str, "palevioletred")) return ToColor(0x9370db);
      if (OurCmp(str, "peachpuff")) return ToColor(0xb9adff);
      if (OurCmp(str, "pink")) return ToColor(0xcbc0ff);
      if (OurCmp(str, "powderblue")) return ToColor(0xe6e0b0);
      if (OurCmp(str, "royalblue")) return ToColor(0xe16941);
      if (OurCmp(str, "salmon")) return ToColor(0x7280fa);
      if (OurCmp(str, "seagreen")) return ToColor(0x578b2e);
      if (OurCmp(str, "sienna")) return ToColor(0x2d52a0);
      if (OurCmp(str, "slateblue")) return ToColor(0xcd5a6a);
      if (OurCmp(str, "snow")) return ToColor(0xfafaff);
      if (OurCmp(str, "steelblue")) return ToColor(0xb48246);
      if (OurCmp(str, "thistle")) return ToColor(0xd8bfd8);
      if (OurCmp(str, "turquoise")) return ToColor(0xd0e040);
      if (OurCmp(str, "wheat")) return ToColor(0xb3def5);
      if (OurCmp(str, "yellowgreen")) return ToColor(0x32cd9a);
      if (OurCmp(str, "transparent")) return ToColor(0xffffff);

      IsColor = false;

      // Only the first 50 characters are read. Each component is whatever ToInt makes of the text
      // up to the next ',' or ')'.
      if (str.Length > 3 && str[0] == 'r' && str[1] == 'g' &&
          str[2] == 'b' && str[3] == '(')
      {
        int i;
        color[0] = color[1] = color[2] = 255;
        int p = 4;
        int len = str.Length;
        if (len > 50)
          len = 50;
        string s1 = "";

        for (i = 0; i < 3; i++)
        {
          int k;
          for (k = p; k < len; k++)
          {
            if (str[k] == ',' || str[k] == ')')
              break;
            s1 += str[k];
          }
          color[i] = ToInt(s1);
          s1 = ""; 
          p = k + 1;
        }
        IsColor = true;
        return Color.FromArgb(color[0], color[1], color[2]);
      }

      // Hex is parsed with or without '#', but only the '#' form sets IsColor. Components with no
      // digits stay 0, so "#ff" sets only the first one.
      if (str[0] == '#')
      {
        IsColor = true;
        start = 1;
      }

      int slen = str.Substring(start).Length;

      if (slen >= 2)
        color[0] = HexStrToDec(str.Substring(start), 2);
      if (slen >= 4)
        color[1] = HexStrToDec(str.Substring(start + 2), 2);
      if (slen >= 6)
        color[2] = HexStrToDec(str.Substring(start + 4), 2);

      return Color.FromArgb(color[0], color[1], color[2]);
    }   // OldExtractColor2

    internal bool OurCmp(string x, string y)
    {
      return (String.Compare(x, y, true) == 0);
    }

    /// <summary>
    /// Restores the font of the top stack entry to every group from that entry's level up to the
    /// current one, then pops. Entries at index 100 or above are popped without restoring anything.
    /// An empty stack (-1) is a no-op.
    /// </summary>
    internal bool PopFontStack(hc.ClsHtml html)
    {
      hc.StrStackFont[] font_stack = html.StackFont;

      if (html.LastStackFont >= 0)
      {
        int last = html.LastStackFont;
        if (last >= 0 && last < 100)
        {
          int inc;
          int currgroup = html.GroupLevel;
          int firstgroup = font_stack[last].GroupLevel;
          if (firstgroup < 0)
            firstgroup = 0;
          if (firstgroup > currgroup)
            firstgroup = currgroup;
          for (inc = firstgroup; inc <= currgroup; inc++)
          {
            hc.ClsHtmlGroup group = html.group[inc];
            group.FontFace = font_stack[last].FontFace;
            group.FontSize = font_stack[last].FontSize;
            group.PointSize = font_stack[last].PointSize;
            group.TextColor = font_stack[last].TextColor;
            group.TextBkColor = font_stack[last].TextBkColor;
            group.style = font_stack[last].style;
          }
        }
        html.LastStackFont--;
      }
      return true;

    }   // PopFontStack


    /// <summary>
    /// Past MAXTABLELEVEL only the count drops and table state is untouched. Otherwise open tables
    /// are freed first, then InTable, TableLevel and table[0..TableLevel] are restored from the top
    /// entry.
    /// </summary>
    internal bool PopTableStack(hc.ClsHtml html)
    {
      int lvl, i;

      lvl = html.TableStackCount - 1;
      if (html.TableStackCount > MAXTABLELEVEL)
      {
        html.TableStackCount--;
        return true;
      }
      if (html.InTable)
      {
        for (i = 0; i <= html.TableLevel; i++)
        {
          FreeTableLevel(html);
          if (html.TableLevel > 0)
            html.TableLevel--;
        }
      }
      // With an empty stack, entry 0 is used.
      if (lvl < 0)
        lvl = 0;
      html.InTable = html.TableStack[lvl].InTable;
      html.TableLevel = html.TableStack[lvl].TableLevel;
      for (i = 0; i <= html.TableLevel; i++)
        html.table[i] = html.TableStack[lvl].table[i];
      html.TableStackCount--;
      return true;

    }   // PopTableStack


  }   // partial class CIn
}
