using System.Collections.Generic;

namespace CommonClasses
{
    /// <summary>
    /// Mobile API sign-in request (users/signin).
    /// </summary>
    public class MobilizerAuthRequest
    {
        public string app_id { get; set; }
        public string app_key { get; set; }
        public string app_name { get; set; }
        public string un { get; set; }
        public string pw { get; set; }
        public string unique_id { get; set; }
    }

    /// <summary>
    /// Mobile API sign-in response.
    /// </summary>
    public class MobilizerV3Response
    {
        public MobilizerV3Account response { get; set; } = new MobilizerV3Account();
    }

    /// <summary>
    /// The signed-in account of a MobilizerV3Response.
    /// </summary>
    public class MobilizerV3Account
    {
        public string account_id { get; set; } = "";
    }

    /// <summary>
    /// One item of the vendor API's start response.
    /// </summary>
    public class V2AuthResponseItem
    {
        public string request_key { get; set; }
        /// <summary>
        /// Seconds the request key stays valid.
        /// </summary>
        public string expires_in { get; set; }
    }

    /// <summary>
    /// A patient's payment plan (scheduled task) at the vendor API.
    /// </summary>
    public class PaymentPlanV2Item
    {
        public string ScheduledTaskID { get; set; } = "";
        public string practice_id { get; set; } = "";
        public string patient_id { get; set; } = "";
        public string guarantor_id { get; set; } = "";
        public string billing_id { get; set; } = "";
        public string amount { get; set; } = "";
        public string cycle { get; set; } = "";
        public string start { get; set; } = "";
        public string payments { get; set; } = "";
    }

    /// <summary>
    /// A payment plan to add (worldpay/credit_card_sale).
    /// </summary>
    public class PaymentPlanAddObject
    {
        public string request_key { get; set; }
        public string practice_id { get; set; }
        public string patient_id { get; set; }
        public string guarantor_id { get; set; }
        public string billing_id { get; set; }
        public string amount { get; set; }
        public string cycle { get; set; }
        public string start { get; set; }
        public string payments { get; set; }
    }

    /// <summary>
    /// One entry of the patient_copay response.
    /// </summary>
    public class ApptCoPayList
    {
        public List<ApptCoPayItem> items { get; set; } = new List<ApptCoPayItem>();
    }

    /// <summary>
    /// One copay of an ApptCoPayList.
    /// </summary>
    public class ApptCoPayItem
    {
        public string amount { get; set; }
    }

    /// <summary>
    /// The sender of a mobile invite.
    /// </summary>
    public class FromAttributes
    {
        public string account_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string cell { get; set; }
        public Address address { get; set; }
        public string cust_id { get; set; }
        public string master_id { get; set; }
        public string practice_id { get; set; }
        public string practice_name { get; set; }
    }

    /// <summary>
    /// A practice's address in a mobile invite.
    /// </summary>
    public class Address
    {
        public string address_line1 { get; set; }
        public string address_line2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
    }

    /// <summary>
    /// One invited patient of a mobile invite.
    /// </summary>
    public class ToAttribute
    {
        public string birthdate { get; set; }
        public string cell { get; set; }
        public string email { get; set; }
        public bool is_updatable { get; set; }
        public string message_type { get; set; }
        public string patient_first_name { get; set; }
        public string patient_id { get; set; }
        public string patient_last_name { get; set; }
        public string guarantor_first_name { get; set; }
        public string guarantor_last_name { get; set; }
        public string guarantor_id { get; set; }
    }

    /// <summary>
    /// A mobile invite (invite_patient_pay).
    /// </summary>
    public class MobilizerInviteNew
    {
        public FromAttributes from_attributes { get; set; }
        public List<ToAttribute> to_attributes { get; set; }
    }

    /// <summary>
    /// The mobile API's users/patients response.
    /// </summary>
    public class MobilizerAPIResponseItem
    {
        public List<MobilizerPatientItem> response { get; set; } = new List<MobilizerPatientItem>();
    }

    /// <summary>
    /// One patient of a users/patients response; found when the patient has a mobile account.
    /// </summary>
    public class MobilizerPatientItem
    {
        public string patient_id { get; set; }
        public bool found { get; set; }
        public string email { get; set; }
        public string cell { get; set; }
    }

    /// <summary>
    /// A payment request sent to the patient's mobile app (payment/request_payment).
    /// </summary>
    public class SphereMobilePaymentObject
    {
        public string request_key { get; set; }
        public string transaction_amount { get; set; }
        public string patient_id { get; set; }
        public string guarantor_id { get; set; }
        public string provider_id { get; set; }
        public string practice_id { get; set; }
        public string note { get; set; }
        public string patient_first_name { get; set; }
        public string patient_last_name { get; set; }
        public string practice_name { get; set; }
        public string appointment_date { get; set; }
        public string provider_full_name { get; set; }
    }

    /// <summary>
    /// An invite of all of a practice's patients to the mobile app (email/schedule_api_invite).
    /// </summary>
    public class InviteAllObject
    {
        public string cust_id { get; set; }
        public string master_id { get; set; }
        public string practice_id { get; set; }
    }
}
