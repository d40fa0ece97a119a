/*
 * Looks up one transaction by number over a duplex net.tcp WCF channel and shows its number, date
 * and description in a label. The constructor fills in the service address from two ServerConfig
 * values and a default transaction number. Clicking the button reads both boxes and opens a
 * channel with the form as the callback target. It then makes the call that fills a
 * TransactionHeader by reference and closes the factory. The callback members are empty, so only
 * the direct call's result reaches the screen.
 */
using System.ServiceModel;
using Patterson.Services.AccountService;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Callbacks run on WCF threads, not the UI thread, so one arriving during the blocking call below
/// cannot deadlock the form. A callback that touches controls must marshal with Invoke.
/// </summary>
[CallbackBehavior(UseSynchronizationContext = false)]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
public sealed class TransactionLookupForm : Form, IAccountingCallback
{
    private Button btnServiceTest;
    private TextBox txtTranNum;
    private Label lblTranNum;
    private Label lbl_result;
    private TextBox textBox_Url;
    private Label lblUrl;
    /// <summary>
    /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public TransactionLookupForm()
    {
        InitializeComponent();
        // Prefilled from ServerConfig. The lookup uses whatever the box holds when clicked.
        textBox_Url.Text = string.Format("{0}{1}", ServerConfig.AppointmentServiceUrl, ServerConfig.LedgerServiceUrl);

        // Default number shown at startup. The user can overwrite it before clicking.
        txtTranNum.Text = "17";

    }

    /// <summary>
    /// Any failure, including a non-numeric or out-of-range number or an unreachable service, ends
    /// in the message box below.
    /// </summary>
    private void txtServiceTest_Click(object sender, EventArgs e)
    {
        // Declared outside the try so the catch can abort a factory built before a failure. It
        // stays null when validation fails or the constructor throws, which the null-conditional
        // in the catch allows for.
        DuplexChannelFactory<IAccountingService> factory = null;
        try
        {
            // The address is checked first, so a blank address shows its message without looking
            // at the transaction box.
            if (!string.IsNullOrWhiteSpace(textBox_Url.Text.Trim()))
            {
                if (!string.IsNullOrWhiteSpace(txtTranNum.Text.Trim()))
                {
                    // The form is the callback instance, hence IAccountingCallback. Security mode
                    // None must match the service binding or the connection fails.
                    factory = new DuplexChannelFactory<IAccountingService>(this, new NetTcpBinding() { Security = { Mode = SecurityMode.None } }, new EndpointAddress(textBox_Url.Text.Trim()));
                    IAccountingService service = factory.CreateChannel();

                    // A fresh header is passed by ref and the service's value replaces it. For
                    // number 17, its TranNum, TranDate and Description end up in the label.
                    TransactionHeader transactiondata = new TransactionHeader();
                    service.GetTransactionByTranNum(Convert.ToInt32(txtTranNum.Text.Trim()), ref transactiondata);

                    lbl_result.Text = string.Format("TransactionNum :{0}\r\nDate :{1}\r\nDescription :{2}", transactiondata.TranNum, transactiondata.TranDate, transactiondata.Description);
                    // Reached only after the label is set. If the call throws, control jumps to
                    // the catch instead.
                    factory.Close();
                }
                else
                {
                    MessageBox.Show("Please add Transaction Number Text Box.");
                }
            }
            else
            {
                MessageBox.Show("Please add UserName Text Box.");
            }
        }
        catch (Exception ex)
        {
            // Abort rather than Close, since a faulted channel cannot close gracefully and Abort
            // tears it down at once.
            factory?.Abort();
            MessageBox.Show("Error in service test: " + ex.Message);
        }
    }

    #region IAccountingCallback members

    /// <summary>
    /// Callbacks are ignored. The lookup reads only the out value of the direct call.
    /// </summary>
    public void TransactionPagingStarted()
    {
    }

    public void TransactionPagingCompleted(string sessionId)
    {
    }

    public void TransactionPagingAborted(string sessionId)
    {
    }

    public void TransactionPageRetrieved(List<TransactionHeader> transactionPage, string sessionId)
    {
    }
    
    public void TransactionUpdated(List<TransactionHeader> results, bool transactionSaved)
    {
    }

    public void WalkoutRollback(int result, bool walkoutVoided)
    {
    }

    #endregion

    private void lbl_result_Click(object sender, EventArgs e)
    {

    }

    private void ServiceTestForm_Load(object sender, EventArgs e)
    {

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
    /// Controls are created, configured and then added between SuspendLayout and ResumeLayout, so
    /// layout runs once at the end.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnServiceTest = new Button();
        this.txtTranNum = new TextBox();
        this.lblTranNum = new Label();
        this.lbl_result = new Label();
        this.textBox_Url = new TextBox();
        this.lblUrl = new Label();
        this.SuspendLayout();
        // 
        // btnServiceTest
        // 
        this.btnServiceTest.Location = new System.Drawing.Point(205, 51);
        this.btnServiceTest.Name = "btnServiceTest";
        this.btnServiceTest.Size = new System.Drawing.Size(88, 23);
        this.btnServiceTest.TabIndex = 0;
        this.btnServiceTest.Text = "Get Transaction";
        this.btnServiceTest.UseVisualStyleBackColor = true;
        this.btnServiceTest.Click += new EventHandler(this.txtServiceTest_Click);
        // 
        // txtTranNum
        // 
        this.txtTranNum.Location = new System.Drawing.Point(99, 51);
        this.txtTranNum.Name = "txtTranNum";
        this.txtTranNum.Size = new System.Drawing.Size(100, 20);
        this.txtTranNum.TabIndex = 1;
        // 
        // lblTranNum
        // 
        this.lblTranNum.AutoSize = true;
        this.lblTranNum.Location = new System.Drawing.Point(16, 56);
        this.lblTranNum.Name = "lblTranNum";
        this.lblTranNum.Size = new System.Drawing.Size(77, 13);
        this.lblTranNum.TabIndex = 2;
        this.lblTranNum.Text = "Transaction #:";
        // 
        // lbl_result
        // 
        this.lbl_result.Location = new System.Drawing.Point(16, 88);
        this.lbl_result.Name = "lbl_result";
        this.lbl_result.Size = new System.Drawing.Size(277, 111);
        this.lbl_result.TabIndex = 3;
        this.lbl_result.Click += new EventHandler(this.lbl_result_Click);
        // 
        // textBox_Url
        // 
        this.textBox_Url.Location = new System.Drawing.Point(17, 25);
        this.textBox_Url.Name = "textBox_Url";
        this.textBox_Url.Size = new System.Drawing.Size(276, 20);
        this.textBox_Url.TabIndex = 4;
        // 
        // lblUrl
        // 
        this.lblUrl.AutoSize = true;
        this.lblUrl.Location = new System.Drawing.Point(16, 9);
        this.lblUrl.Name = "lblUrl";
        this.lblUrl.Size = new System.Drawing.Size(68, 13);
        this.lblUrl.TabIndex = 5;
        this.lblUrl.Text = "Service Url:";
        // 
        // TransactionLookupForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(314, 217);
        this.Controls.Add(this.lblUrl);
        this.Controls.Add(this.textBox_Url);
        this.Controls.Add(this.lbl_result);
        this.Controls.Add(this.lblTranNum);
        this.Controls.Add(this.txtTranNum);
        this.Controls.Add(this.btnServiceTest);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ServiceTestForm";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "Service Test";
        this.Load += new EventHandler(this.ServiceTestForm_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
