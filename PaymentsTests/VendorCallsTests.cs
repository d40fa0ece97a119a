using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CommonClasses;
using DraraRio;
using DraraRio.Utilities;
using TrusteeAPI;
using Xunit;

namespace PaymentsTests.Vendor
{
    /// <summary>
    /// Starts the vendor stand-in (stubs/VendorServer) and loads the payments seed, whose
    /// VendorBaseUrl points the app's vendor URLs at it.
    /// </summary>
    public class VendorStandInFixture : IDisposable
    {
        /// <summary>
        /// The process handle is kept so that Dispose stops the same process the constructor
        /// started.
        /// </summary>
        private readonly Process vendorServer;

        public VendorStandInFixture()
        {
            vendorServer = StandIn.Start("stubs/VendorServer/bin/Debug/net48/VendorServer.exe", 8085, new List<string>());
            StandIn.LoadSeed();
        }

        public void Dispose()
        {
            StandIn.Stop(vendorServer);
        }
    }

    /// <summary>
    /// The payments app's vendor calls that no screen makes, each through the stand-in with two
    /// inputs and one the code or the vendor refuses; and the gateway failures of the screens' calls.
    /// </summary>
    public class VendorCallsTests : IClassFixture<VendorStandInFixture>
    {
        /// <summary>
        /// Each shared patient is its own guarantor. The P300 patient is in practice 2 with
        /// provider DR2, so the plan, reversal and copay tests also cover a second practice and
        /// provider.
        /// </summary>
        private static readonly PatientModel Mary = new PatientModel { PatID = "P100", GuarID = "P100", PracticeID = "1", ProviderID = "DR1" };
        private static readonly PatientModel Lisa = new PatientModel { PatID = "P200", GuarID = "P200", PracticeID = "1", ProviderID = "HYG1" };
        private static readonly PatientModel Omar = new PatientModel { PatID = "P300", GuarID = "P300", PracticeID = "2", ProviderID = "DR2" };

        /// <summary>
        /// The account, customer ID, insurer and claim text are fixed, and empty strings go in the
        /// two arguments after the account, so tests vary only the amount, card and expiry. The
        /// call's success flag is returned, and its transaction ID and response are passed through
        /// unchanged.
        /// </summary>
        private static bool InsurancePayment(double amount, string card, string expiry, out string transID, out string response)
        {
            return SphereAPIWrapper.ProcessInsurancePayment(configurationData.SphereAccount, "", "", amount, card, expiry, configurationData.CustID, "Delta Dental", "claim 7", out transID, out response);
        }

        [Fact]
        public void ProcessInsurancePaymentApprovesValidCardsOnly()
        {
            string transID, response;

            // The vendor's response is the assertion message, so a failed approval shows the
            // reply. An approved sale's transaction ID starts with 025-.
            Assert.True(InsurancePayment(45, "4111111111111111", "1229", out transID, out response), response);
            Assert.StartsWith("025-", transID);
            Assert.True(InsurancePayment(120.5, "5454545454545454", "0330", out transID, out response), response);
            // Changing only the card number's last digit gives the invalid-card message. A valid
            // card with expiry 0124 gets the decline message instead, so the test covers both
            // refusal texts.
            Assert.False(InsurancePayment(10, "4111111111111112", "1229", out transID, out response));
            Assert.Equal("Invalid credit card details.", response);
            Assert.False(InsurancePayment(10, "4111111111111111", "0124", out transID, out response));
            Assert.Equal("Credit card payment declined.", response);
        }

