/*
 * Looks up one transaction by number over a duplex net.tcp channel and shows its number, date and
 * description. The constructor fills in a default service URL from ServerConfig and a default
 * number; the button click checks both fields, opens a channel with this form as the callback
 * target, makes one call, then closes the factory. The callback methods have empty bodies, so
 * anything the service pushes back is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using Patterson.Services.AccountService;
using System.ServiceModel.Channels;
using System.Windows.Forms;

public sealed partial class ConfigDialog : Form, IAccountingCallback
{
    public ConfigDialog()
    {
        InitializeComponent();
        txtAccountingService.Text = string.Format("net.tcp://{0}:{1}/AccountingService", ServerConfig.ServerName, ServerConfig.ServerPort);
        this.txtTranNum.Text = "6";
    }

    private void TransactionLookupForm_Load(object sender, EventArgs e)
    {

    }

    #region Account Service Callbacks
    public void TransactionPagingStarted()
    {
    }

    public void TransactionPagingCompleted()
    {
    }

    public void TransactionPagingAborted(string reason)
    {
    }

    public void TransactionPageRetrieved(List<TransactionHeader> transactions)
    {
    }

    public void TransactionUpdated(List<TransactionHeader> transactions, bool added)
    {
    }

    public void WalkoutRollback(int amount, bool bStillInTransaction)
    {
    }
    #endregion

    private void btnOpenTransaction_Click(object sender, EventArgs e)
    {
        DuplexChannelFactory<IAccountingService> factory = null;
        try
        {
            if (!String.IsNullOrWhiteSpace(txtAccountingService.Text.Trim()))
            {
                if (!String.IsNullOrWhiteSpace(txtTranNum.Text.Trim()))
                {
                    // Passing this form as the callback instance routes service callbacks to the
                    // empty IAccountingCallback methods below; security mode None sends traffic
                    // with no transport or message security.
                    factory = new DuplexChannelFactory<IAccountingService>(this, new NetTcpBinding() { Security = { Mode = SecurityMode.None } }, new EndpointAddress(txtAccountingService.Text.Trim()));
                    IAccountingService service = factory.CreateChannel();

                    TransactionHeader header = new TransactionHeader();
                    // Non-numeric text such as "abc" makes Convert.ToInt32 throw FormatException,
                    // which the catch shows as an error; the header is passed by ref for the
                    // service to fill.
                    service.GetTransactionByTranNum(Convert.ToInt32(txtTranNum.Text.Trim()), ref header);

                    lblResults.Text = string.Format("Tran Num: {0} Date: {1} Desc: {2}", header.TranNum, header.TranDate, header.Description);
                    factory.Close();
                }
                else
                {
                    MessageBox.Show("Please enter a Transaction Number");
                }
            }
            else
            {
                MessageBox.Show("Please enter an Accounting Service URL");
            }
        }
        catch (Exception ex)
        {
            // The factory is still null if the failure happened before it was built, and ?. then
            // skips Abort; Abort is used because Close can throw on a faulted channel.
            factory?.Abort();
            MessageBox.Show("Error: " + ex.Message);
        }
    }





}
