using System;
using System.Windows.Forms;
using System.IO;

namespace WindowsApplication1
{
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            cls_static.closeadp();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The file's presence records trial use; on later starts Form2_Load finds it and opens
            // Form1 directly.
            FileStream fs = File.Create(Application.StartupPath + @"\register.txt");

            this.Hide();

            DialogResult Result = new Form1().ShowDialog();

            cls_static.closeadp();
            Environment.Exit(0);
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            // Once the file exists this prompt never shows; the process ends as soon as Form1
            // closes.
            if (File.Exists(Application.StartupPath + @"\register.txt"))
            {
                this.Hide();
                DialogResult Result = new Form1().ShowDialog();

                cls_static.closeadp();
                Environment.Exit(0);
            }
        }
    }
}
