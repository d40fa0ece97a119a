/*
 * Takes one payment for a patient and lists the patient's gateway transactions beside it. The
 * constructor fills the provider, payment-type and practice lists from ETLManagement, builds the
 * owner-drawn mode list, then loads saved cards and transactions through TrusteeProxy. Mode and
 * BillingID hold the chosen mode and saved card between clicks. Pay checks the inputs with
 * isValidated, takes IDs from the "ID:Name" combo texts and hands everything to
 * frmPaymentComplete. Refund passes the amount still refundable to frmRefund. Both dialogs reload
 * the lists when they close.
 */
using CommonClasses;
using DraraRio.UserControls;
using ETLManager;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TrusteeAPI;

namespace DraraRio
{
    /// <summary>
    /// Takes one payment from a patient: amount, provider, payment type, practice (in
    /// multi-practice mode), walkout and save-card choices, and the mode with its details (card,
    /// swipe, one of the patient's saved cards, bank account, or mobile request). Pay hands them to
    /// frmPaymentComplete. The patient's transactions are listed beside, and Refund opens frmRefund
    /// for the selected one.
    /// </summary>
    public class frmMakePayment : Form
    {
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelTop;

        private PictureBox PicLogo;

        private PictureBox picClose;

        private Label lblTitle;

        private Panel panelCentral;

        private Label lblAmount;

        private TextBox txtAmount;

        private Label lblProvider;

        private ComboBox cboProvider;

        private Label lblPaymentType;

        private ComboBox cboPaymentType;

        private Label lblPractice;

        private ComboBox cboPractice;

        private CheckBox chkWalkout;

        private CheckBox chkSaveCard;

        private Label lblMode;

        private ComboBox cboMode;

        private Panel pnlCard;

        private Label lblCardNumber;

        private TextBox txtCardNumber;

        private Label lblExpiry;

        private TextBox txtExpiry;

        private Panel pnlSwipe;

        private Label lblSwipeData;

        private TextBox txtSwipeData;

        private FlowLayoutPanel flpSavedCards;

        private Panel pnlACH;

        private Label lblAccountNumber;

        private TextBox txtAccountNumber;

        private Label lblRoutingNumber;

        private TextBox txtRoutingNumber;

        private Button btnPay;

        private Button btnCancel;

        private Label lblTransactions;

        private DataGridView grdTransactions;

        private Button btnRefund;

        private ErrorProvider errorProvider1;

        /// <summary>
        /// Replaced by the constructor's argument before any other use.
        /// </summary>
        private PatientModel P = new PatientModel();

        private ETLManagement objETL = new ETLManagement();

        /// <summary>
        /// Holds the icon and text for each mode entry; cboMode_DrawItem reads it by index, so its
        /// order must match objModes.
        /// </summary>
        private ComboCollection<ComboBoxItem> objModeItems = new ComboCollection<ComboBoxItem>();

        /// <summary>
        /// Index-aligned with the five entries added in the constructor;
        /// cboMode_SelectedIndexChanged maps SelectedIndex through this array, so a new mode entry
        /// needs a matching element at the same position.
        /// </summary>
        private static readonly configurationData.PaymentType[] objModes = { configurationData.PaymentType.CreditCardLocal, configurationData.PaymentType.CreditCardSwipe, configurationData.PaymentType.SavedCard, configurationData.PaymentType.ACH, configurationData.PaymentType.Mobile };

        private configurationData.PaymentType Mode = configurationData.PaymentType.CreditCardLocal;

        /// <summary>
        /// Empty means no saved card is chosen. LoadSavedCards resets it, and isValidated rejects
        /// saved-card mode while it is empty.
        /// </summary>
        private string BillingID = "";

        /// <summary>
        /// Replaced on every Pay click; it keeps the last payment dialog after that dialog closes.
        /// </summary>
        public frmPaymentComplete objPaymentComplete;

