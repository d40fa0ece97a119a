/*
 * Builds a borderless 220 by 70 window holding one centred label, kept out of the taskbar and
 * centred on its owner. It has no buttons or event handlers of its own.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio
{
    /// <summary>
    /// Small modal "Processing..." window shown while a background job runs; the form that opens
    /// it closes it when the job completes.
    /// </summary>
    public class frmProcessing : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Label lblProcessing;

        public frmProcessing()
        {
            InitializeComponent();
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
            lblProcessing = new Label();
            panelMain.SuspendLayout();
            SuspendLayout();
            // lblProcessing
            lblProcessing.Dock = DockStyle.Fill;
            lblProcessing.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblProcessing.ForeColor = Color.Black;
            lblProcessing.Name = "lblProcessing";
            lblProcessing.Text = "Processing...";
            lblProcessing.TextAlign = ContentAlignment.MiddleCenter;
            // panelMain
            panelMain.BackColor = Color.FromArgb(230, 239, 250);
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(lblProcessing);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmProcessing
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(220, 70);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmProcessing";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Processing";
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
