/*
 * Translates the Revit UI language into a language code string, using one of two lookup tables
 * selected by LanguageTag. The Java table covers every language listed plus Unknown; the lowercase
 * BCP 47 table covers a smaller set. getLanguageCode falls back to English_USA whenever the chosen
 * table lacks the language. For example, Dutch gives "nl" with the Java tag but "en" with
 * Custom_BCP47_lc, and Unknown gives "en-US" with Java.
 */
using System.Collections.Generic;
using System.Linq;

namespace SharedViews
{
    /// <summary>
    /// All members are static, so the tables are shared by every caller.
    /// </summary>
    public class ProductionHelper
    {
        public static string VersionNumber { get; set; }

        /// <summary>
        /// Mapping from LanguageType to Java language.
        /// </summary>
        private static Dictionary<Autodesk.Revit.ApplicationServices.LanguageType, string> javaLangMap = new Dictionary<Autodesk.Revit.ApplicationServices.LanguageType, string>()
        {
            { Autodesk.Revit.ApplicationServices.LanguageType.English_USA, "en-US" },
            { Autodesk.Revit.ApplicationServices.LanguageType.German, "de-DE" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Spanish, "es-ES" },
            { Autodesk.Revit.ApplicationServices.LanguageType.French, "fr-FR" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Italian, "it-IT" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Dutch, "nl" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Simplified, "zh-CN" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Traditional, "zh-TW" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Japanese, "ja-JP" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Korean, "ko-KR" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Russian, "ru-RU" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Czech, "cs-CZ" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Polish, "pl-PL" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Hungarian, "hu-HU" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese, "pt-BR" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Unknown, "en-US" }
        };

        /// <summary>
        /// Mapping from LanguageType to custom BCP 47, which is lower case.
        /// </summary>
        private static Dictionary<Autodesk.Revit.ApplicationServices.LanguageType, string> customBCP47LangMap = new Dictionary<Autodesk.Revit.ApplicationServices.LanguageType, string>()
        {
            { Autodesk.Revit.ApplicationServices.LanguageType.English_USA, "en" },
            { Autodesk.Revit.ApplicationServices.LanguageType.German, "de" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Spanish, "es" },
            { Autodesk.Revit.ApplicationServices.LanguageType.French, "fr" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Italian, "it" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Simplified, "zh-hans" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Japanese, "ja" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Korean, "ko" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Russian, "ru" },
            { Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese, "pt-br" }
        };

        /// <summary>
        /// Language tag, by which a set of supported languages is defined.
        /// </summary>
        public enum LanguageTag
        {
            /// <summary>
            /// Selects javaLangMap, which uses region-qualified codes such as "de-DE".
            /// </summary>
            Java = 0,
            /// <summary>
            /// Selects customBCP47LangMap, which uses lowercase codes, with a region or script part
            /// only for "zh-hans" and "pt-br".
            /// </summary>
            Custom_BCP47_lc = 1
        }

        /// <summary>
        /// Keys must cover every LanguageTag value that getLanguageCode can receive, since that
        /// lookup has no fallback.
        /// </summary>
        private static Dictionary<LanguageTag, Dictionary<Autodesk.Revit.ApplicationServices.LanguageType, string>> langTagMap = new Dictionary<LanguageTag, Dictionary<Autodesk.Revit.ApplicationServices.LanguageType, string>>()
        {
            { LanguageTag.Java, javaLangMap },
            { LanguageTag.Custom_BCP47_lc, customBCP47LangMap }
        };

        /// <summary>
        /// Defaults to the Java table. Utility.GetContactSupportUrl uses the lowercase table and
        /// compares the result with "en".
        /// </summary>
        public static string getLanguageCode(Autodesk.Revit.ApplicationServices.LanguageType languageType, LanguageTag languageTag = LanguageTag.Java)
        {
            // English_USA is present in both tables, so the fallback key always resolves. For
            // example, Czech with Custom_BCP47_lc is not in that table and becomes English_USA,
            // giving "en".
            var getLanguageType = langTagMap[languageTag].ContainsKey(languageType) ? languageType : Autodesk.Revit.ApplicationServices.LanguageType.English_USA;
            // A LanguageTag value outside the two defined ones is not a key of langTagMap, so the
            // dictionary indexer throws KeyNotFoundException.
            return langTagMap[languageTag][getLanguageType];
        }
    }
}
