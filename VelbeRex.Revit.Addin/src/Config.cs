/*
 * Gathers the add-in's runtime configuration: the interface language derived from Revit's
 * language, JSON mappings between codes and family names, the built-in categories whose system
 * families may be uploaded, and extra render appearance folders read from Revit.ini. InitConfig
 * fills all of it and must run before the other members are relied on. It first resets developer
 * flags from marker files in the AppData VelbeRex folder, then refreshes the downloaded files,
 * parses the local copies, and finally sets the language code. Download failures are ignored, so
 * copies left by an earlier run are used when offline.
 */
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using System.IO;
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Text;

namespace VelbeRex.Revit.Addin
{
    internal class Config
    {
        /// <summary>
        /// Pairs a short language code with its display name, and ToString returns the name so list
        /// controls show it.
        /// </summary>
        public class Language
        {
            public string mCode;
            public string mName;
            public Language(string code = "", string name = "")
            {
                mCode = code;
                mName = name;
            }
            public override string ToString() { return mName; }
        };
        public List<Language> mLanguages = new List<Language>();

        public Config()
        {
            mCommandsEnableState = new Dictionary<string, bool>();
            mRenderAppearancePaths = new HashSet<string>();
        }

        /// <summary>
        /// Maps mRevitLanguageCode to an EldeVex value; any code not listed, including "fr", null
        /// before InitConfig, or an unexpected value, falls to kFr.
        /// </summary>
        public EldeVex CurrentLanguage
        {
            get
            {
                switch (mRevitLanguageCode)
                {
                    case "en":
                        return EldeVex.kEn;
                    case "it":
                        return EldeVex.kIt;
                    case "de":
                        return EldeVex.kDe;
                    case "es":
                        return EldeVex.kEs;
                    case "nl":
                        return EldeVex.kNl;
                    case "pt":
                        return EldeVex.kPt;
                    case "pl":
                        return EldeVex.kPl;
                    default:
                        return EldeVex.kFr;
                }
            }
        }
        public Language GetCurrentLanguage()
        {
            // Returns null when no entry has the current code, for example before InitConfig has
            // filled mLanguages.
            return mLanguages.Find(x => x.mCode == mRevitLanguageCode);
        }
        public string GetLanguageCode()
        {
            // Three-letter codes follow CurrentLanguage; kNl and kPl have no case and keep the ENU
            // default, so "de" gives kDe and then DEU, while "nl" gives ENU.
            string lLang = "ENU";

            switch (CurrentLanguage)
            {
                case EldeVex.kEn:
                    lLang = "ENU";
                    break;
                case EldeVex.kEs:
                    lLang = "ESP";
                    break;
                case EldeVex.kFr:
                    lLang = "FRA";
                    break;
                case EldeVex.kIt:
                    lLang = "ITA";
                    break;
                case EldeVex.kDe:
                    lLang = "DEU";
                    break;
                case EldeVex.kPt:
                    lLang = "PTB";
                    break;
                default:
                    break;
            }

            return lLang;
        }
        private void ManageFamilyNames()
        {
            string CodeBCtoFNFileName = "CodeBCtoFN.json";
            string FNtoCodeBCFileName = "FNtoCodeBC.json";

            string systemPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", CodeBCtoFNFileName);
            string systemPath2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", FNtoCodeBCFileName);
                        
            //==================== download dico family names ====================
            try
            {
                // Both downloads share one try block, so if the first fails the second is not
                // attempted, and the parsing below uses whatever files already exist.
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile("https://www.vendor.example/mapping-files/Installers/" + CodeBCtoFNFileName, systemPath);
                    client.DownloadFile("https://www.vendor.example/mapping-files/Installers/" + FNtoCodeBCFileName, systemPath2);
                }
            }
            catch (Exception)
            {
            }

            //Load file in a string and parse it
            if (File.Exists(systemPath))
            {
                string data = null;
                using (StreamReader sr = new StreamReader(systemPath, Encoding.UTF8))
                {
                    data = sr.ReadToEnd();
                }
                // JObject.Parse throws on malformed JSON and nothing here catches it, so a corrupt
                // file propagates out of InitConfig, while a missing file leaves the field null.
                mCodeBCtoFN = JObject.Parse(data);
            }
            //Load file in a string and parse it
            if (File.Exists(systemPath2))
            {
                string data = null;
                using (StreamReader sr = new StreamReader(systemPath2, Encoding.UTF8))
                {
                    data = sr.ReadToEnd();
                }
                mFNtoCodeBC = JObject.Parse(data);
            }
        }

        public JObject mCodeBCtoFN;
        public JObject mFNtoCodeBC;

