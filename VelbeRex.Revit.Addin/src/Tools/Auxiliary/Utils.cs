/*
 * Static helpers for the Revit add-in. They clean file names, list line subcategories, name
 * objects that have no category, export the ids of elements in the active view to a text file
 * under application data, parse type catalog text files and show a folder picker. BUFManagerRevit
 * uses TypeCatalogParser to pair .txt catalogs with families, and GetNullCategoryName to classify
 * objects without a category.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.RevitBUF;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace VelbeRex.Revit.Addin.Tools.Auxiliary
{
    public static class Utils
    {
        /// <summary>
        /// Replaces each run of invalid file-name characters, and any trailing dots together with
        /// invalid characters before them, by one underscore; for example, a:b. becomes a_b_.
        /// </summary>
        public static string ReplaceInvalidFileNameChars(this string filename)
        {
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string pattern = string.Format("([{0}]*\\.+$)|([{0}]+)", invalidChars);
            return Regex.Replace(filename, pattern, "_");
        }

        /// <summary>
        /// Returns the id of every subcategory of the Lines category, which are the document's line
        /// styles.
        /// </summary>
        public static List<ElementId> GetLineCategories(Document inDocument)
        {
            List<ElementId> lineCategories = new List<ElementId>();
            foreach (Category subCategory in inDocument.Settings.Categories.get_Item(BuiltInCategory.OST_Lines).SubCategories)
            {
                lineCategories.Add(subCategory.Id);
            }
            return lineCategories;
        }

        /// <summary>
        /// Names objects that have no category: a fill pattern element is named by its target,
        /// model or drafting, and a graphics style is named Line Style. Any other object gives
        /// null.
        /// </summary>
        public static string GetNullCategoryName(this BaseRevitObject obj)
        {
            if (obj is DefaultSystemFamilyRevitObject)
            {
                DefaultSystemFamilyRevitObject systemFamilyObject = obj as DefaultSystemFamilyRevitObject;
                if (systemFamilyObject.mRvtSystemFamilyElement is FillPatternElement)
                {
                    if ((systemFamilyObject.mRvtSystemFamilyElement as FillPatternElement).GetFillPattern().Target != FillPatternTarget.Model)
                    {
                        return "Fill Pattern Drafting";
                    }
                    return "Fill Pattern Model";
                }
                if (systemFamilyObject.mRvtSystemFamilyElement is GraphicsStyle)
                {
                    return "Line Style";
                }
            }
            return null;
        }

        /// <summary>
        /// The same names, by the BNull value of the kind of object that has no category.
        /// </summary>
        public static string GetNullCategoryName(int nullCategory)
        {
            switch ((BNull)nullCategory)
            {
                case BNull.FILL_PATTERN_MODEL: return "Fill Pattern Model";
                case BNull.FILL_PATTERN_DRAFTING: return "Fill Pattern Drafting";
                case BNull.LINESTYLE: return "Line Style";
            }
            return null;
        }

        public static void CreateActiveViewIdsFile(this UIDocument uiDoc)
        {
            // Collects every non-type element in the active view and writes one id per line to
            // ActiveView.txt in an Exchange\Revit folder under the roaming application data
            // folder, replacing the previous file.
            List<Element> elements = new FilteredElementCollector(uiDoc.Document, uiDoc.Document.ActiveView.Id).WhereElementIsNotElementType().Cast<Element>().ToList();
            string content = "";
            foreach (Element element in elements)
            {
                content = content + element.Id?.ToString() + "\n";
            }
            string exchangeFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Velberex\\BACEngine\\Exchange";
            Directory.CreateDirectory(exchangeFolder + "\\Revit");
            File.WriteAllText(exchangeFolder + "\\Revit\\ActiveView.txt", content);
        }

        /// <summary>
        /// The first line's first character is the separator, and each header column has the form
        /// name##type##unit. Each later non-blank line is a type: its first column is the name,
        /// with doubled quotes made single, followed by one value per header column. For example,
        /// header ,a##LENGTH##MILLIMETERS and row T1,500 give type T1 with a set to 500.
        /// </summary>
        public static TypeCatalog TypeCatalogParser(string file)
        {
            TypeCatalog typeCatalog = new TypeCatalog();
            typeCatalog.Name = Path.GetFileNameWithoutExtension(file);
            List<string> parameterNames = new List<string>();
            string line;
            int lineIndex = 0;
            char separator = ' ';
            using (StreamReader reader = new StreamReader(file, Encoding.UTF8))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    if (lineIndex == 0)
                    {
                        separator = line[0];
                        // The header line starts with the separator, so trimming it keeps the
                        // split from producing an empty first column.
                        foreach (string header in line.Trim(new char[] { separator }).Split(new char[] { separator }))
                        {
                            string[] headerParts = header.Split(new string[] { "##" }, StringSplitOptions.None);
                            ParameterTC parameter = new ParameterTC() { ParameterType = headerParts[1], ParameterUnit = headerParts[2] };
                            typeCatalog.ParametersTC.Add(headerParts[0], parameter);
                            parameterNames.Add(headerParts[0]);
                        }
                        typeCatalog.NbOfParameters = typeCatalog.ParametersTC.Count;
                    }
                    else
                    {
                        string[] values = line.Split(new char[] { separator });
                        // A row whose column count is not the header count plus one makes the
                        // whole catalog null. An empty line passes this check and is skipped,
                        // while a whitespace-only line fails it.
                        if (values.Length != typeCatalog.NbOfParameters + 1 && !string.IsNullOrEmpty(line))
                        {
                            return null;
                        }
                        if (string.IsNullOrWhiteSpace(line))
                        {
                            continue;
                        }
                        TypeTC type = new TypeTC();
                        string typeName = values[0].Replace("\"\"", "\"");
                        for (int i = 0; i < parameterNames.Count; i++)
                        {
                            type.TypeTCValues.Add(parameterNames[i], values[i + 1]);
                        }
                        typeCatalog.TypesTC.Add(typeName, type);
                    }
                    lineIndex++;
                }
                typeCatalog.nbOfTypes = typeCatalog.TypesTC.Count();
            }
            return typeCatalog;
        }

        /// <summary>
        /// Opens a folder picker that starts at initialPath and returns the chosen folder, or null
        /// when the dialog is not confirmed.
        /// </summary>
        public static string ShowFolderChooserDialog(string initialPath)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true,
                Title = RennoTor.Resources.SelectFolderText,
                InitialDirectory = initialPath
            };
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return null;
            }
            return dialog.FileName;
        }
    }
}
