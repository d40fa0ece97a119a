/*
 * Lays out eight caption and value rows for one payment, then fills the value labels from the
 * model given to the constructor. InitializeComponent creates the value label fields and hands
 * each one to AddRow, which builds that row's gray caption and styles both labels. The constructor
 * then sets only their text. The Close button and the close icon share one handler.
 */
using CommonClasses;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// Shows the receipt of one payment: the values of the TransactionDetailsModel it is given.
    /// </summary>
    public class frmReceipt : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Panel panelCentral;

        private Label lblPracticeName;

        private Label lblPatientName;

        private Label lblTransactionDate;

        private Label lblTransactionID;

        private Label lblTransactionType;

        private Label lblCCNumber;

        private Label lblTransactionTotal;

        private Label lblApprovedTotal;

        private Button btnClose;

        public frmReceipt(TransactionDetailsModel _objTransaction)
        {
            InitializeComponent();
            lblPracticeName.Text = _objTransaction.PractDetails.PracticeName;
            // Trim drops the joining space when either name is empty, so a lone last name shows no
            // leading blank.
            lblPatientName.Text = (_objTransaction.PatDetails.FirstName + " " + _objTransaction.PatDetails.LastName).Trim();
            // hh with tt gives a twelve-hour clock, so a 15:05 transaction shows its time as 03:05
            // PM.
            lblTransactionDate.Text = _objTransaction.TransactionDate.ToString("MM/dd/yyyy hh:mm tt");
            lblTransactionID.Text = _objTransaction.TransactionID;
            lblTransactionType.Text = _objTransaction.TransactionType;
            lblCCNumber.Text = _objTransaction.CCNumber;
            lblTransactionTotal.Text = _objTransaction.TransactionTotal;
            lblApprovedTotal.Text = _objTransaction.ApprovedTotal;
        }

        private void btnClose_Click(object sender, EventArgs e)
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

        /// <summary>
        /// Places one caption and its value label on the central panel, the row's top at y.
        /// </summary>
        private void AddRow(int y, string caption, Label lblValue)
        {
            // The caption is never stored in a field; panelCentral.Controls is its only owner.
            Label lblCaption = new Label();
            lblCaption.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblCaption.ForeColor = Color.Gray;
            lblCaption.Location = new Point(9, y);
            // The callers space rows 27 apart, from y 12 to y 201, so with height 18 the last row
            // ends at 219, inside the panel's 230.
            lblCaption.Size = new Size(120, 18);
            lblCaption.Text = caption;
            lblCaption.TextAlign = ContentAlignment.MiddleRight;
            lblValue.Font = new Font("Calibri", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblValue.ForeColor = Color.Black;
            // Captions span x 9 to 129 and are right-aligned, so each one ends just before its
            // value at x 135.
            lblValue.Location = new Point(135, y);
            lblValue.Size = new Size(205, 18);
            lblValue.TextAlign = ContentAlignment.MiddleLeft;
            panelCentral.Controls.Add(lblCaption);
            panelCentral.Controls.Add(lblValue);
        }

        private void InitializeComponent()
        {
            panelMain = new Panel();
            panelTop = new Panel();
            PicLogo = new PictureBox();
            picClose = new PictureBox();
            lblTitle = new Label();
            panelCentral = new Panel();
            lblPracticeName = new Label();
            lblPatientName = new Label();
            lblTransactionDate = new Label();
            lblTransactionID = new Label();
            lblTransactionType = new Label();
            lblCCNumber = new Label();
            lblTransactionTotal = new Label();
            lblApprovedTotal = new Label();
            btnClose = new Button();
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
            picClose.Click += btnClose_Click;
            // lblTitle
            lblTitle.AutoSize = true;
            lblTitle.BackColor = Color.Transparent;
            lblTitle.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = Color.White;
            lblTitle.Location = new Point(170, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Receipt";
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Location = new Point(26, 52);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 230);
            AddRow(12, "Practice :", lblPracticeName);
            AddRow(39, "Patient :", lblPatientName);
            AddRow(66, "Date :", lblTransactionDate);
            AddRow(93, "Transaction ID :", lblTransactionID);
            AddRow(120, "Payment Mode :", lblTransactionType);
            AddRow(147, "Card :", lblCCNumber);
            AddRow(174, "Total :", lblTransactionTotal);
            AddRow(201, "Approved :", lblApprovedTotal);
            // btnClose
            btnClose.BackColor = Color.FromArgb(59, 120, 251);
            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnClose.ForeColor = Color.White;
            btnClose.Location = new Point(274, 298);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(100, 30);
            btnClose.TabIndex = 0;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = false;
            btnClose.Click += btnClose_Click;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnClose);
            panelMain.Controls.Add(panelCentral);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmReceipt
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 344);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmReceipt";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Receipt";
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
