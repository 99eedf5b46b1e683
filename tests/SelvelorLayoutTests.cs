using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR layout: a document read into the control is wrapped into lines at its page text
    // width and put on pages of its page text height.
    public class SelvelorLayoutTests
    {
        const int Pages = 5;    // TerGetParam: the page count
        static readonly string[] Words = ("the quick brown fox jumps over a lazy dog while seven wise owls " +
            "watch from an old oak tree near the river bank").Split(' ');

        static string Paragraph(int n)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 70; i++) sb.Append(i > 0 ? " " : "").Append(Words[(i + n) % Words.Length]);
            return sb.ToString() + ".";
        }

        // paragraphs of text on paper of the given width and height (twips), one inch margins
        static string Rtf(int paperw, int paperh, int paras, string extra = "", string para = "")
        {
            var sb = new StringBuilder(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\paperw" + paperw + @"\paperh" + paperh +
                @"\margl1440\margr1440\margt1440\margb1440\f0\fs24" + para + " ");
            for (int i = 0; i < paras; i++) sb.Append(Paragraph(i)).Append(@"\par ").Append(i == 1 ? extra : "");
            return sb.Append("}").ToString();
        }


        static List<string> Lines(PDFTextControl t)
        {
            var lines = new List<string>();
            string text;
            int[] fonts;
            for (int i = 0; t.TerGetLine(i, out text, out fonts) >= 0; i++) lines.Add(text);
            return lines;
        }

        // the paragraphs put together again from the lines: a paragraph ends in the paragraph mark
        static List<string> Paragraphs(List<string> lines)
        {
            var paras = new List<string>();
            var sb = new StringBuilder();
            foreach (string l in lines)
            {
                sb.Append(l.TrimEnd('\u0015', '\u000c'));
                if (l.EndsWith("\u0015")) { paras.Add(sb.ToString()); sb.Clear(); }
            }
            return paras;
        }

        // a paragraph wrapped into several lines is saved to DOCX as one paragraph
        [Fact]
        public void AWrappedParagraphIsSavedToDocxAsOne()
        {
            var t = SelvelorDocs.Read(Rtf(12240, 15840, 2));
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_layout_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(docx));
            Assert.True(Lines(t).Count > 4);
            Assert.Equal(new[] { Paragraph(0), Paragraph(1) }, Paragraphs(Lines(back)));
        }

        [Fact]
        public void WrapsIntoMoreLinesAndPagesWhenThePageIsNarrower()
        {
            var wide = SelvelorDocs.Read(Rtf(12240, 15840, 12));     // 8.5 x 11 in: 6.5 in of text
            var narrow = SelvelorDocs.Read(Rtf(7200, 15840, 12));    // 5 in wide: 3 in of text
            List<string> wl = Lines(wide), nl = Lines(narrow);

            // each paragraph takes several lines, broken between words, and no text is lost
            Assert.True(wl.Count >= 12 * 4, "lines at 6.5 in: " + wl.Count);
            Assert.True(nl.Count > wl.Count * 3 / 2, "lines at 3 in: " + nl.Count + ", at 6.5 in: " + wl.Count);
            foreach (var lines in new[] { wl, nl })
            {
                Assert.Equal(12, Paragraphs(lines).Count);
                for (int p = 0; p < 12; p++) Assert.Equal(Paragraph(p), Paragraphs(lines)[p]);
                foreach (string l in lines)
                    if (!l.EndsWith("\u0015")) Assert.EndsWith(" ", l);
            }

            // the narrower page holds as many lines, so the longer text takes more pages
            Assert.True(wide.TerGetParam(Pages) >= 2, "pages at 6.5 in: " + wide.TerGetParam(Pages));
            Assert.True(narrow.TerGetParam(Pages) > wide.TerGetParam(Pages), "pages at 3 in: " + narrow.TerGetParam(Pages) + ", at 6.5 in: " + wide.TerGetParam(Pages));
            AssertPages(narrow);
        }

        // pages follow one another without gaps and each holds the lines that fit its text height
        static void AssertPages(PDFTextControl t)
        {
            Assert.Equal(0, t.PageInfo[0].FirstLine);
            for (int p = 1; p < t.TotalPages; p++) Assert.Equal(t.PageInfo[p - 1].LastLine + 1, t.PageInfo[p].FirstLine);
            Assert.Equal(Lines(t).Count - 1, t.PageInfo[t.TotalPages - 1].LastLine);
        }

        [Fact]
        public void ShorterPageTakesMorePagesAndPageBreakStartsAPage()
        {
            var tall = SelvelorDocs.Read(Rtf(7200, 15840, 12));
            var shorter = SelvelorDocs.Read(Rtf(7200, 8640, 12));     // 5 x 6 in: 4 in of text height
            Assert.Equal(Lines(tall).Count, Lines(shorter).Count);
            Assert.True(shorter.TerGetParam(Pages) > tall.TerGetParam(Pages), "pages 6 in high: " + shorter.TerGetParam(Pages) + ", 11 in high: " + tall.TerGetParam(Pages));
            AssertPages(shorter);

            // double line spacing: the same lines take more pages
            var dbl = SelvelorDocs.Read(Rtf(7200, 15840, 12, "", @"\sl480\slmult1"));
            Assert.Equal(Lines(tall).Count, Lines(dbl).Count);
            Assert.True(dbl.TerGetParam(Pages) > tall.TerGetParam(Pages), "pages double spaced: " + dbl.TerGetParam(Pages) + ", single: " + tall.TerGetParam(Pages));

            // a page break after the second paragraph: the third starts a page
            var broken = SelvelorDocs.Read(Rtf(12240, 15840, 3, @"\page "));
            int third = Lines(broken).FindIndex(l => l.StartsWith(Paragraph(2).Substring(0, 20)));
            Assert.True(third > 0);
            Assert.Equal(2, broken.TerGetParam(Pages));
            Assert.Equal(third, broken.PageInfo[1].FirstLine);
        }
    
        // paragraphs htmlpdf reads into its control after its page set-up (HtmlPDFMain.SetPaper)
        static PDFTextControl HtmlPdfPage(Action<htmlpdf.HtmlPDFMain> setup)
        {
            var hm = new htmlpdf.HtmlPDFMain();
            setup(hm);
            PDFTextControl t;
            htmlpdf.PDFSubMain htn;
            Assert.True(hm.InitConversion(out t, out htn));
            var html = new StringBuilder();
            for (int i = 0; i < 8; i++) html.Append("<p>" + Paragraph(i) + "</p>");
            Assert.True(htn.HtsRead(1, "", html.ToString(), ""));
            t.TerRepaginate(false);
            return t;
        }

        [Fact]
        public void PageSetUpReachesTheLayout()
        {
            // a page wider than high is laid out landscape only when the document says so
            int portrait = Lines(SelvelorDocs.Read(Rtf(12240, 15840, 3))).Count;
            Assert.Equal(portrait, Lines(SelvelorDocs.Read(Rtf(12240, 8000, 3))).Count);
            Assert.True(Lines(SelvelorDocs.Read(Rtf(15840, 12240, 3, "", @"\landscape"))).Count < portrait);

            // htmlpdf's orientation, margins and paper
            var plain = HtmlPdfPage(h => { });
            Assert.True(Lines(HtmlPdfPage(h => h.SetPaperOrient(false))).Count < Lines(plain).Count);
            var narrow = HtmlPdfPage(h => h.SetPageMargin(4320, 4320, 4320, 4320));
            Assert.True(Lines(narrow).Count > Lines(plain).Count && narrow.TotalPages > plain.TotalPages);
            int width, height;
            HtmlPdfPage(h => h.SetPaperSize(System.Drawing.Printing.PaperKind.A4, 0, 0)).TerGetPageOrientEx(0, out width, out height);
            Assert.Equal(new[] { 11909, 16834 }, new[] { width, height });
        }

        [Fact]
        public void TextInACellWrapsAtTheCellWidthAndALongWordIsBrokenWhereItOverflows()
        {
            string word = new string('m', 60);
            string text = Paragraph(0);
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs24 " + text + @"\par\trowd\cellx1440\intbl " + text + @"\cell\row\pard " + word + @"\par}");
            List<string> lines = Lines(t);
            int cellFirst = lines.FindIndex(l => l.EndsWith("\u0015")) + 1;
            int cellLast = lines.FindIndex(l => l.EndsWith("\u0013"));
            int paraLines = cellFirst;
            // the 1 in cell takes more lines than the 6.5 in page text width
            Assert.True(cellLast - cellFirst + 1 > paraLines * 4, "cell lines: " + (cellLast - cellFirst + 1) + ", paragraph lines: " + paraLines);
            Assert.Equal(text, string.Concat(lines.GetRange(cellFirst, cellLast - cellFirst + 1)).TrimEnd('\u0013'));

            // a word wider than the page is split where it overflows, keeping all its letters
            int w = lines.FindIndex(l => l.StartsWith("mmm"));
            Assert.True(w > cellLast);
            Assert.True(lines.Count - w > 1 && lines[w].Length > 10);
            Assert.Equal(word, string.Concat(lines.GetRange(w, lines.Count - w)).TrimEnd('\u0015'));
        }
    }
}
