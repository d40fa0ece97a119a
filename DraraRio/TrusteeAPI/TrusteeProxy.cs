/*
 * Wraps a hosted payment gateway's HTTP interface in static methods that build URL-encoded
 * requests, send them with WebRequest and return the replies as strings or DataSets. Each
 * transaction method takes the same three-step path: GenerateToken posts the account, action and
 * extra fields to the token endpoint; the token is then posted with the transaction fields to the
 * payment endpoint; finally FinalizeTransaction pulls the token back out of the XML reply and
 * posts it to the completion endpoint, whose text is returned. The report methods instead issue
 * one GET to the query endpoint and turn the CSV reply into a table through LoadCSV.
 * ValidateReceipt, with GetHMAC and UpperCaseUrlExchange, checks a signed query string and needs
 * no network call. Every request first rewrites the process-wide ServicePointManager settings and
 * resolves its address through configurationData.VendorUrl, and the controller password sent is
 * always the configured one.
 */
using System;
using System.Web.Configuration;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Security.Cryptography; // for hmac
using System.Text.RegularExpressions;
using System.Web;

// The class giving access to the payment library.  This is a lower level access.

namespace TrusteeAPI
{
    /// <summary>
    /// Holds no instance state. The only state shared between calls is the static
    /// ServicePointManager settings that each method rewrites, plus whatever configurationData
    /// holds, so callers can invoke any method on its own without setup. Each transaction method
    /// still performs its token, payment and completion round trips strictly in that order, because
    /// the later requests need the token from the first.
    /// </summary>
    public class TrusteeProxy
    {

		/// <summary>
		/// Target of the token step. This is a public, non-readonly static field, and every use
		/// passes it through configurationData.VendorUrl, so the address actually contacted is
		/// whatever that method returns for this string.
		/// </summary>
		public static string TOKEN_URL = "https://vault.trustcommerce.com/trusteeapi/token.php";
		/// <summary>
		/// The nine transaction methods post their token and transaction fields here in step two.
		/// </summary>
		public static string PAYMENT_URL = "https://vault.trustcommerce.com/trusteeapi/payment.php";
		/// <summary>
		/// Only FinalizeTransaction posts here, and it sends just the token and the configured
		/// controller password.
		/// </summary>
		public static string COMPLETE_URL = "https://vault.trustcommerce.com/trusteeapi/complete.php";
		/// <summary>
		/// Ends in '?' so the report methods can append their parameter string directly and send
		/// the whole request as a GET query.
		/// </summary>
		public static string QUERY_URL = "https://vault.trustcommerce.com/query/?";

        // Description of parameters:
        /*
         *  accountid: is your account id provided to you by sphere
         *  password : must not be null; the configured controller password is sent
         *  action   : payment gateway action like sale/ credit / void etc
         *  returnurl: response format requested from the gateway
         *  data     : assorted params required by sphere
         *  isAuthenticated: will be set to true if authentication was success full
         *  Reason   : if isAuthenticated is false Reason will have error message for failure
         * */
        public static string GenerateToken(string accountid, string password, string action, string returnurl, IDictionary data,
                                           out bool isAuthenticated, out string Reason)
		{
            // Defaults to success. It turns false only on a null argument or when the reply
            // contains one of the error keywords checked below. Network failures are not reported
            // through these outputs: exceptions from GetRequestStream or GetResponse propagate to
            // the caller.
            isAuthenticated = true;
            Reason = "";

            // Make sure there are no missing parameters
            if (accountid==null)
            {
                // A missing argument returns before any request is sent. The empty token that
                // comes back carries no meaning, so callers branch on isAuthenticated, as every
                // transaction method in this class does.
                isAuthenticated = false;
                Reason = "Accountid cannot be null.";
                return "";
            }
            if (password == null)
            {
                isAuthenticated = false;
                Reason = "Password cannot be null.";
                return "";
            }
            if (action == null)
            {
                isAuthenticated = false;
                Reason = "Action cannot be null.";
                return "";
            }
            if (returnurl == null)
            {
                isAuthenticated = false;
                Reason = "Returnurl cannot be null.";
                return "";
            }
            // Build the post request object
            System.Net.ServicePointManager.Expect100Continue = true;
            // SecurityProtocol and Expect100Continue are static, so the protocol set enabled here
            // applies to every later connection the process makes, not only to this request. Every
            // method in the class assigns the same values again before it creates its request.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            // Token requests are form POSTs, and their address is resolved through VendorUrl just
            // like the other endpoints.
            WebRequest req = WebRequest.Create(CommonClasses.configurationData.VendorUrl(TOKEN_URL));

			req.Method = "POST";
            // Each value is percent-encoded with Uri.EscapeDataString, so '&', '=' or spaces
            // inside an account id or action cannot split the form body into extra fields.
            string @params = "custid=" + Uri.EscapeDataString(accountid) +
                              "&password=" + Uri.EscapeDataString(CommonClasses.configurationData.QuametecControllerPW) +
                              "&action=" + Uri.EscapeDataString(action) +
                              "&returnurl=" + Uri.EscapeDataString(returnurl);

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                // Each entry needs a string key and a string value: the casts throw
                // InvalidCastException for other types, and a null value makes EscapeDataString
                // throw ArgumentNullException. Entries follow the dictionary's own enumeration
                // order, and the transaction methods append the same entries again to their
                // payment request.
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            // ContentLength has to be set before GetRequestStream is called. Every part of the
            // body was percent-encoded, so the body is plain ASCII and its UTF-8 byte count equals
            // its character count.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
			req.ContentLength = bytes.Length;
			req.ContentType = @"application/x-www-form-urlencoded";
			// Writing and closing the request stream completes the upload, and only after that
			// does GetResponse send the request and wait for the reply.
			Stream os = req.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();

			// After posting, read result
			using (WebResponse res = req.GetResponse())
			{
				using (Stream stream = res.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						// The trimmed reply body is the token itself. Errors are spotted by a
						// case-insensitive substring test on four keywords. A reply such as
						// "BadData: custid" lowercases to text containing "baddata" and counts as
						// a failure, and so would any other reply that contains one of those words
						// anywhere.
						string token = rdr.ReadToEnd().Trim();

						/*
						 * Display token errors
						 */
						if ((token.ToLower()).Contains("error") || (token.ToLower()).Contains("baddata") || (token.ToLower()).Contains("decline") || (token.ToLower()).Contains("rejected"))
						{
							// The whole gateway text becomes the reason and the token is blanked,
							// so a rejected request returns "" with isAuthenticated false.
							isAuthenticated = false;
							Reason = token;
							token = "";
						}

						// On success this is the raw trimmed token text, which every caller puts
						// back, escaped, into the token field of its payment request.
						return token;
					}
				}
			}
		}

