using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using htmlpdf;
using iTextSharp.text.pdf;
using SELVELOR;
using Xunit;

// HTML to PDF: the HTML reader (htmlpdf) filling the text control, and PDFBuilder.HTMLtoPDF running
// the wkhtmltopdf host program. The PDF step of HtmlPDFMain needs GDI metafile playback, which Mono
// lacks, so it is not run here.
[Collection("StartupPath")]
public class HtmlPdfTests
{
    // Most of the control's document API is internal; the test reads it back through reflection.
    static object Call(object target, string name, params object[] args)
    {
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .First(x => x.Name == name && x.GetParameters().Length == args.Length);
        object r = m.Invoke(target, args);
        return r;
    }

    static object[] CallOut(object target, string name, int outs, params object[] first)
    {
        object[] args = first.Concat(new object[outs]).ToArray();
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .First(x => x.Name == name && x.GetParameters().Length == args.Length);
        object r = m.Invoke(target, args);
        return new[] { r }.Concat(args.Skip(first.Length)).ToArray();
    }

    class Line
    {
        public string Text;
        public int[] Fonts;
        public int Cell, Row, Pfmt;
    }

    static List<Line> ReadLines(PDFTextControl tern)
    {
        int total = (int)Call(tern, "TerGetParam", 1);
        var lines = new List<Line>();
        for (int i = 0; i < total; i++)
        {
            object[] l = CallOut(tern, "TerGetLine", 2, i);
            object[] info = CallOut(tern, "TerGetLineInfo", 8, i);
            lines.Add(new Line { Text = (string)l[1], Fonts = (int[])l[2], Pfmt = (int)info[1], Cell = (int)info[2], Row = (int)info[8] });
        }
        return lines;
    }

    static PDFTextControl Read(string html, out PDFSubMain htn)
    {
        PDFTextControl tern = PDFSubMain.HtnTern();
        htn = new PDFSubMain(tern);
        Assert.True(htn.HtsRead(1, "", html, ""));
        return tern;
    }

    static int FontOf(List<Line> lines, string word)
    {
        Line l = lines.First(x => x.Text.Contains(word));
        return l.Fonts[l.Text.IndexOf(word)];
    }

