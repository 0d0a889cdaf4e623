// Stand-in for the coordination-model change library: the configuration its cloud clients start with (the viewer
// gateway signs its requests with the signed-in user's token) and the languages its pages are written in, by the host's
// language.
using System.Collections.Generic;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.LightboxDB
{
    public class ConfigurationHelper
    {
        public static ConfigurationHelper Instance { get; } = new ConfigurationHelper();

        public static Dictionary<LanguageType, string> SupportedLanguages { get; } = new Dictionary<LanguageType, string>
        {
            { LanguageType.English_USA, "en" },
            { LanguageType.English_GB, "en-GB" },
            { LanguageType.German, "de" },
            { LanguageType.Spanish, "es" },
            { LanguageType.French, "fr" },
            { LanguageType.Italian, "it" },
            { LanguageType.Dutch, "nl" },
            { LanguageType.Chinese_Simplified, "zh-CN" },
            { LanguageType.Chinese_Traditional, "zh-TW" },
            { LanguageType.Japanese, "ja" },
            { LanguageType.Korean, "ko" },
            { LanguageType.Russian, "ru" },
            { LanguageType.Czech, "cs" },
            { LanguageType.Polish, "pl" },
            { LanguageType.Hungarian, "hu" },
            { LanguageType.Brazilian_Portuguese, "pt-BR" },
        };

        public void Initialize()
        {
            LightboxCore.Engine.ForgeGateway.TokenProvider = Authenticator.GetToken;
        }
    }
}
