using System;
using System.Xml;
using System.Xml.Serialization;

namespace CommonAdditionalUI
{
    /// <summary>
    /// Serialized as the XML state file by ProfileMFEHelper. Property names are the element names,
    /// so renaming them orphans saved values.
    /// </summary>
    public class UserProfileMFE
    {
        public string RevitVersion { get; set; }

        [XmlArrayItem("Industry")]
        public UInt32[] Industries { get; set; }
        public string Role { get; set; }

        public DateTime IndustryLastModifiedDate { get; set; }
        public DateTime RoleLastModifiedDate { get; set; }
        public DateTime LastDismissedDate { get; set; }
        /// <summary>
        /// The default applies to new profiles and to files that lack the element, so the first
        /// dismissal switches it to 60 days.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DismissDuration { get; set; } = TimeSpan.FromDays(ProfileMFEHelper.dismissDuration365Days);

        /// <summary>The net48 form of the TimeSpan element: its serializer writes none, so the duration is kept as an xs:duration.</summary>
        [XmlElement(nameof(DismissDuration))]
        public string DismissDurationXml
        {
            get => XmlConvert.ToString(DismissDuration);
            set => DismissDuration = XmlConvert.ToTimeSpan(value);
        }
    }
}
