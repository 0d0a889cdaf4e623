/*
 * Maps Revit's UI language to the language and country codes passed to the player, writing both
 * through the ref parameters. Each listed language sets its own pair, for example
 * Brazilian_Portuguese gives pt and BR, which the player launch joins as pt-BR.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
namespace DynamoPlayerForRevit
{
    public class RevitPlayerUtils
    {
        public static void ConvertRevitLanguageToISOcodes(UIControlledApplication uiControlledApp, ref string lang, ref string country)
        {
            switch (uiControlledApp.ControlledApplication.Language)
            {
                case LanguageType.German:
                    lang = "de";
                    country = "DE";
                    break;
                case LanguageType.Spanish:
                    lang = "es";
                    country = "ES";
                    break;
                case LanguageType.French:
                    lang = "fr";
                    country = "FR";
                    break;
                case LanguageType.Italian:
                    lang = "it";
                    country = "IT";
                    break;
                case LanguageType.Chinese_Simplified:
                    lang = "zh";
                    country = "CN";
                    break;
                // Both Chinese variants share the language code zh and differ only by country, CN
                // or TW.
                case LanguageType.Chinese_Traditional:
                    lang = "zh";
                    country = "TW";
                    break;
                case LanguageType.Japanese:
                    lang = "ja";
                    country = "JP";
                    break;
                case LanguageType.Korean:
                    lang = "ko";
                    country = "KR";
                    break;
                case LanguageType.Russian:
                    lang = "ru";
                    country = "RU";
                    break;
                case LanguageType.Czech:
                    lang = "cs";
                    country = "CZ";
                    break;
                case LanguageType.Polish:
                    lang = "pl";
                    country = "PL";
                    break;
                case LanguageType.Brazilian_Portuguese:
                    lang = "pt";
                    country = "BR";
                    break;
                // British English keeps en but reports GB, so it gives en-GB instead of the en-US
                // fallback.
                case LanguageType.English_GB:
                    lang = "en";
                    country = "GB";
                    break;
                // Any language not listed above falls back to en and US, so both outputs are
                // always assigned.
                default:
                    lang = "en";
                    country = "US";
                    break;
            }
        }
    }
}
