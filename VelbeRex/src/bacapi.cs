/*
 * Wraps objects from an engine that this code reaches only through reflection. Most members look
 * up a method by name on the wrapped object's runtime type and invoke it, so an absent name shows
 * up only as an exception at call time. BACCallback turns each engine notification into a typed
 * signal. A static _wrapper method receives the engine's sender and builds the signal through a
 * nested Creator subclass, the only way past the protected constructor. It then either raises the
 * matching event on TortaVan.Instance.mCallback or, when nothing listens, calls Done on the signal
 * at once; a handler that receives a signal must call Done itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace VelbeRex
{
	#region bac_callback

	/// <summary>
	/// Holds one event per engine notification. The static _wrapper methods read and raise these
	/// events on TortaVan.Instance.mCallback, which the language allows only because the field-like
	/// events are declared in this same class.
	/// </summary>
	public class BACCallback
	{
		/// <summary>
		/// BACDownloadIsReadySignal.Type casts the engine's value straight to this enum, so these
		/// numbers must match the engine's. A value outside 0 to 10 becomes an unnamed enum value
		/// rather than an error.
		/// </summary>
		public enum DownloadType
		{
			kQuickDownload = 0,
			kSmartDownload = 1,
			kDataDownload = 2,
			kPropertiesUpdate = 3,
			kObjectUpdate = 4,
			kImportProperties = 5,
			kObjectIdsUpdate = 6,
			kGenerateExport = 7,
			kOpenFile = 8,
			kUnknow = 9,
			kObjectUpdate2 = 10
		};
		
		/// <summary>
		/// Thin handle on the engine's sender object; each member forwards by name to that object
		/// and nothing is stored locally.
		/// </summary>
		public class BACEngineIsReadySignal
		{
		    private object			mWrapper;
		    
		    /// <summary>
		    /// Protected so that only the private Creator subclass below can build an instance,
		    /// which keeps construction inside BACCallback.
		    /// </summary>
		    protected BACEngineIsReadySignal(object inWrapper)
		    { mWrapper = inWrapper; }
		    
			public void						Done(string inErrorString="") 
			{ 
				// Passes the error text through unchanged; the default empty string is what the
				// wrapper sends when no handler is attached.
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
			public bool						IsCommandEnabled(string inCommandName)
			{
				// The unboxing cast needs the engine method to return a bool; any other type
				// throws InvalidCastException.
				return (bool)mWrapper.GetType().GetMethod("IsCommandEnabled").Invoke(mWrapper, new object[]{inCommandName});
			}
		}
		/// <summary>
		/// Exists only to expose the protected base constructor to the static wrapper below.
		/// </summary>
		private class BACEngineIsReadySignalCreator: BACEngineIsReadySignal
		{
			public BACEngineIsReadySignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event BacEngineIsReadyHandler	BacEngineIsReady;
		/// <summary>
		/// Entry point called with the engine's sender; args is not used. With no callback object
		/// or no subscriber, the signal is finished at once with an empty error, so Done is still
		/// reached on that path. Otherwise the subscriber gets the signal and calling Done is its
		/// job.
		/// </summary>
		public static void						BacEngineIsReady_wrapper(object sender, object args)
		{
			var signal = new BACEngineIsReadySignalCreator(sender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.BacEngineIsReady==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.BacEngineIsReady(signal);
		}

		public delegate void					BacEngineIsReadyHandler(BACEngineIsReadySignal inSignal);

		public class 							BACEngineRequestQuitSignal
		{
		    private object mWrapper;
		    
		    protected BACEngineRequestQuitSignal(object inWrapper)
		    { mWrapper = inWrapper; }

			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACEngineRequestQuitSignalCreator: BACEngineRequestQuitSignal
		{
			public BACEngineRequestQuitSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event BacEngineRequestQuitHandler BacEngineRequestQuit;
		/// <summary>
		/// Same dispatch as BacEngineIsReady_wrapper, applied to the quit request signal.
		/// </summary>
		public static void						BacEngineRequestQuit_wrapper(object sender, object args)
		{
			var signal = new BACEngineRequestQuitSignalCreator(sender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.BacEngineRequestQuit==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.BacEngineRequestQuit(signal);
		}
		public delegate void					BacEngineRequestQuitHandler(BACEngineRequestQuitSignal inSignal);

		public class 							BACEngineCommandFinishedSignal
		{
		    private object mWrapper;
		    
		    protected BACEngineCommandFinishedSignal(object inWrapper)
		    { mWrapper = inWrapper; }
		    	
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACEngineCommandFinishedSignalCreator: BACEngineCommandFinishedSignal
		{
			public BACEngineCommandFinishedSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event BacEngineSignalCommandFinishedHandler BacEngineSignalCommandFinished;
		/// <summary>
		/// Same dispatch as BacEngineIsReady_wrapper, applied to the command-finished signal.
		/// </summary>
		public static void						BacEngineSignalCommandFinished_wrapper(object sender, object args)
		{
			var signal = new BACEngineCommandFinishedSignalCreator(sender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.BacEngineSignalCommandFinished==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.BacEngineSignalCommandFinished(signal);
		}
		public delegate void					BacEngineSignalCommandFinishedHandler(BACEngineCommandFinishedSignal inSignal);

		public class 							BACGetDocumentObjectsSignal
		{
		    private object mWrapper;
		    
		    protected BACGetDocumentObjectsSignal(object inWrapper)
		    { mWrapper = inWrapper; }
		    	
			/// <summary>
			/// Builds a new BACDocument around GetDocument's result on every read, so two reads
			/// return distinct wrapper objects.
			/// </summary>
			public BACDocument					Document
			{
				get 
				{ 
					return new BACDocumentCreator(mWrapper.GetType().GetMethod("GetDocument").Invoke(mWrapper, null));
				}
			}
		
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACGetDocumentObjectsSignalCreator: BACGetDocumentObjectsSignal
		{
			public BACGetDocumentObjectsSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							GetDocumentObjectsHandler GetDocumentObjects;
		public static void						GetDocumentObjects_wrapper(object osender, object args)
		{
			var signal = new BACGetDocumentObjectsSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GetDocumentObjects==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GetDocumentObjects(signal);
		}
		public delegate void					GetDocumentObjectsHandler(BACGetDocumentObjectsSignal inSignal);

		public class 							BACGetPropertiesAndVariantSignal
		{
		    private object mWrapper;
            private List<BACObjectInfo> mObjects;
		    
		    /// <summary>
		    /// Reads all object infos once, at construction. GetNbObjects gives the count, and
		    /// GetObjectInfo is called for each index from 0 to count-1; the list itself does not
		    /// change afterwards.
		    /// </summary>
		    protected BACGetPropertiesAndVariantSignal(object inWrapper)
		    { 
                mWrapper = inWrapper;
                mObjects = new List<BACObjectInfo>();
                // The (uint) unboxing needs the engine to return exactly a uint; a count of 0
                // leaves Objects empty and skips the loop.
                uint nbObjects = (uint)mWrapper.GetType().GetMethod("GetNbObjects").Invoke(mWrapper, null);
                for (uint ii=0; ii<nbObjects; ++ii) {
                    mObjects.Add(new BACObjectInfoCreator(mWrapper.GetType().GetMethod("GetObjectInfo").Invoke(mWrapper, new object[]{ii})));
                }
            }
            
		    /// <summary>
		    /// Returns the same list on every read, in engine index order.
		    /// </summary>
		    public IEnumerable<BACObjectInfo>	Objects
		    { get { return mObjects; } }
		    	
			/// <summary>
			/// Not cached: each read asks the engine again.
			/// </summary>
			public bool							NeedRequestAllTypes { get { return (bool)mWrapper.GetType().GetMethod("NeedRequestAllTypes").Invoke(mWrapper, null); } }
			
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACGetPropertiesAndVariantSignalCreator: BACGetPropertiesAndVariantSignal
		{
			public BACGetPropertiesAndVariantSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							GetObjectPropertiesAndVariantsHandler GetObjectPropertiesAndVariants;
		public static void						GetObjectPropertiesAndVariants_wrapper(object osender, object args)
		{
			var signal = new BACGetPropertiesAndVariantSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GetObjectPropertiesAndVariants==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GetObjectPropertiesAndVariants(signal);
		}
		public delegate void					GetObjectPropertiesAndVariantsHandler(BACGetPropertiesAndVariantSignal inSignal);

		/// <summary>
		/// Carries object infos, their creation data and an output folder path, all of which the
		/// handler reads before calling Done.
		/// </summary>
		public class 							BACGetModelSignal
		{
		    private object mWrapper;
            private List<BACObjectInfo> mObjects;
            private List<BACObjectCreation> mObjectCreations;
		    
		    /// <summary>
		    /// Makes two passes over the same count: first the infos, then the creations.
		    /// </summary>
		    protected BACGetModelSignal(object inWrapper)
		    { 
                mWrapper = inWrapper;
                mObjects = new List<BACObjectInfo>();
                mObjectCreations = new List<BACObjectCreation>();
                uint nbObjects = (uint)mWrapper.GetType().GetMethod("GetNbObjects").Invoke(mWrapper, null);
                for (uint ii=0; ii<nbObjects; ++ii) {
                    mObjects.Add(new BACObjectInfoCreator(mWrapper.GetType().GetMethod("GetObjectInfo").Invoke(mWrapper, new object[]{ii})));
                }
                // This pass keeps a null entry wherever the engine returns no creation, so
                // ObjectCreations stays aligned by index with Objects. With three objects where
                // only the second has none, ObjectCreations is [c0, null, c2].
                for (uint ii=0; ii<nbObjects; ++ii) {
                    object oc = mWrapper.GetType().GetMethod("GetObjectCreation").Invoke(mWrapper, new object[]{ii});
                    mObjectCreations.Add(oc == null?null:new BACObjectCreationCreator(oc));
                }
            }
            
		    public IEnumerable<BACObjectInfo>	Objects
		    { get { return mObjects; } }

		    public IEnumerable<BACObjectCreation>	ObjectCreations
		    { get { return mObjectCreations; } }
		    	
			/// <summary>
			/// Read from the engine on each access; the as cast gives null if the engine returns
			/// anything other than a string.
			/// </summary>
			public string						OutputFolderPath	{ get { return mWrapper.GetType().GetMethod("GetOutputFolderPath").Invoke(mWrapper, null) as string; } }

			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACGetModelSignalCreator: BACGetModelSignal
		{
			public BACGetModelSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							GetObjectModelHandler GetObjectModel;
		public static void						GetObjectModel_wrapper(object osender, object args)
		{
			var signal = new BACGetModelSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GetObjectModel==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GetObjectModel(signal);
		}
		public delegate void					GetObjectModelHandler(BACGetModelSignal inSignal);

		public class 							BACDownloadIsReadySignal
		{
		    private object mWrapper;
            private List<BACObjectCreation> mObjects;
		    
		    /// <summary>
		    /// Wraps each creation the engine returns for indexes 0 to count-1, once, at
		    /// construction.
		    /// </summary>
		    protected BACDownloadIsReadySignal(object inWrapper)
		    { 
                mWrapper = inWrapper;
                mObjects = new List<BACObjectCreation>();
                uint nbObjects = (uint)mWrapper.GetType().GetMethod("GetNbObjects").Invoke(mWrapper, null);
                for (uint ii=0; ii<nbObjects; ++ii) {
                    mObjects.Add(new BACObjectCreationCreator(mWrapper.GetType().GetMethod("GetObjectCreation").Invoke(mWrapper, new object[]{ii})));
                }
            }
            
		    /// <summary>
		    /// Asked from the engine on each read. The unboxing cast needs a boxed int or
		    /// DownloadType.
		    /// </summary>
		    public DownloadType					Type => (DownloadType)mWrapper.GetType().GetMethod("GetDownloadType").Invoke(mWrapper, null);
		    
		    public IEnumerable<BACObjectCreation>	Objects => mObjects;
		    	
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		/// <summary>
		/// Internal rather than private, so that BACDeveloperTools.ReadBundleCAO can build this
		/// signal from outside BACCallback.
		/// </summary>
		internal class							BACDownloadIsReadySignalCreator: BACDownloadIsReadySignal
		{
			public BACDownloadIsReadySignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							DownloadIsReadyHandler DownloadIsReady;
		public static void						DownloadIsReady_wrapper(object osender, object args)
		{
			var signal = new BACDownloadIsReadySignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.DownloadIsReady==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.DownloadIsReady(signal);
		}
		public delegate void DownloadIsReadyHandler(BACDownloadIsReadySignal inSignal);

		public class 							BACObjectUpdateAvailablesSignal
		{
		    private object			mWrapper;
		    
		    protected BACObjectUpdateAvailablesSignal(object inWrapper)
		    { mWrapper = inWrapper; }
		    	
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACObjectUpdateAvailablesSignalCreator: BACObjectUpdateAvailablesSignal
		{
			public BACObjectUpdateAvailablesSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							ObjectUpdateAvailablesHandler ObjectUpdateAvailables;
		public static void						ObjectUpdateAvailables_wrapper(object osender, object args)
		{
			var signal = new BACObjectUpdateAvailablesSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.ObjectUpdateAvailables==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.ObjectUpdateAvailables(signal);
		}
		public delegate void					ObjectUpdateAvailablesHandler(BACObjectUpdateAvailablesSignal inSignal);

		/// <summary>
		/// Takes the same object-info snapshot as BACGetPropertiesAndVariantSignal, but makes no
		/// extra engine queries.
		/// </summary>
		public class 							BACGetModelInfoSignal
		{
		    private object mWrapper;
            private List<BACObjectInfo> mObjects;
		    
		    protected BACGetModelInfoSignal(object inWrapper)
		    { 
                mWrapper = inWrapper;
                mObjects = new List<BACObjectInfo>();
                uint nbObjects = (uint)mWrapper.GetType().GetMethod("GetNbObjects").Invoke(mWrapper, null);
                for (uint ii=0; ii<nbObjects; ++ii) {
                    mObjects.Add(new BACObjectInfoCreator(mWrapper.GetType().GetMethod("GetObjectInfo").Invoke(mWrapper, new object[]{ii})));
                }
            }
            
		    public IEnumerable<BACObjectInfo>	Objects
		    { get { return mObjects; } } 
		    	
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACGetModelInfoSignalCreator: BACGetModelInfoSignal
		{
			public BACGetModelInfoSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							GetModelInfoHandler GetModelInfo;
		public static void						GetModelInfo_wrapper(object osender, object args)
		{
			var signal = new BACGetModelInfoSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GetModelInfo==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GetModelInfo(signal);
		}
		public delegate void					GetModelInfoHandler(BACGetModelInfoSignal inSignal);

		public class							BACGetModelPreviewSignal
		{
		    private object mWrapper;		    
		    private List<string>		mObjectPreviews;
		    
		    /// <summary>
		    /// Counts with GetObjectsNbr, not GetNbObjects, and stores GetPath for each index in
		    /// order. A result that is not a string is stored as null.
		    /// </summary>
		    protected BACGetModelPreviewSignal(object inWrapper)
		    {
		        mWrapper = inWrapper;
		        mObjectPreviews = new List<string>();
		        uint nbObjects = (uint)mWrapper.GetType().GetMethod("GetObjectsNbr").Invoke(mWrapper, null);
                for (uint ii=0; ii<nbObjects; ++ii) {
                    mObjectPreviews.Add(mWrapper.GetType().GetMethod("GetPath").Invoke(mWrapper, new object[]{ii}) as string);
                }
            }
		    
		    public IEnumerable<string>		ObjectPreviews
		    { get { return mObjectPreviews; } }
		    
			/// <summary>
			/// Sends each stored path back through SetModelPreview under its list index, cast to
			/// uint, and only then calls Done, so every preview reaches the engine before
			/// completion. With an empty list only Done is called.
			/// </summary>
			public void						Done(string inErrorString="") 
			{
				for (int ii=0; ii<mObjectPreviews.Count; ++ii)
				   mWrapper.GetType().GetMethod("SetModelPreview").Invoke(mWrapper, new object[]{(uint)ii, mObjectPreviews[ii]});
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACGetModelPreviewSignalCreator: BACGetModelPreviewSignal
		{
			public BACGetModelPreviewSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event							GetModelPreviewHandler				GetModelPreview;
		public static void						GetModelPreview_wrapper(object osender, object args)
		{
			var signal = new BACGetModelPreviewSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GetModelPreview==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GetModelPreview(signal);
		}
		public delegate void					GetModelPreviewHandler(BACGetModelPreviewSignal inSignal);

		/// <summary>
		/// Keeps mPaths and mIndexes as parallel lists of equal length. Both are filled together in
		/// the constructor, and Done relies on the same position in each.
		/// </summary>
		public class							BACGetModelToSynchronisedSignal
		{
		    private object mWrapper;		    
		    private List<string>		mPaths;
		    private List<uint>			mIndexes;
		    
		    protected BACGetModelToSynchronisedSignal(object inWrapper)
		    {
		        mWrapper = inWrapper;
		        mPaths = new List<string>();
		        mIndexes = new List<uint>();
		        uint nbObjects = (uint)mWrapper.GetType().GetMethod("GetObjectsNbr").Invoke(mWrapper, null);
                for (uint ii=0; ii<nbObjects; ++ii) {
                    // Null or empty paths are dropped here, so mIndexes keeps the engine's own
                    // object index of each path kept.
                    string path = mWrapper.GetType().GetMethod("GetPath").Invoke(mWrapper, new object[]{ii}) as string;
                    if (!String.IsNullOrEmpty(path)) {
                        mPaths.Add(path);
                        mIndexes.Add(ii);
                    }
                }
            }
		    
		    public IEnumerable<string>		Paths
		    { get { return mPaths; } }
		    
			public void						Done(string inErrorString="") 
			{
				// Each path goes back under the engine index read in the constructor; with paths
				// [a, "", c], c is sent as index 2.
				for (int ii=0; ii<mPaths.Count; ++ii) {
					if(!String.IsNullOrEmpty(mPaths[ii])) {
				    	mWrapper.GetType().GetMethod("SetObjectToSynchro").Invoke(mWrapper, new object[]{mIndexes[ii], mPaths[ii]});
					}
				}
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}

            /// <summary>
            /// Forwards to the engine's RestartCAO with no arguments. It neither calls Done nor
            /// touches the stored paths.
            /// </summary>
            public void						RestartCAO()
            {
                mWrapper.GetType().GetMethod("RestartCAO").Invoke(mWrapper, null);
            }

		}
		private class							BACGetModelToSynchronisedSignalCreator: BACGetModelToSynchronisedSignal
		{
			public BACGetModelToSynchronisedSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event GetModelToSynchronisedHandler GetModelToSynchronised;
		public static void GetModelToSynchronised_wrapper(object osender, object args)
        {
			var signal = new BACGetModelToSynchronisedSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GetModelToSynchronised==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GetModelToSynchronised(signal);
        }
		public delegate void							GetModelToSynchronisedHandler(BACGetModelToSynchronisedSignal inSignal);

		public class							BACGenericSignal
		{
		    private object mWrapper;		    
		    private List<string>		mParameter;
		    
		    /// <summary>
		    /// Reads GetParametersNbr, then GetParameter for each index, keeping one string per
		    /// index in engine order.
		    /// </summary>
		    protected BACGenericSignal(object inWrapper)
		    {
		        mWrapper = inWrapper;
		        mParameter = new List<string>();
		        uint parameterNumbers = (uint)mWrapper.GetType().GetMethod("GetParametersNbr").Invoke(mWrapper, null);
                for (uint ii=0; ii<parameterNumbers; ++ii) {
                    mParameter.Add(mWrapper.GetType().GetMethod("GetParameter").Invoke(mWrapper, new object[]{ii}) as string);
                }
            }
		    
		    public IEnumerable<string>		Parameters	{ get { return mParameter; } }
		    
			/// <summary>
			/// Read from the engine on each access, not stored.
			/// </summary>
			public string					SignalName { get { return mWrapper.GetType().GetMethod("GetSignalName").Invoke(mWrapper, null) as string; } }
		    
			/// <summary>
			/// Unlike the other signals, Done takes no error text and calls the engine's Done with
			/// a null argument array. The wrapper's no-handler path calls it the same way.
			/// </summary>
			public void						Done()			   { mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, null); }
		}
		private class							BACGenericSignalCreator: BACGenericSignal
		{
			public BACGenericSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event BACGenericSignalHandler				GenericSignal;
		public static void						GenericSignal_wrapper(object osender, object args)
		{
			var signal = new BACGenericSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.GenericSignal==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.GenericSignal(signal);
		}
		public delegate void								BACGenericSignalHandler(BACGenericSignal inSignal);

		public class 							BACSelectObjectInstancesSignal
		{
		    private object mWrapper;
		    private List<string>		mParameter;
		    
		    protected BACSelectObjectInstancesSignal(object inWrapper)
		    {
		        mWrapper = inWrapper;
		        mParameter = new List<string>();
		        // Collects one id per index from GetObjectId and exposes them through ObjectIs in
		        // engine order. A result that is not a string is stored as null.
		        uint objectNumbers = (uint)mWrapper.GetType().GetMethod("GetObjectsNbr").Invoke(mWrapper, null);
                for (uint ii=0; ii<objectNumbers; ++ii) {
                    mParameter.Add(mWrapper.GetType().GetMethod("GetObjectId").Invoke(mWrapper, new object[]{ii}) as string);
                }
            }
		    
			/// <summary>
			/// Builds a new BACDocument wrapper on every read.
			/// </summary>
			public BACDocument			Document { get { return new BACDocumentCreator(mWrapper.GetType().GetMethod("GetDocument").Invoke(mWrapper, null)); } }
		    
		    public IEnumerable<string>		ObjectIs	{ get { return mParameter; } }
		    	
			public void						Done(string inErrorString="") 
			{ 
				mWrapper.GetType().GetMethod("Done").Invoke(mWrapper, new object[]{inErrorString});
			}
		}
		private class							BACSelectObjectInstancesSignalCreator: BACSelectObjectInstancesSignal
		{
			public BACSelectObjectInstancesSignalCreator(object inWrapper):base(inWrapper) {}
		}
		public event								BACSelectObjectInstancesSignalHandler SelectObjectInstances;
		public static void						SelectObjectInstancesSignal_wrapper(object osender, object args)
		{
			var signal = new BACSelectObjectInstancesSignalCreator(osender);
			if (TortaVan.Instance.mCallback==null || TortaVan.Instance.mCallback.SelectObjectInstances==null)
			   signal.Done();
			else TortaVan.Instance.mCallback.SelectObjectInstances(signal);
		}
		public delegate void BACSelectObjectInstancesSignalHandler(BACSelectObjectInstancesSignal inSignal);
	}		
	#endregion bac_callback
			
	#region bac_cao_config	
	/// <summary>
	/// Unlike the other wrappers, the constructor is public. Each property pairs a Get and a Set
	/// method on the engine object and stores nothing here, so a read returns whatever the engine
	/// currently holds.
	/// </summary>
	public class BACCaoConfig
	{
	    private object mWrapper;
	    public BACCaoConfig(object inWrapper)
	    { mWrapper = inWrapper; }
    	
	    public string						CaoName 
		{ 
			get { return mWrapper.GetType().GetMethod("GetCaoName").Invoke(mWrapper, null) as string; }
			set { mWrapper.GetType().GetMethod("SetCaoName").Invoke(mWrapper, new object[]{value}); }
		}
	    public string						CaoVersion 
		{ 
			get { return mWrapper.GetType().GetMethod("GetCaoVersion").Invoke(mWrapper, null) as string; }
			set { mWrapper.GetType().GetMethod("SetCaoVersion").Invoke(mWrapper, new object[]{value}); }
		}
	    public string						CaoLanguage 
		{ 
			get { return mWrapper.GetType().GetMethod("GetCaoLanguage").Invoke(mWrapper, null) as string; }
			set { mWrapper.GetType().GetMethod("SetCaoLanguage").Invoke(mWrapper, new object[]{value}); }
		}
	    /// <summary>
	    /// Forwards the extension, the description and both flags in that order. Nothing is checked
	    /// here, so duplicate or empty extensions are handled by the engine.
	    /// </summary>
	    public void							AddSupportedFileDefinition(string inExtension, string inDescription, bool inCanRead, bool inCanWrite)
		{
			mWrapper.GetType().GetMethod("AddSupportedFileDefinition").Invoke(mWrapper, new object[]{inExtension, inDescription, inCanRead, inCanWrite});
		}
	    public bool							NeedIdlingCAO 
		{ 
			set { mWrapper.GetType().GetMethod("SetNeedIdlingCAO").Invoke(mWrapper, new object[]{value}); } 
			// The unboxing in get needs a bool from the engine; the same holds for PseudoSyncMode
			// below.
			get { return (bool)mWrapper.GetType().GetMethod("GetNeedIdlingCAO").Invoke(mWrapper, null); } 
		}
	    public bool							PseudoSyncMode 
		{ 
			set { mWrapper.GetType().GetMethod("SetPseudoSyncMode").Invoke(mWrapper, new object[]{value}); } 
			get { return (bool)mWrapper.GetType().GetMethod("GetPseudoSyncMode").Invoke(mWrapper, null); } 
		}
	}
	#endregion bac_cao_config

	#region bac_creation_tools
	/// <summary>
	/// Each call asks the engine for a fresh object and wraps it in the matching Creator.
	/// </summary>
	public class BACCreationTools
	{
	    private object mWrapper;
	    internal BACCreationTools(object inWrapper)
	    { mWrapper = inWrapper; }
	    
		public BACObjectProperty			CreateBACObjectProperty()
		{
			return new BACObjectPropertyCreator(mWrapper.GetType().GetMethod("CreateBACObjectProperty").Invoke(mWrapper, null), true); 
		}
	    /// <summary>
	    /// The flags false, false, false, true are the same for every creation property made here;
	    /// their meaning is defined by BACObjectCreation.PropertyCreator.
	    /// </summary>
	    public BACObjectCreation.Property	CreateBACObjectCreationProperty()
	    {
	    	return new BACObjectCreation.PropertyCreator(mWrapper.GetType().GetMethod("CreateBACObjectCreationProperty").Invoke(mWrapper, null),false,false,false,true);
		}
	}		
	internal class BACCreationToolsCreator: BACCreationTools
	{
		public BACCreationToolsCreator(object inWrapper):base(inWrapper){}
	}
	#endregion bac_creation_tools

	#region bac_custom_data
	/// <summary>
	/// Works in one of two modes, chosen at construction. With isCommon true, the wrapped object is
	/// used as a managed Dictionary&lt;string, string&gt;; otherwise calls go by name to the engine
	/// object. In common mode the as cast gives null for any other type, and the next call then
	/// throws NullReferenceException.
	/// </summary>
	public class BACCustomData
	{
	    private object              mWrapper;
	    private bool                _isCommon;

	    protected BACCustomData(object inWrapper, bool isCommon = false)
	    {
	        mWrapper = inWrapper;
	        _isCommon = isCommon;
	    }
    	
		/// <summary>
		/// In common mode, Dictionary.Add throws ArgumentException for a name already present and
		/// ArgumentNullException for a null name. ReplaceCustomData is the way to overwrite.
		/// </summary>
		public void					AddCustomData(string inName, string inValue)
		{
		    if(_isCommon) {
		        (mWrapper as Dictionary<string, string>).Add(inName, inValue);
		    } else {
			    mWrapper.GetType().GetMethod("AddCustomData").Invoke(mWrapper, new object[]{inName, inValue});
		    }
		}
		
		/// <summary>
		/// In common mode, a missing name yields the default pair, whose Value is null, and ??
		/// turns that into an empty string. With {"a":"1"}, FindCustomData("b") returns "" and
		/// FindCustomData("a") returns "1"; a name stored with a null value also gives "". In
		/// engine mode the result is whatever the engine returns, or null if that is not a string.
		/// </summary>
		public string				FindCustomData(string inName)
		{
		    if(_isCommon) {
		        return (mWrapper as Dictionary<string, string>).FirstOrDefault(l => l.Key == inName).Value ?? "";
		    } else {
			    return mWrapper.GetType().GetMethod("FindCustomData").Invoke(mWrapper, new object[] { inName }) as string;
		    }
		}

		/// <summary>
		/// In common mode the indexer adds the name if it is absent and overwrites it if present,
		/// so a duplicate name does not throw here.
		/// </summary>
		public void					ReplaceCustomData(string inName, string inValue)
		{
		    if(_isCommon) {
		        (mWrapper as Dictionary<string, string>)[inName] = inValue;
		    } else {
			    mWrapper.GetType().GetMethod("ReplaceCustomData").Invoke(mWrapper, new object[]{inName, inValue});
		    }
		}
	}
	internal class BACCustomDataCreator: BACCustomData
	{
		public BACCustomDataCreator(object inWrapper, bool isCommon = false):base(inWrapper, isCommon){}
	}
	#endregion bac_custom_data

	#region bac_developer_tools
	/// <summary>
	/// Forwards logging and diagnostics to the engine. AddLogMessage, AddLogWarning and AddLogError
	/// are AddLogEntry with the entry type fixed.
	/// </summary>
	public class BACDeveloperTools: ILogger
	{
		/// <summary>
		/// Passed as the enum object itself to the engine's AddLogEntry. The declaration order
		/// gives kMessage 0, kWarning 1 and kError 2.
		/// </summary>
		public enum eLogEntry
		{
			kMessage,
			kWarning,
			kError
		};
		
		/// <summary>
		/// LogPrecision casts the engine's value back to this type, so the engine's numbering must
		/// match kStandard 0, kPrecise 1 and kFull 2.
		/// </summary>
		public enum eLogPrecision
		{
			kStandard,
			kPrecise,
			kFull
		};
	    private object mWrapper;
	    internal BACDeveloperTools(object inWrapper)
	    { mWrapper = inWrapper; }
	    
		/// <summary>
		/// Builds the signal immediately, so its constructor's GetNbObjects and GetObjectCreation
		/// calls run on the engine's result before this method returns.
		/// </summary>
		public BACCallback.BACDownloadIsReadySignal ReadBundleCAO(string inBundlePath)
		{
			return new BACCallback.BACDownloadIsReadySignalCreator(mWrapper.GetType().GetMethod("ReadBundleCAO").Invoke(mWrapper, new object[]{inBundlePath}));
		}
		#region properties
		public string					VelbeRexPath		{ get { return mWrapper.GetType().GetMethod("GetVelbeRexPath").Invoke(mWrapper, null) as string; } }
		public string					VelbeRexLastPath	{ get { return mWrapper.GetType().GetMethod("GetVelbeRexLastPath").Invoke(mWrapper, null) as string; } }
		public string					CurrentLogPath		{ get { return mWrapper.GetType().GetMethod("GetCurrentLogPath").Invoke(mWrapper, null) as string; } }
		public eLogPrecision		LogPrecision		
		{
			// The unboxing cast needs a boxed int or eLogPrecision from the engine.
			get { return (eLogPrecision)mWrapper.GetType().GetMethod("GetLogPrecision").Invoke(mWrapper, null); }
			set { mWrapper.GetType().GetMethod("SetLogPrecision").Invoke(mWrapper, new object[]{value}); }
		}
		#endregion properties
		
		public void					ClearCurrentLog()
		{
			mWrapper.GetType().GetMethod("ClearCurrentLog").Invoke(mWrapper, null);
		}
		public void					AddLogEntry(eLogEntry inEntryType, string inMsg)
		{
			mWrapper.GetType().GetMethod("AddLogEntry").Invoke(mWrapper, new object[]{inEntryType, inMsg});
		}

		/// <summary>
		/// Forwards the command name to the engine; StopGlobalCommand below takes no name and sends
		/// none.
		/// </summary>
		public void					StartGlobalCommand(string inCmdName)
		{
			mWrapper.GetType().GetMethod("StartGlobalCommand").Invoke(mWrapper, new object[]{inCmdName});
		}
		public void					StopGlobalCommand()
		{
			mWrapper.GetType().GetMethod("StopGlobalCommand").Invoke(mWrapper, null);
		}
		
		/// <summary>
		/// Each of these three helpers calls the engine's AddLogEntry directly with a fixed entry
		/// type.
		/// </summary>
		public void					AddLogMessage(string inMsg)
		{ mWrapper.GetType().GetMethod("AddLogEntry").Invoke(mWrapper, new object[]{eLogEntry.kMessage, inMsg}); }
		public void					AddLogWarning(string inMsg)
		{ mWrapper.GetType().GetMethod("AddLogEntry").Invoke(mWrapper, new object[]{eLogEntry.kWarning, inMsg}); }
		public void					AddLogError(string inMsg)
		{ mWrapper.GetType().GetMethod("AddLogEntry").Invoke(mWrapper, new object[]{eLogEntry.kError, inMsg}); }
	}

	internal class BACDeveloperToolsCreator: BACDeveloperTools 
	{
		public BACDeveloperToolsCreator(object inWrapper):base(inWrapper){}
	}
	#endregion bac_developer_tools

	#region bac_document
	/// <summary>
	/// Every property passes straight through: setters call the engine's Set method and getters
	/// read back from it, with nothing cached.
	/// </summary>
	public class BACDocument
	{
	    private object mWrapper;
	    protected BACDocument(object inWrapper)
	    { mWrapper = inWrapper; }
    	
	    public string						Id	 						{ set { mWrapper.GetType().GetMethod("SetId").Invoke(mWrapper, new object[]{value}); } get { return mWrapper.GetType().GetMethod("GetId").Invoke(mWrapper, null) as string; } }
		public string						Path 						{ set { mWrapper.GetType().GetMethod("SetPath").Invoke(mWrapper, new object[]{value}); } get { return mWrapper.GetType().GetMethod("GetPath").Invoke(mWrapper, null) as String; } }
		public string						Name 						{ set { mWrapper.GetType().GetMethod("SetName").Invoke(mWrapper, new object[]{value}); } get { return mWrapper.GetType().GetMethod("GetName").Invoke(mWrapper, null) as String; } }
		/// <summary>
		/// Builds a new node wrapper on every read, around whatever GetRootNode returns.
		/// </summary>
		public BACObjectListNode			RootNode 					{ get { return new BACObjectListNodeCreator(mWrapper.GetType().GetMethod("GetRootNode").Invoke(mWrapper, null)); } }

	}
	/// <summary>
	/// Exposes the protected constructor, so signals and other code in this assembly can wrap
	/// engine documents.
	/// </summary>
	internal class BACDocumentCreator : BACDocument
	{
		public BACDocumentCreator(object inWrapper) : base(inWrapper){}
	}	
	#endregion bac_document
}
