using System.IO;
using System.Xml.Serialization;

namespace ESInfo
{
    /// <summary>
    /// Reads the PMS configuration file.
    /// </summary>
    public class ConfigurationReader
    {
        /// <summary>
        /// Reads the file at path, the XmlSerializer form of ESEncryptedConfigurationData.
        /// </summary>
        public ESEncryptedConfigurationData ReadConfiguration(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (ESEncryptedConfigurationData)new XmlSerializer(typeof(ESEncryptedConfigurationData)).Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// The PMS configuration: where its services listen and how to reach them.
    /// </summary>
    public class ESEncryptedConfigurationData
    {
        public string Binding { get; set; }

        public string Host { get; set; }

        public string PrimaryPort { get; set; }

        public string ApplicationName { get; set; }

        public bool UseCertificateForTransport { get; set; }

        public string ClientCertificateStoreLocation { get; set; }

        public string ClientCertificateStoreName { get; set; }

        public string ClientCertificateFindType { get; set; }

        public string ClientCertificateFindValue { get; set; }

        public string ClientCertificateValidation { get; set; }

        public string EndpointDnsIdentity { get; set; }
    }
}