        private void ManageSystemFamilyFiles()
        {
            // The list is recreated on each call, so a rerun replaces it rather than extending it.
            mAvailableSystemFamiliesForUpload = new List<BuiltInCategory>();

            string DownloadFileName = "SystemFamilies.txt";

            //System path
            string systemPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", DownloadFileName);

            //==================== download file ====================
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile("https://www.vendor.example/mapping-files/Installers/SystemFamilies_V3.7.0.txt", systemPath);
                }
            }
            catch
            {
            }

            string UserDownloadFileName = "SystemFamiliesUser.txt";
            string UserSystemPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", UserDownloadFileName);

            string lPath = systemPath;
            // A user-supplied SystemFamiliesUser.txt, when present, takes precedence over the
            // downloaded list.
            if (File.Exists(UserSystemPath))
            {
                lPath = UserSystemPath;
            }

            //Load file in a string and parse it
            if (File.Exists(lPath))
            {
                using (StreamReader sr = new StreamReader(lPath))
                {
                    while (sr.EndOfStream == false)
                    {
                        String line = sr.ReadLine();
                        BuiltInCategory outValue = BuiltInCategory.INVALID;
                        // Each line must name a BuiltInCategory member exactly, since
                        // Enum.TryParse here is case-sensitive, and a numeric string also parses.
                        // Lines that fail or give INVALID are skipped, so "OST_Walls" is kept and
                        // "ost_walls" is not.
                        if (Enum.TryParse(line, out outValue) == true && outValue != BuiltInCategory.INVALID)
                        {
                            mAvailableSystemFamiliesForUpload.Add(outValue);
                        }
                    }
                }
            }
        }

        public bool IsSystemFamilyUploadEnabled(BuiltInCategory cat)
        {
            // The developer setting enables every category; otherwise the category must be in the
            // list, which exists only after InitConfig.
            return Properties.Settings.Default.EnableAllFamilySystemForUpload || mAvailableSystemFamiliesForUpload.Contains(cat);
        }

        private void GetMaterialsPaths()
        {
            string lVersionNumber = ExternalApplication.sControlledApp.ControlledApplication.VersionNumber;
            // Revit.ini is looked up per Revit version under the user's roaming AppData.
            string lFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Autodesk\Revit\Autodesk Revit " + lVersionNumber + @"\Revit.ini";
            if (File.Exists(lFilePath))
            {
                using (StreamReader file = new StreamReader(lFilePath))
                {
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        line = line.Replace(Environment.NewLine, string.Empty);
                        if (line.Contains("AdditionalRenderAppearancePaths"))
                        {
                            line = line.Replace("AdditionalRenderAppearancePaths=", string.Empty);
                            // Each run of ..\ segments becomes the system drive root, so
                            // "..\..\Textures" becomes "C:\Textures" when Windows is on C:. The
                            // result is then split on '|' and only existing folders are kept.
                            string pattern = @"(\.\.\\)+";
                            line = Regex.Replace(line, pattern, Path.GetPathRoot(Environment.SystemDirectory));
                            string[] lPaths = line.Split('|');
                            foreach (string lPath in lPaths)
                            {
                                if (Directory.Exists(lPath))
                                {
                                    mRenderAppearancePaths.Add(lPath);
                                }
                            }
                            // Only the first line mentioning the key is used.
                            break;
                        }
                    }
                }
            }
        }

        public void InitConfig(LanguageType lang)
        {
            //developer mode activation for developers only
            Properties.Settings.Default.DevMode = false;
            // Only the presence of DevMode.txt matters, not its content; the flag is reset first,
            // so deleting the file turns developer mode off on the next call.
            string lFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", "DevMode.txt");
            if (File.Exists(lFilePath))
            {
                Properties.Settings.Default.DevMode = true;
            }

            //BUF activation for internal use only
            Properties.Settings.Default.ActivateBUF = false;
            lFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", "BUF.txt");
            if (File.Exists(lFilePath))
            {
                Properties.Settings.Default.ActivateBUF = true;
            }

            // These three steps run before the language setup, so an exception from JSON parsing
            // stops InitConfig before mRevitLanguageCode is set.
            ManageSystemFamilyFiles();

            ManageFamilyNames();

            GetMaterialsPaths();

            // Outside developer mode the upload-all setting is forced off, so
            // IsSystemFamilyUploadEnabled relies on the category list alone.
            if (!Properties.Settings.Default.DevMode)
            {
                Properties.Settings.Default.EnableAllFamilySystemForUpload = false;
            }

            // Each call appends these seven entries again.
            mLanguages.Add(new Language("fr", "Français"));
            mLanguages.Add(new Language("en", "English"));
            mLanguages.Add(new Language("it", "Italiano"));
            mLanguages.Add(new Language("es", "Español"));
            mLanguages.Add(new Language("de", "Deutsch"));
            mLanguages.Add(new Language("pt", "Português"));
            mLanguages.Add(new Language("nl", "Nederlands"));

            switch (lang)
            {
                case LanguageType.French:
                    mRevitLanguageCode = "fr";
                    break;
                case LanguageType.German:
                    mRevitLanguageCode = "de";
                    break;
                case LanguageType.Spanish:
                    mRevitLanguageCode = "es";
                    break;
                case LanguageType.Italian:
                    mRevitLanguageCode = "it";
                    break;
                case LanguageType.Dutch:
                    mRevitLanguageCode = "nl";
                    break;
                case LanguageType.Brazilian_Portuguese:
                    mRevitLanguageCode = "pt";
                    break;
                // Unknown and any language not listed fall back to "en", whereas CurrentLanguage
                // falls back to French for an unlisted code.
                case LanguageType.Unknown:
                case LanguageType.English_USA:
                default:
                    mRevitLanguageCode = "en";
                    break;
            }
        }
        public string mRevitLanguageCode;
        public List<BuiltInCategory> mAvailableSystemFamiliesForUpload;
        public Dictionary<string, bool> mCommandsEnableState;
        /// <summary>
        /// This is a set, so a folder listed twice in Revit.ini is kept once.
        /// </summary>
        public HashSet<string> mRenderAppearancePaths;
    }
}
