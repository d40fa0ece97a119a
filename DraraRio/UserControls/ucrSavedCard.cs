/*
 * Shows one saved payment card (card number tail, expiry, billing name and brand logo) and lets
 * the user remove it. The constructor fills the labels from the model, Load picks the logo, and
 * the Remove link runs the removal call on a BackgroundWorker behind a modal progress form. The
 * worker's completion handler closes that form, reports the outcome and, on success, sets the
 * static flag shared by every instance.
 */
using CommonClasses;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio.UserControls
{
    public partial class ucrSavedCard : System.Windows.Forms.UserControl
    {
        public SavedCardModel savedcardmodel = new SavedCardModel();
        string BillingID = "";
        frmProcessing objprogress = new frmProcessing();
        public ucrSavedCard(SavedCardModel _S)
        {
            InitializeComponent();
            savedcardmodel = _S;
            // Appends to the designer's masked placeholder text, so the model's truncated number
            // shows after the masked groups.
            lblCardNumber.Text = lblCardNumber.Text +" "+ savedcardmodel.TruncatedCardNumber;
            // Month and year are joined with a slash as they come from the model, with no padding
            // or reformatting.
            lblExpirayDate.Text = savedcardmodel.ExpirationMonth + "/" + savedcardmodel.ExpirationYear;
            lblPatName.Text = _S.BillingName.ToUpper();
            // Kept for the background removal call, which runs after construction.
            BillingID = _S.PaymentAccountID;
        }

        private void picEdit_Click(object sender, EventArgs e)
        {            
        }

        private void picEdit_MouseDown(object sender, MouseEventArgs e)
        {            
        }

        private void DefaultMenu_Click(object sender, EventArgs e)
        {
            SetClick();
        }
        public void SetClick()
        {           
        }

        public void RemoveClick()
        {           
        }

        private void ucrSavedCard_Load(object sender, EventArgs e)
        {
            // ToUpper makes the match case-insensitive; a type matching no case keeps the
            // designer's Amex image, and JCB shares the default card image.
            switch (savedcardmodel.CardType.ToUpper())
            {
                case "AMEX":
                    picLogo.Image = DraraRio.Properties.Resources.Amex_Icon;
                    break;
                case "MASTERCARD":
                    picLogo.Image = DraraRio.Properties.Resources.Martercard_Icon;
                    break;
                case "CHASE":
                    picLogo.Image = DraraRio.Properties.Resources.Chase;
                    break;
                case "DISCOVER":
                    picLogo.Image = DraraRio.Properties.Resources.Discover_Icon;
                    break;
                case "VISA":
                    picLogo.Image = DraraRio.Properties.Resources.VISA_Icon;
                    break;
                case "DEFAULT":
                    picLogo.Image = DraraRio.Properties.Resources.DeafaultCard;
                    break;
                case "JCB":
                    picLogo.Image = DraraRio.Properties.Resources.DeafaultCard;
                    break;
            }
        }

        public void RemoveMenu_Click(object sender, EventArgs e)
        {
        }

        private void lblRemove_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to remove this card?", configurationData.AppName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // The worker starts before ShowDialog, which blocks here until the completion handler
            // closes the progress form; only then is the form disposed.
            BackgroundWorker Bwremovecard = new BackgroundWorker();
            Bwremovecard.DoWork += new DoWorkEventHandler(Bwremovecard_DoWork);
            Bwremovecard.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Bwremovecard_RunWorkerCompleted);
            Bwremovecard.RunWorkerAsync();
            objprogress = new frmProcessing();
            objprogress.ShowDialog(this.Parent);
            objprogress.Dispose();
        }

        void Bwremovecard_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (objprogress != null)
            {
                objprogress.Close();
            }
            // Set by DoWork on the worker thread and read here only after the worker has finished.
            if (isCardRemoved)
            {
                // Blocks the UI thread for three seconds before the success message appears.
                System.Threading.Thread.Sleep(3000);
                System.Windows.Forms.MessageBox.Show("Card removed successfully.", configurationData.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                // Static, so it is seen by all instances; it is only set here, never reset.
                ucrSavedCard.isCardRemovedFromSavedCards = true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Unable to remove card.", configurationData.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }
        void Bwremovecard_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sends the account from configuration and the stored payment account ID; the returned
            // bool decides which message the completion handler shows.
            isCardRemoved = SphereAPIWrapper.RemovSavedCreditCard(configurationData.SphereAccount, "",  BillingID );
        }
    }
}
