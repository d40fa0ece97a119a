/*
 * Builds a feedback email from the rating passed in when the form is created, the typed comment,
 * and the signed-in user's name, email and customer ID read from configurationData, then sends it
 * through EmailHelper. The rating must be given to the constructor, which writes the rating label
 * once, and btnSend_Click reuses the same stored value. After the form closes, the caller reads
 * isFeedbackSent, which is true only when the last send succeeded. A failed send leaves the form
 * open so the user can try again or cancel.
 */
using CommonClasses;
using DraraRio.Utilities;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// Sends the rating given on the payment screen, with a comment, as an email to the feedback
    /// address.
    /// </summary>
    public class frmFeedbackForm : Form
    {
        private const string FeedbackEmail = "feedback@quametec.example";

        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Panel panelCentral;

        private Label lblRating;

        private Label lblComment;

        private TextBox txtComment;

        private Button btnSend;

        private Button btnCancel;

        /// <summary>
        /// Set once by the constructor and never changed afterwards, so the label and the email
        /// body show the same number.
        /// </summary>
        private int Rating;

        public bool isFeedbackSent;

        public frmFeedbackForm(int _Rating)
        {
            InitializeComponent();
            Rating = _Rating;
            lblRating.Text = "Your rating : " + Rating + " of 5";
        }

        /// <summary>
        /// Example: a rating of 4 and a comment of "  Fast  " give a body that starts with "Rating:
        /// 4 of 5", followed by "Comment: Fast" on the next line, because the comment is trimmed.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            string Body = "Rating: " + Rating + " of 5\r\nComment: " + txtComment.Text.Trim() + "\r\nFrom: " + configurationData.UserFName + " " + configurationData.UserLName + " <" + configurationData.UserEmail + ">, CustID " + configurationData.CustID;
            Cursor = Cursors.WaitCursor;
            // The sender name is trimmed, so a missing first or last name leaves no stray space at
            // either end.
            isFeedbackSent = new EmailHelper().SendEmail(FeedbackEmail, configurationData.UserEmail, (configurationData.UserFName + " " + configurationData.UserLName).Trim(), configurationData.AppName + " feedback", Body, false);
            Cursor = Cursors.Default;
            if (isFeedbackSent)
            {
                MessageBox.Show("Thank you for your feedback.", configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
            else
            {
                MessageBox.Show("Unable to send feedback.", configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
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
            panelCentral = new Panel();
            lblRating = new Label();
            lblComment = new Label();
            txtComment = new TextBox();
            btnSend = new Button();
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
            lblTitle.Location = new Point(160, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Feedback";
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Controls.Add(lblRating);
            panelCentral.Controls.Add(lblComment);
            panelCentral.Controls.Add(txtComment);
            panelCentral.Location = new Point(26, 52);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 170);
            // lblRating
            lblRating.AutoSize = true;
            lblRating.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblRating.ForeColor = Color.DodgerBlue;
            lblRating.Location = new Point(9, 13);
            lblRating.Name = "lblRating";
            // lblComment
            lblComment.AutoSize = true;
            lblComment.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblComment.ForeColor = Color.Black;
            lblComment.Location = new Point(9, 42);
            lblComment.Name = "lblComment";
            lblComment.Text = "Comment :";
            // txtComment
            txtComment.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtComment.Location = new Point(12, 64);
            txtComment.Multiline = true;
            txtComment.Name = "txtComment";
            txtComment.Size = new Size(324, 92);
            txtComment.TabIndex = 0;
            // btnSend
            btnSend.BackColor = Color.FromArgb(59, 120, 251);
            btnSend.FlatStyle = FlatStyle.Flat;
            btnSend.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnSend.ForeColor = Color.White;
            btnSend.Location = new Point(178, 238);
            btnSend.Name = "btnSend";
            btnSend.Size = new Size(100, 30);
            btnSend.TabIndex = 1;
            btnSend.Text = "Send";
            btnSend.UseVisualStyleBackColor = false;
            btnSend.Click += btnSend_Click;
            // btnCancel
            btnCancel.BackColor = Color.Gray;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(294, 238);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 30);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnCancel);
            panelMain.Controls.Add(btnSend);
            panelMain.Controls.Add(panelCentral);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmFeedbackForm
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 284);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmFeedbackForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Feedback";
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
