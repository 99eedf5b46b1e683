using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR flags: what the RTF and DOCX readers set is what the painter and the DOCX writer read.
    public class SelvelorFlagTests
    {
        const string Head = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs24 ";

        // the document saved as DOCX: each part named, as its XML
        static string[] Save(PDFTextControl t, params string[] parts)
        {
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_flags_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            using (var zip = new ZipFile(docx))
                return parts.Select(p => zip.GetEntry(p) == null ? null : new StreamReader(zip.GetInputStream(zip.GetEntry(p))).ReadToEnd()).ToArray();
        }

        static string Para(string xml, string text)
        {
            int end = xml.IndexOf(">" + text + "<"), begin = xml.LastIndexOf("<w:p>", end);
            return xml.Substring(begin, end - begin);
        }

        static bool DarkIn(Bitmap bm, int x, int y, int width, int height)
        {
            return Enumerable.Range(x, width).Any(i => Enumerable.Range(y, height).Any(j => bm.GetPixel(i, j).GetBrightness() < 0.5f));
        }

        // \ql \qc \qr \qj, \keep and \keepn, \box and \brdrth, \contextualspace, \widctlpar and \pagebb, \slmult after \qc,
        // \uldb and \chbrdr are written to DOCX as read; DOCX read back keeps the character border
        [Fact]
        public void ParagraphAndCharacterFlagsAreWrittenToDocxAsRead()
        {
            var t = SelvelorDocs.Read(Head + @"\pard\ql Left\par\pard\qc Centre\par\pard\qr Right\par\pard\qj Just\par" +
                @"\pard\keep Lines\par\pard\keepn Next\par\pard\box\brdrth Boxed\par\pard\contextualspace Ctx\par" +
                @"\pard\widctlpar\pagebb Page\par\pard\qc\sl276\slmult1 Spaced\par\pard {\uldb Double} {\chbrdr Framed}\par\pard\qc\qr Over\par}");
            string xml = Save(t, "word/document.xml")[0];
            Assert.Contains("<w:jc w:val=\"right\"", Para(xml, "Over"));   // \qr after \qc replaces it
            Assert.DoesNotContain("w:jc", Para(xml, "Left"));
            Assert.Contains("<w:jc w:val=\"center\"", Para(xml, "Centre"));
            Assert.Contains("<w:jc w:val=\"right\"", Para(xml, "Right"));
            Assert.Contains("<w:jc w:val=\"both\"", Para(xml, "Just"));
            Assert.DoesNotContain("w:pBdr", Para(xml, "Right"));
            Assert.True(Para(xml, "Lines").Contains("<w:keepLines") && !Para(xml, "Lines").Contains("<w:keepNext"));
            Assert.True(Para(xml, "Next").Contains("<w:keepNext") && !Para(xml, "Next").Contains("<w:keepLines"));
            string box = Para(xml, "Boxed");
            Assert.True(new[] { "left", "right", "top", "bottom" }.All(s => box.Contains("<w:" + s + " w:val=\"thick\"")), box);
            Assert.Contains("<w:contextualSpacing", Para(xml, "Ctx"));
            Assert.True(!Para(xml, "Ctx").Contains("w:pBdr") && !Para(xml, "Ctx").Contains("w:jc"));
            Assert.True(Para(xml, "Page").Contains("<w:widowControl") && Para(xml, "Page").Contains("<w:pageBreakBefore"));
            Assert.True(Para(xml, "Spaced").Contains("<w:jc w:val=\"center\"") && Para(xml, "Spaced").Contains("w:line=\"276\""));
            Assert.Contains("<w:u w:val=\"double\"", Para(xml, "Double"));
            Assert.True(Para(xml, "Framed").Contains("<w:bdr w:val=\"single\"") && !Para(xml, "Double").Contains("w:bdr"));

            string docx = Path.Combine(Path.GetTempPath(), "selvelor_flags_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(docx));
            Assert.Contains("<w:bdr w:val=\"single\"", Para(Save(back, "word/document.xml")[0], "Framed"));
        }

        // a table is written to DOCX row by row and cell by cell, each cell once, also when its last row has no
        // \row, so that the table's last line begins a cell; the text after it follows it
        [Fact]
        public void TablesAreWrittenToDocxCellByCell()
        {
            var t = SelvelorDocs.Read(Head + @"\trowd\cellx3000\cellx6000\intbl A1\cell B1\cell\row\trowd\cellx3000\cellx6000\intbl A2\cell B2\cell\pard After\par}");
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(Save(t, "word/document.xml")[0]);
            var ns = new System.Xml.XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            Assert.Equal(new[] { "A1|B1", "A2|B2" }, xml.SelectNodes("//w:tbl/w:tr", ns).Cast<System.Xml.XmlNode>()
                .Select(row => string.Join("|", row.SelectNodes("w:tc", ns).Cast<System.Xml.XmlNode>().Select(cell => cell.InnerText.Trim()))));
            Assert.Equal("After", xml.SelectSingleNode("//w:body/w:p[last()]", ns).InnerText.Trim());
        }

        // list levels numbered in words (\levelnfc6, "One") and as ordinal words (\levelnfc7, "First") are written to
        // DOCX by those formats' names, and DOCX read back keeps them
        [Fact]
        public void ListLevelsNumberedInWordsKeepTheirFormatInDocx()
        {
            var t = SelvelorDocs.Read(Head + @"{\*\listtable{\list{\listlevel\levelnfc6{\leveltext\'01\'00;}}\listid1}{\list{\listlevel\levelnfc7" +
                @"{\leveltext\'01\'00;}}\listid2}}{\*\listoverridetable{\listoverride\listid1\ls1}{\listoverride\listid2\ls2}}\pard\ls1 A\par\pard\ls2 B\par}");
            foreach (var doc in new[] { t, Back(t) })
            {
                string numbering = Save(doc, "word/numbering.xml")[0];
                Assert.True(numbering.Contains("<w:numFmt w:val=\"cardinalText\"") && numbering.Contains("<w:numFmt w:val=\"ordinalText\""), numbering);
            }
        }

        // the document saved as DOCX and read back, its document part changed by edit when one is given
        static PDFTextControl Back(PDFTextControl t, Func<string, string> edit = null)
        {
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_flags_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            if (edit != null)
                using (var zip = new ZipFile(docx))
                {
                    File.WriteAllText(docx + ".xml", edit(new StreamReader(zip.GetInputStream(zip.GetEntry("word/document.xml"))).ReadToEnd()));
                    zip.BeginUpdate();
                    zip.Add(new StaticDiskDataSource(docx + ".xml"), "word/document.xml");
                    zip.CommitUpdate();
                }
            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(docx));
            return back;
        }

        // portrait RTF and DOCX pages (sample.docx, and one saved) are laid out upright, landscape ones on their side
        [Fact]
        public void PagesKeepTheirOrientation()
        {
            var portrait = SelvelorDocs.Read(Head + @"\paperw12240\paperh15840\sectd Tall\par}");
            var landscape = SelvelorDocs.Read(Head + @"\paperw15840\paperh12240\landscape\sectd\lndscpsxn Wide\par}");
            var docx = new PDFTextControl();
            Assert.True(docx.ReadTerFile(SelvelorTests.DataFile("sample.docx")));
            foreach (var t in new[] { portrait, docx, Back(portrait) })
                Assert.Equal("8.5x11", t.TerSect1[0].PgWidth + "x" + t.TerSect1[0].PgHeight);
            foreach (var t in new[] { landscape, Back(landscape) })
                Assert.Equal("11x8.5", t.TerSect1[0].PgWidth + "x" + t.TerSect1[0].PgHeight);
        }

        // the page as the painter draws it onto a letter-sized bitmap (96 pixels an inch), and the top of its text
        static Bitmap Page(PDFTextControl t, out int top)
        {
            var bm = new Bitmap(816, 1056);
            using (var g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                t.Draw.PaintPage(g, 0);
            }
            top = Enumerable.Range(0, 1056).First(y => DarkIn(bm, 0, y, 816, 1));
            return bm;
        }

        // a centred and a right-aligned paragraph are drawn so; an indented one (\li1440, an inch) is drawn an inch in,
        // from RTF and from the DOCX it is saved to
        [Fact]
        public void AlignmentAndIndentsAreDrawn()
        {
            var t = SelvelorDocs.Read(Head + @"\pard\qc Centre\par\pard\qr Right\par\pard\li1440 Indented\par}");
            int top;
            using (var bm = Page(t, out top))
            {
                Assert.True(DarkIn(bm, 370, top, 80, 14) && !DarkIn(bm, 96, top, 250, 14) && !DarkIn(bm, 470, top, 250, 14));
                Assert.True(DarkIn(bm, 680, top + 20, 40, 14) && !DarkIn(bm, 96, top + 20, 550, 14));
                Assert.True(DarkIn(bm, 192, top + 40, 10, 14) && !DarkIn(bm, 96, top + 40, 94, 14));
            }
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_flags_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(docx));
            using (var bm = Page(back, out top))
                Assert.True(DarkIn(bm, 192, top + 40, 10, 14) && !DarkIn(bm, 96, top + 40, 94, 14));
        }

        // a boxed paragraph is drawn in its box: lines above and below it and at both sides; a paragraph with a
        // top border alone gets the line above it only
        [Fact]
        public void ParagraphBoxesAreDrawn()
        {
            var t = SelvelorDocs.Read(Head + @"\pard Before\par\pard\box\brdrs Boxed\par\pard\brdrt\brdrs Top\par\pard After\par}");
            int top;
            using (var bm = Page(t, out top))
            {
                int[] lines = Enumerable.Range(top, 200).Where(y => DarkIn(bm, 400, y, 1, 1) && !DarkIn(bm, 400, y - 1, 1, 1)).ToArray();
                Assert.Equal(3, lines.Length);
                Assert.True(lines.All(y => DarkIn(bm, 100, y - 1, 1, 3) && DarkIn(bm, 700, y - 1, 1, 3)));
                Assert.True(DarkIn(bm, 85, lines[0] + 3, 10, lines[1] - lines[0] - 6) && DarkIn(bm, 722, lines[0] + 3, 10, lines[1] - lines[0] - 6));
                Assert.True(!DarkIn(bm, 85, top, 10, lines[0] - top - 1) && !DarkIn(bm, 85, lines[2] + 3, 10, 30));
            }
        }

        // a paragraph style's alignment, keep lines together and widow control are saved with the style, and a DOCX
        // paragraph that names the style and sets none of its own (the saved one, its own left alignment taken out)
        // takes them: it is drawn centred; \pard ends the page break before the paragraph above
        [Fact]
        public void ParagraphStylesAreInherited()
        {
            var t = SelvelorDocs.Read(Head + @"{\stylesheet{\s0 Normal;}{\s1\qc\keep\widctlpar Centred;}}\pard\s1 Styled\par\pard\pagebb Page\par\pard After\par}");
            string[] parts = Save(t, "word/styles.xml", "word/document.xml");
            string style = parts[0].Substring(parts[0].IndexOf("w:styleId=\"Centred\""));
            Assert.True(style.Contains("<w:jc w:val=\"center\"") && style.Contains("<w:keepLines") && style.Contains("<w:widowControl"), style);
            Assert.Contains("<w:pStyle w:val=\"Centred\"", Para(parts[1], "Styled"));
            Assert.DoesNotContain("w:pageBreakBefore", Para(parts[1], "After"));

            var back = Back(t, xml => xml.Replace("<w:jc w:val=\"left\" />", ""));
            Assert.Contains("<w:keepLines", Para(Save(back, "word/document.xml")[0], "Styled"));
            int top;
            using (var bm = Page(back, out top))
                Assert.True(DarkIn(bm, 370, top, 80, 14) && !DarkIn(bm, 96, top, 250, 14));
        }

        // \clvertalc and \clvertalb are written as the cells' vertical alignment; a top cell has none
        [Fact]
        public void CellVerticalAlignmentIsWrittenToDocx()
        {
            var t = SelvelorDocs.Read(Head + @"\trowd\clvertalc\cellx2000\clvertalb\cellx4000\clvertalt\cellx6000\intbl A\cell B\cell C\cell\row\pard After\par}");
            string xml = Save(t, "word/document.xml")[0];
            Assert.Contains("<w:vAlign w:val=\"center\"", xml.Substring(0, xml.IndexOf(">A<")));
            Assert.Contains("<w:vAlign w:val=\"bottom\"", xml.Substring(xml.IndexOf(">A<"), xml.IndexOf(">B<") - xml.IndexOf(">A<")));
            Assert.DoesNotContain("w:vAlign", xml.Substring(xml.IndexOf(">B<"), xml.IndexOf(">C<") - xml.IndexOf(">B<")));
        }

        // a header, a footer and a first page header are saved as parts of their own, each with its text
        [Fact]
        public void HeadersAndFootersAreSavedAsTheirOwnParts()
        {
            var t = SelvelorDocs.Read(Head + @"\titlepg{\header\pard Head\par}{\footer\pard Foot\par}{\headerf\pard First\par}\pard Body\par}");
            string[] parts = Save(t, "word/header0.xml", "word/footer0.xml", "word/header0f.xml", "word/document.xml");
            Assert.True(parts[0].Contains("<w:hdr") && parts[0].Contains(">Head<") && !parts[0].Contains(">Foot<"), parts[0]);
            Assert.True(parts[1].Contains("<w:ftr") && parts[1].Contains(">Foot<") && !parts[1].Contains(">Head<"), parts[1]);
            Assert.True(parts[2].Contains("<w:hdr") && parts[2].Contains(">First<"), parts[2]);
            Assert.True(parts[3].Contains(">Body<") && !parts[3].Contains(">Head<"));
        }

        // an RTF line (\dpline) and rectangle (\dprect) drawing object are read into paragraph frames that carry the
        // painter's line (256) and rectangle (512) flag, with the line's width from \dplinew
        [Fact]
        public void DrawingObjectsAreReadAsLinesAndRectangles()
        {
            var t = SelvelorDocs.Read(Head + @"{\*\do\dobxpage\dobypage\dpline\dpptx0\dppty0\dpptx1440\dppty0\dpx1440\dpy1440\dpxsize1440\dpysize0\dplinew30}" +
                @"{\*\do\dobxpage\dobypage\dprect\dpx1440\dpy2880\dpxsize1440\dpysize720\dplinew30}\pard Text\par}");
            int[] frames = Enumerable.Range(0, t.TotalLines).Select(i => t.text[i].fid).Where(f => f > 0).ToArray();
            Assert.Equal(new[] { 256, 512 }, frames.Select(f => t.ParaFrame[f].flags & 768));
            Assert.All(frames, f => Assert.Equal(30, t.ParaFrame[f].LineWdth));
        }
    }
}
