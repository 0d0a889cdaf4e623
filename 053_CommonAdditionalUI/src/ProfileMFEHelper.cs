using System;
using System.IO;
using System.Xml.Serialization;
using UIFrameworkServices;

namespace CommonAdditionalUI
{
    /// <summary>
    /// Lazy, not thread-safe singleton over the profile XML file. Construction reads the file once;
    /// later changes on disk are not reloaded.
    /// </summary>
    internal sealed class ProfileMFEHelper
    {
        private static ProfileMFEHelper mInstance = null;
        private string mProfileFilePath = "";
        /// <summary>
        /// Only the exact values 60 and 365 are recognized as dismiss durations. Any other saved
        /// TimeSpan means the prompt never reappears through the dismiss path.
        /// </summary>
        public static readonly int dismissDuration60Days = 60;
        public static readonly int dismissDuration365Days = 365;
        public static readonly int lastModified365Days = 365;

        public static ProfileMFEHelper Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ProfileMFEHelper();
                }
                return mInstance;
            }
        }
        public UserProfileMFE Profile { get; private set; } = new UserProfileMFE();

        private ProfileMFEHelper()
        {
            mProfileFilePath = GetProfileFilePath();
            LoadProfile();
            // Overwritten after loading, so the saved file always records the running release, not
            // the one it was written by.
            Profile.RevitVersion = AutoNameService.getProductReleaseSubNumber();
        }

        public void SaveProfile()
        {
            try
            {
                string dir = Path.GetDirectoryName(mProfileFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates, so a failed Serialize can leave a partial file that
                // LoadProfile later rejects.
                using (Stream writeFileStream = new FileStream(mProfileFilePath, FileMode.Create, FileAccess.Write))
                {
                    var ser = new XmlSerializer(Profile.GetType());
                    ser.Serialize(writeFileStream, Profile);
                }
            }
            catch (Exception ex)
            {
                App.UIControlApp?.ControlledApplication?.WriteJournalComment("Save user profile failed! Exception: " + ex.Message, false);
            }
        }

        /// <summary>
        /// A missing or unreadable file leaves the default profile: all dates MinValue and a
        /// 365-day dismiss.
        /// </summary>
        private void LoadProfile()
        {
            if (!File.Exists(mProfileFilePath))
                return;

            try
            {
                using (Stream readFileStream = new FileStream(mProfileFilePath, FileMode.Open, FileAccess.Read))
                {
                    var ser = new XmlSerializer(Profile.GetType());
                    // If the cast fails, Profile becomes null and later member access throws.
                    Profile = ser.Deserialize(readFileStream) as UserProfileMFE;
                }
            }
            catch (Exception ex)
            {
                App.UIControlApp?.ControlledApplication?.WriteJournalComment("Load user profile failed! Exception: " + ex.Message, false);
            }
        }

        /// <summary>
        /// The path depends only on the product root name, so every Revit release sharing that root
        /// shares one file.
        /// </summary>
        public static string GetProfileFilePath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Path.Combine(AutoNameService.getAutodesk(), AutoNameService.getProductRootName()));
            path = Path.Combine(path, Path.Combine("ProfileMFE", "ProfileMFE.xml"));
            return path;
        }
        /// <summary>
        /// Converts a language string to a corresponding MFE language representation.
        /// </summary>
        /// <remarks>The method recognizes common language codes, including both generic and regional
        /// variants. If the input is invalid or unrecognized, it defaults to returning "en" for English.</remarks>
        /// <param name="language">The language string to be converted. This can be a two-letter code (e.g., "en") or a locale-specific code
        /// (e.g., "zh-hans" or "pt-br").</param>
        /// <returns>A string representing the MFE language. Returns a specific MFE language code if the input matches a
        /// supported language; otherwise, returns "en" as the default.</returns>
        public static string ConvertLanguageToMFE(string language)
        {
            switch (language)
            {
                case "de":
                    return "de";
                case "es":
                    return "es";
                case "fr":
                    return "fr";
                case "it":
                    return "it";
                case "zh-hans":
                    return "zh_CN";
                case "zh-hant":
                    return "zh_TW";
                case "ja":
                    return "ja";
                case "ko":
                    return "ko";
                case "ru":
                    return "ru";
                case "cs":
                    return "cs";
                case "pl":
                    return "pl";
                case "pt-br":
                    return "pt_BR";
                case "en-gb":
                case "en-us":
                default:
                    return "en";
            }
        }
    }
}
