using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ESInfo;

namespace Eaglesoft.Writeback.Util
{
    /// <summary>
    /// The PMS configuration file and the files of the PMS installation beside it.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The folder of the program.
        /// </summary>
        internal static string ProgramFolder
        {
            get { return Path.GetDirectoryName(typeof(Util).Assembly.Location); }
        }

        /// <summary>
        /// The PMS configuration file's path: setting [Pms] ConfigFilePath, else PmsConfig.xml beside the program.
        /// </summary>
        public static string GetEagleSoftPmsConfigFilePath()
        {
            string path = SscSettingsHelper.ReadSettings("Pms", "ConfigFilePath");
            return string.IsNullOrWhiteSpace(path) ? Path.Combine(ProgramFolder, "PmsConfig.xml") : path;
        }

        /// <summary>
        /// Fails when the PMS configuration file is missing.
        /// </summary>
        public static void CheckConfigFile()
        {
            string path = GetEagleSoftPmsConfigFilePath();
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("PMS configuration file not found: " + path, path);
            }
        }

        /// <summary>
        /// The IPv4 address of the host the PMS configuration file names; empty without the file.
        /// </summary>
        public static string GetIp()
        {
            string path = GetEagleSoftPmsConfigFilePath();
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            string host = new ConfigurationReader().ReadConfiguration(path).Host;
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
        }

        /// <summary>
        /// Aborts the given service channels; null ones are skipped. A channel left open keeps its
        /// receive thread, which the runtime aborts at exit; WCF under Mono writes an abort that
        /// lands while a reply is handled to standard output, after the program's result. Close is
        /// not used: under Mono a duplex channel's Close waits out its whole timeout.
        /// </summary>
        public static void AbortChannels(params object[] channels)
        {
            foreach (object channel in channels)
            {
                (channel as System.ServiceModel.ICommunicationObject)?.Abort();
            }
        }

        /// <summary>
        /// Copies the assemblies the program references from the PMS installation folder (the
        /// configuration file's folder) into the program's folder when they are missing there.
        /// </summary>
        public static void CopyRequiredFiles()
        {
            string path = GetEagleSoftPmsConfigFilePath();
            if (!File.Exists(path))
            {
                return;
            }
            string source = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (AssemblyName name in typeof(Util).Assembly.GetReferencedAssemblies())
            {
                string file = name.Name + ".dll";
                if (File.Exists(Path.Combine(source, file)) && !File.Exists(Path.Combine(ProgramFolder, file)))
                {
                    File.Copy(Path.Combine(source, file), Path.Combine(ProgramFolder, file));
                }
            }
        }
    }
}
