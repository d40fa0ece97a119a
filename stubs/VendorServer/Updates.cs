// Stand-in for the update server that LiveUpdateChecker reads: /updateinfo.json, computed from the files
// of the updates/ folder, and /<BinaryName>, that file served zipped.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    public class Updates
    {
        private readonly string folder;

        public Updates(string updatesFolder)
        {
            folder = updatesFolder;
        }

        public Reply Handle(Request req)
        {
            string name = req.Path.TrimStart('/');
            if (req.Method == "GET" && name == "updateinfo.json")
            {
                return Reply.Json(200, UpdateInfo());
            }
            string file = Path.Combine(folder, name);
            if (req.Method == "GET" && name.Length > 0 && name.IndexOfAny(new[] { '/', '\\' }) < 0 && File.Exists(file))
            {
                using (ZipFile zip = new ZipFile())
                using (MemoryStream ms = new MemoryStream())
                {
                    zip.AddFile(file, "");
                    zip.Save(ms);
                    return new Reply { ContentType = "application/zip", Body = ms.ToArray() };
                }
            }
            return Reply.Text(404, "not found");
        }

        /// <summary>
        /// BinaryName, Version, LastModifiedTime and MD5FileHash (in LiveUpdateChecker's form) of each update file.
        /// </summary>
        private JArray UpdateInfo()
        {
            JArray list = new JArray();
            foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                string version = FileVersionInfo.GetVersionInfo(file).FileVersion;
                using (MD5 md5 = MD5.Create())
                using (FileStream stream = File.OpenRead(file))
                {
                    list.Add(new JObject
                    {
                        ["BinaryName"] = Path.GetFileName(file),
                        ["Version"] = string.IsNullOrEmpty(version) ? "0.0.0.0" : version,
                        ["LastModifiedTime"] = File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm:ss"),
                        ["MD5FileHash"] = BitConverter.ToString(md5.ComputeHash(stream))
                    });
                }
            }
            return list;
        }
    }
}