        /// <summary>
        /// A bad-data reply, or no gateway answering, fails the call.
        /// </summary>
        [Fact]
        public void GatewayFailuresAreNotReportedAsSuccess()
        {
            string transID, response, masked;
            Assert.False(SphereAPIWrapper.SaveCreditCard(configurationData.SphereAccount, "", "", Lisa, "4111111111111112", "1230", configurationData.CustID, "Lisa Jones", "", "", "", "", out transID, out response));
            Assert.Equal("Invalid credit card details.", response);
            Assert.False(SphereAPIWrapper.ProcessUsingSavedCard(configurationData.SphereAccount, "", Lisa, 10, "B09999", configurationData.CustID, "HYG1", out transID, out response));
            Assert.False(SphereAPIWrapper.RefundTransaction(configurationData.SphereAccount, "", "", Lisa, 10, configurationData.CustID, "HYG1", "025-0999999", out transID, out response));

            // The original value is saved for the finally block because configurationData is
            // shared. Leaving the dead URL would send every later call to a port with no gateway.
            string vendorBaseUrl = configurationData.VendorBaseUrl;
            // Port 1 on the loopback address normally has no listener, so each call below gets no
            // gateway answer and must return false rather than report success.
            configurationData.VendorBaseUrl = "http://127.0.0.1:1";
            try
            {
                Assert.False(SphereAPIWrapper.ProcessCardLocal(configurationData.SphereAccount, "", "", Lisa, 10, "4111111111111111", "1230", configurationData.CustID, "HYG1", out transID, out response));
                Assert.False(SphereAPIWrapper.ProcessCardSwipe(configurationData.SphereAccount, "", "", Lisa, 10, ";4111111111111111=30121010000?", configurationData.CustID, "HYG1", out transID, out response, out masked));
                Assert.False(SphereAPIWrapper.ProcessUsingACH(configurationData.SphereAccount, "", "", Lisa, 10, "12345678", "021000021", configurationData.CustID, "HYG1", out transID, out response));
                Assert.False(InsurancePayment(10, "4111111111111111", "1229", out transID, out response));
                // The customer-ID check must also report failure when nothing answers.
                Assert.False(SphereAPIWrapper.ValidateCustID(configurationData.SphereAccount, out response));
            }
            finally
            {
                // This runs even when an assertion above throws, since xUnit raises failed asserts
                // as exceptions.
                configurationData.VendorBaseUrl = vendorBaseUrl;
            }
        }

        [Fact]
        public void ReversalTransactionVoidsAnApprovedSaleOnce()
        {
            string sale1, sale2, transID, response;
            // The two sales to reverse are made here. Their results are not asserted; only their
            // transaction IDs are used.
            InsurancePayment(20, "4111111111111111", "1229", out sale1, out response);
            InsurancePayment(30, "5454545454545454", "1229", out sale2, out response);

            // Here the amount goes as text with two decimals, unlike the double of the payment
            // call. An approved reversal returns a new transaction ID, not the sale's.
            Assert.True(SphereAPIWrapper.ReversalTransaction(configurationData.SphereAccount, "", "", Mary, "20.00", configurationData.CustID, "DR1", sale1, out transID, out response), response);
            Assert.NotEqual(sale1, transID);
            Assert.True(SphereAPIWrapper.ReversalTransaction(configurationData.SphereAccount, "", "", Omar, "30.00", configurationData.CustID, "DR2", sale2, out transID, out response), response);
            // Reversing the second sale a second time is refused, so each sale can be reversed
            // only once.
            Assert.False(SphereAPIWrapper.ReversalTransaction(configurationData.SphereAccount, "", "", Omar, "30.00", configurationData.CustID, "DR2", sale2, out transID, out response));
            // A null sale ID gets its own message, unlike the repeated reversal, whose message is
            // not checked.
            Assert.False(SphereAPIWrapper.ReversalTransaction(configurationData.SphereAccount, "", "", Mary, "20.00", configurationData.CustID, "DR1", null, out transID, out response));
            Assert.Equal("TransactionID cannot be null.", response);
        }