    [Fact]
    public void HtsRead_PutsHeadingsBoldListTableAndLinkIntoTheControl()
    {
        PDFSubMain htn;
        PDFTextControl tern = Read("<html><head><title>T</title></head><body>\r\n<h1>Title</h1>\r\n<p>Plain <b>bold</b> text</p>\r\n" +
            "<ul><li>One</li><li>Two</li></ul>\r\n<table border=1><tr><td>A1</td><td>B1</td></tr><tr><td>A2</td><td>B2</td></tr></table>\r\n" +
            "<p>See <a href=\"http://example.com/x\">the link</a>.</p></body></html>", out htn);
        List<Line> lines = ReadLines(tern);
        string all = string.Concat(lines.Select(l => l.Text));
        foreach (string w in new[] { "Title", "Plain ", "bold", " text", "One", "Two", "A1", "B1", "A2", "B2", "the link" })
            Assert.Contains(w, all);
        Assert.DoesNotContain("<", all);

        // heading: bold, larger than the body text
        object[] h1 = CallOut(tern, "GetFontInfo", 3, FontOf(lines, "Title"));
        object[] plain = CallOut(tern, "GetFontInfo", 3, FontOf(lines, "Plain"));
        object[] bold = CallOut(tern, "GetFontInfo", 3, FontOf(lines, "bold"));
        Assert.NotEqual(0, (int)h1[3] & tc.TFCH_BOLD);
        Assert.True((int)h1[2] > (int)plain[2]);
        Assert.Equal(0, (int)plain[3] & tc.TFCH_BOLD);
        Assert.NotEqual(0, (int)bold[3] & tc.TFCH_BOLD);
        Assert.Equal(plain[2], bold[2]);

        // list items: paragraphs with a bullet, each its own line
        foreach (string item in new[] { "One", "Two" })
        {
            int line = lines.FindIndex(l => l.Text.StartsWith(item));
            Assert.NotEqual(0, (int)CallOut(tern, "TerGetBulletInfo2", 6, 1, line)[0]);
        }
        Assert.Equal(0, (int)CallOut(tern, "TerGetBulletInfo2", 6, 1, lines.FindIndex(l => l.Text.StartsWith("Plain")))[0]);

        // table: four cells, two rows of two
        Line a1 = lines.First(l => l.Text.StartsWith("A1")), b1 = lines.First(l => l.Text.StartsWith("B1"));
        Line a2 = lines.First(l => l.Text.StartsWith("A2")), b2 = lines.First(l => l.Text.StartsWith("B2"));
        Assert.True(a1.Cell > 0 && b1.Cell > 0 && a2.Cell > 0 && b2.Cell > 0);
        Assert.Equal(4, new[] { a1.Cell, b1.Cell, a2.Cell, b2.Cell }.Distinct().Count());
        Assert.Equal(a1.Row, b1.Row);
        Assert.Equal(a2.Row, b2.Row);
        Assert.NotEqual(a1.Row, a2.Row);
        Assert.Equal(0, lines.First(l => l.Text.StartsWith("Plain")).Cell);

        // link: a hyperlink field carrying the href, on the link text only
        int link = FontOf(lines, "the link");
        Assert.Equal(14, (int)Call(tern, "TerGetFontFieldId", link));
        Assert.Contains("http://example.com/x", (string)CallOut(tern, "TerGetFontFieldCode", 1, link)[1]);
        Assert.NotEqual(14, (int)Call(tern, "TerGetFontFieldId", FontOf(lines, "See")));

        // and the document goes back out as HTML through the owner
        string back;
        Assert.True(htn.HtsWrite(1, null, out back, false));
        Assert.Contains("<h1>Title</h1>", back);
        Assert.Contains("<b>bold</b>", back);
        Assert.Contains("<li>One</li>", back);
        Assert.Matches(@"<td><p>A1</p>\s*</td><td><p>B1</p>", back);
        Assert.Contains("http://example.com/x", back);
        tern.Dispose();
    }

    [Fact]
    public void HtsRead_RepairsMalformedMarkupTheWayTheReaderDoes()
    {
        PDFSubMain htn;
        // a cell with no row opened, a stray '<' in text, an entity, an unclosed bold tag
        PDFTextControl tern = Read("<body><table><td>cell</td></table><p>3 &lt; 4 < 5 &amp; <b>open</p><p>after</p></body>", out htn);
        List<Line> lines = ReadLines(tern);
        Line cell = lines.First(l => l.Text.Contains("cell"));
        Assert.True(cell.Cell > 0);
        Assert.True(cell.Row > 0);            // the reader opened the missing row itself
        string all = string.Concat(lines.Select(l => l.Text));
        Assert.Contains("3 < 4 < 5 & open", all);
        Assert.Contains("after", all);
        Assert.NotEqual(0, (int)CallOut(tern, "GetFontInfo", 3, FontOf(lines, "open"))[3] & tc.TFCH_BOLD);
        tern.Dispose();
    }

    // a link goes in at the caret; with nothing selected, the form command makes the caret's paragraph a form
    [Fact]
    public void HtsInsertLinkAndHtsSetForm_WorkAtTheCaret()
    {
        PDFSubMain htn;
        PDFTextControl tern = Read("<html><body><p>First.</p><p>Second para.</p></body></html>", out htn);
        Assert.True(tern.SetTerCursorPos(1, 3, false));
        Assert.True(htn.HtsInsertLink("here", null, "http://example.com/", null, false, false));
        List<Line> lines = ReadLines(tern);
        Assert.StartsWith("Sechereond para.", lines[1].Text);
        Assert.Equal(14, (int)Call(tern, "TerGetFontFieldId", FontOf(lines, "here")));

        Assert.True(tern.SetTerCursorPos(0, 2, false));
        Assert.True(htn.HtsSetForm(true, false));
        Func<int, int> form = line => (int)CallOut(tern, "TerGetParaInfo", 12, line)[6] & tc.TPF_READONLY;
        Assert.Equal(new[] { tc.TPF_READONLY, 0 }, new[] { form(0), form(1) });
        tern.Dispose();
    }

