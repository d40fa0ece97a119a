// Stand-in for the PMS services: the accounting and unassigned-credit service contracts.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Patterson.Services.Base;
using Patterson.Services.ProviderService;

namespace Patterson.Services.AccountService
{
    /// <summary>
    /// Kinds of ledger transactions.
    /// </summary>
    public enum TransactionType
    {
        Procedure = 0,
        Sundry = 1,
        DebitPayment = 2,
        PrimaryInsurancePayment = 3,
        SecondaryInsurancePayment = 4,
        InsuranceCredit = 5,
        Adjustment = 6,
        WriteOff = 7
    }

    /// <summary>
    /// A ledger transaction with its detail lines.
    /// </summary>
    [DataContract]
    public class TransactionHeader
    {
        [DataMember] public int TranNum { get; set; }
        [DataMember] public TransactionType TranType { get; set; }
        [DataMember] public bool Adjustment { get; set; }
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public decimal Balance { get; set; }
        [DataMember] public decimal PaidPrimary { get; set; }
        [DataMember] public decimal PaidSecondary { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public DateTime TranDate { get; set; }
        [DataMember] public DateTime? TransactionDate { get; set; }
        [DataMember] public DateTime? AgingDate { get; set; }
        [DataMember] public int PaytypeId { get; set; }
        [DataMember] public int AdjustmentType { get; set; }
        [DataMember] public string UserId { get; set; }
        [DataMember] public string Status { get; set; }
        [DataMember] public string Impacts { get; set; }
        [DataMember] public string RespPartyId { get; set; }
        [DataMember] public short PracticeId { get; set; }
        [DataMember] public int StatementNum { get; set; }
        [DataMember] public List<TransactionDetail> DetailList { get; set; }
    }

    /// <summary>
    /// One line of a transaction, applied to another transaction or left unapplied (AppliedTo -1).
    /// </summary>
    [DataContract]
    public class TransactionDetail
    {
        [DataMember] public int DetailId { get; set; }
        [DataMember] public int TranNum { get; set; }
        [DataMember] public int LineNumber { get; set; }
        [DataMember] public decimal Amount { get; set; }
        [DataMember] public int? AppliedTo { get; set; }
        [DataMember] public string UserId { get; set; }
        [DataMember] public DateTime DateEntered { get; set; }
        [DataMember] public string CollectionsGoTo { get; set; }
        [DataMember] public string CollectionsGoToProvName { get; set; }
        [DataMember] public string PatientId { get; set; }
        [DataMember] public string PatientName { get; set; }
        [DataMember] public string PatientFirstName { get; set; }
        [DataMember] public short PatientPracticeId { get; set; }
        [DataMember] public string ProviderId { get; set; }
        [DataMember] public string ProviderName { get; set; }
        [DataMember] public short ProviderPracticeId { get; set; }
        [DataMember] public DataContractState CurrentState { get; set; }
    }

    /// <summary>
    /// The balance owed by a responsible party.
    /// </summary>
    [DataContract]
    public class AgedBalance
    {
        [DataMember] public decimal Balance { get; set; }
    }

    /// <summary>
    /// Reads and writes ledger transactions.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IAccountingCallback))]
    public interface IAccountingService
    {
        [OperationContract]
        void GetTransactionByTranNum(int tranNum, ref TransactionHeader transaction);

        [OperationContract]
        List<TransactionHeader> GetUnPaidDebitTransactionsByPatientIds(string patientIds);

        [OperationContract]
        void UpdateTransaction(ref TransactionHeader transaction, string userId, DateTime date, bool applyWalkout, bool onlyOutstanding, bool withParent);

        [OperationContract]
        void CreateTransaction(ref TransactionHeader transaction, Provider owner);

        [OperationContract]
        void GetAgedBalanceByResponsibleParty(string responsiblePartyId, ref AgedBalance agedBalance);
    }

    /// <summary>
    /// Callbacks of the accounting service.
    /// </summary>
    public interface IAccountingCallback
    {
        [OperationContract(IsOneWay = true)]
        void TransactionUpdated(List<TransactionHeader> transactions, bool statusChanged);
    }

    /// <summary>
    /// Applies unassigned credits to open charges.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IUnassignedCreditsCallback))]
    public interface IUnassignedCreditService
    {
        [OperationContract]
        void AutoAssignUnassignedCredits(int fromTranNum, int toTranNum, bool overridePermissions, DateTime date, string userId);
    }

    /// <summary>
    /// Callbacks of the unassigned-credit service.
    /// </summary>
    public interface IUnassignedCreditsCallback
    {
        [OperationContract(IsOneWay = true)]
        void UpdateUnassignedCreditProgress(string message, int current, int total, int percentage, bool negativeBalanceFlag);
    }
}
