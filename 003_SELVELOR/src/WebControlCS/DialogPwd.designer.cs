namespace WebControlCS
  {
    partial class DialogPwd
    {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void  Dispose(bool disposing)
      {
          if (disposing && (components != null))
          {
              components.Dispose();
          }
          base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.webpwdTextBox = new System.Windows.Forms.TextBox();
          this.webOKBtn = new System.Windows.Forms.Button();
          this.webCancelBtn = new System.Windows.Forms.Button();
          this.label1 = new System.Windows.Forms.Label();
          this.webGradientPanel1 = new WebControlCS.RegionControl.WebGradientPanel();
          this.webGradientPanel1.SuspendLayout();
          this.SuspendLayout();
          // 
          // webpwdTextBox
          // 
          this.webpwdTextBox.Location = new System.Drawing.Point(12, 44);
          this.webpwdTextBox.Name = "webpwdTextBox";
          this.webpwdTextBox.PasswordChar = '*';
          this.webpwdTextBox.Size = new System.Drawing.Size(359, 20);
          this.webpwdTextBox.TabIndex = 0;
          // 
          // webOKBtn
          // 
          this.webOKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
          this.webOKBtn.Image = global::WebControlCS.Properties.Resources.wbSelect;
          this.webOKBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
          this.webOKBtn.Location = new System.Drawing.Point(12, 85);
          this.webOKBtn.Name = "webOKBtn";
          this.webOKBtn.Size = new System.Drawing.Size(102, 23);
          this.webOKBtn.TabIndex = 1;
          this.webOKBtn.Text = "OK";
          this.webOKBtn.UseVisualStyleBackColor = true;
          // 
          // webCancelBtn
          // 
          this.webCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
          this.webCancelBtn.Image = global::WebControlCS.Properties.Resources.wbCross;
          this.webCancelBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
          this.webCancelBtn.Location = new System.Drawing.Point(272, 85);
          this.webCancelBtn.Name = "webCancelBtn";
          this.webCancelBtn.Size = new System.Drawing.Size(110, 23);
          this.webCancelBtn.TabIndex = 2;
          this.webCancelBtn.Text = "Cancel";
          this.webCancelBtn.UseVisualStyleBackColor = true;
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.label1.Location = new System.Drawing.Point(6, 7);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(390, 32);
          this.label1.TabIndex = 3;
          this.label1.Text = "The document is Webpassword protected\r\nPlease enter the encryption Webpassword to" +
              " continue";
          // 
          // webGradientPanel1
          // 
          this.webGradientPanel1.BackColor = System.Drawing.Color.Transparent;
          this.webGradientPanel1.Controls.Add(this.webOKBtn);
          this.webGradientPanel1.Controls.Add(this.webCancelBtn);
          this.webGradientPanel1.Controls.Add(this.label1);
          this.webGradientPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
          this.webGradientPanel1.Location = new System.Drawing.Point(0, 0);
          this.webGradientPanel1.Name = "webGradientPanel1";
          this.webGradientPanel1.Size = new System.Drawing.Size(404, 127);
          this.webGradientPanel1.TabIndex = 4;
          // 
          // DialogPwd
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(404, 127);
          this.ControlBox = false;
          this.Controls.Add(this.webpwdTextBox);
          this.Controls.Add(this.webGradientPanel1);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "DialogPwd";
          this.ShowIcon = false;
          this.ShowInTaskbar = false;
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
          this.Text = "Brasatia - Password required";
          this.TopMost = true;
          this.Load += new System.EventHandler(this.DialogPwd_Load);
          this.webGradientPanel1.ResumeLayout(false);
          this.webGradientPanel1.PerformLayout();
          this.ResumeLayout(false);
          this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.TextBox webpwdTextBox;
      private System.Windows.Forms.Button webOKBtn;
      private System.Windows.Forms.Button webCancelBtn;
      private System.Windows.Forms.Label label1;
      private WebControlCS.RegionControl.WebGradientPanel webGradientPanel1;
    }
}
