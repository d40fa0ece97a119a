using System;

namespace CommonClasses
{
    /// <summary>
    /// A patient from the PMS extract; the appointment members are set for today's appointments.
    /// </summary>
    public class PatientModel
    {
        public string PatID { get; set; } = "";
        public string GuarID { get; set; } = "";
        public string PracticeID { get; set; } = "";
        public string ProviderID { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        /// <summary>
        /// DateTime.MinValue when the PMS has no birth date.
        /// </summary>
        public DateTime BirthDate { get; set; } = DateTime.MinValue;
        public string Zip { get; set; } = "";
        public DateTime ApptStartTime { get; set; }
        /// <summary>
        /// Appointment length in minutes.
        /// </summary>
        public int ApptLength { get; set; }
    }

    /// <summary>
    /// A practice (office) of the PMS.
    /// </summary>
    public class PracticeModel
    {
        public string PracticeID { get; set; } = "";
        public string PracticeName { get; set; } = "";
        public string Address1 { get; set; } = "";
        public string Address2 { get; set; } = "";
        public string City { get; set; } = "";
        public string State { get; set; } = "";
        public string Zip { get; set; } = "";
    }

    /// <summary>
    /// A provider of the PMS.
    /// </summary>
    public class ProviderModel
    {
        public string ProviderID { get; set; } = "";
        public string ProviderName { get; set; } = "";
    }

    /// <summary>
    /// A user of the PMS, under whom payments are recorded.
    /// </summary>
    public class PMSUserModel
    {
        public string PMSUserID { get; set; } = "";
        public string PMSUserName { get; set; } = "";
    }

    /// <summary>
    /// A guarantor (responsible party) of the PMS.
    /// </summary>
    public class GaurantorModel
    {
        public string GuarID { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Email { get; set; } = "";
        public string Phone { get; set; } = "";
    }

    /// <summary>
    /// An adjustment type of the PMS, used for refunds.
    /// </summary>
    public class AdjustmentTypeModel
    {
        public string AdjustmentTypeID { get; set; } = "";
        public string AdjustmentTypeName { get; set; } = "";
    }

    /// <summary>
    /// A payment type of the PMS.
    /// </summary>
    public class PaymentTypeModel
    {
        public string PaymentTypeID { get; set; } = "";
        public string PaymentTypeDescription { get; set; } = "";
    }

    /// <summary>
    /// A card stored at the payment gateway for a patient.
    /// </summary>
    public class SavedCardModel
    {
        public string PaymentAccountID { get; set; }
        public string TruncatedCardNumber { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public string BillingName { get; set; }
        public string CardType { get; set; }
    }

    /// <summary>
    /// One payment to record in the PMS.
    /// </summary>
    public class WritebackModel
    {
        public string PatID { get; set; } = "";
        public string GuarID { get; set; } = "";
        public string ProviderID { get; set; } = "";
        public string PaymentTypeID { get; set; } = "";
        public string PaymentTypeDescription { get; set; } = "";
        public double Amount { get; set; }
        public DateTime PaymentDate { get; set; }
        public string PaymentNote { get; set; } = "";
        public string PracticeID { get; set; } = "";
        public string UserID { get; set; } = "";
        public bool AddtoWalkout { get; set; }
    }

    /// <summary>
    /// One adjustment (refund) to record in the PMS.
    /// </summary>
    public class AdjustMentWritebackModel
    {
        public string PatID { get; set; } = "";
        public string GuarID { get; set; } = "";
        public string ProviderID { get; set; } = "";
        public string AdjustmentTypeID { get; set; } = "";
        public string AdjustmentDescription { get; set; } = "";
        public double Amount { get; set; }
        public DateTime AdjustmentDate { get; set; }
        public string AdjustmentNote { get; set; } = "";
        public string PracticeID { get; set; } = "";
        public string UserID { get; set; } = "";
    }

    /// <summary>
    /// What a receipt shows for one transaction.
    /// </summary>
    public class TransactionDetailsModel
    {
        public PatientModel PatDetails { get; set; } = new PatientModel();
        public PracticeModel PractDetails { get; set; } = new PracticeModel();
        public string TransactionID { get; set; } = "";
        public DateTime TransactionDate { get; set; }
        public string TransactionTotal { get; set; } = "";
        public string TransactionType { get; set; } = "";
        public string ApprovedTotal { get; set; } = "";
        public string CCNumber { get; set; } = "";
    }

    /// <summary>
    /// One file listed in the update server's updateinfo.json.
    /// </summary>
    public class UpdateInfoItem
    {
        public string BinaryName { get; set; }
        public string Version { get; set; }
        public string LastModifiedTime { get; set; }
        public string MD5FileHash { get; set; }
    }
}
