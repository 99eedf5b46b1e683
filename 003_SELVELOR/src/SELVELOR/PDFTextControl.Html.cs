// Written for issue 8: the members of the text control that the HTML reader/editor (htmlpdf) and
// HtmlPDFMain call.
using System;
using System.Drawing;

namespace SELVELOR
{
    public partial class PDFTextControl
    {
    }
}
