using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using AutoCAD.Utils;
using VelbeRex;

namespace AutoCAD
{
    /// <summary>
    /// The plug-in's start: AutoCAD creates this class when it loads the assembly, calls Initialize
    /// then, and Terminate when it closes.
    /// </summary>
    public class AutoCAD : IExtensionApplication
    {
        /// <summary>
        /// Sent to the engine as the only argument of the "sendversionnumber" command once the
        /// engine reports ready.
        /// </summary>
        public static string PLUGIN_VERSION = "1.0.0";

        private TaskProcessor taskProcessor;

        public BACEngine mBACEngine;

        public VelberexRibbonBuilder mVelberexRibbonBuilder;

        public static AutoCAD Instance
        {
            get; private set;
        }

        public void Initialize()
        {
            Instance = this;

            // The build writes System.Resources.Extensions 4.0.0.0 into the plug-in's resources; AutoCAD has
            // no redirect to the version installed beside the plug-in, so it is loaded from there.
            AppDomain.CurrentDomain.AssemblyResolve += LoadResourceReaderBesidePlugIn;

            // The callback must exist before TortaVan.Create, which takes it as an argument.
            mBACEngine = new BACEngine();
            mBACEngine.mCB = new BACEngineCallback();
            mBACEngine.mMgr = TortaVan.Create(mBACEngine.mCB, "AutoCAD", Application.Version.ToString(), ResourcesUtils.GetLocales());
            mBACEngine.mMgr.CaoConfiguration.PseudoSyncMode = true;
            mBACEngine.mMgr.CaoConfiguration.NeedIdlingCAO = true;

            // The engine-ready signal reads the ribbon builder, so it exists before the engine starts.
            mVelberexRibbonBuilder = new VelberexRibbonBuilder();

            mBACEngine.mMgr.Start();

            // Drawing work from engine signals is done only here, on AutoCAD's idle event, through
            // the task queue.
            Application.Idle += Application_Idle;

            mVelberexRibbonBuilder.Build();
        }

        private static Assembly LoadResourceReaderBesidePlugIn(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            string path = Path.Combine(Path.GetDirectoryName(typeof(AutoCAD).Assembly.Location), name + ".dll");
            return name == "System.Resources.Extensions" && File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }

        public void Terminate()
        {
            mBACEngine.mMgr.Close();
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            // Runs at most one queued task per idle call, against whichever drawing is active then.
            TaskProcessor.Process(Application.DocumentManager.MdiActiveDocument);
        }

        /// <summary>
        /// Lazily creates the single processor shared by all engine callbacks.
        /// </summary>
        public TaskProcessor TaskProcessor
        {
            get
            {
                if (taskProcessor == null)
                    taskProcessor = new TaskProcessor();
                return taskProcessor;
            }
        }
    }
}
