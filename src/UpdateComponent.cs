/*
 * Describes one update entry as XML attributes for XmlSerializer. Enum and Version values live in
 * the attribute-bound string properties, and the XmlIgnore'd typed properties parse or format them
 * on each access, so both views share one value. The serializer calls each ShouldSerialize method
 * to leave out an attribute that is unset or does not belong to the current Action, so Action
 * decides which attributes appear in the file. IsValid then checks, per Action, that the
 * attributes this action needs are filled.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace ALDARIO.OnlineUpdateInfoFile
{
    public class UpdateComponent
    {
        /// <summary>
        /// The lowest and highest possible versions act as "no bound" markers: a bound still equal
        /// to one of them is left out of the XML.
        /// </summary>
        public static readonly Version MINVERSION_DEFAULTVALUE = new Version(0, 0, 0, 0);
        public static readonly Version MAXVERSION_DEFAULTVALUE = new Version(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue, Int32.MaxValue);

        /// <summary>
        /// Int32.MinValue marks the device type as unset. It keeps the attribute out of the XML and
        /// fails IsValid's positive check for the DEVDESC actions.
        /// </summary>
        public static readonly Int32 VERSIONCOMPARISONDEVICETYPE_DEFAULTVALUE = Int32.MinValue;
        public static readonly string CATEGORY_DEFAULTVALUE = string.Empty;
        
        private Version _minVersion = MINVERSION_DEFAULTVALUE;
        private Version _maxVersion = MAXVERSION_DEFAULTVALUE;

        /// <summary>
        /// Assigning through the typed setters fills the string attributes with "BASE", "COPY" and
        /// "RESTART_APP". XmlSerializer runs this constructor before reading, so any attribute
        /// missing from a file keeps these values.
        /// </summary>
        public UpdateComponent()
        {
            Category = CATEGORY_DEFAULTVALUE;
            VersionComparisonDeviceType = VERSIONCOMPARISONDEVICETYPE_DEFAULTVALUE;
            ProfileVersion = ProfileVersion.BASE;
            Action = UpdateAction.COPY;
            AfterUpdateAction = AfterUpdateAction.RESTART_APP;
        }

        [XmlAttribute("Category")]
        public string Category { get; set; }

        public bool ShouldSerializeCategory()
        {
            return Category != CATEGORY_DEFAULTVALUE; 
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("ProfileVersion")]
        public string ProfileVersion_String { get; set; }
        

        [XmlIgnore]
        public ProfileVersion ProfileVersion
        {
            get
            {
                // A missing or unknown name falls back to BASE. Flags parsing also accepts "BASE,
                // FULL" or "3", both giving BASE_FULL. The setter writes that combination back as
                // "BASE_FULL" because a named member matches it.
                return Enum.TryParse(ProfileVersion_String, out ProfileVersion ret) ? ret : ProfileVersion.BASE;
            }
            set
            { 
               ProfileVersion_String = value.ToString();
            }
        }

        [XmlAttribute("Location")]
        public string Location { get; set; }

        [XmlAttribute("Action")] 
        public string Action_String { get; set; }

        [XmlIgnore]
        public UpdateAction Action
        {
            get
            {
                // TryParse leaves ret at 0 when the string is null or unknown, so such an entry
                // reads as COPY. A numeric string such as "42" parses to an unnamed value, which
                // IsValid rejects in its default branch.
                Enum.TryParse(Action_String, out UpdateAction ret);
                return ret;
            }
            set
            {
                Action_String = value.ToString();
            }
        }

        [XmlAttribute("AfterUpdateAction")]
        public string AfterUpdateAction_String { get; set; }

        [XmlIgnore]
        public AfterUpdateAction AfterUpdateAction
        {
            get
            {
                // A null or unknown string yields 0, which matches no named flag; NONE is 0x02,
                // not 0.
                Enum.TryParse(AfterUpdateAction_String, out AfterUpdateAction ret);
                return ret;
            }
            set
            {
                AfterUpdateAction_String = value.ToString();
            }
        }

        //Copy / Execute / Unzip_And_Copy / Unzip_And_Execute
        [XmlAttribute("ComponentDate")]
        public string DateString { get; set; }

        /// <summary>
        /// Dates belong to the copy and execute kinds. These kinds compare against
        /// DateComparisonFile instead of a version range.
        /// </summary>
        public bool ShouldSerializeDateString()
        {
            return Action == UpdateAction.EXECUTE || Action == UpdateAction.UNZIP_AND_EXECUTE 
                                                  || Action == UpdateAction.COPY || Action == UpdateAction.UNZIP_AND_COPY;
        }

        [XmlIgnore]
        public DateTime ComponentDate { get { return DateTime.Parse(DateString, DateTimeFormatInfo.InvariantInfo); } }



        //Copy / Execute / Unzip_And_Copy / Unzip_And_Execute
        [XmlAttribute("DateComparisonFile")]
        public string DateComparisonFile { get; set; }

        public bool ShouldSerializeDateComparisonFile()
        {
            return Action == UpdateAction.EXECUTE || Action == UpdateAction.UNZIP_AND_EXECUTE
                                                  || Action == UpdateAction.COPY || Action == UpdateAction.UNZIP_AND_COPY;
        }


        //Copy
        [XmlAttribute("CopyPath")]
        public string CopyPath { get; set; }

        public bool ShouldSerializeCopyPath()
        {
            return Action == UpdateAction.COPY || Action == UpdateAction.UNZIP_AND_COPY;
        }

        //Install_Lib / Install_DevDesc / Unzip_And_Intall_Lib / Unzip_And_Install_DevDesc
        [XmlAttribute("ComponentVersion")]
        public string ComponentVersion { get; set; }

        /// <summary>
        /// This is the exact complement of the date condition: the attribute is written only for
        /// the four install kinds.
        /// </summary>
        public bool ShouldSerializeComponentVersion()
        {
            return Action != UpdateAction.EXECUTE && Action != UpdateAction.UNZIP_AND_EXECUTE
                                                  && Action != UpdateAction.COPY && Action != UpdateAction.UNZIP_AND_COPY;
        }

        //Install_Lib / Install_DevDesc / Unzip_And_Intall_Lib / Unzip_And_Install_DevDesc  
        [XmlAttribute("MinVersion")]
        public string MinVersionString
        {
            // Writes as many fields as the version has, so "1.2" is written back as "1.2".
            get => _minVersion.ToString();
            // new Version throws on null, on fewer than two parts or on non-numeric parts, so a
            // malformed MinVersion attribute makes deserialization fail.
            set => _minVersion = new Version(value);
        }

        public bool ShouldSerializeMinVersionString()
        {
            return MinVersion != MINVERSION_DEFAULTVALUE;
        }

        [XmlIgnore]
        public Version MinVersion
        {
            get => _minVersion;
            set => _minVersion = value;
        }

        //Install_Lib / Install_DevDesc / Unzip_And_Intall_Lib / Unzip_And_Install_DevDesc  
        [XmlAttribute("MaxVersion")]
        public string MaxVersionString
        {
            // Same as MinVersionString. An unset MaxVersion gives
            // "2147483647.2147483647.2147483647.2147483647".
            get => _maxVersion.ToString();
            // Same parsing rules and failures as MinVersionString.
            set => _maxVersion = new Version(value);
        }

        public bool ShouldSerializeMaxVersionString()
        {
            return MaxVersion != MAXVERSION_DEFAULTVALUE;
        }

        [XmlIgnore]
        public Version MaxVersion
        {
            get => _maxVersion;
            set => _maxVersion = value;
        }


        //Install_Lib / Unzip_And_Intall_Lib        
        [XmlAttribute("VersionComparisonLib")]
        public string VersionComparisonLib { get; set; }

        public bool ShouldSerializeVersionComparisonLib()
        {
            return Action == UpdateAction.INSTALL_LIB || Action == UpdateAction.UNZIP_AND_INSTALL_LIB;
        }


        //Install_DevDesc / Unzip_And_Install_DevDesc
        [XmlAttribute("VersionComparisonDeviceType")]
        public Int32 VersionComparisonDeviceType { get; set; }

        /// <summary>
        /// Unlike its neighbours, this depends on the value and not on Action. A device type set on
        /// a COPY or LIB entry is therefore still written.
        /// </summary>
        public bool ShouldSerializeVersionComparisonDeviceType()
        {
            return VersionComparisonDeviceType != VERSIONCOMPARISONDEVICETYPE_DEFAULTVALUE;
        }

        //Install_DevDesc / Unzip_And_Install_DevDesc        
        [XmlAttribute("VersionComparisonDeviceID")]
        public string VersionComparisonDeviceID { get; set; }

        public bool ShouldSerializeVersionComparisonDeviceID()
        {
            return Action == UpdateAction.INSTALL_DEVDESC || Action == UpdateAction.UNZIP_AND_INSTALL_DEVDESC;
        }

        //Eecute / Install_Lib(Ggf. bei Unzip_And_Install_DevDesc)
        // e.g "KMLReader*.msi" to execute specific .msi in an Unziped zip if istalling a library
        [XmlAttribute("ExecOrInstallFilePattern")]
        public string ExecOrInstallFilePattern { get; set; }

        public bool ShouldSerializeExecOrInstallFilePattern()
        {
            // Written for every kind except the two copy kinds. That includes EXECUTE, INSTALL_LIB
            // and INSTALL_DEVDESC, for which IsValid does not require it.
            return Action != UpdateAction.COPY && Action != UpdateAction.UNZIP_AND_COPY;
        }

        /// <summary>
        /// Returns false at the first missing requirement: Name and Location always, then the
        /// fields the current Action needs. For example, an INSTALL_DEVDESC entry with
        /// ComponentVersion "1.0", a device ID and the default device type Int32.MinValue fails the
        /// positive-type check.
        /// </summary>
        public bool IsValid()
        {

            if (String.IsNullOrEmpty(Location) || String.IsNullOrEmpty(Name))
            { return false; }

            switch (Action)
            {
                case UpdateAction.COPY:
                    // Only the presence of the strings is checked here. DateString is not parsed,
                    // so "abc" passes and ComponentDate later throws.
                    if (String.IsNullOrEmpty(DateComparisonFile) || String.IsNullOrEmpty(DateString) || String.IsNullOrEmpty(CopyPath))
                    { return false; }
                    break;

                case UpdateAction.EXECUTE:
                    if (String.IsNullOrEmpty(DateComparisonFile) || String.IsNullOrEmpty(DateString))
                    { return false; }
                    break;

                case UpdateAction.INSTALL_DEVDESC:
                    // Device type must be above zero, so both 0 and the unset marker
                    // Int32.MinValue are rejected.
                    if (String.IsNullOrEmpty(ComponentVersion) || String.IsNullOrEmpty(VersionComparisonDeviceID) || VersionComparisonDeviceType <= 0)
                    { return false; }
                    break;

                case UpdateAction.INSTALL_LIB:
                    if (String.IsNullOrEmpty(ComponentVersion) || String.IsNullOrEmpty(VersionComparisonLib))
                    { return false; }
                    break;

                // Checks exactly what COPY checks; no file pattern is required for this kind.
                case UpdateAction.UNZIP_AND_COPY:
                    if (String.IsNullOrEmpty(DateComparisonFile) || String.IsNullOrEmpty(DateString) || String.IsNullOrEmpty(CopyPath))
                    { return false; }
                    break;

                case UpdateAction.UNZIP_AND_EXECUTE:
                    // The other unzip kinds add ExecOrInstallFilePattern on top of the checks of
                    // their plain counterpart.
                    if (String.IsNullOrEmpty(ExecOrInstallFilePattern) || String.IsNullOrEmpty(DateComparisonFile) || String.IsNullOrEmpty(DateString))
                    { return false; }
                    break;

                case UpdateAction.UNZIP_AND_INSTALL_LIB:
                    if (string.IsNullOrEmpty(ExecOrInstallFilePattern) ||String.IsNullOrEmpty(ComponentVersion) || String.IsNullOrEmpty(VersionComparisonLib))
                    { return false; }
                    break;

                case UpdateAction.UNZIP_AND_INSTALL_DEVDESC:
                    if (string.IsNullOrEmpty(ExecOrInstallFilePattern) || String.IsNullOrEmpty(ComponentVersion) || String.IsNullOrEmpty(VersionComparisonDeviceID) || VersionComparisonDeviceType <= 0)
                    { return false; }
                    break;

                // Reached only for unnamed numeric actions, such as one parsed from "42".
                default:
                    return false;
            }

            return true;
        }
    //<UpdateInfo>
    //    < Component Category="" Name="" ProfileVersion= Location="" Action="" ComponentDate="" DateComparisonFile="" AfterUpdateAction="" CopyPath="" ComponentVersion=""/> 
    //</UpdateInfo>
    }
}
