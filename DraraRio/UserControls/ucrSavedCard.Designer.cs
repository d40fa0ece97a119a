namespace DraraRio.UserControls
{
    partial class ucrSavedCard
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCardNumber = new System.Windows.Forms.Label();
            this.lblExpires = new System.Windows.Forms.Label();
            this.lblExpirayDate = new System.Windows.Forms.Label();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lblPatName = new System.Windows.Forms.Label();
            this.lblRemove = new System.Windows.Forms.Label();
            this.lblEdit = new System.Windows.Forms.Label();
            this.grpsep = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCardNumber
            // 
            this.lblCardNumber.AutoSize = true;
            this.lblCardNumber.BackColor = System.Drawing.Color.Transparent;
            this.lblCardNumber.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCardNumber.ForeColor = System.Drawing.Color.Black;
            this.lblCardNumber.Location = new System.Drawing.Point(135, 14);
            this.lblCardNumber.Name = "lblCardNumber";
            this.lblCardNumber.Size = new System.Drawing.Size(134, 18);
            this.lblCardNumber.TabIndex = 122;
            this.lblCardNumber.Text = "xxxx      xxxx     xxxx   ";
            this.lblCardNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblExpires
            // 
            this.lblExpires.AutoSize = true;
            this.lblExpires.BackColor = System.Drawing.Color.Transparent;
            this.lblExpires.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExpires.ForeColor = System.Drawing.Color.Black;
            this.lblExpires.Location = new System.Drawing.Point(135, 65);
            this.lblExpires.Name = "lblExpires";
            this.lblExpires.Size = new System.Drawing.Size(53, 18);
            this.lblExpires.TabIndex = 123;
            this.lblExpires.Text = "Expires";
            this.lblExpires.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblExpirayDate
            // 
            this.lblExpirayDate.AutoSize = true;
            this.lblExpirayDate.BackColor = System.Drawing.Color.Transparent;
            this.lblExpirayDate.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExpirayDate.ForeColor = System.Drawing.Color.Black;
            this.lblExpirayDate.Location = new System.Drawing.Point(194, 65);
            this.lblExpirayDate.Name = "lblExpirayDate";
            this.lblExpirayDate.Size = new System.Drawing.Size(13, 18);
            this.lblExpirayDate.TabIndex = 124;
            this.lblExpirayDate.Text = "-";
            this.lblExpirayDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.Transparent;
            this.picLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picLogo.Image = global::DraraRio.Properties.Resources.Amex_Icon;
            this.picLogo.Location = new System.Drawing.Point(16, 14);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(111, 69);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 126;
            this.picLogo.TabStop = false;
            // 
            // lblPatName
            // 
            this.lblPatName.AutoSize = true;
            this.lblPatName.BackColor = System.Drawing.Color.Transparent;
            this.lblPatName.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPatName.ForeColor = System.Drawing.Color.Black;
            this.lblPatName.Location = new System.Drawing.Point(135, 41);
            this.lblPatName.Name = "lblPatName";
            this.lblPatName.Size = new System.Drawing.Size(13, 18);
            this.lblPatName.TabIndex = 127;
            this.lblPatName.Text = "-";
            this.lblPatName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblRemove
            // 
            this.lblRemove.AutoSize = true;
            this.lblRemove.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblRemove.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRemove.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblRemove.Location = new System.Drawing.Point(389, 41);
            this.lblRemove.Name = "lblRemove";
            this.lblRemove.Size = new System.Drawing.Size(49, 15);
            this.lblRemove.TabIndex = 128;
            this.lblRemove.Text = "Remove";
            this.lblRemove.Click += new System.EventHandler(this.lblRemove_Click);
            // 
            // lblEdit
            // 
            this.lblEdit.AutoSize = true;
            this.lblEdit.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEdit.Location = new System.Drawing.Point(356, 41);
            this.lblEdit.Name = "lblEdit";
            this.lblEdit.Size = new System.Drawing.Size(28, 15);
            this.lblEdit.TabIndex = 129;
            this.lblEdit.Text = "Edit";
            this.lblEdit.Visible = false;
            // 
            // grpsep
            // 
            this.grpsep.Location = new System.Drawing.Point(385, 37);
            this.grpsep.Name = "grpsep";
            this.grpsep.Size = new System.Drawing.Size(3, 22);
            this.grpsep.TabIndex = 130;
            this.grpsep.TabStop = false;
            // 
            // ucrSavedCard
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.grpsep);
            this.Controls.Add(this.lblEdit);
            this.Controls.Add(this.lblRemove);
            this.Controls.Add(this.lblPatName);
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.lblExpirayDate);
            this.Controls.Add(this.lblExpires);
            this.Controls.Add(this.lblCardNumber);
            this.DoubleBuffered = true;
            this.Name = "ucrSavedCard";
            this.Size = new System.Drawing.Size(454, 97);
            this.Load += new System.EventHandler(this.ucrSavedCard_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public static bool isCardRemovedFromSavedCards;
        bool isCardRemoved = false;
        private System.Windows.Forms.Label lblCardNumber;
        private System.Windows.Forms.Label lblExpires;
        private System.Windows.Forms.Label lblExpirayDate;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblPatName;
        private System.Windows.Forms.Label lblRemove;
        private System.Windows.Forms.Label lblEdit;
        private System.Windows.Forms.GroupBox grpsep;
    }
}
