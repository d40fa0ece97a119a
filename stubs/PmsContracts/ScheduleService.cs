// Stand-in for the PMS services: the appointment (schedule) service contract.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Patterson.Services.ScheduleService
{
    /// <summary>
    /// Confirmation status of an appointment.
    /// </summary>
    public enum ConfirmationStatus
    {
        Missing = 0,
        CaseAccepted = 1
    }

    /// <summary>
    /// Which appointment changes a client is told of (one form of the names).
    /// </summary>
    public enum AppointmentDataSubscriptions
    {
        CreatedItem = 1,
        UpdatedItem = 2
    }

    /// <summary>
    /// Which appointment changes a client is told of (the other form of the names).
    /// </summary>
    public enum SubscriptionType
    {
        Create = 1,
        Update = 2
    }

    /// <summary>
    /// An appointment.
    /// </summary>
    [DataContract]
    public class AppointmentData
    {
        [DataMember] public int AppointmentId { get; set; }
        [DataMember] public string PatientId { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public DateTime? EndTime { get; set; }
        [DataMember] public DateTime DateAppointed { get; set; }
        [DataMember] public string AppointmentNotes { get; set; }
        [DataMember] public string ScheduledBy { get; set; }
        [DataMember] public string ModifiedBy { get; set; }
        [DataMember] public int LocationId { get; set; }
        [DataMember] public int AppointmentTypeId { get; set; }
        [DataMember] public ConfirmationStatus ConfirmationStatus { get; set; }
    }

    /// <summary>
    /// A chair of the schedule.
    /// </summary>
    [DataContract]
    public class ChairData
    {
    }

    /// <summary>
    /// Reads and writes appointments, and tells subscribed clients of changes.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IAppointmentDataCallback))]
    public interface IAppointmentDataService
    {
        [OperationContract]
        void Subscribe(SubscriptionType subscription, DateTime startDate, DateTime endDate, int appointmentId);

        [OperationContract(Name = "SubscribeItems")]
        void Subscribe(AppointmentDataSubscriptions subscription, DateTime startDate, DateTime endDate, int appointmentId, string chairIds, string providerIds);

        [OperationContract]
        void Unsubscribe(SubscriptionType subscription);

        [OperationContract(Name = "UnsubscribeItems")]
        void Unsubscribe(AppointmentDataSubscriptions subscription);

        [OperationContract]
        void GetAppointmentById(int appointmentId, ref AppointmentData appointment);

        [OperationContract(Name = "GetAppointmentByIdFiltered")]
        void GetAppointmentById(int appointmentId, ref AppointmentData appointment, string chairIds, string providerIds);

        [OperationContract]
        void UpdateAppointment(ref AppointmentData appointment, string reason, string note, string machineName, int practiceId, string userId);

        [OperationContract(Name = "UpdateAppointmentWithLists")]
        void UpdateAppointment(ref AppointmentData appointment, string reason, string note, string machineName, int practiceId, string userId, string chairIds, string providerIds, string indicatorIds);

        [OperationContract]
        void CreateAppointment(ref AppointmentData appointment, string reason, string note, string machineName, int practiceId, string userId);
    }

    /// <summary>
    /// Callbacks of the appointment service.
    /// </summary>
    public interface IAppointmentDataCallback
    {
        [OperationContract(IsOneWay = true)]
        void AppointmentDataCreated(List<AppointmentData> appointments);

        [OperationContract(IsOneWay = true)]
        void AppointmentDataUpdated(List<AppointmentData> appointments);
    }
}
