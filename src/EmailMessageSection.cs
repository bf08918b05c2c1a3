/*
 * Reads the error email settings from the "MVCEHS/emailMessage" configuration section: to and from
 * are required, while subject, isBodyHtml and enableSsl are optional and have defaults. The error
 * attribute uses it only to fill values it was not given directly.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Web;

namespace MVCEHS
{
    public class EmailMessageSection : ConfigurationSection
    {
        public const string SectionName = "MVCEHS/emailMessage";

        EmailMessageSection() { }

        /// <summary>
        /// Returns null when the configuration has no section under this name; the constructor is
        /// private, so instances come only from configuration.
        /// </summary>
        public static EmailMessageSection New()
        {
            return (EmailMessageSection)System.Configuration.ConfigurationManager.GetSection(SectionName);
        }

        [ConfigurationProperty("to", IsRequired = true)]
        public String To
        {
            get { return this["to"].ToString(); }
            set { this["to"] = value; }
        }


        [ConfigurationProperty("from", IsRequired = true)]
        public String From
        {
            get { return this["from"].ToString(); }
            set { this["from"] = value; }
        }

        [ConfigurationProperty("subject", IsRequired = false, DefaultValue = "Application Error")]
        public String Subject
        {
            get { return this["subject"].ToString(); }
            set { this["subject"] = value; }
        }

        /// <summary>
        /// Defaults to true, unlike the attribute's own IsBodyHtml getter, which falls back to
        /// false.
        /// </summary>
        [ConfigurationProperty("isBodyHtml", IsRequired = false, DefaultValue = true)]
        public Boolean IsBodyHtml
        {
            get { return (Boolean)this["isBodyHtml"]; }
            set { this["isBodyHtml"] = value; }
        }

        [ConfigurationProperty("enableSsl", IsRequired = false, DefaultValue = false)]
        public Boolean EnableSsl
        {
            get { return (Boolean)this["enableSsl"]; }
            set { this["enableSsl"] = value; }
        }
    }

}
