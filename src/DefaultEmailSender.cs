/*
 * Sends one email through an SmtpClient without blocking the caller, taking the recipients from a
 * semicolon-separated list. Nothing is sent when the first recipient is empty or no SMTP host is
 * configured, and in both cases the message and client are disposed.
 */
using System;
using System.Linq;
using System.Net.Mail;

namespace MVCEHS
{
    public class DefaultEmailSender : IEmailSender
    {
        public void Send(String from, String to, String subject, String body, Boolean? isBodyHtml, Boolean? enableSsl)
        {
            //
            // 2015-01-28
            // to가 ';'로 구분된 여러개의 email일 경우 처리
            //
            var tos = to.Split(';');
            // The first entry goes to the MailMessage constructor, so an empty first entry, as in
            // ";a@x", cancels the whole send.
            if (tos.Length > 0 && !string.IsNullOrEmpty(tos[0]))
            {
                MailMessage message = new MailMessage(from, tos[0], subject, body);
                for (int i = 1; i < tos.Length; i++)
                {
                    if (!String.IsNullOrWhiteSpace(tos[i]))
                    {
                        message.To.Add(tos[i]);
                    }
                }
                
                if (isBodyHtml.HasValue && isBodyHtml.Value)
                {
                    message.IsBodyHtml = true;
                }

                SmtpClient client = new SmtpClient();

                if (enableSsl.HasValue && enableSsl.Value)
                {
                    client.EnableSsl = true;
                }

                // The parameterless SmtpClient takes its host from the application's mail
                // settings, so an empty host means none is configured.
                if (!String.IsNullOrEmpty(client.Host))
                {
                    // Disposal waits for SendCompleted because SendAsync returns before the
                    // message has gone out.
                    client.SendCompleted += (o, e) => { message.Dispose(); client.Dispose(); };
                    client.SendAsync(message, null);
                }
                else
                {
                    message.Dispose();
                    client.Dispose();
                }
            }
        }
    }

}
