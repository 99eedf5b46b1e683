/*
 * Checks engine behaviour through the control's public calls and the files it writes: footnote
 * numbers in each RTF numbering format, comment ranges and authors in DOCX output, table rows
 * built by the editor and read back, RTF output with the default colour, and a DIB picture read as
 * a picture object. DocxPart saves the control to a temporary DOCX and pulls one part's XML out of
 * the raw zip bytes; the comment test then searches that text for positions. Each test builds its
 * own control, so the tests share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR engine parts outside layout, editing and drawing, as a caller of the control sees them:
    // note numbers, comment anchors, DIB pictures.
    public class SelvelorMiscTests
    {
        /// <summary>
        /// The characters expected at the end of a paragraph line and of a table row's end line.
        /// </summary>
        const char Para = '\u0015', Row = '\u0012';
        const int Picture = 128;   // the style bit of a picture object



        // a part of the DOCX file the control writes (a zip entry, stored or deflated)
        static string DocxPart(PDFTextControl t, string part)
        {
            string f = Path.Combine(Path.GetTempPath(), "selvelor_misc_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(f));
            byte[] zip = File.ReadAllBytes(f);
            // Scans every byte offset for the ZIP local file header signature; the i + 30 bound
            // keeps the fixed 30-byte header inside the array before its fields are read.
            for (int i = 0; i + 30 < zip.Length; i++)
            {
                if (BitConverter.ToUInt32(zip, i) != 0x04034b50) continue;
                // In a local header, offset 8 holds the compression method, 18 the compressed
                // size, 26 the name length and 28 the extra-field length; the entry's data follows
                // the header, the name and the extra field.
                int method = BitConverter.ToUInt16(zip, i + 8), size = BitConverter.ToInt32(zip, i + 18);
                int NameLen = BitConverter.ToUInt16(zip, i + 26), ExtraLen = BitConverter.ToUInt16(zip, i + 28);
                if (Encoding.UTF8.GetString(zip, i + 30, NameLen) != part) continue;
                // The stream runs from the entry's data to the end of the file, so any method
                // other than 8 (deflate) is read as stored and cut to the entry's size, while a
                // deflated entry stops where its compressed stream ends.
                var data = new MemoryStream(zip, i + 30 + NameLen + ExtraLen, zip.Length - (i + 30 + NameLen + ExtraLen));
                Stream s = method == 8 ? (Stream)new DeflateStream(data, CompressionMode.Decompress) : data;
                using (var r = new StreamReader(s)) return method == 8 ? r.ReadToEnd() : r.ReadToEnd().Substring(0, size);
            }
            return null;
        }

        /// <summary>
        /// The body lacks its RTF header, so each test prepends one with or without a numbering
        /// control word; each of the two notes has \chftn at its reference and again inside its
        /// footnote text.
        /// </summary>
        const string Notes = @"{\fonttbl{\f0 Arial;}}\f0 One{\super\chftn}{\footnote\pard{\super\chftn} A.}, two{\super\chftn}{\footnote\pard{\super\chftn} B.}.\par}";

        [Fact]
        public void NumbersFootnotesInTheDocumentsFormat()
        {
            // each note's number stands at its reference and again before its text, which the reader keeps inline
            Assert.Equal("One11 A., two22 B.." + Para, SelvelorDocs.Texts(SelvelorDocs.Read(@"{\rtf1\ansi" + Notes))[0]);
            // \ftnnruc gives upper-case Roman numerals: the second note's II stands at its
            // reference and before its text, so twoIIII; \ftnnrlc, \ftnnauc and \ftnnalc give the
            // lower-case and letter forms.
            Assert.Equal("OneII A., twoIIII B.." + Para, SelvelorDocs.Texts(SelvelorDocs.Read(@"{\rtf1\ansi\ftnnruc" + Notes))[0]);
            Assert.Equal("Oneii A., twoiiii B.." + Para, SelvelorDocs.Texts(SelvelorDocs.Read(@"{\rtf1\ansi\ftnnrlc" + Notes))[0]);
            Assert.Equal("OneAA A., twoBB B.." + Para, SelvelorDocs.Texts(SelvelorDocs.Read(@"{\rtf1\ansi\ftnnauc" + Notes))[0]);
            Assert.Equal("Oneaa A., twobb B.." + Para, SelvelorDocs.Texts(SelvelorDocs.Read(@"{\rtf1\ansi\ftnnalc" + Notes))[0]);
        }

        [Fact]
        public void WritesCommentAroundTheCommentedTextOnly()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Plain {\*\atrfstart 7}commented{\*\atrfend 7}{\*\atnid AB}{\*\atnauthor Ann}\chatn" +
                @"{\*\annotation{\*\atnref 7}Check.} plain {\*\atrfstart 8}again{\*\atrfend 8}{\*\atnid CD}{\*\atnauthor Bob}\chatn{\*\annotation{\*\atnref 8}More.}.\par}");
            // Annotation text is not part of the body text; doubled spaces are collapsed before
            // comparing.
            Assert.Equal("Plain commented plain again." + Para, SelvelorDocs.Texts(t)[0].Replace("  ", " "));
            string doc = DocxPart(t, "word/document.xml");
            // The writer numbers comments 1 and 2 in document order, not by the RTF range numbers
            // 7 and 8.
            int start1 = doc.IndexOf("<w:commentRangeStart w:id=\"1\""), end1 = doc.IndexOf("<w:commentRangeEnd w:id=\"1\"");
            int start2 = doc.IndexOf("<w:commentRangeStart w:id=\"2\""), end2 = doc.IndexOf("<w:commentRangeEnd w:id=\"2\"");
            // Each start follows the plain text before it and precedes its commented run, and each
            // end follows that run, so only the marked words lie inside a range.
            Assert.True(doc.IndexOf(">Plain <") < start1 && start1 < doc.IndexOf(">commented<") && doc.IndexOf(">commented<") < end1);
            Assert.True(end1 < doc.IndexOf("> plain <") && doc.IndexOf("> plain <") < start2 && start2 < doc.IndexOf(">again<") && doc.IndexOf(">again<") < end2);
            Assert.Contains("<w:commentReference w:id=\"1\"", doc);
            Assert.Contains("<w:commentReference w:id=\"2\"", doc);
            string comments = DocxPart(t, "word/comments.xml");
            // The author attribute carries the \atnauthor value and the initials the \atnid value.
            Assert.Contains("w:id=\"1\" w:author=\"Ann\" w:initials=\"AB\"", comments);
            Assert.Contains("w:id=\"2\" w:author=\"Bob\" w:initials=\"CD\"", comments);
        }

        // tables the htmlpdf editor builds hold their rows as the RTF reader's do: each row ends in
        // its row-end line and is linked into the table's rows, and the DOCX writer writes them
        [Fact]
        public void BuildsTableRowsThatAreWrittenAndReadBack()
        {
            var t = new PDFTextControl();
            // A 20-row, 3-column table; with one row inserted and a line before and after the
            // table there are 2 + 21 × 4 = 86 lines, each row being three cell lines and a row-end
            // line.
            t.TerCreateTable(20, 3, false);
            Assert.True(t.SetTerCursorPos(1, 0, false));
            t.TerInsertTableRow(true, false);
            string[] lines = SelvelorDocs.Texts(t);
            Assert.Equal(2 + 21 * 4, lines.Length);
            Assert.Equal("" + Row, lines[8]);                 // the new row follows the first
            int row = t.cell[t.text[1].cid].row;
            for (int l = 1; l < lines.Length - 1; l += 4, row = t.TableRow[row].NextRow)
                Assert.Equal(row, t.cell[t.text[l].cid].row);
            Assert.True(row <= 0);

            string f = Path.Combine(Path.GetTempPath(), "selvelor_misc_" + Guid.NewGuid().ToString("N") + ".docx");
            Assert.True(t.SaveTerFile(f));
            var back = new PDFTextControl();
            Assert.True(back.ReadTerFile(f));
            Assert.Equal(lines, SelvelorDocs.Texts(back));
        }

        // htmlpdf reads its HTML headers and footers back as RTF (Data, output format 2), emptying
        // the control between them; text in the auto colour has the default text colour
        [Fact]
        public void GivesTextBackAsRtfAndAutoColourAsTheDefault()
        {
            var hm = new htmlpdf.HtmlPDFMain();
            hm.SetHdrFtrText(htmlpdf.HtmlPDFMain.HF_HDR, htmlpdf.HtmlPDFMain.HFTYPE_HTML, "<p>Page head</p>");
            hm.SetHdrFtrText(htmlpdf.HtmlPDFMain.HF_FTR, htmlpdf.HtmlPDFMain.HFTYPE_HTML, "<p>Page foot</p>");
            PDFTextControl tern;
            htmlpdf.PDFSubMain htn;
            Assert.True(hm.InitConversion(out tern, out htn));

            // Colour table entry 0 is empty, the auto colour, so Auto has no explicit colour while
            // Red uses entry 1.
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green0\blue0;}\f0 Auto\par\cf1 Red\par}");
            // Output format 2 makes Data give the document as RTF.
            t.TerSetOutputFormat(2);
            Assert.Contains("Auto\\par", t.Data);
            System.Drawing.Color color, back;
            Assert.True(t.TerGetTextColor(t.TerGetCurFont(0, 0), out color, out back));
            Assert.Equal(System.Drawing.Color.Black.ToArgb(), color.ToArgb());
        }

        [Fact]
        public void ReadsDeviceIndependentBitmapPicture()
        {
            // A DIB picture 2 by 2 pixels, shown at 300 by 300 twips.
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Pic:{\pict\dibitmap0\picw2\pich2\picwgoal300\pichgoal300 " +
                "280000000200000002000000010018000000000010000000000000000000000000000000000000000000ff00ff000000ff0000ffffff0000" + @"}\par}");
            string text;
            int[] fonts;
            Assert.True(t.TerGetLine(0, out text, out fonts) >= 0);
            // The picture is a single character after Pic:, so its index is above zero.
            int pict = text.IndexOf('\u0018');
            Assert.True(pict > 0);
            string face;
            int size, style;
            Assert.True(t.GetFontInfo(fonts[pict], out face, out size, out style));
            Assert.Equal(Picture, style & Picture);
        }
    }
}
