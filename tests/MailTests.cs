/*
 * Exercises the error-mail attribute and its default sender against an in-process SMTP server on
 * port 2526, reading captured messages back with MimeKit. Each test either throws inside a try so
 * the attribute's OnException gets a real exception, or calls the sender directly. A helper then
 * waits for delivery and insists on exactly one message. Tests that replace the static Services
 * defaults rely on Dispose resetting them to null, and parallel runs are off because that state
 * and the port are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Mvc;
using MimeKit;
using netDumbster.smtp;
using Xunit;

// Services is static and the SMTP port is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MVCEHS.Tests
{
    /// <summary>
    /// The attribute, the section in App.config and the default sender, with mail received by a
    /// real SMTP server on the port that App.config names.
    /// </summary>
    public class MailTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so every test gets a fresh server;
        /// Dispose stops it so the next test can bind the same port.
        /// </summary>
        readonly SimpleSmtpServer server = SimpleSmtpServer.Start(2526);

        public void Dispose()
        {
            server.Stop();
            // Setting null restores the built-in defaults, as the last test asserts, so a
            // recording sender from one test does not leak into the next.
            Services.DefaultEmailSender = null;
            Services.DefaultEmailBodyBuilder = null;
        }

        /// <summary>
        /// Waits for the first mail, then a little longer, so that a second one would be seen too.
        /// </summary>
        MimeMessage ReceivedSingle()
        {
            // Polls up to 100 times at 100 ms, about ten seconds in all, and stops early once any
            // mail has arrived.
            for (int i = 0; i < 100 && server.ReceivedEmailCount == 0; i++) Thread.Sleep(100);
            Thread.Sleep(300);
            // Single throws if no mail or more than one mail arrived; the raw SMTP data is
            // reparsed so the subject, addresses and bodies can be read.
            return MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(server.ReceivedEmail.Single().Data)));
        }

        static void ThrowInAction(EmailUnexpectedErrorAttribute attribute, string message)
        {
            // Throwing and catching, rather than only constructing the exception, gives it a
            // populated stack trace like one raised in a real action.
            try
            {
                throw new InvalidOperationException(message);
            }
            catch (Exception ex)
            {
                // Only Exception is set on the context; no controller or HTTP context is supplied
                // to the attribute.
                attribute.OnException(new ExceptionContext { Exception = ex });
            }
        }

        static string[] Recipients(MimeMessage mail)
        {
            return mail.To.Mailboxes.Select(m => m.Address).ToArray();
        }

        [Fact]
        public void OnException_MailsTheReportToEveryRecipientOfTheSection()
        {
            // Only Subject is set, so the sender and both recipients are expected from the
            // configuration section.
            ThrowInAction(new EmailUnexpectedErrorAttribute { Subject = "Home failed" }, "Order 42 is missing");

            var mail = ReceivedSingle();
            Assert.Equal("Home failed", mail.Subject);
            Assert.Equal("app@example.com", mail.From.Mailboxes.Single().Address);
            // The array comparison also checks order, so recipients must arrive in the order the
            // section lists them.
            Assert.Equal(new[] { "ops@example.com", "dev@example.com" }, Recipients(mail));
            Assert.Contains("Order 42 is missing", mail.HtmlBody);
            Assert.Contains("System.InvalidOperationException", mail.HtmlBody);
        }

        [Fact]
        public void OnException_AttributeValuesWinAndUnsetOnesComeFromTheSection()
        {
            var attribute = new EmailUnexpectedErrorAttribute { From = "site@example.com", To = "one@example.com", IsBodyHtml = false };
            ThrowInAction(attribute, "Plain report");

            var mail = ReceivedSingle();
            // Subject was not set on the attribute, so this is the value taken from the section.
            Assert.Equal("Application Error", mail.Subject);
            Assert.Equal("site@example.com", mail.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "one@example.com" }, Recipients(mail));
            // With IsBodyHtml false the message carries only a text part, so MimeKit reports no
            // HTML body.
            Assert.Null(mail.HtmlBody);
            Assert.Contains("Plain report", mail.TextBody);
        }

        [Fact]
        public void OnException_SwallowsEveryFailure()
        {
            var attribute = new EmailUnexpectedErrorAttribute();
            // A context without an exception and a null context must both return quietly; the test
            // passes just by reaching its end.
            attribute.OnException(new ExceptionContext());
            attribute.OnException(null);
        }

        [Fact]
        public void Send_SkipsAnEmptyFirstRecipientAndEmptyEntriesAfterIt()
        {
            var sender = new DefaultEmailSender();
            // The leading empty entry means this call is expected to send nothing, which
            // ReceivedSingle confirms by finding only the second mail.
            sender.Send("app@example.com", ";lost@example.com", "Lost", "body", true, false);
            // The doubled and trailing semicolons yield empty entries that are dropped, leaving
            // exactly two recipients.
            sender.Send("app@example.com", "one@example.com;;two@example.com;", "Sent", "body", true, false);

            var mail = ReceivedSingle();
            Assert.Equal("Sent", mail.Subject);
            Assert.Equal(new[] { "one@example.com", "two@example.com" }, Recipients(mail));
        }

        class RecordingSender : IEmailSender
        {
            /// <summary>
            /// Set from Send so the test can wait for a send that may happen on another thread.
            /// </summary>
            public readonly ManualResetEventSlim Sent = new ManualResetEventSlim();
            public string Body;

            public void Send(string from, string to, string subject, string body, bool? isBodyHtml, bool? enableSsl)
            {
                Body = body;
                Sent.Set();
            }
        }

        class FixedBodyBuilder : IEmailBodyBuilder
        {
            public string Create(ExceptionInfo info)
            {
                return "custom " + info.Message;
            }
        }

        [Fact]
        public void Services_AttributeUsesTheApplicationsOwnServicesUntilTheyAreReset()
        {
            var sender = new RecordingSender();
            Services.DefaultEmailSender = sender;
            Services.DefaultEmailBodyBuilder = new FixedBodyBuilder();

            // The attribute has no properties set, so it must pick up the replaced services rather
            // than its own defaults.
            ThrowInAction(new EmailUnexpectedErrorAttribute(), "Boom");

            Assert.True(sender.Sent.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("custom Boom", sender.Body);
            // No mail at the SMTP server shows the recording sender fully replaced SMTP delivery.
            Assert.Equal(0, server.ReceivedEmailCount);

            Services.DefaultEmailSender = null;
            Services.DefaultEmailBodyBuilder = null;
            // After null is assigned, reading the properties yields default instances again rather
            // than null.
            Assert.IsType<DefaultEmailSender>(Services.DefaultEmailSender);
            Assert.IsType<DefaultEmailBodyBuilder>(Services.DefaultEmailBodyBuilder);
        }
    }
}
