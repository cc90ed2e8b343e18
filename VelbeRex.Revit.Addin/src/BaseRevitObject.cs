using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using VelbeRex.Revit.Addin.Tools;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
    public abstract class BaseRevitObject
    {
        /// <summary>
        /// Name and Description can be set only inside this assembly.
        /// </summary>
        public string Name { get; internal set; }
        public string Description { get; internal set; }

        /// <summary>
        /// Call once to start edition of the shared element
        /// </summary>
        public abstract BACTransaction OpenTransaction(string inTransactionName, bool inSilentMode);

        /// <summary>
        /// True when the object is associated with a VelbeRex object id
        /// </summary>
        public bool IsVelbeRexObject
        {
            // An empty id counts the same as a missing one, so an object with VelbeRexId set to ""
            // is not treated as a VelbeRex object.
            get { return !string.IsNullOrEmpty(VelbeRexId); }
        }
        /// <summary>
        /// A system family cannot be imported
        /// </summary>
        public bool IsSystemFamily { get; set; } // Only System Families require to check this property
        /// <summary>
        /// Associated VelbeRex object id
        /// </summary>
        public string VelbeRexId { get; set; }
        /// <summary>
        /// Revision and model id are kept beside VelbeRexId; IsVelbeRexObject looks only at
        /// VelbeRexId.
        /// </summary>
        public string VelbeRexRevision { get; set; }
        public string VelbeRexModelId { get; set; }

        /// <summary>
        /// BIM&CO Family id
        /// </summary>
        public string RvtDefinitionId { get; set; }
        /// <summary>
        /// Revit Element id
        /// </summary>
        public string RvtId { get; set; }
        /// <summary>
        /// RvtInstancesIds and RvtInstanceCurrentTypes are only replaced from derived classes;
        /// outside code can still add to or remove from the lists.
        /// </summary>
        public List<string> RvtInstancesIds { get; protected set; }
        public List<string> RvtInstanceCurrentTypes { get; protected set; }

        /// <summary>
        /// Revit InstanceId
        /// For families, rooms, etc ...
        /// </summary>
        public string RvtCurrentInstanceId { get; protected set; }

        /// <summary>
        /// CurrentType, RvtCategory and RvtDocument are set by derived classes once they are bound
        /// to a Revit element.
        /// </summary>
        public BaseRevitVariant CurrentType { get; protected set; }
        public Category RvtCategory { get; protected set; }
        public Document RvtDocument { get; protected set; }

        public abstract List<BaseRevitVariant> GetAvailablesTypes();
        /// <summary>
        /// isNewVariant reports whether a variant was created. With inCreateIfNotFound false, no
        /// variant is created when none matches.
        /// </summary>
        public abstract BaseRevitVariant FindOrCreateVariant(BACObjectCreation.Variant inVelbeRexVariant, BACObjectCreation inVelbeRexObject, out bool isNewVariant, bool inCreateIfNotFound = true, bool inAddVelbeRexParameters = true);
        public abstract BaseRevitVariant CreateVariant(string inVariantName);

        public abstract List<BaseRevitParameter> GetParameters(string inElementType);
        public abstract BaseRevitParameter FindParameterByName(string inParameterName);
        public abstract BaseRevitParameter FindParameterByMappingKey(string inParameterMappingKey);
        public abstract BaseRevitParameter FindParameterByBuiltIn(BACObjectCreation.Property inVelbeRexProperty, Autodesk.Revit.DB.BuiltInParameter inRvtBuiltinParameter);
        public abstract BaseRevitParameter CreateSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inParamName, string inSharedParametersFilePath, Autodesk.Revit.DB.BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance);

        /// <summary>
        /// parameterNamestoReplaceInFormulas maps names so that formulas which refer to the
        /// replaced parameter can be rewritten.
        /// </summary>
        public abstract BaseRevitParameter ReplaceSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToReplace, Autodesk.Revit.DB.Definition inNewDefinition, Autodesk.Revit.DB.BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance, BACObjectCreation oCrea, Dictionary<string, string> parameterNamestoReplaceInFormulas);
        public abstract bool RemoveSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToRemove);

        public abstract BaseRevitParameter CreateFamilyParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inParamName, Autodesk.Revit.DB.ForgeTypeId inRvtParameterGroup, Autodesk.Revit.DB.ForgeTypeId inRvtParameterType, bool inIsInstance);
        public abstract BaseRevitParameter ReplaceFamilyParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToReplace, string inNewName, bool inIsInstance);
        public abstract bool RemoveFamilyParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inProperty);
        public abstract bool RemoveBuiltInParameter(Autodesk.Revit.DB.BuiltInParameter inRvtBuiltinParameter);

        public abstract void InitialiseWithUboDefinition(BACUboDefinition inVelbeRexUboDefinition);

        public abstract string GetUboKind();

        public abstract void FillUboProperties(BACObjectInfo inObjectInfo, bool inRequestAllTypes);
        public abstract void FillUboModelInfos(BACObjectInfo inObjectInfo, BACCallback.BACGetModelSignal inSignal);
        public abstract void FillUboDefinition(BACObjectInfo inObjectInfo);

        public abstract List<ElementId> GetMaterialsIds();

        /// <summary>
        /// Add the object to the Revit Document
        /// Performs all the 2D - 3D representation - Parameters, Ids, definition ....  
        /// </summary>
        public abstract bool AddToDocument(UIDocument inRvtUIDocument, bool inDisplayRevitUILoadOptions, bool inInstanciateInProject, BACObjectCreation inVelbeRexObjectCreation, BACCallback.DownloadType inDownloadType, Dictionary<string, string> parameterNamestoReplaceInFormulas);

        /// <summary>
        /// Placement comes after AddToDocument has loaded the definition into the document.
        /// </summary>
        public abstract void CreateAndPlaceInstance();

        public abstract void Close();

        public abstract void Save(string inFilePath);

        public abstract string GetPreview();

        public abstract string GetModelName();

        /// <summary>
        /// Get the associated element by the instanceId
        /// </summary>
        public virtual void SynchroniseWithInstanceId(string inCaoId) { }

        /// <summary>
        /// Collections start empty rather than null so derived classes and callers can add instance
        /// ids and types without checking for null.
        /// </summary>
        public BaseRevitObject()
        {
            // CurrentType is never null right after construction; derived classes may replace it
            // through the protected setter.
            this.CurrentType = new BaseRevitVariant();
            IsSystemFamily = false;
            RvtInstancesIds = new List<string>();
            RvtInstanceCurrentTypes = new List<string>();
        }
        
        /// <summary>
        /// Derived classes use this to get a preview image of the active view for the given
        /// document.
        /// </summary>
        protected string GetCurrentViewImage(Autodesk.Revit.DB.Document inRvtDocument)
        {
            // The cached view image is reused only when it is non-empty and was captured for this
            // same document; otherwise a new image is taken from the given document.
            if (!string.IsNullOrEmpty(RevitObjectFactory.sCurrentDocumentViewImage) && RevitDocumentManager.GetDocumentId(inRvtDocument) == RevitObjectFactory.sCurrentDocumentId)
            {
                return RevitObjectFactory.sCurrentDocumentViewImage;
            }
            else
            {
                return RevitObjectFactory.GetCurrentDocumentViewImage(inRvtDocument);
            }
        }
    }
}
