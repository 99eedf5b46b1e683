namespace htmlpdf
{
	internal class CImg : COp
	{
		internal CImg(PDFSubMain Htn) : base(Htn)
		{
		}
	}
}