        public frmMakePayment(PatientModel _P)
        {
            InitializeComponent();
            P = _P;
            // Trim drops the space left by a missing name part, e.g. "Ann" and "" give "Make
            // Payment : Ann (ID 7)".
            lblTitle.Text = "Make Payment : " + (P.FirstName + " " + P.LastName).Trim() + " (ID " + P.PatID + ")";
            foreach (ProviderModel objProvider in objETL.GetProviderData())
            {
                // Items are stored as "ID:Name"; btnPay_Click keeps the text before the first
                // colon as the ID.
                cboProvider.Items.Add(objProvider.ProviderID + ":" + objProvider.ProviderName);
                // Case-insensitive, trimmed match, with a null patient provider treated as empty.
                // If several rows match, the last one stays selected. If none match, the index
                // stays -1 and isValidated asks for a choice.
                if (objProvider.ProviderID.ToLower().Trim() == (P.ProviderID ?? "").ToLower().Trim())
                {
                    cboProvider.SelectedIndex = cboProvider.Items.Count - 1;
                }
            }
            foreach (PaymentTypeModel objPaymentType in objETL.GetPaymentTypesData())
            {
                cboPaymentType.Items.Add(objPaymentType.PaymentTypeID + ":" + objPaymentType.PaymentTypeDescription);
            }
            if (cboPaymentType.Items.Count > 0)
            {
                cboPaymentType.SelectedIndex = 0;
            }
            // The practice is chosen only in multi-practice mode; it starts on the patient's own.
            lblPractice.Visible = cboPractice.Visible = configurationData.isMultiPracticeMode;
            // Filled even when the combo is hidden; outside multi-practice mode btnPay_Click
            // ignores it and uses the patient's PracticeID.
            foreach (PracticeModel objPractice in objETL.GetAllPractices(false))
            {
                cboPractice.Items.Add(objPractice.PracticeID + ":" + objPractice.PracticeName);
                if (objPractice.PracticeID.ToLower().Trim() == (P.PracticeID ?? "").ToLower().Trim())
                {
                    cboPractice.SelectedIndex = cboPractice.Items.Count - 1;
                }
            }
            // Ties the collection to cboMode's item list and gives it cboMode_UpdateItems, which
            // repaints the combo.
            objModeItems.ItemsBase = cboMode.Items;
            objModeItems.UpdateItems = cboMode_UpdateItems;
            objModeItems.Add(new ComboBoxItem("Credit Card", DraraRio.Properties.Resources.smallcreditcard));
            objModeItems.Add(new ComboBoxItem("Card Swipe", DraraRio.Properties.Resources.smallcreditcard));
            objModeItems.Add(new ComboBoxItem("Saved Card", DraraRio.Properties.Resources.DeafaultCard));
            objModeItems.Add(new ComboBoxItem("Bank Account (ACH)", DraraRio.Properties.Resources.Report));
            objModeItems.Add(new ComboBoxItem("Mobile App", DraraRio.Properties.Resources.S_medallion_white));
            // Fires cboMode_SelectedIndexChanged, which is wired in InitializeComponent, so
            // pnlCard starts visible; this must follow the five Adds.
            cboMode.SelectedIndex = 0;
            LoadSavedCards();
            LoadTransactions();
        }

