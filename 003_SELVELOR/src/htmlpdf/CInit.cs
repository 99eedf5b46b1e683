namespace htmlpdf
{
	internal class CInit : COp
	{
		internal CInit(PDFSubMain Htn) : base(Htn)
		{
		}
	}
}
