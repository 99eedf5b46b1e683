/*
 * Shows two ways to use HtmlPDFMain: converting an HTML file directly into a PDF file, or
 * converting HTML text into a PDF string that is then saved to a file and turned into bytes.
 */
using System;
namespace htmlpdf
{
	public class example
	{
		public void DemoTest2()
		{
			HtmlPDFMain hm = new HtmlPDFMain();
			hm.Title = "Test PDF";
			hm.Author = "Test Author";
			hm.CreDate = "D:20081231";
			hm.UseWebBrowser = false;
			hm.ConvertToPDF("test.htm", "test2.pdf");
		}

		public void DemoTest1()
		{
			HtmlPDFMain HtmlToPDF = new HtmlPDFMain();
			HtmlToPDF.Author = "Test";
			// This uses the current time in the culture's default text format, not a fixed string.
			HtmlToPDF.CreDate = DateTime.Now.ToString();
			HtmlToPDF.EmbedFonts = true;
			HtmlToPDF.Subject = "Voucher ";
			HtmlToPDF.Title = "Voucher";

			HtmlToPDF.ProjectFolder = @"c:\temp";
			HtmlToPDF.InWebServer = false;

			HtmlToPDF.UseWebBrowser = false;
			
			HtmlToPDF.SetPageMargin(1134, 1134, 567, 567);//margin값을 조정해줍니다.
			
			// Relative paths resolve against the process's current directory.
			string content = System.IO.File.ReadAllText("test.htm");
			//PDF용으로 바꾸어줌
			string temp = HtmlToPDF.ConvertToPDF(content);

			HtmlToPDF.WriteToPDFFile("test1.pdf", temp);//파일로 만들기

			var stream = new System.IO.MemoryStream(HtmlToPDF.PDFStrToBytes(temp));//Stream으로를만들기
		}
	}
}
