/*
 * Finds a working endpoint for the accounting service and stores it in saved settings. Up to three
 * probes run in order: the saved settings, then the config file alone, then the address from
 * Util.GetIp() with the saved binding and port. A probe builds a duplex client proxy and aborts
 * its channels at once. It succeeds when that returns "true"; otherwise it yields the exception's
 * message. Only the second and third probes write the endpoint they used back under the same
 * settings section that ReadBindingSettings reads. The callback members have empty bodies.
 */
using Eaglesoft.Writeback.Util;
using ESInfo;
using Patterson.PTCBaseObjects.SharedObjects;
using Patterson.Services.AccountService;
using PatientDemographicImport;
using System;
using System.Collections.Generic;
using System.ServiceModel;

internal sealed class AccountingCallbackHandler : IAccountingCallback
{
    /// <summary>
    /// Returns true on the first probe that succeeds. Any exception, including one from reading the
    /// config file, ends every probe and returns false. The saved endpoint is probed first, so an
    /// endpoint that already works is never overwritten.
    /// </summary>
    public bool TryApplyConfiguration()
    {
        try
        {
            ConfigurationReader configReader = new ConfigurationReader();
            ESEncryptedConfigurationData eSEncryptedConfigurationData = configReader.ReadConfiguration(CommandLineRunner.ConfigFilePath);
            BindingInfo settings = ReadBindingSettings();
            string probeResult = string.Empty;
            // With no saved host the first probe is skipped and probeResult stays empty, so the next
            // probe runs.
            if (!string.IsNullOrWhiteSpace(settings.Host))
            {
                probeResult = GetServiceAvailable(eSEncryptedConfigurationData, settings.Binding, settings.Host, settings.Port);
            }
            // Success here returns without saving, because these values came from the saved
            // settings.
            if (probeResult.ToLower() == "true")
            {
                return true;
            }
            // With all three arguments empty, GetServiceAvailable takes binding, host and port
            // entirely from the config file. Those config values are what gets saved.
            probeResult = GetServiceAvailable(eSEncryptedConfigurationData, string.Empty, string.Empty, string.Empty);
            if (probeResult.ToLower() == "true")
            {
                SaveSettings(eSEncryptedConfigurationData.Binding, eSEncryptedConfigurationData.Host, eSEncryptedConfigurationData.PrimaryPort);
                return true;
            }
            // The third probe keeps the saved binding and port and replaces only the host.
            string hostIp = Util.GetIp();
            probeResult = GetServiceAvailable(eSEncryptedConfigurationData, settings.Binding, hostIp, settings.Port);
            if (probeResult.ToLower() == "true")
            {
                // Saves the binding and port the probe used; a blank one still falls back to the
                // config value when read.
                SaveSettings(settings.Binding, hostIp, settings.Port);
                return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }

    /// <summary>
    /// Writes binding, host and port one at a time. An exception after the first write leaves the
    /// earlier values stored and returns false; both callers shown ignore the result.
    /// </summary>
    private bool SaveSettings(string binding, string host, string port)
    {
        try
        {
            SscSettingsHelper.SaveSettings("18_2_1_EagleSoftAccountWriteback", "Binding", binding);
            SscSettingsHelper.SaveSettings("18_2_1_EagleSoftAccountWriteback", "Host", host);
            SscSettingsHelper.SaveSettings("18_2_1_EagleSoftAccountWriteback", "Port", port);
            return true;
        }
        catch (Exception)
        {
        }
        return false;
    }

    /// <summary>
    /// On any exception it returns a BindingInfo with default fields. Callers then treat every
    /// value as blank and fall back to config values.
    /// </summary>
    public BindingInfo ReadBindingSettings()
    {
        try
        {
            string binding = SscSettingsHelper.ReadSettings("18_2_1_EagleSoftAccountWriteback", "Binding");
            string host = SscSettingsHelper.ReadSettings("18_2_1_EagleSoftAccountWriteback", "Host");
            string port = SscSettingsHelper.ReadSettings("18_2_1_EagleSoftAccountWriteback", "Port");
            return new BindingInfo
            {
                Binding = binding,
                Host = host,
                Port = port
            };
        }
        catch (Exception)
        {
        }
        return new BindingInfo();
    }

    /// <summary>
    /// Each blank argument is replaced by its config value. For example, host "" and port "8080"
    /// probe the config host on port 8080. Software always comes from the config ApplicationName.
    /// </summary>
    private string GetServiceAvailable(ESEncryptedConfigurationData dspsoft, string binding, string host, string port)
    {
        try
        {
            // The certificate settings are static and shared across the process, so they are set
            // before the proxy is built. When the flag is false, values set earlier are left
            // untouched.
            if (dspsoft.UseCertificateForTransport)
            {
                CertificateInfo.UseCertificateForTransportStatic = dspsoft.UseCertificateForTransport;
                CertificateInfo.SetStoreLocationFromString(dspsoft.ClientCertificateStoreLocation);
                CertificateInfo.SetStoreNameFromString(dspsoft.ClientCertificateStoreName);
                CertificateInfo.SetFindTypeFromString(dspsoft.ClientCertificateFindType);
                CertificateInfo.SetValidationModeFromString(dspsoft.ClientCertificateValidation);
                CertificateInfo.FindValueStatic = dspsoft.ClientCertificateFindValue;
                CertificateInfo.EndpointDnsIdentityStatic = dspsoft.EndpointDnsIdentity;
            }
            BindingInfo proxyBinding = new BindingInfo
            {
                Binding = ((!string.IsNullOrWhiteSpace(binding)) ? binding : dspsoft.Binding),
                Host = (string.IsNullOrWhiteSpace(host) ? dspsoft.Host : host),
                Port = (string.IsNullOrWhiteSpace(port) ? dspsoft.PrimaryPort : port),
                Software = dspsoft.ApplicationName
            };
            // The proxy exists only to test that it can be built with this handler as the callback
            // target; its channels are aborted right away.
            Util.AbortChannels(new ClientProxy<IAccountingService>(ServiceNameEnum.AccountingService.ToString(), new InstanceContext(this), proxyBinding).Proxy);
            return "true";
        }
        catch (Exception ex2)
        {
            return ex2.Message;
        }
    }

    /// <summary>
    /// The callback members do nothing, so service notifications on this handler are ignored.
    /// </summary>
    public void TransactionPagingStarted()
    {
    }

    public void TransactionPagingCompleted(string message)
    {
    }

    public void TransactionPagingAborted(string message)
    {
    }

    public void TransactionPageRetrieved(List<TransactionHeader> transactionHeaderList, string message)
    {
    }

    public void TransactionUpdated(List<TransactionHeader> transactionHeaderList, bool isDemographicsChanged)
    {
    }

    public void WalkoutRollback(int patientId, bool finalTransaction)
    {
    }
}
