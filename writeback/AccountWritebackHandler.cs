/*
 * Turns one Proclog request into a single accounting transaction, posted through duplex service
 * proxies whose callback context is this object. ProcessLog merges binding settings with the
 * encrypted configuration, opens accounting, provider and patient proxies, and checks the command
 * name. A payment is split across the patient's open charges as negative detail lines, and any
 * remainder goes on an unapplied line; the whole transaction is then created in one call. An
 * adjustment gets one unapplied detail line. When the guarantor's aged balance is zero or below,
 * the unassigned-credit service is then asked to auto-assign credits over the range of open
 * charges. Each private helper wraps one service call and retries it once after a timeout, and
 * every proxy is aborted before the method returns.
 */
using Eaglesoft.Writeback.Util;
using ESInfo;
using PatientDemographicImport;
using Patterson.PTCBaseObjects.SharedObjects;
using Patterson.Services.AccountService;
using Patterson.Services.Base;
using Patterson.Services.PatientService;
using Patterson.Services.ProviderService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

/// <summary>
/// The four callback interfaces let `this` serve as the InstanceContext for every proxy opened in
/// ProcessLog. All callback methods are empty, so notifications pushed by the services are ignored.
/// </summary>
public sealed class AccountWritebackHandler : IAccountingCallback, IProviderCallback, IPatientCallback, IUnassignedCreditsCallback
{
    /// <summary>
    /// The accounting, provider and patient proxies are reassigned on every ProcessLog call and
    /// aborted at its end. They are passed by ref into the retry helpers.
    /// </summary>
    private IAccountingService accService;
    private IProviderService prov_service;
    private IPatientService patientService;
    /// <summary>
    /// Holds the whole ClientProxy, not just its Proxy, and is set only on the adjustment path
    /// where the aged balance is zero or below. It can therefore still be null at the final abort,
    /// which reads it with `?.`.
    /// </summary>
    private ClientProxy<IUnassignedCreditService> unCreditService;

