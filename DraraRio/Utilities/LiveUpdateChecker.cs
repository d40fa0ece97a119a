/*
 * Detects and applies application updates from a remote JSON manifest. CheckUpdates must run
 * first: it recreates the tmpupdates folder, downloads updateinfo.json and compares each listed
 * binary with the local copy by version and MD5. It then fills the instance's FilesToUpdate list.
 * MakeUpdates downloads and extracts a zip for each queued file and checks the extracted file's
 * hash. If every file succeeds, it counts down and starts an external updater executable. Progress
 * is reported through public static fields, so those values are shared by all instances.
 */
using CommonClasses;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net;
using System.Reflection;
using Ionic.Zip;

namespace DraraRio.Utilities
{
    public class LiveUpdateChecker
    {
        /// <summary>
        /// Lines are appended with "\n" and never reset here, so text accumulates across calls and
        /// instances.
        /// </summary>
        public static string UpdateStatus = "";
        /// <summary>
        /// Percentage: MakeUpdates moves it through the 30–90 range across downloads, then sets it
        /// to 100 before applying.
        /// </summary>
        public static int ProgressValue = 0;
        public static string CurrentStatus = "";
        public static bool isDevUpdates = false;
        /// <summary>
        /// Static, so the constructor's QA switch also changes it for every later instance. File
        /// names are appended to it directly, so it must end with a slash.
        /// </summary>
        public static string ServerUpdatePath = "https://updates.example/";
        public static string QAServerUpdatePath = "https://updates-qa.example/";

        /// <summary>
        /// Only ever added to. MakeUpdates must therefore run on the same instance that ran
        /// CheckUpdates.
        /// </summary>
        private List<UpdateInfoItem> FilesToUpdate = new List<UpdateInfoItem>();
        private string AppPath = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

        public LiveUpdateChecker()
        {
            if (configurationData.isQAMode)
            {
                ServerUpdatePath = QAServerUpdatePath;
            }
        }

