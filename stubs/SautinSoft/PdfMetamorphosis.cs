// Stand-in for SautinSoft's PdfMetamorphosis (commercial HTML-to-PDF converter, not served). It keeps
// only what PDFBuilder.HTMLtoPDF calls and lays the HTML out with iTextSharp's simple HTML parser.
using System.Collections;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace SautinSoft
{
	public class PdfMetamorphosis
	{
		public PdfMetamorphosis()
		{
			PageStyle = new CPageStyle();
		}

		public CPageStyle PageStyle { get; private set; }

		public class CPageStyle
		{
			public CPageStyle()
			{
				PageOrientation = new CPageOrientation();
			}

			public CPageOrientation PageOrientation { get; private set; }
		}

		public class CPageOrientation
		{
			internal bool IsLandscape;

			public void Landscape() { IsLandscape = true; }
		}

		/// <summary>Returns the PDF of the HTML text; throws when it cannot be converted.</summary>
		public byte[] HtmlToPdfConvertStringToByte(string html)
		{
			Rectangle size = PageStyle.PageOrientation.IsLandscape ? PageSize.A4.Rotate() : PageSize.A4;
			using (var ms = new MemoryStream())
			{
				var doc = new Document(size, 36, 36, 36, 36);
				PdfWriter.GetInstance(doc, ms);
				doc.Open();
				foreach (IElement el in HtmlWorker.ParseToList(new StringReader(html ?? ""), null))
					doc.Add(el);
				if (doc.PageNumber == 0)
					doc.Add(new Paragraph(" "));
				doc.Close();
				return ms.ToArray();
			}
		}
	}
}
