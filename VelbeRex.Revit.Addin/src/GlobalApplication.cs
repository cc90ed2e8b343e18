using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Shapes;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;

using Autodesk.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;


#if RVT2025 || RVT2026
using System.Threading.Tasks;
#endif

namespace VelbeRex.Revit.Addin
{
    class GlobalApplication
    {
        // Attributs
        public static string mRevitPluginVersionNumber = "3.7.3";

        public static Config sConfig = null;

        public static UIApplication sUIApp;
        public static Document sCurrentDoc {
            get {
                if (sUIApp != null
                    && sUIApp.ActiveUIDocument != null) {
                        return sUIApp.ActiveUIDocument.Document;
                    }
                return null;
            }
        }

        public static RevitDocumentManager sDocManager = null;

        // Global parameters a system family reports when it holds them, matched by English name
        // (and GUID for shared ones); none are configured, so the list stays empty.
        public class VelbeRexParam
        {
            public string mNameEN;
            public string mGuid;
        }
        public static List<VelbeRexParam> sVelbeRexRevitParameters = new List<VelbeRexParam>();

        private static BacEngineCallback sBacEngineCallback = new BacEngineCallback();
        public static TortaVan sBacEngineMgr = null;

        public static bool sSettingsDialogDisplayed = false;
        public static bool sApplicationAvailable = true;

#region Thread variables
        private static object mCS = new object();
        static private bool mWorkFinished = false;
        public static bool sThreadWorksFinished
        {
            get { lock (mCS) { return mWorkFinished; }}
            set { lock (mCS) { mWorkFinished = value; }}
        }

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        // Constructeurs
        public GlobalApplication()
        {
        }

        // Methods
        public static void Init(UIControlledApplication application)
        {
            sConfig = new Config();
            sConfig.InitConfig(application.ControlledApplication.Language);
            sDocManager = new RevitDocumentManager(application);
        }
        public static void Start(UIControlledApplication application)
        {            
            sBacEngineMgr = VelbeRex.TortaVan.Create(sBacEngineCallback, "Revit", application.ControlledApplication.VersionNumber, sConfig.CurrentLanguage);
            sBacEngineMgr.CaoConfiguration.NeedIdlingCAO = true;
            sBacEngineMgr.CaoConfiguration.PseudoSyncMode = true;

            sBacEngineMgr.CaoConfiguration.AddSupportedFileDefinition("*.rfa", "Revit Family File", true, true);
            sBacEngineMgr.CaoConfiguration.AddSupportedFileDefinition("*.rvt", "Revit Project File", true, true);
            sBacEngineMgr.CaoConfiguration.AddSupportedFileDefinition("*.rte", "Revit Project Template File", true, true);
            sBacEngineMgr.CaoConfiguration.AddSupportedFileDefinition("*.ifc", "IFC File", true, true);
            sBacEngineMgr.CaoConfiguration.AddSupportedFileDefinition("*.obj", "Obj File", false, true);

            sBacEngineMgr.DeveloperTools.LogPrecision = VelbeRex.BACDeveloperTools.eLogPrecision.kStandard;
            System.Threading.Thread initAPIConfiguration = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ThreadWorks));
            initAPIConfiguration.Start();

            ExternalApplication.sPluginInitialised = true;
        }

        private static void ThreadWorks(Object data)
        {
            sThreadWorksFinished = false;
            sBacEngineMgr.Start();
        }

        public static void Stop()
        {
            if (sBacEngineMgr != null) {
                sBacEngineMgr.Destroy();
                sBacEngineMgr = null;
            }

            VelbeRex.Revit.Addin.Properties.Settings.Default.Save();
            ExternalApplication.sPluginInitialised = false;
        }
        public static string AssemblyPathname()
        {
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            return System.IO.Path.GetDirectoryName(uri.LocalPath);
        }
        public static string ResourcesMappingsDirectory()
        {
            return AssemblyPathname() + "\\resources\\";
        }
        public static string ResourcesDirectory()
        {
            return AssemblyPathname() + "\\resources";
        }
        public static bool IsInternetAvailable()
        {
            int Desc;
            return InternetGetConnectedState(out Desc, 0);
        }
