using System;
using System.Reflection;

namespace LanmeVo.VelnoNex
{
    /// <summary>
    /// Base for application preferences kept in a TmitoXmlSettings file: every public read/write
    /// string property of the derived class is one value of the Settings section.
    /// </summary>
    public abstract class RalriZaApplicationSettings
    {
        private const string SectionName = "Settings";

        /// <summary>
        /// A missing file or value keeps the property as it is.
        /// </summary>
        public void Load(string aFileName)
        {
            TmitoXmlSettings lXmlSettings = new TmitoXmlSettings(aFileName);

            lXmlSettings.Load();
            foreach (PropertyInfo lProperty in GetStringProperties())
            {
                lProperty.SetValue(this, lXmlSettings.GetString(SectionName, lProperty.Name, (string)lProperty.GetValue(this, null)), null);
            }
        }

        public void Save(string aFileName)
        {
            TmitoXmlSettings lXmlSettings = new TmitoXmlSettings(aFileName);

            foreach (PropertyInfo lProperty in GetStringProperties())
            {
                lXmlSettings.SetString(SectionName, lProperty.Name, (string)lProperty.GetValue(this, null));
            }
            lXmlSettings.Save();
        }

        private PropertyInfo[] GetStringProperties()
        {
            return Array.FindAll(GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance),
                delegate(PropertyInfo aProperty)
                {
                    return (aProperty.PropertyType == typeof(string)) && aProperty.CanRead && aProperty.CanWrite;
                });
        }
    }
}