        /// <summary>
        /// The URL is passed through configurationData.VendorUrl before downloading. Any failure is
        /// logged and returned as false instead of being thrown.
        /// </summary>
        private bool DownloadFile(string FileName, string URL)
        {
            bool isSuccess = false;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(new Uri(configurationData.VendorUrl(URL)), FileName);
                }
                isSuccess = true;
            }
            catch (Exception err)
            {
                FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", "Error Downloading File:" + FileName + " URL:" + URL + " Error:" + err.Message);
            }
            return isSuccess;
        }

        /// <summary>
        /// BitConverter.ToString yields uppercase hex pairs joined by hyphens, e.g. bytes 0x0A,0xFF
        /// give "0A-FF". Manifest hashes must use this exact form, because they are compared as
        /// strings.
        /// </summary>
        private static string GetMD5FileHash(string FilePath)
        {
            MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
            byte[] hashsum;

            using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096))
            {
                hashsum = md5provider.ComputeHash(stream);
            }

            return BitConverter.ToString(hashsum);
        }

        public void MakeUpdates()
        {
            try
            {
                string _TempUpdatesFolder = AppPath + "\\tmpupdates";
                bool isDownloadSuccess = true;

                CurrentStatus = "Total Updates :" + FilesToUpdate.Count.ToString();
                int _CurrentUpdate = 1;

                foreach (UpdateInfoItem _ufile in FilesToUpdate)
                {
                    UpdateStatus += "\n" + "Downloading File:" + _ufile.BinaryName;
                    CurrentStatus = "Downloading File " + _CurrentUpdate.ToString() + "/" + FilesToUpdate.Count.ToString();
                    FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", "Downloading File:" + _ufile.BinaryName);
                    // Integer arithmetic. With 4 files, file 1 gives 30+60/4=45 and file 4 gives
                    // 90. With an empty list the loop body never runs, so no division by zero
                    // occurs.
                    ProgressValue = 30 + (60 * _CurrentUpdate / FilesToUpdate.Count);
                    // The file is fetched from the server path plus BinaryName, with no extension,
                    // and saved locally as BinaryName.zip.
                    if (DownloadFile(_TempUpdatesFolder + "\\" + _ufile.BinaryName + ".zip", ServerUpdatePath + _ufile.BinaryName))
                    {
                        FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", "Downloaded File:" + _ufile.BinaryName);
                        UpdateStatus += "\n" + "Downloaded File:" + _ufile.BinaryName;
                        try
                        {
                            UpdateStatus += "\n" + "Unzip File:" + _ufile.BinaryName;
                            using (ZipFile _zipFile = ZipFile.Read(_TempUpdatesFolder + "\\" + _ufile.BinaryName + ".zip"))
                            {
                                foreach (var _zfile in _zipFile)
                                {
                                    // Every entry is extracted into the temp folder, overwriting
                                    // existing files. The hash check below expects an entry named
                                    // exactly BinaryName at the archive root.
                                    _zfile.Extract(_TempUpdatesFolder + "\\", ExtractExistingFileAction.OverwriteSilently);
                                }
                            }
                            // On a mismatch the extracted file is deleted and the throw lands in
                            // the catch below, marking the run as failed. The zip is left in
                            // place.
                            if (GetMD5FileHash(_TempUpdatesFolder + "\\" + _ufile.BinaryName) != _ufile.MD5FileHash)
                            {
                                File.Delete(_TempUpdatesFolder + "\\" + _ufile.BinaryName);
                                throw new Exception("Hash is not matching for " + _ufile.BinaryName);
                            }
                            UpdateStatus += "\n" + "Unzip File Complete:" + _ufile.BinaryName;
                            File.Delete(_TempUpdatesFolder + "\\" + _ufile.BinaryName + ".zip");
                        }
                        catch (Exception err)
                        {
                            FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", "Error in Downloading File:" + _ufile.BinaryName + ": " + err.Message);
                            // A failed file does not stop the loop: the remaining files are still
                            // downloaded, but the updater will not be started.
                            isDownloadSuccess = false;
                        }
                    }
                    else
                    {
                        FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", "Error in file download.");
                        isDownloadSuccess = false;
                    }
                    _CurrentUpdate++;
                }
                // Set to 90 whether or not the downloads succeeded.
                ProgressValue = 90;
                if (isDownloadSuccess)
                {
                    UpdateStatus += "\nApplying Updates, Application will be closed in 10 seconds.";
                    CurrentStatus = "Applying Updates, Application will be closed in 10 seconds.";
                    FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", CurrentStatus);
                    ProgressValue = 100;
                    // Ten one-second sleeps block the calling thread for about ten seconds, while
                    // CurrentStatus counts down from 10 to 1.
                    int k = 10;
                    while (k > 0)
                    {
                        CurrentStatus = "Applying Updates, Application will be closed in " + k.ToString() + " seconds.";
                        k--;
                        System.Threading.Thread.Sleep(1000);
                    }
                    string _updaterFile = "";
                    FileLogger.AppendLog("Update", "LiveUpdateChecker:MakeUpdates", "Starting UpdateVelneTec.exe");
                    // The updater in the application folder is started with an empty argument
                    // string. The caller waits up to 30000 ms for it to exit.
                    Process.Start(AppPath + "\\UpdateVelneTec.exe", _updaterFile).WaitForExit(30000);
                }
            }
            catch (Exception err)
            {
                // Any unexpected error is only logged. The caller gets no signal that the update
                // failed.
                FileLogger.AppendLog("error", "LiveUpdateChecker:MakeUpdates", err.Message);
            }
        }

        /// <summary>
        /// Returns true when at least one manifest entry is missing locally or differs from it. The
        /// out list then holds the names of all queued binaries.
        /// </summary>
        public bool CheckUpdates(out List<string> FilestoUpdate)
        {
            FilestoUpdate = new List<string>();
            bool IsUpdateFound = false;
            try
            {
                string _TempUpdatesFolder = AppPath + "\\tmpupdates";
                try
                {
                    // Wiping the folder removes leftovers from an earlier run. A failure here is
                    // only logged, so the manifest download below may fail in turn.
                    if (Directory.Exists(_TempUpdatesFolder))
                    {
                        Directory.Delete(_TempUpdatesFolder, true);
                    }
                    Directory.CreateDirectory(_TempUpdatesFolder);
                }
                catch (Exception err)
                {
                    FileLogger.AppendLog("error", "LiveUpdateChecker:CheckUpdates", err.Message);
                }
                

                // If the manifest cannot be fetched, the method returns false without queuing
                // anything.
                if (!DownloadFile(_TempUpdatesFolder + "\\updateinfo.json", ServerUpdatePath + "updateinfo.json"))
                {
                    return IsUpdateFound;
                }
                using (StreamReader file = new StreamReader(_TempUpdatesFolder + "\\updateinfo.json"))
                {

                    string data = file.ReadToEnd();
                    // If the JSON text is "null", this returns null and the foreach throws into
                    // the outer catch.
                    List<UpdateInfoItem> _LastestUpdates = JsonConvert.DeserializeObject<List<UpdateInfoItem>>(data);

                    foreach (UpdateInfoItem _lus in _LastestUpdates)
                    {
                        // A binary missing from the application folder is always queued as a new
                        // file.
                        string _CurrentFilePath = AppPath + "\\" + _lus.BinaryName;
                        if (File.Exists(_CurrentFilePath))
                        {
                            bool isFileChanged = false;
                            string sReason = "";
                            DateTime _localTime = File.GetLastWriteTime(_CurrentFilePath);
                            // A malformed LastModifiedTime throws here and ends the whole check in
                            // the outer catch. The method then returns false, even though entries
                            // queued earlier stay in FilesToUpdate.
                            DateTime _serverTime = Convert.ToDateTime(_lus.LastModifiedTime);

                            TimeSpan _TimeDifference = _serverTime - _localTime;
                            Version _LocalFileVersion;
                            if (Version.TryParse(FileVersionInfo.GetVersionInfo(_CurrentFilePath).ProductVersion, out _LocalFileVersion))
                            {
                                // A malformed server version string throws and ends the check in
                                // the outer catch.
                                Version _ServerFileVersion = new Version(_lus.Version);

                                if (_ServerFileVersion > _LocalFileVersion)
                                {
                                    isFileChanged = true;
                                    sReason = "File Version is not matching for " + _lus.BinaryName + " CurrentVersion:" + FileVersionInfo.GetVersionInfo(_CurrentFilePath).FileVersion + " UpdatedVersion:" + _lus.Version;
                                }
                                else if (_LocalFileVersion == _ServerFileVersion  &&  GetMD5FileHash(_CurrentFilePath) != _lus.MD5FileHash)
                                {
                                    isFileChanged = true;
                                    sReason = "Hash is not matching for " + _lus.BinaryName + " CurrentHash:" + GetMD5FileHash(_CurrentFilePath) + " UpdatedHash:" + _lus.MD5FileHash;
                                }
                            }
                            else
                            {
                                if ( GetMD5FileHash(_CurrentFilePath) != _lus.MD5FileHash)
                                {
                                    isFileChanged = true;
                                    sReason = "Hash is not matching for " + _lus.BinaryName + " CurrentHash:" + GetMD5FileHash(_CurrentFilePath) + " UpdatedHash:" + _lus.MD5FileHash;
                                }
                            }
                            if (isFileChanged)
                            {
                                FilesToUpdate.Add(_lus);
                                UpdateStatus += "\n" + "Updated File Detected:" + _lus.BinaryName;
                                
                                FileLogger.AppendLog("Update", "LiveUpdateChecker:CheckUpdates", "Updated File Detected:" + _lus.BinaryName + " Reason:" + sReason);
                            }
                            else
                            {
                                FileLogger.AppendLog("Update", "LiveUpdateChecker:CheckUpdates", "File is Up to date:" + _lus.BinaryName);
                            }
                        }
                        else
                        {
                            FilesToUpdate.Add(_lus);
                            UpdateStatus += "\n" + "New File Detected:" + _lus.BinaryName;
                            FileLogger.AppendLog("Update", "LiveUpdateChecker:CheckUpdates", "New File Detected in Updates:" + _lus.BinaryName);
                        }
                    }
                    // The out list stays empty unless something was queued, matching the false
                    // return value.
                    if (FilesToUpdate.Count > 0)
                    {
                        IsUpdateFound = true;
                        foreach (var _FileToUpdate in FilesToUpdate)
                        {
                            FilestoUpdate.Add(_FileToUpdate.BinaryName);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FileLogger.AppendLog("error", "LiveUpdateChecker:CheckUpdates", err.Message);
            }
            return IsUpdateFound;
        }
    }
}
