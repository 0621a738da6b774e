/*
 * Exposes one user-scoped string, ServerName, through a single shared Default instance. Reads and
 * writes go through the ApplicationSettingsBase indexer, and the value starts empty until it is
 * set.
 */
namespace CertificateV6.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User scope keeps a separate value for each Windows user.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ServerName
        {
            get
            {
                return ((string)(this["ServerName"]));
            }
            set
            {
                this["ServerName"] = value;
            }
        }
    }
}
