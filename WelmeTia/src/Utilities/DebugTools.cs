/*
 * Exception reporting and mail helpers. Both exception entry points feed ReportException. It
 * ignores a null exception and otherwise composes a text report from the executable name, the
 * entry assembly's file write time as a build date, the full exception text, the computer name and
 * a timestamp. Any exception raised while composing it is caught and dropped. ReportViaEmail sends
 * one message synchronously over SMTP with SSL and likewise swallows every failure.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text;

namespace WelmeTia.Utilities
{
    public static class DebugTools
    {
        public static void HandleException(Exception ex)
        {
            ReportException(ex);
        }
        /// <summary>
        /// With a null ex the call does nothing.
        /// </summary>
        public static void HandleExceptionWithExtraMessage(string msg, Exception ex = null)
        {
            if (ex != null)
            {
                HandleException(ex);
            }
        }
        private static void ReportException(Exception ex)
        {
            if (null == ex)
            { return; }
            try
            {
                // GetEntryAssembly can return null, so the location falls back to an empty path;
                // any failure reading the write time then lands in the catch below.
                Assembly asm = Assembly.GetEntryAssembly();
                var exceptionMessage = new StringBuilder()
                    .Append($"{SystemTools.GetAppExecutableName()} \r\n")
                    .Append($"Build Date: {File.GetLastWriteTime(asm?.Location ?? string.Empty).ToString(StringTools.CurrentAppCultureInfo)} \r\n")
                    .Append(ex.ToString())
                    .Append($"\r\non computer {SystemTools.GetComputerName()}")
                    .Append($"\r\nat {SystemTools.LogNowDateTimeMillisecond_DTS()}").ToString();
            }
            catch (Exception)//in case ReportException function throws exceptions within itself
            { }
        }

        /// <summary>
        /// UNC share path, written with doubled backslashes because the literal is not verbatim.
        /// </summary>
        public static string BugReportPathForFile { get; } = "\\\\fileserver.example\\reports\\AutoExceptionReports\\InstrumentsTester";
        public static void ReportToFile(string fileName, string reportContent)
        {
        }
        public static void ReportViaEmail(string mailFrom, string mailTo, string subject, string body)
        {
            try//in case it throws an exception when SMTP is not logged into shanghai office or the network connection is poor.
            {
                //Please refer to the link of 
                //https://www.codeproject.com/Articles/704181/Sending-email-in-Csharp-correctly-without-viruses-and-spam

                var client = new SmtpClient("mail.vendor.example", 465);
                using (var message = new MailMessage(mailFrom, mailTo))
                {
                    message.Body = body;
                    message.Subject = subject;
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.EnableSsl = true;
                    client.Credentials = new System.Net.NetworkCredential("xxxxxxxxx", "xxxxxxxxx");
                    client.SendCompleted += Client_SendCompleted;
                    ServicePoint point = client.ServicePoint;

                    // Send blocks until the server accepts the message or fails. The caller gets
                    // no result either way, since every exception ends in the empty catch.
                    client.Send(message);
                }
            }
            catch (Exception)
            {
            }
        }
        private static void Client_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }
    }
}
