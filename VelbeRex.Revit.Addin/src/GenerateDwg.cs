/*
 * Exports a family document to DWG from its first non-template 3D view, in millimetres with solids
 * as ACIS, inside a transaction that is rolled back afterwards. The rollback undoes the
 * host-element hiding done for the export, while the written file stays on disk.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using System.Collections.Generic;

namespace VelbeRex.Revit.Addin
{
    class GenerateDwg
    {
        public void Export(UIApplication inApplication, Document inRevitFamily, string inExportFolder, string inFileNameNoExtension, ref GenerateExportTools inOutGenerateExportTools, bool previewVisibility)
        {
            using (Transaction lTransaction = new Transaction(inRevitFamily))
            {
                lTransaction.Start("Export DWG");
                // Get3dView returns null when the family has no non-template 3D view; the calls
                // below then fail, and RunExport in GenerateExport logs the exception.
                View3D lView3d = Get3dView(inRevitFamily);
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
                // HideHostElements changes the document inside the open transaction, so those
                // changes exist only for the export.
                inOutGenerateExportTools.HideHostElements(inRevitFamily, lView3d);
                List<ElementId> aViewIds = new List<ElementId>();
                aViewIds.Add(lView3d.Id);

                DWGExportOptions lOptions = new DWGExportOptions();
                lOptions.ExportOfSolids = SolidGeometry.ACIS;
                lOptions.TargetUnit = ExportUnit.Millimeter;
                // Internal coordinates are used rather than shared ones, and elements on non-plot
                // layers get the NPLT suffix on their layer names.
                lOptions.SharedCoords = false;
                lOptions.FileVersion = ACADVersion.R2013;
                lOptions.HideReferencePlane = true;
                lOptions.HideScopeBox = true;
                lOptions.HideUnreferenceViewTags = true;
                lOptions.MarkNonplotLayers = true;
                lOptions.NonplotSuffix = "NPLT";

                // The file name is the given base plus .dwg, so "Door_600" gives Door_600.dwg in
                // inExportFolder.
                inRevitFamily.Export(inExportFolder, inFileNameNoExtension + ".dwg", aViewIds, lOptions);
                lTransaction.RollBack();
            }
        }
        private View3D Get3dView(Document document)
        {
            FilteredElementCollector col = new FilteredElementCollector(document).OfClass(typeof(View3D));

            foreach (View3D v in col)
            {
                if (v.IsTemplate == false)
                {
                    return v;
                }
            }
            return null;
        }
    }
}
