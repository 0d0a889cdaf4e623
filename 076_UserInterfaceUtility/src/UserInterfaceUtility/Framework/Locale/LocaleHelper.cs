/*
 * Language and category lookups for Revit's UI: two tables map a language to short codes, each
 * falling back to an English code when the input is not listed, and GetCategories builds a map
 * from built-in category ids to their display labels, leaving out categories that are invalid or
 * have no label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace UserInterfaceUtility.Framework.Locale
{
    public class LocaleHelper
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so "german" falls through to the default.
        /// </summary>
        public static string convertLanguage(string language)
        {
            switch (language)
            {
                case "German":
                    return "de";
                case "Spanish":
                    return "es";
                case "French":
                    return "fr";
                case "Italian":
                    return "it";
                case "Chinese_Simplified":
                    return "zh-hans";
                case "Chinese_Traditional":
                    return "zh-hant";
                case "Japanese":
                    return "ja";
                case "Korean":
                    return "ko";
                case "Russian":
                    return "ru";
                case "Czech":
                    return "cs";
                case "Polish":
                    return "pl";
                case "Brazilian_Portuguese":
                    return "pt-br";
                case "English_GB":
                    return "en-gb";
            }
            //default: "English" and LanguageType.Unknown
            return "en";
        }

        /// <summary>
        /// Lookup table for convertLanguageTypeToXXX; any language type not listed here, Unknown
        /// included, takes that method's fallback.
        /// </summary>
        private static Dictionary<LanguageType, string> m_langType2XXX = new Dictionary<LanguageType, string>
        {
            {LanguageType.Chinese_Simplified, "CHS"},
            {LanguageType.Chinese_Traditional, "CHT"},
            {LanguageType.Czech, "CSY"},
            {LanguageType.German, "DEU"},
            {LanguageType.English_USA, "ENU"},
            {LanguageType.Spanish, "ESP"},
            {LanguageType.French, "FRA"},
            {LanguageType.Hungarian, "HUN"},
            {LanguageType.Italian, "ITA"},
            {LanguageType.Japanese, "JPN"},
            {LanguageType.Korean, "KOR"},
            {LanguageType.Polish, "PLK"},
            {LanguageType.Brazilian_Portuguese, "PTB"},
            {LanguageType.Russian, "RUS"},
            {LanguageType.Dutch, "NLD" },
            {LanguageType.English_GB, "ENG"}
        };
        public static string convertLanguageTypeToXXX(LanguageType languageType)
        {
            string returnValue;
            // TryGetValue keeps unlisted types from throwing; they get "ENU".
            if (!m_langType2XXX.TryGetValue(languageType, out returnValue))
                returnValue = "ENU";
            return returnValue;
        }

        /// <summary>
        /// Keys are each category's integer value written as a decimal string, and values are its
        /// label.
        /// </summary>
        public static Dictionary<string, string> GetCategories()
        {
            return Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Select(cat =>
            {
                // Each enum value maps to a nullable pair, so invalid categories and labels whose
                // lookup throws become empty and are dropped by the Where that follows instead of
                // aborting the whole query.
                if (!Category.IsBuiltInCategoryValid(cat))
                {
                    return new KeyValuePair<BuiltInCategory, string>?(); 
                }
                string label;
                try
                {
                    label = LabelUtils.GetLabelFor(cat);
                    return new KeyValuePair<BuiltInCategory, string>?( new KeyValuePair<BuiltInCategory, string>(cat, label)); 
                }
                catch 
                {
                    return new KeyValuePair<BuiltInCategory, string>?();
                }
            }).Where(e => e.HasValue).Select(e => e.Value).ToDictionary(e => ((int) e.Key).ToString(), e => e.Value);
        }
    }
}
