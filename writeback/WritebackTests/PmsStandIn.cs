using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WritebackTests
{
    /// <summary>
    /// Starts the PMS services stand-in afresh for a test, points both entries at its configuration
    /// file, keeps what it prints, and runs the entries.
    /// </summary>
    public sealed class PmsStandIn : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly string ConfigFile = Path.Combine(Root, "stubs", "PmsServer", "PmsConfig.xml");
        private readonly Process server;
        private readonly List<string> lines = new List<string>();

        public PmsStandIn()
        {
            foreach (string entry in new[] { "CommandLineRunner", "ServerConfig" })
            {
                ResetSettings(entry);
            }
            server = Mono(Path.Combine(Root, "stubs", "PmsServer", "bin", "Debug", "net48", "PmsServer.exe"));
            server.OutputDataReceived += (s, e) => { lock (lines) { lines.Add(e.Data); } };
            server.Start();
            server.BeginOutputReadLine();
            Printed(l => l.StartsWith("PMS stand-in ready"));
        }

        public static string Folder(string entry)
        {
            return Path.Combine(Root, "writeback", entry, "bin", "Debug", "net48");
        }

        /// <summary>
        /// Writes the entry's settings file with only the configuration file's path.
        /// </summary>
        public static void ResetSettings(string entry)
        {
            File.WriteAllText(Path.Combine(Folder(entry), "SscSettings.ini"), "[Pms]\nConfigFilePath=" + ConfigFile + "\n");
        }

        /// <summary>
        /// Runs an entry as a process and gives what it printed.
        /// </summary>
        public static string Run(string entry, params string[] args)
        {
            Process process = Mono(Path.Combine(Folder(entry), entry + ".exe"), args);
            process.Start();
            bool exited = process.WaitForExit(60000);
            if (!exited)
            {
                process.Kill();
            }
            Assert.True(exited, entry + " did not end");
            return process.StandardOutput.ReadToEnd().Trim();
        }

        /// <summary>
        /// Runs an entry's Main in this process and gives what it printed.
        /// </summary>
        public static string RunHere(string entry, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Main(entry).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Trim();
        }

        /// <summary>
        /// Counts this machine's open connections to a port of the stand-in.
        /// </summary>
        public static int Connections(int port)
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
        }

        /// <summary>
        /// Waits for a line the stand-in printed.
        /// </summary>
        public string Printed(Func<string, bool> match)
        {
            string found = null;
            Wait(() => { lock (lines) { found = lines.FirstOrDefault(l => l != null && match(l)); } return found != null; }, "the stand-in printed no such line");
            return found;
        }

        /// <summary>
        /// Runs an entry's Main in this process on a UI thread, gives the dialog it opens to act on
        /// that thread, then closes it.
        /// </summary>
        public static void WithDialog(string entry, string command, Action<Form> act)
        {
            MethodInfo main = Main(entry);
            Thread ui = new Thread(() => main.Invoke(null, new object[] { new[] { command } }));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Form form = null;
            Wait(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible)) != null, "no dialog opened");
            try
            {
                form.Invoke(new Action(() => act(form)));
            }
            finally
            {
                form.Invoke(new Action(form.Close));
                Assert.True(ui.Join(10000));
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit(5000);
        }

        private static MethodInfo Main(string entry)
        {
            return Assembly.LoadFrom(Path.Combine(Folder(entry), entry + ".exe")).GetType(entry).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        }

        private static Process Mono(string exe, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            return new Process { StartInfo = start };
        }

        private static void Wait(Func<bool> done, string message)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(200);
            }
            Assert.True(done(), message);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "writeback")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }
}
