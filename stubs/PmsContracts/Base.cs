// Stand-in for the PMS services: shared base types and service faults of the Patterson contracts.
namespace Patterson.Services.Base
{
    /// <summary>
    /// State of a data object sent to the services.
    /// </summary>
    public enum DataContractState
    {
        Unchanged = 0,
        Added = 1
    }
}

namespace Patterson.Services.ServiceUtils
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A fault reported by a paged read.
    /// </summary>
    [DataContract]
    public class ServiceException
    {
    }
}

namespace Patterson.PTCBaseObjects.SharedObjects
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A fault reported by a service.
    /// </summary>
    [DataContract]
    public class ServiceException
    {
    }
}
