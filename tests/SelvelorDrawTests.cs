using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using SELVELOR;
using Xunit;

namespace Tests
{
    // SELVELOR drawing helpers that run without GDI, through the paths that call them.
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
