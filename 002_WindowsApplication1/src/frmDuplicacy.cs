/*
 * Shows a dialog whose two labels are set on load from the constructor's number; its button ends
 * the process.
 */
using System;
using System.Windows.Forms;

namespace WindowsApplication1
{
    public partial class frmDuplicacy : Form
    {
        private double duplicacueAry;

        public frmDuplicacy(double arg)
        {
            InitializeComponent();
            duplicacueAry = arg;
        }

        private void frmDuplicacy_Load(object sender, EventArgs e)
        {
            // Exact double equality: both constants give the same text, and any other value leaves
            // both labels blank.
            if (duplicacueAry == 0.3333333333333333)
            {
                lblHead.Text = "系統重複呼叫。";
                lbl2nd.Text = "請由桌面【開始顯示】按'X'關閉程式或確認目前是否有作業執行中。" + System.Environment.NewLine +
                    "(無法使用'通知區域'-->TRAY START MENU),如遇系統問題,請洽小霖。";
            }
            else if (duplicacueAry == 0.3666666666666667)
            {
                lblHead.Text = "系統重複呼叫。";
                lbl2nd.Text = "請由桌面【開始顯示】按'X'關閉程式或確認目前是否有作業執行中。" + System.Environment.NewLine +
                    "(無法使用'通知區域'-->TRAY START MENU),如遇系統問題,請洽小霖。";
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Ends the whole process, not just this dialog.
            Environment.Exit(0);
        }
    }
}
