// Stand-in for the PMS services: the shape of the data file the server is seeded from.
using System.Collections.Generic;
using Patterson.Services.AccountService;
using Patterson.Services.PatientService;
using Patterson.Services.ProviderService;
using Patterson.Services.ScheduleService;

namespace PmsServer
{
    /// <summary>
    /// The in-memory practice data: providers and patients by id, transactions and appointments.
    /// </summary>
    public sealed class PmsData
    {
        public Dictionary<string, Provider> Providers { get; set; } = new Dictionary<string, Provider>();

        public Dictionary<string, Patient> Patients { get; set; } = new Dictionary<string, Patient>();

        public List<TransactionHeader> Transactions { get; set; } = new List<TransactionHeader>();

        public List<AppointmentData> Appointments { get; set; } = new List<AppointmentData>();
    }
}
