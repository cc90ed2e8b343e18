// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the catalogue objects the engine
// hands to its host in a download (object creation, its properties, linked variants, IFC and COBie data).
using System.Collections.Generic;

namespace BACManaged
{
    public class BACObjectCreation
    {
        internal string UboKind, CaoId, Name, Category, ModelPath, BACId, BACRevision, BACModelId;
        internal bool AddOrRemoveProperties, AddOrRemoveVariants;
        internal readonly BACCustomData CustomData = new BACCustomData();
        internal readonly BACUboDefinition UboDefinition = new BACUboDefinition();
        internal readonly List<BACObjectCreationProperty> RemovedProperties = new List<BACObjectCreationProperty>();
        internal readonly List<BACObjectCreationProperty> CreatedProperties = new List<BACObjectCreationProperty>();
        internal readonly List<Variant> Variants = new List<Variant>();

        internal class Variant
        {
            internal string Name, Id;
            internal readonly List<BACObjectCreationProperty> Properties = new List<BACObjectCreationProperty>();
            internal readonly List<BACObjectCreationLinkedVariant> LinkedVariants = new List<BACObjectCreationLinkedVariant>();
        }

        public string GetUboKind() { return UboKind; }
        public void SetUboKind(string inValue) { UboKind = inValue; }
        public string GetCaoID() { return CaoId; }
        public string GetName() { return Name; }
        public string GetCategory() { return Category; }
        public string GetModelPath() { return ModelPath; }
        public string GetBACId() { return BACId; }
        public string GetBACRevision() { return BACRevision; }
        public string GetBACModelId() { return BACModelId; }
        public bool GetAddOrRemoveProperties() { return AddOrRemoveProperties; }
        public bool GetAddOrRemoveVariants() { return AddOrRemoveVariants; }
        public BACCustomData GetCustomData() { return CustomData; }
        public BACUboDefinition GetUboDefinition() { return UboDefinition; }
        public uint GetRemovedPropertiesNbr() { return (uint)RemovedProperties.Count; }
        public BACObjectCreationProperty GetRemovedProperty(uint inIndex) { return RemovedProperties[(int)inIndex]; }
        public uint GetCreatedPropertiesNbr() { return (uint)CreatedProperties.Count; }
        public BACObjectCreationProperty GetCreatedProperty(uint inIndex) { return CreatedProperties[(int)inIndex]; }
        public uint GetVariantsNbr() { return (uint)Variants.Count; }
        public string GetVariantName(uint inVariant) { return Variants[(int)inVariant].Name; }
        public string GetVariantId(uint inVariant) { return Variants[(int)inVariant].Id; }
        public uint GetPropertiesNbr(uint inVariant) { return (uint)Variants[(int)inVariant].Properties.Count; }
        public uint GetLinkedVariantsNbr(uint inVariant) { return (uint)Variants[(int)inVariant].LinkedVariants.Count; }
        public BACObjectCreationProperty GetProperty(uint inVariant, uint inProperty) { return Variants[(int)inVariant].Properties[(int)inProperty]; }
        public BACObjectCreationLinkedVariant GetLinkedVariant(uint inVariant, uint inLink) { return Variants[(int)inVariant].LinkedVariants[(int)inLink]; }
    }

    public class BACObjectCreationProperty
    {
        internal string Name, CAOParameterTypeName, CAOParameterGroup, MappingKey, BACPropertyId, Value, Unit;
        internal int DataType, EditType;
        internal bool IsReadOnly, IsDeterminedByFormula;
        internal readonly BACCustomData CustomData = new BACCustomData();
        internal readonly BACCustomData PlatformSpecificCAOData = new BACCustomData();
        internal BACObjectCreationProperty PropertyInModel;
        internal BACIFCData IFCData;
        internal BACCOBieData COBieData;

        public void Destroy() { }
        public string GetName() { return Name; }
        public string GetCAOParameterTypeName() { return CAOParameterTypeName; }
        public string GetCAOParameterGroup() { return CAOParameterGroup; }
        public string GetMappingKey() { return MappingKey; }
        public string GetBACPropertyId() { return BACPropertyId; }
        public string GetValue() { return Value; }
        public string GetUnit() { return Unit; }
        public BACCustomData GetCustomData() { return CustomData; }
        public BACCustomData GetPlatformSpecificCAOData() { return PlatformSpecificCAOData; }
        /// <summary>The property as the model held it before (old mapping key), or null.</summary>
        public BACObjectCreationProperty HasPropertyInModel() { return PropertyInModel; }
        public BACIFCData HasIFCData() { return IFCData; }
        public BACCOBieData HasCOBieData() { return COBieData; }
        public int GetDataType() { return DataType; }
        public int GetEditType() { return EditType; }
        public bool GetIsReadOnly() { return IsReadOnly; }
        public bool GetIsDeterminedByFormula() { return IsDeterminedByFormula; }
    }

    public class BACObjectCreationLinkedVariant
    {
        internal string Id;
        public string GetId() { return Id; }
    }

    public class BACIFCData
    {
        internal string PropertyName, PropertyDescription, PropertyType, DataType;
        internal readonly List<string> PropertySetNames = new List<string>();
        internal readonly List<string> Values = new List<string>();

        public string GetPropertyName() { return PropertyName; }
        public string GetPropertyDescription() { return PropertyDescription; }
        public string GetPropertyType() { return PropertyType; }
        public string GetDataType() { return DataType; }
        public uint CountPropertySetNames() { return (uint)PropertySetNames.Count; }
        public string GetPropertySetName(uint inIndex) { return PropertySetNames[(int)inIndex]; }
        public uint CountValues() { return (uint)Values.Count; }
        public string GetValue(uint inIndex) { return Values[(int)inIndex]; }
    }

    public class BACCOBieData
    {
        internal string Code, Value;
        internal bool Instance;
        public string GetCode() { return Code; }
        public string GetValue() { return Value; }
        public bool GetInstance() { return Instance; }
    }
}
