/*
 * Runs the updater as a real process under Mono against a throwaway folder. The folder holds a
 * tiny compiled app, files staged in tmpupdates, and an existing backup; afterwards the test
 * checks the files and the restart. The compiled app appends one line to started.txt each time it
 * starts and then sleeps, so the number of lines tells how many times it was launched. Run starts
 * each executable with the folder as its working directory, and WaitFor polls that line count
 * through StartCount. Cleanup kills leftover processes whose command line names the folder, then
 * deletes the folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

public class UpdaterClassTests
{
    /// <summary>
    /// Runs UpdateVelneTec.exe (Main calls UpdaterClass.MakeUpdates) in a folder where a small
    /// QuametecPayments.exe runs: the old process stops, the replaced file keeps one backup,
    /// the new file is copied in and the application starts again.
    /// </summary>
    [Fact]
    public void MakeUpdatesReplacesFilesAndRestartsTheApplication()
    {
        // A fresh GUID-named folder keeps runs apart and lets cleanup find this run's processes by
        // path.
        string dir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "tmpupdates"));
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateVelneTec.exe"), Path.Combine(dir, "UpdateVelneTec.exe"));
        // The app sleeps 60 seconds after recording its start, far longer than the test's waits,
        // so only being stopped ends it in time.
        var results = new CSharpCodeProvider().CompileAssemblyFromSource(
            new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "QuametecPayments.exe") },
            "class App { static void Main() { System.IO.File.AppendAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"started.txt\"), \"started\\n\"); System.Threading.Thread.Sleep(60000); } }");
        Assert.False(results.Errors.HasErrors);
        File.WriteAllText(Path.Combine(dir, "settings.txt"), "old");
        // A backup already exists, so finding old in it afterwards shows it was overwritten rather
        // than joined by a second one.
        File.WriteAllText(Path.Combine(dir, "settings.txt.bak"), "older");
        File.WriteAllText(Path.Combine(dir, "tmpupdates", "settings.txt"), "new");
        File.WriteAllText(Path.Combine(dir, "tmpupdates", "added.txt"), "added");

        Process running = Run(dir, "QuametecPayments.exe");
        try
        {
            // The updater runs only after the app has recorded its start, so there is a live
            // process for it to stop.
            WaitFor(() => StartCount(dir) == 1);
            Process updater = Run(dir, "UpdateVelneTec.exe");
            Assert.True(updater.WaitForExit(30000));

            // An exit within 10 seconds, against the app's 60-second sleep, shows that the updater
            // ended it.
            Assert.True(running.WaitForExit(10000));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "settings.txt")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "settings.txt.bak")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(dir, "added.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "added.txt.bak")));
            // A second line in started.txt means the updater launched the app again.
            WaitFor(() => StartCount(dir) == 2);
        }
        finally
        {
            foreach (Process p in Process.GetProcessesByName("mono-sgen"))
            {
                try
                {
                    // Reads the Linux /proc command line to pick only this run's processes. Errors
                    // from processes that exit in the meantime are ignored.
                    if (File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(dir))
                    {
                        p.Kill();
                    }
                }
                catch
                {
                }
            }
            Directory.Delete(dir, true);
        }
    }

    private static Process Run(string dir, string exe)
    {
        var info = new ProcessStartInfo("mono", exe) { WorkingDirectory = dir, UseShellExecute = false };
        // MONO_IOMAP=all makes Mono ignore case in file names and accept backslash path
        // separators.
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        return Process.Start(info);
    }

    private static int StartCount(string dir)
    {
        string file = Path.Combine(dir, "started.txt");
        return File.Exists(file) ? File.ReadAllLines(file).Length : 0;
    }

    private static void WaitFor(Func<bool> condition)
    {
        // Polls up to 100 times at 200 ms, about 20 seconds, then checks once more so that a
        // condition never met fails the test.
        for (int i = 0; i < 100 && !condition(); i++)
        {
            Thread.Sleep(200);
        }
        Assert.True(condition());
    }
}
