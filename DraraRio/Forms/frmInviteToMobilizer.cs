/*
 * Shows an invitation dialog for one patient, filled in from the first entry of the response item
 * when it holds any, and lets the user edit the email and phone before sending. The constructor
 * needs both the patient and the response item. The patient supplies the name in the heading and
 * is passed unchanged to the invite call. After the dialog closes, isInvited tells the caller
 * whether the last attempt succeeded. On failure the form stays open and shows the reason text
 * that the call returned.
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
    /// Invites a patient who has no mobile account yet: the email and phone typed here are sent
    /// with InvitePatToMobilizerNew and its result is shown.
    /// </summary>
    public class frmInviteToMobilizer : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Panel panelCentral;

        private Label lblPatient;

        private Label lblEmail;

        private TextBox txtEmail;

        private Label lblPhone;

        private TextBox txtPhone;

        private Button btnInvite;

        private Button btnCancel;

        /// <summary>
        /// This field and objMobPat start as empty instances and are replaced by the constructor
        /// arguments. The constructor reads members of both, so a null argument throws there.
        /// </summary>
        private PatientModel P = new PatientModel();

        private MobilizerAPIResponseItem objMobPat = new MobilizerAPIResponseItem();

        private QuametecAPIHandler objQuametecAPI = new QuametecAPIHandler();

        public bool isInvited;

        public frmInviteToMobilizer(PatientModel _P, MobilizerAPIResponseItem _objMobPat)
        {
            InitializeComponent();
            P = _P;
            objMobPat = _objMobPat;
            lblPatient.Text = "Invite " + (P.FirstName + " " + P.LastName).Trim() + " to pay from the mobile app.";
            // A patient the mobile service already knows starts with the contact details it holds.
            if (objMobPat.response != null && objMobPat.response.Count > 0)
            {
                txtEmail.Text = objMobPat.response[0].email;
                txtPhone.Text = objMobPat.response[0].cell;
            }
        }

        private void btnInvite_Click(object sender, EventArgs e)
        {
            string Reason;
            Cursor = Cursors.WaitCursor;
            // Both fields are trimmed before sending. Nothing here checks for empty values, so any
            // validation, and the Reason shown on failure, come from the invite call.
            isInvited = objQuametecAPI.InvitePatToMobilizerNew(txtEmail.Text.Trim(), txtPhone.Text.Trim(), P, out Reason);
            Cursor = Cursors.Default;
            if (isInvited)
            {
                MessageBox.Show("Invitation sent.", configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
            else
            {
                MessageBox.Show("Unable to send invitation. " + Reason, configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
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
            lblPatient = new Label();
            lblEmail = new Label();
            txtEmail = new TextBox();
            lblPhone = new Label();
            txtPhone = new TextBox();
            btnInvite = new Button();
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
            lblTitle.Location = new Point(120, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Invite to Patient Pay";
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Controls.Add(lblPatient);
            panelCentral.Controls.Add(lblEmail);
            panelCentral.Controls.Add(txtEmail);
            panelCentral.Controls.Add(lblPhone);
            panelCentral.Controls.Add(txtPhone);
            panelCentral.Location = new Point(26, 52);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 140);
            // lblPatient
            lblPatient.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblPatient.ForeColor = Color.Black;
            lblPatient.Location = new Point(9, 13);
            lblPatient.Name = "lblPatient";
            lblPatient.Size = new Size(332, 36);
            // lblEmail
            lblEmail.AutoSize = true;
            lblEmail.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblEmail.ForeColor = Color.Black;
            lblEmail.Location = new Point(36, 64);
            lblEmail.Name = "lblEmail";
            lblEmail.Text = "Email :";
            // txtEmail
            txtEmail.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtEmail.Location = new Point(88, 61);
            txtEmail.Name = "txtEmail";
            txtEmail.Size = new Size(220, 23);
            txtEmail.TabIndex = 0;
            // lblPhone
            lblPhone.AutoSize = true;
            lblPhone.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblPhone.ForeColor = Color.Black;
            lblPhone.Location = new Point(33, 100);
            lblPhone.Name = "lblPhone";
            lblPhone.Text = "Phone :";
            // txtPhone
            txtPhone.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtPhone.Location = new Point(88, 97);
            txtPhone.Name = "txtPhone";
            txtPhone.Size = new Size(220, 23);
            txtPhone.TabIndex = 1;
            // btnInvite
            btnInvite.BackColor = Color.FromArgb(59, 120, 251);
            btnInvite.FlatStyle = FlatStyle.Flat;
            btnInvite.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnInvite.ForeColor = Color.White;
            btnInvite.Location = new Point(178, 208);
            btnInvite.Name = "btnInvite";
            btnInvite.Size = new Size(100, 30);
            btnInvite.TabIndex = 2;
            btnInvite.Text = "Invite";
            btnInvite.UseVisualStyleBackColor = false;
            btnInvite.Click += btnInvite_Click;
            // btnCancel
            btnCancel.BackColor = Color.Gray;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(294, 208);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 30);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnCancel);
            panelMain.Controls.Add(btnInvite);
            panelMain.Controls.Add(panelCentral);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmInviteToMobilizer
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 254);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmInviteToMobilizer";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Invite to Patient Pay";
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