    // a form's fields are read into their controls, which hold the fields' values, and are kept as control
    // objects (the object type the painter takes for a control)
    [Fact]
    public void HtsRead_PutsFormFieldsInAsControlsWithTheirValues()
    {
        PDFSubMain htn;
        PDFTextControl tern = Read("<form><input type=text name=a value=x><input type=checkbox name=b checked>" +
            "<input type=radio name=c><textarea name=d>Long</textarea></form>", out htn);
        string name, text;
        int check;
        Assert.Equal(new object[] { "x", 1, "Long" }, new[] { 0, 1, 3 }.Select(i =>
        {
            htn.HtsGetFieldData(0, i, out name, out check, out text);
            return i == 1 ? (object)check : text;
        }));
        List<Line> lines = ReadLines(tern);
        int[] objects = lines.SelectMany(l => l.Text.Select((c, i) => c == '\u0018' ? l.Fonts[i] : 0)).Where(f => f > 0).ToArray();
        Assert.Equal(4, objects.Length);
        Assert.All(objects, f => Assert.Equal(5, tern.TerFont[f].ObjectType));
        tern.Dispose();
    }

    // a field inserted while editing goes in at the caret, and the first field made answers a non-zero id
    [Fact]
    public void HtsInsertTextField_PutsTheFieldAtTheCaretAndAnswersItsId()
    {
        PDFSubMain htn;
        PDFTextControl tern = Read("<form action=\"/x\"><p>first</p><p>second</p><p>third</p><p>fourth</p><p>fifth para</p><p>sixth</p></form>", out htn);
        List<Line> lines = ReadLines(tern);
        int line = lines.FindIndex(l => l.Text.StartsWith("fifth"));
        Assert.True(tern.SetTerCursorPos(line, 2, false));
        Assert.NotEqual(0, htn.HtsInsertTextField("f1", 0, 10, 20, 1, "init", false));
        Assert.StartsWith("fi\u0018fth para", ReadLines(tern)[line].Text);
        tern.Dispose();
    }

    // a picture and a form's fields are written as img and the form's tags, and read back as they were
    [Fact]
    public void HtsWrite_WritesPicturesAndFormFieldsThatReadBack()
    {
        string png = Path.Combine(Path.GetTempPath(), "htmlpdf" + Guid.NewGuid().ToString("N") + ".png");
        using (var bmp = new System.Drawing.Bitmap(4, 3))
            bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        PDFSubMain htn, again;
        PDFTextControl tern = Read("<p><img src=\"" + png + "\" width=40 height=30></p><form action=\"/x\" method=post><p>Name " +
            "<input type=text name=a value=xyz size=12> <input type=checkbox name=c checked> <select name=s><option value=1>One" +
            "<option value=2 selected>Two</select> <textarea name=t rows=2 cols=10>Long</textarea></p></form>", out htn);
        string back;
        Assert.True(htn.HtsWrite(1, null, out back, false));
        foreach (string tag in new[] { "<form", "<input", "<img" })
            Assert.Contains(tag, back);
        PDFTextControl copy = Read(back, out again);

        Func<PDFTextControl, string> picture = t => string.Join(";", ReadLines(t).SelectMany(l => l.Text.Select((c, i) => c == '\u0018' ? l.Fonts[i] : 0))
            .Where(f => f > 0 && (t.TerFont[f].style & 0x80) != 0).Select(f => t.TerFont[f].PictWidth + "x" + t.TerFont[f].PictHeight));
        Func<PDFSubMain, string> fields = h => string.Join(";", h.InField.Take(h.TotalFields).Select(f => f.type + " " + f.name + "=" + f.pData +
            " " + f.iData + " " + h.form[f.FormId].action + (f.pItem == null ? "" : " " + string.Join(",", f.pItem.Take(f.iData + 1).Select(o => o.pValue + ":" + o.pText + (o.selected ? "*" : ""))))));
        Assert.NotEqual("", picture(tern));
        Assert.Equal(picture(tern), picture(copy));
        Assert.Equal("0 a=xyz 0 /x;5 c= 1 /x;9 s= 1 /x 1:One,2:Two*;4 t=Long 0 /x", fields(htn));
        Assert.Equal(fields(htn), fields(again));
        tern.Dispose();
        copy.Dispose();
        File.Delete(png);
    }

