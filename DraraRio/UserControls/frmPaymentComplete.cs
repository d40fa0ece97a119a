/*
 * Shows the outcome of one payment in a borderless, topmost dialog and, for every mode except
 * Mobile, runs the charge itself. The constructor stores the payment inputs, builds the account
 * reference string and starts a BackgroundWorker: BWProcessing_DoWork charges the card, saved card
 * or bank account, writes the payment back through ETLManagement and hands the transaction ID to
 * BWProcessing_RunWorkerCompleted, which resizes the form and switches labels and image to success
 * or failure. Mobile mode instead asks for a note, checks on a worker whether the patient already
 * has an app account, then posts the payment or opens an invite form, and closes itself. The
 * result flags and FailedReason are written on the worker thread and read only after it completes.
 */
using CommonClasses;
using ETLManager;
using DraraRio.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DraraRio.UserControls
{
    public partial class frmPaymentComplete : Form
    {
        /// <summary>
        /// Written by BwMobilizer_DoWork on the worker thread and read in
        /// BwMobilizer_RunWorkerCompleted. True means the payment is posted to the app; false leads
        /// to the invite path.
        /// </summary>
        private bool CheckifMobilizerAccount;
        /// <summary>
        /// Starts true so picResult_Paint does not count frames while a worker is running. Both
        /// completion handlers clear it.
        /// </summary>
        private bool isProcessing = true;
        /// <summary>
        /// Frame count of the final result image, set at the end of BWProcessing_RunWorkerCompleted
        /// and compared against currentFrame in picResult_Paint.
        /// </summary>
        private int numberOfFrames;
        private int currentFrame;
        private bool isSaveCard;
        /// <summary>
        /// Public and set only when a card save is attempted after a successful swipe or
        /// local-entry charge. It stays false for SavedCard and ACH.
        /// </summary>
        public  bool isCardSaved;
        private QuametecAPIHandler objQuametecAPI = new QuametecAPIHandler();
        /// <summary>
        /// Replaced through the out parameter of CheckIfMobilizerAccount and later handed to
        /// frmInviteToMobilizer.
        /// </summary>
        private MobilizerAPIResponseItem mobPat = new MobilizerAPIResponseItem();
        private double Amount;
        private configurationData.PaymentType Mode;
        private PatientModel P;
        private string CCNumber;
        private string Expiray;
        private string ProvID;
        private string PracticeID;
        private string PaymentTypeID;
        private string PatmentTypeDescription;
        /// <summary>
        /// Filled by SetReferenceNumbers as pipe-joined guarantor, patient, practice and customer
        /// IDs.
        /// </summary>
        private string PaymentAccountReferenceNumber = "";
        /// <summary>
        /// Set only after a successful charge. btnViewReceipt_Click puts it on the receipt.
        /// </summary>
        private string PaymentTransactionID = "";
        private string BillingID = "";
        private string AccountNumber = "";
        private string RoutingNumber = "";
        /// <summary>
        /// Masked card text for the receipt. Each payment case in DoWork sets it, whether the
        /// charge succeeds or fails.
        /// </summary>
        private string ReceiptCCNumber = "";
        private ETLManagement objETL = new ETLManagement();
        /// <summary>
        /// Public and false until a processor call reports success; the constructor also resets it.
        /// </summary>
        public bool isPaymentSuccessfull;
        private bool isWalkout;
        private bool isWritebackSuccessfull;
        private string PaymentNote = "";
        /// <summary>
        /// Holds the processor's failure text or an exception message. It is shown in
        /// lblFailedReason only when the payment fails.
        /// </summary>
        private string FailedReason = "";

        /// <summary>
        /// The work starts inside the constructor, so the charge, or the Mobile note dialog, begins
        /// before the form is shown.
        /// </summary>
        public frmPaymentComplete(double _Amount, configurationData.PaymentType _Mode, PatientModel _P, string _CCNumber, string _Expiray, string _ProvID, string _PracticeID, string _PaymentTypeID, string _PaymentTypeDescription, bool _isWalkout, string _BillingID, string _AccountNumber, string _RoutingNumber, bool _isSaveCard = false)
        {
            InitializeComponent();
            this.Amount = _Amount;
            this.Mode = _Mode;
            this.P = _P;
            this.isSaveCard = _isSaveCard;
            this.CCNumber = _CCNumber;
            this.Expiray = _Expiray;
            this.ProvID = _ProvID;
            this.PracticeID = _PracticeID;
            this.PaymentTypeID = _PaymentTypeID;
            this.PatmentTypeDescription = _PaymentTypeDescription;
            this.isWalkout = _isWalkout;
            this.BillingID = _BillingID;
            this.AccountNumber = _AccountNumber;
            this.RoutingNumber = _RoutingNumber;

            // Reads P, so it must come after P is assigned above.
            SetReferenceNumbers();
            isPaymentSuccessfull = false;
            isWritebackSuccessfull = false;
            // Formats with the current culture's currency format, e.g. 25.5 becomes "$25.50" under
            // en-US. The receipt later reuses this label text.
            lblAmount.Text = Amount.ToString("C");
            lblPaymentStatus.Text = "Processing Payment...";
            // Kept hidden until the worker completes, so View Receipt cannot be pressed before a
            // transaction ID exists.
            panelReceipt.Visible = false;
            picResult.Paint += new PaintEventHandler(this.picResult_Paint);
            // Created for every mode but wired and started only for the non-Mobile branch.
            System.ComponentModel.BackgroundWorker bwPayment = new System.ComponentModel.BackgroundWorker();

            if (_Mode == configurationData.PaymentType.Mobile)
            {
                ProcessMobilizerPayment();
            }
            else
            {
                bwPayment.DoWork += new System.ComponentModel.DoWorkEventHandler(BWProcessing_DoWork);
                bwPayment.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BWProcessing_RunWorkerCompleted);
                bwPayment.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Example: GuarID "G1", PatID "P7", practice ID "3" and CustID "C9" give "G1|P7|3|C9".
        /// </summary>
        private void SetReferenceNumbers()
        {
            var practiceID = CommonClasses.configurationData.GetPracticeIDForPatient(P.PracticeID);
            this.PaymentAccountReferenceNumber = P.GuarID + "|" + P.PatID + "|" + practiceID + "|" + CommonClasses.configurationData.CustID;
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. Because DoWork catches every exception, this
        /// handler always runs with the flags in whatever state the worker left them.
        /// </summary>
        private void BWProcessing_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            isProcessing = false;
            panelReceipt.Visible = true;
            // Height 450 reveals the receipt panel at y 246 and the rater at y 410, which lie
            // below the designer's 250-pixel client area.
            this.Height = 450;
            this.CenterToParent();
            // The worker hands the transaction ID back, so the label is written on this thread.
            lblTransID.Text = (string)e.Result;
            if (isPaymentSuccessfull)
            {
                picResult.Image = Properties.Resources.PaymentSuccessfull;
                lblPaymentStatus.Text = "Your payment is complete.";
                lblFailedReason.Text = "";
                labelPMSWriteback.Visible = true;

                // The charge succeeded in both branches. If the writeback failed, the receipt
                // button is hidden and the user is warned to check the entry in the system named
                // by PMSName.
                if (isWritebackSuccessfull)
                {
                    lblTransIDHead.Visible = true;
                    btnViewReceipt.Visible = true;
                    labelPMSWriteback.Text = "Transaction recorded in " + CommonClasses.configurationData.PMSName;
                }
                else
                {
                    labelPMSWriteback.ForeColor = System.Drawing.Color.Red;
                    lblTransIDHead.Visible = false;
                    btnViewReceipt.Visible = false;
                    labelPMSWriteback.Text = "Unable to add transaction in " + CommonClasses.configurationData.PMSName;
                    MessageBox.Show("Unable to add payment in " + CommonClasses.configurationData.PMSName + ".\r\nAre you sure you have validated payment entry in " + CommonClasses.configurationData.PMSName + "?");
                }
            }
            else
            {
                // Shrinks back to 250, which again hides the receipt panel and the rater below it.
                this.Height = 250;
                this.CenterToParent();
                lblTransIDHead.Visible = false;
                btnViewReceipt.Visible = false;
                picResult.Image = Properties.Resources.PaymentFailed;
                lblPaymentStatus.Text = "Payment failed.";
                lblFailedReason.Text = FailedReason;
            }
            // Counts frames along the image's first frame dimension; a still image gives 1, so
            // picResult_Paint disables the box on its first counted paint.
            FrameDimension frameDimensions = new FrameDimension(picResult.Image.FrameDimensionsList[0]);
            numberOfFrames = picResult.Image.GetFrameCount(frameDimensions);
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls; it reports only through fields and
        /// e.Result. An exception after a successful charge, e.g. from the writeback, leaves
        /// isPaymentSuccessfull true and isWritebackSuccessfull false.
        /// </summary>
        private void BWProcessing_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Uses the patient's selected practice by default. In multi-practice mode the
                // PracticeID passed to the constructor wins.
                var defaultPracticeID = configurationData.GetSelectedPractice(P.PracticeID).PracticeID;
                if (configurationData.isMultiPracticeMode)
                    defaultPracticeID = this.PracticeID;

                // The "|Sale|" note is only a starting value; every successful case below
                // overwrites PaymentNote before the writeback.
                WritebackModel wb = new WritebackModel()
                {
                    PatID = P.PatID,
                    GuarID = P.GuarID,
                    ProviderID = ProvID,
                    PaymentTypeID = PaymentTypeID,
                    PaymentTypeDescription = PatmentTypeDescription,
                    Amount = Amount,
                    PaymentDate = DateTime.Now,
                    PaymentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|Sale|" + Amount.ToString() + "|" + P.PatID + "|" + ProvID + "|TID:",
                    PracticeID = defaultPracticeID,
                    UserID = configurationData.PMSUserID,
                    AddtoWalkout = isWalkout,
                };

                string transactionID;
                string failReason;
                // A Mode outside these four cases leaves both flags false and e.Result unset.
                // Mobile never gets here because it uses the other worker.
                switch (Mode)
                {
                    case configurationData.PaymentType.CreditCardSwipe:

                        // The last out parameter writes back into CCNumber, so the save call below
                        // receives whatever card value this call returned.
                        isPaymentSuccessfull = SphereAPIWrapper.ProcessCardSwipe(configurationData.SphereAccount, "", "", P, Amount, CCNumber, configurationData.CustID, ProvID, out transactionID, out failReason, out CCNumber);
                        if (isPaymentSuccessfull)
                        {
                            PaymentTransactionID = transactionID;
                            //Call Writeback
                            wb.PaymentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|CCSWIPE|" + Amount.ToString() + "|" + P.PatID + "|" + ProvID + "|" + "TID:" + PaymentTransactionID;
                            // Adds "|UID:" and the user ID only when a PMS user ID is configured.
                            if (wb.UserID.Length > 0)
                                wb.PaymentNote = wb.PaymentNote + "|" + "UID:" + wb.UserID;
                            // The writeback runs only after a successful charge, so a declined
                            // card never creates a payment record.
                            isWritebackSuccessfull = this.objETL.PerformPaymentWriteback(wb);

                            //Save Card
                            if (isSaveCard)
                            {
                                // The card is saved after the writeback. Its outcome goes only to
                                // isCardSaved and never changes the payment result.
                                string saveTransactionID, saveResponse;
                                isCardSaved = SphereAPIWrapper.SaveCreditCardWithSwipe(configurationData.SphereAccount, "", "", P, CCNumber, configurationData.CustID, P.FirstName + " " + P.LastName, P.Zip, out saveTransactionID, out saveResponse);
                            }
                        }
                        else
                        {
                            FailedReason = failReason;
                        }
                        this.ReceiptCCNumber = "xxxx-xxxx-xxxx-xxxx";
                        // This also runs when the charge fails.
                        e.Result = transactionID;
                        break;

                    case configurationData.PaymentType.CreditCardLocal:
                        isPaymentSuccessfull = SphereAPIWrapper.ProcessCardLocal(configurationData.SphereAccount, "", "", P, Amount, CCNumber, Expiray, configurationData.CustID, ProvID, out transactionID, out failReason);
                        if (isPaymentSuccessfull)
                        {
                            PaymentTransactionID = transactionID;

                            //Call Writeback
                            wb.PaymentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|CCENT|" + Amount.ToString() + "|" + P.PatID + "|" + ProvID + "|" + PaymentTransactionID;
                            if (wb.UserID.Length > 0)
                                wb.PaymentNote = wb.PaymentNote + "|" + wb.UserID;
                            isWritebackSuccessfull = this.objETL.PerformPaymentWriteback(wb);

                            //Save Card
                            if (isSaveCard)
                            {
                                string saveTransactionID, saveResponse;
                                isCardSaved = SphereAPIWrapper.SaveCreditCard(configurationData.SphereAccount, "", "", P, CCNumber, Expiray, configurationData.CustID, P.FirstName + " " + P.LastName, P.Zip, "", "", "", out saveTransactionID, out saveResponse);
                            }
                        }
                        else
                        {
                            FailedReason = failReason;
                            // Of the four modes, only a declined local entry is logged here.
                            CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Error:" + failReason);
                        }
                        // Keeps the last four characters, e.g. "4111111111111111" becomes
                        // "xxxx-xxxx-xxxx-1111". This runs on failure too. A number shorter than
                        // four characters throws, so e.Result stays unset and the catch records
                        // the message.
                        this.ReceiptCCNumber = "xxxx-xxxx-xxxx-" + CCNumber.Substring(CCNumber.Length - 4);
                        e.Result = transactionID;
                        break;

                    case configurationData.PaymentType.SavedCard:
                        // Charges the stored card by BillingID instead of a card number, and no
                        // save step follows.
                        isPaymentSuccessfull = SphereAPIWrapper.ProcessUsingSavedCard(configurationData.SphereAccount, "", P, Amount, BillingID, configurationData.CustID, ProvID, out transactionID, out failReason);
                        if (isPaymentSuccessfull)
                        {
                            PaymentTransactionID = transactionID;

                            //Call Writeback
                            wb.PaymentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|CCSAV|" + Amount.ToString() + "|" + P.PatID + "|" + ProvID + "|" + PaymentTransactionID;
                            if (wb.UserID.Length > 0)
                                wb.PaymentNote = wb.PaymentNote + "|" + wb.UserID;
                            isWritebackSuccessfull = this.objETL.PerformPaymentWriteback(wb);
                        }
                        else
                        {
                            FailedReason = failReason;
                        }
                        this.ReceiptCCNumber = "xxxx-xxxx-xxxx-xxxx";
                        e.Result = transactionID;
                        break;

                    case configurationData.PaymentType.ACH:
                        // Draws on the bank account and routing numbers. The receipt shows "-" for
                        // the card field.
                        isPaymentSuccessfull = SphereAPIWrapper.ProcessUsingACH(configurationData.SphereAccount, "", "", P, Amount, AccountNumber, RoutingNumber, configurationData.CustID, ProvID, out transactionID, out failReason);
                        if (isPaymentSuccessfull)
                        {
                            PaymentTransactionID = transactionID;

                            //Call Writeback
                            wb.PaymentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|ACH|" + Amount.ToString() + "|" + P.PatID + "|" + ProvID + "|" + PaymentTransactionID;
                            if (wb.UserID.Length > 0)
                                wb.PaymentNote = wb.PaymentNote + "|" + wb.UserID;
                            isWritebackSuccessfull = this.objETL.PerformPaymentWriteback(wb);
                        }
                        else
                        {
                            FailedReason = failReason;
                        }
                        this.ReceiptCCNumber = "-";
                        e.Result = transactionID;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Turns any failure into the text shown by the completion handler. e.Result stays
                // unset, so the transaction ID label ends up blank.
                FailedReason = ex.Message;
                CommonClasses.FileLogger.AppendLog("Error", System.Reflection.MethodBase.GetCurrentMethod().Name, " Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Called from the constructor. The note dialog is modal and owned by this form. An empty
        /// note, or any exception, shows an error and closes this form without starting the worker.
        /// </summary>
        private void ProcessMobilizerPayment()
        {
            try
            {
                PaymentNote = "";
                CheckifMobilizerAccount = false;

                frmMobilePayNote frmNote = new frmMobilePayNote();
                frmNote.ShowDialog(this);
                if (frmNote.PaymentNote.Length > 0)
                {
                    PaymentNote = frmNote.PaymentNote;
                    System.ComponentModel.BackgroundWorker bwMobilizer = new System.ComponentModel.BackgroundWorker();
                    bwMobilizer.DoWork += new System.ComponentModel.DoWorkEventHandler(BwMobilizer_DoWork);
                    bwMobilizer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BwMobilizer_RunWorkerCompleted);
                    bwMobilizer.RunWorkerAsync();
                }
                else
                {
                    MessageBox.Show("Please enter a payment note.", CommonClasses.configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                }
                // Runs on both branches once the modal dialog has returned.
                frmNote.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonClasses.configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Every path ends with Close, so the Mobile flow never shows the receipt or the rating
        /// controls.
        /// </summary>
        private void BwMobilizer_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            isProcessing = false;
            if (CheckifMobilizerAccount)
            {
                // Falls back to the raw ID when no provider matches. The comparison trims and
                // lowercases both sides, so " D1 " matches "d1".
                string ProvName = ProvID;
                List<ProviderModel> ProvList = objETL.GetProviderData();
                foreach (ProviderModel prov in ProvList)
                {
                    if (prov.ProviderID.ToLower().Trim() == (ProvID.ToLower().Trim()))
                    {
                        ProvName = prov.ProviderName;
                        break;
                    }
                }
                // The post runs on the UI thread after the account check. Only a true return shows
                // the payment-sent dialog.
                if (objQuametecAPI.PostPaymentToMobilizer(Amount, P.PatID, P.GuarID, ProvID, PracticeID, PaymentNote, P.FirstName, P.LastName, CommonClasses.configurationData.GetSelectedPractice(P.PracticeID).PracticeName, ProvName))
                {
                    frmMobilePaymentSent frmS = new frmMobilePaymentSent(Amount.ToString("C"));
                    frmS.ShowDialog(this);
                    frmS.Dispose();
                }
                else
                {
                    MessageBox.Show("Unable to process payment on mobile app.", CommonClasses.configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // A MinValue birthdate or a year before 1900 counts as missing, and no invite form
                // is opened.
                if (P.BirthDate == DateTime.MinValue || P.BirthDate.Year < 1900)
                {
                    string _Message = "We are unable to calculate the patient's age because the birthdate is missing in the " + configurationData.PMSName + ". " +
                                      "For HIPAA compliance and security reasons, Patient pay is not available to minors." +
                                      " In order to be able to invite this patient, please update the patient's birthdate in the " + configurationData.PMSName + ".";
                    MessageBox.Show(_Message, CommonClasses.configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    frmInviteToMobilizer frmM = new frmInviteToMobilizer(P, mobPat);
                    frmM.ShowDialog(this);
                    frmM.Dispose();
                }
            }
            this.Close();
        }

        private void BwMobilizer_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The only work done off the UI thread in Mobile mode. It writes both
            // CheckifMobilizerAccount and mobPat before RunWorkerCompleted reads them.
            CheckifMobilizerAccount = objQuametecAPI.CheckIfMobilizerAccount(P.PatID, configurationData.CustID, out mobPat);
        }

        /// <summary>
        /// Counts paints once processing ends. Disabling the PictureBox stops its animated image,
        /// so the animation halts when the count reaches the last frame. With 3 frames, the box is
        /// disabled on the paint where currentFrame is 2.
        /// </summary>
        private void picResult_Paint(object sender, PaintEventArgs e)
        {
            if (!isProcessing)
            {
                if (currentFrame == numberOfFrames - 1)
                {
                    this.picResult.Enabled = false;
                }
                currentFrame++;
            }
        }

        private void picClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The receipt date is the time of the click, not of the charge. Both totals come from the
        /// formatted amount label.
        /// </summary>
        private void btnViewReceipt_Click(object sender, EventArgs e)
        {
            TransactionDetailsModel trans = new TransactionDetailsModel();
            trans.PatDetails = this.P;
            trans.PractDetails = configurationData.GetSelectedPractice(P.PracticeID);
            trans.TransactionID = this.PaymentTransactionID;
            trans.TransactionDate = DateTime.Now;
            trans.TransactionTotal = this.lblAmount.Text;
            trans.TransactionType = this.Mode.ToString();
            trans.ApprovedTotal = this.lblAmount.Text;
            trans.CCNumber = this.ReceiptCCNumber;
            frmReceipt frmRe = new frmReceipt(trans);
            frmRe.ShowDialog(this);
            frmRe.Dispose();
        }

        private void frmPaymentComplete_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens feedback with the rater's current rating, which starts at 0 from the designer.
        /// </summary>
        private void rater1_Click(object sender, EventArgs e)
        {
            frmFeedbackForm _frmFeedBack = new frmFeedbackForm(rater1.CurrentRating);
            _frmFeedBack.ShowDialog(this);
            _frmFeedBack.Dispose();
        }

        /// <summary>
        /// Same dialog as clicking the rater, so the label acts as a second target for it.
        /// </summary>
        private void lblRateExp_Click(object sender, EventArgs e)
        {
            frmFeedbackForm _frmFeedBack = new frmFeedbackForm(rater1.CurrentRating);
            _frmFeedBack.ShowDialog(this);
            _frmFeedBack.Dispose();
        }
    }
}
