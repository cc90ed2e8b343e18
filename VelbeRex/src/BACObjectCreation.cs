/*
 * Wraps an externally supplied object and reads object-creation data from it entirely by
 * reflection, in one of two modes chosen at construction. In the default mode the wrapper is
 * driven through named getter methods and index-based count/get pairs; in the common mode it is
 * read through public properties and IList collections. The constructor eagerly walks the wrapper
 * once to build the variant, removed-property and created-property lists, while every other
 * property is re-read from the wrapper on each access. The nested Property, IFCData, COBieData,
 * Variant and LinkedVariant types repeat the same dual-mode reflection pattern on their own
 * wrapped objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex
{
  using System.Windows.Forms;

  public class BACObjectCreation
  {
    /// <summary>
    /// Goes through GetUboKind/SetUboKind in both modes, so even a common-mode wrapper must expose
    /// those methods.
    /// </summary>
    public String UboKind
    {
      get => mWrapper.GetType().GetMethod("GetUboKind").Invoke(mWrapper, null) as String;
      set => mWrapper.GetType().GetMethod("SetUboKind").Invoke(mWrapper, new object[] { value });
    }

    public String CaoID
    {
      // Common mode reads the CaoId property and turns it into a string (null if the property is
      // missing or null); the default mode calls GetCaoID and keeps its result only if it is a
      // string.
      get => _isCommon ? mWrapper.GetType().GetProperty("CaoId")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetCaoID").Invoke(mWrapper, null) as String;
    }

    public String Name
    {
      get {
        if (!_isCommon)
        {
          return mWrapper.GetType().GetMethod("GetName").Invoke(mWrapper, null) as String;
        }
        else
        {
          String name = null;
          // The null-conditional chain yields null when the wrapper has no Files property, and the
          // IList test then skips the lookup, so Name returns null.
          var obj = mWrapper.GetType().GetProperty("Files")?.GetValue(mWrapper, null) ?? null;
          if (obj != null && obj is System.Collections.IList)
          {
            // Picks the first file whose ModelType text, lowercased, equals "3d", so "3D" and "3d"
            // both match; every entry must expose a non-null ModelType or the lookup throws.
            var mModel3D = (obj as System.Collections.IList).Cast<object>().FirstOrDefault((f) => f.GetType().GetProperty("ModelType").GetValue(f, null).ToString().ToLower() == "3d");
            if (mModel3D != null)
            {
              name = mModel3D.GetType().GetProperty("Name")?.GetValue(mModel3D, null)?.ToString();
            }
          }
          return name;
        }
      }
    }

    public String Category
    {
      get => _isCommon ? mWrapper.GetType().GetProperty("Category")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetCategory").Invoke(mWrapper, null) as String;
    }

    public String ModelPath
    {
      get
      {
        if (!_isCommon)
        {
          // Reads straight from the wrapper each time, so a value assigned through the setter is
          // not seen in this mode.
          return mWrapper.GetType().GetMethod("GetModelPath").Invoke(mWrapper, null) as String;
        }
        else
        {
          return _modelPath;
        }
          
      }
      // The value is stored only in common mode and silently dropped otherwise, which makes the
      // getter return whatever was last set, or null before any set.
      set
      {
        if (_isCommon)
          _modelPath = value;
      }
    }

    public String BACId
    {
      get => _isCommon ? mWrapper.GetType().GetProperty("Id")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetBACId").Invoke(mWrapper, null) as String;
    }

    public String BACRevision
    {
      get => _isCommon ? mWrapper.GetType().GetProperty("Revision")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetBACRevision").Invoke(mWrapper, null) as String;
    }

    public String BACModelId
    {
      // Common mode uses the same first-"3d"-file lookup as Name but returns that file's Id, so
      // Name and BACModelId describe the same file entry.
      get {
        if (!_isCommon)
        {
          return mWrapper.GetType().GetMethod("GetBACModelId").Invoke(mWrapper, null) as String;
        }
        else
        {
          String mModelId = null;
          var obj = (mWrapper.GetType().GetProperty("Files")?.GetValue(mWrapper, null) ?? null);
          if (obj != null && (obj is System.Collections.IList))
          {
            var mModel3D = (obj as System.Collections.IList).Cast<Object>().FirstOrDefault( (f) => f.GetType().GetProperty("ModelType").GetValue(f, null).ToString().ToLower() == "3d");
            if(mModel3D != null)
            {
              mModelId = mModel3D.GetType().GetProperty("Id")?.GetValue(mModel3D, null)?.ToString();     
            }
          }
          return mModelId;
        }
      }
    }

    public Boolean AddOrRemoveProperties
    {
      // Unboxes the method's result directly, so GetAddOrRemoveProperties must return a bool;
      // there is no common-mode branch.
      get => (bool)mWrapper.GetType().GetMethod("GetAddOrRemoveProperties").Invoke(mWrapper, null);
    }

    public Boolean AddOrRemoveVariants
    {
      get => (bool)mWrapper.GetType().GetMethod("GetAddOrRemoveVariants").Invoke(mWrapper, null);
    }

    /// <summary>
    /// Built once by the constructor and not refreshed, unlike the scalar properties that re-query
    /// the wrapper.
    /// </summary>
    public List<Variant> Variants { get; private set; }

    public List<Property> RemovedProperties { get; private set; }

    public List<Property> CreatedProperties { get; private set; }

    public BACCustomData CustomData
    {
      get
      {
        if (!_isCommon)
        {
          return new BACCustomDataCreator(mWrapper.GetType().GetMethod("GetCustomData").Invoke(mWrapper, null), false);
        }
        else
        {
          // In common mode the CaoParameters property only decides between null and a value; the
          // returned wrapper is built over this instance's own dictionary, not over the
          // CaoParameters object.
          var obj = mWrapper.GetType().GetProperty("CaoParameters")?.GetValue(mWrapper, null) ?? null;
          if (obj != null)
          {
            // A new BACCustomDataCreator is built on every access, each over the same per-instance
            // dictionary.
            return new BACCustomDataCreator(_caoParametersForSynchro, _isCommon);
          }
          else
          {
            return null;
          }
        }
      }
    }

    public BACUboDefinition UboDefinition
    {
      get
      {
        if (!_isCommon)
        {
          // Default mode wraps GetUboDefinition's result in a new BACUboDefinition on every
          // access; common mode has no UBO definition and always yields null.
          return new BACUboDefinition(mWrapper.GetType().GetMethod("GetUboDefinition").Invoke(mWrapper, null));
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Reflection view of a COBie entry; it has no common-mode branch, so its wrapper must expose
    /// the GetCode, GetValue and GetInstance methods.
    /// </summary>
    public class COBieData
    {
      private Object mWrapper;

      protected COBieData(Object inWrapper)
      {
        mWrapper = inWrapper;
      }

      public String Code
      {
        get => mWrapper.GetType().GetMethod("GetCode").Invoke(mWrapper, null) as String;
      }

      public String Value
      {
        get => mWrapper.GetType().GetMethod("GetValue").Invoke(mWrapper, null) as String;
      }

      public Boolean Instance
      {
        get => (bool)mWrapper.GetType().GetMethod("GetInstance").Invoke(mWrapper, null);
      }
    }

    /// <summary>
    /// The protected base constructor keeps COBieData from being built directly; this private
    /// subclass lets only the enclosing code create instances.
    /// </summary>
    private class COBieDataCreator : COBieData
    {
      public COBieDataCreator(Object inWrapper) : base(inWrapper)
      { }
    }

    /// <summary>
    /// The two list fields stay null here and are filled by IFCDataCreator, the only shown way to
    /// obtain an instance.
    /// </summary>
    public class IFCData
    {
      protected Object mWrapper;
      private Boolean _isCommon;
      protected List<String> mPropertySetNames;
      protected List<String> mPropertyValues;

      protected IFCData(Object inWrapper, Boolean isCommon)
      {
        mWrapper = inWrapper;
        _isCommon = isCommon;
      }

      public List<String> PropertySetNames => mPropertySetNames;

      public String PropertyName
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("IFC_PropertyName")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetPropertyName").Invoke(mWrapper, null) as String;
      }

      public String PropertyDescription
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("IFC_PropertyDescription")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetPropertyDescription").Invoke(mWrapper, null) as String;
      }

      public String PropertyType
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("IFC_PropertyType")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetPropertyType").Invoke(mWrapper, null) as String;
      }

      public String DataType
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("IFC_DataType")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetDataType").Invoke(mWrapper, null) as String;
      }

      public List<String> PropertyValues => mPropertyValues;
    }

    private class IFCDataCreator : IFCData
    {
      Boolean _isCommon;
      /// <summary>
      /// Keeps its own copy of the mode flag because the base class field is private; both lists
      /// are created before either branch so they are empty rather than null when the source has
      /// nothing.
      /// </summary>
      public IFCDataCreator(Object inWrapper, Boolean isCommon = false) : base(inWrapper, isCommon)
      {
        _isCommon = isCommon;

        mPropertySetNames = new List<String>();
        mPropertyValues = new List<String>();

        if (!_isCommon)
        {
          // The count is unboxed as UInt32, so CountPropertySetNames must return exactly that
          // type; GetPropertySetName is then called with indexes 0 to count-1.
          var count = (UInt32)mWrapper.GetType().GetMethod("CountPropertySetNames").Invoke(mWrapper, null);
          for (UInt32 i = 0; i < count; i += 1)
          {
            mPropertySetNames.Add(mWrapper.GetType().GetMethod("GetPropertySetName").Invoke(mWrapper, new object[] { i }) as String);
          }

          var countValues = (UInt32)mWrapper.GetType().GetMethod("CountValues").Invoke(mWrapper, null);
          for (UInt32 i = 0; i < countValues; i += 1)
          {
            mPropertyValues.Add(mWrapper.GetType().GetMethod("GetValue").Invoke(mWrapper, new object[] { i }) as String);
          }
        }
        else
        {
          // Common mode reads the names from the wrapped object itself; a missing or non-list
          // IFC_PropertySetNames leaves the list empty, and each item is turned into text with
          // ToString, so null items are not allowed.
          var obj = (inWrapper.GetType().GetProperty("IFC_PropertySetNames")?.GetValue(inWrapper, null) ?? null);
          if (obj != null && (obj is System.Collections.IList))
          {
            foreach (var item in (obj as System.Collections.IList))
            {
              var name = item.ToString();
              mPropertySetNames.Add(name);
            }
          }

          // Values follow the same rule as names: absent or non-list IFC_Values gives an empty
          // list.
          var objIfc_values = (inWrapper.GetType().GetProperty("IFC_Values")?.GetValue(inWrapper, null) ?? null);
          if (objIfc_values != null && (objIfc_values is System.Collections.IList))
          {
            foreach (var item in (objIfc_values as System.Collections.IList))
            {
              var value = item.ToString();
              mPropertyValues.Add(value);
            }
          }
        }
      }
    }

    /// <summary>
    /// One property value of a variant; in common mode read-only and formula flags come from the
    /// constructor rather than from the wrapper.
    /// </summary>
    public class Property
    {
      private Object mWrapper;
      private Boolean mIsCreatedFromUser;
      private Boolean _isCommon;
      private Boolean _isReadOnly;
      private Boolean _isDeterminedByFormula;
      /// <summary>
      /// Backing store handed to every common-mode PlatformSpecificCAOData wrapper for this
      /// property.
      /// </summary>
      private Dictionary<String, String> _platformSpecificCAODataForSynchro;
      private string _mappingKey;

      protected Property(Object inWrapper, Boolean isCommon = false, Boolean isReadOnly = false, Boolean isDeterminedByFormula = false, Boolean inIsCreatedByUser = false)
      {
        mWrapper = inWrapper;
        mIsCreatedFromUser = inIsCreatedByUser;
        _isCommon = isCommon;
        _isReadOnly = isReadOnly;
        _isDeterminedByFormula = isDeterminedByFormula;
        _platformSpecificCAODataForSynchro = new Dictionary<string, string>();
      }

      /// <summary>
      /// Only user-created properties in the default mode have their wrapped object destroyed when
      /// collected; common-mode and non-user wrappers are left alone.
      /// </summary>
      ~Property()
      {
        if (mIsCreatedFromUser)
        {
          if (!_isCommon)
            mWrapper.GetType().GetMethod("Destroy").Invoke(mWrapper, null);
        }
      }

      public String Name
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("Name")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetName").Invoke(mWrapper, null) as String;
      }

      public String CAOParameterTypeName
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("CAD_ParameterTypeName")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetCAOParameterTypeName").Invoke(mWrapper, null) as String;
      }

      public String CAOParameterGroup
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("CAD_ParameterGroup")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetCAOParameterGroup").Invoke(mWrapper, null) as String;
      }

      public String MappingKey
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("CAD_MappingKey")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetMappingKey").Invoke(mWrapper, null) as String;
      }

      public String BACPropertyId
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("BACPropertyId")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetBACPropertyId").Invoke(mWrapper, null) as String;
      }

      public BACCustomData CustomData
      {
        get
        {
          if (!_isCommon)
          {
            return new BACCustomDataCreator(mWrapper.GetType().GetMethod("GetCustomData").Invoke(mWrapper, null), false);
          }
          else
          {
            // Unlike the object-level CustomData, common mode here wraps the CustomData object
            // itself rather than a local dictionary.
            var obj = mWrapper.GetType().GetProperty("CustomData")?.GetValue(mWrapper, null) ?? null;

            if (obj != null)
            {
              return new BACCustomDataCreator(obj, _isCommon);
            }
            else
            {
              return null;
            }
          }
          
        }
      }

      public BACCustomData PlatformSpecificCAOData
      {
        get
        {
          if (!_isCommon)
          {
            return new BACCustomDataCreator(mWrapper.GetType().GetMethod("GetPlatformSpecificCAOData").Invoke(mWrapper, null), false);
          }
          else
          {
            // The SMPlatformSpecificCAOData property only gates null versus a value; the data
            // returned comes from this property's own dictionary, which the constructor fills
            // through AddCustomData.
            if((mWrapper.GetType().GetProperty("SMPlatformSpecificCAOData")?.GetValue(mWrapper, null) ?? null) != null)
            {
              return new BACCustomDataCreator(_platformSpecificCAODataForSynchro, _isCommon);
            }
            else
            {
              return null;
            }
          }
          
        }
      }

      public Property HasPropertyInModel
      {
        get
        {
          if (!_isCommon)
          {
            // Default mode wraps whatever HasPropertyInModel returns as a plain non-user property,
            // so the finalizer will not destroy it.
            object objProp = mWrapper.GetType().GetMethod("HasPropertyInModel").Invoke(mWrapper, null);
            if (objProp != null)
            {
              return new Property(objProp, false, false, false, false);
            }
            else
            {
              return null;
            }
          }
          else
          {
            // Common mode rebuilds the earlier model property from CAD_OldMappingKey; a null or
            // empty key means there is none and the result is null.
            string mappingKey = mWrapper.GetType().GetProperty("CAD_OldMappingKey")?.GetValue(mWrapper, null)?.ToString();
            if(mappingKey != null)
            {
              if (!string.IsNullOrEmpty(mappingKey))
              {
                // An anonymous object is read in common mode through the same property reflection,
                // so MappingKey returns this key while members it lacks, such as Name or Value,
                // come back null.
                object dynamicProperty = new { CAD_MappingKey = mappingKey };
                PropertyCreator property = new PropertyCreator(dynamicProperty, _isCommon, _isReadOnly, _isDeterminedByFormula);

                string CAD_OldPrivateData = mWrapper.GetType().GetProperty("CAD_OldPrivateData")?.GetValue(mWrapper, null)?.ToString();
                if (CAD_OldPrivateData != null)
                {
                  if (!string.IsNullOrEmpty(CAD_OldPrivateData))
                  {
                    int i = 1;
                    // CAD_OldPrivateData is a flat list of key and value pieces joined by "|||";
                    // for example "a|||1|||b|||2" becomes {a: 1, b: 2}.
                    string[] StrList = CAD_OldPrivateData.Split(new string[] { "|||" }, StringSplitOptions.None);
                    string key = "";
                    string value = "";
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    foreach (var item in StrList)
                    {
                      // Odd positions (counting from 1) set the key and even positions set the
                      // value, so pieces alternate key, value, key, value.
                      if (i % 2 == 0)
                      {
                        value = item;
                      }
                      else
                      {
                        key = item;
                      }
                      // A pair is stored only when both halves are non-empty, and both are then
                      // reset; an empty piece leaves the other half waiting for the next pair, and
                      // a repeated key makes Dictionary.Add throw.
                      if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                      {
                        dic.Add(key, value);
                        key = "";
                        value = "";
                      }
                      i++;
                    }
                    dynamicProperty = new { CAD_MappingKey = mappingKey, CustomData = dic };
                    property = new PropertyCreator(dynamicProperty, _isCommon, _isReadOnly, _isDeterminedByFormula, false);
                  }
                }
                return property;
              }
              else
              {
                return null;
              }
            }
            else
            {
              return null;
            }
          }
            
        }
      }

      public IFCData HasIFCData
      {
        get
        {
          if (!_isCommon)
          {
            Object objIFC = mWrapper.GetType().GetMethod("HasIFCData").Invoke(mWrapper, null);
            if (objIFC != null)
            {
              // Default mode builds the IFC view over the separate object that HasIFCData returns.
              return new IFCDataCreator(objIFC);
            }
            else
            {
              return null;
            }
          }
          else
          {
            // Common mode treats a non-null IFC_PropertyName as the sign that IFC data exists and
            // builds the IFC view over this same wrapper, whose IFC_ properties carry the data.
            var obj = mWrapper.GetType().GetProperty("IFC_PropertyName")?.GetValue(mWrapper, null) ?? null;
            if (obj != null)
            {
              return new IFCDataCreator(mWrapper, _isCommon);
            }
            else
            {
              return null;
            }
          }
        }
      }

      public COBieData HasCOBieData
      {
        get
        {
          // No mode branch here: if the wrapper type has no HasCOBieData method the
          // null-conditional call gives null, so common-mode objects normally report no COBie
          // data.
          var obj = mWrapper.GetType().GetMethod("HasCOBieData")?.Invoke(mWrapper, null) ?? null;
          if (obj != null)
          {
            return new COBieDataCreator(obj);
          }
          else
          {
            return null;
          }
        }
      }

      public String Value
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("CAD_Value")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetValue").Invoke(mWrapper, null) as String;
      }

      public String Unit
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("Unit")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetUnit").Invoke(mWrapper, null) as String;
      }

      public BACObjectProperty.EDataType DataType
      {
        get
        {
          if (!_isCommon)
          {
            return (BACObjectProperty.EDataType)mWrapper.GetType().GetMethod("GetDataType").Invoke(mWrapper, null);
          }
          else
          {
            // A missing DataTypeCode property falls back to kDTUndefined; when present its value
            // is cast straight to the enum.
            var prop = mWrapper.GetType().GetProperty("DataTypeCode");
            return prop == null ? BACObjectProperty.EDataType.kDTUndefined : (BACObjectProperty.EDataType)prop.GetValue(mWrapper, null);
          }      
        }
      }

      public BACObjectProperty.EEditType EditType
      {
        get
        {
          if (!_isCommon)
          {
            return (BACObjectProperty.EEditType)mWrapper.GetType().GetMethod("GetEditType").Invoke(mWrapper, null);
          }
          else
          {
            // EditTypeCode follows the same rule as DataTypeCode, defaulting to kETUndefined when
            // absent.
            var prop = mWrapper.GetType().GetProperty("EditTypeCode");
            return prop == null ? BACObjectProperty.EEditType.kETUndefined : (BACObjectProperty.EEditType)prop.GetValue(mWrapper, null);
          }
        }
      }

      public Boolean IsReadOnly
      {
        get
        {
          if (!_isCommon)
          {
            return (Boolean)mWrapper.GetType().GetMethod("GetIsReadOnly").Invoke(mWrapper, null);
          }
          else
          {
            // Common mode returns the flag captured by the constructor, which the object-level
            // constructor reads from the variant value holding this property.
            return _isReadOnly;
          }
        }
      }

      public Boolean IsDeterminedByFormula
      {
        get
        {
          if (!_isCommon)
          {
            return (Boolean)mWrapper.GetType().GetMethod("GetIsDeterminedByFormula").Invoke(mWrapper, null);
          }
          else
          {
            return _isDeterminedByFormula;
          }
        }
      }
    }

    public class PropertyCreator : Property
    {
      /// <summary>
      /// Public entry point for building Property instances, since the base constructor is
      /// protected.
      /// </summary>
      public PropertyCreator(Object inWrapper, Boolean isCommon = false, Boolean isReadOnly = false, Boolean isDeterminedByFormula = false, Boolean isCreatedFromUser = false) : base(inWrapper, isCommon, isReadOnly, isDeterminedByFormula, isCreatedFromUser)
      {
      }
    }

    public class LinkedVariant
    {
      private Object mWrapper;
      private bool _isCommon;

      protected LinkedVariant(Object inWrapper, Boolean isCommon)
      {
        mWrapper = inWrapper;
        _isCommon = isCommon;
      }

      public String Id
      {
        get => _isCommon ? mWrapper.GetType().GetProperty("Id")?.GetValue(mWrapper, null)?.ToString() : mWrapper.GetType().GetMethod("GetId").Invoke(mWrapper, null) as String;
      }
    }

    public class LinkedVariantCreator : LinkedVariant
    {
      public LinkedVariantCreator(Object inWrapper, Boolean isCommon = false) : base(inWrapper, isCommon)
      { }
    }

    public class Variant
    {
      /// <summary>
      /// Both lists start empty and are filled by the enclosing constructor after the variant is
      /// created.
      /// </summary>
      protected Variant(String iName, String iId)
      {
        Name = iName;
        Id = iId;
        Properties = new List<Property>();
        LinkedVariants = new List<LinkedVariant>();
      }

      public String Name { get; private set; }

      public String Id { get; private set; }

      public List<LinkedVariant> LinkedVariants { get; private set; }

      public List<Property> Properties { get; private set; }
    }

    public class VariantCreator : Variant
    {
      public VariantCreator(String Name, String Id) : base(Name, Id)
      {
        // Nothing to do
      }
    }

    /// <summary>
    /// The object every top-level property and the constructor read from by reflection; it is kept
    /// for the lifetime of this instance.
    /// </summary>
    private Object mWrapper;

    /// <summary>
    /// Fixed at construction; selects method-based access when false and property-based access when
    /// true throughout this class.
    /// </summary>
    private Boolean _isCommon;

    /// <summary>
    /// Only used in common mode, where the wrapper supplies no model path of its own.
    /// </summary>
    private String _modelPath;

    /// <summary>
    /// Created empty in the constructor and wrapped by the common-mode CustomData getter.
    /// </summary>
    private Dictionary<string, string> _caoParametersForSynchro;

    /// <summary>
    /// All three lists are created before the mode branch, so they are empty rather than null
    /// whenever the wrapper supplies nothing.
    /// </summary>
    public BACObjectCreation(Object inWrapper, Boolean isCommon = false)
    {
      mWrapper = inWrapper;
      _isCommon = isCommon;
      _caoParametersForSynchro = new Dictionary<string, string>();
      // Get Variants
      Variants = new List<Variant>();
      RemovedProperties = new List<Property>();
      CreatedProperties = new List<Property>();

      if (!_isCommon)
      {
        //Get Removed Properties
        var removedPropertiesNbr = (UInt32)mWrapper.GetType().GetMethod("GetRemovedPropertiesNbr").Invoke(mWrapper, null);
        // Removed and created properties are read only in default mode; common mode leaves both
        // lists empty.
        for (UInt32 removedPropertyIndex = 0; removedPropertyIndex < removedPropertiesNbr; removedPropertyIndex += 1)
        {
          var removedProperty = new PropertyCreator(mWrapper.GetType().GetMethod("GetRemovedProperty").Invoke(mWrapper, new object[] { removedPropertyIndex }), false, false, false, false);

          RemovedProperties.Add(removedProperty);
        }

        //Get Created Properties
        var createdPropertiesNbr = (UInt32)mWrapper.GetType().GetMethod("GetCreatedPropertiesNbr").Invoke(mWrapper, null);
        for (UInt32 createdPropertyIndex = 0; createdPropertyIndex < createdPropertiesNbr; createdPropertyIndex += 1)
        {
          var createdProperty = new PropertyCreator(mWrapper.GetType().GetMethod("GetCreatedProperty").Invoke(mWrapper, new object[] { createdPropertyIndex }), false, false, false, false);

          CreatedProperties.Add(createdProperty);
        }

        //Get Variants
        var variantsNbr = (UInt32)mWrapper.GetType().GetMethod("GetVariantsNbr").Invoke(mWrapper, null);
        for (UInt32 variantIndex = 0; variantIndex < variantsNbr; variantIndex += 1)
        {
          // Name, Id
          var name = mWrapper.GetType().GetMethod("GetVariantName").Invoke(mWrapper, new object[] { variantIndex }) as String;
          var id = mWrapper.GetType().GetMethod("GetVariantId").Invoke(mWrapper, new object[] { variantIndex }) as String;
          VariantCreator variant = new VariantCreator(name, id);

          // Each variant's property and linked-variant counts are asked for with the variant's
          // index, and each item is then fetched with the pair (variantIndex, itemIndex).
          var propertiesNbr = (UInt32)mWrapper.GetType().GetMethod("GetPropertiesNbr").Invoke(mWrapper, new object[] { variantIndex });
          var linkedVariantsNbr = (UInt32)mWrapper.GetType().GetMethod("GetLinkedVariantsNbr").Invoke(mWrapper, new object[] { variantIndex });

          // Get Properties
          for (UInt32 propertyIndex = 0; propertyIndex < propertiesNbr; propertyIndex += 1)
          {
            Object[] getPropertyArgs = new Object[] { variantIndex, propertyIndex };
            var property = new PropertyCreator(mWrapper.GetType().GetMethod("GetProperty").Invoke(mWrapper, getPropertyArgs), false, false, false, false);

            variant.Properties.Add(property);
          }

          // Get Linked Variants
          for (UInt32 variantlinkIndex = 0; variantlinkIndex < linkedVariantsNbr; variantlinkIndex += 1)
          {
            Object[] getLinkedVariantArgs = new Object[] { variantIndex, variantlinkIndex };
            var linkedVariant = new LinkedVariantCreator(mWrapper.GetType().GetMethod("GetLinkedVariant").Invoke(mWrapper, getLinkedVariantArgs), false);

            variant.LinkedVariants.Add(linkedVariant);
          }

          Variants.Add(variant);
        }
      }
      else
      {
        // Common mode reads a Variants list; a missing or non-list value leaves Variants empty.
        var obj = (inWrapper.GetType().GetProperty("Variants")?.GetValue(inWrapper, null) ?? null);
        if (obj != null && (obj is System.Collections.IList))
        {
          foreach (var item in (obj as System.Collections.IList))
          {
            var name = item.GetType().GetProperty("Name")?.GetValue(item, null)?.ToString();
            var Id = item.GetType().GetProperty("Id")?.GetValue(item, null)?.ToString();
            VariantCreator variant = new VariantCreator(name, Id);

            var obj_LinkedVariants = (item.GetType().GetProperty("LinkedVariants")?.GetValue(item, null) ?? null);
            if (obj_LinkedVariants != null && (obj_LinkedVariants is System.Collections.IList))
            {              
              foreach (var linkedVariants in (obj_LinkedVariants as System.Collections.IList))
              {
                // Null entries in LinkedVariants are skipped instead of being wrapped.
                if (linkedVariants != null)
                {
                  var linkedVariant = new LinkedVariantCreator(linkedVariants, true);
                  variant.LinkedVariants.Add(linkedVariant);
                }
              }
            }

            var obj_properties = (item.GetType().GetProperty("VariantValues")?.GetValue(item, null) ?? null);
            if (obj_properties != null && (obj_properties is System.Collections.IList))
            {
              foreach (var properties in (obj_properties as System.Collections.IList))//collection properties
              {
                if (properties != null)
                {
                  // Each non-null variant value must expose boolean IsReadOnly and
                  // IsDeterminedByFormula properties; these flags are stored on the resulting
                  // Property because the PropertiesData object alone does not supply them in this
                  // mode.
                  bool IsReadOnly = (bool)properties.GetType().GetProperty("IsReadOnly")?.GetValue(properties, null);
                  bool IsDeterminedByFormula = (bool)properties.GetType().GetProperty("IsDeterminedByFormula").GetValue(properties, null);

                  // A variant value without PropertiesData is skipped, so it adds no property to
                  // the variant.
                  var obj_properties2 = properties.GetType().GetProperty("PropertiesData")?.GetValue(properties, null) ?? null;
                  if (obj_properties2 != null)
                  {
                    var property = new PropertyCreator(obj_properties2, true, IsReadOnly, IsDeterminedByFormula, false);
                    
                    // Reaching AddCustomData requires a non-null SMPlatformSpecificCAOData, which
                    // is exactly when the PlatformSpecificCAOData getter returns a wrapper rather
                    // than null.
                    var platformSpecificParams = obj_properties2.GetType().GetProperty("SMPlatformSpecificCAOData")?.GetValue(obj_properties2, null) ?? null;
                    if (platformSpecificParams != null)
                    {
                      var parameterTypeObj = platformSpecificParams.GetType().GetProperty("CAD_ParameterType")?.GetValue(platformSpecificParams, null) ?? null;
                      var mappingTypeObj = platformSpecificParams.GetType().GetProperty("CAD_MappingType")?.GetValue(platformSpecificParams, null) ?? null;
                      var oldMappingTypeObj = platformSpecificParams.GetType().GetProperty("CAD_OldMappingType")?.GetValue(platformSpecificParams, null) ?? null;
                      // Each of the three parameter-type and mapping-type entries is copied as
                      // text only when present, so absent ones leave no key.
                      if(parameterTypeObj != null)
                      {
                        string parameterTypeString = parameterTypeObj.ToString();
                        property.PlatformSpecificCAOData.AddCustomData("CAD_ParameterType", parameterTypeString);
                      }
                      if (mappingTypeObj != null)
                      {
                        string mappingTypeString = mappingTypeObj.ToString();
                        property.PlatformSpecificCAOData.AddCustomData("CAD_MappingType", mappingTypeString);
                      }
                      if (oldMappingTypeObj != null)
                      {
                        string oldMappingTypeString = oldMappingTypeObj.ToString();
                        property.PlatformSpecificCAOData.AddCustomData("CAD_OldMappingType", oldMappingTypeString);
                      }
                    }

                    variant.Properties.Add(property);
                  }
                }
              }
            }

            Variants.Add(variant);
          }
        }
      }
    }
  }
}
