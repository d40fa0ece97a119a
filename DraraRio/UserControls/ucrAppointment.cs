/*
 * Displays one patient's appointment as a clickable card showing the name, an initials badge, the
 * ID and a start–end time range. The constructor fills the labels from the patient model, and
 * setting the name also derives the initials. A click on the card or on one of its direct child
 * controls opens a modal payment form for that patient.
 */
using CommonClasses;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace DraraRio.UserControls
{
    public class ucrAppointment : UserControl
    {
        private IContainer components = null;

        private Label lblStartTime;

        private GroupBox groupBox1;

        private Label lblArText;

        private Label lblPatID;

        private PictureBox circlePanel1;

        private Label lblShortName;

        public Label lblPatName;

        private PatientModel P = new PatientModel();
        public string PatNameText
        {
            get
            {
                return lblPatName.Text;
            }
            set
            {
                lblPatName.Text = value;
                // Keeps the initials badge in step with whatever name is assigned.
                lblShortName.Text = ExtractInitialsFromName(value);
            }
        }
        public string ApptTimeText
        {
            get
            {
                return lblStartTime.Text;
            }
            set
            {
                lblStartTime.Text = value;
            }
        }


        public string ArText
        {
            get
            {
                return lblArText.Text;
            }
            set
            {
                lblArText.Text = value;
            }
        }

        /// <summary>
        /// Strips punctuation, symbols, digits and a trailing suffix (Jr, Sr or a Roman numeral up
        /// to IX), then keeps the first letters of the first and last words: "John Smith Jr." gives
        /// "JS" and "Mary Ann Lee" gives "ML".
        /// </summary>
        private static string ExtractInitialsFromName(string name)
        {
            string onlyAlphabeticalNameInitials = Regex.Replace(name, @"[\p{P}\p{S}\p{C}\p{N}]+", "");
            onlyAlphabeticalNameInitials = Regex.Replace(onlyAlphabeticalNameInitials, @"\p{Z}+", " ");
            onlyAlphabeticalNameInitials = Regex.Replace(onlyAlphabeticalNameInitials.Trim(), @"\s+(?:[JS]R|I{1,3}|I[VX]|VI{0,3})$", "", RegexOptions.IgnoreCase);
            onlyAlphabeticalNameInitials = Regex.Replace(onlyAlphabeticalNameInitials, @"^(\p{L})[^\s]*(?:\s+(?:\p{L}+\s+(?=\p{L}))?(?:(\p{L})\p{L}*)?)?$", "$1$2").Trim();
            // The pattern allows at most one middle word, so with two or more the text is left
            // unchanged and cut to its first two letters: "Anna Bea Cee Dee" gives "AN". An empty
            // name gives "".
            if (onlyAlphabeticalNameInitials.Length > 2)
            {
                onlyAlphabeticalNameInitials = onlyAlphabeticalNameInitials.Substring(0, 2);
            }
            return onlyAlphabeticalNameInitials.ToUpperInvariant();
        }
        /// <summary>
        /// Generates an appointment card view with patient details and appointment time information.
        /// </summary>
        /// <param name="_P">The patient model containing appointment and patient details.</param>
        public ucrAppointment(PatientModel _P)
        {
            InitializeComponent();
            P = _P;
            // Trim avoids a stray space when either name part is empty.
            PatNameText = (P.FirstName + " " + P.LastName).Trim();
            lblPatID.Text = "ID " + P.PatID;
            // The end time is the start plus ApptLength minutes, in 12-hour format: 09:30 with 45
            // minutes gives "09:30 AM - 10:15 AM".
            lblStartTime.Text = P.ApptStartTime.ToString("hh:mm tt") + " - " + P.ApptStartTime.AddMinutes(P.ApptLength).ToString("hh:mm tt");
        }

        /// <summary>
        /// Attaches the handler to the card and to each control directly in Controls at that
        /// moment. Controls added later, or nested ones such as the initials label, do not raise
        /// it.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                base.Click += value;
                foreach (Control item in this.Controls)
                {
                    item.Click += value;
                }
            }
            remove
            {
                base.Click -= value;
                foreach (Control item in this.Controls)
                {
                    item.Click -= value;
                }
            }
        }

        /// <summary>
        /// Opens the make payment form for the selected patient.
        /// </summary>
        private void ucrAppointment_Click(object sender, EventArgs e)
        {
            frmMakePayment objMakepayment = new frmMakePayment(P);
            objMakepayment.ShowDialog(this);
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            objMakepayment.Dispose();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ucrAppointment));
            lblStartTime = new Label();
            groupBox1 = new GroupBox();
            lblPatName = new Label();
            lblArText = new Label();
            lblPatID = new Label();
            circlePanel1 = new PictureBox();
            lblShortName = new Label();
            ((ISupportInitialize)circlePanel1).BeginInit();
            circlePanel1.SuspendLayout();
            SuspendLayout();
            // lblStartTime
            lblStartTime.AutoSize = true;
            lblStartTime.BackColor = Color.Transparent;
            lblStartTime.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblStartTime.ForeColor = Color.Gray;
            lblStartTime.Location = new Point(66, 31);
            lblStartTime.Name = "lblStartTime";
            lblStartTime.Size = new Size(0, 15);
            lblStartTime.TabIndex = 106;
            lblStartTime.TextAlign = ContentAlignment.MiddleLeft;
            // groupBox1
            groupBox1.Location = new Point(51, -2);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(1, 51);
            groupBox1.TabIndex = 108;
            groupBox1.TabStop = false;
            groupBox1.Text = "groupBox1";
            // lblPatName
            lblPatName.AutoSize = true;
            lblPatName.BackColor = Color.Transparent;
            lblPatName.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblPatName.ForeColor = Color.DodgerBlue;
            lblPatName.Location = new Point(66, 7);
            lblPatName.Name = "lblPatName";
            lblPatName.Size = new Size(0, 18);
            lblPatName.TabIndex = 109;
            lblPatName.TextAlign = ContentAlignment.MiddleLeft;
            // lblArText
            lblArText.Font = new Font("Calibri", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblArText.ForeColor = Color.Red;
            lblArText.Location = new Point(190, 30);
            lblArText.Name = "lblArText";
            lblArText.Size = new Size(65, 15);
            lblArText.TabIndex = 111;
            lblArText.Text = "-";
            lblArText.TextAlign = ContentAlignment.MiddleRight;
            lblArText.Visible = false;
            // lblPatID
            lblPatID.Font = new Font("Calibri", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblPatID.ForeColor = Color.Gray;
            lblPatID.Location = new Point(177, 8);
            lblPatID.Name = "lblPatID";
            lblPatID.Size = new Size(78, 17);
            lblPatID.TabIndex = 112;
            lblPatID.Text = "-";
            lblPatID.TextAlign = ContentAlignment.MiddleRight;
            // circlePanel1
            circlePanel1.BackColor = Color.White;
            circlePanel1.Controls.Add(lblShortName);
            circlePanel1.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            circlePanel1.Image = (Image)resources.GetObject("circlePanel1.Image");
            circlePanel1.Location = new Point(8, 5);
            circlePanel1.Name = "circlePanel1";
            circlePanel1.Size = new Size(40, 40);
            circlePanel1.SizeMode = PictureBoxSizeMode.Zoom;
            circlePanel1.TabIndex = 113;
            circlePanel1.TabStop = false;
            // lblShortName
            lblShortName.AutoSize = true;
            lblShortName.BackColor = Color.Transparent;
            lblShortName.Font = new Font("Calibri", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblShortName.ForeColor = Color.White;
            lblShortName.Location = new Point(5, 8);
            lblShortName.Name = "lblShortName";
            lblShortName.Size = new Size(16, 23);
            lblShortName.TabIndex = 0;
            lblShortName.Text = "-";
            // ucrAppointment
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            Controls.Add(circlePanel1);
            Controls.Add(lblPatID);
            Controls.Add(lblArText);
            Controls.Add(lblPatName);
            Controls.Add(groupBox1);
            Controls.Add(lblStartTime);
            Cursor = Cursors.Hand;
            Name = "ucrAppointment";
            Size = new Size(275, 50);
            Click += ucrAppointment_Click;
            ((ISupportInitialize)circlePanel1).EndInit();
            circlePanel1.ResumeLayout(false);
            circlePanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
