using System;
using System.Collections.Generic;
using System.IO;
using SELVELOR;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reads an RTF text into a new control, and lists the control's lines, as the Selvelor tests need.
    /// </summary>
    static class SelvelorDocs
    {
        internal static PDFTextControl Read(string rtf)
        {
            string f = Path.Combine(Path.GetTempPath(), "selvelor_" + Guid.NewGuid().ToString("N") + ".rtf");
            File.WriteAllText(f, rtf);
            var t = new PDFTextControl();
            Assert.True(t.ReadTerFile(f));
            return t;
        }

        internal static string[] Texts(PDFTextControl t)
        {
            var lines = new List<string>();
            string text;
            int[] fonts;
            for (int i = 0; t.TerGetLine(i, out text, out fonts) >= 0; i++)
                lines.Add(text);
            return lines.ToArray();
        }
    }
}
