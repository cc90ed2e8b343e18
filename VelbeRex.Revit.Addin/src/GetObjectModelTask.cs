/*
 * For each requested object, rebuilds the Revit object from its open document and current CAO id.
 * It sets a base64 preview on the object info, falling back to the bundled default picture, and
 * fills the object's model infos. Per-object errors are collected and shown to the user in one
 * message, and then the signal is answered with Done("").
 */
using System;
using System.IO;
using System.Reflection;

using Autodesk.Revit.UI;


namespace VelbeRex.Revit.Addin
{
    public class GetObjectModelTask : Task
    {
        private BACCallback.BACGetModelSignal mSignal = null;
        private string mId;

        // returns the string that identifies this task
        public override string Id() { return mId; }

        public GetObjectModelTask(BACCallback.BACGetModelSignal inSignal)
        {
            mSignal = inSignal;
            // The task id comes from the signal's hash code.
            mId = "GetObjectModelTask-" + mSignal.GetHashCode().ToString();
        }

        // returns the string that indicates this tasks name
        public override string Name() { return RennoTor.Resources.TaskGetObjectModelName; }

        // called from a task execution failure case
        public override void OnFailure(string msg)
        {
            if (mSignal != null)
                mSignal.Done(msg);
            mSignal = null;
        }

        public override void Execute(UIApplication uiApp)
        {
            BACExceptionMgr exceptionMgr = new BACExceptionMgr();
            foreach (BACObjectInfo objInfo in mSignal.Objects)
            {
                try
                {
                    // The document is found by the object's document id, and the result of that
                    // lookup is passed to the factory without a check.
                    BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(GlobalApplication.sDocManager.FindDocument(objInfo.DocumentId), objInfo.CurrentCaoID);

                    // Preview
                    string previewBase64Data = "";
                    try
                    {
                        if (obj != null)
                            previewBase64Data = obj.GetPreview();
                    }
                    catch (Exception)
                    {
                        // obj is non-null here, since GetPreview is only called when obj is set.
                        GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kWarning, "Cannot get preview for object " + obj.Name);
                    }

                    // Also reached when obj is null, so a missing object still gets the default
                    // picture.
                    if (previewBase64Data == "")
                    {
                        // default picture
                        string defaultPicPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\resources\\default-picture.png";
                        if (File.Exists(defaultPicPath))
                            previewBase64Data = Convert.ToBase64String(File.ReadAllBytes(defaultPicPath));
                    }

                    objInfo.Preview.SetImageBase64Data(previewBase64Data);

                    // FillUboModelInfos receives the whole signal as well as the object info.
                    if (obj != null)
                        obj.FillUboModelInfos(objInfo, mSignal);
                    else
                        GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "GetObjectModelTask : cannot find revit object from id");
                }
                catch (Exception e)
                {
                    exceptionMgr.AddException(e, objInfo.Name);
                }
            }
            if (exceptionMgr.HasExceptions)
            {
                string errorMsg = String.Format(RennoTor.Resources.ErrorDuringTaskExecution, Name());
                errorMsg += "\r\n";
                errorMsg += exceptionMgr.ToString("");
                // Unlike the document-objects and model-info tasks, this task displays errors to
                // the user instead of only logging them.
                GlobalApplication.sBacEngineMgr.DisplayErrorMsg(errorMsg);
            }
            mSignal.Done("");
        }
    }
}
