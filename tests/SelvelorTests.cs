/*
 * Reads a fixed RTF document and a sample DOCX into the control and checks text, fonts, table rows
 * and the picture line by line. Lines turns each line into its text followed by one entry per
 * character, holding the picture bit and, for other characters, face, size and bold and italic
 * bits. AssertDocument checks that form for both sources, and the DOCX round trip compares it
 * whole. Malformed, mislabelled, missing and damaged files must make ReadTerFile return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ICSharpCode.SharpZipLib.Zip;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR text engine: reading RTF and DOCX into the control, writing DOCX.
    public class SelvelorTests
    {
        /// <summary>
        /// Lines keeps only these bits of a character's style, so other style bits never affect the
        /// comparisons.
        /// </summary>
        const int Bold = 2, Italic = 4, Picture = 128;   // style bits the DOCX writer tests

        /// <summary>
        /// \fs24 and \fs32 are in half-points, so the sizes read back are 12 and 16; the document
        /// holds two paragraphs, a two-by-two table, a paragraph after it and a PNG picture.
        /// </summary>
        const string Rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}{\f1 Times New Roman;}}\f0\fs24 Hello {\b bold} and {\i italic}.\par" +
            @"\f1\fs32 Second para.\par\pard\f0\fs20 " +
            @"\trowd\cellx2000\cellx4000\intbl A1\cell B1\cell\row" +
            @"\trowd\cellx2000\cellx4000\intbl A2\cell B2\cell\row\pard After table.\par" +
            @"{\pict\pngblip\picw2\pich2\picwgoal300\pichgoal300 " +
            "89504e470d0a1a0a0000000d4948445200000002000000020802000000fdd49a730000001049444154789c63f8cfc000440c100a001fee03fd8b5f14d40000000049454e44ae426082" +
            @"}\par}";

        internal static string DataFile(string name, [CallerFilePath] string src = "")
        {
            // CallerFilePath places the data folder beside this source file rather than beside the
            // test binaries.
            return Path.Combine(Path.GetDirectoryName(src), "SelvelorData", name);
        }

        static string TempFile(string ext, string content = null)
        {
            string f = Path.Combine(Path.GetTempPath(), "selvelor_" + Guid.NewGuid().ToString("N") + ext);
            if (content != null) File.WriteAllText(f, content);
            return f;
        }

        // each line's text without its break character, with the type face, size and style of each character
        static List<string> Lines(PDFTextControl t)
        {
            var lines = new List<string>();
            for (int i = 0; ; i++)
            {
                string text;
                int[] fonts;
                int len = t.TerGetLine(i, out text, out fonts);
                if (len < 0) break;
                // Break characters are dropped, so a table row-end line becomes an empty string.
                string chars = text.TrimEnd('\u0015', '\u0013', '\u0012'), s = chars;
                for (int c = 0; c < chars.Length; c++)
                {
                    string face;
                    int size, style;
                    Assert.True(t.GetFontInfo(fonts[c], out face, out size, out style));
                    // Example: a bold Arial 12-point character adds |0Arial12/2; a picture adds
                    // |128 with no face or size.
                    s += "|" + (style & Picture) + ((style & Picture) != 0 ? "" : face + size + "/" + (style & (Bold | Italic)));
                }
                lines.Add(s);
            }
            return lines;
        }

        static void AssertDocument(List<string> lines, string FirstEnd)
        {
            // FirstEnd is what follows italic on the first line: a full stop when read from the
            // RTF, nothing for sample.docx.
            Assert.StartsWith("Hello bold and italic" + FirstEnd + "|0Arial12/0", lines[0]);
            Assert.Contains("|0Arial12/" + Bold + "|", lines[0]);       // bold
            Assert.Contains("|0Arial12/" + Italic + "|", lines[0]);     // italic
            Assert.StartsWith("Second para.|0Times New Roman16/0", lines[1]);
            var texts = lines.ConvertAll(l => l.Split('|')[0]);
            int a1 = texts.IndexOf("A1");
            Assert.True(a1 > 1);
            // Each row gives its two cells, then an empty entry for its row-end line.
            Assert.Equal(new[] { "A1", "B1", "", "A2", "B2", "", "After table." }, texts.GetRange(a1, 7).ToArray());
            Assert.Contains(lines, l => l.StartsWith("\u0018|" + Picture));  // the picture object
        }

        [Fact]
        public void ReadsRtfDocument()
        {
            string f = TempFile(".rtf", Rtf);
            var t = new PDFTextControl();
            Assert.True(t.ReadTerFile(f));
            AssertDocument(Lines(t), ".");

            // a font number with no font table takes the default face
            Assert.True(t.ReadTerFile(TempFile(".rtf", @"{\rtf1\ansi\f0 No table.\par}")));
            Assert.StartsWith("No table.|0Arial", Lines(t)[0]);

            // of a shape picture and its fallback, only the shape picture is read
            string pict = Rtf.Substring(Rtf.IndexOf(@"{\pict"));
            pict = pict.Substring(0, pict.IndexOf('}') + 1);
            Assert.True(t.ReadTerFile(TempFile(".rtf", @"{\rtf1\ansi {\*\shppict" + pict + @"}{\nonshppict" + pict + @"}\par}")));
            // Counting picture characters over all lines, one means the \nonshppict copy was
            // skipped.
            Assert.Equal(1, Lines(t).Sum(l => l.Split('|')[0].Count(c => c == '\u0018')));
        }

        [Fact]
        public void ReadsDocxDocument()
        {
            var t = new PDFTextControl();
            Assert.True(t.ReadTerFile(DataFile("sample.docx")));
            AssertDocument(Lines(t), "");
        }

        [Fact]
        public void WritesDocxThatReadsBackTheSame()
        {
            var t = new PDFTextControl();
            Assert.True(t.ReadTerFile(TempFile(".rtf", Rtf)));
            string docx = TempFile(".docx");
            Assert.True(t.SaveTerFile(docx));

            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(docx));
            // Every character's face, size and style must survive the DOCX write.
            Assert.Equal(Lines(t), Lines(back));
        }

        // sample.docx without its document part, or with the part cut short
        static string BrokenDocx(bool truncated)
        {
            string f = TempFile(".docx"), part = TempFile(".xml");
            File.Copy(DataFile("sample.docx"), f, true);
            using (var zip = new ZipFile(f))
            {
                // Keeps the first 1200 characters of the document part for the truncated case.
                using (var r = new StreamReader(zip.GetInputStream(zip.GetEntry("word/document.xml"))))
                    File.WriteAllText(part, r.ReadToEnd().Substring(0, 1200));
                zip.BeginUpdate();
                zip.Delete("word/document.xml");
                // The truncated case puts the cut text back under the same name; the other leaves
                // the package with no document part.
                if (truncated) zip.Add(part, "word/document.xml");
                zip.CommitUpdate();
            }
            return f;
        }

        [Fact]
        public void RefusesMalformedRtfAndFilesThatAreNotDocx()
        {
            var t = new PDFTextControl();
            Assert.False(t.ReadTerFile(TempFile(".rtf", "This is not RTF")));
            // Text starting with PK that is no zip, and RTF saved under a .docx name, are both
            // refused.
            Assert.False(t.ReadTerFile(TempFile(".docx", "PK but not a zip package")));
            Assert.False(t.ReadTerFile(TempFile(".docx", Rtf)));
            Assert.False(t.ReadTerFile(Path.Combine(Path.GetTempPath(), "selvelor_missing.docx")));
            Assert.False(t.ReadTerFile(BrokenDocx(false)));
            Assert.False(t.ReadTerFile(BrokenDocx(true)));
            Assert.Equal(new[] { "" }, Lines(t).ToArray());   // the empty document is kept
        }
    }
}