        /// <summary>
        /// One ucrSavedCard for each card stored at the gateway for this patient; clicking a card
        /// selects it for a saved-card payment.
        /// </summary>
        private void LoadSavedCards()
        {
            // Clearing here means every reload, including the one after Pay, drops the previous
            // card selection.
            BillingID = "";
            flpSavedCards.Controls.Clear();
            try
            {
                DataSet dsCards = TrusteeProxy.generateSavedCreditCards(configurationData.SphereAccount, "", P.PatID, P.GuarID, P.PracticeID);
                // Any failure, including a missing table or column, is logged, and the panel keeps
                // whatever cards were added before it.
                foreach (DataRow dr in dsCards.Tables[0].Rows)
                {
                    string cc = dr["cc"].ToString();
                    // Pads to four digits so month and year split cleanly: "526" becomes "0526",
                    // giving month "05" and year "26".
                    string exp = dr["exp"].ToString().PadLeft(4, '0');
                    SavedCardModel objCard = new SavedCardModel
                    {
                        PaymentAccountID = dr["billingid"].ToString(),
                        TruncatedCardNumber = cc.Length > 4 ? cc.Substring(cc.Length - 4) : cc,
                        ExpirationMonth = exp.Substring(0, 2),
                        ExpirationYear = exp.Substring(2),
                        BillingName = dr["name"].ToString(),
                        CardType = dr["media_name"].ToString()
                    };
                    ucrSavedCard objSavedCard = new ucrSavedCard(objCard);
                    objSavedCard.Click += SavedCard_Click;
                    // Clicks on child controls are not raised on the parent, so each child also
                    // gets the handler.
                    foreach (Control item in objSavedCard.Controls)
                    {
                        item.Click += SavedCard_Click;
                    }
                    flpSavedCards.Controls.Add(objSavedCard);
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "frmMakePayment:LoadSavedCards", ex.Message);
            }
        }

        private void LoadTransactions()
        {
            try
            {
                // The window runs from one year before now to one day after, both passed as
                // current-culture date strings.
                DataSet dsTransactions = TrusteeProxy.generateTransactionReport(configurationData.SphereAccount, DateTime.Now.AddYears(-1).ToString(), DateTime.Now.AddDays(1).ToString(), P);
                // Projects only these columns; btnRefund_Click reads TransactionID,
                // TransactionAmount, RefundAmount and ProviderID by name from the bound rows.
                grdTransactions.DataSource = dsTransactions.Tables[0].DefaultView.ToTable(false, "TransactionID", "TimeStamp", "TransactionType", "TransactionStatus", "TransactionAmount", "RefundAmount", "ProviderID");
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "frmMakePayment:LoadTransactions", ex.Message);
            }
        }

        /// <summary>
        /// Runs after the card's own handlers: a click that removed the card reloads the list,
        /// any other click selects the card.
        /// </summary>
        private void SavedCard_Click(object sender, EventArgs e)
        {
            // The flag is static and shared by all cards. It is reset before the reload so the
            // next click selects normally.
            if (ucrSavedCard.isCardRemovedFromSavedCards)
            {
                ucrSavedCard.isCardRemovedFromSavedCards = false;
                LoadSavedCards();
                return;
            }
            // The sender is either the card itself or one of its child controls, whose parent is
            // the card.
            ucrSavedCard objSelected = sender as ucrSavedCard ?? ((Control)sender).Parent as ucrSavedCard;
            BillingID = objSelected.savedcardmodel.PaymentAccountID;
            foreach (Control item in flpSavedCards.Controls)
            {
                // Highlights only the chosen card and resets the rest to white.
                item.BackColor = item == objSelected ? Color.LightSkyBlue : Color.White;
            }
        }

        private void cboMode_UpdateItems(object sender, EventArgs e)
        {
            cboMode.Invalidate();
        }

