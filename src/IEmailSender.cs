/*
 * Contract for sending one email; Services supplies the default implementation.
 */
using System;
using System.Linq;

namespace MVCEHS
{
    public interface IEmailSender
    {
        void Send(String from, String to, String subject, String body, Boolean? isBodyHtml, Boolean? enableSsl);
    }

}
