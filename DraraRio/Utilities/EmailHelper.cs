/*
 * Sends one email over SMTP and returns true as soon as a send succeeds, false otherwise. Each
 * attempt takes its settings from parallel arrays at the same index. A failed attempt is logged
 * through FileLogger and the loop moves on to the next index. The host is taken from the
 * configured vendor base URL whenever one is set.
 */
using System;
using System.Net.Mail;

namespace DraraRio.Utilities
{
    public class EmailHelper
    {
        public bool SendEmail(string ToEmail, string FromEmail, string FromName, string Subject, string Body, bool isBodyFormatHtml)
        {
            // Only set to true after Send returns without throwing, so every failure path ends up
            // returning false.
            bool _returnValue = false;
            // These arrays are read in parallel: server, user name, password, port and SSL flag at
            // index i make up one attempt, and the loop count comes from _smtpServer's length.
            string[] _smtpServer = new string[] { "smtp.sendgrid.com" };
            string[] _emailUserName = new string[] { "apikey" };
            string[] _emailPassword = new string[] { "<SENDGRID_API_KEY>" };
            int[] _portNumber = new int[] { 25, 587, 465, 465 };
            bool[] _SslEnabled = new bool[] { false, true, true, true };

            SmtpClient _smtpClient = new SmtpClient();
            MailMessage _mailMessage = new MailMessage();

            string _textMessage = "";
            string _htmlMessage = "";

            if (isBodyFormatHtml)
            {
                _htmlMessage = Body;
            }
            else
            {
                _textMessage = Body;
            }
            try
            {
                for (int i = 0; i < _smtpServer.Length; i++)
                {
                    try
                    {
                        MailAddress _fromAddress = new MailAddress(FromEmail, FromName);
                        // A non-empty VendorBaseUrl takes precedence and only its host part is
                        // used; the port and SSL flag still come from the arrays.
                        _smtpClient.Host = CommonClasses.configurationData.VendorBaseUrl.Length > 0 ? new Uri(CommonClasses.configurationData.VendorBaseUrl).Host : _smtpServer[i];
                        _smtpClient.Port = _portNumber[i];
                        _smtpClient.EnableSsl = _SslEnabled[i];

                        _mailMessage.From = new MailAddress(FromEmail, FromName);
                        System.Net.NetworkCredential smtpUserInfo = new System.Net.NetworkCredential(_emailUserName[i], _emailPassword[i]);
                        _smtpClient.Credentials = smtpUserInfo;

                        _mailMessage.To.Add(ToEmail);
                        _mailMessage.Subject = Subject;
                        _mailMessage.IsBodyHtml = isBodyFormatHtml;
                        _mailMessage.Body = Body;

                        // On success the loop breaks, so no further entries are tried.
                        _smtpClient.Send(_mailMessage);
                        _returnValue = true;
                        break;
                    }
                    catch (Exception _err)
                    {
                        // The entry's user name goes into the log, and the exception is swallowed
                        // so the loop can continue.
                        CommonClasses.FileLogger.AppendLog("error", "Send Email:" + _emailUserName[i], "Error:" + _err.Message);
                        continue;
                    }
                }
            }
            catch (Exception err)
            {
                _returnValue = false;
                CommonClasses.FileLogger.AppendLog("error", "Send Email", "Error:" + err.Message);
            }
            // Both objects are disposed after the loop, whether or not any attempt succeeded.
            _mailMessage.Dispose();
            _smtpClient.Dispose();

            return _returnValue;
        }
    }
}
