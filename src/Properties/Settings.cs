/*
 * Keeps per-user values between runs in the .NET settings store. Each property reads and writes
 * the base class's indexer under a key equal to its own name. Until a value is saved, it falls
 * back to its DefaultSettingValue string, parsed as a double. The defaults describe a 4.5 × 7.2 ×
 * 3.0 room with the luminaire at half of each dimension, an illuminance of 100 and both
 * resolutions at 2.5.
 */
using System.Configuration;

namespace LVKGenerator.Properties
{
    /// <summary>
    /// The user settings: the last room, luminaire position, illuminance and resolutions.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that access from several threads is
        /// serialised. Default hands out this one wrapper, so every caller shares the same values.
        /// </summary>
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("4.5")]
        public double width
        {
            // The cast assumes a double is stored. The key string must match the property name, or
            // the indexer throws for an unknown setting.
            get { return (double)this["width"]; }
            set { this["width"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("7.2")]
        public double length
        {
            get { return (double)this["length"]; }
            set { this["length"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3.0")]
        public double height
        {
            get { return (double)this["height"]; }
            set { this["height"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("2.25")]
        public double luminaire_x
        {
            get { return (double)this["luminaire_x"]; }
            set { this["luminaire_x"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3.6")]
        public double luminaire_y
        {
            get { return (double)this["luminaire_y"]; }
            set { this["luminaire_y"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1.5")]
        public double luminaire_z
        {
            get { return (double)this["luminaire_z"]; }
            set { this["luminaire_z"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double illuminance
        {
            get { return (double)this["illuminance"]; }
            set { this["illuminance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("2.5")]
        public double cresolution
        {
            get { return (double)this["cresolution"]; }
            set { this["cresolution"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("2.5")]
        public double gresolution
        {
            get { return (double)this["gresolution"]; }
            set { this["gresolution"] = value; }
        }
    }
}
