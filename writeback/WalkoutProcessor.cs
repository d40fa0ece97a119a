/*
 * Turns one proc-log command into a new accounting transaction on remote accounting, provider and
 * patient services, and returns a short text naming the resulting TranNum.
 * ProcessWalkoutTransaction reads the configuration and binding settings, opens duplex service
 * proxies whose callbacks point back at this object, and then builds a TransactionHeader with one
 * or more TransactionDetail lines. A non-write-off credit is spread over the payer's unpaid
 * debits. A write-off gets a single unapplied detail, and when the guarantor's aged balance is not
 * positive, unassigned credits are auto-assigned afterward. Each service failure is logged with a
 * running error number rather than thrown, and all channels are aborted before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using Eaglesoft.Writeback.Util;

using ESInfo;

using Patterson.PTCBaseObjects.SharedObjects;
using Patterson.Services.AccountService;
using Patterson.Services.Base;
using Patterson.Services.PatientService;
using Patterson.Services.ProviderService;

using PatientDemographicImport;

/// <summary>
/// Application specific Command plug-in.
/// </summary>
public sealed class WalkoutProcessor : IAccountingCallback, IProviderCallback, IPatientCallback, IUnassignedCreditsCallback
{
    /// <summary>
    /// Service proxies are created anew on every ProcessWalkoutTransaction call and are kept in
    /// fields only so the method's steps can share them and abort them at the end.
    /// </summary>
    private ClientProxy<IAccountingService> _accountingProxy;
    private ClientProxy<IProviderService> _providerProxy;
    private ClientProxy<IPatientService> _patientProxy;
    /// <summary>
    /// Created only in the write-off path where the aged balance is not positive, so it can still
    /// be null, or left over from an earlier call, when the channels are aborted.
    /// </summary>
    private ClientProxy<IUnassignedCreditService> _unassignedCreditProxy;

    /// <summary>
    /// Does no setup; all connections are made inside ProcessWalkoutTransaction.
    /// </summary>
    public WalkoutProcessor()
    {
    }

    /// <summary>
    /// Entry point for the plug-in.
    /// Passed in is a Proc Log passed from PTC.
    /// </summary>
    /// <param name="command">PTC Writeback Proc Log</param>
    /// <returns>Log text.</returns>
    public string ProcessWalkoutTransaction(Proclog command)
    {
        // The header is assigned only inside the credit branch; the skip branch returns without
        // touching it.
        TransactionHeader transHeader;

        // transDetail serves the matched-debit loop and the write-off path with a non-positive
        // balance, while transDetail2 serves only the write-off path with a positive aged balance.
        TransactionDetail transDetail, transDetail2;
        // Debug lines are collected here and written as one log entry near the end, so nothing in
        // this list reaches the log if the method throws first.
        List<string> logList = new List<string>();

        LogWriter.WriteLog("DEBUG: Entering PluginCommandAccountLogic.doCommand");

        // Used only to number error messages: each "(errorCount += 1)" both increments it and
        // prints the new value, giving ERROR 1, ERROR 2, and so on.
        int errorCount = 0;

        // The configuration path comes from CommandLineRunner, so that value must be set before
        // this method runs.
        ConfigurationReader configReader = new ConfigurationReader();
        ESEncryptedConfigurationData _configurationData = configReader.ReadConfiguration(CommandLineRunner.ConfigFilePath);

        // The callback handler's binding settings take precedence over the configuration file
        // field by field, as shown in the BindingInfo built below.
        AccountingCallbackHandler callbackHandler = new AccountingCallbackHandler();
        callbackHandler.TryApplyConfiguration();
        BindingInfo existingBindingInfo = callbackHandler.ReadBindingSettings();

        // CertificateInfo is set through static members, so once a call enables certificate
        // transport these values persist for later calls in the same process, even if a later
        // configuration has the flag off.
        if (_configurationData.UseCertificateForTransport)
        {
            CertificateInfo.UseCertificateForTransportStatic = _configurationData.UseCertificateForTransport;
            CertificateInfo.SetStoreLocationFromString(_configurationData.ClientCertificateStoreLocation);
            CertificateInfo.SetStoreNameFromString(_configurationData.ClientCertificateStoreName);
            CertificateInfo.SetFindTypeFromString(_configurationData.ClientCertificateFindType);
            CertificateInfo.SetValidationModeFromString(_configurationData.ClientCertificateValidation);
            CertificateInfo.FindValueStatic = _configurationData.ClientCertificateFindValue;
            CertificateInfo.EndpointDnsIdentityStatic = _configurationData.EndpointDnsIdentity;
        }

        // Each of Binding, Host and Port uses the callback handler's value unless that value is
        // null or whitespace. For example, a blank stored Host with a configured Host yields the
        // configured Host, and Port falls back to PrimaryPort. Software always comes from
        // ApplicationName.
        BindingInfo _bindingInfo = new BindingInfo
        {
            Binding = string.IsNullOrWhiteSpace(existingBindingInfo.Binding) ? _configurationData.Binding : existingBindingInfo.Binding,
            Host = string.IsNullOrWhiteSpace(existingBindingInfo.Host) ? _configurationData.Host : existingBindingInfo.Host,
            Port = string.IsNullOrWhiteSpace(existingBindingInfo.Port) ? _configurationData.PrimaryPort : existingBindingInfo.Port,
            Software = _configurationData.ApplicationName
        };

        // InstanceContext(this) registers this object as the duplex callback target, which is why
        // the class implements the callback interfaces with empty bodies.
        this._accountingProxy = new ClientProxy<IAccountingService>("AccountingService", new InstanceContext(this), _bindingInfo, null, null, false);
        this._providerProxy = new ClientProxy<IProviderService>("ProviderService", new InstanceContext(this), _bindingInfo, null, null, false);
        this._patientProxy = new ClientProxy<IPatientService>("PatientService", new InstanceContext(this), _bindingInfo, null, null, false);

        // The name match ignores case through ToLower. Any other command skips all accounting
        // work, but the three proxies above have already been created and are aborted in the else
        // branch.
        if (command.CommandName.ToLower() == "accountcreditinsurancewriteback")
        {
            // A command counts as a write-off when an adjustment type is given (not -1) and no pay
            // type is given (PaytypeId -1). For example, AdjustmentType 4 with PaytypeId -1 is a
            // write-off, while PaytypeId 2 makes it an insurance credit whatever the adjustment
            // type.
            bool isWriteOff = command.AdjustmentType != -1 && command.PaytypeId == -1;

            decimal adjustmentAmount = command.Amount;

            // Only write-off amounts are forced positive, so -50 becomes 50. An insurance credit
            // keeps its sign on the header, and its per-debit split below works on the absolute
            // value.
            if (isWriteOff && adjustmentAmount < 0)
            {
                adjustmentAmount *= -1;
            }
            // The comparison ignores case, so the guarantor id replaces the patient id only when
            // they truly differ. This id is the key for every unpaid-debit query that follows.
            string patientOrGuar = command.PatId;
            if (command.GuarId.ToLower() != command.PatId.ToLower())
                patientOrGuar = command.GuarId;

            // An empty UserId falls back to the rendering provider id, which is then used as the
            // posting user.
            string userID = string.IsNullOrEmpty(command.UserId) ? command.Prov : command.UserId;
            short practiceId = command.PracticeId;

            // Defaults to the rendering provider and is replaced by that provider's
            // CollectionsGoTo when the lookup succeeds and the value is non-blank.
            string collectionsGoTo = command.Prov;

            Provider user = new Provider();
            Provider renderingProvider = new Provider();

            try
            {
                // If this lookup fails, the error is logged and collectionsGoTo stays equal to
                // command.Prov.
                this._providerProxy.Proxy.GetProviderById(command.Prov, ref renderingProvider);

                if (!string.IsNullOrWhiteSpace(renderingProvider.CollectionsGoTo))
                {
                    collectionsGoTo = renderingProvider.CollectionsGoTo;
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
            }
            try
            {
                // The result is passed to every CreateTransaction call below.
                this._providerProxy.Proxy.GetProviderById(userID, ref user);
            }
            catch (Exception e)
            {
                // On a failed lookup the user becomes null, and that null is what
                // CreateTransaction later receives.
                user = null;
                LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
            }
            // PTC uses a negative value to indicate a payment (i.e. DebitAmount and TranAmount) 
            transHeader = new TransactionHeader
            {
                Amount = adjustmentAmount,
                Description = command.ProcNote,
                TranDate = command.ProcDate,
                TranType = isWriteOff ? TransactionType.WriteOff : TransactionType.InsuranceCredit,
                PaytypeId = command.PaytypeId,
                TranNum = -1, // Signifies it is a new transaction
                UserId = userID,
                Status = "N",
                Impacts = "C",
                AgingDate = command.ProcDate,
                RespPartyId = command.GuarId, 
                PracticeId = practiceId,
                AdjustmentType = command.AdjustmentType
            };

            // Only in walkout mode does the header get a statement number; otherwise StatementNum
            // keeps whatever value the new header has.
            bool walkout = command.IsApplyWalkout;
            if (walkout)
            {
                try
                {
                    //retrieve latest statement num & set on walkout
                    //use debit transactions order by transId because Statement date is not initially set                                
                    List<TransactionHeader> debits = this._accountingProxy.Proxy.GetUnPaidDebitTransactionsByPatientIds(patientOrGuar)?.Where(dt => dt.TransactionDate.Value.Date <= System.DateTime.Now.Date).OrderByDescending(dt => dt.TranNum).ToList();
                    // The null-conditional query yields null when the service returns null, and
                    // then no statement number is set.
                    if (debits != null)
                    {
                        foreach (TransactionHeader _debit in debits)
                        {
                            // The debits are sorted by descending TranNum, so the newest debit
                            // with a positive statement number wins. For example, debits 90
                            // (StatementNum 0) and 85 (StatementNum 12) give 12.
                            if (_debit.StatementNum > 0)
                            {
                                transHeader.StatementNum = _debit.StatementNum;
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
                }
            }

            // This entry is written whether or not walkout mode found a statement number.
            logList.Add("--->DEBUG: Is Apply Walkout (IsApplyWalkout): " + walkout + ", Statement Date(StatementNum): " + transHeader.StatementNum);
            //Tran Detail Adding
            try
            {
                // The header starts from an object initializer that does not set DetailList, so
                // the list is created here before details are added.
                if (transHeader.DetailList == null)
                    transHeader.DetailList = new List<TransactionDetail>();
                logList.Add("--->DEBUG: isWriteOff " + isWriteOff);
                if (!isWriteOff)
                {
                    try
                    {
                        // Only non-adjustment debits are candidates for applying an insurance
                        // credit; adjustment debits are used in the write-off path instead.
                        List<TransactionHeader> matchingTransactions = this._accountingProxy.Proxy.GetUnPaidDebitTransactionsByPatientIds(patientOrGuar)?.Where(t => t.Adjustment == false).ToList();
                        if (matchingTransactions == null)
                        {
                            matchingTransactions = new List<TransactionHeader>();
                        }

                        // A placeholder with TranNum -1 is always appended last. Whatever amount
                        // the real debits do not absorb lands on it as a detail applied to -1.
                        matchingTransactions.Add(new TransactionHeader { TranNum = -1 });

                        logList.Add("--->DEBUG: Matching Transactions: " + matchingTransactions.Count);
                        //CALCULATE AMOUNT TO DEDUCT FROM EACH PAYMENT
                        decimal amount = adjustmentAmount;
                        if (amount < 0)
                            amount *= -1;

                        // Once set, the loop stops before the next debit, so no later debit gets a
                        // detail.
                        bool goneOver = false;

                        foreach (TransactionHeader t in matchingTransactions)
                        {
                            if (goneOver)
                                break;

                            try
                            {
                                //get amount to pay
                                decimal newAmount;
                                // A debit whose balance covers the rest takes all of it and ends
                                // the loop. For example, a credit of 100 against balances 30 and
                                // 50 gives details of -30 and -50, and then the placeholder takes
                                // the remaining -20.
                                if (t.Balance >= amount)
                                {
                                    goneOver = true;
                                    newAmount = amount;
                                }
                                else
                                {
                                    // On the placeholder both branches give the whole remainder,
                                    // so the loop always ends there at the latest.
                                    if (t.TranNum == -1)
                                    {
                                        newAmount = amount;
                                        goneOver = true;
                                    }
                                    else
                                    {
                                        // A partial debit is paid off in full and the rest carries
                                        // forward; if the remainder reaches zero or below, the
                                        // loop stops after this debit.
                                        newAmount = t.Balance;
                                        amount -= t.Balance;
                                        if (amount <= 0)
                                            goneOver = true;
                                    }
                                }

                                //get Patient and Provider Names
                                Patient patient = new Patient();

                                // Detail amounts are stored as negatives, so a positive share of
                                // 30 becomes -30.
                                if (newAmount > 0)
                                    newAmount *= -1;

                                Provider cgtProvider = new Provider();
                                // These lookups repeat for each matched debit. If any of them
                                // throws, that debit gets no detail, and the loop continues after
                                // the error is logged.
                                this._providerProxy.Proxy.GetProviderById(collectionsGoTo, ref cgtProvider);

                                Provider insProvider = new Provider();
                                this._providerProxy.Proxy.GetProviderById(command.Prov, ref insProvider);

                                this._patientProxy.Proxy.GetPatientById(command.PatId, ref patient);
                                //CREATE DETAIL
                                transDetail = new TransactionDetail
                                {
                                    TranNum = -1,
                                    UserId = transHeader.UserId,
                                    Amount = newAmount,
                                    AppliedTo = t.TranNum,
                                    CollectionsGoTo = collectionsGoTo,
                                    CollectionsGoToProvName = cgtProvider.FullName,
                                    DateEntered = transHeader.TranDate,
                                    DetailId = -1,
                                    LineNumber = -1,
                                    PatientId = command.PatId,
                                    ProviderId = command.Prov,
                                    ProviderName = insProvider.FullName,
                                    ProviderPracticeId = insProvider.PracticeId,
                                    PatientName = patient.PatientName,
                                    PatientFirstName = patient.FirstName,
                                    PatientPracticeId = patient.PracticeId,
                                    CurrentState = DataContractState.Added
                                };

                                //ADD DETAIL TO TRANSACTION
                                transHeader.DetailList.Add(transDetail);

                                // Holds only debug text for the log line built below; it does not
                                // affect posting.
                                List<string> key = new List<string>();
                                //UPDATE ORIGINAL TRANSACTION
                                try
                                {
                                    TransactionHeader info = new TransactionHeader();
                                    // The original transaction is reloaded by TranNum, which for
                                    // the placeholder is -1, and it is updated only when the
                                    // loaded header's TranNum is not -1.
                                    this._accountingProxy.Proxy.GetTransactionByTranNum(t.TranNum, ref info);
                                    if (info.TranNum != -1)
                                    {
                                        //increment paidprimary or paidsecondary on t
                                        if (transHeader.TranType == TransactionType.PrimaryInsurancePayment)
                                        {
                                            info.PaidPrimary += transDetail.Amount;
                                            logList.Add("--->DEBUG: Updating Original Transaction info.PaidPrimary: " + info.PaidPrimary);
                                            this._accountingProxy.Proxy.UpdateTransaction(ref info, transHeader.UserId, DateTime.Now, false, false, false);
                                        }
                                        else if (transHeader.TranType == TransactionType.SecondaryInsurancePayment)
                                        {
                                            info.PaidSecondary += transDetail.Amount;
                                            logList.Add("--->DEBUG: Updating Original Transaction info.PaidSecondary: " + info.PaidSecondary);
                                            this._accountingProxy.Proxy.UpdateTransaction(ref info, transHeader.UserId, DateTime.Now, false, false, false);
                                        }
                                        //update other information
                                        if (info.DetailList.Count > 0)
                                            key.Add("info.DetailId: " + info.DetailList[info.DetailList.Count - 1].DetailId);
                                        else
                                            key.Add("info.DetailId: " + 0);
                                    }
                                }
                                catch { }

                                try
                                {
                                    // The list always has at least the detail just added at this
                                    // point, so the else branch is a fallback only.
                                    if (transHeader.DetailList.Count > 0)
                                        key.Add("transHeader.DetailList[transHeader.DetailList.Count - 1].DetailId: " + transHeader.DetailList[transHeader.DetailList.Count - 1].DetailId);
                                    else
                                        key.Add("transHeader.DetailList[transHeader.DetailList.Count - 1].DetailId: " + 0);

                                    key.Add("tran.TranNum: " + t.TranNum);
                                    key.Add("newAmount: " + newAmount);
                                    logList.Add("--->DEBUG: " + string.Join(", ", key.ToArray()));
                                }
                                catch { }
                            }
                            catch (Exception e)
                            {
                                LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
                            }
                        }

                        // The header is passed by ref so the service can write the assigned
                        // TranNum back into it. A TranNum of zero or below is treated as a failure
                        // and thrown to the catch just below, which logs it.
                        this._accountingProxy.Proxy.CreateTransaction(ref transHeader, user);

                        logList.Add("--->DEBUG: Create Transaction (transHeader.TranNum, adjustmentAmount): " + transHeader.TranNum + ", " + adjustmentAmount);

                        if (transHeader.TranNum <= 0)
                            throw new Exception("Unable to create Insurance Writeback for patient " + command.PatId + ".");
                    }
                    catch (Exception e)
                    {
                        LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
                    }


                }
                else
                {
                    // Write-off path: the guarantor's aged balance decides whether auto-assignment
                    // of unassigned credits follows the creation.
                    AgedBalance ar = new AgedBalance();
                    this._accountingProxy.Proxy.GetAgedBalanceByResponsibleParty(command.GuarId, ref ar);

                    logList.Add("--->DEBUG: AgedBalance.Balance > 0: " + (ar.Balance > 0));

                    // With no positive balance, a single unapplied detail (AppliedTo -1) carrying
                    // the full header amount is created, and credits are auto-assigned afterward.
                    if (ar.Balance <= 0)
                    {
                        try
                        {
                            Patient patient = new Patient();

                            transDetail = new TransactionDetail();
                            // At this point the header still has TranNum -1, so the detail carries
                            // -1 until the service assigns a number.
                            transDetail.TranNum = transHeader.TranNum;
                            transDetail.UserId = transHeader.UserId;
                            transDetail.Amount = transHeader.Amount;
                            transDetail.AppliedTo = -1;
                            transDetail.CollectionsGoTo = collectionsGoTo;
                            Provider cgtProvider = new Provider();
                            this._providerProxy.Proxy.GetProviderById(collectionsGoTo, ref cgtProvider);
                            transDetail.CollectionsGoToProvName = cgtProvider.FullName;
                            transDetail.DateEntered = transHeader.TranDate;
                            transDetail.DetailId = -1;
                            transDetail.LineNumber = -1;
                            transDetail.PatientId = command.PatId;
                            transDetail.ProviderId = command.Prov;
                            Provider insProvider = new Provider();
                            this._providerProxy.Proxy.GetProviderById(command.Prov, ref insProvider);
                            transDetail.ProviderName = insProvider.FullName;

                            transDetail.ProviderPracticeId = insProvider.PracticeId;
                            this._patientProxy.Proxy.GetPatientById(command.PatId, ref patient);
                            transDetail.PatientName = patient.PatientName;
                            transDetail.PatientFirstName = patient.FirstName;
                            transDetail.PatientPracticeId = patient.PracticeId;
                            transDetail.CurrentState = DataContractState.Added;

                            transHeader.DetailList.Add(transDetail);

                            logList.Add("--->DEBUG: Transaction Details added: " + string.Join(",", transHeader.DetailList.Select(a => a.DetailId).ToArray()));
                            // This creation and the auto-assignment below have separate try
                            // blocks, so auto-assignment is still attempted after a failed create.
                            this._accountingProxy.Proxy.CreateTransaction(ref transHeader, user);

                            logList.Add("--->DEBUG: Create Transaction (transHeader.TranNum, adjustmentAmount): " + transHeader.TranNum + ", " + adjustmentAmount);

                            if (transHeader.TranNum <= 0)
                                throw new Exception("Unable to create Insurance Writeback for patient " + command.PatId + ".");
                        }
                        catch (Exception e)
                        {
                            LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
                        }

                        // Pauses half a second between creating the transaction and querying the
                        // unpaid adjustments.
                        Thread.Sleep(500);

                        // Find the most recent unpaid insurance payment for the patient or the guarantor and autoassign 
                        List<TransactionHeader> unPaidInsurancePayments = this._accountingProxy.Proxy.GetUnPaidDebitTransactionsByPatientIds(patientOrGuar)?.Where(t => t.Adjustment == true).ToList();

                        if (unPaidInsurancePayments == null)
                        {
                            unPaidInsurancePayments = new List<TransactionHeader>();
                        }

                        // With no unpaid adjustments, the range start and end both become the new
                        // transaction's TranNum, which is -1 or lower if creation failed.
                        if (unPaidInsurancePayments.Count <= 0)
                        {
                            unPaidInsurancePayments.Add(new TransactionHeader() { TranNum = transHeader.TranNum });
                        }

                        logList.Add("--->DEBUG: Matching Transactions: " + unPaidInsurancePayments.Count);

                        //then set the patient payment to the insurance payment in the unpaid credit proxy, that will auto generate transaction details
                        try
                        {
                            // This proxy is created only here, which is why the final abort
                            // reaches it through a null-conditional.
                            this._unassignedCreditProxy = new ClientProxy<IUnassignedCreditService>("UnassignedCreditService", new InstanceContext(this), _bindingInfo, null, null, false);
                            logList.Add("--->DEBUG: Autoassign Unassigned Credits (unPaidInsurancePayments[0].TranNum, unPaidInsurancePayments[unPaidInsurancePayments.Count - 1].TranNum): " + unPaidInsurancePayments[0].TranNum + ", " + unPaidInsurancePayments[unPaidInsurancePayments.Count - 1].TranNum);
                            // The range runs from the first to the last element of the list as
                            // returned, with no sorting applied.
                            this._unassignedCreditProxy.Proxy.AutoAssignUnassignedCredits(unPaidInsurancePayments[0].TranNum, unPaidInsurancePayments[unPaidInsurancePayments.Count - 1].TranNum, false, DateTime.Now, transHeader.UserId);
                            // Blocks for two seconds after the auto-assign request before the
                            // method continues to logging and channel cleanup.
                            Thread.Sleep(2000);
                        }
                        catch (Exception e)
                        {
                            LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
                        }
                    }
                    else
                    {
                        // With a positive aged balance the write-off is created with one unapplied
                        // detail and no auto-assignment.
                        try
                        {
                            Patient patient = new Patient();

                            transDetail2 = new TransactionDetail();
                            transDetail2.TranNum = transHeader.TranNum;
                            transDetail2.UserId = transHeader.UserId;
                            transDetail2.Amount = transHeader.Amount;
                            transDetail2.AppliedTo = -1;
                            transDetail2.CollectionsGoTo = collectionsGoTo;
                            Provider cgtProvider = new Provider();
                            this._providerProxy.Proxy.GetProviderById(collectionsGoTo, ref cgtProvider);
                            transDetail2.CollectionsGoToProvName = cgtProvider.FullName;
                            transDetail2.DateEntered = transHeader.TranDate;
                            transDetail2.DetailId = -1;
                            transDetail2.LineNumber = -1;
                            transDetail2.PatientId = command.PatId;
                            transDetail2.ProviderId = command.Prov;
                            Provider insProvider = new Provider();
                            this._providerProxy.Proxy.GetProviderById(command.Prov, ref insProvider);
                            transDetail2.ProviderName = insProvider.FullName;

                            transDetail2.ProviderPracticeId = insProvider.PracticeId;
                            this._patientProxy.Proxy.GetPatientById(command.PatId, ref patient);
                            transDetail2.PatientName = patient.PatientName;
                            transDetail2.PatientFirstName = patient.FirstName;
                            transDetail2.PatientPracticeId = patient.PracticeId;
                            transDetail2.CurrentState = DataContractState.Added;

                            transHeader.DetailList.Add(transDetail2);

                            logList.Add("--->DEBUG: Transaction Details added: " + string.Join(",", transHeader.DetailList.Select(a => a.DetailId).ToArray()));

                            this._accountingProxy.Proxy.CreateTransaction(ref transHeader, user);

                            logList.Add("--->DEBUG: Create Transaction (transHeader.TranNum, adjustmentAmount): " + transHeader.TranNum + ", " + adjustmentAmount);

                            if (transHeader.TranNum <= 0)
                                throw new Exception("Unable to create Insurance Writeback for patient " + command.PatId + ".");
                        }
                        catch (Exception e)
                        {
                            LogWriter.WriteError("ERROR " + (errorCount += 1) + ":", e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches whatever escapes the inner handlers, such as a failed aged-balance
                // lookup, and logs the header's TranNum at that moment, which is -1 if nothing was
                // created.
                LogWriter.WriteError("Error Writing Payment to LanriFen: TranNum=" + transHeader.TranNum, (e != null ? e.Message : null) + "Inner Exception:" + e?.InnerException?.Message);
            }

            // Joins all collected debug lines into a single log entry, one per line.
            LogWriter.WriteLog("DEBUG: Leaving PluginCommandAccountLogic() - Processed: " + string.Join("\r\n", logList?.ToArray()));


            LogWriter.WriteLog("DEBUG: Leaving PluginAccountPagingCommandLogic");

            // All channels are aborted rather than closed. The null-conditional covers the
            // unassigned-credit proxy, which exists only in the write-off path with no positive
            // balance.
            Util.AbortChannels(_accountingProxy.Proxy, _providerProxy.Proxy, _patientProxy.Proxy, _unassignedCreditProxy?.Proxy);
            // Returns the header's TranNum, which is -1 when no transaction was created.
            return "Lanrifen TranNum=" + transHeader?.TranNum;
        }
        else
        {
            // Skipped commands abort only the three proxies created above, since the
            // unassigned-credit proxy is never opened for them.
            LogWriter.WriteLog("DEBUG: Leaving PluginAccountPagingCommandLogic");
            Util.AbortChannels(_accountingProxy.Proxy, _providerProxy.Proxy, _patientProxy.Proxy);
            return "Lanrifen TranNum skipped - TranAmount does not represent a payment.";
        }
    }



    #region IAccountingCallback implementation

    /// <summary>
    /// This method will get called when transactions PaginatedReadStarted 
    /// </summary>
    public void TransactionPagingStarted()
    {
    }

    /// <summary>
    /// This method will get called when transactions PaginatedReadCompleted 
    /// </summary>
    /// <param name="name">empty string</param>
    public void TransactionPagingCompleted(string name)
    {
    }

    /// <summary>
    /// This method will get called when transactions PaginatedReadFinished
    /// </summary>
    public void TransactionPagingFinished()
    {
    }

    /// <summary>
    /// This method will get called when transactions PaginatedReadAborted
    /// </summary>
    /// <param name="name">empty string</param>
    public void TransactionPagingAborted(string name)
    {
    }    

    /// <summary>
    /// This method will get called when transactions PageRetrieved 
    /// </summary>
    /// <param name="transactions">List of transactions</param>
    /// <param name="name">search value</param>
    public void TransactionPageRetrieved(List<TransactionHeader> transactions, string name)
    {
    }

    /// <summary>
    /// This method will get called when job is refreshed.
    /// </summary>
    /// <param name="transactions">List of transactions</param>
    public void TransactionsRetrieved(List<TransactionHeader> transactions)
    {
    }

    /// <summary>
    /// This method will get called when a transaction is updated
    /// </summary>
    /// <param name="transactions">List of transactions</param>
    /// <param name="statusChanged">Notification as whether the transaction statuschanged</param>
    public void TransactionUpdated(List<TransactionHeader> transactions, bool statusChanged)
    {            
    }

    /// <summary>
    /// This method will get called on performing walkout rollback
    /// </summary>    
    /// <param name="tranNum">TranNum</param>
    /// <param name="statusChanged">Notification as whether the transaction statuschanged</param>
    public void WalkoutRollback(int tranNum, bool statusChanged)
    {
    }

    #endregion

    #region IProviderCallback implementation
    /// <summary>
    /// This method will get called when providers PagingStarted 
    /// </summary>
    public void ProviderPagingStarted()
    {
    }

    /// <summary>
    /// This method will get called when providers PagingCompleted 
    /// </summary>
    public void ProviderPagingCompleted()
    {

    }

    /// <summary>
    /// This method will get called when providers PageRetrieved 
    /// </summary>
    /// <param name="providers">List of providers</param>
    public void ProviderPageRetrieved(List<Provider> providers)
    {
    }

    /// <summary>
    /// This method will get called when provider gets updated.
    /// </summary>
    /// <param name="provider">provider instance that represents a modified Provider</param>
    public void ProviderUpdated(Provider provider)
    {
    }

    /// <summary>
    /// This method will get called when provider gets created.
    /// </summary>
    /// <param name="provider">provider instance that represents a modified Provider</param>
    public void ProviderCreated(Provider provider)
    {
    }

    /// <summary>
    /// This method will get called when provider gets deleted.
    /// </summary>
    /// <param name="provider">provider instance that represents a modified Provider</param>
    public void ProviderDeleted(Provider provider)
    {
    }

    /// <summary>
    /// This method will get called when providers Paginated Read gets aborted 
    /// </summary>
    public void ProviderPagingAborted(ServiceException exception)
    {
    }
    #endregion

    #region IPatientCallback implementation
    /// <summary>
    /// This method will get called when patients PagingStarted 
    /// </summary>
    public void PagingStarted()
    {
    }

    /// <summary>
    /// This method will get called when patients PagingCompleted 
    /// </summary>
    public void PagingCompleted()
    {
    }

    /// <summary>
    /// This method will get called when patients PageRetrieved 
    /// </summary>
    /// <param name="patients">List of patients</param>
    public void PageRetrieved(List<Patient> patients)
    {
    }

    /// <summary>
    /// This method will get called when patient is created.
    /// </summary>
    public void PatientCreated(Patient patient)
    {
    }

    /// <summary>
    /// This method will get called when patient is updated.
    /// </summary>
    public void PatientUpdated(Patient patient)
    {
    }

    /// <summary>
    /// This method will get called when patient gets deleted.
    /// </summary>
    public void PatientDeleted(Patient patient)
    {
    }

    /// <summary>
    /// This method will get called when patients Paginated Read gets aborted 
    /// </summary>
    public void PagingAborted(ServiceException exception)
    {
    }
    #endregion

    #region IUnassignedCreditsCallback implementation

    /// <summary>
    /// Progress reports from the auto-assignment service arrive here and are discarded; this
    /// object's other callbacks are empty as well.
    /// </summary>
    public void UpdateUnassignedCreditProgress(string creditName, int processedCount, int completedCount, int totalCount, bool abort)
    {
    }

    #endregion
}
