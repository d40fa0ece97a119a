/*
 * Writes one procedure-log record back as an accounting transaction. ProcessProcedure opens duplex
 * TCP channels to the accounting, provider and patient services, passing this object as the
 * callback target, and keeps them in fields so they can be aborted at the end. For a
 * non-adjustment, it spreads the amount across the payer's unpaid debits and creates one
 * transaction with one detail per debit paid plus any unapplied remainder. For an adjustment, it
 * creates a single unapplied detail; when the guarantor's aged balance is zero or below, it then
 * asks the unassigned-credit service to auto-assign credits. Each path that reaches the end writes
 * a completion marker, aborts the channels and returns a status string; the callback members do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using Eaglesoft.Writeback.Util;
using Patterson.Services.AccountService;
using Patterson.Services.ProviderService;
using Patterson.Services.PatientService;

/// <summary>
/// This class writes procedure log entries back to the accounting, provider and patient services.  It also implements
/// callback methods required by the services.
/// </summary>
internal sealed class WritebackCallbackHandler : IAccountingCallback, IProviderCallback, IPatientCallback, IUnassignedCreditsCallback
{
    #region Variables

    /// <summary>
    /// Accounting service variable
    /// </summary>
    private IAccountingService _accountingService = null;

    /// <summary>
    /// Provider service variable
    /// </summary>
    private IProviderService _providerService = null;

    /// <summary>
    /// Patient service variable
    /// </summary>
    private IPatientService _patientService = null;

    /// <summary>
    /// Unassigned credit service variable
    /// </summary>
    IUnassignedCreditService _unassignedCreditService = null;

    #endregion

    /// <summary>
    /// Processes the procedure log.
    /// </summary>
    /// <param name="info">The info.</param>
    /// <returns></returns>
    public string ProcessProcedure(Proclog info)
    {
        // This start marker is written before any channel is opened, so it reaches the log even if
        // channel creation throws.
        LogWriter.WriteLog("Executing Eaglesoft 17 Writeback Interface");

        // Create a generic transaction header.
        TransactionHeader transactionHeader;
        TransactionDetail transactionDetail;
        // Counts the errors logged in this call. Each catch pre-increments it, so logged messages
        // carry a running number 1, 2, 3 in the order the failures happen.
        int errorNum = 0;
        decimal portion;
        string collectionsGoTo;
        List<TransactionHeader> transactionList;
        decimal amountApplied;
        decimal amountApplied2;

        // Base address for every channel in this method; each endpoint appends its own service
        // path to it.
        string serviceUrl = string.Format("net.tcp://{0}:{1}", ServerConfig.ServerName, ServerConfig.PortName);

        // Each channel comes from a duplex factory with this instance as the callback object,
        // which is why the class implements the callback interfaces. The channels are kept in
        // fields so the end of the method can abort them.
        _accountingService = new DuplexChannelFactory<IAccountingService>(this, new NetTcpBinding { Security = { Mode = SecurityMode.None } }, new EndpointAddress(string.Format("{0}/Patterson/Services/Accounting", serviceUrl))).CreateChannel();
        _providerService = new DuplexChannelFactory<IProviderService>(this, new NetTcpBinding { Security = { Mode = SecurityMode.None } }, new EndpointAddress(string.Format("{0}/Patterson/Services/Provider", serviceUrl))).CreateChannel();
        _patientService = new DuplexChannelFactory<IPatientService>(this, new NetTcpBinding { Security = { Mode = SecurityMode.None } }, new EndpointAddress(string.Format("{0}/Patterson/Services/Patient", serviceUrl))).CreateChannel();
        
        // A transaction is written only when the lower-cased command name equals this resource
        // string; any other command skips straight to the final marker and the "not flagged"
        // message.
        if (info.CommandName.ToLower() == ResourceStrings.GetString(-879523785))
        {
            #region Validating Command Runner

            // -1 means "not set" for both fields. For example, AdjustmentType 3 with PaytypeId -1
            // is an adjustment, while AdjustmentType 3 with PaytypeId 5 is handled as a sundry.
            bool isAdjustment = (info.AdjustmentType != -1 && info.PaytypeId == -1);

            amountApplied = info.Amount;
            if (isAdjustment && amountApplied < 0) // For Eaglesoft adjustments, negative amounts are separated using a DR and a CR.
            {
                // Adjustment amounts go on the header as positive values, so -25.00 becomes 25.00;
                // non-adjustment amounts keep their sign at this point.
                amountApplied = amountApplied * -1;
            }

            string patientOrGuarantorId = info.PatId;

            // The comparison ignores case, so PatId "p1" and GuarId "P1" still count as the same
            // person. When they differ, the unpaid-debit lookups below search by the guarantor
            // instead of the patient.
            if (info.GuarId.ToLower() != info.PatId.ToLower())
            {
                patientOrGuarantorId = info.GuarId;
            }

            // An empty or null user ID falls back to the procedure's provider ID, and this value
            // becomes the header's user and the lookup key for the owner.
            string userId = string.IsNullOrEmpty(info.UserId) ? info.Prov : info.UserId;

            short practiceId = info.PracticeId;

            // Defaults to the procedure's provider. It is replaced only when the provider lookup
            // succeeds and returns a non-blank CollectionsGoTo. A failed lookup is logged, and
            // processing continues with the default.
            collectionsGoTo = info.Prov;
            var owner = new Provider();
            var responsibleOwner = new Provider();
            try
            {
                _providerService.GetProviderById(info.Prov, ref responsibleOwner);
                if (!string.IsNullOrWhiteSpace(responsibleOwner.CollectionsGoTo))
                {
                    collectionsGoTo = responsibleOwner.CollectionsGoTo;
                }
            }
            catch (Exception providerException)
            {
                LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), providerException.Message);
            }
            try
            {
                // The owner is the provider record for the chosen user ID, and it is passed to
                // every CreateTransaction call. If the lookup fails, the owner is set to null and
                // passed as null.
                _providerService.GetProviderById(userId, ref owner);
            }
            catch (Exception providerException)
            {
                owner = null;
                LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), providerException.Message);
            }

            #endregion

            #region Building Header Component

            // The procedure log comments are passed in the description field in place of the auto-generated procedure description.
            transactionHeader = new TransactionHeader
                {
                    Amount = amountApplied,
                    Description = info.ProcNote,
                    TranDate = info.ProcDate,
                    TranType = isAdjustment ? TransactionType.Adjustment : TransactionType.Sundry,
                    PaytypeId = info.PaytypeId,
                    TranNum = -1, // this will be set after create
                    UserId = userId,
                    Status = "C",
                    Impacts = "B",
                    AgingDate = info.ProcDate,
                    RespPartyId = info.GuarId,
                    PracticeId = practiceId,
                    AdjustmentType = info.AdjustmentType
                };

            // For a walkout, the header takes the statement number of the first debit, in
            // descending statement order, whose number is positive. That is the highest positive
            // one: statements 0, 12 and 7 give 12. A failure is logged, and the header keeps its
            // default statement number.
            if (info.IsApplyWalkout)
            {
                try
                {
                    var transaction = _accountingService.GetUnPaidDebitTransactionsByPatientIds(patientOrGuarantorId);
                    // Only debits with a nonzero balance that are procedures or sundries are
                    // considered; a null reply from the service leaves the list null, and the
                    // header is left unchanged.
                    List<TransactionHeader> unPaidTransactionList = transaction != null ? transaction.Where(o => o.Balance != 0 && (o.TranType == TransactionType.Procedure || o.TranType == TransactionType.Sundry)).OrderByDescending(o => o.StatementNum).ToList() : null;
                    if (unPaidTransactionList != null)
                    {
                        foreach (TransactionHeader header in unPaidTransactionList)
                        {
                            if (header.StatementNum > 0)
                            {
                                transactionHeader.StatementNum = header.StatementNum;
                                break;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523479), ++errorNum), exception.Message);
                }
            }

        #endregion

            #region Building Detail Component

            {
                // Makes sure the header has a list to collect details in before any branch adds
                // one.
                if (transactionHeader.DetailList == null)
                {
                    transactionHeader.DetailList = new List<TransactionDetail>();
                }
                
                // Non-adjustments are spread across the payer's unpaid debits in the order the
                // service returns them; this branch does no sorting.
                if (!isAdjustment)
                {
                    try
                    {
                    var transaction = _accountingService.GetUnPaidDebitTransactionsByPatientIds(patientOrGuarantorId);
                        transactionList = transaction?.Where(o => o.Balance != 0).ToList();

                        if (transactionList == null)
                        {
                            transactionList = new List<TransactionHeader>();
                        }

                        // A sentinel with TranNum -1 goes last, so whatever is left after all real
                        // debits becomes one unapplied detail with AppliedTo -1.
                        transactionList.Add(new TransactionHeader { TranNum = -1 });

                        // The remaining amount to allocate is kept positive and shrinks as each
                        // debit takes its share.
                        amountApplied2 = amountApplied;
                        if (amountApplied2 < 0)
                        {
                            amountApplied2 = amountApplied2 * -1;
                        }

                        bool allocated = false;

                        // The loop stops at the first pass after allocation completes, so debits
                        // after that point get no detail.
                        foreach (TransactionHeader transaction2 in transactionList)
                        {
                            if (allocated)
                            {
                                break;
                            }

                            try
                            {
                                portion = 0;

                                // Example: 100 against balances 30 and 50 gives 30, then 50, and
                                // the remaining 20 goes to the sentinel. Either branch gives the
                                // sentinel the whole remainder. A first balance of 120 would take
                                // all 100 and end the loop.
                                if (transaction2.Balance >= amountApplied2)
                                {
                                    allocated = true; //We got it all
                                    portion = amountApplied2;
                                }
                                else if (transaction2.TranNum == -1)
                                {
                                    portion = amountApplied2; // Put the rest as an unallocated credit.
                                    allocated = true;
                                }
                                else
                                {
                                    portion = transaction2.Balance; //Get the min amount
                                    amountApplied2 = amountApplied2 - transaction2.Balance;
                                    // When a debit's balance uses up exactly what is left, as with
                                    // 80 against balances 30 and 50, allocation ends there and the
                                    // sentinel is never reached, so no unapplied detail is made.
                                    if (amountApplied2 <= 0)
                                    {
                                        allocated = true;
                                    }
                                }

                                // Eaglesoft expects to see a negative amount if performing a PAYMENT to the patient.
                                if (portion > 0)
                                {
                                    // Each portion is stored negative, so a 30 share becomes -30
                                    // on its detail.
                                    portion = portion * -1;
                                }

                                // Fresh objects are created on each pass, so a failed lookup
                                // leaves default values in this detail rather than values from the
                                // previous debit.
                                var transactionHeader1 = new TransactionHeader();
                                var pat1 = new Patterson.Services.PatientService.Patient();
                                var provider = new Provider();
                                var provider2 = new Provider();
                                try
                                {
                                    // For the sentinel this fetches TranNum -1; the paid-amount
                                    // update below runs only when the fetched header's number is
                                    // not -1.
                                    _accountingService.GetTransactionByTranNum(transaction2.TranNum, ref transactionHeader1);
                                    _providerService.GetProviderById(collectionsGoTo, ref provider);
                                    _providerService.GetProviderById(info.Prov, ref provider2);
                                    _patientService.GetPatientById(info.PatId, ref pat1);
                                }
                                catch (Exception lookupException)
                                {
                                    // A failed lookup leaves blank names; the detail is still added, so the details cover the whole amount.
                                    LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), lookupException.Message);
                                }

                                // The detail's TranNum copies the header's -1, since the real
                                // number is only assigned when the transaction is created.
                                // AppliedTo links the detail to the debit it pays, or -1 for the
                                // unapplied remainder.
                                transactionDetail = new TransactionDetail
                                {
                                    TranNum = transactionHeader.TranNum,
                                    UserId = transactionHeader.UserId,
                                    Amount = portion,
                                    AppliedTo = transaction2.TranNum,
                                    CollectionsGoTo = collectionsGoTo,
                                    CollectionsGoToProvName = provider.FullName,
                                    DateEntered = transactionHeader.TranDate,
                                    DetailId = -1,
                                    LineNumber = -1,
                                    PatientId = info.PatId,
                                    ProviderId = info.Prov,
                                    ProviderName = provider2.FullName,
                                    ProviderPracticeId = provider2.PracticeId,
                                    PatientName = pat1.PatientName,
                                    PatientFirstName = pat1.FirstName,
                                    PatientPracticeId = pat1.PracticeId,
                                    CurrentState = Patterson.Services.Base.DataContractState.Added
                                };
                                // Any exception in this pass is logged by the catch below and the
                                // loop goes on to the next debit. The remaining amount has already
                                // been reduced by then.
                                transactionHeader.DetailList.Add(transactionDetail);

                                // Since we are forcing allocation to the transactions taken to pay off, we need to account for the increase
                                // in paid amounts in the header.  Otherwise, we'll end up with the app thinking that the balance on the transaction
                                // is wrong and it will try to fix it.
                                if (transactionHeader1.TranNum != -1)
                                {
                                    // Adds the negative detail amount to the debit's paid-primary
                                    // or paid-secondary total and saves the debit, matching the
                                    // header's transaction type.
                                    if (transactionHeader.TranType == TransactionType.PrimaryInsurancePayment)
                                    {
                                        transactionHeader1.PaidPrimary = transactionHeader1.PaidPrimary + transactionDetail.Amount;
                                        _accountingService.UpdateTransaction(ref transactionHeader1, transactionHeader.UserId, DateTime.Now,false,false,false);
                                    }
                                    else if (transactionHeader.TranType == TransactionType.SecondaryInsurancePayment)
                                    {
                                        transactionHeader1.PaidSecondary = transactionHeader1.PaidSecondary + transactionDetail.Amount;
                                        _accountingService.UpdateTransaction(ref transactionHeader1, transactionHeader.UserId, DateTime.Now,false,false,false);
                                    }
                                }

                            }
                            catch (Exception appException)
                            {
                                LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), appException.Message);
                            }
                        }

                        // One transaction holds all the details. The header is passed by ref so
                        // the service can give it a number; the owner may be null.
                        _accountingService.CreateTransaction(ref transactionHeader, owner);

                        // A number of zero or below counts as failure. The exception is caught
                        // just below and logged, so the method still returns its failure string
                        // instead of throwing.
                        if (transactionHeader.TranNum <= 0)
                        {
                            throw new Exception($"Failed to create transaction for patient {info.PatId}");
                        }
                    }
                    catch (Exception exp)
                    {
                        LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), exp.Message);
                    }
                }
                else
                {
                    // Adjustments use the guarantor's aged balance to decide whether credits are
                    // auto-assigned afterwards. This lookup sits outside any try, so a failure
                    // here leaves the method by exception before the completion marker is written.
                    var ar = new AgedBalance();
                    _accountingService.GetAgedBalanceByResponsibleParty(info.GuarId, ref ar);
                    // A balance of zero or less leads to an adjustment with one unapplied detail,
                    // followed by the auto-assign step; a positive balance takes the else branch,
                    // which creates the same detail and stops there.
                    if (ar.Balance <= 0)
                    {
                        try
                        {
                            var pat1 = new Patterson.Services.PatientService.Patient();
                            // The detail carries the whole positive header amount, and AppliedTo
                            // -1 leaves it unapplied.
                            transactionDetail = new TransactionDetail
                                {
                                    TranNum = transactionHeader.TranNum,
                                    UserId = transactionHeader.UserId,
                                    Amount = transactionHeader.Amount,
                                    AppliedTo = -1,
                                    CollectionsGoTo = collectionsGoTo,
                                };
                            // Unlike the allocation loop, these lookups sit inside the same try as
                            // creation, so any lookup failure skips creating the transaction and
                            // is only logged.
                            var provider = new Provider();
                            _providerService.GetProviderById(collectionsGoTo, ref provider);
                            transactionDetail.CollectionsGoToProvName = provider.FullName;
                            transactionDetail.DateEntered = transactionHeader.TranDate;
                            transactionDetail.DetailId = -1;
                            transactionDetail.LineNumber = -1;
                            transactionDetail.PatientId = info.PatId;
                            transactionDetail.ProviderId = info.Prov;
                            var provider2 = new Provider();
                            _providerService.GetProviderById(info.Prov, ref provider2);
                            transactionDetail.ProviderName = provider2.FullName;
                            transactionDetail.ProviderPracticeId = provider2.PracticeId;
                            _patientService.GetPatientById(info.PatId, ref pat1);
                            transactionDetail.PatientName = pat1.PatientName;
                            transactionDetail.PatientFirstName = pat1.FirstName;
                            transactionDetail.PatientPracticeId = pat1.PracticeId;
                            transactionDetail.CurrentState = Patterson.Services.Base.DataContractState.Added;
                            transactionHeader.DetailList.Add(transactionDetail);
                            _accountingService.CreateTransaction(ref transactionHeader, owner);
                            if (transactionHeader.TranNum <= 0)
                            {
                                throw new Exception($"Failed to create transaction for patient {info.PatId}");
                            }
                        }
                        catch (Exception exp)
                        {
                            LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), exp.Message);
                        }
                        // The re-query and auto-assign below run even when creating the
                        // transaction failed above.
                        System.Threading.Thread.Sleep(500); //Now we want to auto-apply the credit we just made.
                        var transaction2 = _accountingService.GetUnPaidDebitTransactionsByPatientIds(patientOrGuarantorId);
                        // Adjustments and zero-balance entries are left out of the range used for
                        // auto-assignment.
                        transactionList = transaction2?.Where(o => o.TranType != TransactionType.Adjustment && o.Balance != 0).ToList();

                        if (transactionList == null)
                        {
                            transactionList = new List<TransactionHeader>();
                        }
                                                    
                        // With no debits left, the list holds only the new transaction's number,
                        // so both bounds passed below are that number.
                        if (transactionList.Count <= 0)
                        {
                            transactionList.Add(new TransactionHeader() { TranNum = transactionHeader.TranNum });
                        }

                        //After adding it we want to call the one that will auto-assign unassigned credit to the transaction.  We'll do the first and the last tran num because those are the only ones we really need.                        
                        try
                        {
                            // The unassigned-credit channel is opened only on this path and is
                            // kept in the field that the end of the flagged branch aborts along
                            // with the others.
                            _unassignedCreditService = new DuplexChannelFactory<IUnassignedCreditService>(this, new NetTcpBinding { Security = { Mode = SecurityMode.None } }, new EndpointAddress(string.Format("{0}/Patterson/Services/UnassignedCredit", serviceUrl))).CreateChannel();
                            // The first and last numbers are taken in the order the service
                            // returned them, without sorting. A list of 101, 105 and 110 passes
                            // 101 and 110.
                            _unassignedCreditService.AutoAssignUnassignedCredits(transactionList[0].TranNum, transactionList[transactionList.Count - 1].TranNum, false, DateTime.Now, transactionHeader.UserId);
                            // Waits two seconds after the auto-assign call before the method goes
                            // on to its completion marker.
                            System.Threading.Thread.Sleep(2000);
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), ex.Message);
                        }
                    }
                    else
                    {
                        // With a positive aged balance, the adjustment is created with one
                        // unapplied detail and no auto-assign.
                        try
                        {
                            var pat1 = new Patterson.Services.PatientService.Patient();
                            transactionDetail = new TransactionDetail
                                {
                                    TranNum = transactionHeader.TranNum,
                                    UserId = transactionHeader.UserId,
                                    Amount = transactionHeader.Amount,
                                    AppliedTo = -1,
                                    CollectionsGoTo = collectionsGoTo
                                };
                            var provider = new Provider();
                            _providerService.GetProviderById(collectionsGoTo, ref provider);
                            transactionDetail.CollectionsGoToProvName = provider.FullName;
                            transactionDetail.DateEntered = transactionHeader.TranDate;
                            transactionDetail.DetailId = -1;
                            transactionDetail.LineNumber = -1;
                            transactionDetail.PatientId = info.PatId;
                            transactionDetail.ProviderId = info.Prov;
                            var provider2 = new Provider();
                            _providerService.GetProviderById(info.Prov, ref provider2);
                            transactionDetail.ProviderName = provider2.FullName;
                            transactionDetail.ProviderPracticeId = provider2.PracticeId;
                            _patientService.GetPatientById(info.PatId, ref pat1);
                            transactionDetail.PatientName = pat1.PatientName;
                            transactionDetail.PatientFirstName = pat1.FirstName;
                            transactionDetail.PatientPracticeId = pat1.PracticeId;
                            transactionDetail.CurrentState = Patterson.Services.Base.DataContractState.Added;
                            transactionHeader.DetailList.Add(transactionDetail);
                            _accountingService.CreateTransaction(ref transactionHeader, owner);
                            if (transactionHeader.TranNum <= 0)
                            {
                                throw new Exception($"Failed to create transaction for patient {info.PatId}");
                            }

                        }
                        catch (Exception exp)
                        {
                            LogWriter.WriteError(string.Format(ResourceStrings.GetString(-879523525), ++errorNum), exp.Message);
                        }

                    }
                }

                // Build command output. The following line is read by the calling writeback application.
                LogWriter.WriteLog("@@Point1@@");  //Denotes completion.
                // All four channels are aborted here. The unassigned-credit field is set only on
                // the zero-or-credit adjustment path, so on other paths it may still be null.
                Util.AbortChannels(_accountingService, _providerService, _patientService, _unassignedCreditService);
                // Reports success when the header received a positive number, and failure
                // otherwise. Every flagged command returns here, so the code after this block runs
                // only for commands that were not flagged.
                return transactionHeader.TranNum > 0 ? $"Transaction(s) created: Tran# {transactionHeader.TranNum}" : $"Failed to create transaction for patient {info.PatId}";
            }

            #endregion
        }

        // Commands that were not flagged write the same completion marker, abort the three
        // channels opened at the start, and return a fixed message.
        LogWriter.WriteLog("@@Point1@@");  //Denotes completion.
        Util.AbortChannels(_accountingService, _providerService, _patientService);
        return "Procedure Log not flagged for writeback in Eaglesoft. Command:  UseSecurity";
    }

    #region IAccountingCallbackRegion

    /// <summary>
    /// Transaction paging started.
    /// </summary>
    public void TransactionPagingStarted() { }

    /// <summary>
    /// Transaction paging completed.
    /// </summary>
    /// <param name="message">The message to display.</param>
    public void TransactionPagingCompleted(string message) { }

    /// <summary>
    /// Transactions refreshed.
    /// </summary>
    public void TransactionsRefreshed() { }

    /// <summary>
    /// Transaction paging aborted.
    /// </summary>
    /// <param name="exception">The exception.</param>
    public void TransactionPagingAborted(string exception) { }

    /// <summary>
    /// Transaction pages retrieved.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="message">The message.</param>
    public void TransactionPageRetrieved(List<TransactionHeader> list, string message) { }

    /// <summary>
    /// Transactions loaded.
    /// </summary>
    /// <param name="list">The list.</param>
    public void TransactionsLoaded(List<TransactionHeader> list) { }

    /// <summary>
    /// Transaction updated.
    /// </summary>
    /// <param name="transactions">The transactions.</param>
    /// <param name="eob">if set to <c>true</c> [eob].</param>
    public void TransactionUpdated(List<TransactionHeader> transactions, bool eob) { }

    /// <summary>
    /// Walkout Rollback.
    /// </summary>
    /// <param name="statementNum">The statementNum.</param>
    /// <param name="eob">if set to <c>true</c> [eob].</param>
    public void WalkoutRollback(int statementNum, bool eob) { }

    #endregion
    #region IProviderCallback Members

    /// <summary>
    /// Empty handlers: the provider service may call these through the duplex channel, and each one
    /// does nothing.
    /// </summary>
    public void ProviderPagingStarted() { }

    public void ProviderPagingCompleted() { }

    public void ProviderPageRetrieved(List<Provider> list) { }

    public void ProviderPagingAborted(Patterson.Services.ServiceUtils.ServiceException exception) { }

    /// <summary>
    /// Called when the provider is updated.
    /// </summary>
    /// <param name="provider">The provider.</param>
    public void ProviderUpdated(Provider provider)
    {
        
    }

    /// <summary>
    /// Called when the provider is created.
    /// </summary>
    /// <param name="provider">The provider.</param>
    public void ProviderCreated(Provider provider)
    {
        
    }

    /// <summary>
    /// Called when the provider is deleted.
    /// </summary>
    /// <param name="provider">The provider.</param>
    public void ProviderDeleted(Provider provider)
    {
        
    }

    /// <summary>
    /// Called when the provider service reports a fault.
    /// </summary>
    /// <param name="exception">The exception.</param>
    public void ProviderServiceFaulted(Patterson.PTCBaseObjects.SharedObjects.ServiceException exception)
    {
    }

    #endregion

    #region IPatientCallback Members

    /// <summary>
    /// Empty handlers for calls the patient service may make through the duplex channel.
    /// </summary>
    public void PagingStarted() { }

    public void PagingCompleted() { }

    public void PagingAborted(Patterson.Services.ServiceUtils.ServiceException exception) { }

    public void PageRetrieved(List<Patterson.Services.PatientService.Patient> list) { }

    public void PatientCreated(Patterson.Services.PatientService.Patient patient) { }

    public void PatientUpdated(Patterson.Services.PatientService.Patient patient) { }

    public void PatientDeleted(Patterson.Services.PatientService.Patient patient) { }

    public void PatientServiceFaulted(Patterson.PTCBaseObjects.SharedObjects.ServiceException exception)
    {
    }

    #endregion

    #region IUnassignedCreditsCallback Members

    /// <summary>
    /// Progress reports from the auto-assign call arrive here and are ignored.
    /// </summary>
    public void UpdateUnassignedCreditProgress(string message, int current, int total, int percentage, bool negativeBalanceFlag)
    {
        
    }

    # endregion
}