		// Calculate a hashed message authentication code (HMAC)
		private static string GetHMAC(string data, string key)
		{
			// Both the key and the data are encoded as ASCII, so any character outside that range
			// becomes '?' before hashing. The key is the password passed to ValidateReceipt.
			ASCIIEncoding encoder = new ASCIIEncoding();
			byte[] byteKey = encoder.GetBytes(key);
			byte[] byteData = encoder.GetBytes(data);
			// HMACSHA1 yields 20 bytes, which the loop below turns into a 40-character string.
			HMACSHA1 hash = new HMACSHA1(byteKey);
			byte[] byteResult = hash.ComputeHash(byteData);
			string result = "";

			// The "x2" format turns each byte into two lowercase hex digits, so 0x0A gives "0a"
			// and 0xFF gives "ff". The result is therefore always lowercase, and ValidateReceipt
			// compares it case-sensitively.
			for (int i = 0; i < byteResult.Length; ++i)
				result += byteResult[i].ToString("x2");

			return result;
		}

		private static string UpperCaseUrlExchange(string query)
		{
			// Normalises percent-escapes so the text being hashed does not depend on the hex case
			// the sender used: "a=x%2fy" becomes "a=x%2Fy". Only the two characters right after
			// each '%' change, and all other characters keep their case.
			char[] chars = query.ToCharArray();

			// The loop stops at index Length-3, so chars[i+2] always exists. A '%' in either of
			// the last two positions is left as it is, and strings shorter than three characters
			// come back unchanged.
			for (int i = 0; i < chars.Length - 2; ++i)
			{
				if (chars[i] == '%')
				{
					chars[i+1] = char.ToUpper(chars[i+1]);
					chars[i+2] = char.ToUpper(chars[i+2]);
				}
			}

			return new string(chars);
		}

		// Calculate hmac value on the full response (minus the hmac value) and compare it with the hash field.
		public static bool ValidateReceipt(string query, string password)
		{
			// Both checks throw a plain Exception instead of returning false, so callers must
			// catch when the query or the password may be empty.
			if (query == null || query.Equals(""))
			{
				throw new Exception("Query cannot be null or empty.");
			}
			if (password == null || password.Equals(""))
			{
				throw new Exception("Password cannot be null or empty.");
			}
			
			// ParseQueryString decodes the values, but the HMAC below is computed over the raw
			// query text, not over these decoded pairs. Only the hash field is read from the
			// parsed collection.
			NameValueCollection queryArgs = HttpUtility.ParseQueryString(query);

			// get the hash result value
			string hashResult = queryArgs["hash"];
			// A missing or empty hash throws rather than counting as a failed validation.
			if (hashResult == null || hashResult.Equals(""))
			{
				throw new Exception("Query is missing hash field, need that to validate result set.");
			}

			// Strip the hash value off!
			query = Regex.Replace(query, @"&hash=\w+$", ""); // Strip hash value off, to calculate new hash

			// Uppercase the url exchange values (just in case)
			query = UpperCaseUrlExchange(query);

			// The HMAC covers the query after its trailing hash field is removed and its escapes
			// are uppercased. The regex drops "&hash=" plus word characters only at the very end
			// of the string, so the hash must be the last parameter. For "a=1&b=x%2fy&hash=abc"
			// the hashed text is "a=1&b=x%2Fy".
			string hashString = GetHMAC(query, password);

			// String.Equals is ordinal and case-sensitive, and GetHMAC emits lowercase hex, so a
			// hash field written in uppercase hex never matches.
			if (hashString.Equals(hashResult))
			{
				return true;
			}

			return false;
		}

		// Each payment response must go through this function; the token is read from the xml
		// response and posted to complete.php, whose result is returned.
		public static string FinalizeTransaction(string query, IDictionary results)
		{
			// A null results argument throws before any parsing or network call. Every transaction
			// method in this class passes in a freshly created Hashtable.
			if (results == null)
                {
                    throw new Exception("Results cannot be null as it is used to store transaction response data.");
                }

			string token = null;
			XmlDocument xmlDoc = new XmlDocument();
			// With XmlResolver set to null, LoadXml does not fetch external DTDs or entities that
			// the reply refers to. LoadXml throws XmlException if the payment reply is not
			// well-formed XML, and that exception reaches the transaction method's caller.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(query);
			// This absolute path names the root element, so at most one node can match. If the
			// root has any other name, the list is empty and the token stays null.
			string xPath = "/trusteeresponse";

			XmlNodeList nodes = xmlDoc.SelectNodes(xPath);
			foreach (XmlNode node in nodes)
			{
				// The null-conditional yields null when the root has no token child, and that case
				// falls into the exception below.
				token = node["token"]?.InnerText;
			}

			if (token == null)
			{
				throw new Exception("Token not found in query.");
			}

			// Whitespace around the element text is removed before the token is escaped and
			// posted.
			token = token.Trim();

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            // Step three of every transaction: the completion endpoint gets its own new request.
            WebRequest req = WebRequest.Create(CommonClasses.configurationData.VendorUrl(COMPLETE_URL));


			req.Method = "POST";
            // The token alone tells the completion endpoint which transaction to finish, so it
            // must be exactly the value the payment reply carried.
            string @params = "token=" + Uri.EscapeDataString(token) +
                                "&password=" + Uri.EscapeDataString(CommonClasses.configurationData.QuametecControllerPW); // no need to send amount or action through complete.php

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
			req.ContentLength = bytes.Length;
			req.ContentType = @"application/x-www-form-urlencoded";
			Stream os = req.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();

			string postsave="";
			// The completion reply is read as plain text and returned trimmed without being
			// parsed, so callers must read success or failure from this text themselves.
			using (WebResponse resp = req.GetResponse())
			{
				using (Stream stream = resp.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postsave = rdr.ReadToEnd().Trim();
					}
				}
			}

