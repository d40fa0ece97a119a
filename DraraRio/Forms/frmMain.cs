/*
 * Lists today's appointments from the ETL manager and runs a two-stage update sequence on
 * background workers. The check starts in Shown, so the window is drawn before it runs. Its
 * results are stored in isUpdateFound and FilesToUpdate on the worker thread and read only in
 * RunWorkerCompleted, which runs on the UI thread. Updates are applied only after the user answers
 * Yes. While they run, the timer copies the updater's static status into the label every half
 * second until the second worker completes.
 */
using CommonClasses;
using DraraRio.UserControls;
using DraraRio.Utilities;
using ETLManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// Main window: one ucrAppointment for each of today's appointments (clicking one opens the
    /// payment form). Once shown it checks for updates in the background and, when some are
    /// found and the user agrees, applies them, showing the updater's status meanwhile.
    /// </summary>
    public class frmMain : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Label lblUser;

        private FlowLayoutPanel flpAppointments;

        private Label lblUpdateStatus;

        private Timer tmrUpdateStatus;

        private BackgroundWorker bwCheckUpdates;

        private BackgroundWorker bwMakeUpdates;

        private ETLManagement objETL = new ETLManagement();

        private LiveUpdateChecker objUpdateChecker = new LiveUpdateChecker();

        private List<string> FilesToUpdate = new List<string>();

        public bool isUpdateFound;

        public frmMain()
        {
            InitializeComponent();
            lblUser.Text = configurationData.PMSUserName;
            LoadAppointments();
        }

        /// <summary>
        /// Clears the panel first, so calling this again does not duplicate the cards. Each
        /// PatientModel yields one ucrAppointment, and an empty list leaves the panel empty.
        /// </summary>
        private void LoadAppointments()
        {
            flpAppointments.Controls.Clear();
            foreach (PatientModel P in objETL.GetTodaysAppointments())
            {
                flpAppointments.Controls.Add(new ucrAppointment(P));
            }
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            lblUpdateStatus.Text = "Checking for updates...";
            bwCheckUpdates.RunWorkerAsync();
        }

        private void bwCheckUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            isUpdateFound = objUpdateChecker.CheckUpdates(out FilesToUpdate);
        }

        private void bwCheckUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lblUpdateStatus.Text = isUpdateFound ? "Updates available." : "No updates found.";
            // Example: if a.dll and b.exe are found, the prompt lists each file on its own line
            // between the header and the question. If no updates are found or the user answers No,
            // the timer and the second worker never start.
            if (isUpdateFound && MessageBox.Show("Updates are available:\r\n" + string.Join("\r\n", FilesToUpdate) + "\r\nApply them now? The application will restart.", configurationData.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                tmrUpdateStatus.Start();
                bwMakeUpdates.RunWorkerAsync();
            }
        }

        private void bwMakeUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            objUpdateChecker.MakeUpdates();
        }

        private void bwMakeUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The timer is stopped before the final read, so the label ends on the status left
            // when the update finished.
            tmrUpdateStatus.Stop();
            lblUpdateStatus.Text = LiveUpdateChecker.CurrentStatus;
        }

        private void tmrUpdateStatus_Tick(object sender, EventArgs e)
        {
            lblUpdateStatus.Text = LiveUpdateChecker.CurrentStatus;
        }

        private void picClose_Click(object sender, EventArgs e)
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
            components = new Container();
            panelMain = new Panel();
            panelTop = new Panel();
            PicLogo = new PictureBox();
            picClose = new PictureBox();
            lblTitle = new Label();
            lblUser = new Label();
            flpAppointments = new FlowLayoutPanel();
            lblUpdateStatus = new Label();
            tmrUpdateStatus = new Timer(components);
            bwCheckUpdates = new BackgroundWorker();
            bwMakeUpdates = new BackgroundWorker();
            panelMain.SuspendLayout();
            panelTop.SuspendLayout();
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
            panelTop.Size = new Size(308, 30);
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
            picClose.Location = new Point(283, 8);
            picClose.Name = "picClose";
            picClose.Size = new Size(15, 15);
            picClose.SizeMode = PictureBoxSizeMode.StretchImage;
            picClose.TabStop = false;
            picClose.Click += picClose_Click;
            // lblTitle
            lblTitle.AutoSize = true;
            lblTitle.BackColor = Color.Transparent;
            lblTitle.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = Color.White;
            lblTitle.Location = new Point(36, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Today's Appointments";
            // lblUser
            lblUser.Dock = DockStyle.Top;
            lblUser.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblUser.ForeColor = Color.Gray;
            lblUser.Name = "lblUser";
            lblUser.Padding = new Padding(8, 0, 0, 0);
            lblUser.Size = new Size(308, 24);
            lblUser.TextAlign = ContentAlignment.MiddleLeft;
            // flpAppointments
            flpAppointments.AutoScroll = true;
            flpAppointments.BackColor = Color.FromArgb(230, 239, 250);
            flpAppointments.Dock = DockStyle.Fill;
            flpAppointments.FlowDirection = FlowDirection.TopDown;
            flpAppointments.Name = "flpAppointments";
            flpAppointments.Padding = new Padding(4);
            flpAppointments.WrapContents = false;
            // lblUpdateStatus
            lblUpdateStatus.Dock = DockStyle.Bottom;
            lblUpdateStatus.Font = new Font("Calibri Light", 9f, FontStyle.Italic);
            lblUpdateStatus.ForeColor = Color.Black;
            lblUpdateStatus.Name = "lblUpdateStatus";
            lblUpdateStatus.Padding = new Padding(8, 0, 0, 0);
            lblUpdateStatus.Size = new Size(308, 36);
            lblUpdateStatus.TextAlign = ContentAlignment.MiddleLeft;
            // tmrUpdateStatus
            tmrUpdateStatus.Interval = 500;
            tmrUpdateStatus.Tick += tmrUpdateStatus_Tick;
            // bwCheckUpdates
            bwCheckUpdates.DoWork += bwCheckUpdates_DoWork;
            bwCheckUpdates.RunWorkerCompleted += bwCheckUpdates_RunWorkerCompleted;
            // bwMakeUpdates
            bwMakeUpdates.DoWork += bwMakeUpdates_DoWork;
            bwMakeUpdates.RunWorkerCompleted += bwMakeUpdates_RunWorkerCompleted;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(flpAppointments);
            panelMain.Controls.Add(lblUpdateStatus);
            panelMain.Controls.Add(lblUser);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmMain
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(310, 520);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmMain";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Quametec Payments";
            Shown += frmMain_Shown;
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            ((ISupportInitialize)PicLogo).EndInit();
            ((ISupportInitialize)picClose).EndInit();
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
