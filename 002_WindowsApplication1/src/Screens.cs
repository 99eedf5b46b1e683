using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace WindowsApplication1
{
    /// <summary>
    /// A plain screen: a message and an OK button that closes it.
    /// </summary>
    public class MessageScreen : Form
    {
        /// <summary>
        /// Protected so subclasses can resize the label and add fields below it.
        /// </summary>
        protected readonly Label messageLabel = new Label();
        protected readonly Button okButton = new Button();

        public MessageScreen(string title, string message)
        {
            Text = title;
            ClientSize = new Size(480, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            messageLabel.SetBounds(12, 12, 456, 100);
            messageLabel.Text = message;
            okButton.SetBounds(384, 160, 84, 28);
            okButton.Text = "OK";
            okButton.Click += OnOk;
            // Enter triggers OnOk as if OK were clicked.
            AcceptButton = okButton;
            Controls.Add(messageLabel);
            Controls.Add(okButton);
        }

        /// <summary>
        /// Subclasses override this to validate before closing; the base only closes.
        /// </summary>
        protected virtual void OnOk(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Adds a labelled text box under the message.
        /// </summary>
        protected TextBox AddField(string caption, int row, bool secret)
        {
            // Rows sit 30 pixels apart from 60, so row 0 is at 60 and row 1 at 90. Row 3 would
            // reach the OK button at 160, so only rows 0 to 2 fit.
            Label label = new Label { Text = caption };
            label.SetBounds(12, 60 + row * 30, 140, 24);
            TextBox box = new TextBox { UseSystemPasswordChar = secret };
            box.SetBounds(156, 58 + row * 30, 312, 24);
            Controls.Add(label);
            Controls.Add(box);
            return box;
        }
    }

    public class F_AppUpdatesAvailable : MessageScreen
    {
        public F_AppUpdatesAvailable()
            : base("Updates available", "The licence of this installation could not be verified. Please install the latest update; the program will now close.")
        {
        }
    }

    public class F_F_First_Time : MessageScreen
    {
        public F_F_First_Time()
            : base("First start", "No licence was found for this installation. Please register the product; the program will now close.")
        {
        }
    }

    public class frm_sp : MessageScreen
    {
        public frm_sp()
            : base("Registration", "Thank you. The product is registered; please start it again.")
        {
        }
    }

    public class frm_warning_new : MessageScreen
    {
        public frm_warning_new()
            : base("Warning", "Invalid process. The program will now close.")
        {
        }

        /// <summary>
        /// Shows the warning and ends the program.
        /// </summary>
        public static void bld()
        {
            // ShowDialog blocks until the screen is closed, then the process exits regardless.
            new frm_warning_new().ShowDialog();
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// The help and update screen: the installed release.
    /// </summary>
    public class Frm_Update : MessageScreen
    {
        public Frm_Update()
            : base("說明", "Installed release: " + InstalledRelease())
        {
        }

        private static string InstalledRelease()
        {
            // Returns "unknown" when Reg.XML is missing, unreadable or lacks the ReleaseNo node.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Application.StartupPath + @"\Reg.XML");
                return doc.SelectSingleNode("/XmlRegisterData/ReleaseNo").InnerText;
            }
            catch (Exception)
            {
                return "unknown";
            }
        }
    }

    /// <summary>
    /// Activates a CD key through the licence server.
    /// </summary>
    public class FrmActivationWbAdp : MessageScreen
    {
        private readonly TextBox keyBox;

        public FrmActivationWbAdp()
            : this("Activation", "Enter the CD key to activate through the licence server.")
        {
        }

        protected FrmActivationWbAdp(string title, string message)
            : base(title, message)
        {
            // Shrunk to 40 so the label, starting at 12, ends at 52 and doesn't cover field row 0
            // at 60.
            messageLabel.Height = 40;
            keyBox = AddField("CD key", 0, false);
        }

        protected override void OnOk(object sender, EventArgs e)
        {
            // The screen stays open until the server accepts the key; the title bar still closes
            // it.
            if (cls_static.GetRegistrationDetail(keyBox.Text.Trim()))
                Close();
            else
                MessageBox.Show("The licence server did not activate this key.");
        }
    }

    public class frmActivate : FrmActivationWbAdp
    {
        public frmActivate()
            : base("TDS Server activation", "The TDS server holds no valid key. Enter the CD key to activate it through the licence server.")
        {
        }
    }

    public class Frm_ChangeNumberofClient : FrmActivationWbAdp
    {
        public Frm_ChangeNumberofClient()
            : base("Number of clients", "Enter the CD key issued for the new number of clients.")
        {
        }
    }

    /// <summary>
    /// Takes the captcha for the TRACES login.
    /// </summary>
    public class Frm_Captcha : MessageScreen
    {
        public bool IsTracesLogin;
        private readonly TextBox captchaBox;

        public Frm_Captcha()
            : base("Captcha", "Type the captcha shown by TRACES.")
        {
            messageLabel.Height = 40;
            captchaBox = AddField("Captcha", 0, false);
        }

        protected override void OnOk(object sender, EventArgs e)
        {
            // IsTracesLogin must be set before showing, as it picks which static field gets the
            // captcha. TickValue is renewed on every OK.
            if (IsTracesLogin)
                cls_static.captcha = captchaBox.Text.Trim();
            else
                cls_static.Insightcaptcha = captchaBox.Text.Trim();
            cls_static.TickValue = DateTime.Now.Ticks.ToString();
            Close();
        }
    }

    /// <summary>
    /// Shows the TRACES user and password of a TAN and financial year for correction.
    /// </summary>
    public class frm_TracesDetails : MessageScreen
    {
        private readonly TextBox userBox;
        private readonly TextBox passwordBox;
        public string Tan;
        public string FYear;

        public frm_TracesDetails()
            : base("TRACES details", "TRACES login")
        {
            messageLabel.Height = 40;
            userBox = AddField("User", 0, false);
            passwordBox = AddField("Password", 1, true);
            // The message is built on Load, so Tan and FYear must be assigned before the screen is
            // shown.
            Load += (sender, e) => messageLabel.Text = "TRACES login of TAN " + Tan + ", financial year " + FYear;
        }

        /// <summary>
        /// Reads and writes the box directly; the text is not trimmed.
        /// </summary>
        public string UserName { get { return userBox.Text; } set { userBox.Text = value; } }

        public string Password { get { return passwordBox.Text; } set { passwordBox.Text = value; } }
    }
}
