// The base of the editing/reading modules (CIn, CEdit, CMisc, CMnu, CScr, CInit,
// COut, CImg). Everything shared lives in hc; the CFct forwarders sit between.
namespace htmlpdf
{
	public class COp : CFct
	{
		internal COp(PDFSubMain Htn) : base(Htn)
		{
		}
	}
}
