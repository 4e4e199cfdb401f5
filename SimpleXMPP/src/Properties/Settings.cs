/*
 * Typed per-user settings for the application. Each property reads and writes its value by name
 * through the base class's indexer, and the attribute's default applies until a value has been
 * saved. Default is the one synchronized instance that the program shares.
 */
using System.Configuration;

namespace SimpleXMPP.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so that reads and writes from several threads are
        /// serialized. Callers reach it only through Default.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpdateRequired
        {
            // The indexer returns an object, which the cast unboxes, so the key string must be the
            // property's name exactly as declared.
            get { return (bool)this["UpdateRequired"]; }
            set { this["UpdateRequired"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Priority
        {
            get { return (int)this["Priority"]; }
            set { this["Priority"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("53.9753")]
        public double MyLocationLat
        {
            get { return (double)this["MyLocationLat"]; }
            set { this["MyLocationLat"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1.7017")]
        public double MyLocationLon
        {
            get { return (double)this["MyLocationLon"]; }
            set { this["MyLocationLon"] = value; }
        }

        /// <summary>
        /// Index into MapControl.DiscreteScales; 12 is the designer's 0.00390625.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("12")]
        public int MyLocationScaleI
        {
            get { return (int)this["MyLocationScaleI"]; }
            set { this["MyLocationScaleI"] = value; }
        }
    }
}
