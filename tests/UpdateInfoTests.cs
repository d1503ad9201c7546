/*
 * xUnit tests for UpdateInfo and UpdateComponent. They write components through one shared
 * XmlSerializer and inspect the XML attributes, read hand-written manifests back, and check
 * IsValid for every action. Write, Read and AttributeNames wrap the serializer. Full builds a
 * component with every optional field set, so each test changes only the action or one field at a
 * time. Clear empties a single field by property name, so the Theories can prove which fields each
 * action needs.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xunit;

namespace ALDARIO.OnlineUpdateInfoFile.Tests
{
    public class UpdateInfoTests
    {
        /// <summary>
        /// Write and Read both use this one serializer, so both directions use the same mapping of
        /// UpdateInfo.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(UpdateInfo));

        /// <summary>
        /// Serializes to a string and parses it into an XDocument, so tests query the written XML
        /// by element and attribute name.
        /// </summary>
        private static XDocument Write(params UpdateComponent[] components)
        {
            UpdateInfo info = new UpdateInfo();
            // Components is used without being assigned, so a new UpdateInfo is expected to
            // already hold a list.
            info.Components.AddRange(components);
            StringWriter writer = new StringWriter();
            Serializer.Serialize(writer, info);
            return XDocument.Parse(writer.ToString());
        }

        private static string[] AttributeNames(XElement component)
        {
            // Namespace declarations are dropped, leaving only data attributes in document order,
            // which WriteManifest compares exactly.
            return component.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => a.Name.LocalName).ToArray();
        }

        private static UpdateInfo Read(string xml)
        {
            return (UpdateInfo)Serializer.Deserialize(new StringReader(xml));
        }

        // Every optional field set, so the Action alone decides what is written and what IsValid needs.
        private static UpdateComponent Full(UpdateAction action)
        {
            // The device type is 7, above the 0-or-below that Clear treats as missing.
            return new UpdateComponent
            {
                Category = "Drivers", Name = "N", Location = "L", Action = action,
                DateString = "03/01/2025", DateComparisonFile = "F", CopyPath = "C",
                ComponentVersion = "1.0.0.0", MinVersion = new Version(1, 0, 0, 0), MaxVersion = new Version(2, 0, 0, 0),
                VersionComparisonLib = "Lib", VersionComparisonDeviceType = 7, VersionComparisonDeviceID = "D",
                ExecOrInstallFilePattern = "*.msi",
            };
        }

        [Fact]
        public void WriteManifest()
        {
            XDocument doc = Write(
                new UpdateComponent { Name = "Viewer", Location = "L", DateString = "03/01/2025", DateComparisonFile = "Viewer.exe", CopyPath = "bin" },
                new UpdateComponent { Name = "Lib", Location = "L", Action = UpdateAction.INSTALL_LIB, ComponentVersion = "2.0.0.0", VersionComparisonLib = "Lib.dll",
                                      MinVersion = new Version(1, 2), MaxVersion = new Version(2, 0, 1) });

            Assert.Equal("UpdateInfo", doc.Root.Name.LocalName);
            XElement[] components = doc.Root.Elements("Component").ToArray();
            Assert.Equal(2, components.Length);
            // The order is checked exactly. Category and the versions are unset here and absent,
            // but ProfileVersion and AfterUpdateAction are written although never set. DateString
            // comes out as ComponentDate.
            Assert.Equal(new[] { "Name", "ProfileVersion", "Location", "Action", "AfterUpdateAction", "ComponentDate", "DateComparisonFile", "CopyPath" },
                AttributeNames(components[0]));
            Assert.Equal("COPY", (string)components[0].Attribute("Action"));
            Assert.Equal(new[] { "Name", "ProfileVersion", "Location", "Action", "AfterUpdateAction", "ComponentVersion", "MinVersion", "MaxVersion", "VersionComparisonLib" },
                AttributeNames(components[1]));
            // The versions keep their given part counts: new Version(1, 2) is written as "1.2" and
            // new Version(2, 0, 1) as "2.0.1".
            Assert.Equal("1.2", (string)components[1].Attribute("MinVersion"));
            Assert.Equal("2.0.1", (string)components[1].Attribute("MaxVersion"));
        }

        /// <summary>
        /// Full sets every field, yet each action writes only its own group. For example, copy
        /// actions write CopyPath and no ExecOrInstallFilePattern, and the lib actions write
        /// VersionComparisonLib but no VersionComparisonDeviceID.
        /// </summary>
        [Theory]
        [InlineData(UpdateAction.COPY, "ComponentDate DateComparisonFile CopyPath")]
        [InlineData(UpdateAction.UNZIP_AND_COPY, "ComponentDate DateComparisonFile CopyPath")]
        [InlineData(UpdateAction.EXECUTE, "ComponentDate DateComparisonFile ExecOrInstallFilePattern")]
        [InlineData(UpdateAction.UNZIP_AND_EXECUTE, "ComponentDate DateComparisonFile ExecOrInstallFilePattern")]
        [InlineData(UpdateAction.INSTALL_LIB, "ComponentVersion VersionComparisonLib ExecOrInstallFilePattern")]
        [InlineData(UpdateAction.UNZIP_AND_INSTALL_LIB, "ComponentVersion VersionComparisonLib ExecOrInstallFilePattern")]
        [InlineData(UpdateAction.INSTALL_DEVDESC, "ComponentVersion VersionComparisonDeviceID ExecOrInstallFilePattern")]
        [InlineData(UpdateAction.UNZIP_AND_INSTALL_DEVDESC, "ComponentVersion VersionComparisonDeviceID ExecOrInstallFilePattern")]
        public void EachActionWritesOnlyItsAttributes(UpdateAction action, string own)
        {
            // Category, the narrowed versions and a set device type are written whatever the action.
            string[] always = { "Category", "Name", "ProfileVersion", "Location", "Action", "AfterUpdateAction", "MinVersion", "MaxVersion", "VersionComparisonDeviceType" };

            string[] written = AttributeNames(Write(Full(action)).Root.Element("Component"));

            // Both sides are sorted, so order is ignored, but any missing or extra attribute
            // fails.
            Assert.Equal(always.Concat(own.Split(' ')).OrderBy(n => n), written.OrderBy(n => n));
        }

        [Fact]
        public void ReadManifest()
        {
            UpdateInfo info = Read(
                "<UpdateInfo>" +
                "<Component Name='Viewer' ProfileVersion='BASE_FULL' Location='L' Action='UNZIP_AND_COPY' ComponentDate='12/31/2025'" +
                " DateComparisonFile='Viewer.exe' CopyPath='bin' AfterUpdateAction='RESTART_APP, RELOAD_PARAMETERDESCRIPTION' />" +
                "<Component Name='Sensor' ProfileVersion='FULL' Location='L' Action='INSTALL_DEVDESC' ComponentVersion='1.4.0.0'" +
                " MinVersion='1.0.0.0' MaxVersion='1.9.0.0' VersionComparisonDeviceType='7' VersionComparisonDeviceID='S7' AfterUpdateAction='NONE' />" +
                "</UpdateInfo>");

            Assert.Equal(2, info.Components.Count);
            UpdateComponent viewer = info.Components[0];
            Assert.Equal(UpdateAction.UNZIP_AND_COPY, viewer.Action);
            Assert.Equal(ProfileVersion.BASE_FULL, viewer.ProfileVersion);
            Assert.Equal(AfterUpdateAction.RESTART_APP | AfterUpdateAction.RELOAD_PARAMETERDESCRIPTION, viewer.AfterUpdateAction);
            Assert.Equal(new DateTime(2025, 12, 31), viewer.ComponentDate);
            // Viewer has no MaxVersion attribute, so it keeps the class default.
            Assert.Equal(UpdateComponent.MAXVERSION_DEFAULTVALUE, viewer.MaxVersion);

            UpdateComponent sensor = info.Components[1];
            Assert.Equal(UpdateAction.INSTALL_DEVDESC, sensor.Action);
            Assert.Equal(ProfileVersion.FULL, sensor.ProfileVersion);
            Assert.Equal(AfterUpdateAction.NONE, sensor.AfterUpdateAction);
            Assert.Equal(new Version(1, 0, 0, 0), sensor.MinVersion);
            Assert.Equal(new Version(1, 9, 0, 0), sensor.MaxVersion);
        }

        [Fact]
        public void ReadFallsBackOnMissingOrUnknownValues()
        {
            // A omits Action and ProfileVersion. B gives a lower-case action and unknown profile
            // and after-update names.
            UpdateInfo info = Read(
                "<UpdateInfo>" +
                "<Component Name='A' Location='L' />" +
                "<Component Name='B' Location='L' Action='install_lib' ProfileVersion='PRO' AfterUpdateAction='REBOOT' />" +
                "</UpdateInfo>");

            Assert.Equal(UpdateAction.COPY, info.Components[0].Action);
            Assert.Equal(ProfileVersion.BASE, info.Components[0].ProfileVersion);
            // 'install_lib' does not match INSTALL_LIB, so matching is case-sensitive and falls
            // back to COPY.
            Assert.Equal(UpdateAction.COPY, info.Components[1].Action);
            Assert.Equal(ProfileVersion.BASE, info.Components[1].ProfileVersion);
            // The unknown 'REBOOT' leaves no flag set, which is compared as 0 rather than as a
            // named value.
            Assert.Equal((AfterUpdateAction)0, info.Components[1].AfterUpdateAction);

            // An empty root still yields an empty Components list, not null.
            Assert.Empty(Read("<UpdateInfo/>").Components);
        }

        [Fact]
        public void CheckComponent()
        {
            // A copy component is valid with only Name, Location, the date fields and CopyPath.
            UpdateComponent copy = new UpdateComponent { Name = "N", Location = "L", DateString = "03/01/2025", DateComparisonFile = "F", CopyPath = "C" };
            Assert.True(copy.IsValid());

            copy.CopyPath = null;
            Assert.False(copy.IsValid());
            // Without Name, or without Location (next line), the component is invalid even when
            // every copy field is set.
            Assert.False(new UpdateComponent { Location = "L", DateString = "03/01/2025", DateComparisonFile = "F", CopyPath = "C" }.IsValid());
            Assert.False(new UpdateComponent { Name = "N", DateString = "03/01/2025", DateComparisonFile = "F", CopyPath = "C" }.IsValid());

            // A number with no named action reaches no case.
            UpdateComponent unknown = Full(UpdateAction.COPY);
            // Full sets every field, so only the unmatched action can make this component invalid.
            unknown.Action_String = "99";
            Assert.False(unknown.IsValid());
        }

        /// <summary>
        /// The pattern is needed only by the UNZIP_ variants of EXECUTE and both install actions.
        /// The plain copy actions need CopyPath instead. The device actions also need the device
        /// type.
        /// </summary>
        [Theory]
        [InlineData(UpdateAction.COPY, "DateComparisonFile DateString CopyPath")]
        [InlineData(UpdateAction.UNZIP_AND_COPY, "DateComparisonFile DateString CopyPath")]
        [InlineData(UpdateAction.EXECUTE, "DateComparisonFile DateString")]
        [InlineData(UpdateAction.UNZIP_AND_EXECUTE, "ExecOrInstallFilePattern DateComparisonFile DateString")]
        [InlineData(UpdateAction.INSTALL_LIB, "ComponentVersion VersionComparisonLib")]
        [InlineData(UpdateAction.UNZIP_AND_INSTALL_LIB, "ExecOrInstallFilePattern ComponentVersion VersionComparisonLib")]
        [InlineData(UpdateAction.INSTALL_DEVDESC, "ComponentVersion VersionComparisonDeviceID VersionComparisonDeviceType")]
        [InlineData(UpdateAction.UNZIP_AND_INSTALL_DEVDESC, "ExecOrInstallFilePattern ComponentVersion VersionComparisonDeviceID VersionComparisonDeviceType")]
        public void EachActionNeedsExactlyItsFields(UpdateAction action, string needed)
        {
            // These are all the optional fields that IsValid may depend on. Name and Location are
            // left set throughout.
            string[] fields = { "DateComparisonFile", "DateString", "CopyPath", "ComponentVersion", "VersionComparisonLib",
                                "VersionComparisonDeviceID", "VersionComparisonDeviceType", "ExecOrInstallFilePattern" };
            string[] required = needed.Split(' ');

            UpdateComponent component = Full(action);
            // Clearing every field not listed must still leave the component valid, which shows
            // that nothing beyond the list is needed.
            foreach (string field in fields.Except(required))
            {
                Clear(component, field);
            }
            Assert.True(component.IsValid());

            // Clearing each listed field alone must make the component invalid, which shows that
            // every listed field is needed. The field name is passed as the failure message.
            foreach (string field in required)
            {
                UpdateComponent missing = Full(action);
                Clear(missing, field);
                Assert.False(missing.IsValid(), field);
            }
        }

        // The device type counts as missing at 0 or below; the other fields when null or empty.
        private static void Clear(UpdateComponent component, string field)
        {
            // GetProperty takes the exact public property name; an unknown name returns null and
            // makes SetValue throw. The device type gets a boxed 0, and every other field gets
            // null.
            typeof(UpdateComponent).GetProperty(field).SetValue(component, field == "VersionComparisonDeviceType" ? (object)0 : null);
        }
    }
}