    /// <summary>
    /// Returns one resource string when the command is not recognized. Otherwise it returns a
    /// resource prefix followed by the header's TranNum, which stays -1 unless the create call
    /// writes a number back through its ref argument.
    /// </summary>
    public string ProcessLog(Proclog epr)
    {
        LogWriter.WriteLog(ResourceStrings.eg(1417935582));
        ESEncryptedConfigurationData eSEncryptedConfigurationData = new ConfigurationReader().ReadConfiguration(CommandLineRunner.ConfigFilePath);
        AccountingCallbackHandler callbackHandler = new AccountingCallbackHandler();
        // TryApplyConfiguration runs before ReadBindingSettings, so the binding read next reflects
        // whatever configuration it applied.
        callbackHandler.TryApplyConfiguration();
        BindingInfo bindingSettings = callbackHandler.ReadBindingSettings();
        string result;
        // The certificate values go into static members of CertificateInfo, so they stay in effect
        // for the rest of the process. When the flag is false, nothing is written and any earlier
        // static values remain.
        if (eSEncryptedConfigurationData.UseCertificateForTransport)
        {
            CertificateInfo.UseCertificateForTransportStatic = eSEncryptedConfigurationData.UseCertificateForTransport;
            CertificateInfo.SetStoreLocationFromString(eSEncryptedConfigurationData.ClientCertificateStoreLocation);
            CertificateInfo.SetStoreNameFromString(eSEncryptedConfigurationData.ClientCertificateStoreName);
            CertificateInfo.SetFindTypeFromString(eSEncryptedConfigurationData.ClientCertificateFindType);
            CertificateInfo.SetValidationModeFromString(eSEncryptedConfigurationData.ClientCertificateValidation);
            CertificateInfo.FindValueStatic = eSEncryptedConfigurationData.ClientCertificateFindValue;
            CertificateInfo.EndpointDnsIdentityStatic = eSEncryptedConfigurationData.EndpointDnsIdentity;
        }
        // Each of Binding, Host and Port falls back to the configuration file only when the
        // callback handler's value is null, empty or whitespace. For example, a Host of " " gives
        // way to the configured Host, while a Port of "9000" is kept. Software always comes from
        // the configuration's ApplicationName.
        BindingInfo binder = new BindingInfo
        {
            Binding = string.IsNullOrWhiteSpace(bindingSettings.Binding) ? eSEncryptedConfigurationData.Binding : bindingSettings.Binding,
            Host = string.IsNullOrWhiteSpace(bindingSettings.Host) ? eSEncryptedConfigurationData.Host : bindingSettings.Host,
            Port = string.IsNullOrWhiteSpace(bindingSettings.Port) ? eSEncryptedConfigurationData.PrimaryPort : bindingSettings.Port,
            Software = eSEncryptedConfigurationData.ApplicationName
        };
        // The proxies are opened before the command check, so even an unrecognized command opens
        // these three channels and then aborts them at the end.
        accService = new ClientProxy<IAccountingService>(ResourceStrings.eg(1417935516), new InstanceContext(this), binder, null, null, false).Proxy;
        prov_service = new ClientProxy<IProviderService>(ResourceStrings.eg(1417935524), new InstanceContext(this), binder, null, null, false).Proxy;
        patientService = new ClientProxy<IPatientService>(ResourceStrings.eg(1417935538), new InstanceContext(this), binder, null, null, false).Proxy;
        // The comparison lowercases only CommandName, and a null CommandName throws here, outside
        // any try block.
        if (!(epr.CommandName.ToLower() == ResourceStrings.eg(1417936317)))
        {
            LogWriter.WriteLog(ResourceStrings.eg(1417934567));
            result = ResourceStrings.eg(1417934522);
        }
        else
        {
            // A request counts as an adjustment only when it has an adjustment type and no pay
            // type. For example, AdjustmentType 3 with PaytypeId -1 is an adjustment, but
            // AdjustmentType 3 with PaytypeId 2 becomes a debit payment.
            bool isAdjustment = epr.AdjustmentType != -1 && epr.PaytypeId == -1;
            decimal amount = epr.Amount;
            // Only adjustments are made positive here. A negative payment keeps its sign in the
            // header, and the allocation loop takes the absolute value separately.
            if (isAdjustment && amount < 0m)
            {
                amount *= -1m;
            }
            string patientOrGuarantorId = epr.PatId;
            // The ids are compared case-insensitively. When the guarantor differs from the
            // patient, the guarantor's id is the one used for every unpaid-charge lookup below.
            if (epr.GuarId.ToLower() != epr.PatId.ToLower())
            {
                patientOrGuarantorId = epr.GuarId;
            }
            // An empty or null UserId falls back to the provider id. That value becomes the
            // header's UserId and the provider passed to CreateTransaction.
            string userId = string.IsNullOrEmpty(epr.UserId) ? epr.Prov : epr.UserId;
            // The collections target defaults to the request's provider. It is replaced only when
            // the rendering provider's record has a non-blank CollectionsGoTo.
            string collectionsGoTo = epr.Prov;
            Provider provider = new Provider();
            Provider renderingProvider = new Provider();
            try
            {
                this.GetProviderById(ref this.prov_service, epr.Prov, ref renderingProvider);
                bool hasCollectionsGoTo = !string.IsNullOrWhiteSpace(renderingProvider.CollectionsGoTo);
                if (hasCollectionsGoTo)
                {
                    collectionsGoTo = renderingProvider.CollectionsGoTo;
                }
            }
            catch (Exception ex2)
            {
                // A failed lookup is only logged, and collectionsGoTo keeps the provider id from
                // the request.
                LogWriter.WriteError(ResourceStrings.eg(1417934702), ex2.Message);
            }
            try
            {
                this.GetProviderById(ref this.prov_service, userId, ref provider);
            }
            catch (Exception ex6)
            {
                // After a failed lookup, null is what gets passed as the provider argument of
                // every CreateTransaction call below.
                provider = null;
                LogWriter.WriteError(ResourceStrings.eg(1417934606), ex6.Message);
            }
            // TranNum -1 marks the header as new, and CreateTransaction fills the real number in
            // through its ref parameter. AgingDate repeats ProcDate, and the guarantor is the
            // responsible party.
            TransactionHeader transactionHeader = new TransactionHeader
            {
                Amount = amount,
                Description = epr.ProcNote,
                TranDate = epr.ProcDate,
                TranType = (isAdjustment ? TransactionType.Adjustment : TransactionType.DebitPayment),
                PaytypeId = epr.PaytypeId,
                TranNum = -1,
                UserId = userId,
                Status = ResourceStrings.eg(1417935743),
                Impacts = ResourceStrings.eg(1417935735),
                AgingDate = new DateTime?(epr.ProcDate),
                RespPartyId = epr.GuarId,
                PracticeId = epr.PracticeId,
                AdjustmentType = epr.AdjustmentType
            };
            bool isApplyWalkout = epr.IsApplyWalkout;
            // For a walkout, the header takes the highest statement number among the unpaid
            // charges. For example, StatementNums 0, 12 and 7 filter to 12 and 7, sort descending,
            // and 12 is assigned. The check inside the loop repeats the filter, so in effect the
            // first element is taken. Any failure leaves StatementNum unset and is only logged.
            if (isApplyWalkout)
            {
                try
                {
                    List<TransactionHeader> unpaid = this.GetUnPaidDebitTransactionsByPatientIds(ref this.accService, patientOrGuarantorId);
                    List<TransactionHeader> chargesWithStatement = unpaid == null ? null : (from t in unpaid
                                                                             where t.StatementNum > 0
                                                                             orderby t.StatementNum descending
                                                                             select t).ToList<TransactionHeader>();
                    if (chargesWithStatement != null)
                    {
                        foreach (TransactionHeader current in chargesWithStatement)
                        {
                            if (current.StatementNum > 0)
                            {
                                transactionHeader.StatementNum = current.StatementNum;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteError(ResourceStrings.eg(1417934638), ex.Message);
                }
            }
            // Every step appends to this list, and the list is written as one joined log entry
            // after the outer try, even when a step failed.
            List<string> logLines = new List<string>();
            logLines.Add(string.Format(ResourceStrings.eg(1417935678), isApplyWalkout, transactionHeader.StatementNum));
            try
            {
                // A newly constructed header may have no DetailList, and both branches below add
                // to it.
                if (transactionHeader.DetailList == null)
                {
                    transactionHeader.DetailList = new List<TransactionDetail>();
                }
                logLines.Add(string.Format(ResourceStrings.eg(1417935860), isAdjustment));
                if (!isAdjustment)
                {
                    try
                    {
                        List<TransactionHeader> unpaid2 = this.GetUnPaidDebitTransactionsByPatientIds(ref this.accService, patientOrGuarantorId);
                        // Only charges with a positive balance are candidates. A null result from
                        // the service becomes an empty list.
                        List<TransactionHeader> openCharges = unpaid2?.Where(t => t.Balance > 0m).ToList<TransactionHeader>();
                        if (openCharges == null)
                        {
                            openCharges = new List<TransactionHeader>();
                        }
                        // The entry with TranNum -1 is appended after the real charges and acts as
                        // the catch-all. Whatever the real charges cannot absorb becomes one
                        // detail with AppliedTo -1.
                        openCharges.Add(new TransactionHeader
                        {
                            TranNum = -1
                        });
                        logLines.Add(string.Format(ResourceStrings.eg(1417935747), openCharges.Count));
                        // Worked example: amount 150 against balances 100 and 80 gives details
                        // -100 and -50, and the loop stops before the catch-all. Amount 250 gives
                        // -100, -80 and then -70 on the catch-all. An amount of 0 matches the
                        // first charge at once with a detail of 0.
                        decimal remaining = amount;
                        if (remaining < 0m)
                        {
                            remaining *= -1m;
                        }
                        bool fullyPlaced = false;
                        // Once the amount is fully placed, the loop breaks at the top of
                        // the next pass, so the detail for the current charge is still written.
                        foreach (TransactionHeader charge in openCharges)
                        {
                            if (fullyPlaced)
                            {
                                break;
                            }
                            try
                            {
                                decimal detailAmount = default(decimal);
                                // A balance equal to what remains also counts as fully placed. The
                                // whole remainder goes on this charge.
                                if (charge.Balance >= remaining)
                                {
                                    fullyPlaced = true;
                                    detailAmount = remaining;
                                }
                                else
                                {
                                    if (charge.TranNum == -1)
                                    {
                                        detailAmount = remaining;
                                        fullyPlaced = true;
                                    }
                                    else
                                    {
                                        detailAmount = charge.Balance;
                                        remaining -= charge.Balance;
                                        if (remaining <= 0m)
                                        {
                                            fullyPlaced = true;
                                        }
                                    }
                                }
                                Patterson.Services.PatientService.Patient patient = new Patterson.Services.PatientService.Patient();
                                // Amounts are stored as negative credits against the charge. A
                                // zero amount stays zero.
                                if (detailAmount > 0m)
                                {
                                    detailAmount *= -1m;
                                }
                                // These lookups repeat for every charge. A failure is only logged,
                                // and the detail then takes its names and practice ids from the
                                // empty objects created here.
                                Provider collectionsProvider = new Provider();
                                Provider detailProvider = new Provider();
                                try
                                {
                                    this.GetProviderById(ref this.prov_service, collectionsGoTo, ref collectionsProvider);
                                    this.GetProviderById(ref this.prov_service, epr.Prov, ref detailProvider);
                                    this.GetPatientById(ref this.patientService, epr.PatId, ref patient);
                                }
                                catch (Exception lookupException)
                                {
                                    LogWriter.WriteError(ResourceStrings.eg(1417934815), lookupException.Message);
                                }
                                // AppliedTo ties the detail to the charge's TranNum, or to -1 for
                                // the catch-all entry. The detail's own TranNum and DetailId stay
                                // -1 until the service creates them.
                                TransactionDetail transactionDetail = new TransactionDetail
                                {
                                    TranNum = -1,
                                    UserId = transactionHeader.UserId,
                                    Amount = detailAmount,
                                    AppliedTo = new int?(charge.TranNum),
                                    CollectionsGoTo = collectionsGoTo,
                                    CollectionsGoToProvName = collectionsProvider.FullName,
                                    DateEntered = transactionHeader.TranDate,
                                    DetailId = -1,
                                    LineNumber = -1,
                                    PatientId = epr.PatId,
                                    ProviderId = epr.Prov,
                                    ProviderName = detailProvider.FullName,
                                    ProviderPracticeId = detailProvider.PracticeId,
                                    PatientName = patient.PatientName,
                                    PatientFirstName = patient.FirstName,
                                    PatientPracticeId = patient.PracticeId,
                                    CurrentState = DataContractState.Added
                                };
                                transactionHeader.DetailList.Add(transactionDetail);
                                List<string> detailLog = new List<string>();
                                // This block only reads the existing charge for logging. Its empty
                                // catch keeps a lookup or formatting failure from stopping the
                                // allocation.
                                try
                                {
                                    TransactionHeader existingCharge = new TransactionHeader();
                                    this.GetTransactionByTranNum(ref this.accService, charge.TranNum, ref existingCharge);
                                    if (existingCharge.TranNum != -1)
                                    {
                                        if (transactionHeader.TranType == TransactionType.PrimaryInsurancePayment)
                                        {
                                            existingCharge.PaidPrimary += transactionDetail.Amount;
                                            logLines.Add(string.Format(ResourceStrings.eg(1417935801), existingCharge.PaidPrimary));
                                            this.UpdateTransaction(ref this.accService, ref existingCharge, transactionHeader.UserId, DateTime.Now, false, false, false);
                                        }
                                        else
                                        {
                                            if (transactionHeader.TranType == TransactionType.SecondaryInsurancePayment)
                                            {
                                                existingCharge.PaidSecondary += transactionDetail.Amount;
                                                logLines.Add(string.Format(ResourceStrings.eg(1417934860), existingCharge.PaidSecondary));
                                                this.UpdateTransaction(ref this.accService, ref existingCharge, transactionHeader.UserId, DateTime.Now, false, false, false);
                                            }
                                        }
                                        // Logs the DetailId of the charge's last detail line, or 0
                                        // when it has none.
                                        if (existingCharge.DetailList.Count > 0)
                                        {
                                            detailLog.Add(string.Format(ResourceStrings.eg(1417935067), existingCharge.DetailList[existingCharge.DetailList.Count - 1].DetailId));
                                        }
                                        else
                                        {
                                            detailLog.Add(string.Format(ResourceStrings.eg(1417935067), 0));
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Logs the DetailId of the detail just added, which is still
                                    // -1 at this point, followed by the charge number and the
                                    // signed detail amount.
                                    if (transactionHeader.DetailList.Count > 0)
                                    {
                                        detailLog.Add(string.Format(ResourceStrings.eg(1417935103), transactionHeader.DetailList[transactionHeader.DetailList.Count - 1].DetailId));
                                    }
                                    else
                                    {
                                        detailLog.Add(string.Format(ResourceStrings.eg(1417935103), 0));
                                    }
                                    detailLog.Add(string.Format(ResourceStrings.eg(1417934988), charge.TranNum));
                                    detailLog.Add(string.Format(ResourceStrings.eg(1417935000), detailAmount));
                                    logLines.Add(string.Format(ResourceStrings.eg(1417935015), string.Join(ResourceStrings.eg(1417935180), detailLog.ToArray())));
                                }
                                catch
                                {
                                }
                            }
                            catch (Exception ex3)
                            {
                                LogWriter.WriteError(ResourceStrings.eg(1417934815), ex3.Message);
                            }
                        }
                        // The transaction is created once, with every detail line built above. A
                        // TranNum of zero or below afterwards counts as failure, and the throw is
                        // caught and logged just below.
                        this.CreateTransaction(ref this.accService, ref transactionHeader, provider);
                        logLines.Add(string.Format(ResourceStrings.eg(1417935169), transactionHeader.TranNum, amount));
                        if (transactionHeader.TranNum <= 0)
                        {
                            throw new Exception(string.Format(ResourceStrings.eg(1417935115), epr.PatId));
                        }
                    }
                    catch (Exception ex4)
                    {
                        LogWriter.WriteError(ResourceStrings.eg(1417934847), ex4.Message);
                    }
                }
                else
                {
                    // The aged balance is looked up by GuarId, not by the patient-or-guarantor id
                    // used elsewhere. This call has no retry wrapper, so any exception from it
                    // falls to the outer catch.
                    AgedBalance agedBalance = new AgedBalance();
                    this.accService.GetAgedBalanceByResponsibleParty(epr.GuarId, ref agedBalance);
                    logLines.Add(string.Format(ResourceStrings.eg(1417935297), agedBalance.Balance > 0m));
                    // A balance of zero or below takes the auto-assign path. A positive balance
                    // only creates the transaction.
                    bool noBalance = agedBalance.Balance <= 0m;
                    if (noBalance)
                    {
                        try
                        {
                            Patterson.Services.PatientService.Patient patient2 = new Patterson.Services.PatientService.Patient();
                            TransactionDetail transactionDetail2 = new TransactionDetail();
                            transactionDetail2.TranNum = transactionHeader.TranNum;
                            transactionDetail2.UserId = transactionHeader.UserId;
                            transactionDetail2.Amount = transactionHeader.Amount;
                            transactionDetail2.AppliedTo = new int?(-1);
                            transactionDetail2.CollectionsGoTo = collectionsGoTo;
                            Provider collectionsProvider2 = new Provider();
                            this.GetProviderById(ref this.prov_service, collectionsGoTo, ref collectionsProvider2);
                            transactionDetail2.CollectionsGoToProvName = collectionsProvider2.FullName;
                            transactionDetail2.DateEntered = transactionHeader.TranDate;
                            transactionDetail2.DetailId = -1;
                            transactionDetail2.LineNumber = -1;
                            transactionDetail2.PatientId = epr.PatId;
                            transactionDetail2.ProviderId = epr.Prov;
                            Provider provider3 = new Provider();
                            this.GetProviderById(ref this.prov_service, epr.Prov, ref provider3);
                            transactionDetail2.ProviderName = provider3.FullName;
                            transactionDetail2.ProviderPracticeId = provider3.PracticeId;
                            this.GetPatientById(ref this.patientService, epr.PatId, ref patient2);
                            transactionDetail2.PatientName = patient2.PatientName;
                            transactionDetail2.PatientFirstName = patient2.FirstName;
                            transactionDetail2.PatientPracticeId = patient2.PracticeId;
                            transactionDetail2.CurrentState = DataContractState.Added;
                            transactionHeader.DetailList.Add(transactionDetail2);
                            // Logs the DetailIds of every detail on the header, joined with a
                            // resource separator.
                            logLines.Add(string.Format(ResourceStrings.eg(1417935332), string.Join(ResourceStrings.eg(1417935234), transactionHeader.DetailList.Select(delegate (TransactionDetail d) { return d.DetailId; }).ToArray<int>())));
                            this.CreateTransaction(ref this.accService, ref transactionHeader, provider);
                            logLines.Add(string.Format(ResourceStrings.eg(1417935169), transactionHeader.TranNum, amount));
                            if (transactionHeader.TranNum <= 0)
                            {
                                throw new Exception(string.Format(ResourceStrings.eg(1417935115), epr.PatId));
                            }
                        }
                        catch (Exception ex6)
                        {
                            LogWriter.WriteError(ResourceStrings.eg(1417934751), ex6.Message);
                        }
                        // This re-read runs even when the create call above failed. It then looks
                        // again for open charges on the patient or guarantor.
                        Thread.Sleep(500);
                        List<TransactionHeader> unpaid3 = this.GetUnPaidDebitTransactionsByPatientIds(ref this.accService, patientOrGuarantorId);
                        List<TransactionHeader> openCharges = unpaid3?.Where(t => t.Balance > 0m).ToList<TransactionHeader>();
                        if (openCharges == null)
                        {
                            openCharges = new List<TransactionHeader>();
                        }
                        // With no open charges, the new transaction's own number is used as both
                        // ends of the assign range.
                        if (openCharges.Count <= 0)
                        {
                            openCharges.Add(new TransactionHeader
                            {
                                TranNum = transactionHeader.TranNum
                            });
                        }
                        logLines.Add(string.Format(ResourceStrings.eg(1417935747), openCharges.Count));
                        try
                        {
                            // The proxy is kept in the field so the final abort can close it. The
                            // range runs from the first to the last entry in the order the service
                            // returned them. For example, open charges 40, 55 and 61 give the
                            // range 40 to 61.
                            this.unCreditService = new ClientProxy<IUnassignedCreditService>(ResourceStrings.eg(1417935258), new InstanceContext(this), binder, null, null, false);
                            logLines.Add(string.Format(ResourceStrings.eg(1417935292), openCharges[0].TranNum, openCharges[openCharges.Count - 1].TranNum));
                            this.unCreditService.Proxy.AutoAssignUnassignedCredits(openCharges[0].TranNum, openCharges[openCharges.Count - 1].TranNum, false, DateTime.Now, transactionHeader.UserId);
                            Thread.Sleep(2000);
                        }
                        catch (Exception ex7)
                        {
                            LogWriter.WriteError(ResourceStrings.eg(1417934783), ex7.Message);
                        }
                    }
                    else
                    {
                        // With a positive aged balance, the adjustment is created with the same
                        // single unapplied detail, and no credits are auto-assigned.
                        try
                        {
                            Patterson.Services.PatientService.Patient patient3 = new Patterson.Services.PatientService.Patient();
                            TransactionDetail transactionDetail3 = new TransactionDetail();
                            transactionDetail3.TranNum = transactionHeader.TranNum;
                            transactionDetail3.UserId = transactionHeader.UserId;
                            transactionDetail3.Amount = transactionHeader.Amount;
                            transactionDetail3.AppliedTo = new int?(-1);
                            transactionDetail3.CollectionsGoTo = collectionsGoTo;
                            Provider collectionsProvider3 = new Provider();
                            this.GetProviderById(ref this.prov_service, collectionsGoTo, ref collectionsProvider3);
                            transactionDetail3.CollectionsGoToProvName = collectionsProvider3.FullName;
                            transactionDetail3.DateEntered = transactionHeader.TranDate;
                            transactionDetail3.DetailId = -1;
                            transactionDetail3.LineNumber = -1;
                            transactionDetail3.PatientId = epr.PatId;
                            transactionDetail3.ProviderId = epr.Prov;
                            Provider provider4 = new Provider();
                            this.GetProviderById(ref this.prov_service, epr.Prov, ref provider4);
                            transactionDetail3.ProviderName = provider4.FullName;
                            transactionDetail3.ProviderPracticeId = provider4.PracticeId;
                            this.GetPatientById(ref this.patientService, epr.PatId, ref patient3);
                            transactionDetail3.PatientName = patient3.PatientName;
                            transactionDetail3.PatientFirstName = patient3.FirstName;
                            transactionDetail3.PatientPracticeId = patient3.PracticeId;
                            transactionDetail3.CurrentState = DataContractState.Added;
                            transactionHeader.DetailList.Add(transactionDetail3);
                            logLines.Add(string.Format(ResourceStrings.eg(1417935332), string.Join(ResourceStrings.eg(1417935234), transactionHeader.DetailList.Select(delegate (TransactionDetail d) { return d.DetailId; }).ToArray<int>())));
                            this.CreateTransaction(ref this.accService, ref transactionHeader, provider);
                            logLines.Add(string.Format(ResourceStrings.eg(1417935169), transactionHeader.TranNum, amount));
                            if (transactionHeader.TranNum <= 0)
                            {
                                throw new Exception(string.Format(ResourceStrings.eg(1417935115), epr.PatId));
                            }
                        }
                        catch (Exception ex8)
                        {
                            LogWriter.WriteError(ResourceStrings.eg(1417933919), ex8.Message);
                        }
                    }
                }
            }
            catch (Exception ex5)
            {
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417934459), transactionHeader.TranNum), ex5.Message + ResourceStrings.eg(1417934354) + ex5?.InnerException?.Message);
            }
            LogWriter.WriteLog(string.Format(ResourceStrings.eg(1417934393), string.Join(ResourceStrings.eg(1417934544), logLines?.ToArray())));
            LogWriter.WriteLog(ResourceStrings.eg(1417934567));
            // transactionHeader is never null here, so the result always carries its TranNum,
            // which may still be -1.
            result = ResourceStrings.eg(1417934505) + transactionHeader?.TranNum;
        }
        // Aborts every proxy, including the unassigned-credit one, which is passed as null when it
        // was never created.
        Util.AbortChannels(accService, prov_service, patientService, unCreditService?.Proxy);
        return result;
    }

    /// <summary>
    /// This and the other interface methods below are empty, so paging, update and progress
    /// notifications from the services have no effect here.
    /// </summary>
    public void TransactionPagingStarted()
    {
    }

    public void TransactionPagingCompleted(string matrix)
    {
    }

    public void CreditsProcessingCompleted()
    {
    }

    public void TransactionPagingAborted(string matrix)
    {
    }

    public void TransactionPageRetrieved(List<TransactionHeader> transactions, string matrix)
    {
    }

    public void CreditsPageRetrieved(List<TransactionHeader> transactions)
    {
    }

    public void TransactionUpdated(List<TransactionHeader> transactions, bool transferPatientSharedGroup)
    {
    }

    public void WalkoutRollback(int tranNum, bool hasOverridePermission)
    {
    }

    public void ProviderPagingStarted()
    {
    }

    public void ProviderPagingCompleted()
    {
    }

    public void ProviderPageRetrieved(List<Provider> providers)
    {
    }

    public void ProviderUpdated(Provider provider)
    {
    }

    public void ProviderCreated(Provider provider)
    {
    }

    public void ProviderDeleted(Provider provider)
    {
    }

    public void ProviderPagingAborted(ServiceException error)
    {
    }

    public void PagingStarted()
    {
    }

    public void PagingCompleted()
    {
    }

    public void PageRetrieved(List<Patterson.Services.PatientService.Patient> patients)
    {
    }

    public void PatientCreated(Patterson.Services.PatientService.Patient patient)
    {
    }

    public void PatientUpdated(Patterson.Services.PatientService.Patient patient)
    {
    }

    public void PatientDeleted(Patterson.Services.PatientService.Patient patient)
    {
    }

    public void PagingAborted(ServiceException error)
    {
    }

    /// <summary>
    /// Progress reports from the auto-assign request are ignored as well. ProcessLog waits a fixed
    /// two seconds instead.
    /// </summary>
    public void UpdateUnassignedCreditProgress(string matrix, int currentIndex, int totalTransactionsToAssign, int totalTransactionsAssigned, bool overridePermissions)
    {
    }

    /// <summary>
    /// Each helper below follows the same pattern: one retry after a two-second pause on
    /// TimeoutException. A second timeout is logged and swallowed, and any other exception
    /// propagates to the caller. The header passed by ref receives whatever the service writes
    /// back.
    /// </summary>
    private void UpdateTransaction(ref IAccountingService service, ref TransactionHeader tran, string userId, DateTime date, bool applyWalkOut, bool onlyOutStanding, bool withParent)
    {
        bool retried = false;
        while (true)
        {
            try
            {
                service.UpdateTransaction(ref tran, userId, date, applyWalkOut, onlyOutStanding, withParent);
            }
            catch (TimeoutException ex)
            {
                if (!retried)
                {
                    retried = true;
                    Thread.Sleep(2000);
                    continue;
                }
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417933951), tran?.TranNum), ex.Message);
            }
            break;
        }
    }

    /// <summary>
    /// On a second timeout, transaction keeps the object the caller passed in. ProcessLog's TranNum
    /// check then sees the default it started with.
    /// </summary>
    private void GetTransactionByTranNum(ref IAccountingService service, int tranNumber, ref TransactionHeader transaction)
    {
        bool retried = false;
        while (true)
        {
            try
            {
                service.GetTransactionByTranNum(tranNumber, ref transaction);
            }
            catch (TimeoutException ex)
            {
                if (!retried)
                {
                    retried = true;
                    Thread.Sleep(2000);
                    continue;
                }
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417933841), tranNumber), ex.Message);
            }
            break;
        }
    }

    /// <summary>
    /// Returns the service's list unchanged, which callers treat as possibly null. After a second
    /// timeout, it returns an empty list instead.
    /// </summary>
    private List<TransactionHeader> GetUnPaidDebitTransactionsByPatientIds(ref IAccountingService service, string patientIds)
    {
        bool retried = false;
        while (true)
        {
            try
            {
                return service.GetUnPaidDebitTransactionsByPatientIds(patientIds);
            }
            catch (TimeoutException ex)
            {
                if (!retried)
                {
                    retried = true;
                    Thread.Sleep(2000);
                    continue;
                }
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417934045), patientIds), ex.Message);
                return new List<TransactionHeader>();
            }
        }
    }

    /// <summary>
    /// After a second timeout, the caller sees whatever TranNum the header then holds. ProcessLog's
    /// check for a number of zero or below turns a header still at -1 into a logged failure.
    /// </summary>
    private void CreateTransaction(ref IAccountingService service, ref TransactionHeader transaction, Provider provider)
    {
        bool retried = false;
        while (true)
        {
            try
            {
                service.CreateTransaction(ref transaction, provider);
            }
            catch (TimeoutException ex)
            {
                if (!retried)
                {
                    retried = true;
                    Thread.Sleep(2000);
                    continue;
                }
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417933978), transaction?.RespPartyId), ex.Message);
            }
            break;
        }
    }

    /// <summary>
    /// After a second timeout, the caller keeps the empty Patient it passed in. Its name fields
    /// then flow into the detail line as they are.
    /// </summary>
    private void GetPatientById(ref IPatientService service, string id, ref Patterson.Services.PatientService.Patient patient)
    {
        bool retried = false;
        while (true)
        {
            try
            {
                service.GetPatientById(id, ref patient);
            }
            catch (TimeoutException ex)
            {
                if (!retried)
                {
                    retried = true;
                    Thread.Sleep(2000);
                    continue;
                }
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417934156), id), ex.Message);
            }
            break;
        }
    }

    /// <summary>
    /// After a second timeout, the caller keeps the Provider it passed in. ProcessLog then reads
    /// FullName, PracticeId or CollectionsGoTo from that unfilled object.
    /// </summary>
    private void GetProviderById(ref IProviderService service, string id, ref Provider provider)
    {
        bool retried = false;
        while (true)
        {
            try
            {
                service.GetProviderById(id, ref provider);
            }
            catch (TimeoutException ex)
            {
                if (!retried)
                {
                    retried = true;
                    Thread.Sleep(2000);
                    continue;
                }
                LogWriter.WriteError(string.Format(ResourceStrings.eg(1417934177), id), ex.Message);
            }
            break;
        }
    }
}
