/*
 * Exposes the PDF output settings of PDFPdn as public properties, each of which reads and writes a
 * matching Prop-prefixed member directly. The System.ComponentModel Description and Category
 * attributes let a property grid group these settings under Document Header, Operating Mode and
 * Security. No getter or setter validates, converts or clamps its value. Null strings and
 * out-of-range numbers are stored unchanged, and a read always returns the last value written. Any
 * rule on these values has to be applied by whatever code later reads the Prop members.
 */
namespace DORRINIX
{
	public partial class PDFPdn : CFct
	{

		/// <summary>
		/// Modification date
		/// </summary>
		[System.ComponentModel.Description("Modification Date")]
		[System.ComponentModel.Category("Document Header")]
		public string ModDate
		{
			// The date is kept as a plain string, so no parsing or format check happens when it is
			// read or written.
			get
			{
				return PropModDate;
			}
			set
			{
				PropModDate = value;
			}
		}

		/// <summary>
		/// Enable multi-doc mode
		/// </summary>
		[System.ComponentModel.Description("Using multiple TE documents to create one PDF document.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool MultiDoc
		{
			get
			{
				return PropMultiDoc;
			}
			// Only the flag is stored, so switching it here has no immediate effect on any
			// document already being built.
			set
			{
				PropMultiDoc = value;
			}
		}

		/// <summary>
		/// Open bookmark pane
		/// </summary>
		[System.ComponentModel.Description("Open the bookmark pane when PDF is displayed")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool OpenBookmarkPane
		{
			get
			{
				return PropOpenBookmarkPane;
			}
			set
			{
				PropOpenBookmarkPane = value;
			}
		}

		/// <summary>
		/// Owner password
		/// </summary>
		[System.ComponentModel.Description("Permission flags")]
		[System.ComponentModel.Category("Security")]
		public string OwnerPassword
		{
			get
			{
				// The stored password string is returned exactly as it was set, so it can be read
				// back through this property.
				return PropOwnerPassword;
			}
			set
			{
				PropOwnerPassword = value;
			}
		}
		/// <summary>
		/// Enable PDF A1b
		/// </summary>
		[System.ComponentModel.Description("Produce PDF-A1b compliant pdf")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool PdfA1bCompliant
		{
			get
			{
				return PropPdfA1b;
			}
			// This flag is independent of PdfACompliant, and setting one leaves the other
			// unchanged.
			set
			{
				PropPdfA1b = value;
			}
		}

		/// <summary>
		/// Enable PDF A
		/// </summary>
		[System.ComponentModel.Description("Produce PDF-A compliant pdf")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool PdfACompliant
		{
			get
			{
				return PropPdfA;
			}
			set
			{
				PropPdfA = value;
			}
		}

		/// <summary>
		/// Permission flags
		/// </summary>
		[System.ComponentModel.Description("Permission flags")]
		[System.ComponentModel.Category("Security")]
		public int PermFlags
		{
			get
			{
				return PropPermFlags;
			}
			// The flags are stored as a raw int, and no bit is masked or checked here.
			set
			{
				PropPermFlags = value;
			}
		}

		/// <summary>
		/// Quality of pictures
		/// </summary>
		[System.ComponentModel.Description("Picture quality, 1=lowest, 5=highest, 3=default")]
		[System.ComponentModel.Category("Operating Mode")]
		public int PictQuality
		{
			get
			{
				return PropPictQuality;
			}
			// Nothing enforces the 1 to 5 range from the description, so a value such as 0 or 9 is
			// stored as given.
			set
			{
				PropPictQuality = value;
			}
		}

		/// <summary>
		/// Producer
		/// </summary>
		[System.ComponentModel.Description("Producer")]
		[System.ComponentModel.Category("Document Header")]
		public string Producer
		{
			get
			{
				return PropProducer;
			}
			set
			{
				PropProducer = value;
			}
		}

		/// <summary>
		/// Enable RC4 encryption
		/// </summary>
		[System.ComponentModel.Description("Enable RC4 128 bit encryption when password is specified.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool RC4_128
		{
			get
			{
				return PropRC4_128;
			}
			// The description ties this flag to a password being set, but the setter stores it
			// whatever OwnerPassword or UserPassword hold.
			set
			{
				PropRC4_128 = value;
			}
		}

		/// <summary>
		/// Round up image bits for better compression
		/// </summary>
		[System.ComponentModel.Description("Round up image bits for better compression")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool RoundImageData
		{
			get
			{
				return PropRoundImageData;
			}
			set
			{
				PropRoundImageData = value;
			}
		}

		/// <summary>
		/// Subject
		/// </summary>
		[System.ComponentModel.Description("Subject")]
		[System.ComponentModel.Category("Document Header")]
		public string Subject
		{
			get
			{
				return PropSubject;
			}
			set
			{
				PropSubject = value;
			}
		}

		/// <summary>
		/// True if TE should create a tagged PDF document
		/// </summary>
		[System.ComponentModel.Description("Generate tagged pdf file")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool TaggedPdf
		{
			get
			{
				return PropTagged;
			}
			set
			{
				PropTagged = value;
			}
		}

		/// <summary>
		/// Title
		/// </summary>
		[System.ComponentModel.Description("Title")]
		[System.ComponentModel.Category("Document Header")]
		public string Title
		{
			get
			{
				return PropTitle;
			}
			set
			{
				PropTitle = value;
			}
		}

		/// <summary>
		/// User password
		/// </summary>
		[System.ComponentModel.Description("Permission flags")]
		[System.ComponentModel.Category("Security")]
		public string UserPassword
		{
			get
			{
				return PropUserPassword;
			}
			set
			{
				PropUserPassword = value;
			}
		}

		/// <summary>
		/// Zoom factor
		/// </summary>
		[System.ComponentModel.Description("Zoom factor (1000 equal no zoom)")]
		[System.ComponentModel.Category("Security")]
		public int ZoomFactor
		{
			get
			{
				return PropZoomFactor;
			}
			// The value is kept in the units given by the description, where 1000 means no zoom,
			// and it is neither converted nor bounded here.
			set
			{
				PropZoomFactor = value;
			}
		}
	}
}
