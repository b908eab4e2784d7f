using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace LanmeVo.VelnoNex {
    /// <summary>
    /// One VALUE element held in memory. A null Value is a stored null, which is kept apart from an
    /// empty string.
    /// </summary>
    class BaseValue {
        public string Name;
        public string Value;
    }


    /// <summary>
    /// One SECTION element held in memory. Values keep their insertion order, and Save writes them
    /// in that order.
    /// </summary>
    class Section {
        public string Name;
        public List<BaseValue> Values;

        public Section(string aSectionName) {
            Name = aSectionName;
            Values = new List<BaseValue>();
        }
    }



    /// <summary>
    /// Class for work with settings located in XML file.
    /// </summary>
    public class TmitoXmlSettings {
        private string FFileName;
        private List<Section> FSections;
        /// <summary>
        /// This is written as an attribute of the root element. Load overwrites it, using an empty
        /// string when the attribute is absent.
        /// </summary>
        public string ApplicationName;


        /// <summary>
        /// File name where stored this.
        /// </summary>
        public string FileName {
            get { return FFileName; }
        }

        /// <summary>
        /// Create new settings object.
        /// </summary>
        /// <param name="aFileName">file name with settings</param>
        public TmitoXmlSettings(string aFileName) {
            if (aFileName == null) {
                throw new ArgumentNullException("aFileName", "File name can't be null");
            }
            FFileName = aFileName;
            FSections = new List<Section>();
        }

        /// <summary>
        /// Load settings from XML file.
        /// </summary>
        /// <returns>True if settings loads successfully. False - if error.</returns>
        public Boolean Load() {
            // Load merges into what is already in memory. It does not clear existing sections. A
            // missing file counts as success and changes nothing.
            string LName;
            string LValue;
            XmlTextReader LReader;
            Section LCurSection = null;

            if (!File.Exists(FFileName)) {
                return true;
            }

            try {
                LReader = new XmlTextReader(FFileName);
                // With no resolver, external resources referenced by the document are not fetched.
                LReader.XmlResolver = null;
            }
            catch (Exception) {
                return false;
            }

            try {
                while (LReader.Read()) {
                    if (LReader.NodeType == XmlNodeType.Element) {
                        switch (LReader.Name) {
                            case "XML_SETTINGS":
                                LName = LReader.GetAttribute("ApplicationName");
                                if (LName != null) {
                                    ApplicationName = LName;
                                }
                                else {
                                    ApplicationName = "";
                                }
                                break;

                            // A SECTION without Name leaves the previous section current. Its
                            // VALUE children then land in that earlier section.
                            case "SECTION":
                                LName = LReader.GetAttribute("Name");
                                if (LName != null) {
                                    LCurSection = FindOrAddSection(LName);
                                }
                                break;
                            case "VALUE":
                                LName = LReader.GetAttribute("Name");
                                string LIsNull = LReader.GetAttribute("IsNull");
                                // IsNull="1" takes precedence over the Value attribute. This lets
                                // a null value survive a Save/Load round trip.
                                if (LIsNull == "1") {
                                    LValue = null;
                                }
                                else {
                                    LValue = LReader.GetAttribute("Value");
                                }
                                // A VALUE with no Name, or one before any named SECTION, aborts
                                // the load. Values read up to that point stay in memory, and Load
                                // returns false.
                                if ((LName != null) && (LCurSection != null)) {
                                    AddOrReplaceValueInSection(LCurSection, LName, LValue);
                                }
                                else {
                                    throw new Exception("XML file corrupted");
                                }
                                break;

                        }
                    }
                }

                LReader.Close();
                return true;
            }
            catch {
                LReader.Close();
                return false;
            }
        }

        /// <summary>
        /// Save settings to XML file.
        /// </summary>
        public void Save() {
            XmlTextWriter LWriter;
            Section LCurSection;
            string LDir = Path.GetDirectoryName(FileName);
            if (!String.IsNullOrEmpty(LDir) && !Directory.Exists(LDir)) {
                Directory.CreateDirectory(LDir);
            }

            LWriter = new XmlTextWriter(FileName, Encoding.UTF8);
            LWriter.Formatting = Formatting.Indented;
            LWriter.WriteStartDocument();
            LWriter.WriteComment("RalriZa Team TRalriZaXmlSettings class");
            LWriter.WriteStartElement("XML_SETTINGS");
            // A null string is written as an empty attribute value. On load, ApplicationName comes
            // back as "" rather than null.
            LWriter.WriteAttributeString("ApplicationName", ApplicationName);

            LWriter.WriteStartElement("SECTIONS");

            for (Int32 i = 0; i < FSections.Count; i++) {
                LCurSection = FSections[i];
                LWriter.WriteStartElement("SECTION");
                LWriter.WriteAttributeString("Name", LCurSection.Name);
                for (Int32 j = 0; j < LCurSection.Values.Count; j++) {
                    LWriter.WriteStartElement("VALUE");
                    LWriter.WriteAttributeString("Name", LCurSection.Values[j].Name);
                    // The Value attribute below is still written, as empty, for a null. IsNull is
                    // the only thing that marks it as null.
                    if (LCurSection.Values[j].Value == null) {
                        LWriter.WriteAttributeString("IsNull", "1");
                    }
                    LWriter.WriteAttributeString("Value", LCurSection.Values[j].Value);
                    LWriter.WriteEndElement();
                }
                LWriter.WriteEndElement();
            }

            // This closes SECTIONS, then XML_SETTINGS. Load matches elements only by name, so the
            // SECTIONS wrapper itself is ignored.
            LWriter.WriteEndElement();
            LWriter.WriteEndElement();


            LWriter.Flush();
            LWriter.Close();
        }

        #region Внутрение методы

        /// <summary>
        /// The first value with an equal name is updated in place, keeping its position. Otherwise
        /// the value is appended. Names compare case-sensitively.
        /// </summary>
        private void AddOrReplaceValueInSection(Section aSection, string aName, string aValue) {
            foreach (BaseValue LValue in aSection.Values) {
                if (LValue.Name == aName) {
                    LValue.Value = aValue;
                    return;
                }
            }

            BaseValue LNewValue = new BaseValue();
            LNewValue.Name = aName;
            LNewValue.Value = aValue;
            aSection.Values.Add(LNewValue);
        }

        private void AddOrReplaceValue(string aSectionName, string aName, string aValue) {
            Section LSection = FindOrAddSection(aSectionName);
            AddOrReplaceValueInSection(LSection, aName, aValue);
        }

        private Section FindOrAddSection(string aSectionName) {
            foreach (Section LTmp in FSections) {
                if (LTmp.Name == aSectionName) {
                    return LTmp;
                }
            }

            Section LSection = new Section(aSectionName);
            FSections.Add(LSection);
            return LSection;
        }

        /// <summary>
        /// Unlike FindOrAddSection, lookup never creates a section. It returns null both when
        /// nothing is found and when null was stored. The getters treat both cases as "use the
        /// default".
        /// </summary>
        private string FindValue(string aSectionName, string aName) {
            Section LSection = null;

            foreach (Section LTmp in FSections) {
                if (LTmp.Name == aSectionName) {
                    LSection = LTmp;
                    break;
                }
            }

            if (LSection == null) {
                return null;
            }
            
            foreach (BaseValue LValue in LSection.Values) {
                if (LValue.Name == aName) {
                    return LValue.Value;
                }
            }

            return null;
        }
        #endregion

        #region Set Values

        /// <summary>
        /// Set Integer value to the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aValue">Value</param>
        public void SetInteger(string aSectionName, string aName, Int32 aValue) {
            // Formatted with the current culture, and GetInteger parses with the current culture
            // too.
            AddOrReplaceValue(aSectionName, aName, aValue.ToString());
        }

        /// <summary>
        /// Set String value to the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aValue">Value</param>
        public void SetString(string aSectionName, string aName, string aValue) {
            AddOrReplaceValue(aSectionName, aName, aValue);
       }

        /// <summary>
        /// Set DateTime value to the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aValue">Value</param>
        public void SetDateTime(string aSectionName, string aName, DateTime aValue) {
            // Format "u" writes the clock time with a trailing Z and no conversion to UTC.
            // Fractions of a second are dropped.
            AddOrReplaceValue(aSectionName, aName, aValue.ToString("u"));
        }

        /// <summary>
        /// Set Boolean value to the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aValue">Value</param>
        public void SetBool(string aSectionName, string aName, Boolean aValue) {
            AddOrReplaceValue(aSectionName, aName, (aValue ? "1" : "0"));
        }

        #endregion

        #region Get Values

        /// <summary>
        /// Get Integer value from the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aDefault">Default value</param>
        /// <returns>Integer value. If value not found in the specific section then return Default value</returns>
        public Int32 GetInteger(string aSectionName, string aName, Int32 aDefault) {
            string LValue = FindValue(aSectionName, aName);
            if (LValue == null) {
                return aDefault;
            }

            try {
                // Text that is not a number, or is out of range for Int32 (for example
                // "3000000000"), yields aDefault instead of throwing.
                return Int32.Parse(LValue);
            }
            catch {
                return aDefault;
            }
        }

        /// <summary>
        /// Get String value from the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aDefault">Default value</param>
        /// <returns>String value. If value not found in the specific section then return Default value</returns>
        public string GetString(string aSectionName, string aName, string aDefault) {
            string LValue = FindValue(aSectionName, aName);
            if (LValue == null) {
                return aDefault;
            }
            else {
                return LValue;
            }
        }

        /// <summary>
        /// Get DateTime value from the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aDefault">Default value</param>
        /// <returns>DateTime value. If value not found in the specific section then return Default value</returns>
        public DateTime GetDateTime(string aSectionName, string aName, DateTime aDefault) {
            string LValue = FindValue(aSectionName, aName);
            if (LValue == null) {
                return aDefault;
            }
            else {
                try {
                    // Only text in the "u" format parses. Anything else yields aDefault.
                    return DateTime.ParseExact(LValue, "u", null);
                }
                catch {
                    return aDefault;
                }
            }
        }

        /// <summary>
        /// Get Boolean value from the specific Section.
        /// </summary>
        /// <param name="aSectionName">Section</param>
        /// <param name="aName">Value name</param>
        /// <param name="aDefault">Default value</param>
        /// <returns>Boolean value. If value not found in the specific section then return Default value</returns>
        public Boolean GetBool(string aSectionName, string aName, Boolean aDefault) {
            string LValue = FindValue(aSectionName, aName);
            if (LValue == null) {
                return aDefault;
            }
            else {
                // Only "1" is true. Any other stored text, "true" included, gives false rather
                // than aDefault.
                return (LValue == "1");
            }
        }

        #endregion

        #region SectionExists and Exists
        public Boolean SectionExists(string aSectionName) {
            foreach (Section LSection in FSections) {
                if (LSection.Name == aSectionName) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check value...
        /// </summary>
        public Boolean Exists(string aSectionName, string aName) {
            if (!SectionExists(aSectionName)) {
                return false;
            }

            // The section is known to exist here, so this call only finds it and never adds one.
            Section LSection = FindOrAddSection(aSectionName);
            foreach (BaseValue LValue in LSection.Values) {
                if (LValue.Name == aName) {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
