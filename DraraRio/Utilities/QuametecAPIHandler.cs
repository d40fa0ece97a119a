/*
 * Wraps HTTP calls to two remote APIs: a V2 API that takes the request key in the query string,
 * and a mobile API at MobilizerURL that takes it in an x-auth-token header. Most operations first
 * call SetAuthKey, which signs in to both when the shared static key is empty or past its expiry,
 * then build a URL or JSON body and send it through GetAPIResponse,
 * GetAPIResponseFromMobilizerAPI, PostAPIResponse or DeleteAPICall. Those helpers hand back the
 * status code through an out parameter and log each call with its query string cut off. Most
 * operations catch exceptions, log them and return false, zero or an empty object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using CommonClasses;
using Newtonsoft.Json;

namespace DraraRio.Utilities
{
    public class QuametecAPIHandler
    {
        string appid = "YOUR_APP_ID";
        string appkey = "YOUR_APP_KEY";
        string appname = "sphere";
        string APIURL = "https://wpapi.vendor-api.example/v2/";
        string PaymentAPIURL = "https://api.vendor-api.example/v2/";
        string MobilizerURL = "https://secure-api3.vendor-software.example/api/v3/";

        /// <summary>
        /// Static, so one key, one account ID and one expiry serve every instance;
        /// APIKeyTillAuthdate starts at MinValue, so the first SetAuthKey call in the process signs
        /// in.
        /// </summary>
        private static string APIAuthKey = "";
        private static string MobilizerAccountID = "";
        private static DateTime APIKeyTillAuthdate = DateTime.MinValue;

        /// <summary>
        /// QA mode swaps all three base URLs for test hosts, and PaymentAPIURL then equals APIURL.
        /// </summary>
        public QuametecAPIHandler()
        {

            if (configurationData.isQAMode)
            {
                APIURL = "https://qaapi.vendor-api.example/v2/";
                MobilizerURL = "https://uat-secure-api3.vendor-software.example/api/v3/";
                PaymentAPIURL = "https://qaapi.vendor-api.example/v2/";//For QA and UAT we don't have sepearte URL
            }

        }

        /// <summary>
        /// Does nothing while a key is stored and unexpired, so repeated calls cost one sign-in. A
        /// non-200 start response leaves the previous key and expiry as they were, and exceptions
        /// are only logged, so callers go on with whatever key is stored.
        /// </summary>
        public void SetAuthKey()
        {
            try
            {
                HttpStatusCode _StatusCode = HttpStatusCode.OK;
                //Set Auth Key:

                if (APIAuthKey.Length == 0 || APIKeyTillAuthdate < DateTime.Now)
                {

                    //Log in to mobilizer and get account ID
                    string stResponseString;
                    // A failed mobilizer sign-in returns false and the V2 sign-in below still
                    // runs. MobilizerAccountID then keeps its previous value, which is empty until
                    // one sign-in succeeds.
                    SignIn(configurationData.UserEmail, configurationData.UserPass);
                    
                    //Log in to API:
                    stResponseString = GetAPIResponse(APIURL + "start?app_id=" + this.appid + "&app_key=" + this.appkey + "&office_id=" + configurationData.MasterCustomerID + "&secret_key=" + configurationData.SecreteKey, out _StatusCode);
                    // Only the first element of the returned list is read; expires_in counts
                    // seconds, so 3600 keeps the key for an hour from now. An empty list or a
                    // non-numeric expires_in throws and lands in the catch below.
                    if (_StatusCode == HttpStatusCode.OK)
                    {
                        List<V2AuthResponseItem> lsAuthResponse = JsonConvert.DeserializeObject<List<V2AuthResponseItem>>(stResponseString);
                        APIAuthKey = lsAuthResponse[0].request_key;
                        APIKeyTillAuthdate = DateTime.Now.AddSeconds(Convert.ToInt32(lsAuthResponse[0].expires_in));
                    }
                }

            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "QuametecAPIHandler.SetAuthKey()", "Error in V2 API Call:" + ex.Message);

            }
        }

        /// <summary>
        /// Signs the user in at the mobile API (users/signin) and keeps the account ID it returns.
        /// True only on a 200 response; any other answer, or none, gives false.
        /// </summary>
        public bool SignIn(string Email, string Password)
        {
            try
            {
                HttpStatusCode _StatusCode;
                MobilizerAuthRequest objMobAuth = new MobilizerAuthRequest();
                objMobAuth.app_id = appid;
                objMobAuth.app_key = appkey;
                objMobAuth.app_name = this.appname;
                objMobAuth.un = Email;
                objMobAuth.pw = Password;
                // A new GUID on each call, so every sign-in sends a different unique_id.
                objMobAuth.unique_id = Guid.NewGuid().ToString();

                string stResponseStringMobilizer = "";
                bool blStatus = PostAPIResponse(MobilizerURL + "users/signin", objMobAuth, out _StatusCode,out stResponseStringMobilizer);
                if (blStatus && _StatusCode == HttpStatusCode.OK)
                {
                    MobilizerV3Response objMobRes = JsonConvert.DeserializeObject<MobilizerV3Response>(stResponseStringMobilizer);
                    // Stored in the static field that InvitePatToMobilizerNew later sends as
                    // from_attributes.account_id.
                    MobilizerAccountID = objMobRes.response.account_id;
                    return true;
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "QuametecAPIHandler.SignIn()", "Error in V3 API Call:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads the scheduled_tasks entries for the patient and guarantor under the practice ID
        /// that configurationData maps PracticeID to. Only the first plan is returned; a non-200
        /// answer, an empty list or a caught exception leaves the new empty item.
        /// </summary>
        public PaymentPlanV2Item GetPaymentPlanForPatient(PatientModel P)
        {
            PaymentPlanV2Item objPaymentPlanResponse = new PaymentPlanV2Item();
            try
            {
                this.SetAuthKey();
                HttpStatusCode _StatusCode = HttpStatusCode.OK;
                string PracID = configurationData.GetPracticeIDForPatient(P.PracticeID);

                // The request key travels in the query string, which is why LogUrl strips queries
                // before they are logged.
                string stResponseString = GetAPIResponse(APIURL + "worldpay/scheduled_tasks?request_key=" + APIAuthKey + "&practice_id=" + PracID + "&patient_id=" + P.PatID + "&guarantor_id=" + P.GuarID, out _StatusCode);
                if (_StatusCode == HttpStatusCode.OK)
                {
                    List<PaymentPlanV2Item> lsPaymentPlans = JsonConvert.DeserializeObject<List<PaymentPlanV2Item>>(stResponseString);
                    if (lsPaymentPlans.Count > 0)
                    {
                        objPaymentPlanResponse = lsPaymentPlans[0];
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "QuametecAPIHandler.GetPaymentPlanForPatient()", "Error in V2 API Call:" + ex.Message);
            }
            return objPaymentPlanResponse;
        }

        /// <summary>
        /// Returns 0 when no copay is found. Only the first item of the first entry is read.
        /// double.TryParse uses the invariant culture and leaves 0 when parsing fails.
        /// </summary>
        public double GetPatientCoPay(PatientModel P)
        {
            double ppAmount = 0;
            try
            {
                this.SetAuthKey();
                HttpStatusCode _StatusCode = HttpStatusCode.OK;
                string PracID = configurationData.GetPracticeIDForPatient(P.PracticeID);

                // The date sent is today's local date formatted yyyy-MM-dd.
                string stResponseString = GetAPIResponse(APIURL + "worldpay/patient_copay?request_key=" + APIAuthKey + "&patient_id=" + P.PatID + "&practice_id=" + PracID + "&date=" + DateTime.Now.Date.ToString("yyyy-MM-dd"), out _StatusCode);
                if (_StatusCode == HttpStatusCode.OK)
                {
                    List<ApptCoPayList> lsCoPays = JsonConvert.DeserializeObject<List<ApptCoPayList>>(stResponseString);
                    if (lsCoPays != null && lsCoPays.Count > 0 && lsCoPays[0].items != null && lsCoPays[0].items.Count>0)
                    {
                        double.TryParse(lsCoPays[0].items[0].amount, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out ppAmount);
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "QuametecAPIHandler.GetPatientCoPay()", "Error in V2 API Call:" + ex.Message);
            }
            return ppAmount;
        }

        /// <summary>
        /// Uses APIAuthKey as it stands and does not call SetAuthKey, so it depends on an earlier
        /// call having stored a current key. Exceptions other than WebException are not caught
        /// here.
        /// </summary>
        public bool DeletePaymentPlan(string ScheduledTaskID,out string Reason)
        {
            bool blResult = true;
            Reason = "";
            HttpStatusCode _StatusCode = HttpStatusCode.OK;

            Reason = DeleteAPICall(APIURL + "worldpay/scheduled_tasks?ScheduledTaskID=" + ScheduledTaskID + "&request_key=" + APIAuthKey, out _StatusCode);
            // Only 200 counts as success, so a 204 reply returns false; Reason holds the response
            // body, error body included.
            if (_StatusCode != HttpStatusCode.OK)
            {
                blResult = false;
            }
            return blResult;
        }

        /// <summary>
        /// Writes the current key into the caller's PPobject before posting, so the object is
        /// changed. The result is PostAPIResponse's: true for any reply that raises no
        /// WebException, with Reason holding the body on success or the exception message on
        /// failure.
        /// </summary>
        public bool AddPaymentPlanForPatient(PaymentPlanAddObject PPobject,out string Reason)
        {
            SetAuthKey();
            Reason = "";
            HttpStatusCode _StatusCode = HttpStatusCode.OK;
            PPobject.request_key = APIAuthKey;
            return PostAPIResponse(APIURL + "worldpay/credit_card_sale", PPobject, out _StatusCode,out Reason);
        }

        /// <summary>
        /// Follows the same pattern as GetAPIResponse with the DELETE verb, but logs only failures.
        /// </summary>
        public string DeleteAPICall(string URL, out HttpStatusCode StatusCode)
        {
            string Response = "";
            StatusCode = HttpStatusCode.OK;
            var Request = (HttpWebRequest)WebRequest.Create(configurationData.VendorUrl(URL));
            Request.Method = "DELETE";
            Request.Accept = "application/json";
            try
            {
                using (var httpResponse = (HttpWebResponse)Request.GetResponse())
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.ASCII))
                    {
                        Response = streamReader.ReadToEnd();
                    }
                    StatusCode = httpResponse.StatusCode;
                }
            }
            catch (WebException ex)
            {
                try
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
                    StatusCode = httpResponse.StatusCode;
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.ASCII))
                    {
                        Response = streamReader.ReadToEnd();
                    }
                    FileLogger.AppendLog("error", "QuametecAPIHandler:DeleteAPICall:", ex.Message + " URL:" + LogUrl(URL));
                }
                catch (Exception exM)
                {
                    FileLogger.AppendLog("error", "QuametecAPIHandler:DeleteAPICall:Main:", exM.Message + " URL:" + LogUrl(URL));
                }
            }
            return Response;
        }

        /// <summary>
        /// Sends one invite_patient_pay request from the signed-in user and the patient's practice.
        /// Patients with a known birthdate less than 18 years back are invited through their
        /// guarantor, whose phone and email replace the Email and Phone arguments. Everyone else is
        /// sent as their own guarantor with the arguments. Only a 200 reply gives true.
        /// </summary>
        public bool InvitePatToMobilizerNew(string Email, string Phone, PatientModel P, out string Reason)
        {
            bool blInviteStatus = false;
            Reason = "";
            try
            {

                HttpStatusCode _StatusCode;
                
                this.SetAuthKey();
                _StatusCode = HttpStatusCode.OK;


                PracticeModel objPrac = configurationData.GetSelectedPractice(P.PracticeID);

                FromAttributes objFrom = new FromAttributes();
                // Comes from the last successful SignIn; because SetAuthKey signs in again only on
                // expiry, this can be an ID stored by an earlier call.
                objFrom.account_id = MobilizerAccountID;
                objFrom.first_name = configurationData.UserFName;
                objFrom.last_name = configurationData.UserLName;
                objFrom.email = configurationData.UserEmail;
                objFrom.cell = configurationData.UserPhone;

                Address objAddress = new Address();
                objAddress.address_line1 = objPrac.Address1;
                objAddress.address_line2 = objPrac.Address2;
                objAddress.city = objPrac.City;
                objAddress.state = objPrac.State;
                objAddress.zipcode = objPrac.Zip;

                objFrom.address = objAddress;
                objFrom.cust_id = configurationData.CustID;
                objFrom.master_id = configurationData.MasterCustomerID;
                objFrom.practice_id = configurationData.GetPracticeIDForPatient(P.PracticeID);
                objFrom.practice_name = objPrac.PracticeName;

                // An unknown birthdate (MinValue) fails the first test and goes to the adult
                // branch, where it is sent as DateTime.MinValue formatted yyyy-MM-dd.
                if (P.BirthDate != DateTime.MinValue && P.BirthDate > DateTime.Now.AddYears(-18))
                {
                    ETLManager.ETLManagement etlMan = new ETLManager.ETLManagement();
                    GaurantorModel objGaur = etlMan.GetGaurantorInformation(P.GuarID);

                    // A guarantor with an empty first name means no request is sent and the method
                    // returns false.
                    if (objGaur.FirstName.Length > 0)
                    {

                        ToAttribute objTo = new ToAttribute();
                        objTo.birthdate = P.BirthDate.ToString("yyyy-MM-dd");
                        objTo.cell = objGaur.Phone;
                        objTo.email = objGaur.Email;
                        objTo.is_updatable = false;
                        objTo.message_type = "guarantor";
                        objTo.patient_first_name = P.FirstName;
                        objTo.patient_id = P.PatID;
                        objTo.patient_last_name = P.LastName;
                        objTo.guarantor_first_name = objGaur.FirstName;
                        objTo.guarantor_last_name = objGaur.LastName;
                        objTo.guarantor_id = P.GuarID;
                        List<ToAttribute> lsTo = new List<ToAttribute>();
                        lsTo.Add(objTo);

                        MobilizerInviteNew objMobInvite = new MobilizerInviteNew();
                        objMobInvite.from_attributes = objFrom;
                        objMobInvite.to_attributes = lsTo;
                        this.PostAPIResponse(MobilizerURL + "invite_patient_pay", objMobInvite, out _StatusCode, out Reason);
                        
                        if (_StatusCode == HttpStatusCode.OK)
                        {
                            blInviteStatus = true;
                        }
                    }
                }
                else
                {

                    ToAttribute objTo = new ToAttribute();
                    objTo.birthdate = P.BirthDate.ToString("yyyy-MM-dd");
                    objTo.cell = Phone;
                    objTo.email = Email;
                    objTo.is_updatable = false;
                    objTo.message_type = "guarantor";
                    objTo.patient_first_name = P.FirstName;
                    objTo.patient_id = P.PatID;
                    objTo.patient_last_name = P.LastName;
                    objTo.guarantor_first_name = P.FirstName;
                    objTo.guarantor_last_name = P.LastName;
                    objTo.guarantor_id = P.GuarID;
                    List<ToAttribute> lsTo = new List<ToAttribute>();
                    lsTo.Add(objTo);

                    MobilizerInviteNew objMobInvite = new MobilizerInviteNew();
                    objMobInvite.from_attributes = objFrom;
                    objMobInvite.to_attributes = lsTo;
                    
                                
                    this.PostAPIResponse(MobilizerURL + "invite_patient_pay", objMobInvite, out _StatusCode, out Reason);
                    if (_StatusCode == HttpStatusCode.OK)
                    {
                        blInviteStatus = true;
                    }
                }

            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "QuametecAPIHandler.InvitePatToMobilizer()", "Error in V2 API Call:" + ex.Message);

            }

            return blInviteStatus;
        }

        /// <summary>
        /// The key travels as the x-auth-token header, so nothing is requested while it is empty.
        /// mobPat stays an empty item unless a 200 reply is deserialized into it, and the result is
        /// true only when the first response entry reports found.
        /// </summary>
        public bool CheckIfMobilizerAccount(string PatID, string CustID,out MobilizerAPIResponseItem mobPat)
        {
            bool blMobilzerActivated = false;
            mobPat = new MobilizerAPIResponseItem();
            try
            {
                this.SetAuthKey();

                HttpStatusCode _StatusCode = HttpStatusCode.OK;
                string ResponseText = "";
                if (APIAuthKey.Length > 0)
                {
                    // Asks for at most 10 records from offset 0; only the first is checked below.
                    ResponseText = GetAPIResponseFromMobilizerAPI(MobilizerURL + "users/patients?patient_id=" + PatID + "&cust_id=" + CustID + "&offset=0&limit=10", out _StatusCode);
                    if (_StatusCode == HttpStatusCode.OK)
                    {
                        mobPat = JsonConvert.DeserializeObject<MobilizerAPIResponseItem>(ResponseText);
                        if (mobPat.response.Count > 0 && mobPat.response[0].found)
                        {
                            blMobilzerActivated = true;
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("Error", "QuametecAPIHandler.CheckIfMobilizerAccount()", "Error in V3 API Call:" + ex.Message);

            }

            return blMobilzerActivated;
        }

        public bool PostPaymentToMobilizer(double Amount, string PatID, string GuarID, string ProvID, string PracticeID, string Description, string PatFName, string PatLName, string PractieName, string ProviderName)
        {


            bool blPaymentStatus = false;
            try
            {
                
                // A practice ID of "0" is replaced by the customer ID from configurationData
                // before posting.
                if (PracticeID == "0")
                {
                    PracticeID = configurationData.CustID;
                } 
                HttpStatusCode _StatusCode = HttpStatusCode.OK;
                SetAuthKey();

                SphereMobilePaymentObject objPostPayment = new SphereMobilePaymentObject();
                objPostPayment.request_key = APIAuthKey;
                // "f2" always gives two decimals in the invariant culture, so 12.5 becomes "12.50".
                objPostPayment.transaction_amount = Amount.ToString("f2", System.Globalization.CultureInfo.InvariantCulture);
                objPostPayment.patient_id = PatID;
                objPostPayment.guarantor_id = GuarID;
                objPostPayment.provider_id = ProvID;
                objPostPayment.practice_id = PracticeID;
                objPostPayment.note = Description;
                objPostPayment.patient_first_name = PatFName;
                objPostPayment.patient_last_name = PatLName;
                objPostPayment.practice_name = PractieName;
                objPostPayment.appointment_date = "";
                objPostPayment.provider_full_name = ProviderName;

                string stRespons = "";
                PostAPIResponse(PaymentAPIURL + "payment/request_payment", objPostPayment, out _StatusCode,out stRespons);


                // Unlike the other posts in this class, 201 Created also counts as success.
                if (_StatusCode == HttpStatusCode.OK || _StatusCode == HttpStatusCode.Created)
                {
                    blPaymentStatus = true;
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("error", "QuametecAPIHandler:PostPaymentToMobilizer:Main:", ex.Message);
            }

            return blPaymentStatus;
        }

        /// <summary>
        /// objInvite is serialized as given, so the key reaches the server only through the
        /// x-auth-token header that PostAPIResponse adds. Reason is the response body or the
        /// exception message, and only a 200 reply gives true.
        /// </summary>
        public bool PostInviteAlltoMobilizer(InviteAllObject objInvite, out string Reason)
        {
            Reason = "";
            bool blResult = false;
            try
            {

                HttpStatusCode _StatusCode = HttpStatusCode.OK;
                SetAuthKey();

                this.PostAPIResponse(MobilizerURL + "email/schedule_api_invite", objInvite, out _StatusCode,out Reason);

                if (_StatusCode == HttpStatusCode.OK)
                {
                    blResult = true;
                }
            }
            catch (Exception ex)
            {
                FileLogger.AppendLog("error", "QuametecAPIHandler:PostInviteAlltoMobilizer:Main:", ex.Message);
            }

            return blResult;
        }

        /// <summary>
        /// StatusCode starts at OK and is overwritten by the real reply. A WebException that
        /// carries a response yields that response's status and body, so a caller sees 404 and the
        /// error text rather than an exception.
        /// </summary>
        public string GetAPIResponse(string URL, out HttpStatusCode StatusCode)
        {
            string Response = "";
            StatusCode = HttpStatusCode.OK;
            var Request = (HttpWebRequest)WebRequest.Create(configurationData.VendorUrl(URL));
            Request.Method = "GET";
            Request.Accept = "application/json";
            try
            {
                using (var httpResponse = (HttpWebResponse)Request.GetResponse())
                {
                    // The body is decoded as ASCII, so any byte above 127 is read as '?'.
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.ASCII))
                    {
                        Response = streamReader.ReadToEnd();
                    }
                    StatusCode = httpResponse.StatusCode;
                }
                FileLogger.AppendLog("Access", "QuametecAPIHandler:GetAPIResponse:", " URL:" + LogUrl(URL));
            }
            catch (WebException ex)
            {
                try
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
                    StatusCode = httpResponse.StatusCode;
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.ASCII))
                    {
                        Response = streamReader.ReadToEnd();
                    }
                    FileLogger.AppendLog("error", "QuametecAPIHandler:GetAPIResponse:", ex.Message + " URL:" + LogUrl(URL));
                }
                catch (Exception exM)
                {
                    FileLogger.AppendLog("error", "QuametecAPIHandler:GetAPIResponse:Main:", exM.Message + " URL:" + LogUrl(URL));
                }
            }
            return Response;
        }


        /// <summary>
        /// Works as GetAPIResponse, adding the key as x-auth-token and a no-cache header; its
        /// access log line also includes the full response body.
        /// </summary>
        public string GetAPIResponseFromMobilizerAPI(string URL, out HttpStatusCode StatusCode)
        {
            string Response = "";
            StatusCode = HttpStatusCode.OK;
            var Request = (HttpWebRequest)WebRequest.Create(configurationData.VendorUrl(URL));
            Request.Method = "GET";
            Request.Headers.Add("x-auth-token", APIAuthKey);
            Request.Headers.Add("cache-control", "no-cache");
            Request.Accept = "application/json";
            try
            {
                using (var httpResponse = (HttpWebResponse)Request.GetResponse())
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.ASCII))
                    {
                        Response = streamReader.ReadToEnd();
                    }
                    StatusCode = httpResponse.StatusCode;
                }
                FileLogger.AppendLog("Access", "QuametecAPIHandler:GetAPIResponseFromMobilizerAPI:", " URL:" + LogUrl(URL) + " Response:" + Response);
            }
            catch (WebException ex)
            {
                try
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
                    StatusCode = httpResponse.StatusCode;
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.ASCII))
                    {
                        Response = streamReader.ReadToEnd();
                    }
                    FileLogger.AppendLog("error", "QuametecAPIHandler:GetAPIResponse:", ex.Message + " URL:" + LogUrl(URL));
                }
                catch (Exception exM)
                {
                    FileLogger.AppendLog("error", "QuametecAPIHandler:GetAPIResponse:Main:", exM.Message + " URL:" + LogUrl(URL));
                }
            }
            return Response;
        }

        /// <summary>
        /// Returns true unless a WebException is raised while waiting for the reply, so the status
        /// code alone does not set the result. On failure responseText holds the exception message,
        /// and the error body goes only to the log.
        /// </summary>
        public bool PostAPIResponse(string URL, object data, out HttpStatusCode StatusCode, out string responseText)
        {
            bool blResult = true;
            StatusCode = HttpStatusCode.OK;
            responseText = "";
            var Request = (HttpWebRequest)WebRequest.Create(configurationData.VendorUrl(URL));
            Request.Method = "POST";
            // The key goes in the header even for V2 calls, where callers also put request_key in
            // the body.
            Request.Headers.Add("x-auth-token", APIAuthKey);
            Request.Headers.Add("cache-control", "no-cache");
            Request.Accept = "application/json";
            // The JSON body is sent as UTF-8. ContentLength must equal this byte count, not the
            // string length, and must be set before GetRequestStream.
            byte[] arrByteData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            Request.ContentLength = arrByteData.Length;
            Request.ContentType = "application/json";

            // Writing the body sits outside the try, so a failure to open the request stream
            // reaches the caller rather than returning false.
            using (Stream stream = Request.GetRequestStream())
            {
                stream.Write(arrByteData, 0, arrByteData.Length);
            }
            
            try
            {  
                using (var httpResponse = (HttpWebResponse)Request.GetResponse())
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.ASCII))
                    {
                        responseText = streamReader.ReadToEnd();
                    }
                    StatusCode = httpResponse.StatusCode;
                }
                FileLogger.AppendLog("Access", "QuametecAPIHandler:PostAPIResponse:", " URL:" + LogUrl(URL));
            }
            catch (WebException ex)
            {
                try
                {
                    blResult = false;
                    HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
                    StatusCode = httpResponse.StatusCode;
                    responseText = ex.Message;
                    string stError;
                    // The error body is read with StreamReader's default UTF-8, while successful
                    // replies are read as ASCII.
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        stError = streamReader.ReadToEnd();
                    }
                    FileLogger.AppendLog("error", "QuametecAPIHandler:PostAPIResponse:", ex.Message + " URL:" + LogUrl(URL) + " Response:" + stError);
                }
                catch
                {
                }
            }
            return blResult;
        }

        /// <summary>
        /// Cuts the URL at the first '?', so the query string, which carries values such as
        /// request_key and secret_key, stays out of the log: "base/start?app_id=x" is logged as
        /// "base/start". A URL with no '?' comes back whole, and null gives an empty string.
        /// </summary>
        private static string LogUrl(string URL)
        {
            if (URL == null)
            {
                return "";
            }
            int queryStart = URL.IndexOf('?');
            return queryStart < 0 ? URL : URL.Substring(0, queryStart);
        }
    }
}
