/*
 * Runs xUnit tests of the payment code against a temporary SQLite database, an external PMS server
 * process and an in-process HTTP listener that the vendor URL is pointed at. TestDatabase gives
 * each caller a new database file by resetting the static DatabasePath, so anything that reads the
 * configurationData statics sees the last Create call. StandIn launches the PMS server under mono,
 * waits for its port and seeds the database. PmsStandInFixture does this once for all
 * WritebackTests and kills the process afterwards. VendorUtilityTests swap VendorBaseUrl, and in
 * one case the culture, and restore both in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonClasses;
using DraraRio.Utilities;
using ETLManager;
using Xunit;

// The app keeps its settings in statics, so the tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PaymentsTests
{
    /// <summary>
    /// Points configurationData at a fresh SQLite file with the app's tables.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// BaseDirectory is the test build folder, and four levels up is taken as the repository
        /// root. Every exe, seed and config path below is resolved against it.
        /// </summary>
        public static string RepoRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        public static configurationData Create()
        {
            // A new GUID name on each call keeps each test's rows apart. Because the path is
            // static, every configurationData created afterwards uses this file.
            configurationData.DatabasePath = Path.Combine(Path.GetTempPath(), "payments-" + Guid.NewGuid().ToString("N") + ".db");
            configurationData config = new configurationData();
            // Runs before anything is inserted; the tests rely on it to give the new file the
            // app's tables.
            config.CheckAppTables();
            return config;
        }
    }

    /// <summary>
    /// Runs the stand-ins from their build output and loads the payments seed.
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// Starts a stand-in, collecting the lines it prints, and waits until its port answers.
        /// </summary>
        public static Process Start(string exe, int port, List<string> lines)
        {
            // The exe path is quoted so that a repository root containing spaces stays one
            // argument to mono.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestDatabase.RepoRoot, exe) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            Process p = new Process { StartInfo = info };
            // Output events arrive on other threads, so lines is locked here and by every reader.
            // A null Data marks the end of the stream and is skipped.
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            // Stderr is read and discarded so that a full error pipe can't block the process.
            p.ErrorDataReceived += (s, e) => { };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            // Polls for readiness. A successful TCP connect returns the process; a refused one
            // retries every 200 ms for up to 60 seconds, after which the process is killed and a
            // TimeoutException is thrown.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return p;
                    }
                }
                catch (SocketException)
                {
                    if (DateTime.Now > end)
                    {
                        p.Kill();
                        throw new TimeoutException(exe + " did not answer on port " + port);
                    }
                    Thread.Sleep(200);
                }
            }
        }

        public static void Stop(Process p)
        {
            if (!p.HasExited)
            {
                p.Kill();
            }
            // Waits at most five seconds after the kill, so a process that lingers doesn't hang
            // teardown.
            p.WaitForExit(5000);
        }

        /// <summary>
        /// Points the writeback utility at the PMS configuration file when nothing else has, and loads
        /// the seed, whose VendorBaseUrl and WritebackUtilityPath point the app at the stand-ins.
        /// </summary>
        public static void LoadSeed()
        {
            // Set on this process, so every child process launched afterwards inherits it.
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            string runnerFolder = Path.Combine(TestDatabase.RepoRoot, "writeback/CommandLineRunner/bin/Debug/net48");
            // An existing SscSettings.ini is left as it is. Only a missing one is written,
            // pointing at the PMS server's config XML.
            if (!File.Exists(Path.Combine(runnerFolder, "SscSettings.ini")))
            {
                File.WriteAllText(Path.Combine(runnerFolder, "SscSettings.ini"), "[Pms]\nConfigFilePath=" + Path.Combine(TestDatabase.RepoRoot, "stubs/PmsServer/PmsConfig.xml") + "\n");
            }
            configurationData config = TestDatabase.Create();
            // Passing true reports failures, so a broken seed throws here instead of leaving later
            // tests on a half-filled database.
            config.ExecuteSQL(File.ReadAllText(Path.Combine(TestDatabase.RepoRoot, "stubs/PaymentsSeed/seed.sql")), true);
            // Loading the seeded configuration rows into the statics is what points the app at the
            // local servers.
            config.SetConfigurationVariables();
        }
    }

    public class ConfigurationDataTests
    {
        [Fact]
        public void ConfigurationValuesRoundTripThroughTheConfigurationTable()
        {
            configurationData config = TestDatabase.Create();
            config.UpdateConfiguration("SphereAccount", "111");
            // The second update for the same key must replace the first, because 222 is expected
            // below.
            config.UpdateConfiguration("SphereAccount", "222");
            config.UpdateConfiguration("isMultiPracticeMode", "1");
            // An unknown key must not break the later load.
            config.UpdateConfiguration("NoSuchSetting", "x");
            config.ExecuteSQL("insert into Practice(PracticeID, PracticeName, IsSelected) values('1', 'North', 1), ('2', 'South', 0)", true);
            // The statics are cleared so the asserts can pass only if SetConfigurationVariables
            // reads the values back from the table.
            configurationData.SphereAccount = "";
            configurationData.isMultiPracticeMode = false;

            new configurationData().SetConfigurationVariables();

            Assert.Equal("222", configurationData.SphereAccount);
            Assert.True(configurationData.isMultiPracticeMode);
            // Only the row with IsSelected 1 should end up in SelectedPractice.
            Assert.Single(configurationData.SelectedPractice);
            Assert.Equal("North", configurationData.GetSelectedPractice("1").PracticeName);
            // An ID that isn't selected is still expected to resolve to the selected practice,
            // North.
            Assert.Equal("North", configurationData.GetSelectedPractice("2").PracticeName);
        }

        [Fact]
        public void ExecuteSQLReportsFailuresOnlyWhenAsked()
        {
            configurationData config = TestDatabase.Create();

            // With false, a failing statement returns -1 instead of throwing.
            Assert.Equal(-1, config.ExecuteSQL("insert into NoSuchTable values(1)", false));
            Assert.ThrowsAny<Exception>(() => config.ExecuteSQL("insert into NoSuchTable values(1)", true));
        }

        /// <summary>
        /// The statements are frmRefund's: the worker's insert after a refund, and the running total
        /// its Process button sums before allowing another.
        /// </summary>
        [Fact]
        public void RefundRunningTotalCountsOnlyTheTransactionsOwnRefunds()
        {
            configurationData config = TestDatabase.Create();
            // T'1 contains a quote, which exercises the doubling in the statement. T2's refund
            // must stay out of T'1's total.
            foreach (KeyValuePair<string, double> refund in new[] { new KeyValuePair<string, double>("T'1", 30), new KeyValuePair<string, double>("T'1", 20.5), new KeyValuePair<string, double>("T2", 7) })
            {
                config.ExecuteSQL("insert into RefundDetails(TransID,RefundValue) values('" + refund.Key.Replace("'", "''") + "'," + refund.Value.ToString() + ");", false);
            }

            // The doubled quote makes the literal 'T''1', which matches the stored T'1.
            DataTable dataTable = config.GetTableSQL("select * from RefundDetails where TransID='" + "T'1".Replace("'", "''") + "'");
            double alreadyProcessed = 0;
            foreach (DataRow dr in dataTable.Rows)
            {
                double amt = 0;
                // Values that don't parse are skipped rather than failing the sum.
                if (double.TryParse(dr["RefundValue"].ToString(), out amt))
                {
                    alreadyProcessed = alreadyProcessed + amt;
                }
            }

            // 30 plus 20.5 from T'1's rows gives 50.5; T2's 7 is excluded.
            Assert.Equal(50.5, alreadyProcessed);
        }
    }

    /// <summary>
    /// Starts the PMS stand-in and loads the payments seed, whose WritebackUtilityPath points at the
    /// writeback utility's build output.
    /// </summary>
    public class PmsStandInFixture : IDisposable
    {
        private readonly List<string> pmsLines = new List<string>();
        private readonly Process pmsServer;

        public PmsStandInFixture()
        {
            pmsServer = StandIn.Start("stubs/PmsServer/bin/Debug/net48/PmsServer.exe", 3020, pmsLines);
            // xUnit builds this fixture once per test class, so all writeback tests share one
            // server and one database.
            StandIn.LoadSeed();
        }

        public string PmsOutput
        {
            get
            {
                lock (pmsLines)
                {
                    // Joined under the same lock the output handler uses, giving a snapshot of
                    // every line so far.
                    return string.Join("\n", pmsLines);
                }
            }
        }

        public void Dispose()
        {
            StandIn.Stop(pmsServer);
        }
    }

    public class WritebackTests : IClassFixture<PmsStandInFixture>
    {
        private readonly PmsStandInFixture pms;

        public WritebackTests(PmsStandInFixture _pms)
        {
            pms = _pms;
        }

        [Fact]
        public void PaymentWritebackRecordsThePaymentInThePms()
        {
            WritebackModel wb = new WritebackModel
            {
                PatID = "P101",
                GuarID = "P100",
                ProviderID = "DR1",
                PaymentTypeID = "1",
                PaymentTypeDescription = "Credit Card",
                Amount = 42.5,
                PaymentDate = DateTime.Now,
                PaymentNote = DateTime.Now.ToString("yyyy-MM-dd") + "|CCENT|42.5|P101|DR1|TID 1",
                PracticeID = "1",
                UserID = "HYG1",
                AddtoWalkout = true
            };

            // The return value reports success of the writeback itself; the PMS output line is
            // checked separately.
            Assert.True(new ETLManagement().PerformPaymentWriteback(wb));
            // Output reaches the fixture asynchronously, so the test pauses before searching it.
            Thread.Sleep(500);
            // The PMS records the payment against guarantor P100 rather than patient P101, with
            // the amount at two decimals.
            Assert.Contains("DebitPayment amount 42.50 party P100 practice 1", pms.PmsOutput);
        }

        /// <summary>
        /// The PMS refuses a payment for a patient it does not know, and the utility prints TranNum -1.
        /// </summary>
        [Fact]
        public void PaymentWritebackFailsWhenThePmsCreatesNoTransaction()
        {
            WritebackModel wb = new WritebackModel
            {
                PatID = "P999",
                GuarID = "P999",
                ProviderID = "DR1",
                PaymentTypeID = "1",
                Amount = 10,
                PaymentDate = DateTime.Now,
                PaymentNote = "unknown patient",
                PracticeID = "1",
                UserID = "DR1"
            };

            // P999 is unknown to the PMS, so the writeback must report false.
            Assert.False(new ETLManagement().PerformPaymentWriteback(wb));
        }

        [Fact]
        public void AdjustmentWritebackRecordsTheRefundInThePms()
        {
            AdjustMentWritebackModel awb = new AdjustMentWritebackModel
            {
                PatID = "P200",
                GuarID = "P200",
                ProviderID = "HYG1",
                AdjustmentTypeID = "10",
                AdjustmentDescription = "Card Refund",
                Amount = 12.25,
                AdjustmentDate = DateTime.Now,
                AdjustmentNote = "refund",
                PracticeID = "1",
                UserID = ""
            };

            // UserID is empty here, yet the adjustment is still expected to be written.
            Assert.True(new ETLManagement().PerformAdjustmentWriteback(awb));
            Thread.Sleep(500);
            Assert.Contains("Adjustment amount 12.25 party P200 practice 1", pms.PmsOutput);
        }
    }

    /// <summary>
    /// Calls of the app's utilities against a listener in place of the vendor, which answers a path
    /// it has a reply for with 200 and that reply, and any other with 201, keeping each request body.
    /// </summary>
    public class VendorUtilityTests
    {
        private readonly List<string> bodies = new List<string>();

        private HttpListener Listen(Func<string, string> replyFor)
        {
            HttpListener listener = new HttpListener();
            // The port is fixed at 8096, so two listeners can't coexist. The assembly-level
            // setting keeps the tests serial.
            listener.Prefixes.Add("http://127.0.0.1:8096/");
            listener.Start();
            // Set only after Start succeeds, so the app's calls reach this listener. Each caller
            // saves and restores the previous value.
            configurationData.VendorBaseUrl = "http://127.0.0.1:8096";
            Task.Run(() =>
            {
                while (true)
                {
                    // Requests are served one at a time on a background task. The body is stored
                    // before the reply is chosen, so it is kept even for paths without a reply.
                    HttpListenerContext ctx = listener.GetContext();
                    lock (bodies)
                    {
                        bodies.Add(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                    }
                    string reply = replyFor(ctx.Request.Url.AbsolutePath);
                    byte[] data = Encoding.UTF8.GetBytes(reply ?? "{}");
                    // A null reply means no canned answer, so the client gets {} with status 201.
                    ctx.Response.StatusCode = reply == null ? 201 : 200;
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Under a culture with a decimal comma, the payment request still carries 12.50 and a copay
        /// of "25.00" still reads as 25.
        /// </summary>
        [Fact]
        public void VendorAmountsKeepTheDecimalPointUnderACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string baseUrl = configurationData.VendorBaseUrl;
            HttpListener listener = Listen(path => path.EndsWith("/patient_copay") ? "[{\"items\":[{\"amount\":\"25.00\"}]}]" : null);
            try
            {
                // de-DE writes 12.5 as 12,5, so an amount formatted with the current culture would
                // fail the check below.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                QuametecAPIHandler api = new QuametecAPIHandler();

                Assert.True(api.PostPaymentToMobilizer(12.5, "P100", "P100", "DR1", "1", "Copay", "Mary", "Smith", "North", "Dr One"));
                lock (bodies)
                {
                    // Only this call's body is searched, although the copay request's body is
                    // recorded too.
                    Assert.Contains(bodies, b => b.Contains("\"transaction_amount\":\"12.50\""));
                }
                // The reply nests the amount in items inside an array. Under de-DE, parsing 25.00
                // with the current culture would yield 2500, so 25 is expected only if the culture
                // is ignored.
                Assert.Equal(25, api.GetPatientCoPay(new PatientModel { PatID = "P100", GuarID = "P100", PracticeID = "1" }));
            }
            finally
            {
                // Restored in finally so a failed assert doesn't leave later tests under de-DE or
                // pointed at a closed listener.
                Thread.CurrentThread.CurrentCulture = culture;
                configurationData.VendorBaseUrl = baseUrl;
                listener.Close();
            }
        }

        /// <summary>
        /// Newtonsoft.Json.dll beside the app has a product version with a commit suffix; a newer
        /// one on the update server is still found.
        /// </summary>
        [Fact]
        public void UpdateCheckFindsANewerLibraryWhoseProductVersionIsNotANumber()
        {
            string baseUrl = configurationData.VendorBaseUrl;
            HttpListener listener = Listen(path => path == "/updateinfo.json" ? "[{\"BinaryName\":\"Newtonsoft.Json.dll\",\"Version\":\"13.0.4.0\",\"LastModifiedTime\":\"2026-01-01 00:00:00\",\"MD5FileHash\":\"00\"}]" : null);
            try
            {
                List<string> files;

                Assert.True(new LiveUpdateChecker().CheckUpdates(out files));
                Assert.Equal(new[] { "Newtonsoft.Json.dll" }, files);
            }
            finally
            {
                configurationData.VendorBaseUrl = baseUrl;
                listener.Close();
            }
        }
    }
}
