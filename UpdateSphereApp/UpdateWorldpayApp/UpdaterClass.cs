/*
 * Updates an installed application in place by ending its running processes, copying staged files
 * from the tmpupdates folder beside the executable over the installed ones, and then starting the
 * executable again. MakeUpdates runs these steps in that order because a running process can keep
 * its files locked. Each installed file that gets replaced is first renamed to a .bak copy. Errors
 * are written through AppendLog to a Logs folder beside the assembly instead of being thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace UpdateWorldpayApp
{
    public class UpdaterClass
    {
        /// <summary>
        /// KillProcess matches running processes by this name, and MakeUpdates starts it again from
        /// Application.StartupPath.
        /// </summary>
        private string ApplicationName = "QuametecPayments.exe";

        public void MakeUpdates()
        {
            try
            {
                // The return value is ignored, so the copy is tried even if stopping failed; files
                // that are still locked then fail one by one inside CopyUpdateFiles.
                KillProcess(this.ApplicationName);
                // copy files
                try
                {
                    // Any exception from the copy is swallowed so that the application is still
                    // restarted.
                    CopyUpdateFiles();
                }
                catch
                {
                }
                //Start Application
                System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, this.ApplicationName));
            }
            catch (Exception e)
            {
                // Written to Logs\error.log. This is reached only when the restart line throws,
                // since the earlier steps catch their own errors.
                AppendLog("error", "UpdaterClass: MakeUpdates: ", e.Message);
            } 
             
        }

        /// <summary>
        /// Returns true once every matching process other than the updater has been killed and has
        /// exited. Any exception ends the loop and returns false, and some processes may then still
        /// be running.
        /// </summary>
        private bool KillProcess(string ProcessName)
        {
            try
            {
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                // GetProcessesByName expects the name without its extension, so "App.exe" is
                // looked up as "App".
                System.Diagnostics.Process[] arrProcesses = System.Diagnostics.Process.GetProcessesByName(ProcessName.Replace(".exe", ""));
                // Under Mono the application runs as "mono-sgen"; its command line names the executable.
                arrProcesses = arrProcesses.Concat(System.Diagnostics.Process.GetProcessesByName("mono-sgen").Where(p => File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(ProcessName))).ToArray();
                foreach (System.Diagnostics.Process p in arrProcesses)
                {
                    // Skips the updater itself in case its own process matches the name.
                    if (p.Id != currentProcess.Id)
                    {
                        // Kill only signals the process; waiting lets it release its files
                        // before they are replaced.
                        p.Kill();
                        p.WaitForExit();
                    }
                }
                return true;
            }
            catch 
            {
                return false;
            }
        }

        private void CopyUpdateFiles()
        {

            // This is the staging folder. Only its top-level files are installed, because GetFiles
            // does not recurse, and they remain there afterwards because they are copied rather
            // than moved.
            string SourceDir = Application.StartupPath + @"\tmpupdates";
            
            DirectoryInfo d = new DirectoryInfo(SourceDir);
            
            if (d.Exists)
            {
                foreach (FileInfo fi in d.GetFiles())
                {
                    //backup file
                    //move update file    
                    if (File.Exists(Application.StartupPath + @"\" + fi.Name))
                    {
                        try
                        {
                            // An older backup is deleted so the rename below can use the .bak
                            // name, because File.Move fails when the target already exists.
                            if (File.Exists(Application.StartupPath + @"\" + fi.Name + ".bak"))
                            {
                                try
                                {
                                    File.Delete(Application.StartupPath + @"\" + fi.Name + ".bak");
                                }
                                catch
                                {
                                }
                            }
                            try
                            {
                                // If the rename fails, the overwrite below still runs and no fresh
                                // backup is left.
                                File.Move(Application.StartupPath + @"\" + fi.Name, Application.StartupPath + @"\" + fi.Name + ".bak");
                                     
                            }
                            catch
                            {
                            }

                            // For example, a staged a.dll with an installed a.dll present ends as
                            // a.dll.bak holding the old file and a.dll holding the staged copy.
                            File.Copy(fi.FullName, Application.StartupPath + @"\" + fi.Name, true);


                        }
                        catch (Exception ex)
                        {
                            AppendLog("error", "UpdaterClass:CopyUpdateFiles", ex.Message);
                        }
                    }
                    else
                    {
                        try
                        {
                            // A staged file with no installed counterpart is copied without making
                            // a backup.
                            File.Copy(fi.FullName, Application.StartupPath + @"\" + fi.Name, true);
                        }
                        catch (Exception ex)
                        {
                            AppendLog("error", "UpdaterClass:CopyUpdateFiles", ex.Message);
                        }
                    }

                }
            }
            else
            {
                //folder does not exists;
            }
            
        }


        /// <summary>
        /// Appends one line to Logs\&lt;filename&gt;.log in the assembly's folder and creates the
        /// folder if needed. Failures inside the try are only printed to the console.
        /// </summary>
        public static void AppendLog(string filename, string ModuleName, string logtext)
        {
            StreamWriter sw;
            // CodeBase is a file URI; its local path gives the program's folder.
            string filePath = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            try
            {
                if (!System.IO.Directory.Exists(filePath + @"\\Logs")) System.IO.Directory.CreateDirectory(filePath + @"\\Logs");
                using (sw = new StreamWriter(filePath + @"\Logs" + @"\" + filename + ".log", true, Encoding.UTF8))
                {
                    // Each line is tab-separated: local time, a fixed label, the module and the
                    // message. For example, MakeUpdates' call writes "<time> SphereApp App
                    // UpdaterClass: MakeUpdates: <message>" to error.log.
                    sw.WriteLine(DateTime.Now.ToString() + "	SphereApp App	" + ModuleName + "	" + logtext);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
        }
    }
}
