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
                @"\pard\widctlpar\pagebb Page\par\pard\qc\sl276\slmult1 Spaced\par\pard {\uldb Double} {\chbrdr Framed}\par}");
            string xml = Save(t, "word/document.xml")[0];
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
    }
}
