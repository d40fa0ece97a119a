// Stand-in for the PMS services: hosts one service object over net.tcp on 127.0.0.1, ports 990 and 3020.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json;
using Patterson.Services.AccountService;
using Patterson.Services.PatientService;
using Patterson.Services.ProviderService;
using Patterson.Services.ScheduleService;

namespace PmsServer
{
    /// <summary>
    /// Starts the stand-in: <c>mono PmsServer.exe [data file]</c>; the data file defaults to PmsData.json beside the program.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataPath = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PmsData.json");
            var service = new PmsService(JsonConvert.DeserializeObject<PmsData>(File.ReadAllText(dataPath)));

            // Port 990: the addresses the ServerConfig entry builds; port 3020: net.tcp://{Host}:{PrimaryPort}/{ServiceName}.
            ServiceHost ledgerHost = CreateHost(service, 990,
                Tuple.Create(typeof(IAccountingService), "Patterson/Services/Accounting"),
                Tuple.Create(typeof(IProviderService), "Patterson/Services/Provider"),
                Tuple.Create(typeof(IPatientService), "Patterson/Services/Patient"),
                Tuple.Create(typeof(IUnassignedCreditService), "Patterson/Services/UnassignedCredit"),
                Tuple.Create(typeof(IAccountingService), "LedgerSocket"));
            ServiceHost primaryHost = CreateHost(service, 3020,
                Tuple.Create(typeof(IAccountingService), "AccountingService"),
                Tuple.Create(typeof(IProviderService), "ProviderService"),
                Tuple.Create(typeof(IPatientService), "PatientService"),
                Tuple.Create(typeof(IUnassignedCreditService), "UnassignedCreditService"),
                Tuple.Create(typeof(IAppointmentDataService), "AppointmentDataService"),
                Tuple.Create(typeof(IAppointmentDataService), "Patterson/Eaglesoft/AppointmentService/services/sscappointmentservice"),
                Tuple.Create(typeof(IAccountingService), "1417935516"),
                Tuple.Create(typeof(IProviderService), "1417935524"),
                Tuple.Create(typeof(IPatientService), "1417935538"),
                Tuple.Create(typeof(IUnassignedCreditService), "1417935258"));
            ledgerHost.Open();
            primaryHost.Open();
            foreach (ServiceHost host in new[] { ledgerHost, primaryHost })
            {
                foreach (var endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("listening " + endpoint.Address.Uri);
                }
            }
            Console.WriteLine("PMS stand-in ready, data from " + dataPath);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// One host per port holding all endpoints of that port; it listens on an internal port behind the relay.
        /// </summary>
        private static ServiceHost CreateHost(PmsService service, int port, params Tuple<Type, string>[] endpoints)
        {
            // Under Mono each listen address opens its own socket, so all endpoints of the port listen at one address and are told apart by their own.
            int internalPort = PortRelay.FreePort();
            var listenUri = new Uri(string.Format("net.tcp://127.0.0.1:{0}/", internalPort));
            var host = new ServiceHost(service, new Uri(string.Format("net.tcp://127.0.0.1:{0}/", port)));
            var binding = new NetTcpBinding { Security = { Mode = SecurityMode.None } };
            foreach (Tuple<Type, string> endpoint in endpoints)
            {
                host.AddServiceEndpoint(endpoint.Item1, binding, endpoint.Item2, listenUri);
            }
            host.Opened += (sender, e) => PortRelay.Start(port, internalPort);
            return host;
        }
    }
}
