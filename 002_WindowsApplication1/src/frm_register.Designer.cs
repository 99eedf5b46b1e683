namespace WindowsApplication1
{
    partial class frm_register
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txt_PAN = new System.Windows.Forms.TextBox();
            this.txt_conval2 = new System.Windows.Forms.TextBox();
            this.txt_conval3 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txt_conval1 = new System.Windows.Forms.TextBox();
            this.txt_con3 = new System.Windows.Forms.TextBox();
            this.txt_con2 = new System.Windows.Forms.TextBox();
            this.txt_con1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.btn_new = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lblshw = new System.Windows.Forms.LinkLabel();
            this.lblbuy = new System.Windows.Forms.LinkLabel();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(20, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "TAN / Registration No.";
            // 
            // txt_PAN
            // 
            this.txt_PAN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_PAN.Location = new System.Drawing.Point(200, 22);
            this.txt_PAN.MaxLength = 14;
            this.txt_PAN.Name = "txt_PAN";
            this.txt_PAN.Size = new System.Drawing.Size(280, 21);
            this.txt_PAN.TabIndex = 1;
            this.txt_PAN.TextChanged += new System.EventHandler(this.txt_PAN_TextChanged);
            this.txt_PAN.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_PAN_KeyPress);
            // 
            // txt_conval2
            // 
            this.txt_conval2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txt_conval2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_conval2.Location = new System.Drawing.Point(200, 60);
            this.txt_conval2.MaxLength = 20;
            this.txt_conval2.Name = "txt_conval2";
            this.txt_conval2.Size = new System.Drawing.Size(135, 21);
            this.txt_conval2.TabIndex = 2;
            this.txt_conval2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_conval2_KeyPress);
            // 
            // txt_conval3
            // 
            this.txt_conval3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_conval3.Location = new System.Drawing.Point(345, 60);
            this.txt_conval3.MaxLength = 10;
            this.txt_conval3.Name = "txt_conval3";
            this.txt_conval3.Size = new System.Drawing.Size(135, 21);
            this.txt_conval3.TabIndex = 3;
            this.txt_conval3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_conval3_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(20, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "Contact Details";
            // 
            // txt_conval1
            // 
            this.txt_conval1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_conval1.Location = new System.Drawing.Point(200, 98);
            this.txt_conval1.Name = "txt_conval1";
            this.txt_conval1.ReadOnly = true;
            this.txt_conval1.Size = new System.Drawing.Size(280, 21);
            this.txt_conval1.TabIndex = 5;
            // 
            // txt_con3
            // 
            this.txt_con3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txt_con3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_con3.Location = new System.Drawing.Point(394, 136);
            this.txt_con3.MaxLength = 7;
            this.txt_con3.Name = "txt_con3";
            this.txt_con3.Size = new System.Drawing.Size(86, 21);
            this.txt_con3.TabIndex = 8;
            // 
            // txt_con2
            // 
            this.txt_con2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txt_con2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_con2.Location = new System.Drawing.Point(297, 136);
            this.txt_con2.MaxLength = 7;
            this.txt_con2.Name = "txt_con2";
            this.txt_con2.Size = new System.Drawing.Size(86, 21);
            this.txt_con2.TabIndex = 7;
            // 
            // txt_con1
            // 
            this.txt_con1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txt_con1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_con1.Location = new System.Drawing.Point(200, 136);
            this.txt_con1.MaxLength = 7;
            this.txt_con1.Name = "txt_con1";
            this.txt_con1.Size = new System.Drawing.Size(86, 21);
            this.txt_con1.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(20, 139);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 15);
            this.label3.TabIndex = 9;
            this.label3.Text = "Activation Key";
            // 
            // btn_ok
            // 
            this.btn_ok.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_ok.Location = new System.Drawing.Point(200, 178);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(86, 28);
            this.btn_ok.TabIndex = 10;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_cancel.Location = new System.Drawing.Point(297, 178);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(86, 28);
            this.btn_cancel.TabIndex = 11;
            this.btn_cancel.Text = "Close";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // btn_new
            // 
            this.btn_new.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_new.Location = new System.Drawing.Point(394, 178);
            this.btn_new.Name = "btn_new";
            this.btn_new.Size = new System.Drawing.Size(86, 28);
            this.btn_new.TabIndex = 12;
            this.btn_new.Text = "Demo";
            this.btn_new.UseVisualStyleBackColor = true;
            this.btn_new.Click += new System.EventHandler(this.btn_new_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(20, 225);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Note:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(70, 225);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(300, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Enter the keys exactly as supplied with your licence.";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(20, 248);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Info:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(70, 248);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(300, 13);
            this.label7.TabIndex = 16;
            this.label7.Text = "Use the demo button to try the product before registering.";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)), true);
            this.label8.Location = new System.Drawing.Point(20, 275);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(60, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "Website:";
            // 
            // lblshw
            // 
            this.lblshw.AutoSize = true;
            this.lblshw.LinkColor = System.Drawing.Color.Black;
            this.lblshw.Location = new System.Drawing.Point(100, 275);
            this.lblshw.Name = "lblshw";
            this.lblshw.Size = new System.Drawing.Size(150, 13);
            this.lblshw.TabIndex = 18;
            this.lblshw.TabStop = true;
            this.lblshw.Text = "www.tds-vendor.example";
            this.lblshw.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblshw_LinkClicked);
            // 
            // lblbuy
            // 
            this.lblbuy.AutoSize = true;
            this.lblbuy.LinkColor = System.Drawing.Color.Black;
            this.lblbuy.Location = new System.Drawing.Point(100, 298);
            this.lblbuy.Name = "lblbuy";
            this.lblbuy.Size = new System.Drawing.Size(170, 13);
            this.lblbuy.TabIndex = 20;
            this.lblbuy.TabStop = true;
            this.lblbuy.Text = "www.reseller-store.example";
            this.lblbuy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblbuy_LinkClicked);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)), true);
            this.label9.Location = new System.Drawing.Point(20, 298);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(60, 13);
            this.label9.TabIndex = 19;
            this.label9.Text = "Buy:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(300, 275);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(150, 13);
            this.label10.TabIndex = 21;
            this.label10.Text = "for product information";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)), true);
            this.label11.Location = new System.Drawing.Point(300, 298);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(150, 13);
            this.label11.TabIndex = 22;
            this.label11.Text = "to purchase a licence";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = System.Drawing.Color.Red;
            this.label12.Location = new System.Drawing.Point(20, 325);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(300, 13);
            this.label12.TabIndex = 23;
            this.label12.Text = "All fields are mandatory.";
            // 
            // frm_register
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(510, 355);
            this.ControlBox = false;
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.lblbuy);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.lblshw);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btn_new);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.txt_con3);
            this.Controls.Add(this.txt_con2);
            this.Controls.Add(this.txt_con1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txt_conval1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txt_conval3);
            this.Controls.Add(this.txt_conval2);
            this.Controls.Add(this.txt_PAN);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "frm_register";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Registration";
            this.Load += new System.EventHandler(this.frm_register_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txt_PAN;
        private System.Windows.Forms.TextBox txt_conval2;
        private System.Windows.Forms.TextBox txt_conval3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txt_conval1;
        private System.Windows.Forms.TextBox txt_con3;
        private System.Windows.Forms.TextBox txt_con2;
        private System.Windows.Forms.TextBox txt_con1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;
        private System.Windows.Forms.Button btn_new;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.LinkLabel lblshw;
        private System.Windows.Forms.LinkLabel lblbuy;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
    }
}
