using System;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace VelbeRex
{
    public class TortaVan
    {
        private object mWrapper;
        // This object provides a callback interface shared with all Bacengine (native) components.
        // Id these components need to call a managed function, they must retreive this object,
        // cast it to IBACCallback interface, then call managed methods directly.
        // Don't forget to hold a strong reference on wrapper during all callback call.
        private object mCallbackCBWrapper;

        /// <summary>
        /// Set by Create and cleared by Destroy or a failed Create; Instance returns it, so only
        /// one manager is reachable at a time.
        /// </summary>
        private static TortaVan mSingleton;

        // Methods that must be implemented by client app.
        public BACCallback mCallback; // This object must stay alive until app has shutdown

        private TortaVan()
        {
        }

        /// <summary>
        /// Builds a one-argument handler that forwards the event payload plus the event name to a
        /// BACCallback wrapper method; it is public so BindEvents can find it through GetMethod.
        /// </summary>
        public System.Action<T1> CreateAction2<T1>(MethodInfo methodInfo, string eventName)
        {
            // Invoked on this TortaVan, so the method given must be callable with this as target and
            // take exactly (payload, event name).
            return p1 => { methodInfo.Invoke(this, new object[] { p1, eventName }); };
        }

        /// <summary>
        /// Subscribes one event of the native callback object to a named wrapper method, without a
        /// compile-time reference to the native event's delegate type.
        /// </summary>
        private void BindEvents(dynamic bacengineCB, String methodName, string eventType)
        {
            bacengineCB.GetType().GetEvents();

            // Returns null if the event name does not exist, and the next line then throws
            // NullReferenceException.
            EventInfo eventInfo = bacengineCB.GetType().GetEvent(eventType);

            MethodInfo invokeInfo = eventInfo.EventHandlerType.GetMethod("Invoke");
            MethodInfo callbackMethod = typeof(BACCallback).GetMethod(methodName);
           
            ParameterInfo[] parameters = invokeInfo.GetParameters();

            MethodInfo actionCreatorInfo = this.GetType().GetMethod("CreateAction2");
            // The generic argument list comes from the event delegate's parameters; CreateAction2
            // has one type parameter, so only single-parameter events can be bound.
            Type[] types = parameters.Select(o => o.ParameterType).ToArray();

            dynamic callback = actionCreatorInfo.MakeGenericMethod(types).Invoke(this, new object[] { callbackMethod, eventType });

            // The Action is rebound to the exact event delegate type because AddEventHandler
            // rejects a delegate of another type even with the same signature.
            Delegate delegateHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, callback.Target, callback.Method);

            eventInfo.AddEventHandler(bacengineCB, delegateHandler);
        }

        /*
            The COA xml that provides options is embedded in the assembly, tortavan load it automatically.
            Beware of the value of CAO, old CAO values can limit the availability of the functions in the plugins, "DataExch" can be a good choice as default value.
        */

        // As C# code cannot "reference" a C++ code, we must rely on an intermediate C# assembly and relfection (dynamic typing)
        // The idea is to minimize the amount of code necessary.
        public static TortaVan Create(BACCallback inCallback, string inCAO, string inVersion, EldeVex inLanguageCode)
        {
            Assembly tortavanAssembly = null;
            // Wrapper don't handle .NET classes
            tortavanAssembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), String.Format("mbacmgr_{0}.dll", Environment.Is64BitProcess ? "x64" : "Win32")));
            if (tortavanAssembly != null)
            {
                Type[] bacTypes = tortavanAssembly.GetTypes();

                // we create the callback type itself
                // Beware : The callback create a circular reference to TortaVan.
                //    If we don't free the C++ part with sequence : (tortavan ; callback), we diliberatly leak the callback (and so the mgr) because nobody know how to free it.
                object tortavanCB = null;
                // If several types carried this name the last one would win; the loop keeps
                // running after a match.
                for (int i = 0; i < bacTypes.Count(); i++)
                {
                    dynamic ass_type = tortavanAssembly.GetType(bacTypes[i].FullName);
                    if (ass_type.FullName == "BACManaged.BACCallback")
                    {
                        tortavanCB = Activator.CreateInstance(ass_type);
                    }
                }

                if (tortavanCB != null)
                {
                    // Every event must be bound before the native manager is created, as it may
                    // raise EngineIsReady or other signals during Create.
                    mSingleton = new TortaVan();
                    mSingleton.BindEvents(tortavanCB, "BacEngineIsReady_wrapper", "EngineIsReady");
                    mSingleton.BindEvents(tortavanCB, "BacEngineRequestQuit_wrapper", "EngineRequestQuit");
                    mSingleton.BindEvents(tortavanCB, "BacEngineSignalCommandFinished_wrapper", "EngineSignalCommandFinished");
                    mSingleton.BindEvents(tortavanCB, "GetDocumentObjects_wrapper", "GetDocumentObjects");
                    mSingleton.BindEvents(tortavanCB, "GetObjectPropertiesAndVariants_wrapper", "GetObjectPropertiesAndVariants");
                    mSingleton.BindEvents(tortavanCB, "GetObjectModel_wrapper", "GetObjectModel");
                    mSingleton.BindEvents(tortavanCB, "DownloadIsReady_wrapper", "DownloadIsReady");
                    mSingleton.BindEvents(tortavanCB, "ObjectUpdateAvailables_wrapper", "ObjectUpdateAvailables");
                    mSingleton.BindEvents(tortavanCB, "GetModelInfo_wrapper", "GetModelInfo");
                    mSingleton.BindEvents(tortavanCB, "GetModelPreview_wrapper", "GetModelPreview");
                    mSingleton.BindEvents(tortavanCB, "GenericSignal_wrapper", "GenericSignal");
                    mSingleton.BindEvents(tortavanCB, "GetModelToSynchronised_wrapper", "GetModelToSynchronised");
                    mSingleton.BindEvents(tortavanCB, "SelectObjectInstancesSignal_wrapper", "SelectObjectInstances");

                    // Create the tortavan core component
                    for (int i = 0; i < bacTypes.Count(); i++)
                    {
                        dynamic ass_type = tortavanAssembly.GetType(bacTypes[i].FullName);
                        if (ass_type.FullName == "IBACMgr")
                        {
                            // create the component and get back an initialised instance of the wrapper with our callback
                            MethodInfo meth_info = ass_type.GetMethod("Create");
                            // Without a static Create the search stops and the method falls
                            // through to return null.
                            if (meth_info == null)
                                break;

                            mSingleton.mCallback = inCallback;
                            // Argument order must match the native Create: callback object, CAO,
                            // version, language code.
                            mSingleton.mWrapper = meth_info.Invoke(null, new object[] { tortavanCB, inCAO, inVersion, inLanguageCode });
                            // Kept referenced so the callback object and its bound handlers stay
                            // alive for as long as the manager.
                            mSingleton.mCallbackCBWrapper = tortavanCB;

                            // initialise the localization too
                            for (int j = 0; j < bacTypes.Count(); j++)
                            {
                                dynamic local_ass_type = tortavanAssembly.GetType(bacTypes[j].FullName);
                                if (local_ass_type.FullName == "IBACLocalization")
                                {
                                    // Passes the Type itself, not an instance, because Localize is
                                    // invoked as a static member.
                                    BACLocalization.InternalInit(local_ass_type);
                                    break;
                                }
                            }

                            return mSingleton;
                        }
                    }
                }
            }
            // Reached when the callback type, IBACMgr or its Create is missing; clears any
            // half-built singleton so Instance returns null.
            mSingleton = null;
            return null;
        }

        public static TortaVan Instance
        {
            get { return mSingleton; }
        }

        // The actual CaoConfiguration class is part of the C++ code provided by the manager, it's a little fake class containing only
        // relevant information
        public BACCaoConfig CaoConfiguration
        {
            get
            {
                // Each read makes a new call into the native side and a new wrapper object; cache
                // the result when it is read repeatedly.
                return new BACCaoConfig(
                    this.mWrapper.GetType().InvokeMember("GetCaoConfiguration",
                        BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                        null,
                        this.mWrapper,
                        null));
            }
        }

        // You must call this method before the managed part end !
        // It will free the memory allocated by numerous calls to Create
        public void Destroy()
        {
            this.mWrapper.GetType().InvokeMember("Destroy",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                null);

            // After Destroy, Instance is null but this object still holds mWrapper; further calls
            // on it go to a destroyed native manager.
            mSingleton = null;
        }

        // Called when data model can't be loaded. Exemple : there is no active Social ID.
        // Note that it doesn't trigger the BacEngineRequestQuit callback
        public void Start()
        {
            mWrapper.GetType().InvokeMember("Start",
                                    BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                                    null,
                                    mWrapper,
                                    null);
        }

        // Called when user want to leave the application.
        // Note that it doesn't trigger the BacEngineRequestQuit callback
        public void Close()
        {
            mWrapper.GetType().InvokeMember("Close",
                        BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                        null,
                        mWrapper,
                        null);
        }


        public void DisplayErrorMsg(string inMsg)
        {
            mWrapper.GetType().InvokeMember("DisplayErrorMsg",
                        BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                        null,
                        mWrapper,
                        new object[] { inMsg });
        }

        public bool IsExternalApplicationRunning()
        {
            // Unboxing cast: throws if the native method returns null or a non-bool.
            return (bool)mWrapper.GetType().InvokeMember("IsExternalApplicationRunning",
                        BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                        null,
                        mWrapper,
                        null);
        }

        // For demo purpose : Crash() allow the user to simulate a host-app crash
        public void Crash()
        {
            mWrapper.GetType().InvokeMember("Crash",
                    BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                    null,
                    mWrapper,
                    null);
        }

        // Purpose : ask the manager to display the panel
        // If CAO hasn't been set yet, select the wizard to be displayed
        public void Display()
        {
            mWrapper.GetType().InvokeMember("Display",
                    BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                    null,
                    mWrapper,
                    null);
        }

        // Purpose : ask the manager to select a collection of object, base on a criteria defined in COA xml
        public void Download()
        {
            mWrapper.GetType().InvokeMember("Download",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                null);
        }

        // Create or update object in Social Data Space model
        // The component will relay a signal "DownloadIsReady"...
        public void DataDownload(string inDocumentId, string[] inCAOObjectsIds, Boolean showSets)
        {
            mWrapper.GetType().InvokeMember("DataDownload",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId, inCAOObjectsIds, showSets });
        }

        public void DocumentOpened(string inDocumentId, string inDocumentName)
        {
            mWrapper.GetType().InvokeMember("DocumentOpened",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId, inDocumentName });
        }

        public void DocumentClosed(string inDocumentId)
        {
            mWrapper.GetType().InvokeMember("DocumentClosed",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId });
        }

        // Signal the manager that the document has been modified since last Upload or DocumentOpened
        public void DocumentChanged(string inDocumentId)
        {
            mWrapper.GetType().InvokeMember("DocumentChanged",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId });
        }

        /// <summary>
        /// Empty strings as defaults are passed through unchanged, so the native side receives all
        /// three arguments on every call.
        /// </summary>
        public void ShowObject(string inBACObjectId, string inBACVariantId = "", string inBACLinkedVariantIds = "")
        {
            mWrapper.GetType().InvokeMember("ShowObject",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inBACObjectId, inBACVariantId, inBACLinkedVariantIds });
        }

        // Purpose : ask the manager to Upload a Social Data Space instance in a publish state
        public void Upload(String inDocumentId, String[] inCAOObjectsIds)
        {
            mWrapper.GetType().InvokeMember("Upload",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId, inCAOObjectsIds });
        }

        // Purpose : ask the manager to select a collection of object, base on a criteria defined in COA xml
        public void Match(string inDocumentId, string inObjectCAOId)
        {
            mWrapper.GetType().InvokeMember("Match",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId, inObjectCAOId });
        }

        public void Update(string inDocumentId, string[] inObjectIds)
        {
            mWrapper.GetType().InvokeMember("Update",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId, inObjectIds });
        }

        public void SendCommand(string inCommandName, string inDocumentId, string[] inParameters, Boolean commandSyncAvailable = false)
        {
            // All four arguments are always sent, including the default false for
            // commandSyncAvailable, since reflection does not fill optional parameters.
            mWrapper.GetType().InvokeMember("SendCommand",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inCommandName, inDocumentId, inParameters , commandSyncAvailable});
        }

        public BACDeveloperTools DeveloperTools { 
            get
            {
                // Each read asks the native manager again and wraps the result in a new tools
                // object.
                return new BACDeveloperToolsCreator(mWrapper.GetType().InvokeMember("GetDeveloperTools",
                      BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                      null,
                      mWrapper,
                      new object[] { }));
            }
        }

        public BACCreationTools CreationTools
        {
            get
            {
                // As with DeveloperTools, a new wrapper is created on every read.
                return new BACCreationToolsCreator(mWrapper.GetType().InvokeMember("GetCreationTools",
                      BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                      null,
                      mWrapper,
                      new object[] { }));
            }
        }

        public void DisplaySettings()
        {
            mWrapper.GetType().InvokeMember("DisplaySettings",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { });
        }

        // Purpose : ask the manager to Upstream a Social Data Space instances
        public void Upstream(string inDocumentId, string[] inCAOObjectsIds)
        {
            mWrapper.GetType().InvokeMember("Upstream",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inDocumentId, inCAOObjectsIds });
        }
    }
}
