/*
 * Static methods that send sale, insurance, swipe, saved-card, ACH, refund, reversal, card-storage
 * and payment-plan requests through TrusteeAPI.TrusteeProxy, and turn each text reply into a bool
 * result plus out strings. Each method fills a Hashtable of named request fields from its
 * arguments and from CommonClasses.configurationData. It then makes one proxy call and scans the
 * reply as newline-separated key=value lines. In every method except ValidateCustID, a reply
 * counts as failed when the proxy's success flag is false or when the lowercased text contains
 * error, baddata, decline or rejected; otherwise transid is read into TransactionID. The methods
 * keep no state between calls, so they can be called in any order. Every method catches exceptions
 * and reports them through its out strings instead of rethrowing.
 */
using System;


namespace DraraRio
{
    /// <summary>
    /// Has no fields and only static methods. Each request builds its own Hashtable, so calls never
    /// share data through this class; the shared inputs are the static
    /// CommonClasses.configurationData values read on every call.
    /// </summary>
    public class SphereAPIWrapper
    {
        /// <summary>
        /// Returns only the success flag reported by TrusteeProxy.GenerateToken for the given
        /// account. ErrorReason carries the proxy's reason, or the exception message if the call
        /// throws.
        /// </summary>
        public static bool ValidateCustID(string SphereAccount,out string ErrorReason)
        {
            bool success = false;
            ErrorReason = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                // The ticket and the first four custom fields are fixed literals here, so the
                // request depends only on SphereAccount, customfield7 and the configured password.
                userdefined["ticket"] = "Test";
                userdefined["customfield1"] = "Test";
                userdefined["customfield2"] = "Test";
                userdefined["customfield3"] = "0";
                userdefined["customfield4"] = "Test";
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;


                // GenerateToken is called with "sale" and "xml". Only its success out value
                // decides the result; the returned string is not examined, so a reply that says
                // error but reports success still yields true.
                string result = TrusteeAPI.TrusteeProxy.GenerateToken(SphereAccount, CommonClasses.configurationData.QuametecControllerPW, "sale", "xml", userdefined, out success, out ErrorReason);
                return success;
               
            }
            catch (Exception ex)
            {
                // Any exception from the configuration lookup or the proxy call ends here. The
                // method then returns false with the exception message as ErrorReason.
                ErrorReason = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Charges a keyed card number and expiry for a patient. On approval it returns true and
        /// fills TransactionID from the reply's transid line. On a failure reported by the proxy,
        /// Response is passed back unchanged. When the reply text contains error, baddata, decline
        /// or rejected, Response is replaced by a fixed message.
        /// </summary>
        public static bool ProcessCardLocal(string SphereAccount,string SpherePassword,string returnurl,CommonClasses.PatientModel P, double amount, string CreditCardNumber, string CCExpiry, string CustID, string ProvID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                // The ticket is derived by GetCustomFieldPatID from the patient, guarantor and
                // practice ids. customfield1 to customfield4 and customfield7 follow the same
                // layout as ProcessCardSwipe, ProcessUsingSavedCard, ProcessUsingACH,
                // RefundTransaction and ReversalTransaction, so replies from all of them can be
                // matched on the same keys.
                userdefined["ticket"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID,P.PracticeID); 
                userdefined["customfield1"] = P.GuarID;
                userdefined["customfield2"] = P.PracticeID;
                userdefined["customfield3"] = CustID;
                userdefined["customfield4"] = ProvID;
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;

                string errorDetails = "";

                // The proxy writes Response through its out parameter first, and then the
                // assignment replaces it with the method's return value. The text parsed below is
                // therefore whatever postPaymentLocal returns.
                Response = TrusteeAPI.TrusteeProxy.postPaymentLocal(SphereAccount, amount, CreditCardNumber, CCExpiry, userdefined, out success, out Response);
                // Unlike the other payment methods, a proxy-reported failure returns at once.
                // Response keeps the proxy's raw text and is not rewritten into one of the
                // friendly messages below.
                if (success == false)
                {
                    errorDetails = Response;
                    return success;
                }
                // ToLower makes the test case-insensitive, and Contains matches substrings
                // anywhere in the text. For example, "Status=Declined" matches "decline", and a
                // key or value that merely includes "error" also sends the reply down this failure
                // path.
                if (Response.ToLower().Contains("error") ||  Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    // The reply is read line by line. Only lines with exactly one '=' produce two
                    // parts. A line such as "a=b=c" splits into three and is skipped, and values
                    // are not trimmed, so a trailing carriage return from CRLF text stays in the
                    // value.
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                // offenders replaces errorDetails and status appends " has " plus
                                // its value, so the order of lines matters. For "offenders=cc"
                                // then "status=baddata" the result is "cc has baddata". If status
                                // comes first, a later offenders line discards it.
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // These four checks run in sequence on the current Response, so an earlier
                    // rewrite hides keywords from later checks. A raw reply containing both
                    // baddata and error becomes "Invalid credit card details.", and the error
                    // check then finds no "error" in that text. A reply containing only decline
                    // ends as "Credit card payment declined.".
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    // This rewrite is reached only when the reply still contains "error" after the
                    // earlier checks, for example a raw reply with error but none of the other
                    // keywords. Response then becomes "Error occured. Details: " followed by the
                    // offenders/status text built above, or nothing if neither line was present.
                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {
                   
                    // The approved reply is parsed with the same key=value rules. If several
                    // transid lines appear, the last one wins.
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // Success is set even when no transid line was found. In that case the method
                    // returns true with TransactionID still empty.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // The caller receives the exception message followed by the stack trace in
                // Response.
                Response = ex.Message+ ex.StackTrace;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Charges a keyed card for an insurance payment that is not tied to a patient. It uses a
        /// fixed ticket and puts the notes and insurance company into custom fields. Unlike
        /// ProcessCardLocal, a proxy-reported failure also goes through the keyword rewrite below.
        /// </summary>
        public static bool ProcessInsurancePayment(string SphereAccount,string SpherePassword,string returnurl,double amount, string CreditCardNumber, string CCExpiry, string CustID, string InsuranceCompany, string Notes, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable InsurancUserdefined = new System.Collections.Hashtable(); 
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                InsurancUserdefined["ticket"] = "INSPAY";
                InsurancUserdefined["customfield1"] = Notes;
                // customfield2 is set only when at least one practice is selected, and then only
                // from the first entry. With an empty list, the key is left out of the request
                // altogether.
                if (CommonClasses.configurationData.SelectedPractice.Count > 0)
                {
                    InsurancUserdefined["customfield2"] = CommonClasses.configurationData.SelectedPractice[0].PracticeID;
                }
                InsurancUserdefined["customfield3"] = CustID;
                InsurancUserdefined["customfield4"] = InsuranceCompany;
                InsurancUserdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;

                string errorDetails = "";

                Response = TrusteeAPI.TrusteeProxy.postPaymentLocal(SphereAccount, amount, CreditCardNumber, CCExpiry, InsurancUserdefined, out success, out Response);
                // A false success flag and a keyword match take the same branch here. If the proxy
                // fails with text containing none of the keywords, Response stays as the raw proxy
                // text.
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // The same ordered rewrite as in ProcessCardLocal applies: earlier
                    // replacements remove the keywords that later checks look for.
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {

                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // As in ProcessCardLocal, the exception message and stack trace are returned
                // together.
                Response = ex.Message + ex.StackTrace;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Charges a card from swiped data instead of a keyed number and expiry. On approval it
        /// also reports the card number as returned by the gateway through CCNumberMasked.
        /// </summary>
        public static bool ProcessCardSwipe(string SphereAccount,string SpherePassword,string returnurl, CommonClasses.PatientModel P,double amount, string CreditCardNumber,string CustID, string ProvID, out string TransactionID, out string Response,out string CCNumberMasked)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            // CCNumberMasked starts as the value passed in. It is replaced only if an approved
            // reply contains a cc line, so on failure, on exception, or when no cc line is
            // returned, the caller gets back the same string it passed.
            CCNumberMasked = CreditCardNumber;
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                userdefined["ticket"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID,P.PracticeID);
                userdefined["customfield1"] = P.GuarID;
                userdefined["customfield2"] = P.PracticeID;
                userdefined["customfield3"] = CustID;
                userdefined["customfield4"] = ProvID;
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;

                string errorDetails = "";

                // postPaymenSwipe takes no expiry argument. CreditCardNumber is forwarded as it
                // is.
                Response = TrusteeAPI.TrusteeProxy.postPaymenSwipe(SphereAccount, amount, CreditCardNumber, userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // This uses the same ordered keyword-to-message rewrite as the other card
                    // methods.
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                                // The cc value from the reply overrides the CCNumberMasked default
                                // set at the start of the method.
                                case "cc":
                                    CCNumberMasked = Values[1];
                                    break;
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is returned here, without the stack trace.
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Charges a card stored earlier, identified by BillingID, so no card number or expiry is
        /// sent. On a failed reply, Response is returned as received and not rewritten into a
        /// friendly message.
        /// </summary>
        public static bool ProcessUsingSavedCard(string SphereAccount,string returnurl, CommonClasses.PatientModel P, double amount, string BillingID, string CustID, string ProvID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                userdefined["ticket"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID,P.PracticeID);
                userdefined["customfield1"] = P.GuarID;
                userdefined["customfield2"] = P.PracticeID;
                userdefined["customfield3"] = CustID;
                userdefined["customfield4"] = ProvID;
                // BillingID is sent both as the billingid request field and as a direct argument
                // to postPaymentSavedCard.
                userdefined["billingid"] = BillingID;
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;


                string errorDetails = "";

                Response = TrusteeAPI.TrusteeProxy.postPaymentSavedCard(SphereAccount, amount, BillingID, userdefined, out success, out Response);
                // The offenders/status text collected in this branch stays in errorDetails. The
                // caller sees only the raw Response together with a false result.
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // As in the other methods, approval does not require a transid line, so
                    // TransactionID can be empty on a true result.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // The exception message replaces whatever Response held at that point.
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Debits a bank account through postPaymentACH using the account and routing numbers. It
        /// reads the reply the same way as ProcessUsingSavedCard, which means failures return the
        /// raw reply text.
        /// </summary>
        public static bool ProcessUsingACH(string SphereAccount,string SpherePassword,string returnurl, CommonClasses.PatientModel P, double amount, string AccountNumber, string RoutingNumber, string CustID,string ProvID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                userdefined["ticket"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID, P.PracticeID);
                userdefined["customfield1"] = P.GuarID;
                userdefined["customfield2"] = P.PracticeID;
                userdefined["customfield3"] = CustID;
                userdefined["customfield4"] = ProvID;
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;

                string errorDetails = "";

                // AccountNumber and RoutingNumber go to the proxy as direct arguments and are not
                // added to userdefined.
                Response = TrusteeAPI.TrusteeProxy.postPaymentACH(SphereAccount, amount, AccountNumber, RoutingNumber, userdefined, out success, out Response);
                
                // The card-oriented keywords are also applied to ACH replies. Any reply containing
                // decline, rejected, baddata or error is treated as a failure.
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Refunds the given amount against OriginalTransactionID. On success, TransactionID is
        /// taken from the reply's transid line and is not copied from OriginalTransactionID.
        /// </summary>
        public static bool RefundTransaction(string SphereAccount, string SpherePassword,string returnurl,CommonClasses.PatientModel P, double amount, string CustID, string ProvID, string OriginalTransactionID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                userdefined["ticket"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID,P.PracticeID);
                userdefined["customfield1"] = P.GuarID;
                userdefined["customfield2"] = P.PracticeID;
                userdefined["customfield3"] = CustID;
                userdefined["customfield4"] = ProvID;
                // The original transaction id is placed in the transid request field and also
                // passed to ProcessRefund as its own argument.
                userdefined["transid"] = OriginalTransactionID;
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;

                string errorDetails = "";
                // A failed refund leaves Response as the raw proxy text. Nothing is rewritten in
                // this method.
                Response = TrusteeAPI.TrusteeProxy.ProcessRefund(SphereAccount, amount, OriginalTransactionID, userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Reverses OriginalTransactionID through ProcessReversal and reports the result with the
        /// same raw-text handling as RefundTransaction.
        /// </summary>
        public static bool ReversalTransaction(string SphereAccount, string SpherePassword, string returnurl,CommonClasses.PatientModel P, string amount, string CustID, string ProvID, string OriginalTransactionID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                userdefined["ticket"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID,P.PracticeID);
                userdefined["customfield1"] = P.GuarID;
                userdefined["customfield2"] = P.PracticeID;
                userdefined["customfield3"] = CustID;
                userdefined["customfield4"] = ProvID;
                userdefined["transid"] = OriginalTransactionID;
                userdefined["customfield7"] = CommonClasses.configurationData.PO3UserName;

                string errorDetails = "";
                // Only the account, the original transaction id and the field table are passed to
                // the proxy; the amount argument is not part of this call.
                Response = TrusteeAPI.TrusteeProxy.ProcessReversal(SphereAccount, OriginalTransactionID, userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                    // The TransactionID reported on success comes from the reply's transid line,
                    // if there is one.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Stores a keyed card with billing custom fields and optional name and address details. A
        /// successful reply's transid is returned as TransactionID, and failures get the card
        /// methods' friendly messages.
        /// </summary>
        public static bool SaveCreditCard(string SphereAccount, string SpherePassword,string returnurl,CommonClasses.PatientModel P, string CreditCardNumber, string CCExpiry, string CustID, string NameOnCard, string ZipCode, string Address1, string city,string state, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";

            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();

                // The bcustomfieldlist value names the bcustomfieldN keys set below, 1 to 6 and 8.
                // bcustomfield7 is not set here, and 7 is absent from the list.
                userdefined["bcustomfieldlist"] = "1,2,3,4,5,6,8";
                userdefined["bcustomfield1"] = P.GuarID;
                userdefined["bcustomfield2"] = P.PracticeID ;
                userdefined["bcustomfield3"] = CustID;
                // Here bcustomfield4 comes from the patient's ProviderID. The payment-plan methods
                // instead use their ProvID argument.
                userdefined["bcustomfield4"] = P.ProviderID;
                userdefined["bcustomfield5"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID, P.PracticeID);
                // bcustomfield6 is "n" in both card-only storage methods and "y" in both
                // payment-plan methods, which use the same key.
                userdefined["bcustomfield6"] = "n";
                userdefined["bcustomfield8"] = CommonClasses.configurationData.PO3UserName;
                // Each optional billing field is added only when non-empty, so a null or empty
                // argument leaves the key out of the request instead of sending a blank value.
                if (!String.IsNullOrEmpty(NameOnCard)) { userdefined["name"] = NameOnCard; }
                if (!String.IsNullOrEmpty(ZipCode)) { userdefined["zip"] = ZipCode; }
                if (!String.IsNullOrEmpty(Address1)) { userdefined["address1"] = Address1; }
                if (!String.IsNullOrEmpty(city)) { userdefined["city"] = city; }
                if (!String.IsNullOrEmpty(state)) { userdefined["state"] = state; }

                string errorDetails = "";
                Response = TrusteeAPI.TrusteeProxy.SaveCreditCard(SphereAccount, CreditCardNumber, CCExpiry, userdefined, out success, out Response);
                // The reply is logged before any interpretation, so the log holds the raw text
                // even when Response is later rewritten.
                CommonClasses.FileLogger.AppendLog("Access", "SaveCreditCard:", "Response:" + Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;
                    
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // This is the same ordered rewrite as in ProcessCardLocal. The first matching
                    // replacement hides the keywords that later checks look for.
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Here Response receives only the stack trace, without the exception message.
                Response = ex.StackTrace;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Stores a card from swiped data through SaveCreditCardSwipe. It uses the same billing
        /// fields as SaveCreditCard, but only name and zip are optional extras.
        /// </summary>
        public static bool SaveCreditCardWithSwipe(string SphereAccount, string SpherePassword, string returnurl,CommonClasses.PatientModel P, string CreditCardNumberSwipeDetails, string CustID, string NameOnCard, string ZipCode, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();

                userdefined["bcustomfieldlist"] = "1,2,3,4,5,6,8";
                userdefined["bcustomfield1"] = P.GuarID;
                userdefined["bcustomfield2"] = P.PracticeID ;
                userdefined["bcustomfield3"] = CustID;
                userdefined["bcustomfield4"] = P.ProviderID;
                userdefined["bcustomfield5"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID, P.PracticeID);
                userdefined["bcustomfield6"] = "n";
                userdefined["bcustomfield8"] = CommonClasses.configurationData.PO3UserName;
                if (!String.IsNullOrEmpty(NameOnCard)) { userdefined["name"] = NameOnCard; }
                if (!String.IsNullOrEmpty(ZipCode)) { userdefined["zip"] = ZipCode; }

                string errorDetails = "";
                // No expiry is sent; the swipe details argument is forwarded unchanged.
                Response = TrusteeAPI.TrusteeProxy.SaveCreditCardSwipe(SphereAccount, CreditCardNumberSwipeDetails, userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // Failed replies are turned into the same fixed messages as in SaveCreditCard.
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is returned here.
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Stores a card and attaches a recurring schedule in one SaveCreditCard call. The schedule
        /// is given by amount, cycle, start and number of payments. All of these are strings and
        /// are forwarded without parsing or validation.
        /// </summary>
        public static bool SavePaymentPlan(string SphereAccount, string SpherePassword, string returnurl, CommonClasses.PatientModel P, string CreditCardNumber, string CCExpiry, string CustID, string amount, string cycle, string start, string PaymentType, string NumberOfPayments, string NameOnCard, string ZipCode,string ProvID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();

                // This list includes 7 and 8 because bcustomfield7 holds PaymentType and
                // bcustomfield8 holds the configured user name.
                userdefined["bcustomfieldlist"] = "1,2,3,4,5,6,7,8";
                userdefined["bcustomfield1"] = P.GuarID;
                userdefined["bcustomfield2"] = P.PracticeID ;
                userdefined["bcustomfield3"] = CustID;
                userdefined["bcustomfield4"] = ProvID;
                userdefined["bcustomfield5"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID, P.PracticeID);
                userdefined["bcustomfield6"] = "y";
                userdefined["bcustomfield7"] = PaymentType;
                userdefined["bcustomfield8"] = CommonClasses.configurationData.PO3UserName;
                if (!String.IsNullOrEmpty(NameOnCard)) { userdefined["name"] = NameOnCard; }
                if (!String.IsNullOrEmpty(ZipCode)) { userdefined["zip"] = ZipCode; }
                // amount, cycle, start and payments are copied into the request unchanged, and
                // verify is always "y". A malformed value is therefore rejected only by the
                // gateway, and the result surfaces through the keyword checks below.
                userdefined["amount"] = amount;
                userdefined["verify"] = "y";
                userdefined["cycle"] = cycle;
                userdefined["start"] = start;
                userdefined["payments"] =NumberOfPayments;

                string errorDetails = "";
                // This is the same proxy call as SaveCreditCard. The schedule travels only through
                // the extra userdefined fields.
                Response = TrusteeAPI.TrusteeProxy.SaveCreditCard(SphereAccount, CreditCardNumber, CCExpiry, userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;
                    
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // The same ordered keyword rewrite produces the caller-facing message.
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // A true result needs no transid line; TransactionID is empty if the reply
                    // lacks one.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// This is the swipe counterpart of SavePaymentPlan. The card comes from swipe data and no
        /// expiry is sent, while the schedule fields are the same.
        /// </summary>
        public static bool SavePaymentPlanWithSwipe(string SphereAccount, string SpherePassword, string returnurl,  CommonClasses.PatientModel P, string CreditCardNumberSwipeDetails, string CustID, string amount, string cycle, string start, string PaymentType, string NumberOfPayments, string NameOnCard, string ZipCode, string ProvID, out string TransactionID, out string Response)
        {
            bool success = false;

            Response = "";
            TransactionID = "";
            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();

                // The list stops at 7 because this method sets bcustomfield1 to bcustomfield7 but
                // no bcustomfield8, so the configured user name is not sent with this request.
                userdefined["bcustomfieldlist"] = "1,2,3,4,5,6,7";
                userdefined["bcustomfield1"] = P.GuarID;
                userdefined["bcustomfield2"] = P.PracticeID ;
                userdefined["bcustomfield3"] = CustID;
                userdefined["bcustomfield4"] = ProvID;
                userdefined["bcustomfield5"] = CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID, P.PracticeID);
                userdefined["bcustomfield6"] = "y";
                userdefined["bcustomfield7"] = PaymentType;
                if (!String.IsNullOrEmpty(NameOnCard)) { userdefined["name"] = NameOnCard; }
                if (!String.IsNullOrEmpty(ZipCode)) { userdefined["zip"] = ZipCode; }
                userdefined["amount"] = amount;
                userdefined["verify"] = "y";
                userdefined["cycle"] = cycle;
                userdefined["start"] = start;
                userdefined["payments"] = NumberOfPayments;

                string errorDetails = "";
                // SaveCreditCardSwipe carries both the swiped card and the schedule fields in
                // userdefined.
                Response = TrusteeAPI.TrusteeProxy.SaveCreditCardSwipe(SphereAccount, CreditCardNumberSwipeDetails, userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    // This is the same ordered rewrite as in the other storage methods.
                    if (Response.ToLower().Contains("baddata"))
                    {
                        Response = "Invalid credit card details.";
                    }

                    if (Response.ToLower().Contains("decline"))
                    {
                        Response = "Credit card payment declined.";
                    }

                    if (Response.ToLower().Contains("rejected"))
                    {
                        Response = "Credit card payment rejected.";
                    }

                    if (Response.ToLower().Contains("error"))
                    {
                        Response = "Error occured. Details: " + errorDetails;
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is returned here.
                Response = ex.Message;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Asks the proxy to remove the stored card identified by BillingID. The caller gets only
        /// true or false.
        /// </summary>
        public static bool RemovSavedCreditCard(string SphereAccount, string SpherePassword,string BillingID )
        {
            bool success = false;

            // Response and TransactionID are locals here, so the reply text, any error details and
            // any transid are parsed and then discarded when the method returns.
            string Response = "";
            string TransactionID = "";

            try
            {
                System.Collections.Hashtable userdefined = new System.Collections.Hashtable();
                System.Collections.Hashtable data = new System.Collections.Hashtable();


                userdefined["billingid"] = BillingID ;

                string errorDetails = "";
                // BillingID is passed both directly and as the billingid field, and the request
                // contains no other fields.
                Response = TrusteeAPI.TrusteeProxy.RemoveSaveCreditCard(SphereAccount, BillingID,userdefined, out success, out Response);
                if (!success || Response.ToLower().Contains("error") || Response.ToLower().Contains("baddata") || Response.ToLower().Contains("decline") || Response.ToLower().Contains("rejected"))
                {
                    success = false;

                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "offenders":
                                    errorDetails = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    string[] CustomFieldSets = Response.Split('\n');
                    foreach (string s in CustomFieldSets)
                    {
                        string[] Values = s.Split('=');
                        if (Values.Length == 2)
                        {
                            switch (Values[0].ToLower().Trim())
                            {
                                case "transid":
                                    TransactionID = Values[1];
                                    break;
                                case "status":
                                    errorDetails = errorDetails + " has " + Values[1];
                                    break;
                            }
                        }
                    }
                    // Any reply without a failure keyword and with a true proxy flag counts as a
                    // successful removal.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Response = ex.Message;
                success = false;
            }
            return success;
        }

    }
}