        private void cboMode_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to paint.
            if (e.Index < 0)
            {
                return;
            }
            e.DrawBackground();
            ComboBoxItem item = objModeItems[e.Index];
            // A 16×16 icon inset 2 px, with the text starting at 22 px to clear it; ItemHeight 20
            // leaves room for both.
            e.Graphics.DrawImage(item.Image, e.Bounds.Left + 2, e.Bounds.Top + 2, 16, 16);
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, new Point(e.Bounds.Left + 22, e.Bounds.Top + 2), e.ForeColor);
            e.DrawFocusRectangle();
        }

        private void cboMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All four detail panels sit at the same spot, so at most one is shown. Mobile shows
            // none, because it needs no card or bank details.
            Mode = objModes[cboMode.SelectedIndex];
            pnlCard.Visible = Mode == configurationData.PaymentType.CreditCardLocal;
            pnlSwipe.Visible = Mode == configurationData.PaymentType.CreditCardSwipe;
            flpSavedCards.Visible = Mode == configurationData.PaymentType.SavedCard;
            pnlACH.Visible = Mode == configurationData.PaymentType.ACH;
        }

        private bool isValidated(out double Amount)
        {
            bool result = true;
            // Every check runs, so all the errors appear at once instead of only the first.
            errorProvider1.Clear();
            // Parsed with the current culture. Text that does not parse, zero and negative amounts
            // are rejected, and a failed parse leaves Amount at 0.
            if (!double.TryParse(txtAmount.Text, out Amount) || Amount <= 0)
            {
                errorProvider1.SetError(txtAmount, "Enter amount");
                result = false;
            }
            if (cboProvider.SelectedItem == null)
            {
                errorProvider1.SetError(cboProvider, "Select provider");
                result = false;
            }
            if (cboPaymentType.SelectedItem == null)
            {
                errorProvider1.SetError(cboPaymentType, "Select payment type");
                result = false;
            }
            if (configurationData.isMultiPracticeMode && cboPractice.SelectedItem == null)
            {
                errorProvider1.SetError(cboPractice, "Select practice");
                result = false;
            }
            // One error covers both card fields and is shown beside the expiry box.
            if (Mode == configurationData.PaymentType.CreditCardLocal && (txtCardNumber.Text.Trim().Length == 0 || txtExpiry.Text.Trim().Length == 0))
            {
                errorProvider1.SetError(txtExpiry, "Enter card number and expiry");
                result = false;
            }
            if (Mode == configurationData.PaymentType.CreditCardSwipe && txtSwipeData.Text.Length == 0)
            {
                errorProvider1.SetError(txtSwipeData, "Swipe the card");
                result = false;
            }
            // The error goes on cboMode, because the card list has no single input to mark.
            if (Mode == configurationData.PaymentType.SavedCard && BillingID.Length == 0)
            {
                errorProvider1.SetError(cboMode, "Select a saved card");
                result = false;
            }
            if (Mode == configurationData.PaymentType.ACH && (txtAccountNumber.Text.Trim().Length == 0 || txtRoutingNumber.Text.Trim().Length == 0))
            {
                errorProvider1.SetError(txtRoutingNumber, "Enter account and routing number");
                result = false;
            }
            return result;
        }

        private void btnPay_Click(object sender, EventArgs e)
        {
            double Amount;
            if (!isValidated(out Amount))
            {
                return;
            }
            // Safe after isValidated, which guarantees a selection; the ID is the text before the
            // first colon.
            string ProvID = cboProvider.SelectedItem.ToString().Split(':')[0];
            // Element 0 is the type ID; element 1 is the description up to any further colon.
            string[] PaymentType = cboPaymentType.SelectedItem.ToString().Split(':');
            string PracticeID = configurationData.isMultiPracticeMode ? cboPractice.SelectedItem.ToString().Split(':')[0] : P.PracticeID;
            // Swipe mode passes the raw, untrimmed swipe text in place of a card number. The
            // expiry, billing ID and bank fields are passed for every mode, so text left in hidden
            // panels goes along too.
            string CCNumber = Mode == configurationData.PaymentType.CreditCardSwipe ? txtSwipeData.Text : txtCardNumber.Text.Trim();
            objPaymentComplete = new frmPaymentComplete(Amount, Mode, P, CCNumber, txtExpiry.Text.Trim(), ProvID, PracticeID, PaymentType[0], PaymentType[1], chkWalkout.Checked, BillingID, txtAccountNumber.Text.Trim(), txtRoutingNumber.Text.Trim(), chkSaveCard.Checked);
            // A mobile request cancelled in its note dialog closes the form before it is shown.
            if (!objPaymentComplete.IsDisposed)
            {
                objPaymentComplete.ShowDialog(this);
            }
            // Runs whether or not the payment went through, so new cards and transactions appear
            // and the card selection is cleared.
            LoadSavedCards();
            LoadTransactions();
        }

        private void btnRefund_Click(object sender, EventArgs e)
        {
            // Nothing happens when no row is selected.
            if (grdTransactions.CurrentRow == null)
            {
                return;
            }
            DataRowView row = (DataRowView)grdTransactions.CurrentRow.DataBoundItem;
            double TransactionAmount, RefundedAmount;
            // Parsed with invariant culture and thousands separators; a failed parse leaves 0. For
            // example, "1,250.00" charged and "200" refunded passes 1050 as refundable and 1250 as
            // the original amount.
            double.TryParse(row["TransactionAmount"].ToString(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out TransactionAmount);
            double.TryParse(row["RefundAmount"].ToString(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out RefundedAmount);
            frmRefund objRefund = new frmRefund(P, row["ProviderID"].ToString(), row["TransactionID"].ToString(), TransactionAmount - RefundedAmount, TransactionAmount);
            objRefund.ShowDialog(this);
            // Reloaded so the grid shows the new refund amount.
            LoadTransactions();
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

        /// <summary>
        /// Styles one caption label of the central panels.
        /// </summary>
        private static void SetLabel(Label lbl, string name, string text, int x, int y)
        {
            lbl.AutoSize = true;
            lbl.BackColor = Color.Transparent;
            lbl.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lbl.ForeColor = Color.Black;
            lbl.Location = new Point(x, y);
            lbl.Name = name;
            lbl.Text = text;
        }

        /// <summary>
        /// Styles one input box or list of the central panels.
        /// </summary>
        private static void SetInput(Control ctl, string name, int x, int y, int width, int tabIndex)
        {
            ctl.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            ctl.ForeColor = Color.Black;
            ctl.Location = new Point(x, y);
            ctl.Name = name;
            ctl.Size = new Size(width, 23);
            ctl.TabIndex = tabIndex;
        }

        /// <summary>
        /// All four detail panels share location (5,210) and size 474×240, so only
        /// cboMode_SelectedIndexChanged decides which is seen. The form has no border, so panelTop
        /// acts as the title bar, and picClose reuses btnCancel_Click. The mode combo is
        /// owner-drawn, with its draw and selection handlers wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            panelMain = new Panel();
            panelTop = new Panel();
            PicLogo = new PictureBox();
            picClose = new PictureBox();
            lblTitle = new Label();
            panelCentral = new Panel();
            lblAmount = new Label();
            txtAmount = new TextBox();
            lblProvider = new Label();
            cboProvider = new ComboBox();
            lblPaymentType = new Label();
            cboPaymentType = new ComboBox();
            lblPractice = new Label();
            cboPractice = new ComboBox();
            chkWalkout = new CheckBox();
            chkSaveCard = new CheckBox();
            lblMode = new Label();
            cboMode = new ComboBox();
            pnlCard = new Panel();
            lblCardNumber = new Label();
            txtCardNumber = new TextBox();
            lblExpiry = new Label();
            txtExpiry = new TextBox();
            pnlSwipe = new Panel();
            lblSwipeData = new Label();
            txtSwipeData = new TextBox();
            flpSavedCards = new FlowLayoutPanel();
            pnlACH = new Panel();
            lblAccountNumber = new Label();
            txtAccountNumber = new TextBox();
            lblRoutingNumber = new Label();
            txtRoutingNumber = new TextBox();
            btnPay = new Button();
            btnCancel = new Button();
            lblTransactions = new Label();
            grdTransactions = new DataGridView();
            btnRefund = new Button();
            errorProvider1 = new ErrorProvider(components);
            panelMain.SuspendLayout();
            panelTop.SuspendLayout();
            panelCentral.SuspendLayout();
            ((ISupportInitialize)PicLogo).BeginInit();
            ((ISupportInitialize)picClose).BeginInit();
            ((ISupportInitialize)grdTransactions).BeginInit();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // panelTop
            panelTop.BackColor = Color.DodgerBlue;
            panelTop.Controls.Add(PicLogo);
            panelTop.Controls.Add(picClose);
            panelTop.Controls.Add(lblTitle);
            panelTop.Dock = DockStyle.Top;
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(958, 30);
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
            picClose.Location = new Point(933, 8);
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
            lblTitle.Location = new Point(36, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Make Payment";
            // panelCentral
            panelCentral.BackColor = Color.FromArgb(230, 239, 250);
            panelCentral.Controls.AddRange(new Control[] { lblAmount, txtAmount, lblProvider, cboProvider, lblPaymentType, cboPaymentType, lblPractice, cboPractice, chkWalkout, chkSaveCard, lblMode, cboMode, pnlCard, pnlSwipe, flpSavedCards, pnlACH });
            panelCentral.Location = new Point(16, 46);
            panelCentral.Name = "panelCentral";
            panelCentral.Size = new Size(484, 456);
            SetLabel(lblAmount, "lblAmount", "Amount :", 64, 16);
            SetInput(txtAmount, "txtAmount", 130, 13, 120, 0);
            SetLabel(lblProvider, "lblProvider", "Provider :", 62, 48);
            SetInput(cboProvider, "cboProvider", 130, 45, 240, 1);
            cboProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            SetLabel(lblPaymentType, "lblPaymentType", "Payment Type :", 32, 80);
            SetInput(cboPaymentType, "cboPaymentType", 130, 77, 240, 2);
            cboPaymentType.DropDownStyle = ComboBoxStyle.DropDownList;
            SetLabel(lblPractice, "lblPractice", "Practice :", 64, 112);
            SetInput(cboPractice, "cboPractice", 130, 109, 240, 3);
            cboPractice.DropDownStyle = ComboBoxStyle.DropDownList;
            SetInput(chkWalkout, "chkWalkout", 130, 140, 130, 4);
            chkWalkout.Text = "Add to walkout";
            SetInput(chkSaveCard, "chkSaveCard", 270, 140, 130, 5);
            chkSaveCard.Text = "Save card";
            SetLabel(lblMode, "lblMode", "Pay by :", 72, 176);
            SetInput(cboMode, "cboMode", 130, 173, 240, 6);
            cboMode.DrawMode = DrawMode.OwnerDrawFixed;
            cboMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cboMode.ItemHeight = 20;
            cboMode.DrawItem += cboMode_DrawItem;
            cboMode.SelectedIndexChanged += cboMode_SelectedIndexChanged;
            // pnlCard
            pnlCard.Controls.AddRange(new Control[] { lblCardNumber, txtCardNumber, lblExpiry, txtExpiry });
            pnlCard.Location = new Point(5, 210);
            pnlCard.Name = "pnlCard";
            pnlCard.Size = new Size(474, 240);
            SetLabel(lblCardNumber, "lblCardNumber", "Card Number :", 36, 14);
            SetInput(txtCardNumber, "txtCardNumber", 125, 11, 240, 7);
            SetLabel(lblExpiry, "lblExpiry", "Expiry (MMYY) :", 27, 46);
            SetInput(txtExpiry, "txtExpiry", 125, 43, 80, 8);
            // pnlSwipe
            pnlSwipe.Controls.AddRange(new Control[] { lblSwipeData, txtSwipeData });
            pnlSwipe.Location = new Point(5, 210);
            pnlSwipe.Name = "pnlSwipe";
            pnlSwipe.Size = new Size(474, 240);
            SetLabel(lblSwipeData, "lblSwipeData", "Swipe the card :", 27, 14);
            SetInput(txtSwipeData, "txtSwipeData", 125, 11, 240, 9);
            txtSwipeData.UseSystemPasswordChar = true;
            // flpSavedCards
            flpSavedCards.AutoScroll = true;
            flpSavedCards.BackColor = Color.White;
            flpSavedCards.FlowDirection = FlowDirection.TopDown;
            flpSavedCards.Location = new Point(5, 210);
            flpSavedCards.Name = "flpSavedCards";
            flpSavedCards.Size = new Size(474, 240);
            flpSavedCards.WrapContents = false;
            // pnlACH
            pnlACH.Controls.AddRange(new Control[] { lblAccountNumber, txtAccountNumber, lblRoutingNumber, txtRoutingNumber });
            pnlACH.Location = new Point(5, 210);
            pnlACH.Name = "pnlACH";
            pnlACH.Size = new Size(474, 240);
            SetLabel(lblAccountNumber, "lblAccountNumber", "Account Number :", 20, 14);
            SetInput(txtAccountNumber, "txtAccountNumber", 125, 11, 240, 10);
            SetLabel(lblRoutingNumber, "lblRoutingNumber", "Routing Number :", 22, 46);
            SetInput(txtRoutingNumber, "txtRoutingNumber", 125, 43, 240, 11);
            // btnPay
            btnPay.BackColor = Color.FromArgb(59, 120, 251);
            btnPay.FlatStyle = FlatStyle.Flat;
            btnPay.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnPay.ForeColor = Color.White;
            btnPay.Location = new Point(304, 516);
            btnPay.Name = "btnPay";
            btnPay.Size = new Size(100, 30);
            btnPay.TabIndex = 12;
            btnPay.Text = "Pay";
            btnPay.UseVisualStyleBackColor = false;
            btnPay.Click += btnPay_Click;
            // btnCancel
            btnCancel.BackColor = Color.Gray;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.Location = new Point(420, 516);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 30);
            btnCancel.TabIndex = 13;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // lblTransactions
            SetLabel(lblTransactions, "lblTransactions", "Transactions", 516, 48);
            lblTransactions.Font = new Font("Calibri", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTransactions.ForeColor = Color.DodgerBlue;
            // grdTransactions
            grdTransactions.AllowUserToAddRows = false;
            grdTransactions.AllowUserToDeleteRows = false;
            grdTransactions.BackgroundColor = Color.White;
            grdTransactions.Font = new Font("Calibri", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            grdTransactions.Location = new Point(516, 74);
            grdTransactions.MultiSelect = false;
            grdTransactions.Name = "grdTransactions";
            grdTransactions.ReadOnly = true;
            grdTransactions.RowHeadersVisible = false;
            grdTransactions.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grdTransactions.Size = new Size(426, 428);
            grdTransactions.TabIndex = 14;
            // btnRefund
            btnRefund.BackColor = Color.FromArgb(59, 120, 251);
            btnRefund.FlatStyle = FlatStyle.Flat;
            btnRefund.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnRefund.ForeColor = Color.White;
            btnRefund.Location = new Point(842, 516);
            btnRefund.Name = "btnRefund";
            btnRefund.Size = new Size(100, 30);
            btnRefund.TabIndex = 15;
            btnRefund.Text = "Refund";
            btnRefund.UseVisualStyleBackColor = false;
            btnRefund.Click += btnRefund_Click;
            // errorProvider1
            errorProvider1.ContainerControl = this;
            // panelMain
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.AddRange(new Control[] { btnRefund, grdTransactions, lblTransactions, btnCancel, btnPay, panelCentral, panelTop });
            panelMain.Dock = DockStyle.Fill;
            panelMain.Name = "panelMain";
            // frmMakePayment
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(960, 562);
            Controls.Add(panelMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmMakePayment";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Make Payment";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelCentral.ResumeLayout(false);
            panelCentral.PerformLayout();
            ((ISupportInitialize)PicLogo).EndInit();
            ((ISupportInitialize)picClose).EndInit();
            ((ISupportInitialize)grdTransactions).EndInit();
            ((ISupportInitialize)errorProvider1).EndInit();
            panelMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
