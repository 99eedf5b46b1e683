namespace htmlpdf
{
	internal class COut : COp
	{
		internal COut(PDFSubMain Htn) : base(Htn)
		{
		}
	}
}
