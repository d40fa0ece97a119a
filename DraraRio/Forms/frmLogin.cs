/*
 * Runs start-up. The saved email and password fill the fields, and btnLogin_Click runs a fixed
 * chain of checks; each check stops on failure and writes its reason to the red error label. The
 * credentials are written to configurationData and saved only after sign-in succeeds, so a failed
 * sign-in leaves the saved values unchanged. The account check and the user choice follow, and
 * frmMain is created only after both pass. This form is hidden rather than closed, so it stays
 * open until frmMain's FormClosed handler closes it.
 */
using CommonClasses;
using DraraRio.UserControls;
using DraraRio.Utilities;
using ETLManager;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// First window: signs the user in at the mobile API and keeps the email and password in the
    /// configuration, checks the configured payment account, asks for the practice management user
    /// when none is set (staying open while none is picked), then opens the main form. Closing the
    /// main form closes this one and ends the application.
    /// </summary>
    public class frmLogin : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Panel panelCentral;

        private Label lblEmail;

        private TextBox txtEmail;

        private Label lblPassword;

        private TextBox txtPassword;

        private Label lblError;

        private Button btnLogin;

        private Button btnCancel;

        private ETLManagement objETL = new ETLManagement();

        public frmMain objMain;

        public frmLogin()
        {
            InitializeComponent();
            txtEmail.Text = configurationData.UserEmail;
            txtPassword.Text = configurationData.UserPass;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            lblError.Text = "";
            // Only the email is trimmed for this check. A password made of spaces counts as
            // entered and is sent exactly as typed.
            if (txtEmail.Text.Trim().Length == 0 || txtPassword.Text.Length == 0)
            {
                lblError.Text = "Please enter email and password.";
                return;
            }
            Cursor = Cursors.WaitCursor;
            bool isSignedIn = new QuametecAPIHandler().SignIn(txtEmail.Text.Trim(), txtPassword.Text);
            Cursor = Cursors.Default;
            if (!isSignedIn)
            {
                lblError.Text = "Invalid email or password.";
                return;
            }
            configurationData.UserEmail = txtEmail.Text.Trim();
            configurationData.UserPass = txtPassword.Text;
            // The static fields are set first, so the instance calls save the same values that
            // other forms now read from configurationData.
            configurationData objConf = new configurationData();
            objConf.UpdateConfiguration("UserEmail", configurationData.UserEmail);
            objConf.UpdateConfiguration("UserPass", configurationData.UserPass);

            string ErrorReason;
            Cursor = Cursors.WaitCursor;
            bool isValid = SphereAPIWrapper.ValidateCustID(configurationData.SphereAccount, out ErrorReason);
            Cursor = Cursors.Default;
            if (!isValid)
            {
                lblError.Text = "Unable to validate account. " + ErrorReason;
                return;
            }
            // The user picker opens as a modal dialog, and its dialog result is not read. For
            // login to go on, the picker must set PMSUserID itself. The second check stops login
            // when PMSUserID is still empty, for example when the picker is closed without a
            // choice.
            if (string.IsNullOrEmpty(configurationData.PMSUserID))
            {
                frmUserSelection objUserSelection = new frmUserSelection(objETL.GetPMSUsers());
                objUserSelection.ShowDialog(this);
                if (string.IsNullOrEmpty(configurationData.PMSUserID))
                {
                    lblError.Text = "Please select a practice management user.";
                    return;
                }
            }
            objMain = new frmMain();
            objMain.FormClosed += frmMain_FormClosed;
            Hide();
            objMain.Show();
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            Close();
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
            lblEmail = new Label();
            txtEmail = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            lblError = new Label();
            btnLogin = new Button();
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
            lblTitle.Location = new Point(180, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Login";
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Controls.Add(lblEmail);
            panelCentral.Controls.Add(txtEmail);
            panelCentral.Controls.Add(lblPassword);
            panelCentral.Controls.Add(txtPassword);
            panelCentral.Controls.Add(lblError);
            panelCentral.Location = new Point(26, 52);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 183);
            // lblEmail
            lblEmail.AutoSize = true;
            lblEmail.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblEmail.ForeColor = Color.Black;
            lblEmail.Location = new Point(38, 43);
            lblEmail.Name = "lblEmail";
            lblEmail.Text = "Email :";
            // txtEmail
            txtEmail.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtEmail.Location = new Point(98, 40);
            txtEmail.Name = "txtEmail";
            txtEmail.Size = new Size(210, 23);
            txtEmail.TabIndex = 0;
            // lblPassword
            lblPassword.AutoSize = true;
            lblPassword.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblPassword.ForeColor = Color.Black;
            lblPassword.Location = new Point(20, 83);
            lblPassword.Name = "lblPassword";
            lblPassword.Text = "Password :";
            // txtPassword
            txtPassword.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtPassword.Location = new Point(98, 80);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new Size(210, 23);
            txtPassword.TabIndex = 1;
            // lblError
            lblError.Font = new Font("Calibri", 9f, FontStyle.Italic);
            lblError.ForeColor = Color.Red;
            lblError.Location = new Point(9, 120);
            lblError.Name = "lblError";
            lblError.Size = new Size(332, 56);
            // btnLogin
            btnLogin.BackColor = Color.FromArgb(59, 120, 251);
            btnLogin.FlatStyle = FlatStyle.Flat;
            btnLogin.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnLogin.ForeColor = Color.White;
            btnLogin.Location = new Point(178, 261);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new Size(100, 30);
            btnLogin.TabIndex = 2;
            btnLogin.Text = "Login";
            btnLogin.UseVisualStyleBackColor = false;
            btnLogin.Click += btnLogin_Click;
            // btnCancel
            btnCancel.BackColor = Color.Gray;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(294, 261);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 30);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnCancel);
            panelMain.Controls.Add(btnLogin);
            panelMain.Controls.Add(panelCentral);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmLogin
            AcceptButton = btnLogin;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 306);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmLogin";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Login";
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
