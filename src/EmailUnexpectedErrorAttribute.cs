/*
 * Extends the MVC error filter so an unhandled action exception becomes an email. OnException
 * first merges the attribute's settings with the configuration section, then converts the
 * exception, builds the body through Services and sends it on a background worker. Because
 * base.OnException is never called, the base filter's own error handling does not run here.
 */
using System;
using System.ComponentModel;
using System.Net.Mail;
using System.Web.Mvc;
using System.IO;

namespace MVCEHS
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class EmailUnexpectedErrorAttribute : HandleErrorAttribute
    {
        /// <summary>
        /// Nullable so ConfigureProperties can tell an unset value from one explicitly set to
        /// false.
        /// </summary>
        private Boolean? enableSsl;
        private Boolean? isBodyHtml;

        public Boolean EnableSsl
        {
            get { return enableSsl ?? false; }
            set { enableSsl = value; }
        }
        public String From { get; set; }
        public String To { get; set; }
        public String Subject { get; set; }
        public Boolean IsBodyHtml
        {
            get { return isBodyHtml ?? false; }
            set { isBodyHtml = value; }
        }

        public override void OnException(ExceptionContext filterContext)
        {
            // Every failure before the worker starts is swallowed by the empty catch, so an email
            // problem never throws out of OnException.
            try
            {
                ConfigureProperties();
                ExceptionToExceptionInfoConverter converter = new ExceptionToExceptionInfoConverter();
                var info = converter.Convert(filterContext.Exception);
                string body = Services.DefaultEmailBodyBuilder.Create(info);
                IEmailSender sender = Services.DefaultEmailSender;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, s) =>
                {
                    sender.Send(this.From, this.To, this.Subject, body, this.IsBodyHtml, this.EnableSsl);
                };
                worker.RunWorkerAsync();
            }
            catch
            { }
        }

        /// <summary>
        /// Fills only empty or unset values from configuration, so values given on the attribute
        /// win; filled values stay on this instance for later calls.
        /// </summary>
        private void ConfigureProperties()
        {
            var section = EmailMessageSection.New();
            if (section != null)
            {
                if (String.IsNullOrEmpty(From))
                {
                    From = section.From;
                }
                if (String.IsNullOrEmpty(To))
                {
                    To = section.To;
                }
                if (String.IsNullOrEmpty(Subject))
                {
                    Subject = section.Subject;
                }

                if (!isBodyHtml.HasValue)
                {
                    IsBodyHtml = section.IsBodyHtml;
                }

                if (!enableSsl.HasValue)
                {
                    EnableSsl = section.EnableSsl;
                }
            }
        }


    }
}