    // File > Save As asks for a name and writes the document there as HTML, under that name from then on
    [Fact]
    public void SaveAsWritesTheDocumentUnderTheNameChosen()
    {
        string file = Path.Combine(Path.GetTempPath(), "htmlpdf" + Guid.NewGuid().ToString("N") + ".htm");
        PDFSubMain htn;
        PDFTextControl tern = Read("<p>Hello there</p>", out htn);
        bool handled = false;
        SelvelorTests.WebControlTests.Answer(() => handled = htn.HtsCommand(hc.HTM_SAVE_AS), file);
        Assert.True(handled);
        Assert.Contains("Hello there", File.ReadAllText(file));
        Assert.Equal(file, htn.HtsGetFileName());
        tern.Dispose();
        File.Delete(file);
    }

    [Fact]
    public void HtmlToPdf_ConvertsWithTheHostProgramAndProtectsThePdf()
    {
        string wk = "/usr/bin/wkhtmltopdf";
        Assert.True(File.Exists(wk), "the host program wkhtmltopdf is not installed");
        // HTMLtoPDF runs the converter found next to the program under its Windows build name.
        string exe = Path.Combine(Application.StartupPath, "wkhtmltopdfvista32.exe");
        File.WriteAllText(exe, "#!/bin/sh\nexec " + wk + " \"$@\"\n");
        using (Process chmod = Process.Start(new ProcessStartInfo("chmod", "+x \"" + exe + "\"") { UseShellExecute = false }))
            chmod.WaitForExit();

        string dir = Path.Combine(Path.GetTempPath(), "htmlpdf" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string pdf = Path.Combine(dir, "out.pdf"), locked = Path.Combine(dir, "locked.pdf");
        var conv = new PDFBuilder.HTMLtoPDF();
        Assert.True(conv.CreatePDFFileInHTMLString(pdf, "<html><body><h1>Invoice</h1><p>Total <b>42</b></p></body></html>"));

        byte[] bytes = File.ReadAllBytes(pdf);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
        var reader = new PdfReader(bytes);
        Assert.True(reader.NumberOfPages >= 1);
        Assert.True(reader.IsEncrypted());          // the owner password was added
        reader.Close();

        Assert.True(conv.ProtectPDFDocument("secret", pdf, locked, ""));
        Assert.ThrowsAny<Exception>(() => new PdfReader(File.ReadAllBytes(locked)));
        var opened = new PdfReader(File.ReadAllBytes(locked), System.Text.Encoding.ASCII.GetBytes("secret"));
        Assert.Equal(reader.NumberOfPages, opened.NumberOfPages);
        opened.Close();

        // ChangeMetadata cannot stamp a PDF locked with the owner password: it logs and leaves it as it was
        byte[] before = File.ReadAllBytes(pdf);
        conv.ChangeMetadata(pdf);
        Assert.Equal(before, File.ReadAllBytes(pdf));
        string plain = Path.Combine(dir, "plain.pdf");
        using (var fs = new FileStream(plain, FileMode.Create))
        {
            var doc = new iTextSharp.text.Document();
            PdfWriter.GetInstance(doc, fs);
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph("plain"));
            doc.Close();
        }
        conv.ChangeMetadata(plain);             // a PDF without passwords gets the new entries
        var meta = new PdfReader(plain);
        Assert.Equal("asa", meta.Info["Author"]);
        Assert.Equal("fgf", meta.Info["Title"]);
        meta.Close();
        Directory.Delete(dir, true);
    }
}
