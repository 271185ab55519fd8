/*
 * These are typed user settings, read and written through the indexer with the property name as
 * key and stored by the FolderSettingsProvider named in the class attribute. Each getter casts the
 * stored value, so the default strings are first converted to the property types.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace ManagedCore.Tests
{
    [SettingsProvider(typeof(FolderSettingsProvider))]
    public class ViewerSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("blue")]
        public string Color
        {
            get { return (string)this["Color"]; }
            set { this["Color"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("3")]
        [SettingsManageability(SettingsManageability.Roaming)]
        public int Count
        {
            get { return (int)this["Count"]; }
            set { this["Count"] = value; }
        }

        [UserScopedSetting]
        public StringCollection Recent
        {
            get { return (StringCollection)this["Recent"]; }
            set { this["Recent"] = value; }
        }
    }
}
