/*
 * A borderless modal dialog that lists caller-supplied users in a drop-down and, on Select, saves
 * the chosen user's ID and name. The constructor stores the list, Load fills the combo from it,
 * and btnSelect_Click reads it back by index. The list therefore must not change between Load and
 * the click. The save sets static configurationData fields and then persists both values through
 * UpdateConfiguration. Cancel and the close picture only close the form.
 */
using CommonClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DraraRio.UserControls
{
    /// <summary>
    /// Modal picker that saves the chosen practice-management user's ID and name to the
    /// configuration.
    /// </summary>
    public class frmUserSelection : System.Windows.Forms.Form
    {
        private IContainer components = null;

        private Panel panelCentral;

        private Label lblStarDescription;

        private Label label2;

        private ComboBox cboPMSUser;

        private Label lblProvider;

        private Button btnCancel;

        private Button btnSelect;

        private Panel panelTop;

        private Label label3;

        private PictureBox picClose;

        private PictureBox PicLogo;

        private Panel panelMain;

        private List<PMSUserModel> objPMSUserList = new List<PMSUserModel>();

        public frmUserSelection(List<PMSUserModel> _objPMSUserList)
        {
            InitializeComponent();
            // The list is only read in Load, which runs after the constructor returns, so it is
            // filled in time.
            objPMSUserList = _objPMSUserList;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            try
            {
                // The combo lists the users in objPMSUserList's order, so the selected index
                // picks the user; a ':' in an ID or name is kept. With nothing selected, the index
                // is -1; the empty catch then swallows the exception and the dialog closes without
                // saving anything.
                configurationData.PMSUserID = objPMSUserList[cboPMSUser.SelectedIndex].PMSUserID;
                configurationData.PMSUserName = objPMSUserList[cboPMSUser.SelectedIndex].PMSUserName;
                // The static fields are assigned first, so if a write below throws, the in-memory
                // values already hold the new user while the stored ones may not.
                configurationData objConf = new configurationData();
                objConf.UpdateConfiguration("PMSUserID", configurationData.PMSUserID);
                objConf.UpdateConfiguration("PMSUserName", configurationData.PMSUserName);
            }
            catch
            {
            }
            // Close runs on every path, so a failed or empty selection also dismisses the dialog.
            // No DialogResult is set, so a caller cannot tell Select from Cancel by it.
            Close();
        }

        private void frmUserSelection_Load(object sender, EventArgs e)
        {
            try
            {
                cboPMSUser.Items.Clear();
                // If the constructor received null, this loop throws and the catch leaves the
                // combo empty.
                foreach (PMSUserModel item in objPMSUserList)
                {
                    // Each item is "ID:Name", in the list's order; btnSelect_Click reads the user
                    // at the selected index.
                    cboPMSUser.Items.Add(item.PMSUserID + ":" + item.PMSUserName);
                }
            }
            catch
            {
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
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

        /// <summary>
        /// The form has no system border, so picClose and Cancel are the visible ways to close it.
        /// lblStarDescription starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmUserSelection));
            panelCentral = new Panel();
            lblStarDescription = new Label();
            label2 = new Label();
            cboPMSUser = new ComboBox();
            lblProvider = new Label();
            btnCancel = new Button();
            btnSelect = new Button();
            panelTop = new Panel();
            PicLogo = new PictureBox();
            picClose = new PictureBox();
            label3 = new Label();
            panelMain = new Panel();
            panelCentral.SuspendLayout();
            panelTop.SuspendLayout();
            ((ISupportInitialize)PicLogo).BeginInit();
            ((ISupportInitialize)picClose).BeginInit();
            panelMain.SuspendLayout();
            SuspendLayout();
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Controls.Add(lblStarDescription);
            panelCentral.Controls.Add(label2);
            panelCentral.Controls.Add(cboPMSUser);
            panelCentral.Controls.Add(lblProvider);
            panelCentral.ForeColor = Color.Black;
            panelCentral.Location = new Point(26, 52);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(348, 183);
            panelCentral.TabIndex = 120;
            // lblStarDescription
            lblStarDescription.AutoSize = true;
            lblStarDescription.Font = new Font("Calibri Light", 9f, FontStyle.Italic);
            lblStarDescription.ForeColor = Color.Black;
            lblStarDescription.Location = new Point(9, 165);
            lblStarDescription.Name = "lblStarDescription";
            lblStarDescription.Size = new Size(298, 14);
            lblStarDescription.TabIndex = 153;
            lblStarDescription.Text = "* Transaction will be written in PMS on behalf of above user";
            lblStarDescription.Visible = false;
            // label2
            label2.BackColor = Color.Transparent;
            label2.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.ForeColor = Color.Black;
            label2.Location = new Point(9, 13);
            label2.Name = "label2";
            label2.Size = new Size(332, 30);
            label2.TabIndex = 138;
            label2.Text = "Select Practice Management System User assigned to you.";
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // cboPMSUser
            cboPMSUser.DropDownStyle = ComboBoxStyle.DropDownList;
            cboPMSUser.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            cboPMSUser.ForeColor = Color.Black;
            cboPMSUser.FormattingEnabled = true;
            cboPMSUser.Location = new Point(88, 83);
            cboPMSUser.Name = "cboPMSUser";
            cboPMSUser.Size = new Size(196, 23);
            cboPMSUser.TabIndex = 0;
            // lblProvider
            lblProvider.AutoSize = true;
            lblProvider.BackColor = Color.Transparent;
            lblProvider.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblProvider.ForeColor = Color.Black;
            lblProvider.Location = new Point(44, 86);
            lblProvider.Name = "lblProvider";
            lblProvider.Size = new Size(38, 15);
            lblProvider.TabIndex = 137;
            lblProvider.Text = "User :";
            lblProvider.TextAlign = ContentAlignment.MiddleLeft;
            // btnCancel
            btnCancel.BackColor = Color.Gray;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(294, 261);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 30);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // btnSelect
            btnSelect.BackColor = Color.FromArgb(59, 120, 251);
            btnSelect.FlatStyle = FlatStyle.Flat;
            btnSelect.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnSelect.ForeColor = Color.White;
            btnSelect.Location = new Point(178, 261);
            btnSelect.Name = "btnSelect";
            btnSelect.Size = new Size(100, 30);
            btnSelect.TabIndex = 1;
            btnSelect.Text = "Select";
            btnSelect.UseVisualStyleBackColor = false;
            btnSelect.Click += btnSelect_Click;
            // panelTop
            panelTop.BackColor = Color.DodgerBlue;
            panelTop.BackgroundImageLayout = ImageLayout.None;
            panelTop.Controls.Add(PicLogo);
            panelTop.Controls.Add(picClose);
            panelTop.Controls.Add(label3);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(398, 30);
            panelTop.TabIndex = 147;
            // PicLogo
            PicLogo.Image = DraraRio.Properties.Resources.QuametecWhiteLogo;
            PicLogo.Location = new Point(7, 5);
            PicLogo.Name = "PicLogo";
            PicLogo.Size = new Size(22, 22);
            PicLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            PicLogo.TabIndex = 135;
            PicLogo.TabStop = false;
            // picClose
            picClose.BackColor = Color.Transparent;
            picClose.Cursor = Cursors.Hand;
            picClose.Image = DraraRio.Properties.Resources.close_white;
            picClose.Location = new Point(373, 8);
            picClose.Name = "picClose";
            picClose.Size = new Size(15, 15);
            picClose.SizeMode = PictureBoxSizeMode.StretchImage;
            picClose.TabIndex = 134;
            picClose.TabStop = false;
            picClose.Click += picClose_Click;
            // label3
            label3.AutoSize = true;
            label3.BackColor = Color.Transparent;
            label3.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            label3.ForeColor = Color.White;
            label3.ImageAlign = ContentAlignment.MiddleLeft;
            label3.Location = new Point(82, 6);
            label3.Name = "label3";
            label3.Size = new Size(228, 19);
            label3.TabIndex = 6;
            label3.Text = "Select Practice Management User";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(btnCancel);
            panelMain.Controls.Add(panelTop);
            panelMain.Controls.Add(btnSelect);
            panelMain.Controls.Add(panelCentral);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Location = new Point(0, 0);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(400, 306);
            panelMain.TabIndex = 148;
            // frmUserSelection
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(400, 306);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "frmUserSelection";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "frmUserSelection";
            Load += frmUserSelection_Load;
            panelCentral.ResumeLayout(false);
            panelCentral.PerformLayout();
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            ((ISupportInitialize)PicLogo).EndInit();
            ((ISupportInitialize)picClose).EndInit();
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
