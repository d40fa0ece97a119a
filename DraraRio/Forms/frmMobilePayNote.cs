/*
 * Collects a free-text note in a borderless dialog and exposes it through PaymentNote after the
 * form closes. OK stores the trimmed text. Cancel and the close icon share one handler that resets
 * the note to empty, so a caller reading PaymentNote can't tell a cancel from an OK with blank
 * text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// Asks for the note sent with a mobile payment request. PaymentNote holds what was typed
    /// when OK was pressed, and stays empty when the form is cancelled or closed.
    /// </summary>
    public class frmMobilePayNote : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Panel panelCentral;

        private Label lblNote;

        private TextBox txtNote;

        private Button btnOK;

        private Button btnCancel;

        public string PaymentNote { get; private set; } = "";

        public frmMobilePayNote()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Trimming means a note of only spaces comes back empty, exactly like a cancel.
            PaymentNote = txtNote.Text.Trim();
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            PaymentNote = "";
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
            panelCentral = new Panel();
            lblNote = new Label();
            txtNote = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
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
            picClose.Click += btnCancel_Click;
            // lblTitle
            lblTitle.AutoSize = true;
            lblTitle.BackColor = Color.Transparent;
            lblTitle.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = Color.White;
            lblTitle.Location = new Point(150, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Payment Note";
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Controls.Add(lblNote);
            panelCentral.Controls.Add(txtNote);
            panelCentral.Location = new Point(26, 52);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 150);
            // lblNote
            lblNote.AutoSize = true;
            lblNote.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblNote.ForeColor = Color.Black;
            lblNote.Location = new Point(9, 13);
            lblNote.Name = "lblNote";
            lblNote.Text = "Note sent to the patient with the payment request :";
            // txtNote
            txtNote.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtNote.Location = new Point(12, 40);
            txtNote.Multiline = true;
            txtNote.Name = "txtNote";
            txtNote.Size = new Size(324, 95);
            txtNote.TabIndex = 0;
            // btnOK
            btnOK.BackColor = Color.FromArgb(59, 120, 251);
            btnOK.FlatStyle = FlatStyle.Flat;
            btnOK.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnOK.ForeColor = Color.White;
            btnOK.Location = new Point(178, 218);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(100, 30);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += btnOK_Click;
            // btnCancel
            btnCancel.BackColor = Color.Gray;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(294, 218);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 30);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnCancel);
            panelMain.Controls.Add(btnOK);
            panelMain.Controls.Add(panelCentral);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmMobilePayNote
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 264);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmMobilePayNote";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Payment Note";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelCentral.ResumeLayout(false);
            panelCentral.PerformLayout();
            ((ISupportInitialize)PicLogo).EndInit();
            ((ISupportInitialize)picClose).EndInit();
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