        /// <summary>
        /// Both ways of saving a plan store a card with the plan's terms, found by the saved plan query.
        /// </summary>
        [Fact]
        public void SavePaymentPlansAreFoundBySavedPaymentPlanQuery()
        {
            string transID, response;
            // Keyed entry and swipe each save one plan. Amount, cycle, start, payment type and
            // payment count all go as strings.
            Assert.True(SphereAPIWrapper.SavePaymentPlan(configurationData.SphereAccount, "", "", Lisa, "4111111111111111", "1230", configurationData.CustID, "60.00", "1m", "2027-01-05", "CreditCardLocal", "5", "Lisa Jones", "62701", "HYG1", out transID, out response), response);
            // The plan is later read back with expiry 0130, which matches the 3001 after '=' in
            // the swipe track with its two pairs of digits swapped.
            Assert.True(SphereAPIWrapper.SavePaymentPlanWithSwipe(configurationData.SphereAccount, "", "", Omar, ";5454545454545454=3001101?", configurationData.CustID, "25.00", "2w", "2027-02-01", "CreditCardSwipe", "10", "Omar Haddad", "", "DR2", out transID, out response), response);
            // The same plan with an invalid card is refused with the card message, and the next
            // call shows that a null swipe is refused as well.
            Assert.False(SphereAPIWrapper.SavePaymentPlan(configurationData.SphereAccount, "", "", Lisa, "4111111111111112", "1230", configurationData.CustID, "60.00", "1m", "2027-01-05", "CreditCardLocal", "5", "", "", "HYG1", out transID, out response));
            Assert.Equal("Invalid credit card details.", response);
            Assert.False(SphereAPIWrapper.SavePaymentPlanWithSwipe(configurationData.SphereAccount, "", "", Omar, null, configurationData.CustID, "25.00", "2w", "2027-02-01", "CreditCardSwipe", "10", "", "", "DR2", out transID, out response));

            // Single() fails on zero or several rows, so each patient must hold exactly the one
            // plan saved above, and the refused attempts must have added none.
            DataRow lisaPlan = TrusteeProxy.generateSavedPaymentPlans(configurationData.SphereAccount, "", "P200", "P200", "1").Tables[0].Rows.Cast<DataRow>().Single();
            DataRow omarPlan = TrusteeProxy.generateSavedPaymentPlans(configurationData.SphereAccount, "", "P300", "P300", "2").Tables[0].Rows.Cast<DataRow>().Single();
            // Cards are stored masked to their last four digits: for example, 4111111111111111
            // comes back as ************1111. The amount, cycle and payment count come back
            // exactly as sent.
            Assert.Equal(new[] { "************1111", "1230", "60.00", "1m", "5", "y" }, new[] { "cc", "exp", "amount", "cycle", "payments", "bcustomfield6" }.Select(c => lisaPlan[c].ToString()));
            // The provider passed last, DR2, is read back from bcustomfield4.
            Assert.Equal(new[] { "************5454", "0130", "25.00", "2w", "10", "DR2" }, new[] { "cc", "exp", "amount", "cycle", "payments", "bcustomfield4" }.Select(c => omarPlan[c].ToString()));
            // Assert.Throws<Exception> passes only when the exception's type is exactly Exception
            // and not a subclass, so a null second argument must raise a plain Exception.
            Assert.Throws<Exception>(() => TrusteeProxy.generateSavedPaymentPlans(configurationData.SphereAccount, null, "P200", "P200", "1"));
        }

        [Fact]
        public void TransactionReportAllListsTheAccountsTransactionsInTheDateRange()
        {
            // The end bound carries 23:59:59 so that the whole last day falls inside the range.
            // The first range spans two days and the second covers only the later one.
            DataTable december = TrusteeProxy.generateTransactionReportALL(configurationData.SphereAccount, "2026-12-01", "2026-12-02 23:59:59").Tables[0];
            DataTable secondOnly = TrusteeProxy.generateTransactionReportALL(configurationData.SphereAccount, "2026-12-02", "2026-12-02 23:59:59").Tables[0];

            // The report must contain exactly these two IDs, in this order.
            Assert.Equal(new[] { "025-0000101", "025-0000102" }, december.Rows.Cast<DataRow>().Select(r => r["TransactionID"].ToString()));
            DataRow row = secondOnly.Rows.Cast<DataRow>().Single();
            // The fields are compared as strings, so the amount must come back formatted with two
            // decimals, as in 120.00.
            Assert.Equal(new[] { "P101-P100-1", "DR1", "B00001", "120.00", "mc" }, new[] { "Ticket", "ProviderID", "BillingID", "TransactionAmount", "CCType" }.Select(c => row[c].ToString()));
            // Assert.Equal compares this as a boxed DateTime, so the column must hold a DateTime
            // value, not text.
            Assert.Equal(new DateTime(2026, 12, 2, 14, 40, 0), row["TimeStamp"]);
            Assert.Throws<Exception>(() => TrusteeProxy.generateTransactionReportALL(null, "2026-12-01", "2026-12-31"));
        }

