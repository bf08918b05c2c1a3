/*
 * Holds replaceable process-wide body builder and sender instances, each created lazily with the
 * default implementation on first read.
 */
namespace MVCEHS
{
    public static class Services
    {
        static IEmailBodyBuilder emailBodyBuilder;
        static IEmailSender emailSender;

        public static IEmailBodyBuilder DefaultEmailBodyBuilder
        {
            get
            {
                // Setting the property to null makes the next read create a fresh default again.
                if (emailBodyBuilder == null) emailBodyBuilder = new DefaultEmailBodyBuilder();
                return emailBodyBuilder;
            }
            set
            {
                emailBodyBuilder = value;
            }
        }

        public static IEmailSender DefaultEmailSender
        {
            get
            {
                if (emailSender == null) emailSender = new DefaultEmailSender();
                return emailSender;
            }
            set
            {
                emailSender = value;
            }
        }
    }
}
