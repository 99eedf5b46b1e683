// The picture module the owner builds with the others (PDFSubMain.CommonInit).
// Its pictures are the text control's (TerInsertPictureFile, TerPictFromImage): the reader and the
// editor reach them through the control, so the module adds nothing to the shared base.
namespace htmlpdf
{
	internal class CImg : COp
	{
		internal CImg(PDFSubMain Htn) : base(Htn)
		{
		}
	}
}
