/*
 * Keeps the color mode as a user-scoped setting, read and written through the base class indexer;
 * Default is one shared, synchronized instance.
 */
using System.Configuration;

namespace ZenbeRia.Properties
{
    /// <summary>
    /// The program's user settings.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("Light")]
        public string ColorMode
        {
            get { return (string)this[nameof(ColorMode)]; }
            set { this[nameof(ColorMode)] = value; }
        }
    }
}
