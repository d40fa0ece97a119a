// Stand-in for the PMS services: the provider service contract.
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Patterson.Services.ProviderService
{
    /// <summary>
    /// A provider of the practice.
    /// </summary>
    [DataContract]
    public class Provider
    {
        [DataMember] public string FullName { get; set; }
        [DataMember] public short PracticeId { get; set; }
        [DataMember] public string CollectionsGoTo { get; set; }
    }

    /// <summary>
    /// Reads providers.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IProviderCallback))]
    public interface IProviderService
    {
        [OperationContract]
        void GetProviderById(string providerId, ref Provider provider);
    }

    /// <summary>
    /// Callbacks of the provider service; the service sends none.
    /// </summary>
    public interface IProviderCallback
    {
    }
}
