/*
 * Shows a refund dialog for one earlier card transaction. The constructor fills the amount labels
 * and the adjustment-type and practice lists, and the Process button checks the entered amount
 * against two caps before handing the work to a BackgroundWorker. The worker asks SphereAPIWrapper
 * for the refund; on success it writes an adjustment through ETLManagement and inserts the amount
 * into RefundDetails, which later clicks sum to find how much was already refunded. The click
 * handler, the worker and the completion handler share state only through instance fields: the
 * click fills RefundAmount and the parsed combo parts, the worker fills the result flags,
 * TransactionID and Reason, and the completion handler reads them on the UI thread.
 */
using CommonClasses;
using ETLManager;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DraraRio.UserControls
{
    /// <summary>
    /// Each instance serves one transaction. The running total lives in the database, not in the
    /// form, so a dialog reopened for the same transaction still sees earlier refunds.
    /// </summary>
    public class frmRefund : Form
    {
        /// <summary>
        /// Set by the worker from the payment service's answer. It stays false when the service
        /// refuses or when no refund was attempted, and it is public so the caller can read it
        /// after the dialog closes.
        /// </summary>
        public bool isRefundSuccessfull = false;
        /// <summary>
        /// True only when the adjustment writeback returned true; an exception thrown after the
        /// refund also leaves it false.
        /// </summary>
        public bool isWritebackSuccessfull = false;
        private double OriginalAmount = 0;
        /// <summary>
        /// Parsed from the text box in btnProcess_Click and read by the worker. The disabled
        /// Process button keeps it from being reassigned while a refund is running.
        /// </summary>
        private double RefundAmount = 0;
        private double MainTransAmount = 0;
        private PatientModel P = new PatientModel();
        /// <summary>
        /// Provider sent to the refund service and also placed in the ticket, the note and the
        /// writeback.
        /// </summary>
        private string ProvID = "";
        private string OriginalTransactionID = "";
        /// <summary>
        /// ID of the new refund transaction, returned by the service through an out parameter and
        /// appended to the adjustment note after "TID:".
        /// </summary>
        private string TransactionID = "";
        /// <summary>
        /// Failure text shown after "Reason:" in the error box. The service fills it, or the
        /// exception message does when the worker throws.
        /// </summary>
        private string Reason = "";
        private string Reference = "";
        /// <summary>
        /// Built by the worker and used only in log lines in this form.
        /// </summary>
        private string TicketNumber = "";
        /// <summary>
        /// ID part of the selected adjustment-type item; it goes into the ticket and into the
        /// writeback's AdjustmentTypeID.
        /// </summary>
        private string AdjustmetType = "";
        /// <summary>
        /// Name part of the same item, sent as the writeback's AdjustmentDescription.
        /// </summary>
        private string AdjustmentDescription = "";
        private string AdjustmentNote = "";
        /// <summary>
        /// ID part of the selected practice item, sent as the writeback's PracticeID.
        /// </summary>
        private string SelectedPractice = "";
        /// <summary>
        /// Owns errorProvider1, so disposing the container releases it.
        /// </summary>
        private IContainer components;
        private Panel panelTop;
        private Label label1;
        private PictureBox picClose;
        private Panel panel2;
        private ComboBox cboPracticeList;
        private Label label7;
        private Label lblAmountCopy;
        private Label label5;
        private TextBox txtRefundAmount;
        private Label label6;
        private Label lblAmount;
        private Label lblTransactionID;
        private ComboBox cboAdjustmentTypes;
        private Label label4;
        private Label label3;
        private Label label2;
        private Button btnProcess;
        private Button button1;
        private PictureBox picLoginprogress;
        private PictureBox PicLogo;
        /// <summary>
        /// Marks each input that isValidated finds missing. The Clear call at the start of every
        /// check removes marks left by an earlier click.
        /// </summary>
        private ErrorProvider errorProvider1;

        /// <summary>
        /// The borderless form has no system close box, so this image in the top panel and the
        /// Cancel button are the only ways to dismiss it.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// When _ProvID is null or empty the patient's own ProviderID is used. OriginalAmount caps
        /// a single refund, while MainTransAmount caps the sum of all refunds on the transaction.
        /// </summary>
        public frmRefund(PatientModel _P, string _ProvID, string _OriginalTransactionID, double _OriginalAmount, double _MainTransAmount)
        {
            this.InitializeComponent();
            this.isRefundSuccessfull = false;
            this.P = _P;
            this.OriginalTransactionID = _OriginalTransactionID;
            this.MainTransAmount = _MainTransAmount;
            // _P is read below without a null check, so a null patient throws when _ProvID is
            // empty or as soon as one practice is listed.
            this.ProvID = _ProvID;
            if (string.IsNullOrEmpty(_ProvID))
            {
                this.ProvID = this.P.ProviderID;
            }
            this.OriginalAmount = _OriginalAmount;
            // N2 gives two decimals with the current culture's group separator, e.g. 1234.5
            // becomes 1,234.50 under en-US. lblAmountCopy sits after the "<" label beside the
            // amount box, showing the upper bound for one refund.
            this.lblAmount.Text = string.Format("{0:N2}", this.OriginalAmount);
            this.lblAmountCopy.Text = string.Format("{0:N2}", this.OriginalAmount);
            this.lblTransactionID.Text = _OriginalTransactionID;
            // The designer's placeholder items are cleared here and replaced with
            // "AdjustmentTypeID:AdjustmentTypeName" entries.
            this.cboAdjustmentTypes.Items.Clear();
            // One ETLManagement instance serves both lookups below.
            ETLManagement eTLManagement = new ETLManagement();
            foreach (AdjustmentTypeModel adjustmentType in eTLManagement.GetAdjustmentTypesData())
            {
                this.cboAdjustmentTypes.Items.Add(adjustmentType.AdjustmentTypeID + ":" + adjustmentType.AdjustmentTypeName);
            }
            // A value of -1 means no practice matched, which leaves the list unselected in
            // multi-practice mode.
            int patientPracticeIndex = -1;
            int practiceIndex = 0;
            foreach (PracticeModel practice in eTLManagement.GetAllPractices(false))
            {
                // Practice IDs are compared ignoring case and surrounding spaces; if several
                // match, the last match is selected.
                if (!string.IsNullOrEmpty(this.P.PracticeID) && this.P.PracticeID.ToLower().Trim() == practice.PracticeID.ToLower().Trim())
                {
                    patientPracticeIndex = practiceIndex;
                }
                // Items are added in the same order that practiceIndex counts, so the index
                // recorded above equals the item's position in the combo.
                this.cboPracticeList.Items.Add(practice.PracticeID + ":" + practice.PracticeName);
                practiceIndex++;
            }
            try
            {
                // Outside multi-practice mode the first practice is always chosen. Selecting index
                // 0 on an empty list throws, and the empty catch then leaves nothing selected.
                if (!configurationData.isMultiPracticeMode)
                {
                    this.cboPracticeList.SelectedIndex = 0;
                }
                else if (patientPracticeIndex >= 0)
                {
                    this.cboPracticeList.SelectedIndex = patientPracticeIndex;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Labelled Cancel in the designer. It closes without resetting the result flags, so the
        /// caller sees whatever the last attempt set.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();

        }
        // Add details to refund table for further adjusment
        
        private void Bwrefund_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on a worker thread; results travel back only through the instance fields,
                // which RunWorkerCompleted reads on the UI thread.
                this.isRefundSuccessfull = SphereAPIWrapper.RefundTransaction(configurationData.SphereAccount, "", "", this.P, this.RefundAmount, configurationData.CustID, this.ProvID, this.OriginalTransactionID, out this.TransactionID, out this.Reason);
                if (this.isRefundSuccessfull)
                {
                    // Ticket format is ProvID|GuarID|AdjustmentTypeID|OriginalTransactionID, with
                    // |PO3UserName appended only when that user name is non-empty.
                    this.TicketNumber = this.ProvID + "|" + this.P.GuarID + "|" + this.AdjustmetType + "|" + this.OriginalTransactionID;
                    if (configurationData.PO3UserName.Length > 0)
                    {
                        TicketNumber = TicketNumber + "|" + configurationData.PO3UserName;
                    }
                    // Note format example: "2024-01-31|Refund|12.5|<PatID>|<ProvID>|TID:<new
                    // transaction ID>"; the amount uses double's default ToString, not two
                    // decimals.
                    this.AdjustmentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|Refund|" + this.RefundAmount + "|" + this.P.PatID + "|" + this.ProvID + "|TID:" + this.TransactionID;
                    // Logged before the writeback, so a refund the service accepted leaves a log
                    // line even if the steps below throw.
                    CommonClasses.FileLogger.AppendLog("Access", "Refund", "Refund processing Successfull for : TransID:" + this.OriginalTransactionID + " Refund Amount:" + this.RefundAmount + " TicketNumber:" + this.TicketNumber);
                    ETLManagement eTLManagement = new ETLManagement();

                    // PracticeID comes from the practice list; provider, guarantor and patient
                    // come from ProvID and the patient model; Amount is the refund value as
                    // entered.
                    AdjustMentWritebackModel adjustMentWritebackModel = new AdjustMentWritebackModel
                    {
                        PracticeID = this.SelectedPractice,
                        AdjustmentDate = DateTime.Now,
                        Amount = this.RefundAmount,
                        GuarID = this.P.GuarID,
                        PatID = this.P.PatID,
                        ProviderID = this.ProvID,
                        AdjustmentTypeID = this.AdjustmetType,
                        AdjustmentDescription = this.AdjustmentDescription,
                        AdjustmentNote = this.AdjustmentNote,
                        UserID = configurationData.PMSUserID
                    };
                    this.isWritebackSuccessfull = eTLManagement.PerformAdjustmentWriteback(adjustMentWritebackModel);
                    configurationData config = new configurationData();
                    // The RefundDetails row is written only after the payment service reports
                    // success and after the writeback is attempted, whatever its result, so the
                    // running total in btnProcess_Click counts refunds the service accepted even
                    // when the adjustment was not recorded.
                    config.ExecuteSQL("insert into RefundDetails(TransID,RefundValue) values(@TransID,@RefundValue)", true, "@TransID", this.OriginalTransactionID, "@RefundValue", this.RefundAmount);
                }
            }
            catch (Exception ex)
            {
                // RefundTransaction catches its own errors, so anything thrown here comes after
                // the refund went through; only the adjustment is reported as not recorded.
                this.isWritebackSuccessfull = false;
                this.Reason = ex.Message;
            }
        }
        /// <summary>
        /// Runs on the UI thread after DoWork returns, and only the flags and Reason decide the
        /// outcome; e is not read. Full success closes the form, a refund without writeback asks
        /// for manual confirmation, and a refused refund keeps the dialog open.
        /// </summary>
        private void Bwrefund_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Restored before any message box, so every outcome leaves the form usable again.
            this.picLoginprogress.Visible = false;
            this.btnProcess.Enabled = true;
            if (this.isRefundSuccessfull)
            {
                if (this.isWritebackSuccessfull)
                {
                    CommonClasses.FileLogger.AppendLog("Access", "Refund", "Refund processing Adjustmet Writeback Successfull : TransID:" + this.OriginalTransactionID + " Refund Amount:" + this.RefundAmount + " ReferenceNo:" + this.Reference + " TicketNumber:" + this.TicketNumber + " Reason:" + this.Reason);
                    MessageBox.Show("Refund processed successfully.", configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.Close();
                }
                else
                {
                    CommonClasses.FileLogger.AppendLog("Error", "Refund", "Refund processing Adjustmet Writeback Failed : TransID:" + this.TransactionID + " Refund Amount:" + this.RefundAmount + " ReferenceNo:" + this.Reference + " TicketNumber:" + this.TicketNumber);
                    // Choosing No keeps the dialog open; the refund itself has already gone
                    // through at this point.
                    if (MessageBox.Show("Unable to add adjustment in " + configurationData.PMSName + ".\r\nAre you sure you have validated adjustment entry in " + configurationData.PMSName + "?", configurationData.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
                    {
                        this.Close();
                    }
                }
            }
            else
            {
                // The form stays open, so the user can correct the input and press Process again,
                // while isRefundSuccessfull stays false for the caller.
                MessageBox.Show("Refund processing failed. Reason:" + this.Reason, configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Only checks that the adjustment type and amount text are non-empty and that a practice
        /// is selected; numeric and range checks happen in btnProcess_Click.
        /// </summary>
        private bool isValidated()
        {
            bool result = true;
            this.errorProvider1.Clear();
            // Both lists use DropDownList style, so Text is empty only while no item is chosen.
            if (string.IsNullOrEmpty(this.cboAdjustmentTypes.Text))
            {
                this.errorProvider1.SetError(this.cboAdjustmentTypes, "Select adjustment type");
                result = false;
            }
            if (string.IsNullOrEmpty(this.txtRefundAmount.Text))
            {
                this.errorProvider1.SetError(this.txtRefundAmount, "Enter refund amount");
                result = false;
            }
            if (this.cboPracticeList.SelectedItem == null)
            {
                this.errorProvider1.SetError(this.cboPracticeList, "Select practice");
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Checks run in a fixed order: empty fields, then number format, then the running total
        /// against MainTransAmount, then the per-refund cap and positivity. Each failure shows one
        /// message and returns with the button still enabled.
        /// </summary>
        private void btnProcess_Click(object sender, EventArgs e)
        {
            if (this.isValidated())
            {
                this.RefundAmount = 0;
                // Parsing uses the current culture, so decimal and group separators follow the
                // machine's regional settings.
                if (double.TryParse(this.txtRefundAmount.Text, out this.RefundAmount))
                {
                    configurationData cfg = new configurationData();
                    // The ID is read back from the label the constructor filled with
                    // OriginalTransactionID. Single quotes are doubled so the value stays inside
                    // the SQL string literal.
                    DataTable dataTable = cfg.GetTableSQL("select * from RefundDetails where TransID='"+lblTransactionID.Text.Replace("'","''")+"'");
                    double alreadyProcessed = 0;
                    if (dataTable.Rows.Count>0)
                    {
                        foreach(DataRow dr in dataTable.Rows)
                        {
                            double amt = 0;
                            if (double.TryParse(dr["RefundValue"].ToString(),out amt))
                            {
                                alreadyProcessed = alreadyProcessed + amt;
                            }
                        }
                    }
                    // The running total comes from RefundDetails rows for this transaction ID;
                    // rows whose RefundValue does not parse as a double add nothing. Example:
                    // MainTransAmount 100, earlier rows 30 and 20, a new request of 60 gives 110
                    // and is refused with "You can refund only" 50.
                    if ((alreadyProcessed + this.RefundAmount)<=this.MainTransAmount)
                    {

                        // A request that passes the running-total check is also bounded by
                        // OriginalAmount and must be above zero; zero, negative or too large
                        // amounts land on the "Full refund already processed" message, whatever
                        // the running total is.
                        if (this.OriginalAmount >= this.RefundAmount && this.RefundAmount > 0)
                        {
                            // Combo items are built as "ID:Name" in the constructor, so element 0
                            // is the ID and element 1 the name; a name containing ':' keeps only
                            // its first part, and an item without ':' makes index 1 throw.
                            this.AdjustmetType = this.cboAdjustmentTypes.SelectedItem.ToString().Split(new char[]
                            {
                            ':'
                            })[0];
                            // Split is repeated on the same item text, so both parts come from the
                            // one selection made before the click.
                            this.AdjustmentDescription = this.cboAdjustmentTypes.SelectedItem.ToString().Split(new char[]
                            {
                            ':'
                            })[1];
                            // isValidated has refused the click when no practice is selected,
                            // as in multi-practice mode when the patient's PracticeID matched none.
                            this.SelectedPractice = this.cboPracticeList.SelectedItem.ToString().Split(new char[]
                            {
                            ':'
                            })[0];
                            // The button stays disabled until RunWorkerCompleted so a second click
                            // cannot send a second refund while the first is in flight.
                            this.btnProcess.Enabled = false;
                            // The progress image stays visible until RunWorkerCompleted hides it.
                            this.picLoginprogress.Visible = true;
                            // A new worker is made for each click. Because it starts from the
                            // click handler on the UI thread, DoWork runs on a thread-pool thread
                            // and RunWorkerCompleted is raised back on the UI thread.
                            BackgroundWorker backgroundWorker = new BackgroundWorker();
                            backgroundWorker.DoWork += new DoWorkEventHandler(this.Bwrefund_DoWork);
                            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Bwrefund_RunWorkerCompleted);
                            backgroundWorker.RunWorkerAsync();
                            return;
                        }
                        // Example: OriginalAmount 40, MainTransAmount 100, earlier refunds 30,
                        // request 50. The total of 80 is within 100, but 50 exceeds 40, so this
                        // message appears even though 70 remains.
                        MessageBox.Show("Full refund already processed for this transaction.", configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    // C2 formats with the current culture's currency symbol; the remaining figure
                    // is MainTransAmount minus the summed rows.
                    MessageBox.Show(alreadyProcessed.ToString("C2") + " already processed for this transaction. You can refund only "+ (this.MainTransAmount - alreadyProcessed).ToString("C2"), configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // Reached when TryParse fails, for example on text with a currency symbol such as
                // "$12", which the default number style does not accept.
                MessageBox.Show("Please enter correct amount.", configurationData.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// components holds errorProvider1; the base Form disposes the child controls through its
        /// Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout. Tab order runs refund amount, adjustment type, practice, Process,
        /// Cancel. Both lists are DropDownList, so only listed items can be chosen. The progress
        /// image starts hidden, and with no form border the blue top panel serves as the title bar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(frmRefund));
            this.panel2 = new Panel();
            this.cboPracticeList = new ComboBox();
            this.label7 = new Label();
            this.lblAmountCopy = new Label();
            this.label5 = new Label();
            this.txtRefundAmount = new TextBox();
            this.label6 = new Label();
            this.lblAmount = new Label();
            this.lblTransactionID = new Label();
            this.cboAdjustmentTypes = new ComboBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.btnProcess = new Button();
            this.button1 = new Button();
            this.panelTop = new Panel();
            this.PicLogo = new PictureBox();
            this.label1 = new Label();
            this.picClose = new PictureBox();
            this.picLoginprogress = new PictureBox();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.panel2.SuspendLayout();
            this.panelTop.SuspendLayout();
            ((ISupportInitialize)this.PicLogo).BeginInit();
            ((ISupportInitialize)this.picClose).BeginInit();
            ((ISupportInitialize)this.picLoginprogress).BeginInit();
            ((ISupportInitialize)this.errorProvider1).BeginInit();
            base.SuspendLayout();
            this.panel2.BackColor = Color.FromArgb(230, 239, 250);
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.cboPracticeList);
            this.panel2.Controls.Add(this.label7);
            this.panel2.Controls.Add(this.lblAmountCopy);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.txtRefundAmount);
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.lblAmount);
            this.panel2.Controls.Add(this.lblTransactionID);
            this.panel2.Controls.Add(this.cboAdjustmentTypes);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Location = new Point(39, 59);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(364, 221);
            this.panel2.TabIndex = 210;
            this.cboPracticeList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPracticeList.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cboPracticeList.FormattingEnabled = true;
            this.cboPracticeList.Location = new Point(152, 153);
            this.cboPracticeList.Name = "cboPracticeList";
            this.cboPracticeList.Size = new Size(191, 23);
            this.cboPracticeList.TabIndex = 2;
            this.label7.AutoSize = true;
            this.label7.BackColor = Color.Transparent;
            this.label7.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label7.ForeColor = Color.Black;
            this.label7.Location = new Point(86, 156);
            this.label7.Name = "label7";
            this.label7.Size = new Size(57, 15);
            this.label7.TabIndex = 155;
            this.label7.Text = "Practice :";
            this.label7.TextAlign = ContentAlignment.MiddleLeft;
            this.lblAmountCopy.AutoSize = true;
            this.lblAmountCopy.BackColor = Color.Transparent;
            this.lblAmountCopy.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblAmountCopy.ForeColor = Color.Black;
            this.lblAmountCopy.Location = new Point(262, 77);
            this.lblAmountCopy.Name = "lblAmountCopy";
            this.lblAmountCopy.Size = new Size(11, 15);
            this.lblAmountCopy.TabIndex = 124;
            this.lblAmountCopy.Text = "-";
            this.lblAmountCopy.TextAlign = ContentAlignment.MiddleLeft;
            this.label5.AutoSize = true;
            this.label5.BackColor = Color.Transparent;
            this.label5.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label5.ForeColor = Color.Black;
            this.label5.Location = new Point(243, 77);
            this.label5.Name = "label5";
            this.label5.Size = new Size(13, 15);
            this.label5.TabIndex = 123;
            this.label5.Text = "<";
            this.label5.TextAlign = ContentAlignment.MiddleLeft;
            this.txtRefundAmount.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtRefundAmount.Location = new Point(152, 74);
            this.txtRefundAmount.Name = "txtRefundAmount";
            this.txtRefundAmount.Size = new Size(85, 23);
            this.txtRefundAmount.TabIndex = 0;
            this.label6.AutoSize = true;
            this.label6.BackColor = Color.Transparent;
            this.label6.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label6.ForeColor = Color.Black;
            this.label6.Location = new Point(47, 77);
            this.label6.Name = "label6";
            this.label6.Size = new Size(96, 15);
            this.label6.TabIndex = 118;
            this.label6.Text = "Refund Amount :";
            this.label6.TextAlign = ContentAlignment.MiddleLeft;
            this.lblAmount.AutoSize = true;
            this.lblAmount.BackColor = Color.Transparent;
            this.lblAmount.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblAmount.ForeColor = Color.Black;
            this.lblAmount.Location = new Point(152, 44);
            this.lblAmount.Name = "lblAmount";
            this.lblAmount.Size = new Size(11, 15);
            this.lblAmount.TabIndex = 117;
            this.lblAmount.Text = "-";
            this.lblAmount.TextAlign = ContentAlignment.MiddleLeft;
            this.lblTransactionID.AutoSize = true;
            this.lblTransactionID.BackColor = Color.Transparent;
            this.lblTransactionID.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblTransactionID.ForeColor = Color.Black;
            this.lblTransactionID.Location = new Point(152, 14);
            this.lblTransactionID.Name = "lblTransactionID";
            this.lblTransactionID.Size = new Size(11, 15);
            this.lblTransactionID.TabIndex = 116;
            this.lblTransactionID.Text = "-";
            this.lblTransactionID.TextAlign = ContentAlignment.MiddleLeft;
            this.cboAdjustmentTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboAdjustmentTypes.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cboAdjustmentTypes.FormattingEnabled = true;
            this.cboAdjustmentTypes.Items.AddRange(new object[]
            {
                "Swipe or insert",
                "Manually enter card number",
                "Using saved card",
                "Mobile app payment"
            });
            this.cboAdjustmentTypes.Location = new Point(152, 112);
            this.cboAdjustmentTypes.Name = "cboAdjustmentTypes";
            this.cboAdjustmentTypes.Size = new Size(191, 23);
            this.cboAdjustmentTypes.TabIndex = 1;
            this.label4.AutoSize = true;
            this.label4.BackColor = Color.Transparent;
            this.label4.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label4.ForeColor = Color.Black;
            this.label4.Location = new Point(41, 116);
            this.label4.Name = "label4";
            this.label4.Size = new Size(102, 15);
            this.label4.TabIndex = 114;
            this.label4.Text = "Adjustment Type :";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            this.label3.AutoSize = true;
            this.label3.BackColor = Color.Transparent;
            this.label3.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label3.ForeColor = Color.Black;
            this.label3.Location = new Point(88, 44);
            this.label3.Name = "label3";
            this.label3.Size = new Size(55, 15);
            this.label3.TabIndex = 113;
            this.label3.Text = "Amount :";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.Font = new Font("Calibri", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label2.ForeColor = Color.Black;
            this.label2.Location = new Point(54, 14);
            this.label2.Name = "label2";
            this.label2.Size = new Size(89, 15);
            this.label2.TabIndex = 112;
            this.label2.Text = "Transaction ID:";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            this.btnProcess.BackColor = Color.FromArgb(59, 120, 251);
            this.btnProcess.FlatStyle = FlatStyle.Flat;
            this.btnProcess.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnProcess.ForeColor = Color.White;
            this.btnProcess.Location = new Point(200, 303);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new Size(90, 30);
            this.btnProcess.TabIndex = 3;
            this.btnProcess.Text = "Process";
            this.btnProcess.UseVisualStyleBackColor = false;
            this.btnProcess.Click += new EventHandler(this.btnProcess_Click);
            this.button1.BackColor = Color.Gray;
            this.button1.FlatStyle = FlatStyle.Flat;
            this.button1.Font = new Font("Verdana", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.button1.ForeColor = Color.White;
            this.button1.Location = new Point(313, 303);
            this.button1.Name = "button1";
            this.button1.Size = new Size(90, 30);
            this.button1.TabIndex = 4;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.panelTop.BackColor = Color.DodgerBlue;
            this.panelTop.BackgroundImageLayout = ImageLayout.None;
            this.panelTop.Controls.Add(this.PicLogo);
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Controls.Add(this.picClose);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(440, 30);
            this.panelTop.TabIndex = 209;
            this.PicLogo.Image = DraraRio.Properties.Resources.QuametecWhiteLogo;
            this.PicLogo.Location = new Point(6, 4);
            this.PicLogo.Name = "PicLogo";
            this.PicLogo.Size = new Size(22, 22);
            this.PicLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            this.PicLogo.TabIndex = 135;
            this.PicLogo.TabStop = false;
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("Calibri", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.ForeColor = Color.White;
            this.label1.ImageAlign = ContentAlignment.MiddleLeft;
            this.label1.Location = new Point(155, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(109, 19);
            this.label1.TabIndex = 6;
            this.label1.Text = "Process Refund";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            this.picClose.BackColor = Color.Transparent;
            this.picClose.Cursor = Cursors.Hand;
            this.picClose.Image = DraraRio.Properties.Resources.close_white;
            this.picClose.Location = new Point(414, 9);
            this.picClose.Name = "picClose";
            this.picClose.Size = new Size(15, 15);
            this.picClose.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picClose.TabIndex = 4;
            this.picClose.TabStop = false;
            this.picClose.Click += new EventHandler(this.picClose_Click);
            this.picLoginprogress.Image = (Image)componentResourceManager.GetObject("picLoginprogress.Image");
            this.picLoginprogress.Location = new Point(39, 307);
            this.picLoginprogress.Name = "picLoginprogress";
            this.picLoginprogress.Size = new Size(24, 24);
            this.picLoginprogress.SizeMode = PictureBoxSizeMode.Zoom;
            this.picLoginprogress.TabIndex = 216;
            this.picLoginprogress.TabStop = false;
            this.picLoginprogress.Visible = false;
            this.errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.ClientSize = new Size(440, 347);
            base.Controls.Add(this.picLoginprogress);
            base.Controls.Add(this.btnProcess);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.panel2);
            base.Controls.Add(this.panelTop);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            base.Name = "frmRefund";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Refund";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((ISupportInitialize)this.PicLogo).EndInit();
            ((ISupportInitialize)this.picClose).EndInit();
            ((ISupportInitialize)this.picLoginprogress).EndInit();
            ((ISupportInitialize)this.errorProvider1).EndInit();
            base.ResumeLayout(false);
        }
    }
}
