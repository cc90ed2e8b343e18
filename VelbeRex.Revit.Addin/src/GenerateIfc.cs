using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using VelbeRex.Revit.Addin.Tools;
using Autodesk.Revit.DB.Structure;

namespace VelbeRex.Revit.Addin
{
    class GenerateIfc
    {
        /// <summary>
        /// Loads the family into a new imperial project, places an instance only of the family's
        /// current type, and exports IFC2x3 filtered by the project's first non-template 3D view,
        /// if it has one.
        /// </summary>
        public void Export(UIApplication inApplication, Document inRevitFamily, string inExportFolder, string inFileNameNoExtension, ref GenerateExportTools inOutGenerateExportTools, string inModelFilePath, bool previewVisibility)
        {
            if (inRevitFamily == null)
            {
                throw new Exception("IFC Export : inRevitFamily is null, we cannot export.");
            }

            // On crée un fichier project, dans lequel on va charger la familly qui nous intéresse
            Document projectDocument = inApplication.Application.NewProjectDocument(UnitSystem.Imperial);
            try
            {
                Family revitFamily = inRevitFamily.LoadFamily(projectDocument);
                using (BACTransaction lTransaction = new BACTransaction(projectDocument, "Export IFC", true))
                {
                    lTransaction.Start();
                    ISet<ElementId> familySymbolIds = revitFamily.GetFamilySymbolIds();
                    double x = 0;
                    double y = 0;
                    foreach (ElementId familySymbolId in familySymbolIds)
                    {
                        FamilySymbol symbol = revitFamily.Document.GetElement(familySymbolId) as FamilySymbol;
                        XYZ insertPoint = new XYZ(x, y, 0);

                        // A symbol must be active before instances of it can be placed.
                        if (!symbol.IsActive)
                            symbol.Activate();
                        // Only the current type is placed, so the IFC holds a single instance at
                        // the origin.
                        if (symbol.Name == inRevitFamily.FamilyManager.CurrentType.Name)
                            projectDocument.Create.NewFamilyInstance(insertPoint, symbol, StructuralType.NonStructural);
                    }
                    projectDocument.Regenerate();

                    //On récupère la vue 3D du document projet, elle sert de filtre lors de l'export
                    View3D view3D = Get3dView(projectDocument);

                    //On crée les options d'exports
                    IFCExportOptions ifcExportOptions = new IFCExportOptions();
                    ifcExportOptions.ExportBaseQuantities = false;
                    ifcExportOptions.FileVersion = IFCVersion.IFC2x3CV2;
                    ifcExportOptions.SpaceBoundaryLevel = 0;
                    ifcExportOptions.WallAndColumnSplitting = false;
                    ifcExportOptions.AddOption("ExportInternalRevitPropertySets", "true");
                    // A new project may have no 3D view; the export then holds the whole
                    // project, which is the one placed instance.
                    if (view3D != null)
                        ifcExportOptions.FilterViewId = view3D.Id;
                    //On export l'IFC
                    projectDocument.Export(inExportFolder, inFileNameNoExtension + ".ifc", ifcExportOptions);

                    lTransaction.Commit();
                }
                // The project is closed without saving. It is skipped when an exception is thrown,
                // because the catch rethrows.
                projectDocument.Close(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private View3D Get3dView(Document document)
        {
            //On va récupérer la vue 3D du document, elle sera utile lors de l'export IFC
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ICollection<Element> collection = collector.OfClass(typeof(View3D)).ToElements();
            foreach (View3D v in collection)
                if (!v.IsTemplate)
                    return v;
            return null;
        }
    }
}
