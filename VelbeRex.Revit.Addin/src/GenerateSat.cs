/*
 * Exports a family's first non-template 3D view to a SAT file. This happens inside a transaction
 * that is rolled back, after family preview visibility is set and the family's host element is
 * hidden in that view.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using VelbeRex.Revit.Addin.Tools;

namespace VelbeRex.Revit.Addin
{
    class GenerateSat
    {
        public void Export(UIApplication inApplication, Document inRevitFamily, string inExportFolder, string inFileNameNoExtension, ref GenerateExportTools inOutGenerateExportTools, bool previewVisibility)
        {
            // Rolling back at the end undoes the temporary hide and any other model change, while
            // the written SAT file stays on disk.
            using (Transaction lTransaction = new Transaction(inRevitFamily))
            {
                lTransaction.Start("Export SAT");
                View3D view3D = Get3dView(inRevitFamily);

                if (previewVisibility)
                {
                    TemporaryViewModes.PreviewFamilyVisibilityDefaultOnState = true;
                    TemporaryViewModes.PreviewFamilyVisibilityDefaultUncutState = true;
                }
                else
                {
                    TemporaryViewModes.PreviewFamilyVisibilityDefaultOnState = false;
                    TemporaryViewModes.PreviewFamilyVisibilityDefaultUncutState = false;
                }

                inOutGenerateExportTools.HideHostElements(inRevitFamily, view3D);
                // The list passed to Export holds view ids; here it is just the single 3D view.
                IList<ElementId> lCategoryIds = new List<ElementId>() { view3D.Id };
                SATExportOptions lSatExportOptions = new SATExportOptions();
                inRevitFamily.Export(inExportFolder, inFileNameNoExtension + ".sat", lCategoryIds, lSatExportOptions);
                lTransaction.RollBack();
            }
        }

        private View3D Get3dView(Document document)
        {
            //On va récupérer la vue 3D du document, elle sera utile lors de l'export SAT
            FilteredElementCollector collector = new FilteredElementCollector(document);
            ICollection<Element> collection = collector.OfClass(typeof(View3D)).ToElements();
            foreach (View3D v in collection)
                if (!v.IsTemplate)
                    return v;
            return null;
        }
    }
}
