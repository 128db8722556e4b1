/*
 * Holds the feedback mail settings as user-scoped application settings, each read and written
 * through the base indexer under its property name. The defaults point to localhost on port 25,
 * without SSL or credentials.
 */
namespace FeedbackHelper.Properties
{
    /// <summary>
    /// 反馈邮件的发送设置（SMTP服务器、端口、收发地址），可在程序的配置文件中修改
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance, so reads and writes through Default from
        /// several threads are serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User-scoped values can be changed at run time through the setters; they persist only
        /// when Save is called on the instance.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost")]
        public string SmtpHost
        {
            get { return ((string)(this["SmtpHost"])); }
            set { this["SmtpHost"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int SmtpPort
        {
            // The stored value is cast straight to int, and the default text "25" is converted
            // when the setting loads.
            get { return ((int)(this["SmtpPort"])); }
            set { this["SmtpPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SmtpEnableSsl
        {
            // The default "False" is parsed to a bool, so SSL stays off unless it is configured.
            get { return ((bool)(this["SmtpEnableSsl"])); }
            set { this["SmtpEnableSsl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SmtpUserName
        {
            // An empty user name is what MailCarrier treats as sending without credentials.
            get { return ((string)(this["SmtpUserName"])); }
            set { this["SmtpUserName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SmtpPassword
        {
            get { return ((string)(this["SmtpPassword"])); }
            set { this["SmtpPassword"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("feedback@localhost")]
        public string MailFrom
        {
            get { return ((string)(this["MailFrom"])); }
            set { this["MailFrom"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("support@localhost")]
        public string MailTo
        {
            get { return ((string)(this["MailTo"])); }
            set { this["MailTo"] = value; }
        }
    }
}
