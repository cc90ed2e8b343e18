/*
 * For each requested object, loads the model file at its ModelPath and fills the object's
 * definition and properties into the object info. It then extends the CAO id with the category and
 * the file version, and writes a JPEG thumbnail beside the file. Failures are collected per object
 * so the loop continues, and they are logged once as a single error entry. The signal is then
 * answered with Done(""), unless OnFailure has already cleared it.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Microsoft.WindowsAPICodePack.Shell;

using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
    public class GetModelInfoTask : Task
    {
        private string mId;
        private IEnumerable<BACObjectInfo> mObjects;
        private BACCallback.BACGetModelInfoSignal mSignal = null;

        public GetModelInfoTask(BACCallback.BACGetModelInfoSignal inSignal)
        {
            mSignal = inSignal;
            mObjects = inSignal.Objects;
            // Uses the signal's hash code, so each signal instance gives its own task id.
            mId = "GetModelInfoTask-" + mSignal.GetHashCode().ToString();
        }

        public override void Execute(UIApplication uiApp)
        {
            if (mSignal == null)
                return;

            using (new CultureScope(""))
            {
                BACExceptionMgr exceptionMgr = new BACExceptionMgr();
                foreach (BACObjectInfo objInfo in mObjects) //For each requested object
                {
                    try
                    {
                        // When the first reader returns an empty string, the format read through
                        // BasicFileInfo is used as the version.
                        string objRevitVersion = RevitFileInfo.GetRevitFileVersion(objInfo.ModelPath);
                        if (objRevitVersion == "")
                            objRevitVersion = BasicFileInfo.Extract(objInfo.ModelPath).Format;

                        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(objInfo.ModelPath, uiApp.Application);

                        if (obj != null)
                        {
                            obj.FillUboDefinition(objInfo);
                            // Passes true for the flag that the properties task takes from the
                            // signal's NeedRequestAllTypes.
                            obj.FillUboProperties(objInfo, true);

                            string objCategory;
                            if (obj.RvtCategory != null)
                                objCategory = ((BuiltInCategory)obj.RvtCategory.Id.IntegerValue).ToString();
                            else
                                objCategory = Utils.GetNullCategoryName(obj);

                            // Appends the category and the version with || separators. For
                            // example, CAO id abc for a door family becomes abc||OST_Doors||
                            // followed by the version string; objects without a category use the
                            // computed null-category name.
                            objInfo.CAOId = objInfo.CAOId + "||" + objCategory;
                            objInfo.CAOId = objInfo.CAOId + "||" + objRevitVersion;

                            // Takes the preview from the file and store it in the object info.

                            string imgData = "";
                            string currentObject = objInfo.ModelPath;
                            // Takes the Windows shell thumbnail of the file, which is encoded
                            // below as JPEG and then as base64.
                            Bitmap objectPreview = ShellFile.FromFilePath(currentObject).Thumbnail.ExtraLargeBitmap;

                            using (MemoryStream ms = new MemoryStream())
                            {
                                objectPreview.Save(ms, ImageFormat.Jpeg);
                                imgData = Convert.ToBase64String(ms.ToArray());
                            }
                            // The preview is written beside the file as a .preview, by replacing
                            // the file's extension; the file is opened to append, so a
                            // second run adds to an existing file.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(Path.ChangeExtension(currentObject, ".preview"), true, Encoding.Unicode))
                            {
                                sw.Write(imgData);
                                sw.Close();
                            }

                            obj.RvtId = objInfo.CAOId;
                            obj.RvtDefinitionId = objInfo.CAOId;// avoid recomputing GetName()
                        }
                    }
                    catch (Exception e)
                    {
                        // Recorded under the object's name, and the remaining objects are still
                        // processed.
                        exceptionMgr.AddException(e, objInfo.Name);
                    }
                }
                if (exceptionMgr.HasExceptions)
                {
                    string errorMsg = String.Format(RennoTor.Resources.ErrorDuringTaskExecution, Name());
                    errorMsg += "\r\n";
                    errorMsg += exceptionMgr.ToString("");

                    // The error is logged only and is not shown to the user.
                    GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "GetModelInfoTask : " + errorMsg);
                }
            }
            if (mSignal != null)
                mSignal.Done("");
        }

        public override string Id() { return mId; }

        public override string Name() { return RennoTor.Resources.TaskGetModelInfoName; }

        /// <summary>
        /// Answers the signal with the failure text and clears it, so Execute then returns early
        /// and sends no second Done.
        /// </summary>
        public override void OnFailure(string msg)
        {
            if (mSignal != null)
                mSignal.Done(msg);
            mSignal = null;
        }
    }
}
