/*
 * Converts Rhino document objects to and from the catalogue's object model (BACObjectVariant going
 * out, BACObjectCreation coming in), and exports, imports and renders preview images of those
 * objects. Outgoing, RhinoObjectToBacObject appends three fixed identification properties, then
 * every user string except four reserved BAC keys. Each property gets a mapping-type custom data
 * tag. Incoming, BacObjectToRhinoObject reads that tag in SetBacProperty or RemoveBacProperty to
 * decide whether a value is written, deleted or ignored, and commits once at the end. Export,
 * import and preview capture all act on the active document's selection, visibility and camera,
 * and change that state while they run.
 */
using VelbeRex;
using Rhino;
using EldeVex = VelbeRex.EldeVex;
using Rhino.DocObjects;
using Rhino.PlugIns;
using System;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System.Collections.Specialized;
using System.IO;
using System.Text;




namespace BririTo
{
  public static class RhinoTools
  {
    /// <summary>
    /// Appends one property to the variant and stores the value unchanged. The mapping key is the
    /// name with Definitions.sRhinoMappingKeyPrefix in front, which keeps it apart from user-string
    /// keys, since those use their bare name. The data type comes from
    /// BACDataTypeFromRhinoDataType. The sRhinoParameter tag makes SetBacProperty and
    /// RemoveBacProperty ignore these properties when they come back, so they only travel outward.
    /// </summary>
    static void AddPropertyToVariant(string inName, string inRealValue, string inTypeName, string inCategory, ref BACObjectVariant outVariant)
    {
      BACObjectProperty property = outVariant.Properties.Add();
      property.IsDeterminedByFormula = false;
      property.Name = inName;
      property.InternalValue = inRealValue; // real value
      property.MappingKey = Definitions.sRhinoMappingKeyPrefix + property.Name;
      property.CAOParameterGroupName = inCategory;
      property.DataType = BACDataTypeFromRhinoDataType(inTypeName);
      property.CAOTypeName = inTypeName;
      property.PlatformSpecificCAOData.AddCustomData(Definitions.sCustomDataMappingType, Definitions.sRhinoParameter);
    }

    /// <summary>
    /// Common data goes first, so the variant's property list starts with Name, ObjectId and
    /// Description, followed by the user attributes in collection order.
    /// </summary>
    public static void RhinoObjectToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      RhinoCommonDataToBacObject(inRhinoObject, ref outVariant);
      RhinoUserAttributesToBacObject(inRhinoObject, ref outVariant);
    }
    
