/*
 * Drives the ServerConfig entry in the same way, with a fresh PmsStandIn server for each case. It
 * checks the program's printed result and the server's line for the record created. The proclog
 * and dialog cases also check that no connection to port 990 is left established, and the
 * appointment case checks port 3020.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace WritebackTests
{
    /// <summary>
    /// Each job of the ServerConfig entry, run as the program against a fresh stand-in.
    /// </summary>
    public sealed class ServerConfigTests : IDisposable
    {
        private readonly PmsStandIn pms = new PmsStandIn();

        private static string Run(params string[] args)
        {
            return PmsStandIn.Run("ServerConfig", args);
        }

        [Fact]
        public void ProclogGoesThroughTheWritebackCallbackHandler()
        {
            // This is the same payment shape as the CommandLineRunner case. Here the 150.00 is
            // recorded as Sundry, with 120.00 to 501 and the remaining 30.00 to 502, which leaves
            // 502 at balance 50.00.
            string[] args = { "proclog", "CommandName=-879523785", "PatId=P101", "GuarId=P100", "Prov=DR1", "PaytypeId=3", "Amount=150.00", "ProcDate=2026-12-13", "ProcNote=Card payment", "PracticeId=1", "UserId=DR1", "IsApplyWalkout=true" };
            string output = Run(args);

            // The prefix is 30 characters long, so the transaction number is read with
            // Substring(30) here and in the line match below.
            Assert.StartsWith("Transaction(s) created: Tran# ", output);
            Assert.Equal("created transaction " + output.Substring(30) + " Sundry amount 150.00 party P100 practice 1 statement 12 by Anna Berg DDS: -120.00 to 501 (balance 0.00); -30.00 to 502 (balance 50.00)",
                pms.Printed(l => l.StartsWith("created transaction " + output.Substring(30) + " ")));

            // A channel still open when Main ends writes its aborted receive thread after the result.
            Assert.StartsWith("Transaction(s) created: Tran# ", PmsStandIn.RunHere("ServerConfig", args));
            // This count is taken right after the in-process Main returns, so any channel it
            // opened to port 990 must already be gone.
            Assert.Equal(0, PmsStandIn.Connections(990));
        }

        [Fact]
        public void AppointmentIsCreatedAndItsStatusUpdated()
        {
            Assert.Equal("SUCCESS", Run("appointmentdata", "CommandName=change", "PatId=P100", "Provider=DR1", "ApptDate=2026-12-23", "ApptTime=11:30", "ApptLength=30", "ApptDesc=Crown seat", "LocationId=1", "ApptTypeId=3", "PracticeId=1"));
            pms.Printed(l => l.StartsWith("created appointment") && l.EndsWith("patient P100 start 2026-12-23 11:30 status Missing"));

            // This delete runs in this process and passes no ConfirmationStatus. The server still
            // prints a CaseAccepted update for appointment 7002.
            Assert.Equal("SUCCESS", PmsStandIn.RunHere("ServerConfig", "appointmentdata", "CommandName=delete", "SrNo=7002"));
            pms.Printed(l => l == "updated appointment 7002 patient P200 status CaseAccepted");
            Assert.Equal(0, PmsStandIn.Connections(3020));
        }

        [Fact]
        public void DialogLooksUpATransaction()
        {
            PmsStandIn.WithDialog("ServerConfig", "service", form =>
            {
                // The URL is typed into the dialog before the click, which is why the connection
                // check below uses port 990.
                form.Controls.Find("textBox_Url", true)[0].Text = "net.tcp://localhost:990/Patterson/Services/Accounting";
                form.Controls.Find("txtTranNum", true)[0].Text = "503";
                ((Button)form.Controls.Find("btnServiceTest", true)[0]).PerformClick();
                // lbl_result lists one field per line, separated by CR LF.
                Assert.StartsWith("TransactionNum :503\r\nDate :", form.Controls.Find("lbl_result", true)[0].Text);
                Assert.EndsWith("\r\nDescription :Scaling and root planing", form.Controls.Find("lbl_result", true)[0].Text);
                Assert.Equal(0, PmsStandIn.Connections(990));
            });
        }

        /// <summary>
        /// No arguments and an unknown command both print Incorrect Input. A patient the server
        /// cannot create a transaction for gives a failure message, and a missing field is named.
        /// </summary>
        [Theory]
        [InlineData("-879523730", "patientdata")]
        [InlineData("SUCCESS", "paymentdata")]
        [InlineData("Incorrect Input", "nosuchcommand")]
        [InlineData("Incorrect Input")]
        [InlineData("Failed to create transaction for patient P999", "proclog", "CommandName=-879523785", "PatId=P999", "GuarId=P999", "Prov=DR1", "PaytypeId=3", "Amount=10.00", "ProcDate=2026-12-13")]
        [InlineData("Missing required field: Prov", "proclog", "CommandName=-879523785", "PatId=P100", "GuarId=P100", "Amount=5", "ProcDate=2026-12-13")]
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
