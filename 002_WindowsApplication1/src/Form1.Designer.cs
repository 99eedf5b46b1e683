namespace WindowsApplication1
{
    partial class Form1
    {
        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.exportButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.startDatePicker = new System.Windows.Forms.DateTimePicker();
            this.endDatePicker = new System.Windows.Forms.DateTimePicker();
            this.reportDatePicker = new System.Windows.Forms.DateTimePicker();
            this.firstLabel = new System.Windows.Forms.Label();
            this.secondLabel = new System.Windows.Forms.Label();
            this.thirdLabel = new System.Windows.Forms.Label();
            this.fourthLabel = new System.Windows.Forms.Label();
            this.headerLabel = new System.Windows.Forms.Label();
            this.leftIconPicture = new System.Windows.Forms.PictureBox();
            this.bannerPicture = new System.Windows.Forms.PictureBox();
            this.rightIconPicture = new System.Windows.Forms.PictureBox();
            this.stepOnePicture = new System.Windows.Forms.PictureBox();
            this.stepTwoPicture = new System.Windows.Forms.PictureBox();
            this.stepThreePicture = new System.Windows.Forms.PictureBox();
            this.stepFourPicture = new System.Windows.Forms.PictureBox();
            this.stepFivePicture = new System.Windows.Forms.PictureBox();
            this.stepSixPicture = new System.Windows.Forms.PictureBox();
            this.stepSevenPicture = new System.Windows.Forms.PictureBox();
            this.stepEightPicture = new System.Windows.Forms.PictureBox();
            this.stepNinePicture = new System.Windows.Forms.PictureBox();
            this.stepTenPicture = new System.Windows.Forms.PictureBox();
            this.stepElevenPicture = new System.Windows.Forms.PictureBox();
            this.optionsGroup = new System.Windows.Forms.GroupBox();
            this.detailLabel = new System.Windows.Forms.Label();
            this.downloadProgress = new System.Windows.Forms.ProgressBar();
            this.checkTimer = new System.Windows.Forms.Timer(this.components);
            this.checkTimer2 = new System.Windows.Forms.Timer(this.components);
            this.tickTimer = new System.Windows.Forms.Timer(this.components);
            this.helpLink = new System.Windows.Forms.LinkLabel();
            this.websiteLink = new System.Windows.Forms.LinkLabel();
            this.versionLabel = new System.Windows.Forms.Label();
            this.copyrightLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.leftIconPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightIconPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepOnePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepTwoPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepThreePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepFourPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepFivePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepSixPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepSevenPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepEightPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepNinePicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepTenPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepElevenPicture)).BeginInit();
            this.optionsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // exportButton
            // 
            this.exportButton.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.exportButton.Location = new System.Drawing.Point(384, 104);
            this.exportButton.Name = "button9";
            this.exportButton.Size = new System.Drawing.Size(75, 51);
            this.exportButton.TabIndex = 78;
            this.exportButton.Text = "<--";
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // importButton
            // 
            this.importButton.Location = new System.Drawing.Point(384, 161);
            this.importButton.Name = "button1";
            this.importButton.Size = new System.Drawing.Size(75, 43);
            this.importButton.TabIndex = 79;
            this.importButton.Text = "button10";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Visible = false;
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(384, 210);
            this.refreshButton.Name = "button2";
            this.refreshButton.Size = new System.Drawing.Size(75, 47);
            this.refreshButton.TabIndex = 80;
            this.refreshButton.Text = "button11";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Visible = false;
            this.refreshButton.Click += new System.EventHandler(this.RecalculateDueDates);
            // 
            // startDatePicker
            // 
            this.startDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.startDatePicker.Location = new System.Drawing.Point(230, 104);
            this.startDatePicker.Name = "dateTimePicker1";
            this.startDatePicker.Size = new System.Drawing.Size(144, 27);
            this.startDatePicker.TabIndex = 81;
            this.startDatePicker.Visible = false;
            // 
            // endDatePicker
            // 
            this.endDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.endDatePicker.Location = new System.Drawing.Point(230, 140);
            this.endDatePicker.Name = "dateTimePicker2";
            this.endDatePicker.Size = new System.Drawing.Size(144, 27);
            this.endDatePicker.TabIndex = 82;
            this.endDatePicker.Visible = false;
            // 
            // reportDatePicker
            // 
            this.reportDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.reportDatePicker.Location = new System.Drawing.Point(230, 182);
            this.reportDatePicker.Name = "dateTimePicker3";
            this.reportDatePicker.Size = new System.Drawing.Size(144, 27);
            this.reportDatePicker.TabIndex = 83;
            this.reportDatePicker.Visible = false;
            // 
            // firstLabel
            // 
            this.firstLabel.AutoSize = true;
            this.firstLabel.Location = new System.Drawing.Point(25, 107);
            this.firstLabel.Name = "label1";
            this.firstLabel.Size = new System.Drawing.Size(180, 15);
            this.firstLabel.TabIndex = 84;
            this.firstLabel.Text = "扣繳憑單基本資料 申報期間起";
            this.firstLabel.Visible = false;
            // 
            // secondLabel
            // 
            this.secondLabel.AutoSize = true;
            this.secondLabel.Location = new System.Drawing.Point(65, 143);
            this.secondLabel.Name = "label2";
            this.secondLabel.Size = new System.Drawing.Size(140, 15);
            this.secondLabel.TabIndex = 85;
            this.secondLabel.Text = "扣繳憑單基本資料 訖";
            this.secondLabel.Visible = false;
            // 
            // thirdLabel
            // 
            this.thirdLabel.AutoSize = true;
            this.thirdLabel.Location = new System.Drawing.Point(52, 185);
            this.thirdLabel.Name = "label3";
            this.thirdLabel.Size = new System.Drawing.Size(153, 15);
            this.thirdLabel.TabIndex = 86;
            this.thirdLabel.Text = "擴大書審明細資料 訖";
            this.thirdLabel.Visible = false;
            // 
            // fourthLabel
            // 
            this.fourthLabel.Location = new System.Drawing.Point(12, 12);
            this.fourthLabel.Name = "label4";
            this.fourthLabel.Size = new System.Drawing.Size(357, 23);
            this.fourthLabel.TabIndex = 87;
            this.fourthLabel.Visible = false;
            // 
            // headerLabel
            // 
            this.headerLabel.Font = new System.Drawing.Font("微軟正黑體", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.headerLabel.ForeColor = System.Drawing.Color.Green;
            this.headerLabel.Location = new System.Drawing.Point(-130, -178);
            this.headerLabel.Name = "lblTitle";
            this.headerLabel.Size = new System.Drawing.Size(208, 23);
            this.headerLabel.TabIndex = 88;
            this.headerLabel.Visible = false;
            // 
            // leftIconPicture
            // 
            this.leftIconPicture.Image = global::WindowsApplication1.Properties.Resources.LeftIcon;
            this.leftIconPicture.Location = new System.Drawing.Point(138, 138);
            this.leftIconPicture.Name = "pictureBox1";
            this.leftIconPicture.Size = new System.Drawing.Size(427, 342);
            this.leftIconPicture.TabIndex = 89;
            this.leftIconPicture.TabStop = false;
            // 
            // bannerPicture
            // 
            this.bannerPicture.Image = global::WindowsApplication1.Properties.Resources.Banner;
            this.bannerPicture.Location = new System.Drawing.Point(138, 138);
            this.bannerPicture.Name = "pictureBox2";
            this.bannerPicture.Size = new System.Drawing.Size(427, 342);
            this.bannerPicture.TabIndex = 90;
            this.bannerPicture.TabStop = false;
            // 
            // rightIconPicture
            // 
            this.rightIconPicture.Location = new System.Drawing.Point(573, 64);
            this.rightIconPicture.Name = "pictureBox5";
            this.rightIconPicture.Size = new System.Drawing.Size(324, 252);
            this.rightIconPicture.TabIndex = 91;
            this.rightIconPicture.TabStop = false;
            // 
            // stepOnePicture
            // 
            this.stepOnePicture.Location = new System.Drawing.Point(242, 64);
            this.stepOnePicture.Name = "pictureBox6";
            this.stepOnePicture.Size = new System.Drawing.Size(325, 252);
            this.stepOnePicture.TabIndex = 92;
            this.stepOnePicture.TabStop = false;
            // 
            // stepTwoPicture
            // 
            this.stepTwoPicture.Location = new System.Drawing.Point(159, 260);
            this.stepTwoPicture.Name = "pictureBox7";
            this.stepTwoPicture.Size = new System.Drawing.Size(325, 252);
            this.stepTwoPicture.TabIndex = 93;
            this.stepTwoPicture.TabStop = false;
            // 
            // stepThreePicture
            // 
            this.stepThreePicture.Location = new System.Drawing.Point(382, 535);
            this.stepThreePicture.Name = "pictureBox8";
            this.stepThreePicture.Size = new System.Drawing.Size(29, 27);
            this.stepThreePicture.TabIndex = 94;
            this.stepThreePicture.TabStop = false;
            // 
            // stepFourPicture
            // 
            this.stepFourPicture.Location = new System.Drawing.Point(382, 570);
            this.stepFourPicture.Name = "pictureBox9";
            this.stepFourPicture.Size = new System.Drawing.Size(29, 27);
            this.stepFourPicture.TabIndex = 94;
            this.stepFourPicture.TabStop = false;
            // 
            // stepFivePicture
            // 
            this.stepFivePicture.Location = new System.Drawing.Point(382, 606);
            this.stepFivePicture.Name = "pictureBox10";
            this.stepFivePicture.Size = new System.Drawing.Size(29, 27);
            this.stepFivePicture.TabIndex = 94;
            this.stepFivePicture.TabStop = false;
            // 
            // stepSixPicture
            // 
            this.stepSixPicture.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox11.Image")));
            this.stepSixPicture.Location = new System.Drawing.Point(599, 535);
            this.stepSixPicture.Name = "pictureBox11";
            this.stepSixPicture.Size = new System.Drawing.Size(29, 27);
            this.stepSixPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.stepSixPicture.TabIndex = 94;
            this.stepSixPicture.TabStop = false;
            this.stepSixPicture.Visible = false;
            // 
            // stepSevenPicture
            // 
            this.stepSevenPicture.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox12.Image")));
            this.stepSevenPicture.Location = new System.Drawing.Point(599, 570);
            this.stepSevenPicture.Name = "pictureBox12";
            this.stepSevenPicture.Size = new System.Drawing.Size(29, 27);
            this.stepSevenPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.stepSevenPicture.TabIndex = 94;
            this.stepSevenPicture.TabStop = false;
            this.stepSevenPicture.Visible = false;
            // 
            // stepEightPicture
            // 
            this.stepEightPicture.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox13.Image")));
            this.stepEightPicture.Location = new System.Drawing.Point(599, 606);
            this.stepEightPicture.Name = "pictureBox13";
            this.stepEightPicture.Size = new System.Drawing.Size(29, 27);
            this.stepEightPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.stepEightPicture.TabIndex = 94;
            this.stepEightPicture.TabStop = false;
            this.stepEightPicture.Visible = false;
            // 
            // stepNinePicture
            // 
            this.stepNinePicture.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox14.Image")));
            this.stepNinePicture.Location = new System.Drawing.Point(808, 535);
            this.stepNinePicture.Name = "pictureBox14";
            this.stepNinePicture.Size = new System.Drawing.Size(29, 27);
            this.stepNinePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.stepNinePicture.TabIndex = 94;
            this.stepNinePicture.TabStop = false;
            this.stepNinePicture.Visible = false;
            // 
            // stepTenPicture
            // 
            this.stepTenPicture.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox15.Image")));
            this.stepTenPicture.Location = new System.Drawing.Point(808, 570);
            this.stepTenPicture.Name = "pictureBox15";
            this.stepTenPicture.Size = new System.Drawing.Size(29, 27);
            this.stepTenPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.stepTenPicture.TabIndex = 94;
            this.stepTenPicture.TabStop = false;
            this.stepTenPicture.Visible = false;
            // 
            // stepElevenPicture
            // 
            this.stepElevenPicture.Image = global::WindowsApplication1.Properties.Resources.StepEleven;
            this.stepElevenPicture.Location = new System.Drawing.Point(808, 606);
            this.stepElevenPicture.Name = "pictureBox16";
            this.stepElevenPicture.Size = new System.Drawing.Size(29, 27);
            this.stepElevenPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.stepElevenPicture.TabIndex = 94;
            this.stepElevenPicture.TabStop = false;
            this.stepElevenPicture.Visible = false;
            // 
            // optionsGroup
            // 
            this.optionsGroup.Controls.Add(this.detailLabel);
            this.optionsGroup.Controls.Add(this.downloadProgress);
            this.optionsGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.optionsGroup.Font = new System.Drawing.Font("微軟正黑體", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.optionsGroup.Location = new System.Drawing.Point(384, 312);
            this.optionsGroup.Name = "groupBox1";
            this.optionsGroup.Size = new System.Drawing.Size(449, 52);
            this.optionsGroup.TabIndex = 95;
            this.optionsGroup.TabStop = false;
            this.optionsGroup.Text = "作業 ：";
            this.optionsGroup.Visible = false;
            // 
            // detailLabel
            // 
            this.detailLabel.Location = new System.Drawing.Point(7, 23);
            this.detailLabel.Name = "label19";
            this.detailLabel.Size = new System.Drawing.Size(436, 23);
            this.detailLabel.TabIndex = 89;
            this.detailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // downloadProgress
            // 
            this.downloadProgress.Location = new System.Drawing.Point(7, 23);
            this.downloadProgress.Name = "bulkStatusProgress";
            this.downloadProgress.Size = new System.Drawing.Size(436, 23);
            this.downloadProgress.TabIndex = 88;
            // 
            // checkTimer
            // 
            this.checkTimer.Interval = 200;
            this.checkTimer.Tick += new System.EventHandler(this.ExitOnClick);
            // 
            // checkTimer2
            // 
            this.checkTimer2.Interval = 1000;
            this.checkTimer2.Tick += new System.EventHandler(this.RetryAndOpenSettings);
            // 
            // tickTimer
            // 
            this.tickTimer.Interval = 1000;
            this.tickTimer.Tick += new System.EventHandler(this.ExitFromLink);
            // 
            // helpLink
            // 
            this.helpLink.AutoSize = true;
            this.helpLink.Location = new System.Drawing.Point(12, 640);
            this.helpLink.Name = "label5";
            this.helpLink.Size = new System.Drawing.Size(40, 24);
            this.helpLink.TabIndex = 99;
            this.helpLink.TabStop = true;
            this.helpLink.Text = "說明";
            this.helpLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OpenSettings);
            // 
            // websiteLink
            // 
            this.websiteLink.AutoSize = true;
            this.websiteLink.Location = new System.Drawing.Point(1510, -438);
            this.websiteLink.Name = "label17";
            this.websiteLink.Size = new System.Drawing.Size(85, 24);
            this.websiteLink.TabIndex = 96;
            this.websiteLink.TabStop = true;
            this.websiteLink.Text = "系統時間";
            this.websiteLink.Visible = false;
            this.websiteLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ActivateLicense);
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Font = new System.Drawing.Font("微軟正黑體", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.versionLabel.ForeColor = System.Drawing.Color.Red;
            this.versionLabel.Location = new System.Drawing.Point(1666, -438);
            this.versionLabel.Name = "label13";
            this.versionLabel.Size = new System.Drawing.Size(103, 24);
            this.versionLabel.TabIndex = 98;
            this.versionLabel.Text = "預估時間";
            this.versionLabel.Visible = false;
            // 
            // copyrightLabel
            // 
            this.copyrightLabel.AutoSize = true;
            this.copyrightLabel.ForeColor = System.Drawing.Color.Red;
            this.copyrightLabel.Location = new System.Drawing.Point(157, 585);
            this.copyrightLabel.Name = "label21";
            this.copyrightLabel.Size = new System.Drawing.Size(200, 21);
            this.copyrightLabel.TabIndex = 101;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(847, 675);
            this.Controls.Add(this.copyrightLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.websiteLink);
            this.Controls.Add(this.helpLink);
            this.Controls.Add(this.optionsGroup);
            this.Controls.Add(this.stepSixPicture);
            this.Controls.Add(this.stepSevenPicture);
            this.Controls.Add(this.stepEightPicture);
            this.Controls.Add(this.stepNinePicture);
            this.Controls.Add(this.stepTenPicture);
            this.Controls.Add(this.stepElevenPicture);
            this.Controls.Add(this.stepFivePicture);
            this.Controls.Add(this.stepFourPicture);
            this.Controls.Add(this.stepThreePicture);
            this.Controls.Add(this.stepTwoPicture);
            this.Controls.Add(this.stepOnePicture);
            this.Controls.Add(this.rightIconPicture);
            this.Controls.Add(this.leftIconPicture);
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.bannerPicture);
            this.Controls.Add(this.fourthLabel);
            this.Controls.Add(this.thirdLabel);
            this.Controls.Add(this.secondLabel);
            this.Controls.Add(this.firstLabel);
            this.Controls.Add(this.reportDatePicker);
            this.Controls.Add(this.endDatePicker);
            this.Controls.Add(this.startDatePicker);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.exportButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "www.calvivik.com.tw 特賣到免會員、所得稅申報書";
            this.Load += new System.EventHandler(this.OnFormLoad);
            ((System.ComponentModel.ISupportInitialize)(this.leftIconPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightIconPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepOnePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepTwoPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepThreePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepFourPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepFivePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepSixPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepSevenPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepEightPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepNinePicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepTenPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepElevenPicture)).EndInit();
            this.optionsGroup.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
