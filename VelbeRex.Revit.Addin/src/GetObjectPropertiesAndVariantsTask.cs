using System;
using System.Diagnostics;
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
    public class GetObjectPropertiesAndVariantsTask : Task
    {
        private string mId;
        private IEnumerable<BACObjectInfo> mObjects;
        private BACCallback.BACGetPropertiesAndVariantSignal mSignal = null;

        // returns the string that identifies this task
        public override string Id() { return mId; }

        public override string Name() { return RennoTor.Resources.TaskGetObjectPropertiesAndVariantName; }

        public override void OnFailure(string msg)
        {
            if (mSignal != null)
                mSignal.Done(msg);
            mSignal = null;
        }

        // the constructor
        public GetObjectPropertiesAndVariantsTask(BACCallback.BACGetPropertiesAndVariantSignal inSignal)
        {
            mSignal = inSignal;
            mObjects = inSignal.Objects;
            mId = "GetObjectPropertiesAndVariantsTask-" + mSignal.GetHashCode().ToString();
        }

        //----------------------------------------------------------------------------
        // Task implementation
        //----------------------------------------------------------------------------
        public override void Execute(UIApplication uiApp)
        {
            if (mSignal == null)
                return;// This can happen and is non blocking

            using (new CultureScope(""))
            {
                BACExceptionMgr exceptionMgr = new BACExceptionMgr();
                //Go back to the DB to recover the objects using their ids.
                //We have to look in every opened documents, since the object can belong to another opened (non current document)
                foreach (BACObjectInfo objInfo in mObjects)
                {
                    // The time for each object is logged at Verbose level, including objects that
                    // failed or were not found.
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    string objectName = "";
                    string objectCategoryName = "";
                    try
                    {
                        Document doc = null;
                        // mSignal cannot be null here because Execute returns earlier; the test is
                        // kept inside the try so that any exception is caught per object.
                        if (mSignal != null) //This control cannot be done in a preliminary foreach loop, since we want to ignore the potential exceptions raised
                        {
                            doc = GlobalApplication.sDocManager.FindDocument(objInfo.DocumentId);
                        }
                        if (doc != null)
                        {
                            BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(doc, objInfo.CurrentCaoID);
                            if (obj != null)
                            {
                                objectName = obj.Name;
                                objectCategoryName = obj.RvtCategory == null ? Utils.GetNullCategoryName(obj) : obj.RvtCategory.Name;
                                obj.FillUboDefinition(objInfo);
                                // The flag from the signal chooses whether properties are read for
                                // all types or not.
                                obj.FillUboProperties(objInfo, mSignal.NeedRequestAllTypes);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        exceptionMgr.AddException(e, objInfo.Name);
                    }
                    stopWatch.Stop();
                    long perfTime = stopWatch.ElapsedMilliseconds;
                    GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, String.Format("GetObjectPropertiesAndVariantsTask : object {0} ({1} - {2}) takes {3} milliseconds", objectName, objInfo.CAOId, objectCategoryName, perfTime.ToString()));
                }

                if (exceptionMgr.HasExceptions)
                {
                    string errorMsg = String.Format(RennoTor.Resources.ErrorDuringTaskExecution, Name());
                    errorMsg += "\r\n";
                    errorMsg += exceptionMgr.ToString("");

                    GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "GetObjectPropertiesAndVariantsTask : " + errorMsg); //We don't alert the user since the task is send on each selection change and may raise often the message alert : this kind of error needs at least a debug message.
                }
            }
            if (mSignal != null)
                mSignal.Done("");
        }

        /// <summary>
        /// Storage types other than string, integer and double, such as element ids, map to kNone.
        /// </summary>
        private BACObjectProperty.EDataType RevitToBACDataType(StorageType inST)
        {
            if (inST == StorageType.String)
                return BACObjectProperty.EDataType.kDTString;
            else if (inST == StorageType.Integer)
                return BACObjectProperty.EDataType.kDTInteger;
            else if (inST == StorageType.Double)
                return BACObjectProperty.EDataType.kDTNumerical;
            else
                return BACObjectProperty.EDataType.kDTUndefined;
        }
    }
}
