/*
 * Pushes one appointment command to the scheduling service through a duplex proxy that has this
 * handler as its callback object. ProcessCommand first runs the accounting probe, which can update
 * the saved endpoint. It then builds the proxy from those saved values, falling back to config
 * values. A delete command fetches the appointment, sets its confirmation status and updates it
 * inside an update subscription. A change command creates a new appointment from the supplied
 * fields inside a create subscription. _appointmentData is shared with AppointmentDataUpdated,
 * which can clear it while the delete path runs.
 */
using Eaglesoft.Writeback.Util;
using ESInfo;
using Patterson.PTCBaseObjects.SharedObjects;
using Patterson.Services.ScheduleService;
using PatientDemographicImport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

public sealed class AppointmentDataCallbackHandler : IAppointmentDataCallback
{
    /// <summary>
    /// Holds the appointment being written. It is replaced on each ProcessCommand call and may be
    /// set to null by AppointmentDataUpdated.
    /// </summary>
    private AppointmentData _appointmentData;

    private ClientProxy<IAppointmentDataService> _proxy;

    /// <summary>
    /// Has no try block, so exceptions from reading config, converting numbers or dates, or calling
    /// the service reach the caller. Otherwise it returns "true". Command names are lowercased
    /// before comparison; a name that matches neither constant only builds the proxy.
    /// </summary>
    public string ProcessCommand(Eaglesoft.Writeback.Util.Appointment appointment)
    {
        LogWriter.WriteLog("Start PushAppointment() [18.2.4]");
        ConfigurationReader configReader = new ConfigurationReader();
        ESEncryptedConfigurationData eSEncryptedConfigurationData = configReader.ReadConfiguration(CommandLineRunner.ConfigFilePath);
        AccountingCallbackHandler account = new AccountingCallbackHandler();
        // The probe's result is ignored. It must run before ReadBindingSettings, because any
        // endpoint it saves is what that read picks up.
        account.TryApplyConfiguration();
        BindingInfo oldBindingInfo = account.ReadBindingSettings();
        // These are the same static certificate settings the accounting probe applies, set again
        // before this proxy is built.
        if (eSEncryptedConfigurationData.UseCertificateForTransport)
        {
            CertificateInfo.UseCertificateForTransportStatic = eSEncryptedConfigurationData.UseCertificateForTransport;
            CertificateInfo.SetStoreLocationFromString(eSEncryptedConfigurationData.ClientCertificateStoreLocation);
            CertificateInfo.SetStoreNameFromString(eSEncryptedConfigurationData.ClientCertificateStoreName);
            CertificateInfo.SetFindTypeFromString(eSEncryptedConfigurationData.ClientCertificateFindType);
            CertificateInfo.SetValidationModeFromString(eSEncryptedConfigurationData.ClientCertificateValidation);
            CertificateInfo.FindValueStatic = eSEncryptedConfigurationData.ClientCertificateFindValue;
            CertificateInfo.EndpointDnsIdentityStatic = eSEncryptedConfigurationData.EndpointDnsIdentity;
        }
        // Each blank saved value falls back to its config value, the same way as in
        // GetServiceAvailable.
        BindingInfo bindingInfo = new BindingInfo
        {
            Binding = (string.IsNullOrWhiteSpace(oldBindingInfo.Binding) ? eSEncryptedConfigurationData.Binding : oldBindingInfo.Binding),
            Host = (string.IsNullOrWhiteSpace(oldBindingInfo.Host) ? eSEncryptedConfigurationData.Host : oldBindingInfo.Host),
            Port = (string.IsNullOrWhiteSpace(oldBindingInfo.Port) ? eSEncryptedConfigurationData.PrimaryPort : oldBindingInfo.Port),
            Software = eSEncryptedConfigurationData.ApplicationName
        };
        _proxy = new ClientProxy<IAppointmentDataService>(ServiceNameEnum.AppointmentDataService.ToString(), new InstanceContext(this), bindingInfo);
        _appointmentData = new AppointmentData();
        if (appointment.CommandName?.ToLower() == Constants.WRITEBACK_COMMAND_DELETE)
        {
            // Subscribes for updates on this one appointment so AppointmentDataUpdated can match
            // the echoed change against _appointmentData.
            _proxy.Proxy.Subscribe(SubscriptionType.Update, DateTime.MinValue, DateTime.MaxValue, Convert.ToInt32(appointment.SrNo));
            // Fills _appointmentData by ref, replacing the empty instance created above.
            _proxy.Proxy.GetAppointmentById(Convert.ToInt32(appointment.SrNo), ref _appointmentData);
            // Picks the enum member whose integer value equals the parsed ConfirmationStatus text;
            // "2", for example, picks the member with value 2. If the text is null, empty or
            // matches no member, the fetched status is kept.
            foreach (ConfirmationStatus status in ((ConfirmationStatus[])Enum.GetValues(typeof(ConfirmationStatus))).Where((ConfirmationStatus sta) => appointment.ConfirmationStatus != null && appointment.ConfirmationStatus.Length != 0 && ConversionUtil.StringToInt(appointment.ConfirmationStatus) == (int)sta))
            {
                _appointmentData.ConfirmationStatus = status;
                break;
            }
            // The callback handler sets _appointmentData to null once it sees the update for this
            // appointment, which this check relies on.
            if (_appointmentData != null)
            {
                _proxy.Proxy.UpdateAppointment(ref _appointmentData, string.Empty, string.Empty, string.Empty, 1, string.Empty);
            }
            _proxy.Proxy.Unsubscribe(SubscriptionType.Update);
        }
        else if (appointment.CommandName?.ToLower() == Constants.WRITEBACK_COMMAND_CHANGE)
        {
            // Defaults are used when fields are blank or not positive: 30 minutes, a start of now,
            // no end time and practice 1. Convert.ToInt32 throws on non-numeric text.
            int apptLength = 30;
            DateTime startTime = DateTime.Now;
            DateTime? endTime = null;
            int practiceId = 1;
            if (!string.IsNullOrWhiteSpace(appointment.PracticeId) && Convert.ToInt32(appointment.PracticeId) > 0)
            {
                practiceId = Convert.ToInt32(appointment.PracticeId);
            }
            if (!string.IsNullOrWhiteSpace(appointment.ApptLength) && Convert.ToInt32(appointment.ApptLength) > 0)
            {
                apptLength = Convert.ToInt32(appointment.ApptLength);
            }
            if (!string.IsNullOrWhiteSpace(appointment.ApptDate))
            {
                // Date and time text are joined and parsed with the current culture. The end is
                // the start plus the length; a length of 45 gives an end 45 minutes later. Without
                // ApptDate the start is now and the end stays null.
                startTime = Convert.ToDateTime($"{appointment.ApptDate} {appointment.ApptTime}");
                endTime = startTime.AddMinutes(apptLength);
            }
            _appointmentData.StartTime = startTime;
            _appointmentData.EndTime = endTime;
            _appointmentData.PatientId = appointment.PatId;
            _appointmentData.AppointmentNotes = appointment.ApptDesc;
            _appointmentData.DateAppointed = DateTime.Now;
            if (!string.IsNullOrWhiteSpace(appointment.Provider))
            {
                _appointmentData.ScheduledBy = appointment.Provider;
                _appointmentData.ModifiedBy = appointment.Provider;
            }
            _appointmentData.LocationId = appointment.LocationId;
            // The confirmation status is reset to the enum's default value rather than taken from
            // the command.
            _appointmentData.ConfirmationStatus = default(ConfirmationStatus);
            _appointmentData.AppointmentTypeId = appointment.ApptTypeId;
            // The create subscription spans the full date range with id -1 and is wrapped around
            // the single create call.
            _proxy.Proxy.Subscribe(SubscriptionType.Create, DateTime.MinValue, DateTime.MaxValue, -1);
            _proxy.Proxy.CreateAppointment(ref _appointmentData, string.Empty, string.Empty, Environment.MachineName, practiceId, appointment.Provider);
            _proxy.Proxy.Unsubscribe(SubscriptionType.Create);
        }
        LogWriter.WriteLog("End PushAppointment()");
        return "true";
    }

    public void PagingStarted()
    {
    }

    public void HandlePagingComplete()
    {
    }

    public void PagingAborted(string message)
    {
    }

    public void PageRetrieved(List<AppointmentData> appointmentDataCollection, bool queryComplete)
    {
    }

    public void HandlePageData(List<AppointmentData> appointmentDataCollection)
    {
    }

    public void AppointmentDataCreated(List<AppointmentData> appointmentDataCollection)
    {
    }

    /// <summary>
    /// Runs as a service callback. Matching is by AppointmentId only.
    /// </summary>
    public void AppointmentDataUpdated(List<AppointmentData> appointmentDataCollection)
    {
        foreach (AppointmentData appointmentData in appointmentDataCollection)
        {
            // Clears _appointmentData when the service reports the update for the same appointment id.
            if (_appointmentData != null && appointmentData.AppointmentId == _appointmentData.AppointmentId)
            {
                _appointmentData = null;
            }
        }
    }

    public void AppointmentIndicatorUpdated(List<AppointmentData> appointmentDataCollection)
    {
    }

    public void AppointmentDataDeleted(List<AppointmentData> appointmentDataCollection)
    {
    }

    public void PageChairRetrieved(List<ChairData> chairDataCollection)
    {
    }
}
