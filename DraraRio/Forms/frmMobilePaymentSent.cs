/*
 * Shows a borderless confirmation whose message is built from the amount string passed to the
 * constructor. OK and the close icon are wired to the same handler, which only closes the form.
 */
using DraraRio.UserControls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// Tells the user that a payment request for the given amount was sent to the patient's
    /// mobile app.
    /// </summary>
    public class frmMobilePaymentSent : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private SPanel panelCentral;

        private Label lblMessage;

        private Button btnOK;

        public frmMobilePaymentSent(string _Amount)
        {
            InitializeComponent();
            // The amount is inserted as given, with no formatting, so the caller decides symbol
            // and decimals. This must come after InitializeComponent, which creates the label.
            lblMessage.Text = "A payment request for " + _Amount + " was sent to the patient's mobile app.";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panelMain = new Panel();
            panelTop = new Panel();
            PicLogo = new PictureBox();
            picClose = new PictureBox();
            lblTitle = new Label();
            panelCentral = new SPanel();
            lblMessage = new Label();
            btnOK = new Button();
            panelMain.SuspendLayout();
            panelTop.SuspendLayout();
            panelCentral.SuspendLayout();
            ((ISupportInitialize)PicLogo).BeginInit();
            ((ISupportInitialize)picClose).BeginInit();
            SuspendLayout();
            // panelTop
            panelTop.BackColor = Color.DodgerBlue;
            panelTop.Controls.Add(PicLogo);
            panelTop.Controls.Add(picClose);
            panelTop.Controls.Add(lblTitle);
            panelTop.Dock = DockStyle.Top;
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(398, 30);
            // PicLogo
            PicLogo.Image = DraraRio.Properties.Resources.QuametecWhiteLogo;
            PicLogo.Location = new Point(7, 5);
            PicLogo.Name = "PicLogo";
            PicLogo.Size = new Size(22, 22);
            PicLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            PicLogo.TabStop = false;
            // picClose
            picClose.BackColor = Color.Transparent;
            picClose.Cursor = Cursors.Hand;
            picClose.Image = DraraRio.Properties.Resources.close_white;
            picClose.Location = new Point(373, 8);
            picClose.Name = "picClose";
            picClose.Size = new Size(15, 15);
            picClose.SizeMode = PictureBoxSizeMode.StretchImage;
            picClose.TabStop = false;
            picClose.Click += btnOK_Click;
            // lblTitle
            lblTitle.AutoSize = true;
            lblTitle.BackColor = Color.Transparent;
            lblTitle.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = Color.White;
            lblTitle.Location = new Point(130, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Payment Request Sent";
            // panelCentral
            panelCentral.BackColor = Color.White;
            panelCentral.Controls.Add(lblMessage);
            panelCentral.Location = new Point(26, 48);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 110);
            // lblMessage
            lblMessage.BackColor = Color.Transparent;
            lblMessage.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMessage.ForeColor = Color.White;
            lblMessage.Location = new Point(24, 22);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(310, 76);
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            // btnOK
            btnOK.BackColor = Color.FromArgb(59, 120, 251);
            btnOK.FlatStyle = FlatStyle.Flat;
            btnOK.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnOK.ForeColor = Color.White;
            btnOK.Location = new Point(150, 172);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(100, 30);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += btnOK_Click;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnOK);
            panelMain.Controls.Add(panelCentral);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmMobilePaymentSent
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 218);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmMobilePaymentSent";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Payment Request Sent";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelCentral.ResumeLayout(false);
            ((ISupportInitialize)PicLogo).EndInit();
            ((ISupportInitialize)picClose).EndInit();
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