			return postsave;
		}

		/*
		 *Sphere offers a rich set of apis that are capable of doing a lot of payment gateway features
		 *We are using only some of the them ,following are the payment apis we use
		 *•	postPaymentLocal - To do a payment transaction thru entering information like cardno,expiry
		 *•	postPaymentSavedCard - To do a payment thru a previously saved card
		 *•	postPaymenSwipe  -To do a payment thru a CC swipe
		 *•	postPaymentACH   -To do a payment across banks
		 *•	ProcessRefund    -To do a refund (only possible for non settled) transactions
		 *•	ProcessReversal  -To cancel an unsettled transaction
		 *•	SaveCreditCard   -To save a credit card for late payment
		 *•	SaveCreditCardSwipe - To save a credit card thru a swipe 
		 *•	RemoveSaveCreditCard  - To delete a saved credit card
		 *Following are the query methods to get saved data in sphere server
		 *•	generateTransactionReport - Get transaction logs  based on a patient and certain time period
		 *•	generateTransactionReportALL - Get transaction logs of all patients based on certain time period
		 *•	generateSavedCreditCards - Get saved credit cards for given patient
		 *•	generateSavedPaymentPlans - Get all saved payment plans (only debit card and ACH transactions are saved)
		 */

		//method that performs payment via CC API
		public static String postPaymentLocal(string AccountID, double Amount, string cc, string exp, IDictionary data,
                                                out bool isSuccessFull, out string ErrorReason)
        {
            // Runs a card sale in three steps: a token for "sale", a payment POST with card number
            // and expiry, and completion through FinalizeTransaction. The return value is either
            // the gateway's error text from a failed token step or the completion reply, so
            // callers must test isSuccessFull to know which one they received.
            string postresult1 = String.Empty;
		    String postsave = String.Empty;
			Hashtable results1= new Hashtable();
			string @params = String.Empty;
            // Null checks throw plain Exceptions before any network traffic. Empty strings are
            // accepted here and go out as empty fields.
            if (AccountID == null)
			{
				throw new Exception("Custid cannot be null.");
			}
			if (cc == null)
			{
				throw new Exception("Returnurl cannot be null.");
			}
            if (exp == null)
			{
				throw new Exception("Returnurl cannot be null.");
			}

            // The token is requested with the same "sale" action and "xml" return format that the
            // payment POST repeats below, and the data entries go into both requests.
            // isSuccessFull and ErrorReason are set only by this call, so they describe the token
            // step, not the outcome of the sale.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "sale", "xml", data,
                                         out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }

		    // Step two: Perform the transaction
		    System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            // Step two: a new WebRequest to the payment endpoint is created for each call.
            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

            req1.Method = "POST";
		    // The "F" format with invariant culture gives two decimals and a '.' separator on
		    // every locale: 12.5 becomes "12.50" and 3.456 becomes "3.46". aggregators=1 declares
		    // one aggregator, whose ID comes from configuration as aggregator1.
		    @params = "token=" + Uri.EscapeDataString(token) +
		              "&action=" + Uri.EscapeDataString("sale") +
                      "&aggregators=" + Uri.EscapeDataString("1") +
                      "&aggregator1=" + Uri.EscapeDataString(CommonClasses.configurationData.SphereAggregatorID) +
		              "&returnurl=" + Uri.EscapeDataString("xml") +
		              "&amount=" + Uri.EscapeDataString(Amount.ToString("F", System.Globalization.CultureInfo.InvariantCulture)) +
		              "&cc=" + Uri.EscapeDataString(cc) +
		              "&exp=" + Uri.EscapeDataString(exp);

		    // Additional params passed in through the IDictionary(e.g. NameValueCollection)
		    if (data != null)
		    {
		        // Extra fields come after the fixed ones. A key that repeats a fixed name, such as
		        // amount, puts a second copy of that field into the body.
		        foreach (DictionaryEntry entry in data)
		        {
		            @params += "&" + Uri.EscapeDataString((String) entry.Key) + "=" + Uri.EscapeDataString((String) entry.Value);
		        }
		    }

            // The body is sent the same way as in GenerateToken: ContentLength is set first, then
            // the bytes are written and the stream is closed before the reply is read.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
			req1.ContentLength = bytes.Length;
			req1.ContentType = @"application/x-www-form-urlencoded";
			Stream os = req1.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();

			using (WebResponse resp = req1.GetResponse())
			{
				using (Stream stream = resp.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
						// The payment reply must be XML with a trusteeresponse root that holds a
						// token, or FinalizeTransaction throws. The completion POST finishes
						// before either log line is written.
						postsave = FinalizeTransaction(postresult1, results1);
                        // Both log lines are written only after FinalizeTransaction returns, so if
                        // it throws, this call leaves nothing in the "Access" log.
                        // GetCurrentMethod().Name supplies "postPaymentLocal" as the source label.
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Callresponse:" + postresult1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Result:" + postsave);			
					}
				}
			}
			// The completion reply, not the payment reply, is what the caller gets back.
			return postsave;

        }

		/// <summary>
		/// Runs a sale against a stored card using the same three steps and return rules as
		/// postPaymentLocal. The payment body has the token, action, aggregator, return format,
		/// amount and data entries, with no card number or expiry.
		/// </summary>
		public static String postPaymentSavedCard(string AccountID, double Amount, string BillingID, IDictionary data,
                                                 out bool isSuccessFull, out string ErrorReason)
        {
            string postresult1 = String.Empty;
            String postsave = String.Empty;
            Hashtable results1 = new Hashtable();
            string @params = String.Empty;
            // AccountID and BillingID must be non-null, or an exception is thrown before the token
            // is requested.
            if (AccountID == null)
            {
                throw new Exception("Custid cannot be null.");
            }
            if (BillingID == null)
            {
                throw new Exception("BillingID cannot be null.");
            }

            // The token action "sale" matches the action posted in step two.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "sale", "xml",
                                         data, out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }

            // Step two: Perform the transaction
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));


            req1.Method = "POST";
            // The amount is formatted the same way as in postPaymentLocal, with two decimals and a
            // '.' separator.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("sale") +
                      "&aggregators=" + Uri.EscapeDataString("1") +
                      "&aggregator1=" + Uri.EscapeDataString(CommonClasses.configurationData.SphereAggregatorID) +
                      "&returnurl=" + Uri.EscapeDataString("xml") +
                      "&amount=" + Uri.EscapeDataString(Amount.ToString("F", System.Globalization.CultureInfo.InvariantCulture));

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
            req1.ContentLength = bytes.Length;
            req1.ContentType = @"application/x-www-form-urlencoded";
            Stream os = req1.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();

            using (WebResponse resp = req1.GetResponse())
            {
                using (Stream stream = resp.GetResponseStream())
                {
                    using (StreamReader rdr = new StreamReader(stream))
                    {
                        postresult1 = rdr.ReadToEnd().Trim();
                        // As in postPaymentLocal, the raw payment reply and the completion result
                        // are logged only if FinalizeTransaction returns normally.
                        postsave = FinalizeTransaction(postresult1, results1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Callresponse:" + postresult1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Result:" + postsave);			
                    }
                }
            }
            return postsave;

        }

		/// <summary>
		/// Runs a sale from swiped card data. The cc argument carries the track text and goes out
		/// as encryptedtrack, with no separate expiry field. No log lines are written.
		/// </summary>
		public static String postPaymenSwipe(string AccountID, double Amount, string cc, IDictionary data, 
                                             out bool isSuccessFull, out string ErrorReason)
		{
            string postresult1 = String.Empty;
            String postsave = String.Empty;
			Hashtable results1= new Hashtable();
			string @params = String.Empty;
            if (AccountID == null)
			{
				throw new Exception("Custid cannot be null.");
			}

			if (cc == null)
			{
				throw new Exception("Returnurl cannot be null.");
			}
            // A failed token step returns the gateway's reason text and sends no payment request.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "sale", "xml",
                                         data, out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }

			// Step two: Perform the transaction
       
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

			req1.Method = "POST";
            // encryptedtrack is percent-encoded like every other value, so track text with '=' or
            // '^' characters arrives intact in the form body.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("sale")+
                      "&aggregators=" + Uri.EscapeDataString("1") +
                      "&aggregator1=" + Uri.EscapeDataString(CommonClasses.configurationData.SphereAggregatorID) +
                      "&returnurl=" + Uri.EscapeDataString("xml") +
                      "&amount=" + Uri.EscapeDataString(Amount.ToString("F", System.Globalization.CultureInfo.InvariantCulture)) +
                      "&encryptedtrack=" + Uri.EscapeDataString(cc);

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
			req1.ContentLength = bytes.Length;
			req1.ContentType = @"application/x-www-form-urlencoded";
			Stream os = req1.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();

			using (WebResponse resp = req1.GetResponse())
			{
				using (Stream stream = resp.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
						// The completion result is returned without being logged.
						postsave = FinalizeTransaction(postresult1, results1);

					}
				}
			}
			return postsave;
		}

        /// <summary>
        /// Processes a credit (refund) of the given amount
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="Amount"></param>
        /// <param name="TransactionID"></param>
        /// <param name="data"></param>
        /// <param name="isSuccessFull"></param>
        /// <param name="ErrorReason"></param>
        /// <returns></returns>
        public static String ProcessRefund(string AccountID, double Amount, string TransactionID, IDictionary data,
                                           out bool isSuccessFull, out string ErrorReason)
        {
            // Issues a credit with the three-step flow, using the "credit" action in both the
            // token and payment requests along with the formatted amount.
            string postresult1 = String.Empty;
            String postsave = String.Empty;
            Hashtable results1 = new Hashtable();
            string @params = String.Empty;
            if (AccountID == null)
            {
                throw new Exception("Custid cannot be null.");
            }

            // TransactionID must be non-null. The body built below has the token, action,
            // aggregator, return format, amount and data entries.
            if (TransactionID == null)
            {
                throw new Exception("TransactionID cannot be null.");
            }
            // The token action "credit" must match the action posted in step two.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "credit", "xml",
                                         data, out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }

            // Step two: Perform the transaction

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

            req1.Method = "POST";
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("credit") +
                      "&aggregators=" + Uri.EscapeDataString("1") +
                      "&aggregator1=" + Uri.EscapeDataString(CommonClasses.configurationData.SphereAggregatorID) +
                      "&returnurl=" + Uri.EscapeDataString("xml") +
                      "&amount=" + Uri.EscapeDataString(Amount.ToString("F", System.Globalization.CultureInfo.InvariantCulture));

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
            req1.ContentLength = bytes.Length;
            req1.ContentType = @"application/x-www-form-urlencoded";
            Stream os = req1.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();

            using (WebResponse resp = req1.GetResponse())
            {
                using (Stream stream = resp.GetResponseStream())
                {
                    using (StreamReader rdr = new StreamReader(stream))
                    {
                        postresult1 = rdr.ReadToEnd().Trim();
                        postsave = FinalizeTransaction(postresult1, results1);
                        // Logging follows the same rule as postPaymentLocal: nothing is written if
                        // FinalizeTransaction throws.
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Callresponse:" + postresult1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Result:" + postsave);			
                    }
                }
            }
            return postsave;
        }

        /// <summary>
        /// Voids a transaction with the three-step flow and the "void" action. No amount is sent.
        /// </summary>
        public static string ProcessReversal(string AccountID, string TransactionID, IDictionary data, out bool isSuccessFull, out string ErrorReason)
        {
            string postresult1 = String.Empty;
            String postsave = String.Empty;
            Hashtable results1 = new Hashtable();
            string @params = String.Empty;
            if (AccountID == null)
            {
                throw new Exception("Custid cannot be null.");
            }

            if (TransactionID == null)
            {
                throw new Exception("TransactionID cannot be null.");
            }

            // The same void action goes into both the token request and the payment request.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "void", "xml", data, out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }

            // Step two: Perform the transaction

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

            req1.Method = "POST";
            // With no amount field, the body holds only the token, action, aggregator fields,
            // return format and data entries.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("void") +
                      "&aggregators=" + Uri.EscapeDataString("1") +
                      "&aggregator1=" + Uri.EscapeDataString(CommonClasses.configurationData.SphereAggregatorID) +
                      "&returnurl=" + Uri.EscapeDataString("xml");

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }
            
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
            req1.ContentLength = bytes.Length;
            req1.ContentType = @"application/x-www-form-urlencoded";
            Stream os = req1.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();

            using (WebResponse resp = req1.GetResponse())
            {
                using (Stream stream = resp.GetResponseStream())
                {
                    using (StreamReader rdr = new StreamReader(stream))
                    {
                        postresult1 = rdr.ReadToEnd().Trim();
                        // As with the swipe sale, the completion result is returned without
                        // logging.
                        postsave = FinalizeTransaction(postresult1, results1);

                    }
                }
            }
            return postsave;
        }

		/// <summary>
		/// Runs a bank-account sale: the payment body adds the literal media=ach, which needs no
		/// escaping, and sends routing and account numbers in place of card fields. All three
		/// string arguments must be non-null.
		/// </summary>
		public static String postPaymentACH(string AccountID, double Amount, string AccountNumber, string RoutingNumber, IDictionary data, 
                                            out bool isSuccessFull, out string ErrorReason)
        {
            string postresult1 = String.Empty;
            String postsave = String.Empty;
			Hashtable results1= new Hashtable();
			string @params = String.Empty;
            if (AccountID == null)
			{
				throw new Exception("Custid cannot be null.");
			}
            if (AccountNumber == null)
			{
				throw new Exception("AccountNumber cannot be null.");
			}
            if (RoutingNumber == null)
			{
				throw new Exception("RoutingNumber cannot be null.");
			}

            // The token is requested with action "sale", the same as card sales, so the ACH choice
            // appears only in the payment body.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "sale", "xml", data, out isSuccessFull, out ErrorReason);

            if (!isSuccessFull)
            {
                return ErrorReason;
            }

			// Step two: Perform the transaction
       
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

			req1.Method = "POST";
            // Routing and account numbers are escaped, and the amount uses the same invariant
            // two-decimal format as the other sales.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("sale")+
                      "&aggregators=" + Uri.EscapeDataString("1") +
                      "&aggregator1=" + Uri.EscapeDataString(CommonClasses.configurationData.SphereAggregatorID) +
                      "&returnurl=" + Uri.EscapeDataString("xml") +
                      "&media=ach" +
                      "&routing=" + Uri.EscapeDataString(RoutingNumber) +
                      "&account=" + Uri.EscapeDataString(AccountNumber) +
                      "&amount=" + Uri.EscapeDataString(Amount.ToString("F", System.Globalization.CultureInfo.InvariantCulture));

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
			req1.ContentLength = bytes.Length;
			req1.ContentType = @"application/x-www-form-urlencoded";
			Stream os = req1.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();

			using (WebResponse resp = req1.GetResponse())
			{
				using (Stream stream = resp.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
                        postsave = FinalizeTransaction(postresult1, results1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Callresponse:" + postresult1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Result:" + postsave);			

					}
				}
			}
			return postsave;


		}

        /// <summary>
        /// Saves a credit card in the gateway
        /// Token is created with store as action once saved the cc will
        /// return a BillingID which is later used to make a payment with this saved card
        /// </summary>
        /// <param name="AccountID"></param>
        /// <param name="cc"></param>
        /// <param name="exp"></param>
        /// <param name="data"></param>
        /// <param name="isSuccessFull"></param>
        /// <param name="ErrorReason"></param>
        /// <returns></returns>
        public static String SaveCreditCard(string AccountID, string cc, string exp, IDictionary data, out bool isSuccessFull, out string ErrorReason)
        {
            // These defaults are overwritten by the GenerateToken call below before anything reads
            // them.
            isSuccessFull = true;
            ErrorReason = "";
            string postresult1 = String.Empty;
            String postsave = String.Empty;
            Hashtable results1 = new Hashtable();
            string @params = String.Empty;

            // Each null check throws before any request. cc and exp are required because they form
            // the card to store.
            if (AccountID == null)
            {
                throw new Exception("Custid cannot be null.");
            }

            if (cc == null)
            {
                throw new Exception("CC cannot be null.");
            }

            if (exp == null)
            {
                throw new Exception("Expiry cannot be null.");
            }

            // Step one: Generate the token
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "store", "xml", data, out isSuccessFull, out ErrorReason);
            // On a rejected "store" token the gateway's text is returned and no card data is sent.
            if (!isSuccessFull)
            {
                return ErrorReason;
            }
            // Step two: Perform the transaction

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

            req1.Method = "POST";
            // The store request has no amount and no aggregator fields, only the card number,
            // expiry and data entries.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("store") +
                      "&returnurl=" + Uri.EscapeDataString("xml") +
                      "&cc=" + Uri.EscapeDataString(cc) +
                      "&exp=" + Uri.EscapeDataString(exp);

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
            req1.ContentLength = bytes.Length;
            req1.ContentType = @"application/x-www-form-urlencoded";
            Stream os = req1.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();

            using (WebResponse resp = req1.GetResponse())
            {
                using (Stream stream = resp.GetResponseStream())
                {
                    using (StreamReader rdr = new StreamReader(stream))
                    {
                        postresult1 = rdr.ReadToEnd().Trim();
                        // The raw reply is logged before FinalizeTransaction runs, so it is
                        // recorded even when completion throws. The source label here is a fixed
                        // text, not the method name.
                        CommonClasses.FileLogger.AppendLog("Access", "frmAddPaymentPlan:AddPayPlan:", "callresponse:" + postresult1);
                        postsave = FinalizeTransaction(postresult1, results1);

                    }
                }
            }
            return postsave;
        }

		public static String SaveCreditCardSwipe(string AccountID, string ccdata, IDictionary data, 
                                                out bool isSuccessFull, out string ErrorReason)
        {
            // Stores a card from swiped track data through the three-step flow with the "store"
            // action. Only AccountID is null-checked.
            string postresult1 = String.Empty;
            String postsave = String.Empty;
			Hashtable results1= new Hashtable();
			string @params = String.Empty;

            if (AccountID == null)
			{
				throw new Exception("Custid cannot be null.");
			}

            // A rejected token returns the reason text and sends no track data.
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "store", "xml", data,
                                         out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }
			// Step two: Perform the transaction

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

			req1.Method = "POST";
            // The track text goes out as encryptedtrack, as in postPaymenSwipe, with no amount or
            // aggregator fields.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("store") +
                      "&returnurl=" + Uri.EscapeDataString("xml") +
                      "&encryptedtrack=" + Uri.EscapeDataString(ccdata);

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
			req1.ContentLength = bytes.Length;
			req1.ContentType = @"application/x-www-form-urlencoded";
			Stream os = req1.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();

			using (WebResponse resp = req1.GetResponse())
			{
				using (Stream stream = resp.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
						// The completion result is returned without logging.
						postsave = FinalizeTransaction(postresult1, results1);
					}
				}
			}
			return postsave;
		}

        public static String RemoveSaveCreditCard(string AccountID, string billingID, IDictionary data, 
                                                  out bool isSuccessFull, out string ErrorReason)
        {
            // Deletes a stored card through the three-step flow with the "unstore" action.
            // AccountID and billingID must both be non-null.
            string postresult1 = String.Empty;
            String postsave = String.Empty;
            Hashtable results1 = new Hashtable();
            string @params = String.Empty;
            if (AccountID == null)
            {
                throw new Exception("Custid cannot be null.");
            }

            if (billingID == null)
            {
                throw new Exception("billingID cannot be null.");
            }

            // Step one: Generate the token
            string token = GenerateToken(AccountID, CommonClasses.configurationData.QuametecControllerPW, "unstore", "xml",
                                         data, out isSuccessFull, out ErrorReason);
            if (!isSuccessFull)
            {
                return ErrorReason;
            }
            // Step two: Perform the transaction

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            WebRequest req1 = WebRequest.Create(CommonClasses.configurationData.VendorUrl(PAYMENT_URL));

            req1.Method = "POST";
            // The body holds the token, action, return format and data entries, and extra fields
            // are appended as in the other methods.
            @params = "token=" + Uri.EscapeDataString(token) +
                      "&action=" + Uri.EscapeDataString("unstore") +
                      "&returnurl=" + Uri.EscapeDataString("xml");

            // Additional params passed in through the IDictionary(e.g. NameValueCollection)
            if (data != null)
            {
                foreach (DictionaryEntry entry in data)
                {
                    @params += "&" + Uri.EscapeDataString((String)entry.Key) + "=" + Uri.EscapeDataString((String)entry.Value);
                }
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(@params);
            req1.ContentLength = bytes.Length;
            req1.ContentType = @"application/x-www-form-urlencoded";
            Stream os = req1.GetRequestStream();
            os.Write(bytes, 0, bytes.Length);
            os.Close();

            using (WebResponse resp = req1.GetResponse())
            {
                using (Stream stream = resp.GetResponseStream())
                {
                    using (StreamReader rdr = new StreamReader(stream))
                    {
                        postresult1 = rdr.ReadToEnd().Trim();
                        postsave = FinalizeTransaction(postresult1, results1);
                        // The completion result and raw reply are logged under this method's name,
                        // and only if FinalizeTransaction returns.
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Callresponse:" + postresult1);
                        CommonClasses.FileLogger.AppendLog("Access", System.Reflection.MethodBase.GetCurrentMethod().Name, " Result:" + postsave);			
                    }
                }
            }
            return postsave;
        }

        //for history grid
        public static DataSet generateTransactionReport(string custid, string fromdt, string todt, CommonClasses.PatientModel P)
		{
			// Fetches one patient's transactions in a date range as a single GET and maps the CSV
			// reply onto a fixed column layout for display.
			if (custid == null)
			{
				throw new Exception("Custid cannot be null.");
			}

            // Convert.ToDateTime parses with the current culture and throws FormatException for
            // text it cannot read. Both bounds are rewritten as month-day-year with 24-hour time
            // before being escaped.
            DateTime fromDate = System.Convert.ToDateTime(fromdt);
            string beginDate = fromDate.ToString("MM-dd-yyyy HH:mm:ss");
            DateTime toDate = System.Convert.ToDateTime(todt);
            string endDate = toDate.ToString("MM-dd-yyyy HH:mm:ss");


            // custid joins the configured controller ID and the account ID with a comma; the
            // controller ID is inserted unescaped. The ticket filter comes from
            // GetCustomFieldPatID for the patient's IDs, and because this is a GET, the password
            // travels in the URL.
            string @params = "custid=" + CommonClasses.configurationData.QuametecControllerID + "," + Uri.EscapeDataString(custid) + 
				"&password=" + Uri.EscapeDataString(CommonClasses.configurationData.QuametecControllerPW) +
                "&querytype=transaction&format=csv&begindate=" + Uri.EscapeDataString(beginDate) + "&enddate=" + Uri.EscapeDataString(endDate) +
                "&ticket=" + Uri.EscapeDataString(CommonClasses.configurationData.GetCustomFieldPatID(P.PatID, P.GuarID, P.PracticeID));

		
		    System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            // The whole parameter string becomes part of the URL passed to VendorUrl.
            var req = (HttpWebRequest)WebRequest.Create(CommonClasses.configurationData.VendorUrl(QUERY_URL + @params));


			req.Method = "GET";
			req.ContentType = "text/xml";

            string postresult1 = "";

            // GetResponse sends the GET and waits for the reply; a failed request throws
            // WebException to the caller.
            using (var response = (HttpWebResponse)req.GetResponse())
			{
				using (Stream stream = response.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
						
					}
				}
			}
            // The raw CSV is logged under "TRReport" before parsing, so it is kept even if a later
            // mapping step throws.
            CommonClasses.FileLogger.AppendLog("TRReport", "Report", postresult1);
			DataSet records = new DataSet();
                // LoadCSV takes its column names from the reply's first line, and the indexers
                // below look them up by those names.
                DataTable dt = LoadCSV(postresult1);
                dt.TableName = "transaction";

                // The display table has 15 columns in a fixed order, and the loop fills them by
                // position from 0 to 14.
                DataTable dtTransactions = new DataTable("transaction");
				dtTransactions.Columns.Add("CardNumberMasked");
				dtTransactions.Columns.Add("Expiry");
				dtTransactions.Columns.Add("TransactionID");
				// TimeStamp is typed as DateTime, so the trans_date text assigned at position 3 is
				// converted when set and must be in a form that converts.
				dtTransactions.Columns.Add("TimeStamp",typeof(DateTime));
				dtTransactions.Columns.Add("TransactionStatus");
				dtTransactions.Columns.Add("TransactionType");
				dtTransactions.Columns.Add("TransactionAmount");
				dtTransactions.Columns.Add("ApprovedAmount");
				dtTransactions.Columns.Add("BillingID");
				dtTransactions.Columns.Add("CCType");
				dtTransactions.Columns.Add("OriginalTransactionID");
				dtTransactions.Columns.Add("ProviderID");
				dtTransactions.Columns.Add("RefundAmount");
				dtTransactions.Columns.Add("IsPaymentPlanTransaction");
				dtTransactions.Columns.Add("UserName");

				// Every column named in this loop except customfield5 must be present in the CSV
				// header, or the DataRow indexer throws ArgumentException.
				if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        DataRow row = dtTransactions.NewRow();
						row[0] = dr["cc"].ToString();
                        row[1] = dr["exp"].ToString();
						row[2] = dr["transid"].ToString();
						row[3] = dr["trans_date"].ToString();
						row[4] = dr["status_name"].ToString();
						row[5] = dr["action_name"].ToString();
						row[6] = dr["amount"].ToString();
						row[7] = dr["auth_amount"].ToString();
						// billingid1 is either a header with that exact name or the second
						// billingid column, which LoadCSV renames by adding "1".
						row[8] = dr["billingid1"].ToString();
						row[9] = dr["media_name"].ToString();
						row[10] = dr["ref_transid"].ToString();
						row[11] = dr["customfield4"].ToString();
						row[12] = dr["credit_amount"].ToString();

						// customfield5 is optional. When it is absent, IsPaymentPlanTransaction
						// stays DBNull for that row.
						if (dt.Columns.Contains("customfield5"))
                        {
                            row[13] = dr["customfield5"].ToString();
                        }
						row[14] = dr["customfield7"].ToString();
						dtTransactions.Rows.Add(row);
                    }
                }
				// The result DataSet holds only the mapped table, also named "transaction".
				records.Tables.Add(dtTransactions);
            return records;
		}

        //for history grid in admin view
        public static DataSet generateTransactionReportALL(string custid, string fromdt, string todt)
        {
            // Builds the same report as generateTransactionReport but without the ticket filter,
            // so it covers every patient under the account. The raw reply is not logged.
            if (custid == null)
            {
                throw new Exception("Custid cannot be null.");
            }

            // The dates are parsed and reformatted the same way as in generateTransactionReport.
            DateTime fromDate = System.Convert.ToDateTime(fromdt);
            string beginDate = fromDate.ToString("MM-dd-yyyy HH:mm:ss");
            DateTime toDate = System.Convert.ToDateTime(todt);
            string endDate = toDate.ToString("MM-dd-yyyy HH:mm:ss");

            // No ticket parameter is added, which is the only difference in the query from the
            // single-patient report.
            string @params = "custid=" + CommonClasses.configurationData.QuametecControllerID + "," + Uri.EscapeDataString(custid) +
                "&password=" + Uri.EscapeDataString(CommonClasses.configurationData.QuametecControllerPW) +
                "&querytype=transaction&format=csv&begindate=" + Uri.EscapeDataString(beginDate) + "&enddate=" + Uri.EscapeDataString(endDate);


            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            var req = (HttpWebRequest)WebRequest.Create(CommonClasses.configurationData.VendorUrl(QUERY_URL + @params));

            req.Method = "GET";
            req.ContentType = "text/xml";

            string postresult1 = "";

            using (var response = (HttpWebResponse)req.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader rdr = new StreamReader(stream))
                    {
                        postresult1 = rdr.ReadToEnd().Trim();

                    }
                }
            }
            DataSet records = new DataSet();
            // Parsing and column lookup follow the same rules as the single-patient report.
            DataTable dt = LoadCSV(postresult1);
            dt.TableName = "transaction";

            DataTable dtTransactions = new DataTable("transaction");
            dtTransactions.Columns.Add("CardNumberMasked");
            dtTransactions.Columns.Add("Expiry");
            dtTransactions.Columns.Add("TransactionID");
            dtTransactions.Columns.Add("TimeStamp", typeof(DateTime));
            dtTransactions.Columns.Add("TransactionStatus");
            dtTransactions.Columns.Add("TransactionType");
            dtTransactions.Columns.Add("TransactionAmount");
            dtTransactions.Columns.Add("ApprovedAmount");
            dtTransactions.Columns.Add("BillingID");
            dtTransactions.Columns.Add("CCType");
            dtTransactions.Columns.Add("OriginalTransactionID");
            dtTransactions.Columns.Add("ProviderID");
            dtTransactions.Columns.Add("RefundAmount");
            // Position 13 is Ticket here instead of IsPaymentPlanTransaction, so grids built on
            // the two reports differ at that column.
            dtTransactions.Columns.Add("Ticket");
            dtTransactions.Columns.Add("UserName");

            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow row = dtTransactions.NewRow();
                    row[0] = dr["cc"].ToString();
                    row[1] = dr["exp"].ToString();
                    row[2] = dr["transid"].ToString();
                    row[3] = dr["trans_date"].ToString();
                    row[4] = dr["status_name"].ToString();
                    row[5] = dr["action_name"].ToString();
                    row[6] = dr["amount"].ToString();
                    row[7] = dr["auth_amount"].ToString();
                    row[8] = dr["billingid1"].ToString();
                    row[9] = dr["media_name"].ToString();
                    row[10] = dr["ref_transid"].ToString();
                    row[11] = dr["customfield4"].ToString();
                    row[12] = dr["credit_amount"].ToString();
                    // The Ticket column is required here: unlike customfield5 in the
                    // single-patient report, its presence is not checked first.
                    row[13] = dr["Ticket"].ToString();
                    row[14] = dr["customfield7"].ToString();
                    dtTransactions.Rows.Add(row);
                }
            }
            records.Tables.Add(dtTransactions);
            
            return records;
        }

        //for saved card
        public static DataSet generateSavedCreditCards(string custid, string password, string PatID, string GuarID, string PracticeID)
		{
			// Lists a patient's stored billing records. Both custid and password must be non-null,
			// though the password sent is the configured one.
			if (custid == null)
			{
				throw new Exception("Custid cannot be null.");
			}

			if (password == null)
			{
				throw new Exception("Password cannot be null.");
			}


		    // querytype=billingid with fieldid=5 asks for the records whose custom field 5 equals
		    // the GetCustomFieldPatID value for this patient.
		    string @params = "custid=" + CommonClasses.configurationData.QuametecControllerID + "," + Uri.EscapeDataString(custid) +
				"&password=" + Uri.EscapeDataString(CommonClasses.configurationData.QuametecControllerPW) +
                "&querytype=billingid&format=csv&fieldvalue=" + Uri.EscapeDataString(CommonClasses.configurationData.GetCustomFieldPatID(PatID, GuarID, PracticeID))  + "&fieldid=5";

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            var req = (HttpWebRequest)WebRequest.Create(CommonClasses.configurationData.VendorUrl(QUERY_URL + @params));


			req.Method = "GET";
			req.ContentType = "text/xml";

            string postresult1 = "";

            using (var response = (HttpWebResponse)req.GetResponse())
			{
				using (Stream stream = response.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
						
					}
				}
			}

			DataSet records = new DataSet();
                // The CSV table is returned as it was parsed, named "billingid", with every column
                // typed as string and named after the reply's header.
                DataTable dt = LoadCSV(postresult1);
                dt.TableName = "billingid";
				records.Tables.Add(dt);
            return records;
		}

        //for saved payment plan
        public static DataSet generateSavedPaymentPlans(string custid, string password, string PatID, string GuarID, string PracticeID)
		{
			// Sends exactly the same query as generateSavedCreditCards and returns the table in
			// the same form.
			if (custid == null)
			{
				throw new Exception("Custid cannot be null.");
			}

			if (password == null)
			{
				throw new Exception("Password cannot be null.");
			}


			// The billingid query with fieldid=5 is shared with generateSavedCreditCards, so both
			// return the same set of records.
			string @params = "custid=" + CommonClasses.configurationData.QuametecControllerID + "," + Uri.EscapeDataString(custid) +
				"&password=" + Uri.EscapeDataString(CommonClasses.configurationData.QuametecControllerPW) +
                "&querytype=billingid&format=csv&fieldvalue=" + Uri.EscapeDataString(CommonClasses.configurationData.GetCustomFieldPatID(PatID, GuarID, PracticeID)) + "&fieldid=5";


            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3
                                                              | System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            var req = (HttpWebRequest)WebRequest.Create(CommonClasses.configurationData.VendorUrl(QUERY_URL + @params));


			req.Method = "GET";
			req.ContentType = "text/xml";

            string postresult1 = "";

            using (var response = (HttpWebResponse)req.GetResponse())
			{
				using (Stream stream = response.GetResponseStream())
				{
					using (StreamReader rdr = new StreamReader(stream))
					{
						postresult1 = rdr.ReadToEnd().Trim();
						
					}
				}
			}

			DataSet records = new DataSet();
                // As in generateSavedCreditCards, no columns are remapped, so callers read the
                // gateway's own header names.
                DataTable dt = LoadCSV(postresult1);
                dt.TableName = "billingid";
				records.Tables.Add(dt);
           
            return records;

		}

        /// <summary>
        /// Parses CSV text into a DataTable of string columns. The first line names the columns and
        /// every later line becomes a row.
        /// </summary>
        public static DataTable LoadCSV(string content)
        {
            // hasHeader is never changed, so the first line is always treated as the header.
            bool hasHeader = true;
            DataTable dt = new DataTable();
            TextReader tr = new StringReader(content);
            List<int> noncolumn = new List<int>();
            // TextFieldParser splits on commas and handles quoted fields, so a quoted value that
            // contains a comma stays in one column.
            using (Microsoft.VisualBasic.FileIO.TextFieldParser csvReader = new Microsoft.VisualBasic.FileIO.TextFieldParser(tr))
            {
                csvReader.SetDelimiters(new string[] { "," });
                csvReader.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
     
                bool isFirstLine = true;
                while (!csvReader.EndOfData)
                {
                    try
                    {
                        // If ReadFields throws MalformedLineException, the catch below skips that
                        // line and no row is added for it.
                        string[] fieldData = csvReader.ReadFields();
                        //Read columns from the header line
                        if (hasHeader == true && isFirstLine == true)
                        {
                            foreach (string column in fieldData)
                            {
                                // A repeated header name gets "1" appended once:
                                // "billingid,cc,billingid" gives billingid, cc and billingid1. A
                                // third copy of the same name would try to add billingid1 again
                                // and throw DuplicateNameException, which is not caught.
                                if (!dt.Columns.Contains(column))
                                {
                                    dt.Columns.Add(column, typeof(string));
                                }
                                else
                                {
                                    dt.Columns.Add(column + "1", typeof(string));
                                }

                            }
                            isFirstLine = false;
                            continue;
                        }
                        // The row is added before it is filled. A line with fewer fields than the
                        // header leaves the remaining columns DBNull, while a line with more
                        // fields throws IndexOutOfRangeException, which is not caught.
                        DataRow dr = dt.NewRow();
                        dt.Rows.Add(dr);
                        for (int i = 0; i < fieldData.Length; i++)
                        {
                            dr[i] = fieldData[i];

                        }
                    }
                    catch (Microsoft.VisualBasic.FileIO.MalformedLineException)
                    {

                    }
                }
            }
            // Empty content gives a table with no columns and no rows, and the report loops then
            // add nothing.
            return dt;
        }
	}



}
