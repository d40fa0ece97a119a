// Stand-in for the PMS services: the patient service contract.
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Patterson.Services.PatientService
{
    /// <summary>
    /// A patient of the practice.
    /// </summary>
    [DataContract]
    public class Patient
    {
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string PatientName { get; set; }
        [DataMember] public short PracticeId { get; set; }
    }

    /// <summary>
    /// Reads patients.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IPatientCallback))]
    public interface IPatientService
    {
        [OperationContract]
        void GetPatientById(string patientId, ref Patient patient);
    }

    /// <summary>
    /// Callbacks of the patient service; the service sends none.
    /// </summary>
    public interface IPatientCallback
    {
    }
}
