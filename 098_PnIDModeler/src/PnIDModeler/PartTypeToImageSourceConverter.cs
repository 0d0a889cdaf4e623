/*
 * Resolves the icon for a part view model or a part type name. Convert first asks the shared
 * context for a substitution-palette image by class name. It then looks each candidate name up in
 * a static map from project standard to lowercase class name to icon paths, trying the name as
 * given, then without spaces, then without spaces and hyphens. After that it tries substring
 * keyword rules and finally a default icon. getIconFileName builds the map once, on its first
 * call, from embedded resources: a header of numeric identifiers, a resource script that names
 * bitmaps and strings, the default tool catalog, and a separate set of Mechanical tool palettes.
 * The map lives for the whole process and every instance of the converter shares it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Xml;
using System.Xml.Schema;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;

namespace PnIDModeler
{
    public class PartTypeToImageSourceConverter : IValueConverter
    {
        // <project standard, <mangaged class name, list of icon file names>
        private static Dictionary<string, Dictionary<string, List<string>>> __classname2imagefilename;

        /// <summary>
        /// Returns either a path string or whatever object the substitution palette stores. It
        /// returns null for a null value and for a value that is neither a PartInfoViewModel nor a
        /// string.
        /// </summary>
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Candidates are lowercased and kept in order, so for a part view model the part type
            // is tried before the class name at every stage below.
            List<string> partTypeList = new List<string>();

            if (value is PartInfoViewModel)
            {
                PartInfoViewModel dataContext = value as PartInfoViewModel;
                // PartType and ClassName must be non-null here, or ToLower throws before any
                // lookup.
                partTypeList.Add(dataContext.PartType.ToLower());
                partTypeList.Add(dataContext.ClassName.ToLower());
            }
            else if (value is string)
            {
                partTypeList.Add(value.ToString().ToLower());
            }

            // Any other value type, such as a number, leaves the list empty, and the caller then
            // gets null.
            if (partTypeList.Count == 0)
                return null;

            // Begin: handle substitution palettes
            // In substitution palette, the original part type is "distPnP:DistributionPiping=P_GENERIC_CLASS", even if the original 
            // part is "distPnP:DistributionPiping=PipeBranchOutlet", it is still the same type because else the part will be shown in the 
            // issue table and the mapping will be blocked. We need to parse the real data properly.
            bool ignore = true;
            if (ignore)
            {
                // Only a part view model carries a class name to look up, so a plain string skips
                // the substitution palette.
                PartInfoViewModel info = value as PartInfoViewModel;
                if (info != null)
                {
                    // An image found in the substitution palette wins over every file-based icon
                    // below.
                    object retImage = getImageFormSubstitutionPalettes(info.ClassName);
                    if (retImage != null)
                    {
                        return retImage;
                    }
                }
            }
            // End
            String defUri = @"../Resources/ClassIcons/DefaultComponent.png";
            // First pass: each candidate exactly as lowercased. getIconFileName returns an empty
            // string when nothing matches. Otherwise the exact path is checked first, then a
            // variant with every space in the whole path replaced by a hyphen.
            foreach (string key in partTypeList)
            {
                // The context is fetched again for each candidate, and a null context skips that
                // candidate. The selected project's region picks the standard passed to
                // getIconFileName, so SelectedProject must be set.
                PnIdModelerContext pipContext = PnIdModelerContext.getPnIdModelerContext();
                if (pipContext != null)
                {
                    DirectoryInfo assemblyFolder = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
                    string fileName = getIconFileName(pipContext.getProjectStandard(pipContext.SelectedProject.Region), key);
                    if (UriUtl.ResourceExists(fileName))
                    {
                        return fileName;
                    }
                    else if (!string.IsNullOrEmpty(fileName))
                    {
                        fileName = fileName.Replace(" ", "-");  // this may be out-dated code, ignore it.
                        if (UriUtl.ResourceExists(fileName))
                        {
                            return fileName;
                        }
                    }
                }
            }
            // Second pass: spaces are removed from the candidate, which matches the space-free
            // aliases stored while the map is built. For example, "gate valve" is looked up as
            // "gatevalve".
            foreach (string key in partTypeList)
            {
                PnIdModelerContext pipContext = PnIdModelerContext.getPnIdModelerContext();
                if (pipContext != null)
                {
                    DirectoryInfo assemblyFolder = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
                    string fileName = getIconFileName(pipContext.getProjectStandard(pipContext.SelectedProject.Region), key.Replace(" ", ""));
                    if (UriUtl.ResourceExists(fileName))
                    {
                        return fileName;
                    }
                    else if (!string.IsNullOrEmpty(fileName))
                    {
                        fileName = fileName.Replace(" ", "-");  // this may be out-dated code, ignore it.
                        if (UriUtl.ResourceExists(fileName))
                        {
                            return fileName;
                        }
                    }
                }
            }
            // Third pass: spaces and hyphens are both removed, which matches the extra aliases of
            // the Mechanical table. For example, "a-b c" is looked up as "abc".
            foreach (string key in partTypeList)
            {
                PnIdModelerContext pipContext = PnIdModelerContext.getPnIdModelerContext();
                if (pipContext != null)
                {
                    DirectoryInfo assemblyFolder = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
                    string fileName = getIconFileName(pipContext.getProjectStandard(pipContext.SelectedProject.Region), key.Replace(" ", "").Replace("-", ""));
                    if (UriUtl.ResourceExists(fileName))
                    {
                        return fileName;
                    }
                    else if (!string.IsNullOrEmpty(fileName))
                    {
                        fileName = fileName.Replace(" ", "-");  // this may be out-dated code, ignore it.
                        if (UriUtl.ResourceExists(fileName))
                        {
                            return fileName;
                        }
                    }
                }
            }

            // Keyword fallback: each candidate, with spaces removed, is tested against substrings
            // in the order written, and the first match wins. For example,
            // "existingprimarylinesegment" contains "primarylinesegment" and so gets Primary.png,
            // not ExistingPrimary.png. All rules run for one candidate before the next candidate
            // is tried.
            foreach (string key in partTypeList)
            {
                String refinedKey = key.Replace(" ", ""); ;

                if (refinedKey.Contains("ballvalve"))
                    return @"../Resources/ClassIcons/BallValve.png";
                if (refinedKey.Contains("checkvalve"))
                    return @"../Resources/ClassIcons/CheckValve.png";
                if (refinedKey.Contains("gatevalve"))
                    return @"../Resources/ClassIcons/GateValve.png";
                if (refinedKey.Contains("globevalve"))
                    return @"../Resources/ClassIcons/GlobeValve.png";
                if (refinedKey.Contains("needlevalve"))
                    return @"../Resources/ClassIcons/NeedleValve.png";
                if (refinedKey.Contains("plugvalve"))
                    return @"../Resources/ClassIcons/PlugValve.png";
                if (refinedKey.Contains("primarylinesegment"))
                    return @"../Resources/ClassIcons/Primary.png";
                if (refinedKey.Contains("existingprimary"))
                    return @"../Resources/ClassIcons/ExistingPrimary.png";

                // The reducer and heat exchanger rules need the full compound word, so a name
                // containing only "reducer" or "heatexchanger" does not match them.
                if (refinedKey.Contains("concentricreducer"))
                    return @"../Resources/ClassIcons/ConcentricReducer.png";
                if (refinedKey.Contains("eccentricreducer"))
                    return @"../Resources/ClassIcons/EccentricReducer.png";


                if (refinedKey.Contains("general1heatexchanger"))
                    return @"../Resources/ClassIcons/General1HeatExchanger.png";
                if (refinedKey.Contains("general2heatexchanger"))
                    return @"../Resources/ClassIcons/General2HeatExchanger.png";
                if (refinedKey.Contains("shelltubeheatexchanger"))
                    return @"../Resources/ClassIcons/ShellTubeHeatExchanger.png";


                // Any name containing "centrifugalpump" or "verticalinlinepump" gets the same pump
                // icon.
                if (refinedKey.Contains("centrifugalpump") ||
                    refinedKey.Contains("horizontalcentrifugalpump") ||
                    refinedKey.Contains("verticalinlinepump"))
                    return @"../Resources/ClassIcons/HorizontalCentrifugalPump.png";
                if (refinedKey.Contains("conerooftank"))
                    return @"../Resources/ClassIcons/ConeRoofTank.png";
                if (refinedKey.Contains("domerooftank"))
                    return @"../Resources/ClassIcons/DomeRoofTank.png";
                // These broad words sit late in the list, so a more specific rule above that
                // matches the same name takes priority.
                if (refinedKey.Contains("tematypebeu"))
                    return @"../Resources/ClassIcons/heatexchanger.png";
                if (refinedKey.Contains("vessel"))
                    return @"../Resources/ClassIcons/vessel.png";

                // New icon
                if (refinedKey.Contains("primary"))
                    return @"../Resources/ClassIcons/Primary.png";
            }

            // Reached when no stage matched, which includes the case where the context was null
            // for every candidate.
            return defUri;
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // Reverse conversion is not supported, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Looks up the lowercased class name in the context's SubstitutionPalettesImages
        /// dictionary and returns the stored object as it is. A missing context, dictionary or key
        /// gives null, and Convert then moves on to the file-based icons.
        /// </summary>
        private object getImageFormSubstitutionPalettes(string pipclassName)
        {
            PnIdModelerContext pipContext = PnIdModelerContext.getPnIdModelerContext();
            if (pipContext == null || pipContext.SubstitutionPalettesImages == null)
                return null;

            if (pipContext.SubstitutionPalettesImages.ContainsKey(pipclassName.ToLower()))
            {
                return pipContext.SubstitutionPalettesImages[pipclassName.ToLower()];
            }

            return null;
        }

        /// <summary>
        /// Returns the first icon path stored for a lowercase class name, or an empty string when
        /// nothing matches. It builds the shared map on first use, then tries the given standard
        /// followed by "PIP". A standard with no table of its own but whose name contains "ISO",
        /// such as "JIS-ISO", uses the "ISO" table. For example, "JIS-ISO" with no table under that
        /// name checks the ISO table first and then PIP.
        /// </summary>
        private string getIconFileName(string standand, string pnpClassName)
        {
            if (__classname2imagefilename == null)
            {
                buildClassname2ImageFileNameMap();
            }

            // "PIP" is added only when the given standard is not already PIP, so PIP is never
            // searched twice.
            List<string> standards = new List<string>();
            standards.Add(standand);
            if (!standards.Contains(@"PIP"))
                standards.Add(@"PIP");

            Dictionary<string, List<string>> name_icon_map = null;
            foreach (string st in standards)
            {
                if (__classname2imagefilename.ContainsKey(st))
                {
                    name_icon_map = __classname2imagefilename[st];
                }
                else if (st.Contains(@"ISO"))
                {
                    if (__classname2imagefilename.ContainsKey(@"ISO"))
                        name_icon_map = __classname2imagefilename["ISO"];
                }

                if (name_icon_map != null && name_icon_map.ContainsKey(pnpClassName))
                {
                    List<string> icon_list = name_icon_map[pnpClassName];
                    if (icon_list != null && icon_list.Count > 0)
                    {
                        string name = icon_list[0];
                        // A leading "Dark_" is cut from the chosen entry, so "Dark_x.png" becomes
                        // "x.png".
                        name = name.StartsWith("Dark_") ? name.Substring(5) : name;                       
                        return name;
                    }
                }
            }
            // Only for ISA is the Mechanical table tried last, and its first entry is returned
            // without trimming "Dark_".
            if (standand == "ISA")
            {
                if (__classname2imagefilename.ContainsKey(@"Mechanical"))
                {
                    name_icon_map = __classname2imagefilename["Mechanical"];
                    List<string> icon_list = null;
                    if (name_icon_map.ContainsKey(pnpClassName))
                    {
                        icon_list = name_icon_map[pnpClassName];
                    }
                    if (icon_list != null && icon_list.Count > 0)
                    {
                        return icon_list[0];
                    }
                }
            }

            // Convert treats an empty string as no match and moves on to the next candidate or
            // stage.
            return "";
        }


        /// <summary>
        /// Reads the standard from the second underscore-separated token of a resource identifier
        /// and defaults to "PIP". For example, "IDS_ISA_X" gives "ISA", while "IDS_X_Y" or a name
        /// with no underscore gives "PIP". Because the split is on underscores, "JIS-ISO" stays one
        /// token and is recognised.
        /// </summary>
        private string retrieveProjectStandard(string resourcestr)
        {
            string[] list = resourcestr.Split('_');
            List<string> projectStds = new List<string>() { "PIP", "ISA", "ISO", "DIN", "JIS-ISO" };
            if (list.Length > 1)
            {
                if (projectStds.IndexOf(list[1]) != -1)
                    return list[1];
            }

            return "PIP";
        }

        /// <summary>
        /// Fills three lookup tables from embedded resources and adds the standards driven by the
        /// default catalog to the shared map. The map must already exist, because the last step
        /// writes into it. The header maps a number to an identifier, and the resource script maps
        /// an identifier to a bitmap base name and an IDS_ identifier to a class name string. The
        /// tool catalog ties each item's numeric resource to a class name and its images. The
        /// tables are returned so the Mechanical pass can reuse the bitmap table.
        /// </summary>
        private void buildClassname2ImageFileNameMapDefault(out Dictionary<string, string> resourceInt2Str, out Dictionary<string, string> resource2image, out Dictionary<string, string> resource2classname)
        {
            resourceInt2Str = new Dictionary<string, string>();
            resource2image = new Dictionary<string, string>();
            resource2classname = new Dictionary<string, string>();

            // Every stored path is this folder plus the bitmap base name plus ".png", whatever
            // extension the script gives.
            string iconPath = @"../Resources/ClassImages/";

            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            string resourceName = "PnIDModeler.Resources.ClassImages.AcPpAssetUiResource.h";
            // A missing resource gives a null stream, and the StreamReader constructor then
            // throws.
            using (Stream resStream = thisExe.GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(resStream))
                {
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Tabs become spaces so that a single split handles both separators.
                        line = line.Replace("\t", " ");
                        string[] strs = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only three-token lines of the form "#define NAME NUMBER" with an integer
                        // value count. For example, "#define NAME 12" stores "12" mapped to
                        // "NAME". A later line with the same number text overwrites an earlier
                        // one.
                        if (strs.Length == 3 && strs[0] == "#define")
                        {
                            int i = 0;
                            if (int.TryParse(strs[2], out i))
                            {
                                resourceInt2Str[strs[2]] = strs[1];
                            }
                        }
                    }
                }
            }

            resourceName = "PnIDModeler.Resources.ClassImages.AcPpAssetUiRes.rc";
            using (Stream resStream = thisExe.GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(resStream))
                {
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Replace("\t", " ");
                        string[] strs = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (strs.Length >= 2)
                        {
                            // A line whose second token is BITMAP maps its identifier to the text
                            // between the last backslash and the last dot of the quoted path. For
                            // example, ID BITMAP "res\\a.bmp" gives "a".
                            if (strs[1] == "BITMAP")
                            {
                                int start = line.IndexOf('"');
                                int end = line.LastIndexOf('"');
                                // start > 0 ignores a quote in the first column. When no dot
                                // follows the last backslash, the whole quoted text is kept as the
                                // name.
                                if (start > 0 && end > 0 && end > start)
                                {
                                    string full_str = line.Substring(start + 1, end - start - 1);
                                    int left = full_str.LastIndexOf('\\');
                                    int right = full_str.LastIndexOf('.');
                                    if (right > left)
                                    {
                                        full_str = full_str.Substring(left + 1, right - left - 1);
                                    }
                                    resource2image[strs[0]] = full_str;
                                }
                            }
                            else if (strs[0].StartsWith("IDS_"))
                            {
                                // Lines starting with IDS_ map the identifier to the text between
                                // the first and last quote on the line. The catalog pass
                                // lowercases that text and uses it as the class name.
                                int start = line.IndexOf('"');
                                int end = line.LastIndexOf('"');
                                if (start > 0 && end > 0 && end > start)
                                {
                                    string key = line.Substring(start + 1, end - start - 1);
                                    resource2classname[strs[0]] = key;
                                }
                            }
                        }
                    }
                }
            }

            // The catalog links items to class names only through the numeric resource attribute
            // on ItemName. An item whose number is missing from the header, or whose identifier
            // has no IDS_ string, is skipped.
            using (Stream resStream = thisExe.GetManifestResourceStream("PnIDModeler.Resources.ClassImages.AcPpAssetToolCatalog.atc"))
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(resStream);

                XmlNodeList list = doc.SelectNodes("//Properties");
                foreach (XmlNode pnode in list)
                {
                    XmlNode node = pnode.SelectSingleNode("ItemName");
                    if (node != null)
                    {
                        string key = node.Attributes["resource"] != null ? node.Attributes["resource"].Value : null;
                        if (key != null && resourceInt2Str.ContainsKey(key))
                        {
                            string newKey = resourceInt2Str[key];
                            if (resource2classname.ContainsKey(newKey))
                            {
                                // The standard comes from the identifier itself, so "IDS_ISO_X"
                                // files the class under "ISO".
                                var pipStandard = retrieveProjectStandard(newKey);
                                var className = resource2classname[newKey].ToLower();
                                XmlNodeList imglist = pnode.SelectNodes(".//Image");
                                if (imglist.Count > 0)
                                {
                                    List<XmlNode> supportedList = new List<XmlNode>();
                                    foreach (XmlNode img in imglist)
                                    {
                                        if (img.Attributes["cx"] != null)
                                        {
                                            string cx = img.Attributes["cx"].Value;
                                            // Only images whose cx attribute is "64" are used, and
                                            // every other size is ignored.
                                            if (cx == "64")
                                            {
                                                supportedList.Add(img);
                                            }
                                        }
                                    }
                                    foreach (XmlNode img in supportedList)
                                    {
                                        key = img.Attributes["resource"] != null ? img.Attributes["resource"].Value : null;
                                        if (key != null)
                                        {
                                            // Identifiers are uppercased before lookup, so they
                                            // match only script identifiers that are already
                                            // uppercase. When there is no match, the _DARK suffix
                                            // is toggled: "X_DARK" tries "X", and "X" tries
                                            // "X_DARK".
                                            key = key.ToUpper();
                                            if (!resource2image.ContainsKey(key))
                                            {
                                                if (key.EndsWith("_DARK"))
                                                {
                                                    key = key.Substring(0, key.Length - 5);
                                                }
                                                else
                                                {
                                                    key = key + "_DARK";
                                                }
                                            }
                                            if (resource2image.ContainsKey(key))
                                            {
                                                string imageStr = resource2image[key] + ".png";
                                                imageStr = iconPath + imageStr;

                                                // Paths are appended, so a class with several images
                                                // or catalog items keeps them in catalog order, and
                                                // getIconFileName reads only the first.
                                                if (!__classname2imagefilename.ContainsKey(pipStandard))
                                                {
                                                    __classname2imagefilename[pipStandard] = new Dictionary<string, List<string>>();
                                                }
                                                if (!__classname2imagefilename[pipStandard].ContainsKey(className))
                                                {
                                                    __classname2imagefilename[pipStandard][className] = new List<string>();
                                                }
                                                __classname2imagefilename[pipStandard][className].Add(imageStr);

                                                // PnP classname contains no space both in PLAR or RoutinDB, while NET-API contains space, so we need to add an alias here.
                                                string actualStr = className.Replace(" ", "");
                                                // The alias is added only when it differs, so names
                                                // without spaces are not filed twice under the same
                                                // key.
                                                if (actualStr != className)
                                                {
                                                    if (!__classname2imagefilename[pipStandard].ContainsKey(actualStr))
                                                    {
                                                        __classname2imagefilename[pipStandard][actualStr] = new List<string>();
                                                    }
                                                    __classname2imagefilename[pipStandard][actualStr].Add(imageStr);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a "Mechanical" table from the eight embedded tool palette catalogs, where the
        /// ItemName text itself is the class name. Each image whose cx is "64" contributes either
        /// its src file under the tool palette folder or, when src is missing, the script bitmap
        /// found through its resource identifier. It reads resource2image, so it must run after the
        /// default pass.
        /// </summary>
        private void buildClassname2ImageFileNameMapMechanical(Dictionary<string, string> resource2image, Dictionary<string, string> resource2classname)
        {
            string atcIconPath = @"../Resources/Mechanical_ToolPalette/";
            string iconPath = @"../Resources/ClassImages/";

            List<string> atcFilenames = new List<string>();
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Equipment - Air Side_92C4D517-F56E-4431-8034-A52931E4BEFF.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Equipment - Fluid Side_2DF3C481-A503-4374-99A8-0C6E6E7F5F05.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Fittings_EEA746C3-7DC2-4EBF-918C-BF0C5993CB8C.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.General Components_CF9254E8-EEAF-4A50-AEF2-9517381D2201.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Instruments_0445451B-DF04-4E07-9C06-A7FA6FD820DA.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Non-Engineering_4DEE86CB-D66B-46D3-846A-2E4E99634827.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Tab Lines_3B4F7569-8714-4591-9569-997B1DA2187C.atc");
            atcFilenames.Add(@"PnIDModeler.Resources.Mechanical_ToolPalette.Valves_A0A107FE-E5A7-46B9-82F6-E32E8DC5790F.atc");
            var mechProjectStandard = @"Mechanical";

            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            foreach (string atcFilename in atcFilenames)
            {
                using (Stream resStream = thisExe.GetManifestResourceStream(atcFilename))
                {
                    Dictionary<string, string> imageFileMap = new Dictionary<string, string>();
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(resStream);

                    XmlNodeList list = doc.SelectNodes("//Properties");
                    foreach (XmlNode pnode in list)
                    {
                        XmlNode node = pnode.SelectSingleNode("ItemName");
                        if (node != null)
                        {
                            string className = node.InnerText;
                            // Items with an empty name or with no Image nodes add nothing to the
                            // table.
                            if (!string.IsNullOrEmpty(className))
                            {
                                XmlNodeList imglist = pnode.SelectNodes(".//Image");
                                if (imglist.Count > 0)
                                {
                                    className = className.ToLower();

                                    List<XmlNode> imgNodelist = new List<XmlNode>();
                                    foreach (XmlNode img in imglist)
                                    {
                                        if (img.Attributes["cx"] != null)
                                        {
                                            string cx = img.Attributes["cx"].Value;
                                            if (cx == "64")
                                            {
                                                imgNodelist.Add(img);
                                            }
                                        } 
                                    }
                                    List<string> imgFileNameList = new List<string>();
                                    foreach (XmlNode img in imgNodelist)
                                    {
                                        // A src attribute takes precedence. Only when src is
                                        // absent is the resource identifier resolved through the
                                        // script bitmaps, using the same uppercase and _DARK
                                        // toggling rules as the default pass.
                                        var src64x64 = img.Attributes["src"] != null ? img.Attributes["src"].Value : null;
                                        if (src64x64 == null)
                                        {
                                            var key = img.Attributes["resource"] != null ? img.Attributes["resource"].Value : null;
                                            if (key != null)
                                            {
                                                key = key.ToUpper();
                                                if (!resource2image.ContainsKey(key))
                                                {
                                                    if (key.EndsWith("_DARK"))
                                                    {
                                                        key = key.Substring(0, key.Length - 5);
                                                    }
                                                    else
                                                    {
                                                        key = key + "_DARK";
                                                    }
                                                }
                                                if (resource2image.ContainsKey(key))
                                                {
                                                    String imageStr = resource2image[key] + ".png";
                                                    imageStr = iconPath + imageStr;
                                                    imgFileNameList.Add(imageStr);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            imgFileNameList.Add(atcIconPath + src64x64);
                                        }
                                    }
                                    // Three duct classes with no usable image fall back to a plain
                                    // line icon. Any other class without images is left out of the
                                    // table.
                                    if (imgFileNameList.Count == 0)
                                    {
                                        if (className == "supplyduct" || className == "exhaustduct" || className == "returnduct")
                                        {
                                            imgFileNameList.Add(iconPath + "just_simple_line64.png");
                                        }
                                    }
                                    // Each path is filed under the lowercase name and up to three
                                    // aliases: spaces removed; spaces and hyphens removed; and "
                                    // style" plus spaces and hyphens removed. For example, "a-b
                                    // style" also gets "a-bstyle", "abstyle" and "ab". When
                                    // aliases coincide, as "xy" does for "x y", that list receives
                                    // the same path more than once.
                                    foreach (string imageStr in imgFileNameList)
                                    {
                                        if (!__classname2imagefilename.ContainsKey(mechProjectStandard))
                                        {
                                            __classname2imagefilename[mechProjectStandard] = new Dictionary<string, List<string>>();
                                        }
                                        if (!__classname2imagefilename[mechProjectStandard].ContainsKey(className))
                                        {
                                            __classname2imagefilename[mechProjectStandard][className] = new List<string>();
                                        }
                                        __classname2imagefilename[mechProjectStandard][className].Add(imageStr);

                                        // PnP classname contains no space both in PLAR or RoutinDB, while NET-API contains space, so we need to add an alias here.
                                        string actualStr = className.Replace(" ", "");
                                        if (actualStr != className)
                                        {
                                            if (!__classname2imagefilename[mechProjectStandard].ContainsKey(actualStr))
                                            {
                                                __classname2imagefilename[mechProjectStandard][actualStr] = new List<string>();
                                            }
                                            __classname2imagefilename[mechProjectStandard][actualStr].Add(imageStr);
                                        }

                                        // even remove "-" sign
                                        string actualStr2 = className.Replace(" ", "").Replace("-", "");
                                        if (actualStr2 != className)
                                        {
                                            if (!__classname2imagefilename[mechProjectStandard].ContainsKey(actualStr2))
                                            {
                                                __classname2imagefilename[mechProjectStandard][actualStr2] = new List<string>();
                                            }
                                            __classname2imagefilename[mechProjectStandard][actualStr2].Add(imageStr);
                                        }

                                        string actualStr3 = className.Replace(" style", "").Replace(" ", "").Replace("-", "");
                                        if (className != actualStr3)
                                        {
                                            if (!__classname2imagefilename[mechProjectStandard].ContainsKey(actualStr3))
                                            {
                                                __classname2imagefilename[mechProjectStandard][actualStr3] = new List<string>();
                                            }
                                            __classname2imagefilename[mechProjectStandard][actualStr3].Add(imageStr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the shared map before either pass, because both passes write into it. The
        /// default pass runs first so its bitmap table can feed the Mechanical pass. The map is
        /// assigned before loading, so an exception during loading leaves it partly filled, and
        /// getIconFileName does not rebuild it on later calls.
        /// </summary>
        private void buildClassname2ImageFileNameMap()
        {
            __classname2imagefilename = new Dictionary<string, Dictionary<string, List<string>>>();

            // Default standard icons
            Dictionary<string, string> resourceInt2Str;
            Dictionary<string, string> resource2image;
            Dictionary<string, string> resource2classname;
            buildClassname2ImageFileNameMapDefault(out resourceInt2Str, out resource2image, out resource2classname);

            // Mechincal standard icons
            buildClassname2ImageFileNameMapMechanical(resource2image, resource2classname);
        }

    }
}
