using System.Globalization;
using VelbeRex;

namespace AutoCAD.Utils
{
    public static class ResourcesUtils
    {
        /// <summary>
        /// The engine's language for AutoCAD's: the user interface culture AutoCAD runs with (its
        /// language pack). Languages the engine has no code for fall back to English.
        /// </summary>
        public static EldeVex GetLocales()
        {
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "fr":
                    return EldeVex.kFr;
                case "de":
                    return EldeVex.kDe;
                case "it":
                    return EldeVex.kIt;
                case "es":
                    return EldeVex.kEs;
                case "nl":
                    return EldeVex.kNl;
                case "pt":
                    return EldeVex.kPt;
                case "pl":
                    return EldeVex.kPl;
                default:
                    return EldeVex.kEn;
            }
        }
    }
}