    static void RhinoCommonDataToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      // The object's Name is passed as it is, with no fallback; GetRhinoObjectName is the method
      // that substitutes a name for unnamed objects.
      AddPropertyToVariant("Name", inRhinoObject.Name, Definitions.sRhino_Text, Definitions.sRhino_Identification_Data, ref outVariant);
      AddPropertyToVariant("ObjectId", inRhinoObject.Id.ToString(), Definitions.sRhino_Text, Definitions.sRhino_Identification_Data, ref outVariant);
      // The false argument asks for the singular form of the object's type description.
      AddPropertyToVariant("Description", inRhinoObject.ShortDescription(false), Definitions.sRhino_Text, Definitions.sRhino_Identification_Data, ref outVariant);
    }

    /* Failed attempt to list Rhino object properties (which are not the same as User Attributes which are visible in Rhino Properties UI)
   * @see https://discourse.mcneel.com/t/retrieving-custom-properties-in-grasshopper/52887/14
   */
    static void RhinoPropertiesToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      ObjectAttributes rhinoObjectAttributes = inRhinoObject.Attributes;

      // Reflection finds every public property of the attributes object, and each non-null
      // PropertyInfo is handed to RhinoPropertyToBacProperty.
      foreach (PropertyInfo rhinoProperty in rhinoObjectAttributes.GetType().GetProperties())
      {
        if (rhinoProperty != null)
        {
          RhinoPropertyToBacProperty(rhinoProperty, rhinoObjectAttributes, ref outVariant);
        }
      }
    }

    public static void RhinoPropertyToBacProperty(PropertyInfo rhinoProperty, ObjectAttributes rhinoObjectAttributes, ref BACObjectVariant outVariant)
    {
      try
      {
        if (rhinoProperty.CanRead)
        {
          // The getter is invoked with no arguments; any exception it throws is caught at the
          // bottom and shown in a message box.
          Object property = rhinoProperty.GetMethod.Invoke(rhinoObjectAttributes, null);

          if (property != null)
          {
            var bacProperty = outVariant.Properties.Add();

            bacProperty.Name = rhinoProperty.Name;
            bacProperty.MappingKey = rhinoProperty.Name;
            bacProperty.IsReadOnly = rhinoProperty.CanWrite;
            bacProperty.CAOParameterGroupName = GetRhinoParameterGroupName(rhinoProperty);
            // A property with an empty name still gets added, under a fixed placeholder name.
            if (bacProperty.Name == "")
            {
              bacProperty.Name = "undefined rhino property";
            }

            // The value's runtime type chooses the mapping: bool becomes boolean, int becomes
            // numerical, and anything else becomes its ToString text. For example, a Guid value is
            // stored as its string form with type sRhino_Text.
            if (property is bool)
            {
              bacProperty.DataType = BACObjectProperty.EDataType.kDTBoolean;
              bool temp = (bool)property;
              bacProperty.InternalValue = temp.ToString();
              bacProperty.DisplayValue = temp ? "True" : "False";
              bacProperty.CAOTypeName = Definitions.sRhino_Boolean;
            }


            else if (property is int)
            {
              int temp = (int)property;
              bacProperty.InternalValue = temp.ToString();
              bacProperty.DisplayValue = bacProperty.InternalValue;
              bacProperty.DataType = BACObjectProperty.EDataType.kDTNumerical;
              bacProperty.CAOTypeName = Definitions.sRhino_Integer;
            }


            else if (property != null)
            {
              bacProperty.InternalValue = property.ToString();
              bacProperty.DisplayValue = bacProperty.InternalValue;
              bacProperty.DataType = BACObjectProperty.EDataType.kDTString;
              bacProperty.CAOTypeName = Definitions.sRhino_Text;
            }



            // The sRhinoProperty tag sends an incoming value back through BACPropertyToRhinoObject
            // and makes RemoveBacProperty leave it alone.
            bacProperty.PlatformSpecificCAOData.AddCustomData(Definitions.sCustomDataMappingType, Definitions.sRhinoProperty);
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show("Exception in PropertyInfoToProperty : " + e.Message);
      }
    }

    /// <summary>
    /// Copies each user string of the object into the variant as a text property tagged as a user
    /// attribute, so that on the way back it is written or deleted as a user string again.
    /// </summary>
    public static void RhinoUserAttributesToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      NameValueCollection userStrings = inRhinoObject.Attributes.GetUserStrings();

      for (int index = 0; index < userStrings.Count; ++index)
      {
        if (userStrings != null)
        {
          string key = userStrings.GetKey(index);

          // The four BAC bookkeeping keys (object id, model id, revision, variant id) are read by
          // the UserDictionary getters below and are never exported as properties.
          if (key != Definitions.sBACObjectId && key != Definitions.sBACModelId && key != Definitions.sBACRevision && key != Definitions.sBACVariantId)
          {
            BACObjectProperty userAttribute = outVariant.Properties.Add();

            if (userAttribute != null)
            {
              userAttribute.IsDeterminedByFormula = false;
              userAttribute.Name = key;
              userAttribute.InternalValue = userStrings.Get(index);
              // The mapping key is the bare user-string key with no prefix, and
              // SetUserStringAttribute later writes under the property's name.
              userAttribute.MappingKey = userAttribute.Name;
              userAttribute.CAOParameterGroupName = Definitions.sRhino_User_Attributes;
              userAttribute.DataType = BACObjectProperty.EDataType.kDTText;
              userAttribute.CAOTypeName = Definitions.sRhino_Text;
              if (userAttribute.Name == "")
              {
                userAttribute.Name = "undefined rhino user attribute";
              }

              // Without this tag SetBacProperty would still write the value as a user string,
              // because it treats a null or empty tag the same way, but RemoveBacProperty relies
              // on the tag or its unknown-tag fallback.
              userAttribute.PlatformSpecificCAOData.AddCustomData(Definitions.sCustomDataMappingType, Definitions.sRhinoUserAttribute);
            }
          }
        }
      }
    }

    /// <summary>
    /// Maps a Rhino type name to a catalogue data type by comparing it in turn against each
    /// Definitions constant. For example, sRhino_Length gives kDTNumerical and sRhino_Point gives
    /// kDTText; any unmatched name, null included, gives kDTUndefined.
    /// </summary>
    public static BACObjectProperty.EDataType BACDataTypeFromRhinoDataType(string inRhinoParameterType)
    {
      if (inRhinoParameterType == Definitions.sRhino_Text) { return BACObjectProperty.EDataType.kDTString; }
      if (inRhinoParameterType == Definitions.sRhino_Unknown) { return BACObjectProperty.EDataType.kDTUndefined; }
      if (inRhinoParameterType == Definitions.sRhino_Integer) { return BACObjectProperty.EDataType.kDTInteger; }
      if (inRhinoParameterType == Definitions.sRhino_Boolean) { return BACObjectProperty.EDataType.kDTBoolean; }
      if (inRhinoParameterType == Definitions.sRhino_Point) { return BACObjectProperty.EDataType.kDTText; }
      if (inRhinoParameterType == Definitions.sRhino_Number || // for temperature
          inRhinoParameterType == Definitions.sRhino_Length ||
          inRhinoParameterType == Definitions.sRhino_Area ||
          inRhinoParameterType == Definitions.sRhino_Volume ||
          inRhinoParameterType == Definitions.sRhino_Angle ||
          inRhinoParameterType == Definitions.sRhino_Scale ||
          inRhinoParameterType == Definitions.sRhino_Ratio ||
          inRhinoParameterType == Definitions.sRhino_Percentage ||
          inRhinoParameterType == Definitions.sRhino_Currency)
      {
        return BACObjectProperty.EDataType.kDTNumerical;
      }
      return BACObjectProperty.EDataType.kDTUndefined;

    }

    /// <summary>
    /// A non-empty Name is returned unchanged. For file names, an unnamed object becomes "object-"
    /// plus its runtime serial number, e.g. "object-42". Otherwise the style name is used, and when
    /// GetObjectStyleName flags it as not a real style, "-" and the object's Guid are appended,
    /// e.g. "Brep-" followed by the Id.
    /// </summary>
    public static string GetRhinoObjectName(RhinoObject inRhinoObject, bool isForFileName = false)
    {
      string objectName = "";
      objectName = inRhinoObject.Name;

      if (objectName == null || objectName == "")
      {
        if (isForFileName)
          objectName = "object-" + inRhinoObject.RuntimeSerialNumber;
        else
        {
          bool validStyleName = false;
          objectName = GetObjectStyleName(inRhinoObject, ref validStyleName);
          if (!validStyleName)
            objectName = objectName + "-" + inRhinoObject.Id;
        }
      }

      return objectName;
    }

    /// <summary>
    /// Builds a CultureInfo from Rhino's UI language id and keeps only its two-letter code. Eight
    /// codes map to their own EldeVex member and every other language falls back to kEn.
    /// </summary>
    public static EldeVex GetRhinoLanguage()
    {
      // get the current culture info
      CultureInfo ci = new CultureInfo(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);

      switch (ci.TwoLetterISOLanguageName)
      {
        case "en":
          return EldeVex.kEn;
        case "fr":
          return EldeVex.kFr;
        case "de":
          return EldeVex.kDe;
        case "nl":
          return EldeVex.kNl;
        case "it":
          return EldeVex.kIt;
        case "es":
          return EldeVex.kEs;
        case "pt":
          return EldeVex.kPt;
        case "pl":
          return EldeVex.kPl;
        default:
          return EldeVex.kEn;
      }
    }

    public static bool IsVisualArqObject(RhinoObject inRhinoObject)
    {
      // The && short-circuits, so VisualArqTools is only consulted when the plugin is present and
      // its version passes.
      return IsVisualArqInstalled() && VisualArqTools.IsVisualArqObject(inRhinoObject);
    }

    public static bool IsVisualArqInstalled()
    {
      bool loaded;
      bool loadProtected;
      // Only the found flag is used; the loaded and load-protected outputs are ignored. The
      // version check runs only when the plugin exists, so an absent plugin gives false without
      // calling VisualArqTools.
      bool found = PlugIn.PlugInExists(new Guid(Definitions.sVisualArqPluginId), out loaded, out loadProtected);
      if (found)
        found = VisualArqTools.IsVisualArqVersionOk();

      return found;
    }

    /// <summary>
    /// Only properties named "Name" or "ObjectId" go to the identification group; every other
    /// reflected property lands in technical data.
    /// </summary>
    public static string GetRhinoParameterGroupName(PropertyInfo rhinoProperty)
    {
      if (rhinoProperty.Name == "Name") { return Definitions.sRhino_Identification_Data; }

      if (rhinoProperty.Name == "ObjectId") { return Definitions.sRhino_Identification_Data; }

      return Definitions.sRhino_Technical_Data;
    }


    #region UserDictionary    
    /// <summary>
    /// Each getter in this region reads one reserved user-string key and returns null when the
    /// object is null or the key is absent.
    /// </summary>
    public static string GetBACRevision(RhinoObject rhinoObject)
    {
      return GetUserStringAttribute(rhinoObject, Definitions.sBACRevision);
    }

    public static string GetBACId(RhinoObject rhinoObject)
    {
      return GetUserStringAttribute(rhinoObject, Definitions.sBACObjectId);
    }

    public static string GetBACModelId(RhinoObject rhinoObject)
    {
      return GetUserStringAttribute(rhinoObject, Definitions.sBACModelId);
    }

    public static string GetBACVariantId(RhinoObject rhinoObject)
    {
      return GetUserStringAttribute(rhinoObject, Definitions.sBACVariantId);
    }

    /// <summary>
    /// Scans the whole document and compares Id.ToString() with the given text by exact string
    /// equality, so the id must be in Guid's default string form. It returns null both when no
    /// object matches and when the matching object has no BAC id.
    /// </summary>
    public static string GetBACId(RhinoDoc document, string rhinoObjectId)
    {
      foreach (RhinoObject rhinoObject in document.Objects)
      {
        if (rhinoObject.Id.ToString() == rhinoObjectId)
        {
          return GetUserStringAttribute(rhinoObject, Definitions.sBACObjectId);
        }
      }
      return null;
    }

    /// <summary>
    /// An object counts as a BAC object exactly when its object-id user string is non-null and
    /// non-empty.
    /// </summary>
    public static bool IsBACObject(RhinoObject rhinoObject)
    {
      bool ret = false;
      if (!string.IsNullOrEmpty(GetUserStringAttribute(rhinoObject, Definitions.sBACObjectId)))
        ret = true;
      return ret;
    }
    #endregion UserDictionary
    public static RhinoObject PickObject(RhinoDoc rhinoDocument)
    {
      // Asks the user for exactly one whole object, with sub-objects and groups not selectable. A
      // non-success result, such as a cancel, returns null.
      GetObject go = new GetObject();
      go.SetCommandPrompt("Select object for adding BIM&CO properties.");
      go.SubObjectSelect = false;
      go.GroupSelect = false;
      go.GetMultiple(1, 1);
      if (go.CommandResult() != Rhino.Commands.Result.Success)
        return null;

      // The picked object is found by scanning the document for the first object whose selection
      // state is nonzero.
      foreach (RhinoObject rhinoObject in rhinoDocument.Objects)
      {
        if (rhinoObject.IsSelected(false) != 0)
          return rhinoObject;
      }
      return null;
    }

    /// <summary>
    /// Exports one object through the scripted ExportWithOrigin command, which acts on the current
    /// selection, so the object is selected first and deselected after. The origin is the insertion
    /// point for a block instance, and otherwise the minimum corner of the object's bounding box.
    /// The point's string form and the quoted path go on the command line, and the two _Enter
    /// tokens close the command's prompts.
    /// </summary>
    public static void ExportToFile(RhinoObject rhinoObject, string filePath)
    {
      try
      {
        rhinoObject.Select(true);
        string origin = null;
        InstanceObject instanceObj = rhinoObject as InstanceObject;
        if (instanceObj != null) // V7
        {
          origin = instanceObj.InsertionPoint.ToString();
        }
        else
        {
          Point3d pmin = rhinoObject.Geometry.GetBoundingBox(false).Min;
          origin = pmin.ToString();
        }
        Rhino.RhinoApp.RunScript(String.Format("_-ExportWithOrigin {0} \"{1}\" _Enter _Enter", origin, filePath), false);

        rhinoObject.Select(false);
      }
      catch (Exception e)
      {
        MessageBox.Show("Exception in ExportToFile : " + e.Message);
      }
    }

    public static RhinoObject ImportFromFile(string filePath, BACObjectCreation inObject)
    {
      RhinoObject newRhinoObject = null;
      try
      {
        // The next runtime serial number is read before the scripted insert, so AllObjectsSince
        // returns only the objects that the insert created.
        uint nextSerialNumber = RhinoObject.NextRuntimeSerialNumber;
        if (Rhino.RhinoApp.RunScript(string.Format("_-Insert _File _LinkMode _Embed \"{0}\" _Objects _Enter _Pause 1.0 0.0", filePath), false))
        {
          // A block instance among the new objects is preferred; otherwise the first new object is
          // returned. The result is null if the script fails, creates nothing or throws.
          var objectsToSelect = Rhino.RhinoDoc.ActiveDoc.Objects.AllObjectsSince(nextSerialNumber);
          foreach (RhinoObject newRhinoObj in objectsToSelect)
          {
            if (newRhinoObj.ObjectType == ObjectType.InstanceReference)
            {
              newRhinoObject = newRhinoObj;
              break;
            }
          }

          if (newRhinoObject == null)
          {
            foreach (RhinoObject newRhinoObj in objectsToSelect)
            {
              newRhinoObject = newRhinoObj;
              break;
            }
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show("Exception in ImportFromFile : " + e.Message);
      }
      return newRhinoObject;
    }

    /// <summary>
    /// Properties are applied in three passes: the first variant's properties, then created
    /// properties, then removals. A later write to the same key overrides an earlier one, and a
    /// removed key is deleted even if an earlier pass set it. Changes are committed once at the
    /// end.
    /// </summary>
    public static void BacObjectToRhinoObject(BACObjectCreation inBacObject, RhinoObject outRhinoObject)
    {
      if (inBacObject.Variants.Count > 0)
      {
        foreach (BACObjectCreation.Property property in inBacObject.Variants[0].Properties)
        {
          SetBacProperty(property, outRhinoObject);
        }
      }
      foreach (BACObjectCreation.Property property in inBacObject.CreatedProperties)
      {
        SetBacProperty(property, outRhinoObject);
      }

      // Properties the catalogue removed are deleted from the object.
      foreach (BACObjectCreation.Property property in inBacObject.RemovedProperties)
      {
        RemoveBacProperty(property, outRhinoObject);
      }


      outRhinoObject.CommitChanges();
    }

    /// <summary>
    /// Only a user-attribute tag or an unrecognised tag deletes anything, and it deletes the user
    /// string keyed by the property name. A missing (null) tag matches no branch and so also
    /// deletes; the three other known tags leave the object untouched.
    /// </summary>
    static void RemoveBacProperty(BACObjectCreation.Property inBacProperty, RhinoObject outRhinoObject)
    {
      string customData = inBacProperty.PlatformSpecificCAOData.FindCustomData(Definitions.sCustomDataMappingType);

      if (customData == Definitions.sRhinoUserAttribute)
      {
        DeleteUserStringAttribute(outRhinoObject, inBacProperty.Name);
        return;
      }
      else if (customData == Definitions.sVisualArqParameter)
      {
        //ignore : Cannot assign VisualArq attributes, it does not support updating of parameters 
      }
      else if (customData == Definitions.sRhinoProperty)
      {
        //ignore : we cannot assign a Rhino Property
      }
      else if (customData == Definitions.sRhinoParameter)
      {
        //ignore : Cannot assign direct Rhino parameters
      }
      else
      {
        /*Unknown custom data assuming user attribute*/
        DeleteUserStringAttribute(outRhinoObject, inBacProperty.Name);
      }
    }

    /// <summary>
    /// A null or empty tag is treated as a user attribute and written as a user string. Plugin
    /// parameters are written only when the plugin is installed and are dropped without notice
    /// otherwise. An unrecognised tag is reported through the plugin manager's error display and
    /// not written.
    /// </summary>
    static void SetBacProperty(BACObjectCreation.Property inBacProperty, RhinoObject outRhinoObject)
    {
      string customData = inBacProperty.PlatformSpecificCAOData.FindCustomData(Definitions.sCustomDataMappingType);

      if (customData == Definitions.sRhinoUserAttribute || customData == null ||customData== "")
      {
        SetUserStringAttribute(outRhinoObject, inBacProperty);
      }
      else if (customData == Definitions.sVisualArqParameter)
      {
        if(IsVisualArqInstalled()) 
          VisualArqTools.BacPropertyToVisualArcData(inBacProperty, outRhinoObject);
      }
      else if (customData == Definitions.sRhinoProperty)
      {
        BACPropertyToRhinoObject(inBacProperty, outRhinoObject);
      }
      else if (customData == Definitions.sRhinoParameter)
      {
        //ignore : Cannot assign direct Rhino parameters
      }
      else
      {
        BririTo.Instance.mMgr.DisplayErrorMsg("RhinoTools.SetBacProperty : We received unknown type : " + customData);
      }
    }

    public static string GetObjectCategoryName(RhinoObject inRhinoObject)
    {
      // Localizes the classification string, so the category is either the plugin's classification
      // or the object type name, run through BACLocalization.
      return BACLocalization.Localize(GetObjectClassification(inRhinoObject));
    }

    /// <summary>
    /// Falls back in three steps: the plugin's style name, then the localized category when that is
    /// empty, then the object type name, e.g. "Curve", when still empty or when the plugin is
    /// absent. validStyleName stays true only when the plugin returned a non-empty style;
    /// GetRhinoObjectName then skips the Id suffix.
    /// </summary>
    public static string GetObjectStyleName(RhinoObject inRhinoObject, ref bool validStyleName)
    {
      string objectStyleName = "";
      validStyleName = true;
      if (IsVisualArqInstalled())
      {
        objectStyleName = VisualArqTools.GetVisualArcObjectStyleName(inRhinoObject);
        if (objectStyleName == "")
        {
          objectStyleName = GetObjectCategoryName(inRhinoObject);
          validStyleName = false;
        }
      }
      if (objectStyleName == "")
      {
        objectStyleName = inRhinoObject.ObjectType.ToString();
        validStyleName = false;
      }

      return objectStyleName;
    }

    /// <summary>
    /// Returns the plugin's classification when the plugin is installed and returns non-empty text;
    /// otherwise it returns the object type's enum name, e.g. "Brep".
    /// </summary>
    public static string GetObjectClassification(RhinoObject inRhinoObject)
    {
      string ret = "";

      if (IsVisualArqInstalled())
      {
        ret = VisualArqTools.GetVisualArcObjectClassification(inRhinoObject);
      }

      if (ret == "")
      {
        ret = inRhinoObject.ObjectType.ToString();
      }

      return ret;
    }

    public static void DeleteUserStringAttribute(RhinoObject rhinoObject, string key)
    {
      // Passes a null value, which the overload below forwards as it is, unlike the empty string.
      SetUserStringAttribute(rhinoObject, key, null);
    }

    /// <summary>
    /// An empty value is stored as "undefined" rather than as an empty string, while null passes
    /// through unchanged; DeleteUserStringAttribute relies on that null. A null object is skipped,
    /// and no error is raised.
    /// </summary>
    public static void SetUserStringAttribute(RhinoObject rhinoObject, string key, string value)
    {
      if (value == "")
        value = "undefined";

      if (rhinoObject != null) // could be null if an element is created (transformInitialObjectToFinalObject) 
        rhinoObject.Attributes.SetUserString(key, value);
    }

    /// <summary>
    /// When the property has a model counterpart with a mapping key, that key is cleared first and
    /// the value is then written under the property's name, so a value stored under a different key
    /// moves to the new one. Unlike the string overload, an empty value is written as it is.
    /// </summary>
    public static void SetUserStringAttribute(RhinoObject rhinoObject, BACObjectCreation.Property bacProperty)
    {
      string value = bacProperty.Value;
      string key = bacProperty.Name;

      if (bacProperty.HasPropertyInModel != null)
      {
        if (bacProperty.HasPropertyInModel.MappingKey != null && rhinoObject != null)
        {
          rhinoObject.Attributes.SetUserString(bacProperty.HasPropertyInModel.MappingKey, null);
        }
      }

      if (rhinoObject != null) // could be null if an element is created (transformInitialObjectToFinalObject) 
        rhinoObject.Attributes.SetUserString(key, value);
    }

    public static string GetUserStringAttribute(RhinoObject rhinoObject, string key)
    {
      if (rhinoObject != null)
      {
        // NameValueCollection's indexer returns null for a missing key, so an absent attribute
        // gives null rather than an exception.
        return rhinoObject.Attributes.GetUserStrings()[key];
      }
      return null;
    }

    public static void BACPropertyToRhinoObject(BACObjectCreation.Property bacProperty, RhinoObject rhinoObject)
    {
      ObjectAttributes rhinoObjectAttributes = rhinoObject.Attributes;

      // there doesn't seem to be a way to write property but this will do (see RhinoPropertiesToBacObject above for more explanations)
      foreach (PropertyInfo rhinoProperty in rhinoObjectAttributes.GetType().GetProperties())
      {
        // Each getter runs before the name test, so every property up to a match is read.
        Object property = rhinoProperty.GetMethod.Invoke(rhinoObjectAttributes, null);

        if (property != null && bacProperty.Name == rhinoProperty.Name)
        {
          return;
        }
      }
    }

    /// <summary>
    /// Returns a base64 JPEG of the object alone, cached per object id as UTF-8 text in a folder
    /// under the user's application data. A non-empty cache file is returned without rendering. An
    /// unknown id gives an empty string; a malformed id throws, is reported in a message box, and
    /// also gives an empty string.
    /// </summary>
    public static string CreatePreview(string objectID)
    {
      string previewImage = "";

      try
      {
        RhinoObject rhinoObject = RhinoDoc.ActiveDoc.Objects.Find(System.Guid.Parse(objectID));
        if (rhinoObject != null)
        {
          bool regenerate = true;

          string rhinoPreviewRootFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "VelbeRex", "RhinoPreviewFolder");

          try
          {
            // CreateDirectory does nothing when the folder already exists, so this runs on every
            // call.
            System.IO.Directory.CreateDirectory(rhinoPreviewRootFolder);
          }
          catch (Exception)
          {
            // Do nothing if falied can be already exist
          }

          string previewFile = System.IO.Path.Combine(rhinoPreviewRootFolder, rhinoObject.Id.ToString());

          try
          {
            // A missing or unreadable cache file leaves previewImage empty, which triggers
            // rendering below.
            previewImage = Encoding.UTF8.GetString(File.ReadAllBytes(previewFile));
          }
          catch (Exception)
          {
            // Nothing to do
          }

          if (previewImage != null && previewImage != "")
            regenerate = false;

          if (regenerate)
          {
            //
            // Save scene:
            //
            RhinoDoc oldRhinoDoc = rhinoObject.Document;

            // Hide evrything but rhinoObject; the objects hidden here and the user's selection are
            // noted so that only they are put back after the capture.
            List<Guid> hiddenObjectIds = new List<Guid>();
            List<Guid> selectedObjectIds = new List<Guid>();
            // Each object enumerated here is recorded and then hidden, and its selection state is
            // recorded before the hide, so the restore loop can reverse exactly these changes.
            foreach (RhinoObject rhinoObj in RhinoDoc.ActiveDoc.Objects)
            {
              hiddenObjectIds.Add(rhinoObj.Id);
              if (rhinoObj.IsSelected(false) != 0)
                selectedObjectIds.Add(rhinoObj.Id);
              RhinoDoc.ActiveDoc.Objects.Hide(rhinoObj, true);
            }
            // Showing and selecting only the target lets ZoomExtentsSelected frame it alone.
            RhinoDoc.ActiveDoc.Objects.Show(rhinoObject, true);
            rhinoObject.Select(true);

            // Set active viewport
            var view = oldRhinoDoc.Views.ActiveView;
            if (view != null)
            {
              // The camera location and target are saved so the user's view can be put back after
              // the capture.
              Point3d savedCameraLocation = view.ActiveViewport.CameraLocation;
              Point3d savedCameraTarget = view.ActiveViewport.CameraTarget;

              view.ActiveViewport.ZoomExtentsSelected();

              // Unselect elements
              rhinoObject.Select(false);

              // Generate preview
              Rhino.Display.ViewCapture OpenGLCapture = new Rhino.Display.ViewCapture();
              // The capture is a fixed 800 by 800 pixels with no axes or grid and an opaque
              // background.
              OpenGLCapture.Width = 800;
              OpenGLCapture.Height = 800;
              OpenGLCapture.ScaleScreenItems = false;
              OpenGLCapture.DrawAxes = false;
              OpenGLCapture.DrawGrid = false;
              OpenGLCapture.DrawGridAxes = false;
              OpenGLCapture.TransparentBackground = false;


              var myFacadeElementBmp = OpenGLCapture.CaptureToBitmap(view);
              if (myFacadeElementBmp != null)
              {
                using (var ms = new System.IO.MemoryStream())
                {
                  myFacadeElementBmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                  // The bitmap is encoded as JPEG into memory, and the stream's buffer is
                  // converted to base64 text.
                  previewImage = System.Convert.ToBase64String(ms.GetBuffer());
                }
              }

              // Restore view
              view.ActiveViewport.SetCameraLocation(savedCameraLocation, false);
              view.ActiveViewport.SetCameraTarget(savedCameraTarget, false);
            }

            // Restore other rhino objects
            Rhino.DocObjects.ObjectEnumeratorSettings settings = new Rhino.DocObjects.ObjectEnumeratorSettings();
            // Hidden objects are included so the objects hidden above can be found again. Recorded
            // objects are shown again, any other object is hidden, and the saved selection is then
            // reapplied.
            settings.HiddenObjects = true;
            Rhino.DocObjects.RhinoObject[] rhinoObjects = RhinoDoc.ActiveDoc.Objects.GetObjectList(settings).ToArray();
            foreach (Rhino.DocObjects.RhinoObject rhinoObj in rhinoObjects)
            {
              rhinoObj.Select(false);
              if (hiddenObjectIds.Contains(rhinoObj.Id))
                RhinoDoc.ActiveDoc.Objects.Show(rhinoObj, true);
              else
                RhinoDoc.ActiveDoc.Objects.Hide(rhinoObj, true);
              if (selectedObjectIds.Contains(rhinoObj.Id))
                rhinoObj.Select(true);
            }

            // Cache preview
            System.IO.File.WriteAllBytes(previewFile, System.Text.Encoding.UTF8.GetBytes(previewImage));
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show("Exception in CreatePreview : " + e.Message);

      }

      return previewImage;
    }

    /// <summary>
    /// Returns the Ids of the selected objects as strings, in document enumeration order. If the
    /// enumeration throws, a message box is shown and the Ids gathered so far are returned.
    /// </summary>
    public static List<string> GetSelectedObjects(RhinoDoc rhinoDocument)
    {
      List<string> selectedObjects = new List<string>();
      try
      {
        foreach (RhinoObject rhinoObject in rhinoDocument.Objects)
        {
          if (rhinoObject.IsSelected(false) != 0)
          {
            selectedObjects.Add(rhinoObject.Id.ToString());
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show("Exception in GetSelectedObjects : " + e.Message);
      }
      return selectedObjects;
    }
  }
}
