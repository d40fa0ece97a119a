using System;
using System.Collections.Generic;
using System.Linq;
using Eaglesoft.Writeback.Util;
using Patterson.Services.ScheduleService;

/// <summary>
/// The writeback utility.
/// </summary>
public sealed class AppointmentSyncClient : IAppointmentDataCallback
{
    private AppointmentData m_currentAppoint;
    private IAppointmentDataService m_appointmentDataService;

    /// <summary>
    /// Updates or creates the appointment in the schedule service.
    /// </summary>
    /// <param name="apt">The apt.</param>
    public string SyncAppointment(Appointment apt)
    {
        var factory = new System.ServiceModel.DuplexChannelFactory<IAppointmentDataService>(this, new System.ServiceModel.NetTcpBinding { Security = { Mode = System.ServiceModel.SecurityMode.None } }, new System.ServiceModel.EndpointAddress(string.Format(Constants.APPOINTMENT_DATA_SERVICE_ADDRESS, ServerConfig.ServerName, ServerConfig.ServerPort)));
        try
        {
            this.m_appointmentDataService = factory.CreateChannel();
            this.m_currentAppoint = new AppointmentData();
            if (apt.CommandName?.ToLower() == Constants.WRITEBACK_COMMAND_DELETE)
            {
                this.m_appointmentDataService.Subscribe(AppointmentDataSubscriptions.UpdatedItem, DateTime.MinValue, DateTime.MaxValue, Convert.ToInt32(apt.SrNo), null, null);
                this.m_appointmentDataService.GetAppointmentById(Convert.ToInt32(apt.SrNo), ref this.m_currentAppoint, null, null);
                foreach (var status in Enum.GetValues(typeof(ConfirmationStatus)).Cast<ConfirmationStatus>().Where(x => x >= ConfirmationStatus.CaseAccepted))
                {
                    if (this.m_currentAppoint != null)
                    {
                        this.m_currentAppoint.ConfirmationStatus = status;
                    }
                    break;
                }
                if (this.m_currentAppoint != null)
                {
                    this.m_appointmentDataService.UpdateAppointment(ref this.m_currentAppoint, string.Empty, string.Empty, string.Empty, 1, string.Empty, null, null, null);
                }
                this.m_appointmentDataService.Unsubscribe(AppointmentDataSubscriptions.UpdatedItem);
            }
            else if (apt.CommandName?.ToLower() == Constants.WRITEBACK_COMMAND_CHANGE)
            {
                int appontmentLength = 30;
                DateTime apptDateTime = DateTime.Now;
                int practiceId = 1;
                if (!string.IsNullOrWhiteSpace(apt.PracticeId) && Convert.ToInt32(apt.PracticeId) > 0)
                {
                    practiceId = Convert.ToInt32(apt.PracticeId);
                }

                if (!string.IsNullOrWhiteSpace(apt.ApptLength) && Convert.ToInt32(apt.ApptLength) > 0)
                {
                    appontmentLength = Convert.ToInt32(apt.ApptLength);
                }

                DateTime? endTime = null;
                if (!string.IsNullOrWhiteSpace(apt.ApptDate))
                {
                    apptDateTime = Convert.ToDateTime(string.Format("{0} {1}", apt.ApptDate, apt.ApptTime));
                    endTime = apptDateTime.AddMinutes(appontmentLength);
                }

                this.m_currentAppoint.StartTime = apptDateTime;
                this.m_currentAppoint.EndTime = endTime;
                this.m_currentAppoint.PatientId = apt.PatId;
                this.m_currentAppoint.AppointmentNotes = apt.ApptDesc;
                this.m_currentAppoint.DateAppointed = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(apt.Provider))
                {
                    this.m_currentAppoint.ScheduledBy = apt.Provider;
                    this.m_currentAppoint.ModifiedBy = apt.Provider;
                }
                this.m_currentAppoint.LocationId = apt.LocationId;
                this.m_currentAppoint.ConfirmationStatus = ConfirmationStatus.Missing;
                this.m_currentAppoint.AppointmentTypeId = apt.ApptTypeId;

                this.m_appointmentDataService.Subscribe(AppointmentDataSubscriptions.CreatedItem, DateTime.MinValue, DateTime.MaxValue, -1, null, null);
                this.m_appointmentDataService.CreateAppointment(ref this.m_currentAppoint, string.Empty, string.Empty, Environment.MachineName, practiceId, apt.Provider);
                this.m_appointmentDataService.Unsubscribe(AppointmentDataSubscriptions.CreatedItem);
            }
            factory.Close();
        }
        catch
        {
            factory.Abort();
            throw;
        }

        return Constants.SUCCESS;
    }
    /// <summary>
    /// This method is called when asynchronous paged read operations start in server
    /// 
    /// </summary>
    public void PagingStarted()
    {
    }

    /// <summary>
    /// Call back on paging completed
    /// </summary>
    public void PagingCompleted()
    {
    }

    /// <summary>
    /// This method is called when asynchronous paged read operations get aborted in server
    /// </summary>
    public void PagingAborted(string reason)
    {
    }

    /// <summary>
    /// This method is called when a page has been retrieved.
    /// This is called only called on subscribed client only.
    /// </summary>
    /// <param name="appointments">AppointmentData List</param>
    /// <param name="lastPage">Last Page retrieved</param>
    public void PageRetrieved(List<AppointmentData> appointments, bool lastPage)
    {
    }

    /// <summary>
    /// This method is called after all the reads are complete
    /// This notifies subscribed clients only.
    /// </summary>
    /// <param name="appointments">AppointmentData List</param>
    public void AppointmentsRetrieved(List<AppointmentData> appointments)
    {
    }

    /// <summary>
    /// Call back when appointments are created.
    /// </summary>
    /// <param name="appointments"></param>
    public void AppointmentDataCreated(List<AppointmentData> appointments)
    {

    }

    /// <summary>
    /// Call back when appointments are updated.
    /// </summary>
    /// <param name="appointments"></param>
    public void AppointmentDataUpdated(List<AppointmentData> appointments)
    {
        foreach (var appt in appointments)
        {
            if (this.m_currentAppoint != null)
            {
                if (appt.AppointmentId == this.m_currentAppoint.AppointmentId)
                {
                    this.m_currentAppoint = null;
                }
            }
        }
    }

    /// <summary>
    /// Call back when appointments are updated.
    /// </summary>
    /// <param name="appointments"></param>
    public void AppointmentIndicatorUpdated(List<AppointmentData> appointments)
    {

    }

    /// <summary>
    /// Call back when appointments are deleted.
    /// </summary>
    /// <param name="appointments"></param>
    public void AppointmentDataDeleted(List<AppointmentData> appointments)
    {

    }

    /// <summary>
    /// Call back when chairs data is retrieved.
    /// </summary>
    /// <param name="chairs"></param>
    public void PageChairRetrieved(List<ChairData> chairs)
    {

    }
}
