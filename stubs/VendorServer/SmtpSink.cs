// Stand-in for the SMTP server EmailHelper sends through: accepts each message on 127.0.0.1:25 and
// saves it as a .eml file in the mail/ folder beside the exe.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VendorServer
{
    public class SmtpSink
    {
        private readonly string folder;
        private int count;

        public SmtpSink(string mailFolder)
        {
            folder = mailFolder;
        }

        public void Start()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 25);
            listener.Start();
            Directory.CreateDirectory(folder);
            Console.WriteLine("SMTP sink on 127.0.0.1:25 saving to " + folder);
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Talk(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Talk(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 127.0.0.1 SMTP stand-in ready");
                StringBuilder envelope = new StringBuilder();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (command)
                    {
                        case "EHLO":
                        case "HELO":
                            writer.WriteLine("250 127.0.0.1");
                            break;
                        case "MAIL":
                            envelope.Clear().AppendLine("X-Envelope-" + line);
                            writer.WriteLine("250 OK");
                            break;
                        // RCPT is answered 250 even when no MAIL came before it, while an RFC 5321
                        // server answers 503 to a command out of sequence.
                        case "RCPT":
                            envelope.AppendLine("X-Envelope-" + line);
                            writer.WriteLine("250 OK");
                            break;
                        // DATA is accepted in any state, even with no MAIL or RCPT before it, and
                        // the envelope is not cleared afterwards, so a second DATA reuses it; an
                        // RFC 5321 server answers 503 to DATA out of sequence and needs a new MAIL
                        // to start each transaction.
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            StringBuilder message = new StringBuilder(envelope.ToString());
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                message.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                            }
                            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref count) + ".eml");
                            File.WriteAllText(file, message.ToString());
                            writer.WriteLine("250 OK saved " + Path.GetFileName(file));
                            break;
                        case "RSET":
                            envelope.Clear();
                            writer.WriteLine("250 OK");
                            break;
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }
    }
}