        [Fact]
        public void ValidateReceiptAcceptsOnlyTheGatewaysSignedResult()
        {
            bool success;
            string reason;
            // Each receipt is joined into &-separated pairs before validation. The second uses the
            // card that is refused elsewhere, so even a refused payment's receipt must validate.
            string receipt1 = TrusteeProxy.postPaymentLocal(configurationData.SphereAccount, 9.99, "4111111111111111", "1229", null, out success, out reason).Replace("\n", "&");
            string receipt2 = TrusteeProxy.postPaymentLocal(configurationData.SphereAccount, 5, "4111111111111112", "1229", null, out success, out reason).Replace("\n", "&");

            Assert.True(TrusteeProxy.ValidateReceipt(receipt1, configurationData.QuametecControllerPW));
            Assert.True(TrusteeProxy.ValidateReceipt(receipt2, configurationData.QuametecControllerPW));
            // Changing one value, or using a different password, breaks the check, so the
            // validation depends on both the receipt text and the controller password.
            Assert.False(TrusteeProxy.ValidateReceipt(receipt1.Replace("status=approved", "status=accepted"), configurationData.QuametecControllerPW));
            Assert.False(TrusteeProxy.ValidateReceipt(receipt1, "another password"));
            // An empty receipt throws a plain Exception rather than returning false.
            Assert.Throws<Exception>(() => TrusteeProxy.ValidateReceipt("", configurationData.QuametecControllerPW));
        }

        /// <summary>
        /// GetPaymentPlanForPatient, AddPaymentPlanForPatient and DeletePaymentPlan share the
        /// scheduled tasks of the vendor API.
        /// </summary>
        [Fact]
        public void PaymentPlansAreAddedReadAndDeletedAtTheVendor()
        {
            QuametecAPIHandler api = new QuametecAPIHandler();
            string reason;

            // The P100 patient already has task ST00001 before anything is added.
            Assert.Equal("ST00001", api.GetPaymentPlanForPatient(Mary).ScheduledTaskID);
            Assert.True(api.AddPaymentPlanForPatient(new PaymentPlanAddObject { practice_id = "1", patient_id = "P200", guarantor_id = "P200", billing_id = "B09001", amount = "60.00", cycle = "1m", start = "2027-01-05", payments = "5" }, out reason), reason);
            Assert.True(api.AddPaymentPlanForPatient(new PaymentPlanAddObject { practice_id = "2", patient_id = "P300", guarantor_id = "P300", billing_id = "B09002", amount = "25.00", cycle = "2w", start = "2027-02-01", payments = "10" }, out reason), reason);
            // A plan with an empty patient ID and no guarantor or billing ID is refused.
            Assert.False(api.AddPaymentPlanForPatient(new PaymentPlanAddObject { practice_id = "1", patient_id = "", amount = "1.00" }, out reason));
            PaymentPlanV2Item lisaPlan = api.GetPaymentPlanForPatient(Lisa);
            Assert.Equal(new[] { "B09001", "60.00", "1m", "5" }, new[] { lisaPlan.billing_id, lisaPlan.amount, lisaPlan.cycle, lisaPlan.payments });
            Assert.Equal("B09002", api.GetPaymentPlanForPatient(Omar).billing_id);

            // The ScheduledTaskID read back above is the key used for deletion.
            Assert.True(api.DeletePaymentPlan(lisaPlan.ScheduledTaskID, out reason), reason);
            // A patient without a plan still gets an item, with an empty ScheduledTaskID rather
            // than null. Otherwise this line would throw instead of comparing.
            Assert.Equal("", api.GetPaymentPlanForPatient(Lisa).ScheduledTaskID);
            // Deleting the same task a second time fails.
            Assert.False(api.DeletePaymentPlan(lisaPlan.ScheduledTaskID, out reason));
        }

        [Fact]
        public void GetPatientCoPayReadsTheVendorsCopayOrZero()
        {
            QuametecAPIHandler api = new QuametecAPIHandler();

            // The copay comes back as a number, and a patient with no copay at the vendor yields 0
            // rather than an error.
            Assert.Equal(25, api.GetPatientCoPay(Mary));
            Assert.Equal(40, api.GetPatientCoPay(Omar));
            Assert.Equal(0, api.GetPatientCoPay(Lisa));
        }

        [Fact]
        public void PostInviteAlltoMobilizerSchedulesAPracticesInvite()
        {
            QuametecAPIHandler api = new QuametecAPIHandler();
            string reason;

            // Each practice gets its own invite under the same customer and master IDs, while an
            // object with every field unset is refused.
            Assert.True(api.PostInviteAlltoMobilizer(new InviteAllObject { cust_id = configurationData.CustID, master_id = configurationData.MasterCustomerID, practice_id = "1" }, out reason), reason);
            Assert.True(api.PostInviteAlltoMobilizer(new InviteAllObject { cust_id = configurationData.CustID, master_id = configurationData.MasterCustomerID, practice_id = "2" }, out reason), reason);
            Assert.False(api.PostInviteAlltoMobilizer(new InviteAllObject(), out reason));
        }
    }
}