#endregion

        #region tasks
        public class UpdateUITaskWorkarround : Task
        {
                private bool mStopGlobalActionAtEnd;
                private BACCallback.BACEngineCommandFinishedSignal mSignal;
                public UpdateUITaskWorkarround(BACCallback.BACEngineCommandFinishedSignal inSignal, bool inStopGlobalActionAtEnd = true) { mSignal = inSignal; mStopGlobalActionAtEnd = inStopGlobalActionAtEnd; }
                public override void Execute(UIApplication uiApp)
                {
                    if (sBacEngineMgr != null)
                        sBacEngineMgr.DeveloperTools.AddLogEntry(VelbeRex.BACDeveloperTools.eLogEntry.kMessage, "UpdateUITaskWorkarround.Execute 1");

                    if (uiApp.ActiveUIDocument != null 
                        && uiApp.ActiveUIDocument.ActiveView != null)
                    {
                        List<ElementId> elementsIds = uiApp.ActiveUIDocument.Selection.GetElementIds().ToList<ElementId>();
                        using (VelbeRex.Revit.Addin.Tools.BACTransaction tr = new VelbeRex.Revit.Addin.Tools.BACTransaction(uiApp.ActiveUIDocument.Document, "Bim&Co update ui", true))
                        {
                            try
                            {
                                tr.Start();
                                if (uiApp.ActiveUIDocument.Document.ProjectInformation != null)
                                    uiApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { uiApp.ActiveUIDocument.Document.ProjectInformation.Id });
                                else
                                    uiApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { uiApp.ActiveUIDocument.Document.OwnerFamily.Id });
                                tr.Commit();
                            }
                            catch
                            {
                                tr.RollBack();
                            }
                        }
                        using (VelbeRex.Revit.Addin.Tools.BACTransaction tr = new VelbeRex.Revit.Addin.Tools.BACTransaction(uiApp.ActiveUIDocument.Document, "Bim&Co update ui", true))
                        {
                            try
                            {
                                tr.Start();
                                uiApp.ActiveUIDocument.Selection.SetElementIds(elementsIds);
                                tr.Commit();
                            }
                            catch
                            {
                                tr.RollBack();
                            }
                        }
                    }

                    if (sBacEngineMgr != null
                        && mStopGlobalActionAtEnd)
                    sBacEngineMgr.DeveloperTools.StopGlobalCommand();
                    if (mSignal != null)
                        mSignal.Done("");
                    mSignal = null;
                }

                public override string Name()
                {
                    return "Update UI Task Workarround";
                }
                public override string Id()
                {
                    return "UpdateUITaskWorkarroud";
                }
                public override void OnFailure(string msg)
                {
                    if (mSignal != null)
                        mSignal.Done(msg);
                    mSignal = null;
                }
        }
#endregion
                
    }

#region BaseCommand
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)] 
    public class BACDravanorCommand : BACCommandeBase
    {
        public override bool NeedSynchrone() { return true; }
        public override Result BACExecute(UIApplication uiApp)
        {
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            List<string> parameters = new List<string>();
            parameters.Add("dravanor");
            GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("manufacturer");
            GlobalApplication.sBacEngineMgr.SendCommand("manufacturer_sync", RevitDocumentManager.GetDocumentId(uiDoc.Document), parameters.ToArray(), false);
            return Result.Succeeded;
        }

        public class Availability : BACAvailabilityBase
        {
            public override bool NeedSynchrone() { return true; }
            public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
            {
                if (!ExternalApplication.sPluginInitialised)
                    return false;
                if (a.ActiveUIDocument != null)
                    return true;
                ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdManufacturerDravanor);
                return false;
            }
        }
    }
#endregion
}
