// Stand-in for Microsoft Word driven through COM (Microsoft.Office.Interop.Word), a host program
// that is not on this machine. A document is its plain text: Open and InsertFile read files as
// text, Find/Replace works on that text and SaveAs writes it out. Only the members
// MSWordAutomation calls are here.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0 }
    public enum WdBreakType { wdPageBreak = 7 }
    public enum WdFindWrap { wdFindContinue = 1 }
    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }
    public enum WdSaveFormat { }

    /// <summary>Word's application object also answers to .Application (it points at itself).</summary>
    public abstract class _Application
    {
        public Application Application { get { return (Application)this; } }
    }

    public class Application : _Application
    {
        public Application() { Documents = new Documents(this); }
        public WdAlertLevel DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public Documents Documents { get; }
        public Document ActiveDocument { get; internal set; }
        public Selection Selection { get { return new Selection(ActiveDocument); } }
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (Document d in Documents.ToArray()) d.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public class Documents : List<Document>
    {
        readonly Application app;
        internal Documents(Application application) { app = application; }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible)
        {
            string path = (string)FileName;
            // Reads the file as plain text and ignores the other options, unlike Word, which opens
            // formatted documents.
            return Register(new Document { Text = File.ReadAllText(path), FullName = path });
        }

        /// <summary>A new document holding a copy of the template's text (empty without a template).</summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            string template = Template as string;
            return Register(new Document { Text = string.IsNullOrEmpty(template) ? "" : File.ReadAllText(template) });
        }

        Document Register(Document doc)
        {
            doc.Owner = this;
            Add(doc);
            app.ActiveDocument = doc;
            return doc;
        }
    }

    public class Document
    {
        internal Documents Owner;
        public string Text { get; set; } = "";
        public string FullName { get; internal set; }
        public void Activate() { }
        /// <summary>The main story: one range over the whole text.</summary>
        public IEnumerable<Range> StoryRanges { get { yield return new Range(this); } }

        public void Save()
        {
            // A document that has never been saved throws here, where Word shows its Save As
            // dialog.
            if (FullName == null) throw new InvalidOperationException("The document has never been saved.");
            File.WriteAllText(FullName, Text);
        }
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter)
        {
            // FileFormat is ignored, so the text is always written out as plain text.
            FullName = (string)FileName;
            Save();
        }
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // SaveChanges is ignored, and ActiveDocument keeps pointing at the closed document,
            // unlike in Word.
            if (Owner != null) Owner.Remove(this);
        }
    }

    public class Selection
    {
        readonly Document doc;
        internal Selection(Document document) { doc = document; }
        /// <summary>Appends the file's text to the document.</summary>
        public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment)
        {
            // Always appends to the end of the active document, rather than inserting at the
            // selection as Word does.
            doc.Text += File.ReadAllText(FileName);
        }
        public void InsertBreak(ref object Type) { doc.Text += "\f"; }
    }

    public class Range
    {
        readonly Document doc;
        internal int Start, End;
        internal Range(Document document) { doc = document; End = document.Text.Length; Find = new Find(this); }
        public Find Find { get; }
        internal Document Document { get { return doc; } }
        public void Select() { }
        /// <summary>Puts the clipboard text in place of the range.</summary>
        public void Paste()
        {
            string clip = System.Windows.Forms.Clipboard.GetText();
            doc.Text = doc.Text.Substring(0, Start) + clip + doc.Text.Substring(End);
            End = Start + clip.Length;
        }
    }

    public class Replacement { public string Text { get; set; } }

    public class Find
    {
        readonly Range range;
        internal Find(Range r) { range = r; }
        public string Text { get; set; }
        public Replacement Replacement { get; } = new Replacement();
        public WdFindWrap Wrap { get; set; }

        /// <summary>
        /// Looks for Text in the range. Found, the range shrinks to the match; with Replace
        /// wdReplaceOne or wdReplaceAll the match (or every match) becomes Replacement.Text.
        /// </summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl)
        {
            // MatchCase, MatchWildcards, Wrap and the other options are ignored, so the search is
            // always ordinal and case-sensitive, while Word matches case only when asked.
            string what = FindText as string ?? Text;
            Document doc = range.Document;
            int at = string.IsNullOrEmpty(what) ? -1 : doc.Text.IndexOf(what, range.Start, range.End - range.Start, StringComparison.Ordinal);
            if (at < 0) return false;
            WdReplace mode = Replace is WdReplace ? (WdReplace)Replace : WdReplace.wdReplaceNone;
            string with = ReplaceWith as string ?? Replacement.Text ?? "";
            if (mode == WdReplace.wdReplaceAll)
                doc.Text = doc.Text.Substring(0, at) + doc.Text.Substring(at).Replace(what, with);
            else if (mode == WdReplace.wdReplaceOne)
                doc.Text = doc.Text.Substring(0, at) + with + doc.Text.Substring(at + what.Length);
            range.Start = at;
            range.End = at + (mode == WdReplace.wdReplaceNone ? what.Length : with.Length);
            return true;
        }
    }
}
