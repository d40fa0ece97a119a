// Tests of the payments app's screens: one per job through the forms' own handlers, run against
// the PMS and vendor stand-ins and the writeback utility; then the rules the jobs rest on, and
// SPanel, ComboBoxItem and ComboCollection. Windows need a display (xvfb-run).
using CommonClasses;
using DraraRio;
using DraraRio.UserControls;
using DraraRio.Utilities;
using ETLManager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PaymentsTests.Screens
{
    /// <summary>
    /// Starts the PMS and vendor stand-ins from their build output and loads the payments seed
    /// into a fresh app database; kills the stand-ins at the end.
    /// </summary>
    public class ScreensFixture : IDisposable
    {
        /// <summary>
        /// Lines collected for the PMS server process, handed to StandIn.Start. WaitForPms and
        /// PmsHas read them only under a lock on the list itself, so every reader must take that
        /// same lock.
        /// </summary>
        public readonly List<string> PmsLines = new List<string>();

        /// <summary>
        /// Folder inside the vendor server's build output. The ACH feedback test reads every file
        /// here and expects exactly one of them to contain its own comment.
        /// </summary>
        public readonly string MailDir = Path.Combine(TestDatabase.RepoRoot, "stubs/VendorServer/bin/Debug/net48/mail");

        /// <summary>
        /// Both server processes, kept so that Dispose can stop each of them when the test class is
        /// done.
        /// </summary>
        private readonly List<Process> servers = new List<Process>();

        public ScreensFixture()
        {
            // The PMS server comes first and gets the shared PmsLines list; the vendor server gets
            // a list that nothing reads. The seed is loaded only after both have been started.
            servers.Add(StandIn.Start("stubs/PmsServer/bin/Debug/net48/PmsServer.exe", 3020, PmsLines));
            servers.Add(StandIn.Start("stubs/VendorServer/bin/Debug/net48/VendorServer.exe", 8085, new List<string>()));
            StandIn.LoadSeed();
            // These credentials are the ones the login tests type in, and the wrong-password test
            // checks that UserPass still holds this value afterwards.
            configurationData.UserEmail = "frontdesk@practice1.test";
            configurationData.UserPass = "Front#Desk1";
            // A key cached by earlier tests belongs to a vendor stand-in that has since stopped.
            typeof(QuametecAPIHandler).GetField("APIAuthKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
        }

        /// <summary>
        /// The PMS stand-in's line that contains the text, waiting up to 90 seconds for it.
        /// </summary>
        public string WaitForPms(string text)
        {
            // Set inside the condition, which Ui.WaitFor runs on the forms' thread, and read here
            // once the wait has returned.
            string line = null;
            // Returns the first matching line, not the newest one. Tests therefore use a different
            // amount each, so that "amount 11.11" and the like match only that test's writeback.
            Ui.WaitFor(() => { lock (PmsLines) line = PmsLines.FirstOrDefault(l => l.Contains(text)); return line != null; });
            return line;
        }

        /// <summary>
        /// Checks once and does not wait. It only proves that nothing has arrived so far.
        /// </summary>
        public bool PmsHas(string text)
        {
            lock (PmsLines)
            {
                return PmsLines.Any(l => l.Contains(text));
            }
        }

        public void Dispose()
        {
            // Stops the servers in the order they were started.
            servers.ForEach(StandIn.Stop);
        }
    }

    /// <summary>
    /// Runs the forms on one thread with a message loop. A timer on that thread answers every
    /// message box with Answer (recording its text) and hands each other modal window once to
    /// OnDialog, also while a handler waits inside ShowDialog.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Text of every message box the timer has answered, in the order they were answered. Each
        /// test's constructor clears it.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Result given to every message box. The constructor resets it to No, and a test sets Yes
        /// when it needs a confirmation accepted.
        /// </summary>
        public static DialogResult Answer = DialogResult.No;

        /// <summary>
        /// Callback for modal windows other than message boxes. It runs on the forms' thread and is
        /// reset to null before each test.
        /// </summary>
        public static Action<Form> OnDialog;

        /// <summary>
        /// Forms already dealt with. A form stays in this set, so a dialog that remains open across
        /// several ticks is answered or handed on only once. The getter below also uses it as its
        /// lock.
        /// </summary>
        private static readonly HashSet<Form> handled = new HashSet<Form>();

        /// <summary>
        /// Set on the forms' thread before ready is signalled, so the getter never returns null.
        /// </summary>
        private static Control marshal;

        /// <summary>
        /// The control that runs calls on the forms' thread, started on first use (not in a
        /// static constructor, which the thread's own calls into Ui would wait for).
        /// </summary>
        private static Control Marshal
        {
            get
            {
                lock (handled)
                {
                    if (marshal == null)
                    {
                        // Signalled once marshal exists, so that the first caller does not go on
                        // while the thread is still starting.
                        ManualResetEvent ready = new ManualResetEvent(false);
                        Thread thread = new Thread(() =>
                        {
                            Control control = new Control();
                            // CreateControl gives the control a handle on this thread. BeginInvoke
                            // needs that handle and runs its delegates on the thread that owns it.
                            control.CreateControl();
                            // This is a WinForms timer, so Tick runs on this same thread. It also
                            // runs inside the nested message loop of any ShowDialog or message
                            // box, which is what lets it answer dialogs that a handler is blocked
                            // on.
                            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                            timer.Tick += Tick;
                            timer.Start();
                            marshal = control;
                            ready.Set();
                            // Runs the message loop with no main form, so it lasts for the rest of
                            // the process.
                            Application.Run();
                        });
                        // WinForms windows need a single-threaded apartment. As a background
                        // thread, it does not keep the test process alive once the tests finish.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();
                        ready.WaitOne();
                    }
                    return marshal;
                }
            }
        }

        private static void Tick(object sender, EventArgs e)
        {
            // ToList takes a snapshot first, because answering a box or closing a form changes
            // Application.OpenForms during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
            {
                handled.Add(f);
                // The WinForms message box class is matched by its type name, and its text is read
                // from a private field of that class.
                if (f.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    // Setting DialogResult on a modal form ends its ShowDialog with this value.
                    f.DialogResult = Answer;
                }
                else if (OnDialog != null)
                {
                    // Posted, so that the timer keeps answering message boxes the handler opens.
                    Action<Form> handler = OnDialog;
                    // The handler is taken into a local before posting, so a test that reassigns
                    // OnDialog later does not change a handler that is already queued.
                    marshal.BeginInvoke((Action)(() => handler(f)));
                }
            }
        }

        /// <summary>
        /// Runs f on the forms' thread and returns its result, failing after 120 seconds.
        /// </summary>
        public static T Call<T>(Func<T> f)
        {
            // Queued onto the forms' thread; EndInvoke below hands back the result. An exception
            // thrown there, including a failed Assert, is thrown again here on the test thread.
            IAsyncResult ar = Marshal.BeginInvoke(f);
            // The timeout turns a window left open, that no callback closes, into a failing test
            // instead of a hung run.
            if (!ar.AsyncWaitHandle.WaitOne(120000))
            {
                throw new TimeoutException("UI call did not return");
            }
            return (T)Marshal.EndInvoke(ar);
        }

        public static void Call(Action a)
        {
            // The action is wrapped as a function returning null, so it shares the same timeout
            // and the same rethrowing of exceptions.
            Call<object>(() => { a(); return null; });
        }

        /// <summary>
        /// Starts a on the forms' thread without waiting; End waits for it.
        /// </summary>
        public static IAsyncResult Begin(Action a)
        {
            // Used for clicks whose handler blocks in ShowDialog. The test thread stays free to
            // inspect and close that dialog through Call.
            return Marshal.BeginInvoke(a);
        }

        public static void End(IAsyncResult ar)
        {
            if (!ar.AsyncWaitHandle.WaitOne(120000))
            {
                throw new TimeoutException("UI call did not return");
            }
            // Rethrows any exception the action raised, after the same 120-second limit as Call.
            Marshal.EndInvoke(ar);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 90)
        {
            // The condition is checked before the deadline, so it is evaluated at least once even
            // with seconds at 0. It is polled every 200 ms.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Call(condition))
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("condition not met");
                }
                // The test thread sleeps between checks, so the forms' thread can go on running
                // the handler being waited for.
                Thread.Sleep(200);
            }
        }

        public static T Get<T>(object o, string field)
        {
            // GetField on the runtime type with these flags does not find private fields that are
            // declared in a base class. The type of the requested field must match T, or the cast
            // throws.
            return (T)o.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Calls a form's own event handler (sender null, empty event args).
        /// </summary>
        public static void Click(object o, string handler)
        {
            // Matches by name only, so there must be exactly one method with that name. A handler
            // that looks at its sender gets null here; the saved-card test calls its handler
            // itself for that reason.
            o.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
        }
    }

    /// <summary>
    /// xUnit builds one ScreensFixture for all tests in this class and a new ScreensTests for each
    /// test.
    /// </summary>
    public class ScreensTests : IClassFixture<ScreensFixture>
    {
        private readonly ScreensFixture fx;

        public ScreensTests(ScreensFixture _fx)
        {
            fx = _fx;
            // Ui holds static state shared by all tests, so each test starts with No answers, no
            // dialog callback and an empty message list.
            Ui.Answer = DialogResult.No;
            Ui.OnDialog = null;
            lock (Ui.Messages)
            {
                Ui.Messages.Clear();
            }
        }

        private static PatientModel Patient(string PatID)
        {
            // Reads today's appointments afresh on every call. First throws if the ID is not among
            // them.
            return new ETLManagement().GetTodaysAppointments().First(p => p.PatID == PatID);
        }

        private static void Set(Form f, string textBox, string text)
        {
            Ui.Get<TextBox>(f, textBox).Text = text;
        }

        /// <summary>
        /// Opens frmMakePayment for the patient in the given mode (index of its "Pay by" list),
        /// fills it and presses Pay.
        /// </summary>
        private static frmMakePayment OpenPayment(string PatID, int mode, Action<frmMakePayment> fill, out IAsyncResult pay)
        {
            // Creating the form, showing it, choosing the mode and filling it all happen in one
            // call on the forms' thread. The fill runs after the mode is chosen, so it sees
            // whichever controls that mode shows.
            frmMakePayment frm = Ui.Call(() =>
            {
                frmMakePayment f = new frmMakePayment(Patient(PatID));
                f.Show();
                Ui.Get<ComboBox>(f, "cboMode").SelectedIndex = mode;
                fill(f);
                return f;
            });
            // The click is started without waiting, because Finish only ends it after closing
            // frmPaymentComplete.
            pay = Ui.Begin(() => Ui.Click(frm, "btnPay_Click"));
            return frm;
        }

        /// <summary>
        /// Pays and waits until frmPaymentComplete shows its result; the caller closes it with
        /// Finish.
        /// </summary>
        private static frmPaymentComplete Pay(string PatID, int mode, Action<frmMakePayment> fill, out frmMakePayment frm, out IAsyncResult pay)
        {
            frmMakePayment f = OpenPayment(PatID, mode, fill, out pay);
            // Waits in two steps: first for the completion form to exist, then for its status to
            // leave the processing text. Both success and failure end that wait.
            Ui.WaitFor(() => f.objPaymentComplete != null && Ui.Get<Label>(f.objPaymentComplete, "lblPaymentStatus").Text != "Processing Payment...");
            frm = f;
            return f.objPaymentComplete;
        }

        private static void Finish(frmPaymentComplete pc, frmMakePayment frm, IAsyncResult pay)
        {
            // The order matters: closing frmPaymentComplete lets the Pay click return, End then
            // collects it, and only after that is the payment form closed.
            Ui.Call(() => pc.Close());
            Ui.End(pay);
            Ui.Call(() => frm.Close());
        }

        private static int SavedCardCount(frmMakePayment frm)
        {
            return Ui.Call(() => Ui.Get<FlowLayoutPanel>(frm, "flpSavedCards").Controls.Count);
        }

        [Fact]
        public void Login_RefusesEmptyFieldWrongPasswordAndWrongAccount()
        {
            // The account is changed in the last step, so the finally block puts it back for the
            // other tests.
            string account = configurationData.SphereAccount;
            try
            {
                Ui.Call(() =>
                {
                    frmLogin frm = new frmLogin();
                    frm.Show();
                    // Only the email is emptied. The assertion expects the combined message for
                    // email and password.
                    Set(frm, "txtEmail", "");
                    Ui.Click(frm, "btnLogin_Click");
                    Assert.Equal("Please enter email and password.", Ui.Get<Label>(frm, "lblError").Text);

                    Set(frm, "txtEmail", "frontdesk@practice1.test");
                    Set(frm, "txtPassword", "Wrong#Pass7");
                    Ui.Click(frm, "btnLogin_Click");
                    Assert.Equal("Invalid email or password.", Ui.Get<Label>(frm, "lblError").Text);
                    // A refused login must leave the stored password as it was.
                    Assert.Equal("Front#Desk1", configurationData.UserPass);
                    Set(frm, "txtPassword", "Front#Desk1");

                    // A correct password with an unknown account fails at account validation. The
                    // message must carry a detail after its fixed prefix.
                    configurationData.SphereAccount = "999999";
                    Set(frm, "txtEmail", "frontdesk@practice1.test");
                    Ui.Click(frm, "btnLogin_Click");
                    Assert.StartsWith("Unable to validate account. ", Ui.Get<Label>(frm, "lblError").Text);
                    Assert.True(Ui.Get<Label>(frm, "lblError").Text.Length > "Unable to validate account. ".Length);
                    Assert.Null(frm.objMain);
                    frm.Close();
                });
            }
            finally
            {
                configurationData.SphereAccount = account;
            }
        }

        [Fact]
        public void Login_PicksPmsUser_ThenMainListsTodaysAppointmentsThatOpenPayment()
        {
            // With no PMS user stored, login has to ask for one through frmUserSelection.
            configurationData.PMSUserID = "";
            Form opened = null;
            bool cancelled = false;
            // The first selection dialog is cancelled and the second one picks index 1. Any
            // frmMakePayment that is opened is recorded and closed, so the appointment click below
            // can return.
            Ui.OnDialog = f =>
            {
                if (f is frmUserSelection && !cancelled)
                {
                    cancelled = true;
                    Ui.Click(f, "btnCancel_Click");
                }
                else if (f is frmUserSelection)
                {
                    Ui.Get<ComboBox>(f, "cboPMSUser").SelectedIndex = 1;
                    Ui.Click(f, "btnSelect_Click");
                }
                if (f is frmMakePayment)
                {
                    opened = f;
                    f.Close();
                }
            };
            frmLogin login = Ui.Call(() =>
            {
                frmLogin frm = new frmLogin();
                frm.Show();
                Set(frm, "txtEmail", "frontdesk@practice1.test");
                Set(frm, "txtPassword", "Front#Desk1");
                Ui.Click(frm, "btnLogin_Click");
                return frm;
            });
            // The cancelled choice stores nothing and keeps the user on the login form, with an
            // error shown.
            Assert.True(cancelled);
            Assert.Equal("", configurationData.PMSUserID);
            Assert.True(Ui.Call(() => login.objMain == null && login.Visible));
            Assert.Equal("Please select a practice management user.", Ui.Call(() => Ui.Get<Label>(login, "lblError").Text));
            // The second attempt reaches the selection dialog again, and this time index 1 is
            // picked, which gives the user HYG1.
            Ui.Call(() => Ui.Click(login, "btnLogin_Click"));
            Assert.Equal("HYG1", configurationData.PMSUserID);
            // Both the chosen PMS user and the email are written to the Configuration table, one
            // row each.
            DataTable config = new configurationData().GetTableSQL("select Key, Value from Configuration where Key in ('PMSUserID', 'UserEmail')");
            Assert.Equal(2, config.Rows.Count);
            Assert.True(Ui.Call(() => login.objMain.Visible && !login.Visible));
            // The update offer is a modal box: wait until it has been answered before opening another window.
            Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Updates are available:")) && !Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Visible));

            // Appointment cards appear in the order asserted below. Index 2 is Lisa Jones, patient
            // P200.
            List<ucrAppointment> cards = Ui.Call(() => Ui.Get<FlowLayoutPanel>(login.objMain, "flpAppointments").Controls.Cast<ucrAppointment>().ToList());
            Assert.Equal(new[] { "Mary Smith", "Tom Smith", "Lisa Jones", "Omar Haddad" }, cards.Select(c => c.PatNameText));
            // The callback has closed frmMakePayment by the time this Call returns, but its title
            // label can still be read.
            Ui.Call(() => Ui.Click(cards[2], "ucrAppointment_Click"));
            Assert.Equal("Make Payment : Lisa Jones (ID P200)", Ui.Get<Label>(opened, "lblTitle").Text);

            // Closing the main form either disposes the login form or leaves it hidden; the check
            // accepts both.
            Ui.Call(() => login.objMain.Close());
            Assert.True(Ui.Call(() => login.IsDisposed || !login.Visible));
        }

        [Fact]
        public void MainForm_OffersUpdatesFound()
        {
            frmMain main = Ui.Call(() =>
            {
                frmMain frm = new frmMain();
                frm.Show();
                return frm;
            });
            // The update check ends on its own; the test waits for the status label to leave its
            // checking text.
            Ui.WaitFor(() => Ui.Get<Label>(main, "lblUpdateStatus").Text != "Checking for updates...");
            Assert.True(main.isUpdateFound);
            // The offer's message box is answered with the default No, and its text is expected to
            // name the release notes file.
            Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Updates are available:") && m.Contains("ReleaseNotes.txt")));
            Ui.Call(() => main.Close());
        }

        [Fact]
        public void PayByKeyedCard_WithSaveCard_RecordsInPmsAndSavesTheCard()
        {
            // The starting count comes from a form that is never shown and is disposed at once. It
            // is then compared with the count on the form that made the payment.
            int before = Ui.Call(() =>
            {
                frmMakePayment f = new frmMakePayment(Patient("P200"));
                int n = Ui.Get<FlowLayoutPanel>(f, "flpSavedCards").Controls.Count;
                f.Dispose();
                return n;
            });
            frmPaymentComplete pc = Pay("P200", 0, f =>
            {
                Set(f, "txtAmount", "11.11");
                Set(f, "txtCardNumber", "4111111111111111");
                Set(f, "txtExpiry", "1230");
                Ui.Get<CheckBox>(f, "chkSaveCard").Checked = true;
            }, out frmMakePayment frm, out IAsyncResult pay);
            Assert.True(pc.isPaymentSuccessfull);
            Assert.True(pc.isCardSaved);
            // The receipt keeps only the last four digits of the keyed number.
            Assert.Equal("xxxx-xxxx-xxxx-1111", Ui.Get<string>(pc, "ReceiptCCNumber"));
            Assert.Contains("party P200", fx.WaitForPms("amount 11.11"));
            Assert.Equal("Transaction recorded in " + configurationData.PMSName, Ui.Get<Label>(pc, "labelPMSWriteback").Text);
            Ui.Call(() => pc.Close());
            Ui.End(pay);
            // Counted after the Pay click has ended, on the same form, which now lists one card
            // more.
            Assert.Equal(before + 1, SavedCardCount(frm));
            Ui.Call(() => frm.Close());
        }

        [Fact]
        public void PayBySwipe_ThenReceiptShowsThePayment()
        {
            // Mode 1 takes the raw track data from txtSwipeData instead of the card fields.
            frmPaymentComplete pc = Pay("P100", 1, f =>
            {
                Set(f, "txtAmount", "12.12");
                Set(f, "txtSwipeData", "%B4111111111111111^SMITH/MARY^3012101?;4111111111111111=30121010000?");
            }, out frmMakePayment frm, out IAsyncResult pay);
            Assert.True(pc.isPaymentSuccessfull);
            Assert.Contains("party P100", fx.WaitForPms("amount 12.12"));

            Dictionary<string, string> receipt = null;
            // Set only after the payment, so that this callback handles nothing but the receipt
            // dialog. It copies the labels and closes the dialog so the click can return.
            Ui.OnDialog = f =>
            {
                if (f is frmReceipt)
                {
                    receipt = new[] { "lblPatientName", "lblTransactionID", "lblTransactionType", "lblCCNumber", "lblTransactionTotal" }.ToDictionary(n => n, n => Ui.Get<Label>(f, n).Text);
                    f.Close();
                }
            };
            Ui.Call(() => Ui.Click(pc, "btnViewReceipt_Click"));
            Assert.Equal("Mary Smith", receipt["lblPatientName"]);
            Assert.Equal(Ui.Get<Label>(pc, "lblTransID").Text, receipt["lblTransactionID"]);
            Assert.Equal("CreditCardSwipe", receipt["lblTransactionType"]);
            // For a swiped payment the receipt masks all sixteen digits, unlike the keyed payment
            // above.
            Assert.Equal("xxxx-xxxx-xxxx-xxxx", receipt["lblCCNumber"]);
            // The currency text follows the current culture of the test thread, which is expected
            // to match the forms' thread here.
            Assert.Equal(12.12.ToString("C"), receipt["lblTransactionTotal"]);
            Finish(pc, frm, pay);
        }

        [Fact]
        public void PayBySavedCard_ChargesTheSelectedCard()
        {
            PatientModel P = Patient("P300");
            // A card is saved directly through the wrapper first, so that mode 2 has at least one
            // card to list.
            Assert.True(SphereAPIWrapper.SaveCreditCard(configurationData.SphereAccount, "", "", P, "5454545454545454", "1129", configurationData.CustID, "Omar Haddad", P.Zip, "", "", "", out string _, out string _));
            frmPaymentComplete pc = Pay("P300", 2, f =>
            {
                Set(f, "txtAmount", "13.13");
                ucrSavedCard card = Ui.Get<FlowLayoutPanel>(f, "flpSavedCards").Controls.Cast<ucrSavedCard>().Last();
                // Called with the card as sender, because Ui.Click would pass null.
                f.GetType().GetMethod("SavedCard_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { card, EventArgs.Empty });
            }, out frmMakePayment frm, out IAsyncResult pay);
            Assert.True(pc.isPaymentSuccessfull);
            Assert.Equal("xxxx-xxxx-xxxx-xxxx", Ui.Get<string>(pc, "ReceiptCCNumber"));
            Assert.Contains("party P300", fx.WaitForPms("amount 13.13"));
            Finish(pc, frm, pay);
        }

        [Fact]
        public void PayByAch_ThenFeedbackReachesTheMailSink()
        {
            // Mode 3 is ACH. The completion form then shows "-" for the card number.
            frmPaymentComplete pc = Pay("P101", 3, f =>
            {
                Set(f, "txtAmount", "14.14");
                Set(f, "txtAccountNumber", "12345678");
                Set(f, "txtRoutingNumber", "021000021");
            }, out frmMakePayment frm, out IAsyncResult pay);
            Assert.True(pc.isPaymentSuccessfull);
            Assert.Equal("-", Ui.Get<string>(pc, "ReceiptCCNumber"));
            Assert.Contains("party P100", fx.WaitForPms("amount 14.14"));

            // A fresh GUID makes the comment unique, so Single below finds this test's mail even
            // when the folder holds mail from other runs.
            string comment = "Quick checkout " + Guid.NewGuid().ToString("N");
            bool sent = false;
            Ui.OnDialog = f =>
            {
                if (f is frmFeedbackForm)
                {
                    Set(f, "txtComment", comment);
                    Ui.Click(f, "btnSend_Click");
                    sent = ((frmFeedbackForm)f).isFeedbackSent;
                }
            };
            // Setting a rating of 4 and then clicking the rater opens frmFeedbackForm, which the
            // callback fills and sends.
            Ui.Call(() =>
            {
                Ui.Get<ShaperRater.Rater>(pc, "rater1").CurrentRating = 4;
                Ui.Click(pc, "rater1_Click");
            });
            Assert.True(sent);
            // Reads every file in the mail folder. It fails if none, or more than one, contains
            // this comment.
            string mail = Directory.GetFiles(fx.MailDir).Select(File.ReadAllText).Single(m => m.Contains(comment));
            Assert.Contains("Rating: 4 of 5", mail);
            Finish(pc, frm, pay);
        }

        [Fact]
        public void DeclinedCard_FailsAndIsNotRecorded()
        {
            frmPaymentComplete pc = Pay("P100", 0, f =>
            {
                Set(f, "txtAmount", "15.15");
                Set(f, "txtCardNumber", "4111111111111111");
                Set(f, "txtExpiry", "0120");
            }, out frmMakePayment frm, out IAsyncResult pay);
            // The payment has been declined by the time the status leaves its processing text.
            Assert.False(pc.isPaymentSuccessfull);
            Assert.Equal("Payment failed.", Ui.Get<Label>(pc, "lblPaymentStatus").Text);
            Assert.Equal("Credit card payment declined.", Ui.Get<Label>(pc, "lblFailedReason").Text);
            Finish(pc, frm, pay);
            // Checked after Finish, by which time the payment flow has ended without any PMS line
            // for this amount.
            Assert.False(fx.PmsHas("amount 15.15"));
        }

        [Fact]
        public void MobileRequest_ForPatientWithMobileAccount_IsSent()
        {
            string sent = null;
            // Mode 4 opens the note dialog first and then the confirmation, all inside the Pay
            // click. That is why End(pay) covers the whole request.
            Ui.OnDialog = f =>
            {
                if (f is frmMobilePayNote)
                {
                    Set(f, "txtNote", "Balance after cleaning");
                    Ui.Click(f, "btnOK_Click");
                }
                if (f is frmMobilePaymentSent)
                {
                    sent = Ui.Get<Label>(f, "lblMessage").Text;
                    f.Close();
                }
            };
            // No frmPaymentComplete is awaited, because the mobile request ends with
            // frmMobilePaymentSent instead.
            frmMakePayment frm = OpenPayment("P100", 4, f => Set(f, "txtAmount", "16.16"), out IAsyncResult pay);
            Ui.End(pay);
            Assert.Equal("A payment request for " + 16.16.ToString("C") + " was sent to the patient's mobile app.", sent);
            Ui.Call(() => frm.Close());
        }

        [Fact]
        public void MobileRequest_ForPatientWithoutMobileAccount_InvitesThem()
        {
            string email = null;
            bool invited = false;
            Ui.OnDialog = f =>
            {
                if (f is frmMobilePayNote)
                {
                    Set(f, "txtNote", "Balance after cleaning");
                    Ui.Click(f, "btnOK_Click");
                }
                // For a patient without a mobile account, the invitation form opens with the
                // patient's email already filled in.
                if (f is frmInviteToMobilizer)
                {
                    email = Ui.Get<TextBox>(f, "txtEmail").Text;
                    Ui.Click(f, "btnInvite_Click");
                    invited = ((frmInviteToMobilizer)f).isInvited;
                    f.Close();
                }
            };
            frmMakePayment frm = OpenPayment("P200", 4, f => Set(f, "txtAmount", "17.17"), out IAsyncResult pay);
            Ui.End(pay);
            Assert.Equal("lisa.jones@patients.test", email);
            Assert.True(invited);
            // The confirmation arrives as a message box that the timer answers and records.
            Assert.Contains("Invitation sent.", Ui.Messages);
            Ui.Call(() => frm.Close());
        }

        [Fact]
        public void RemoveSavedCard_TakesItOffTheList()
        {
            PatientModel P = Patient("P101");
            Assert.True(SphereAPIWrapper.SaveCreditCard(configurationData.SphereAccount, "", "", P, "4111111111111111", "1131", configurationData.CustID, "Tom Smith", P.Zip, "", "", "", out string _, out string _));
            // The removal asks for confirmation in a message box, which must be answered Yes.
            Ui.Answer = DialogResult.Yes;
            frmMakePayment frm = Ui.Call(() =>
            {
                frmMakePayment f = new frmMakePayment(P);
                f.Show();
                Ui.Get<ComboBox>(f, "cboMode").SelectedIndex = 2;
                return f;
            });
            int before = SavedCardCount(frm);
            Ui.Call(() =>
            {
                ucrSavedCard card = Ui.Get<FlowLayoutPanel>(frm, "flpSavedCards").Controls.Cast<ucrSavedCard>().Last();
                Label remove = Ui.Get<Label>(card, "lblRemove");
                // OnClick is protected. Calling it raises the label's Click event, so the handler
                // subscribed to it runs, wherever it is declared.
                remove.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(remove, new object[] { EventArgs.Empty });
            });
            Assert.Contains("Card removed successfully.", Ui.Messages);
            Assert.Equal(before - 1, SavedCardCount(frm));
            Ui.Call(() => frm.Close());
        }

        [Fact]
        public void Refund_PartOfAPayment_ThenMoreThanIsLeftIsRefused()
        {
            PatientModel P = Patient("P300");
            // Charges 30 outside the forms. The returned transaction ID is used below to find the
            // grid row to refund.
            Assert.True(SphereAPIWrapper.ProcessCardLocal(configurationData.SphereAccount, "", "", P, 30, "4111111111111111", "1230", configurationData.CustID, "DR2", out string transID, out string _));
            // Uses a comma as the decimal separator; this parses as 4.04 under de-DE.
            string amount = "4,04";
            Ui.OnDialog = f =>
            {
                if (f is frmRefund)
                {
                    Set(f, "txtRefundAmount", amount);
                    Ui.Get<ComboBox>(f, "cboAdjustmentTypes").SelectedIndex = 0;
                    Ui.Click(f, "btnProcess_Click");
                    // Only the dialog for the second, refused amount is closed here, so that its
                    // Call in refund can return.
                    if (amount != "4,04")
                    {
                        f.Close();
                    }
                }
            };
            frmMakePayment frm = Ui.Call(() =>
            {
                frmMakePayment f = new frmMakePayment(P);
                f.Show();
                return f;
            });
            // The refunds are made where the decimal separator is a comma.
            CultureInfo german = new CultureInfo("de-DE");
            Action refund = () => Ui.Call(() =>
            {
                // The culture is switched on the forms' thread, where the refund text is parsed
                // and its messages are formatted, and is put back afterwards.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = german;
                DataGridView grid = Ui.Get<DataGridView>(frm, "grdTransactions");
                // Selects the row of the 30 charge, so the refund applies to that transaction.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["TransactionID"].Value.ToString() == transID).Cells[0];
                Ui.Click(frm, "btnRefund_Click");
                Thread.CurrentThread.CurrentCulture = culture;
            });
            refund();
            Assert.Contains("Refund processed successfully.", Ui.Messages);
            Assert.Contains("party P300", fx.WaitForPms("amount 4.04"));

            // 30 minus the 4.04 already refunded leaves 25.96, so 26,00 is refused. The message
            // ends with that remainder in German currency format.
            amount = "26,00";
            refund();
            Assert.Contains(Ui.Messages, m => m.EndsWith("You can refund only " + 25.96.ToString("C2", german)));
            Ui.Call(() => frm.Close());
            // The refused refund must leave no PMS line for its amount.
            Assert.False(fx.PmsHas("amount 26.00"));
        }

        [Fact]
        public void Refund_AboveTheAmountGivenOrZero_IsRefusedBeforeTheGateway()
        {
            PatientModel P = Patient("P100");
            Ui.Call(() =>
            {
                frmRefund frm = new frmRefund(P, "", "025-0000101", 10, 75);
                frm.Show();
                Ui.Get<ComboBox>(frm, "cboAdjustmentTypes").SelectedIndex = 0;
                // Both a refund above the amount and a zero refund are refused, each with the same
                // message asserted below.
                foreach (string amount in new[] { "20", "0" })
                {
                    Set(frm, "txtRefundAmount", amount);
                    Ui.Click(frm, "btnProcess_Click");
                }
                // After two refusals the Process button is still enabled.
                Assert.True(Ui.Get<Button>(frm, "btnProcess").Enabled);
                frm.Close();
            });
            Assert.Equal(new[] { "Full refund already processed for this transaction.", "Full refund already processed for this transaction." }, Ui.Messages);

            // In multi-practice mode a patient whose practice is not listed starts with none chosen.
            bool multi = configurationData.isMultiPracticeMode;
            // The practice ID is changed on this PatientModel only. Patient reads appointments
            // afresh, so other tests are not affected.
            P.PracticeID = "9";
            try
            {
                configurationData.isMultiPracticeMode = true;
                Ui.Call(() =>
                {
                    frmRefund frm = new frmRefund(P, "", "025-0000101", 10, 75);
                    frm.Show();
                    Ui.Get<ComboBox>(frm, "cboAdjustmentTypes").SelectedIndex = 0;
                    Set(frm, "txtRefundAmount", "5");
                    Ui.Click(frm, "btnProcess_Click");
                    Assert.Equal("Select practice", Ui.Get<ErrorProvider>(frm, "errorProvider1").GetError(Ui.Get<ComboBox>(frm, "cboPracticeList")));
                    frm.Close();
                });
            }
            finally
            {
                configurationData.isMultiPracticeMode = multi;
            }
        }

        [Fact]
        public void PracticeChoice_OnlyInMultiPracticeMode_AndWalkoutReachThePms()
        {
            bool multi = configurationData.isMultiPracticeMode;
            try
            {
                // In multi-practice mode the practice list is shown and starts on practice 1.
                // Choosing index 1 sends practice 2 to the PMS.
                configurationData.isMultiPracticeMode = true;
                frmPaymentComplete pc = Pay("P100", 0, f =>
                {
                    Assert.True(Ui.Get<ComboBox>(f, "cboPractice").Visible);
                    Assert.Equal("1:Riverside Dental", Ui.Get<ComboBox>(f, "cboPractice").SelectedItem);
                    Ui.Get<ComboBox>(f, "cboPractice").SelectedIndex = 1;
                    Ui.Get<CheckBox>(f, "chkWalkout").Checked = true;
                    Set(f, "txtAmount", "18.18");
                    Set(f, "txtCardNumber", "4111111111111111");
                    Set(f, "txtExpiry", "1230");
                }, out frmMakePayment frm, out IAsyncResult pay);
                Finish(pc, frm, pay);
                string walkout = fx.WaitForPms("amount 18.18");
                Assert.Contains("practice 2 ", walkout);
                // The trailing spaces keep "practice 2 " from matching a longer number. Walkout is
                // checked here, so the line must not contain "statement 0 ".
                Assert.DoesNotContain("statement 0 ", walkout);

                // In single-practice mode the list is hidden, and the line carries practice 1 with
                // statement 0.
                configurationData.isMultiPracticeMode = false;
                pc = Pay("P100", 0, f =>
                {
                    Assert.False(Ui.Get<ComboBox>(f, "cboPractice").Visible);
                    Set(f, "txtAmount", "19.19");
                    Set(f, "txtCardNumber", "4111111111111111");
                    Set(f, "txtExpiry", "1230");
                }, out frm, out pay);
                Finish(pc, frm, pay);
                Assert.Contains("practice 1 statement 0 ", fx.WaitForPms("amount 19.19"));
            }
            finally
            {
                configurationData.isMultiPracticeMode = multi;
            }
        }

        [Fact]
        public void PaymentComplete_WhenTheWritebackFails_WarnsAndHidesTheReceipt()
        {
            string path = configurationData.WritebackUtilityPath;
            try
            {
                // A writeback utility that does not exist makes the PMS step fail after the card
                // charge has succeeded.
                configurationData.WritebackUtilityPath = "/nonexistent/CommandLineRunner.exe";
                frmPaymentComplete pc = Pay("P200", 0, f =>
                {
                    Set(f, "txtAmount", "21.21");
                    Set(f, "txtCardNumber", "4111111111111111");
                    Set(f, "txtExpiry", "1230");
                }, out frmMakePayment frm, out IAsyncResult pay);
                Assert.True(pc.isPaymentSuccessfull);
                Assert.Equal("Unable to add transaction in " + configurationData.PMSName, Ui.Get<Label>(pc, "labelPMSWriteback").Text);
                // With the writeback failed, the receipt button stays hidden, and a message box
                // reports the failure.
                Assert.False(Ui.Call(() => Ui.Get<Button>(pc, "btnViewReceipt").Visible));
                Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Unable to add payment in ")));
                Finish(pc, frm, pay);
            }
            finally
            {
                configurationData.WritebackUtilityPath = path;
            }
        }

        [Fact]
        public void MakePayment_MissingModeDetails_AreRefusedWithoutPaying()
        {
            // Mode 2 with no card chosen is refused inside the click, so End returns without any
            // completion form.
            frmMakePayment frm = OpenPayment("P100", 2, f => Set(f, "txtAmount", "22.22"), out IAsyncResult pay);
            Ui.End(pay);
            Ui.Call(() =>
            {
                Assert.Null(frm.objPaymentComplete);
                Assert.Equal("Select a saved card", Ui.Get<ErrorProvider>(frm, "errorProvider1").GetError(Ui.Get<ComboBox>(frm, "cboMode")));
                // Mode 3 with empty account and routing numbers is refused too, and the error is
                // shown on the routing number box.
                Ui.Get<ComboBox>(frm, "cboMode").SelectedIndex = 3;
                Ui.Click(frm, "btnPay_Click");
                Assert.Null(frm.objPaymentComplete);
                Assert.Equal("Enter account and routing number", Ui.Get<ErrorProvider>(frm, "errorProvider1").GetError(Ui.Get<TextBox>(frm, "txtRoutingNumber")));
                frm.Close();
            });
        }

        [Fact]
        public void SPanel_PaintsARoundedDimGrayPanel()
        {
            // The panel is painted straight into a bitmap through its protected OnPaint, so the
            // pixels can be read back.
            using (SPanel panel = new SPanel { Size = new Size(200, 100) })
            using (Bitmap bmp = new Bitmap(200, 100))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                typeof(SPanel).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new PaintEventArgs(g, new Rectangle(0, 0, 200, 100)) });
                // The centre is filled with DimGray, while the corner pixel stays white because
                // the rounded edge leaves it unpainted.
                Assert.Equal(Color.DimGray.ToArgb(), bmp.GetPixel(100, 50).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void ComboBoxItem_ShowsItsValueAndKeepsItsImage()
        {
            Bitmap image = new Bitmap(16, 16);
            using (ComboBox cbo = new ComboBox())
            {
                ComboBoxItem item = new ComboBoxItem("Saved Card", image);
                cbo.Items.Add(item);
                // The combo shows the item's value as its text, and the item keeps the exact image
                // object it was given.
                Assert.Equal("Saved Card", cbo.GetItemText(cbo.Items[0]));
                Assert.Same(image, ((ComboBoxItem)cbo.Items[0]).Image);
            }
        }

        [Fact]
        public void ComboCollection_AddsToAndRemovesFromTheComboBox_RaisingUpdateItems()
        {
            using (ComboBox cbo = new ComboBox())
            {
                int updates = 0;
                // ItemsBase ties the collection to the combo's own items. UpdateItems counts
                // changes.
                ComboCollection<ComboBoxItem> items = new ComboCollection<ComboBoxItem> { ItemsBase = cbo.Items, UpdateItems = (s, e) => updates++ };
                ComboBoxItem card = new ComboBoxItem("Card");
                items.Add(new ComboBoxItem("Cash"));
                items.Insert(0, card);
                Assert.Same(card, items[0]);
                Assert.Equal(1, items.IndexOf(items[1]));
                items.Remove(card);
                Assert.False(items.Contains(card));
                Assert.Equal(new object[] { "Cash" }, cbo.Items.Cast<ComboBoxItem>().Select(i => i.Value));
                // One update each for Add, Insert and Remove. IndexOf and Contains raise none.
                Assert.Equal(3, updates);
                Assert.Equal(1, items.Count);
                // Clearing the collection also empties the combo.
                items.Clear();
                Assert.Empty(cbo.Items);
            }
        }
    }
}
