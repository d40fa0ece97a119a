namespace DraraRio.UserControls
{
    partial class frmPaymentComplete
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPaymentComplete));
            this.lblPaymentStatus = new System.Windows.Forms.Label();
            this.lblTransIDHead = new System.Windows.Forms.Label();
            this.lblTransID = new System.Windows.Forms.Label();
            this.btnViewReceipt = new System.Windows.Forms.Button();
            this.lblAmount = new System.Windows.Forms.Label();
            this.panelMain = new System.Windows.Forms.Panel();
            this.lblFailedReason = new System.Windows.Forms.Label();
            this.lblRateExp = new System.Windows.Forms.Label();
            this.rater1 = new ShaperRater.Rater();
            this.panelReceipt = new System.Windows.Forms.Panel();
            this.labelPMSWriteback = new System.Windows.Forms.Label();
            this.panelTop = new System.Windows.Forms.Panel();
            this.PicLogo = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.picClose = new System.Windows.Forms.PictureBox();
            this.picResult = new System.Windows.Forms.PictureBox();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rater1)).BeginInit();
            this.panelReceipt.SuspendLayout();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PicLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picResult)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPaymentStatus
            // 
            this.lblPaymentStatus.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPaymentStatus.Location = new System.Drawing.Point(11, 181);
            this.lblPaymentStatus.Name = "lblPaymentStatus";
            this.lblPaymentStatus.Size = new System.Drawing.Size(294, 18);
            this.lblPaymentStatus.TabIndex = 133;
            this.lblPaymentStatus.Text = "Your payment is complete.";
            this.lblPaymentStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTransIDHead
            // 
            this.lblTransIDHead.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTransIDHead.Location = new System.Drawing.Point(3, 49);
            this.lblTransIDHead.Name = "lblTransIDHead";
            this.lblTransIDHead.Size = new System.Drawing.Size(279, 18);
            this.lblTransIDHead.TabIndex = 193;
            this.lblTransIDHead.Text = "Transaction ID:";
            this.lblTransIDHead.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTransID
            // 
            this.lblTransID.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTransID.ForeColor = System.Drawing.Color.Gray;
            this.lblTransID.Location = new System.Drawing.Point(0, 67);
            this.lblTransID.Name = "lblTransID";
            this.lblTransID.Size = new System.Drawing.Size(279, 18);
            this.lblTransID.TabIndex = 194;
            this.lblTransID.Text = "-";
            this.lblTransID.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnViewReceipt
            // 
            this.btnViewReceipt.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(120)))), ((int)(((byte)(251)))));
            this.btnViewReceipt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnViewReceipt.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnViewReceipt.ForeColor = System.Drawing.Color.White;
            this.btnViewReceipt.Location = new System.Drawing.Point(80, 100);
            this.btnViewReceipt.Name = "btnViewReceipt";
            this.btnViewReceipt.Size = new System.Drawing.Size(117, 30);
            this.btnViewReceipt.TabIndex = 195;
            this.btnViewReceipt.Text = "View Receipt";
            this.btnViewReceipt.UseVisualStyleBackColor = false;
            this.btnViewReceipt.Click += new System.EventHandler(this.btnViewReceipt_Click);
            // 
            // lblAmount
            // 
            this.lblAmount.Font = new System.Drawing.Font("Calibri", 21.75F);
            this.lblAmount.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblAmount.Location = new System.Drawing.Point(8, 141);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new System.Drawing.Size(291, 32);
            this.lblAmount.TabIndex = 196;
            this.lblAmount.Text = "$ 0.0";
            this.lblAmount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelMain
            // 
            this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMain.Controls.Add(this.lblFailedReason);
            this.panelMain.Controls.Add(this.lblRateExp);
            this.panelMain.Controls.Add(this.rater1);
            this.panelMain.Controls.Add(this.panelReceipt);
            this.panelMain.Controls.Add(this.lblAmount);
            this.panelMain.Controls.Add(this.panelTop);
            this.panelMain.Controls.Add(this.lblPaymentStatus);
            this.panelMain.Controls.Add(this.picResult);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(310, 250);
            this.panelMain.TabIndex = 197;
            // 
            // lblFailedReason
            // 
            this.lblFailedReason.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFailedReason.ForeColor = System.Drawing.Color.OrangeRed;
            this.lblFailedReason.Location = new System.Drawing.Point(10, 201);
            this.lblFailedReason.Name = "lblFailedReason";
            this.lblFailedReason.Size = new System.Drawing.Size(294, 43);
            this.lblFailedReason.TabIndex = 200;
            this.lblFailedReason.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblRateExp
            // 
            this.lblRateExp.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRateExp.ForeColor = System.Drawing.Color.Gray;
            this.lblRateExp.Location = new System.Drawing.Point(144, 415);
            this.lblRateExp.Name = "lblRateExp";
            this.lblRateExp.Size = new System.Drawing.Size(153, 18);
            this.lblRateExp.TabIndex = 199;
            this.lblRateExp.Text = "Rate your experience ";
            this.lblRateExp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblRateExp.Click += new System.EventHandler(this.lblRateExp_Click);
            // 
            // rater1
            // 
            this.rater1.CurrentRating = 0;
            this.rater1.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rater1.ForeColor = System.Drawing.Color.Gray;
            this.rater1.LabelAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.rater1.LabelText = "Rate your experience";
            this.rater1.LabelTextItems = new string[] {
        "Poor",
        "Fair",
        "Good",
        "Better",
        "Best"};
            this.rater1.Location = new System.Drawing.Point(15, 410);
            this.rater1.Margin = new System.Windows.Forms.Padding(4);
            this.rater1.Name = "rater1";
            this.rater1.RadiusInner = 0F;
            this.rater1.RadiusOuter = 10F;
            this.rater1.ShapeBorderEmptyColor = System.Drawing.Color.DarkGray;
            this.rater1.ShapeColorHover = System.Drawing.Color.Yellow;
            this.rater1.Size = new System.Drawing.Size(129, 26);
            this.rater1.TabIndex = 198;
            this.rater1.Click += new System.EventHandler(this.rater1_Click);
            // 
            // panelReceipt
            // 
            this.panelReceipt.Controls.Add(this.labelPMSWriteback);
            this.panelReceipt.Controls.Add(this.btnViewReceipt);
            this.panelReceipt.Controls.Add(this.lblTransID);
            this.panelReceipt.Controls.Add(this.lblTransIDHead);
            this.panelReceipt.Location = new System.Drawing.Point(15, 246);
            this.panelReceipt.Name = "panelReceipt";
            this.panelReceipt.Size = new System.Drawing.Size(282, 144);
            this.panelReceipt.TabIndex = 197;
            // 
            // labelPMSWriteback
            // 
            this.labelPMSWriteback.BackColor = System.Drawing.Color.Transparent;
            this.labelPMSWriteback.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPMSWriteback.ForeColor = System.Drawing.Color.Green;
            this.labelPMSWriteback.Location = new System.Drawing.Point(2, 12);
            this.labelPMSWriteback.Name = "labelPMSWriteback";
            this.labelPMSWriteback.Size = new System.Drawing.Size(277, 18);
            this.labelPMSWriteback.TabIndex = 196;
            this.labelPMSWriteback.Text = "-";
            this.labelPMSWriteback.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPMSWriteback.Visible = false;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.DodgerBlue;
            this.panelTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panelTop.Controls.Add(this.PicLogo);
            this.panelTop.Controls.Add(this.label3);
            this.panelTop.Controls.Add(this.picClose);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(308, 30);
            this.panelTop.TabIndex = 131;
            // 
            // PicLogo
            // 
            this.PicLogo.Image = global::DraraRio.Properties.Resources.QuametecWhiteLogo;
            this.PicLogo.Location = new System.Drawing.Point(5, 5);
            this.PicLogo.Name = "PicLogo";
            this.PicLogo.Size = new System.Drawing.Size(22, 22);
            this.PicLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PicLogo.TabIndex = 135;
            this.PicLogo.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label3.Location = new System.Drawing.Point(103, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(109, 19);
            this.label3.TabIndex = 6;
            this.label3.Text = "Payment Status";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // picClose
            // 
            this.picClose.BackColor = System.Drawing.Color.Transparent;
            this.picClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picClose.Image = global::DraraRio.Properties.Resources.close_white;
            this.picClose.Location = new System.Drawing.Point(283, 9);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(15, 15);
            this.picClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picClose.TabIndex = 4;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            // 
            // picResult
            // 
            this.picResult.Image = ((System.Drawing.Image)(resources.GetObject("picResult.Image")));
            this.picResult.Location = new System.Drawing.Point(107, 39);
            this.picResult.Name = "picResult";
            this.picResult.Size = new System.Drawing.Size(100, 100);
            this.picResult.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picResult.TabIndex = 0;
            this.picResult.TabStop = false;
            // 
            // frmPaymentComplete
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(310, 250);
            this.Controls.Add(this.panelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPaymentComplete";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Payment Successfull";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmPaymentComplete_Load);
            this.panelMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rater1)).EndInit();
            this.panelReceipt.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PicLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picResult)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox picResult;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.Label lblPaymentStatus;
        private System.Windows.Forms.Label lblTransIDHead;
        private System.Windows.Forms.Label lblTransID;
        private System.Windows.Forms.Button btnViewReceipt;
        private System.Windows.Forms.Label lblAmount;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelReceipt;
        private System.Windows.Forms.Label labelPMSWriteback;
        private System.Windows.Forms.PictureBox PicLogo;
        private ShaperRater.Rater rater1;
        private System.Windows.Forms.Label lblRateExp;
        private System.Windows.Forms.Label lblFailedReason;
    }
}
