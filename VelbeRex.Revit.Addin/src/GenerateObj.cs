/*
 * Exports a family's 3D view to an OBJ file through a custom export context and packages the
 * result as a zip. Export creates a temporary subfolder and runs SaveAs3DFile inside a transaction
 * that is then rolled back, so the view changes made for the export are undone. It then zips the
 * subfolder into the export folder and deletes the subfolder in a finally block. SaveAs3DFile sets
 * family preview visibility, hides the family's host element and drives Revit's CustomExporter
 * with a BACExportContext wrapping a BACExporterObj.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using VelbeRex.Revit.Addin.Tools;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using VelbeRex.Revit.Addin.Tools.Export;
using System.IO;
using Autodesk.Revit.DB.Structure;
using System.IO.Compression;

namespace VelbeRex.Revit.Addin
{
    class GenerateObj
    {
        private const string TMP_SUBFOLDER = "/tmp/";

        public void Export(Document inRevitFamily, string inExportFolder, string inFileNameNoExtension, ref GenerateExportTools inOutGenerateExportTools, bool previewVisibility)
        {
            if (inRevitFamily == null)
            {
                throw new Exception("OBJ Export : inRevitFamily is null, we cannot export.");
            }
            // On crée un dossier temporaire
            string lFolderTemp = inExportFolder + TMP_SUBFOLDER;
            if (!Directory.Exists(lFolderTemp))
            {
                Directory.CreateDirectory(lFolderTemp);
            }
            try
            {
                // On crée une transaction sur le document pour exporter les géométries qui se trouvent sur la vue 3d
                using (Transaction lTransaction = new Transaction(inRevitFamily))
                {
                    lTransaction.Start("Export OBJ");
                    SaveAs3DFile(lFolderTemp, inFileNameNoExtension + ".obj", inRevitFamily, new BACExporterObj(inRevitFamily), inOutGenerateExportTools, previewVisibility);
                    // Rolling back discards the temporary hide and any other model change made
                    // during the export; the OBJ written to disk is kept.
                    lTransaction.RollBack();
                }
                // Zips the whole temporary folder, so every file written into it ends up in
                // <name>.zip. ZipFile.CreateFromDirectory throws if that zip already exists.
                ZipFile.CreateFromDirectory(lFolderTemp, Path.Combine(inExportFolder, inFileNameNoExtension + ".zip"));
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // On supprime le dossier temporaire
                Directory.Delete(lFolderTemp, true);
            }
        }

        /// <summary>
        /// Returns ERROR_CAN_NOT_LOAD_RFA for a null document, ERROR_CAN_NOT_LOAD_3D_VIEW when the
        /// document has no non-template 3D view, and SUCCESS after the exporter has run.
        /// </summary>
        public int SaveAs3DFile(string inFolder, string inFilename, Document inRevitFamily, IBACExporter BacExporter, GenerateExportTools inOutGenerateExportTools, bool previewVisibility)
        {
            if (inRevitFamily != null)
            {
                // On va maintenant chercher la vue 3D que nous allons exporter
                View3D view3D = Get3dView(inRevitFamily);
                if (view3D != null)
                {
                    // On crée maintenant le gestionnaire d'export
                    BACExportContext context = new BACExportContext(inRevitFamily, BacExporter);
                    // Paths are joined by plain concatenation, so inFolder must end with a
                    // separator. For example, "C:/out" + "/tmp/" + "chair.obj" gives
                    // "C:/out/tmp/chair.obj".
                    context.Filename = inFolder + inFilename;
                    context.TextureFolder = inFolder;
                    context.Scale = 1;

                    if (view3D != null)
                    {
                        // These are static settings on TemporaryViewModes rather than properties
                        // of this view, and they are set before the exporter reads the view.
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

                        CustomExporter customExporter = new CustomExporter(inRevitFamily, context);
                        customExporter.IncludeGeometricObjects = false;
                        // With ShouldStopOnError false, an error raised while processing an
                        // element does not stop the export.
                        customExporter.ShouldStopOnError = false;
                        // export!!!
                        customExporter.Export(view3D);
                    }
                    else
                    {
                        return GenerateExportTools.ERROR_CAN_NOT_LOAD_3D_VIEW;
                    }
                }
                else
                {
                    return GenerateExportTools.ERROR_CAN_NOT_LOAD_3D_VIEW;
                }
                return GenerateExportTools.SUCCESS;
            }
            return GenerateExportTools.ERROR_CAN_NOT_LOAD_RFA;
        }

        /// <summary>
        /// Returns the first non-template 3D view in collector order, or null when the document is
        /// null or has no such view.
        /// </summary>
        private View3D Get3dView(Document inRevitFamily)
        {
            if (inRevitFamily != null)
            {
                //On va récupérer la vue 3D du document, elle sera utile lors de l'export OBJ car la vue sert de filtre lors de l'export
                FilteredElementCollector collector = new FilteredElementCollector(inRevitFamily);
                ICollection<Element> collection = collector.OfClass(typeof(View3D)).ToElements();
                foreach (View3D v in collection)
                    if (!v.IsTemplate)
                        return v;
            }
            return null;
        }
    }
}
