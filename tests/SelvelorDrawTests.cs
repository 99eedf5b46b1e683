using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR drawing: the painter, and the drawing helpers that run without GDI, through the paths that call them.
    public class SelvelorDrawTests
    {
        // the screen fonts the layout measures with carry the underline and strike of the text
        [Fact]
        public void ScreenFontsTakeUnderlineAndStrikeFromTheStyle()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 {\ul u}{\strike s}{\super p}\par}");
            System.Drawing.Font[] fonts = new System.Drawing.Font[3];
            for (int i = 0; i < 3; i++) fonts[i] = t.TerFont[t.TerGetCurFont(0, i)].font;
            Assert.True(fonts[0].Underline && !fonts[0].Strikeout);
            Assert.True(fonts[1].Strikeout && !fonts[1].Underline);
            Assert.False(fonts[2].Underline || fonts[2].Strikeout);
        }

        // a heading, two bulleted paragraphs, a 2x2 table (3000 twips a cell) with borders above, below and on
        // the left, and a link
        const string Doc = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}{\f1 Symbol;}}\f0\fs24 Heading\par " +
            @"{\pntext\f1\'b7\tab}{\*\pn\pnlvlblt\pnf1\pnindent360{\pntxtb\'b7}}One\par{\pntext\f1\'b7\tab}Two\par\pard " +
            @"\trowd\trbrdrt\brdrs\brdrw15\trbrdrl\brdrs\brdrw15\trbrdrb\brdrs\brdrw15\cellx3000\cellx6000\intbl A1\cell B1\cell\row " +
            @"\trowd\trbrdrt\brdrs\brdrw15\trbrdrl\brdrs\brdrw15\trbrdrb\brdrs\brdrw15\cellx3000\cellx6000\intbl A2\cell B2\cell\row\pard " +
            @"See {\field{\*\fldinst HYPERLINK ""http://example.com/x""}{\fldrslt the link}}.\par}";

        static bool Dark(Bitmap bm, int x, int y) { return bm.GetPixel(x, y).GetBrightness() < 0.5f; }

        static bool DarkIn(Bitmap bm, int x, int y, int width, int height)
        {
            return Enumerable.Range(x, width).Any(i => Enumerable.Range(y, height).Any(j => Dark(bm, i, j)));
        }

        // A paint message goes to the painter once the control has its window. Under Mono it stops
        // at gdi32's SelectObject in ResetBufBM, which libgdiplus does not have.
        [Fact]
        public void PaintGoesToThePainterOnceTheControlHasItsWindow()
        {
            var t = SelvelorDocs.Read(Doc);
            t.Size = new Size(400, 300);
            t.CreateControl();
            Assert.True(t.UseWin);
            using (var bm = new Bitmap(400, 300))
            using (var g = Graphics.FromImage(bm))
            {
                MethodInfo paint = typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic);
                var ex = Assert.Throws<TargetInvocationException>(() => paint.Invoke(t, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 400, 300)) }));
                Assert.IsType<EntryPointNotFoundException>(ex.InnerException);
                Assert.Contains("SelectObject", ex.InnerException.Message);
                Assert.Contains("ResetBufBM", ex.InnerException.StackTrace);
            }
            t.Dispose();
        }

        // clearing a line's end on a right-to-left screen mirrors the span, and mirroring is on again afterwards,
        // also when the mirrored span lies left of the window and nothing is cleared
        [Fact]
        public void ClearingALineEndLeavesRightToLeftDisplayOn()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi Text\par}");
            t.ScrRtl = true;
            t.pScrSeg = new tc.StrLineSeg[1];
            t.TerWinWidth = t.frame[t.CurFrame].width = 400;   // a window of 400 by 300 pixels
            t.TerWinHeight = 300;
            int mirror = 2 * t.frame[t.CurFrame].ScrX + t.frame[t.CurFrame].width;   // x becomes mirror - x
            using (var bm = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bm))
                Assert.True(t.Draw.ClearEOL(g, mirror - t.TerWinOrgX + 100, t.TerWinOrgY, mirror - t.TerWinOrgX + 200, 10, false));
            Assert.True(t.ScrRtl);
        }

        // the first page as the painter draws it onto a letter-sized bitmap (96 pixels an inch)
        static Bitmap Page(PDFTextControl t)
        {
            var bm = new Bitmap(816, 1056);
            using (var g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                t.Draw.PaintPage(g, 0);
            }
            return bm;
        }

        // A page metafile holds plain EMF records, drawn by the painter. libgdiplus records nothing
        // into a metafile, so the page is looked at as the same painter draws it onto a bitmap.
        [Fact]
        public void APageIsDrawnByThePainterWithItsTableBordersBulletsAndText()
        {
            var t = SelvelorDocs.Read(Doc);
            using (Metafile mf = t.TerPageMetafilePdf(0))
            {
                Assert.Equal(MetafileType.Emf, mf.GetMetafileHeader().Type);
                Assert.Equal(new Size(816, 1056), mf.Size);          // letter at 96 pixels an inch
            }
            using (var bm = Page(t))
            {
                // the table's top border runs across both cells from the left margin; its cells stand
                // side by side, each with its text
                int top = Enumerable.Range(0, 1056).First(y => Enumerable.Range(97, 395).All(x => Dark(bm, x, y)));
                Assert.True(Enumerable.Range(top, 30).All(y => Dark(bm, 96, y)));         // the left border
                Assert.True(DarkIn(bm, 100, top + 2, 90, 16) && DarkIn(bm, 300, top + 2, 90, 16));
                Assert.False(DarkIn(bm, 190, top + 2, 100, 16));
                // above it, the two bulleted lines have their bullet (a glyph, not the number 183) at the
                // margin before the indented text; the link's line follows the table
                int[] bullet = Enumerable.Range(90, 50).Where(x => DarkIn(bm, x, top - 40, 1, 40)).ToArray();
                Assert.NotEmpty(bullet);
                Assert.True(bullet.Last() - bullet.First() < 10, "bullet from x " + bullet.First() + " to " + bullet.Last());
                Assert.True(DarkIn(bm, 96, top + 82, 100, 20));
            }
        }

        // An htmlpdf page with the RTF page's margins is drawn by the same painter: the paragraph an inch in, the
        // list's bullet before its indented text, the bordered table where the RTF table is with its cells 200
        // pixels wide, the picture under it, a table with an outline but no inner borders, rules drawn as lines
        // in their colour across the text width (size 4: 4 pixels thick) or the width given (50%), and a picture
        // 50% high in a cell. A positioned div's lines are kept in the text-box frame made for it.
        [Fact]
        public void AnHtmlPageIsDrawnWithItsIndentBulletsTablesAndPicture()
        {
            string pic = Path.Combine(Path.GetTempPath(), "selvelor_draw_" + Guid.NewGuid().ToString("N") + ".png");
            using (var b = new Bitmap(96, 48))
            {
                using (var g = Graphics.FromImage(b)) g.Clear(Color.Black);
                b.Save(pic, ImageFormat.Png);
            }
            var hm = new htmlpdf.HtmlPDFMain();
            hm.SetPageMargin(1440, 1440, 1440, 1440);
            PDFTextControl t;
            htmlpdf.PDFSubMain htn;
            Assert.True(hm.InitConversion(out t, out htn));
            Assert.True(htn.HtsRead(1, "", "<p style=\"margin-left:1in\">Indented</p><ul><li>One</li><li>Two</li></ul><table border=1 width=400>" +
                "<tr><td>A1</td><td>B1</td></tr><tr><td>A2</td><td>B2</td></tr></table><p><img src=\"" + pic + "\"></p>" +
                "<table style=\"border:2px solid black\" width=400><tr><td>C1</td><td>D1</td></tr></table><hr style=\"color:red\" size=4><hr width=50%>" +
                "<table><tr><td><img src=\"" + pic + "\" height=50%></td></tr></table><div style=\"position:absolute;left:100px;top:200px;border:1px solid black\">Boxed</div>", ""));
            t.TerRepaginate(false);
            using (var bm = new Bitmap(816, 1056))
            {
                using (var g = Graphics.FromImage(bm))
                {
                    g.Clear(Color.White);
                    t.Draw.PaintPage(g, 0);
                }
                int top = Enumerable.Range(0, 1056).First(y => Enumerable.Range(97, 395).All(x => Dark(bm, x, y)));
                int first = Enumerable.Range(0, top).First(y => DarkIn(bm, 96, y, 400, 1));
                Assert.True(DarkIn(bm, 192, first, 8, 12) && !DarkIn(bm, 96, first, 94, 12));      // "Indented"
                int[] bullet = Enumerable.Range(96, 34).Where(x => DarkIn(bm, x, first + 14, 1, top - first - 14)).ToArray();
                Assert.NotEmpty(bullet);
                Assert.True(bullet.Last() - bullet.First() < 8 && DarkIn(bm, 131, first + 14, 40, top - first - 14));
                Assert.True(Enumerable.Range(top, 30).All(y => Dark(bm, 96, y) && DarkIn(bm, 294, y, 4, 1)));
                int picture = Enumerable.Range(top + 40, 200).First(y => Enumerable.Range(97, 94).All(x => Dark(bm, x, y)) && !Dark(bm, 300, y));
                Assert.True(Enumerable.Range(picture, 40).All(y => Dark(bm, 97, y) && Dark(bm, 190, y) && !Dark(bm, 200, y)));
                int outline = Enumerable.Range(picture + 48, 200).First(y => Enumerable.Range(97, 395).All(x => Dark(bm, x, y)));
                Assert.True(Dark(bm, 96, outline + 20) && !DarkIn(bm, 290, outline + 16, 12, 16));
                Func<int, int, bool> red = (x, y) => { Color c = bm.GetPixel(x, y); return c.R > 200 && c.G < 80 && c.B < 80; };
                int[] rule = Enumerable.Range(outline, 200).Where(y => Enumerable.Range(96, 624).All(x => red(x, y))).ToArray();
                Assert.True(rule.Length == 4 && !red(730, rule[0]));
                int half = Enumerable.Range(rule.Last() + 1, 100).First(y => Enumerable.Range(96, 310).All(x => Dark(bm, x, y)));
                Assert.False(DarkIn(bm, 420, half - 3, 300, 7));
                int low = Enumerable.Range(half + 3, 150).Count(y => Dark(bm, 150, y));
                Assert.True(low > 20 && low < 40, "50% high picture " + low);      // half as high as its cell, not its own 48
            }
            int boxed = Enumerable.Range(0, t.TotalLines).First(i => new string(t.text[i].txt, 0, t.text[i].len).StartsWith("Boxed"));
            Assert.Equal(202, t.ParaFrame[t.text[boxed].fid].ShapeType);
        }

        // a row's right border (\trbrdrr) and cell borders on all four sides (\clbrdrt, b, l, r) are read onto
        // their sides: the right edge runs down both rows, only the second has a left edge; DOCX keeps the row's
        [Fact]
        public void RowAndCellBordersAreReadAndDrawnOnTheirSides()
        {
            string all = @"\clbrdrt\brdrs\brdrw15\clbrdrl\brdrs\brdrw15\clbrdrb\brdrs\brdrw15\clbrdrr\brdrs\brdrw15";
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\trowd\trbrdrr\brdrs\brdrw15\cellx3000\cellx6000\intbl A1\cell B1\cell\row " +
                @"\trowd" + all + @"\cellx3000" + all + @"\cellx6000\intbl A2\cell B2\cell\row\pard After\par}");
            using (var bm = Page(t))
            {
                int top = Enumerable.Range(0, 1056).First(y => Enumerable.Range(97, 395).All(x => Dark(bm, x, y)));   // the second row's
                int right = Enumerable.Range(480, 30).First(x => Dark(bm, x, top - 16));
                Assert.True(Enumerable.Range(top - 30, 60).All(y => Dark(bm, right, y)));
                Assert.True(Enumerable.Range(top, 30).All(y => Dark(bm, 96, y)));
                Assert.False(DarkIn(bm, 96, top - 30, 2, 28));
            }
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_draw_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            using (var zip = new ZipFile(docx))
            using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("word/document.xml"))))
                Assert.Contains("<w:tblBorders><w:left w:val=\"none\" /><w:right w:val=\"single\"", reader.ReadToEnd());
        }

        // list numbers as the painter makes them: \pn paragraphs by their number type (decimal, upper letter),
        // \ls paragraphs from their level's text with the numbers of the levels it names, a bullet level's
        // symbol character by its code; the DOCX copy keeps the numbers and the levels' formats
        [Fact]
        public void ListNumbersComeFromTheirNumberTypesAndLevelTexts()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}{\f1 Symbol;}}{\*\listtable{\list{\listlevel\levelnfc0\levelstartat1" +
                @"{\leveltext\'02\'00.;}}{\listlevel\levelnfc4\levelstartat1{\leveltext\'03\'00.\'01;}}\listid1}{\list{\listlevel\levelnfc23" +
                @"{\leveltext\'01\u-3913 ?;}\f1}\listid2}}{\*\listoverridetable{\listoverride\listid1\ls1}{\listoverride\listid2\ls2}}" +
                @"{\*\pn\pnlvlbody\pndec\pnstart1{\pntxta .}}One\par Two\par\pard{\*\pn\pnlvlbody\pnucltr\pnstart3{\pntxta )}}Three\par" +
                @"\pard\ls1 A\par B\par\pard\ls1\ilvl1 B1\par\pard\ls1 C\par\pard\ls2 Dot\par}");
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_draw_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(docx));
            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(docx));
            using (var bm = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bm))
                foreach (var doc in new[] { t, back })
                    Assert.Equal(new[] { "1.", "2.", "C)", "1.", "2.", "2.a", "3.", "\u00b7" }, Enumerable.Range(0, 8).Select(i =>
                    {
                        doc.Draw.DrawBullet(g, i, doc.text[i].pfmt, 0, 0, 0, false);
                        return doc.DlgText1;
                    }));
        }

        // a level's alignment is kept apart from its other flags: the number of a legal (\levellegal), non-restarting
        // level stands at its place, a right-aligned one (\leveljc1) ends there; a level text of 40 characters is
        // read whole; the DOCX copy keeps the legal level's isLgl, and so does the DOCX read back
        [Fact]
        public void ListLevelsAreDrawnByTheirAlignmentAndKeepTheirLegalFlag()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\*\listtable{\list{\listlevel\levelnfc0\leveljc0\levellegal1\levelnorestart1" +
                @"{\leveltext\'02\'00.;}}\listid1}{\list{\listlevel\levelnfc0\leveljc1{\leveltext\'02\'00.;}}\listid2}{\list{\listlevel\levelnfc0" +
                @"{\leveltext\'28\'00" + new string('-', 39) + @";}}\listid3}}{\*\listoverridetable{\listoverride\listid1\ls1}{\listoverride\listid2\ls2}" +
                @"{\listoverride\listid3\ls3}}\pard\ls1 A\par\pard\ls2 B\par\pard\ls3 C\par}");
            using (var bm = new Bitmap(200, 60))
            using (var g = Graphics.FromImage(bm))
            {
                g.Clear(Color.White);
                for (int i = 0; i < 2; i++) t.Draw.DrawBullet(g, i, t.text[i].pfmt, 100, 30 * i, 16, true);
                Assert.True(DarkIn(bm, 100, 0, 20, 25) && !DarkIn(bm, 80, 0, 20, 25));
                Assert.True(DarkIn(bm, 80, 30, 20, 25) && !DarkIn(bm, 100, 30, 20, 25));
                t.Draw.DrawBullet(g, 2, t.text[2].pfmt, 0, 0, 0, false);
                Assert.Equal("1" + new string('-', 39), t.DlgText1);
            }
            string docx = Path.Combine(Path.GetTempPath(), "selvelor_draw_" + Guid.NewGuid().ToString("N") + ".docx");
            var back = new PDFTextControl();
            foreach (var doc in new[] { t, back })
            {
                Assert.True(doc.SaveTerFile(docx));
                using (var zip = new ZipFile(docx))
                using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("word/numbering.xml"))))
                    Assert.Single(System.Text.RegularExpressions.Regex.Matches(reader.ReadToEnd(), "<w:isLgl"));
                Assert.True(back.ReadTerFile(docx));
            }
        }

        // a bullet is drawn on the baseline of its text, within the text's height
        [Fact]
        public void ABulletStandsOnTheBaselineOfItsText()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}{\f1 Symbol;}}\f0\fs48{\*\pn\pnlvlblt\pnf1\pnindent720{\pntxtb\'b7}}\fi-720\li720 Hx\par}");
            using (var bm = Page(t))
            {
                int[] cols = Enumerable.Range(0, 400).Where(x => DarkIn(bm, x, 90, 1, 80)).ToArray();
                int end = Enumerable.Range(1, cols.Length - 1).First(i => cols[i] > cols[i - 1] + 1);     // where the bullet's columns end
                Func<int, int, int[]> rows = (x, width) => Enumerable.Range(90, 80).Where(y => DarkIn(bm, x, y, width, 1)).ToArray();
                int[] dot = rows(cols[0], cols[end - 1] - cols[0] + 1), text = rows(cols[end], 100);
                Assert.True(dot.First() > text.First() && dot.Last() < text.Last(), "bullet rows " + dot.First() + "-" + dot.Last() + ", text " + text.First() + "-" + text.Last());
            }
        }

        // htmlpdf's header and footer, put in place as its conversion does, are drawn in their frames half an
        // inch from the top and from the bottom of the page; the body lies between a header and a footer taller
        // than the margins leave room for, and GetPageRect gives it that height (pixels at 96 an inch)
        [Fact]
        public void HtmlHeaderAndFooterAreDrawnInTheirFrames()
        {
            var hm = new htmlpdf.HtmlPDFMain();
            hm.SetHdrFtrText(htmlpdf.HtmlPDFMain.HF_HDR, htmlpdf.HtmlPDFMain.HFTYPE_HTML, "<p>Page head</p><p>Second</p>");
            hm.SetHdrFtrText(htmlpdf.HtmlPDFMain.HF_FTR, htmlpdf.HtmlPDFMain.HFTYPE_HTML, "<p>Page foot</p><p>Second</p><p>Third</p>");
            htmlpdf.PDFSubMain htn;
            Assert.True(hm.InitConversion(out hm.tern, out htn));
            Assert.True(htn.HtsRead(1, "", string.Concat(Enumerable.Repeat("<p style=\"margin-left:3in\">Body</p>", 40)), ""));
            hm.ScrResX = hm.ScrResY = 96;
            object[] rect = new object[1];
            typeof(htmlpdf.HtmlPDFMain).GetMethod("GetPageRect", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(hm, rect);
            using (var bm = Page(hm.tern))
            {
                Assert.True(DarkIn(bm, 96, 48, 100, 20));
                Assert.True(DarkIn(bm, 96, 960, 100, 48) && !DarkIn(bm, 96, 200, 250, 700));
                Func<int, int[]> ink = x => Enumerable.Range(0, 1056).Where(y => DarkIn(bm, x, y, 200, 1)).ToArray();
                int[] body = ink(360);
                int header = ink(72).Last(y => y < 528), footer = ink(72).First(y => y > 528);
                Assert.True(body.First() > header && body.Last() < footer, "body " + body.First() + "-" + body.Last());
                Assert.InRange((int)rect[0].GetType().GetField("bottom", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rect[0]) - (footer - body.First()), -1, 1);
            }
        }

        // an HTML header holding a table and an HTML footer holding a logo (40x30) beside its text go through RTF
        // into their frames: the cells side by side with the border between them, the logo, and the text's
        // descenders below the logo's foot; the control emptied after each conversion leaves no table in the body
        [Fact]
        public void HtmlHeaderTableAndFooterPictureAreDrawnInTheirFrames()
        {
            string logo = Path.Combine(Path.GetTempPath(), "logo_" + Guid.NewGuid().ToString("N") + ".png");
            using (var b = new Bitmap(40, 30))
            {
                using (var g = Graphics.FromImage(b)) g.Clear(Color.Black);
                b.Save(logo, ImageFormat.Png);
            }
            var hm = new htmlpdf.HtmlPDFMain();
            hm.SetHdrFtrText(htmlpdf.HtmlPDFMain.HF_HDR, htmlpdf.HtmlPDFMain.HFTYPE_HTML, "<table border=1><tr><td>Acme Ltd</td><td>Page head</td></tr></table>");
            hm.SetHdrFtrText(htmlpdf.HtmlPDFMain.HF_FTR, htmlpdf.HtmlPDFMain.HFTYPE_HTML, "<p><img src=\"" + logo + "\" width=40 height=30> Company</p>");
            htmlpdf.PDFSubMain htn;
            Assert.True(hm.InitConversion(out hm.tern, out htn));
            Assert.True(htn.HtsRead(1, "", "<p>Body</p>", ""));
            hm.ScrResX = hm.ScrResY = 96;
            typeof(htmlpdf.HtmlPDFMain).GetMethod("GetPageRect", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(hm, new object[1]);
            using (var bm = Page(hm.tern))
            {
                Assert.True(DarkIn(bm, 74, 66, 60, 16) && DarkIn(bm, 386, 66, 60, 16));
                Assert.True(Enumerable.Range(66, 36).All(y => DarkIn(bm, 382, y, 4, 1)));
                Assert.False(DarkIn(bm, 300, 106, 300, 850));
                Assert.True(Enumerable.Range(958, 26).All(y => Dark(bm, 90, y)));
                Assert.True(DarkIn(bm, 115, 987, 70, 6));
            }
        }

        // shaded paragraphs are drawn in a light grey (20%): an htmlpdf form paragraph (the form shading) across the
        // text width, and a boxed RTF paragraph of two lines (\shading2000) from its box's top line down to its
        // bottom line, the box space (\brsp) above its first line and below its last included
        [Fact]
        public void ShadedParagraphsAreDrawnLightAcrossTheirBox()
        {
            var hm = new htmlpdf.HtmlPDFMain();
            PDFTextControl html;
            htmlpdf.PDFSubMain htn;
            Assert.True(hm.InitConversion(out html, out htn));
            Assert.True(htn.HtsRead(1, "", "<form>Name <input type=text name=a value=x></form>", ""));
            html.TerRepaginate(false);
            var rtf = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\box\brsp200\shading2000 " + string.Concat(Enumerable.Repeat("word ", 30)) + @"\par}");
            foreach (var t in new[] { html, rtf })
                using (var bm = Page(t))
                {
                    int x = t == html ? 700 : 90;      // right of the form's text; in the box, left of its text
                    int[] rows = Enumerable.Range(60, 200).Where(y => bm.GetPixel(x, y).R < 250).ToArray();
                    int grey = rows.Count(y => Math.Abs(bm.GetPixel(x, y).R - 204) < 10);
                    Assert.True(rows.Last() - rows.First() + 1 == rows.Length && grey >= rows.Length - 2 && grey > 10,
                        string.Join(",", Enumerable.Range(rows.First(), rows.Last() - rows.First() + 1).Select(y => bm.GetPixel(x, y).R)));
                }
        }

        // a header and a footer keep lines of their own and are drawn in their frames, half an inch
        // from the top and the bottom of the page, the body at the one inch margin
        [Fact]
        public void HeaderAndFooterAreDrawnInTheirFrames()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\header\pard Head\par}{\footer\pard Foot\par}\pard Body\par}");
            Assert.Contains("Body\u0015", SelvelorDocs.Texts(t));
            using (var bm = Page(t))
            {
                Assert.True(DarkIn(bm, 96, 48, 100, 16));
                Assert.True(DarkIn(bm, 96, 96, 100, 16));
                Assert.True(DarkIn(bm, 96, 992, 100, 16));
                Assert.False(DarkIn(bm, 96, 64, 100, 32) || DarkIn(bm, 96, 112, 100, 880));
            }
        }

        // space before and after a paragraph (600 twips, 40 pixels) is drawn where the pagination
        // puts each line: its text 40 pixels below the line's top, 96 pixels from line to line
        [Fact]
        public void ParagraphSpacingIsDrawnWhereItIsPaginated()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\sb600\sa600 One\par Two\par Three\par}");
            using (var bm = Page(t))
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(96 * i, t.text[i].y);
                    Assert.True(DarkIn(bm, 96, 136 + 96 * i, 60, 16) && !DarkIn(bm, 96, 106 + 96 * i, 60, 30), "line " + i);
                }
        }

        // RTF cell shading with a pattern colour other than black is blended into the cell colour
        // (shading percent of the pattern over the background), which the DOCX writer then writes
        [Fact]
        public void RtfCellShadingIsBlendedIntoTheCellColour()
        {
            string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green255\blue255;\red255\green0\blue0;\red0\green0\blue255;}" +
                @"\trowd\clshdng5000\clcfpat2\clcbpat1\cellx2000\clshdng2500\clcfpat3\clcbpat1\cellx4000\intbl A1\cell B1\cell\row\pard After.\par}";
            string dir = Path.Combine(Path.GetTempPath(), "selvelor_draw_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "in.rtf"), docx = Path.Combine(dir, "out.docx");
            File.WriteAllText(src, rtf);

            var t = new PDFTextControl();
            Assert.True(t.ReadTerFile(src));
            Assert.True(t.SaveTerFile(docx));

            string xml;
            using (var zip = new ZipFile(docx))
            using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("word/document.xml"))))
                xml = reader.ReadToEnd();
            Assert.Contains("w:fill=\"ff8080\"", xml);   // red at 50% over white
            Assert.Contains("w:fill=\"c0c0ff\"", xml);   // blue at 25% over white
            Assert.DoesNotContain("w:val=\"pct", xml);   // the shading is in the colour, not applied again
        }
    }
}
