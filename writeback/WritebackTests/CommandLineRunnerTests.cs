/*
 * Drives the CommandLineRunner entry end to end: each case runs the built program under mono with
 * name=value arguments and checks both its printed result and the line the PmsStandIn server
 * printed for the record it made. xUnit builds a new instance for every case, so each case gets a
 * freshly started server with reset settings, and the server is killed in Dispose.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WritebackTests
{
    /// <summary>
    /// Each job of the CommandLineRunner entry, run as the program against a fresh stand-in.
    /// </summary>
    public sealed class CommandLineRunnerTests : IDisposable
    {
        private readonly PmsStandIn pms = new PmsStandIn();

        /// <summary>
        /// Starts the entry as its own mono process, with every argument quoted. It waits up to a
        /// minute, then gives the trimmed standard output.
        /// </summary>
        private static string Run(params string[] args)
        {
            return PmsStandIn.Run("CommandLineRunner", args);
        }

        /// <summary>
        /// A payment goes through ProcessLog: spread over P100's open charges 501 (120) and 502 (80),
        /// the rest on the -1 entry, and the walkout takes the highest statement number.
        /// </summary>
        [Theory]
        [InlineData("250.00", "statement 12 by Anna Berg DDS: -120.00 to 501 (balance 0.00); -80.00 to 502 (balance 0.00); -50.00 unapplied")]
        [InlineData("200.00", "-120.00 to 501 (balance 0.00); -80.00 to 502 (balance 0.00)")]
        [InlineData("50.00", ": -50.00 to 501 (balance 70.00)")]
        public void PaymentIsSpreadOverOpenChargesWithTheRestUnapplied(string amount, string details)
        {
            string[] args = { "1417934302", "CommandName=1417936317", "PatId=P101", "GuarId=P100", "Prov=DR1", "PaytypeId=3", "Amount=" + amount, "ProcDate=2026-12-13", "ProcNote=Card payment", "PracticeId=1", "UserId=DR1", "IsApplyWalkout=true" };
            string output = Run(args);

            // The result is a fixed 10-character prefix followed by the new transaction number, so
            // the number is parsed from position 10.
            Assert.StartsWith("1417934505", output);
            int tranNum = int.Parse(output.Substring(10));
            Assert.True(tranNum > 0, output);
            // The tail of the line shows how the amount was spread. For example, 50.00 covers only
            // part of 501's 120.00 and leaves balance 70.00, while 250.00 clears both 501 and 502
            // and leaves 50.00 unapplied.
            Assert.EndsWith(details, pms.Printed(l => l.StartsWith("created transaction " + tranNum + " DebitPayment amount " + amount + " party P100")));

            // A channel still open when Main ends writes its aborted receive thread after the result.
            Assert.StartsWith("1417934505", PmsStandIn.RunHere("CommandLineRunner", args));
            // This count is taken right after the in-process Main returns, so any connection Main
            // opened to port 3020 must already be gone.
            Assert.Equal(0, PmsStandIn.Connections(3020));
        }

        /// <summary>
        /// An adjustment goes through ProcessLog as a positive, unapplied amount whatever its sign.
        /// </summary>
        [Theory]
        [InlineData("-25.00")]
        [InlineData("25.00")]
        public void AdjustmentIsPostedPositiveAndUnapplied(string amount)
        {
            // The two cases differ only in the sign of the amount.
            string output = Run("1417934302", "CommandName=1417936317", "PatId=P200", "GuarId=P200", "Prov=HYG1", "AdjustmentType=5", "Amount=" + amount, "ProcDate=2026-12-13", "ProcNote=Refund", "PracticeId=1");

            // A fresh server prints the line ending in 25.00 unapplied only for this case, so the
            // first such line is this transaction's.
            Assert.StartsWith("created transaction " + output.Substring(10) + " Adjustment amount 25.00 party P200", pms.Printed(l => l.EndsWith(": 25.00 unapplied")));
        }

        /// <summary>
        /// Insurance credits (with and without walkout) and write-offs go through WalkoutProcessor.
        /// </summary>
        [Theory]
        [InlineData("PaytypeId=2", "40.00", "true", "InsuranceCredit amount 40.00 party P100 practice 1 statement 12 by Anna Berg DDS: -40.00 to 501")]
        [InlineData("PaytypeId=2", "40.00", "false", "InsuranceCredit amount 40.00 party P100 practice 1 statement 0 by Anna Berg DDS: -40.00 to 501")]
        [InlineData("AdjustmentType=4", "-15.00", "false", "WriteOff amount 15.00 party P100 practice 1 statement 0 by Anna Berg DDS: 15.00 unapplied")]
        public void InsuranceCreditAndWriteOffGoThroughTheWalkout(string type, string amount, string walkout, string printed)
        {
            // IsApplyWalkout decides whether the transaction carries statement 12 or statement 0.
            string output = Run("1417934302", "CommandName=accountcreditinsurancewriteback", "PatId=P100", "GuarId=P100", "Prov=DR1", type, "Amount=" + amount, "ProcDate=2026-12-13", "ProcNote=Insurance", "PracticeId=1", "IsApplyWalkout=" + walkout);

            // The transaction number follows the 17-character prefix.
            Assert.StartsWith("Lanrifen TranNum=", output);
            Assert.StartsWith("created transaction " + output.Substring(17) + " " + printed, pms.Printed(l => l.StartsWith("created transaction " + output.Substring(17) + " ")));
        }

        [Fact]
        public void AppointmentIsCreatedAndItsStatusUpdated()
        {
            Assert.Equal("true", Run("1417934288", "CommandName=change", "PatId=P300", "Provider=DR2", "ApptDate=2026-12-22", "ApptTime=10:00", "ApptLength=45", "ApptDesc=New patient exam", "LocationId=1", "ApptTypeId=2", "PracticeId=1"));
            // The value Printed returns is ignored here. Printed itself fails the case when no
            // such line appears within about 20 seconds, which is 100 waits of 200 ms.
            pms.Printed(l => l.StartsWith("created appointment") && l.EndsWith("patient P300 start 2026-12-22 10:00 status Missing"));

            // The delete job with SrNo 7001 and ConfirmationStatus 1 gives the server's update
            // line for appointment 7001. It does not give a removal.
            Assert.Equal("true", Run("1417934288", "CommandName=delete", "SrNo=7001", "ConfirmationStatus=1"));
            pms.Printed(l => l == "updated appointment 7001 patient P100 status CaseAccepted");
        }

        [Fact]
        public void DialogLooksUpATransaction()
        {
            // Main gets only the job argument. The action runs on the dialog's UI thread, and the
            // dialog is closed afterwards.
            PmsStandIn.WithDialog("CommandLineRunner", "1417934283", form =>
            {
                form.Controls.Find("txtTranNum", true)[0].Text = "501";
                ((Button)form.Controls.Find("btnOpenTransaction", true)[0]).PerformClick();
                Assert.StartsWith("Tran Num: 501 Date: ", form.Controls.Find("lblResults", true)[0].Text);
                Assert.EndsWith("Desc: Periodic oral evaluation", form.Controls.Find("lblResults", true)[0].Text);
                // The lookup's connection to port 3020 must be closed once the click has returned.
                Assert.Equal(0, PmsStandIn.Connections(3020));
            });
        }

        /// <summary>
        /// The expected output comes first and the program's arguments follow. No arguments and an
        /// unknown command print the same token, and a missing or unparsable field is named in the
        /// message.
        /// </summary>
        [Theory]
        [InlineData("command from plugin", "1417934334")]
        [InlineData("SUCCESS", "1417934320")]
        [InlineData("1417934212", "nosuchcommand")]
        [InlineData("1417934212")]
        [InlineData("Missing required field: GuarId", "1417934302", "CommandName=1417936317", "PatId=P100", "Prov=DR1", "Amount=5", "ProcDate=2026-12-13")]
        [InlineData("Invalid value for Amount: five", "1417934302", "CommandName=1417936317", "PatId=P100", "GuarId=P100", "Prov=DR1", "Amount=five", "ProcDate=2026-12-13")]
        public void OtherCommandsAndBadInput(string expected, params string[] args)
        {
            Assert.Equal(expected, Run(args));
        }

        public void Dispose()
        {
            pms.Dispose();
        }
    }
}
