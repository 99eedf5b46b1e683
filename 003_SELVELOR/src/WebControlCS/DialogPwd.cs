/*
 * Shows a password prompt dialog and applies the current theme to it when the form loads.
 */
using System;
using System.Windows.Forms;

namespace WebControlCS
{
    public partial class DialogPwd : Form
    {
        public DialogPwd()
        {
            InitializeComponent();
        }

        private void DialogPwd_Load(object sender, EventArgs e)
        {
            new Resizer.SetTheem().ApplyTheme(this, UtilHelper.ThmType);
        }
    }
}
