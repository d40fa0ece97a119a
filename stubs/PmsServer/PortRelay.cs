// Stand-in for the PMS services: the public net.tcp ports, relayed to the service hosts.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PmsServer
{
    /// <summary>
    /// Mono's net.tcp listener reads each new connection's preamble before it accepts the next one, so a client that
    /// opens a channel early and speaks later would hold up every other client of the port. The relay accepts each
    /// connection itself and hands it to the host's internal port only once the client has spoken.
    /// </summary>
    internal static class PortRelay
    {
        /// <summary>
        /// Gives a free loopback port for a host to listen on.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Listens on 127.0.0.1:publicPort and relays each connection to 127.0.0.1:internalPort.
        /// </summary>
        public static void Start(int publicPort, int internalPort)
        {
            var listener = new TcpListener(IPAddress.Loopback, publicPort);
            listener.Start();
            var accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Relay(client, internalPort)) { IsBackground = true }.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        private static void Relay(TcpClient client, int internalPort)
        {
            var upstream = new TcpClient { NoDelay = true };
            try
            {
                client.NoDelay = true;
                NetworkStream clientStream = client.GetStream();
                var first = new byte[8192];
                int count = clientStream.Read(first, 0, first.Length);
                if (count > 0)
                {
                    upstream.Connect(IPAddress.Loopback, internalPort);
                    NetworkStream upstreamStream = upstream.GetStream();
                    upstreamStream.Write(first, 0, count);
                    new Thread(() => Pump(upstreamStream, clientStream, client, upstream)) { IsBackground = true }.Start();
                    Pump(clientStream, upstreamStream, client, upstream);
                }
            }
            catch (Exception)
            {
            }
            client.Close();
            upstream.Close();
        }

        private static void Pump(Stream from, Stream to, TcpClient one, TcpClient other)
        {
            var buffer = new byte[8192];
            try
            {
                int count;
                while ((count = from.Read(buffer, 0, buffer.Length)) > 0)
                {
                    to.Write(buffer, 0, count);
                }
            }
            catch (Exception)
            {
            }
            one.Close();
            other.Close();
        }
    }
}
