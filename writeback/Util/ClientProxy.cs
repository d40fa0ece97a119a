using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace PatientDemographicImport
{
    /// <summary>
    /// A duplex channel to the PMS service at {Binding}://{Host}:{Port}/{serviceName}, opened at once.
    /// </summary>
    public sealed class ClientProxy<T>
    {
        /// <summary>
        /// Opens the channel. The callers pass no user name, password or Windows credentials
        /// (null, null, false); only certificate transport secures the channel.
        /// </summary>
        public ClientProxy(string serviceName, InstanceContext callbackInstance, BindingInfo bindingInfo, string userName = null, string password = null, bool useWindowsCredentials = false)
        {
            DuplexChannelFactory<T> factory = new DuplexChannelFactory<T>(callbackInstance, new NetTcpBinding(SecurityMode.None), new EndpointAddress(string.Format("{0}://{1}:{2}/{3}", bindingInfo.Binding, bindingInfo.Host, bindingInfo.Port, serviceName)));
            if (CertificateInfo.UseCertificateForTransportStatic)
            {
                CertificateInfo.Apply(factory);
            }
            Proxy = factory.CreateChannel();
            IClientChannel channel = (IClientChannel)Proxy;
            if (channel.State == CommunicationState.Created)
            {
                channel.Open();
            }
        }

        /// <summary>
        /// The service channel.
        /// </summary>
        public T Proxy { get; private set; }
    }

    /// <summary>
    /// Where a service listens.
    /// </summary>
    public sealed class BindingInfo
    {
        public string Binding { get; set; }

        public string Host { get; set; }

        public string Port { get; set; }

        public string Software { get; set; }
    }

    /// <summary>
    /// The client certificate for transport security, set once for all proxies.
    /// </summary>
    public static class CertificateInfo
    {
        private static StoreLocation storeLocation = StoreLocation.LocalMachine;
        private static StoreName storeName = StoreName.My;
        private static X509FindType findType = X509FindType.FindBySubjectName;
        private static X509CertificateValidationMode validationMode = X509CertificateValidationMode.ChainTrust;

        public static bool UseCertificateForTransportStatic { get; set; }

        public static string FindValueStatic { get; set; }

        public static string EndpointDnsIdentityStatic { get; set; }

        public static void SetStoreLocationFromString(string value)
        {
            storeLocation = (StoreLocation)Enum.Parse(typeof(StoreLocation), value, true);
        }

        public static void SetStoreNameFromString(string value)
        {
            storeName = (StoreName)Enum.Parse(typeof(StoreName), value, true);
        }

        public static void SetFindTypeFromString(string value)
        {
            findType = (X509FindType)Enum.Parse(typeof(X509FindType), value, true);
        }

        public static void SetValidationModeFromString(string value)
        {
            validationMode = (X509CertificateValidationMode)Enum.Parse(typeof(X509CertificateValidationMode), value, true);
        }

        /// <summary>
        /// Switches the binding to certificate transport and sets the certificate, its validation and
        /// the endpoint's DNS identity on the factory.
        /// </summary>
        internal static void Apply(ChannelFactory factory)
        {
            NetTcpBinding binding = (NetTcpBinding)factory.Endpoint.Binding;
            binding.Security.Mode = SecurityMode.Transport;
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
            factory.Credentials.ClientCertificate.SetCertificate(storeLocation, storeName, findType, FindValueStatic);
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = validationMode;
            if (!string.IsNullOrEmpty(EndpointDnsIdentityStatic))
            {
                factory.Endpoint.Address = new EndpointAddress(factory.Endpoint.Address.Uri, EndpointIdentity.CreateDnsIdentity(EndpointDnsIdentityStatic));
            }
        }
    }

    /// <summary>
    /// Names of the PMS services.
    /// </summary>
    public enum ServiceNameEnum
    {
        AccountingService,
        AppointmentDataService
    }
}
