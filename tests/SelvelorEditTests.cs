/*
 * Tests that drive a PDFTextControl through its public editing calls and check the document after
 * each step. Each test starts from an empty control or from RTF loaded with SelvelorDocs.Read. It
 * edits the text by inserting, deleting blocks, searching and replacing or setting character
 * styles. It then compares the line strings from SelvelorDocs.Texts against what it expects. Most
 * tests also undo their edits in reverse order and check that the earlier text comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR editing through the control's API: inserting and deleting text, undo, table cells.
    public class SelvelorEditTests
    {
        /// <summary>
        /// The expected line strings end in one of these marks: Para after a paragraph, Cell after
        /// a table cell and Row after a row end.
        /// </summary>
        const char Para = '\u0015', Cell = '\u0013', Row = '\u0012';
        const string TableRtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs20 Before.\par" +
            @"\trowd\cellx2000\cellx4000\intbl A1\cell B1\cell\row" +
            @"\trowd\cellx2000\cellx4000\intbl A2\cell B2\cell\row\pard After.\par}";



        [Fact]
        public void InsertsTextAndParagraphsThenUndoesAndRedoes()
        {
            var t = new PDFTextControl();
            Assert.True(t.TerInsertText("Hello world", -1, -1, false));
            Assert.Equal(new[] { "Hello world" + Para }, SelvelorDocs.Texts(t));
            Assert.True(t.TerInsertText("\r\nSecond", -1, -1, false));     // at the caret, after "world"
            Assert.Equal(new[] { "Hello world" + Para, "Second" + Para }, SelvelorDocs.Texts(t));
            Assert.True(t.SetTerCursorPos(0, 5, false));
            Assert.True(t.TerInsertText(",", -1, -1, false));
            Assert.Equal("Hello, world" + Para, SelvelorDocs.Texts(t)[0]);

            // Each insert is its own undo step: this undo takes back the comma, the next the
            // "\r\nSecond" insert, and the redo restores it.
            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal(new[] { "Hello world" + Para, "Second" + Para }, SelvelorDocs.Texts(t));
            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal(new[] { "Hello world" + Para }, SelvelorDocs.Texts(t));
            t.TerCommand(PDFTextControl.TE_REDO);
            Assert.Equal(new[] { "Hello world" + Para, "Second" + Para }, SelvelorDocs.Texts(t));
            // The second of these two undos takes back the first insert, leaving a single empty
            // paragraph.
            t.TerCommand(PDFTextControl.TE_UNDO);
            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal(new[] { "" + Para }, SelvelorDocs.Texts(t));
            t.TerCommand(PDFTextControl.TE_UNDO);                           // nothing left to undo
            Assert.Equal(new[] { "" + Para }, SelvelorDocs.Texts(t));
        }

        [Fact]
        public void DeletesABlockAcrossParagraphsAndUndoesIt()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Alpha one.\par Beta two.\par Gamma.\par}");
            Assert.False(t.TerDeleteBlock(false));                         // nothing selected
            Assert.True(t.SelectTerText(0, 5, 1, 4, false));
            Assert.True(t.TerDeleteBlock(false));
            Assert.Equal(new[] { "Alpha two." + Para, "Gamma." + Para }, SelvelorDocs.Texts(t));
            Assert.Equal(2, t.TerGetParam(1));                               // lines
            Assert.Equal(5, t.TerGetParam(3));                              // the caret is where the block began

            // typing over a selection replaces it, and one undo takes back both
            Assert.True(t.SelectTerText(1, 0, 1, 5, false));
            Assert.True(t.InsertTerText("Delta", false));
            Assert.Equal("Delta." + Para, SelvelorDocs.Texts(t)[1]);
            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal("Gamma." + Para, SelvelorDocs.Texts(t)[1]);

            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal(new[] { "Alpha one." + Para, "Beta two." + Para, "Gamma." + Para }, SelvelorDocs.Texts(t));
        }

        [Fact]
        public void SelectAllTakesTheLastCharacterOfAParagraphWithoutMark()
        {
            // The last paragraph "Two" has no \par, so it has no end mark and the empty line left
            // behind has none either.
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 One.\par Two}");
            t.TerCommand(PDFTextControl.TE_SELECT_ALL);
            t.TerCommand(PDFTextControl.TE_DEL);
            Assert.Equal(new[] { "" }, SelvelorDocs.Texts(t));
        }

        // select all and delete takes the tables out whole, a table that ends the text too, whose last row end
        // goes with it: the one line left stands outside tables
        [Fact]
        public void SelectAllAndDeleteTakesTheTablesOut()
        {
            var t = SelvelorDocs.Read(TableRtf);
            t.TerCommand(PDFTextControl.TE_SELECT_ALL);
            t.TerCommand(PDFTextControl.TE_DEL);
            Assert.Equal(new[] { "" + Para }, SelvelorDocs.Texts(t));
            t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\trowd\cellx2000\cellx4000\intbl A1\cell B1\cell\row}");
            t.TerCommand(PDFTextControl.TE_SELECT_ALL);
            t.TerCommand(PDFTextControl.TE_DEL);
            Assert.Equal(new[] { "" }, SelvelorDocs.Texts(t));
            Assert.Equal(0, t.TerGetLineParam(0, 3));
        }

        /// <summary>
        /// Returns the aux value, the seventh out argument of TerGetParaInfo, after asserting that
        /// the call succeeds.
        /// </summary>
        static int ParaAux(PDFTextControl t, int line)
        {
            int aux;
            Assert.True(t.TerGetParaInfo(line, out _, out _, out _, out _, out _, out aux, out _, out _, out _, out _, out _, out _));
            return aux;
        }

        // htmlpdf's paragraph commands find the paragraph by the line flags and change the selected one
        [Fact]
        public void ParagraphCommandsOfHtmlPdfChangeTheSelectedParagraph()
        {
            var t = new PDFTextControl();
            var htn = new htmlpdf.PDFSubMain(t);
            Assert.True(htn.HtsRead(1, "", "<html><body><p>First.</p><p>Second para.</p></body></html>", ""));
            Assert.True(t.SelectTerText(1, 0, 1, 3, false));
            Assert.True(htn.HtsSetHeader(2, false));
            // Heading level 2 gives 2 << 6 = 128.
            Assert.Equal(2 << 6, ParaAux(t, 1));        // heading level 2
            Assert.True(htn.HtsSetMiscParaType(2, false));
            Assert.Equal(2 << 9, ParaAux(t, 1));        // preformatted
            // Clears both the heading and the preformatted value set above, so the aux value
            // returns to 0.
            Assert.True(htn.HtsParaNormal(false));
            Assert.Equal(0, ParaAux(t, 1));
            Assert.Equal(0, ParaAux(t, 0));
            // The list and form commands are only checked to succeed; their effect on the
            // paragraph is not examined.
            Assert.True(htn.HtsSetList(1, 1, 0, false) && htn.HtsSetListEx(2, 1, 0, 0, false) && htn.HtsSetForm(true, false));
            Assert.True(t.SetTerCursorPos(1, 3, false));
            // Inserts the link at column 3 of "Second para.".
            Assert.True(htn.HtsInsertLink("here", null, "http://example.com/", null, false, false));
            Assert.True(t.SetTerCursorPos(1, 0, false));
            Assert.True(htn.HtsInsertRule(false));      // at the start of a paragraph
        }

        [Fact]
        public void EditsTableCellsKeepingTheTable()
        {
            var t = SelvelorDocs.Read(TableRtf);
            string[] orig = SelvelorDocs.Texts(t);
            Assert.Equal(new[] { "Before." + Para, "A1" + Cell, "B1" + Cell, "" + Row, "A2" + Cell, "B2" + Cell, "" + Row, "After." + Para }, orig);

            // Column 2 of "A1" is the end of the cell text, before the Cell mark.
            Assert.True(t.SetTerCursorPos(1, 2, false));
            Assert.True(t.TerInsertText("x", -1, -1, false));
            Assert.Equal("A1x" + Cell, SelvelorDocs.Texts(t)[1]);

            // a block across two cells empties them; the cells stay
            Assert.True(t.SelectTerText(1, 0, 2, 2, false));
            Assert.True(t.TerDeleteBlock(false));
            string[] now = SelvelorDocs.Texts(t);
            Assert.Equal(new[] { "" + Cell, "" + Cell, "" + Row }, new[] { now[1], now[2], now[3] });
            Assert.Equal(orig.Length, now.Length);
            Assert.NotEqual(t.TerGetLineParam(1, 3), t.TerGetLineParam(2, 3));   // two cells still

            // a block of whole rows takes the rows out
            Assert.True(t.SelectTerText(4, 0, 6, 1, false));
            Assert.True(t.TerDeleteBlock(false));
            Assert.Equal(new[] { "Before." + Para, "" + Cell, "" + Cell, "" + Row, "After." + Para }, SelvelorDocs.Texts(t));
            Assert.Equal(0, t.TerGetLineParam(4, 3));                       // "After." is outside the table

            // Three undos take back the row delete, the cell block delete and the "x" insert, in
            // that order.
            t.TerCommand(PDFTextControl.TE_UNDO);
            t.TerCommand(PDFTextControl.TE_UNDO);
            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal(orig, SelvelorDocs.Texts(t));
            Assert.Equal(t.TerGetLineParam(2, 3), t.TerGetLineParam(3, 3));  // the row end keeps its cell

            // a block from the text before the table into a cell keeps the paragraph end before it
            Assert.True(t.SelectTerText(0, 3, 1, 1, false));
            Assert.True(t.TerDeleteBlock(false));
            Assert.Equal(new[] { "Bef" + Para, "1" + Cell }, new[] { SelvelorDocs.Texts(t)[0], SelvelorDocs.Texts(t)[1] });
            t.TerCommand(PDFTextControl.TE_UNDO);
            Assert.Equal(orig, SelvelorDocs.Texts(t));
        }

        [Fact]
        public void SearchesAndReplaces()
        {
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 one two one.\par}");
            string search = "TWO";
            int end = -1, len;
            // With no case flag the search ignores case and writes the matched document text back
            // into search.
            Assert.True(t.TerSearchReplace(ref search, null, PDFTextControl.SRCH_RETURN_TEXT, 0, ref end, out len));
            Assert.Equal("two", search);
            // "two" starts at index 4 of "one two one." and is three long, so end comes back as 7.
            Assert.Equal(7, end);
            search = "TWO";
            end = -1;
            Assert.False(t.TerSearchReplace(ref search, null, PDFTextControl.SRCH_CASE, 0, ref end, out len));

            search = "one";
            end = -1;
            // With SRCH_ALL both occurrences of "one" are replaced in one call.
            Assert.True(t.TerSearchReplace(ref search, "three", PDFTextControl.SRCH_REPLACE | PDFTextControl.SRCH_ALL, 0, ref end, out len));
            Assert.Equal(new[] { "three two three." + Para }, SelvelorDocs.Texts(t));
            t.TerCommand(PDFTextControl.TE_UNDO);                           // one step undoes every replacement
            Assert.Equal(new[] { "one two one." + Para }, SelvelorDocs.Texts(t));
        }

        [Fact]
        public void SetsCharacterStyleOnTheSelection()
        {
            // The style value is a bit mask and bit 2 marks bold, so the checks below test style &
            // Bold.
            const int Bold = 2;
            var t = SelvelorDocs.Read(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 plain text\par}");
            // Columns 6 to 10 of "plain text" cover "text".
            Assert.True(t.SelectTerText(0, 6, 0, 10, false));
            t.SetTerCharStyle(Bold, true, false);
            string face;
            int size, style;
            // Column 7 lies inside the bold "text" and column 2 inside "plain", so the two font
            // ids must differ.
            Assert.True(t.GetFontInfo(t.TerGetCurFont(0, 7), out face, out size, out style));
            Assert.Equal(Bold, style & Bold);
            Assert.True(t.GetFontInfo(t.TerGetCurFont(0, 2), out face, out size, out style));
            Assert.Equal(0, style & Bold);
            Assert.Equal("Arial", face);
            t.TerCommand(PDFTextControl.TE_UNDO);
            // After undo both positions use the same font id again, which shows the bold run is
            // gone.
            Assert.Equal(t.TerGetCurFont(0, 2), t.TerGetCurFont(0, 7));
        }
    }
}
