using System.Collections.Specialized;
using System.Configuration;

namespace RelacjeSportoweOnetSpying.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpdateRequired
        {
            get { return (bool)this["UpdateRequired"]; }
            set { this["UpdateRequired"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string JabberResource
        {
            get { return (string)this["JabberResource"]; }
            set { this["JabberResource"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AcceptInvalidServerCertificate
        {
            get { return (bool)this["AcceptInvalidServerCertificate"]; }
            set { this["AcceptInvalidServerCertificate"] = value; }
        }

        /// <summary>
        /// "room\nick" entries, one per chat tab.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<ArrayOfString />")]
        public StringCollection ChatJIDs
        {
            get { return (StringCollection)this["ChatJIDs"]; }
            set { this["ChatJIDs"] = value; }
        }

        /// <summary>
        /// Mono saves a collection still at its default value as the default, dropping what was
        /// added to it in place; setting it again marks it changed.
        /// </summary>
        public override void Save()
        {
            ChatJIDs = ChatJIDs;
            base.Save();
        }
    }
}
