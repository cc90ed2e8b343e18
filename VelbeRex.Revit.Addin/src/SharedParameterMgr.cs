using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;


namespace VelbeRex.Revit.Addin
{
    public class SharedParameterMgr
    {
        public static string sBACStandardSharedParametersFileName = "VelbeRex_UserSharedParameters.txt";

        public static string BACStandardSharedParametersFilePath
        {
            get { return Path.Combine(GlobalApplication.ResourcesMappingsDirectory(), sBACStandardSharedParametersFileName); }
        }

        public static string CreateNewDefaultSharedParameterFile(string inFileNameSuffix = "")
        {
            string lPath = Path.Combine(Path.GetTempPath(), "VelbeRexUnknownParameters_" + inFileNameSuffix + ".txt");
            using (StreamWriter lStreamWriter = new StreamWriter(lPath, false, Encoding.Unicode))
            {
                string lData = "# This is a Revit shared parameter file.\t\t\t\t\t\t" + Environment.NewLine
                             + "# Do not edit manually.\t\t\t\t\t\t" + Environment.NewLine
                             + "*META\tVERSION\tMINVERSION\t\t\t\t" + Environment.NewLine
                             + "META\t2\t1\t\t\t\t" + Environment.NewLine;
                lData += "*GROUP\tID\tNAME\t\t\t\t" + Environment.NewLine;
                lData += "GROUP\t1\tDefault\t\t\t\t" + Environment.NewLine;
                lData += "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE" + Environment.NewLine;
                lStreamWriter.Write(lData);
                lStreamWriter.Close();
            }
            return lPath;
        }
        public static ExternalDefinition CreateDefaultSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication,
                                                                         string                                        inSharedParameterFilePath,
                                                                         string                                        inMappingKey,
                                                                         string                                        inName,
                                                                         string                                        inParameterType)
        {
            ExternalDefinition lRet     = null;
            string lData = "PARAM\t" + inMappingKey + "\t" + inName + "\t" + inParameterType + "\t\t1\t1\t\t1" + Environment.NewLine;
            using (StreamWriter lStreamWriter = new StreamWriter(inSharedParameterFilePath, true, Encoding.Unicode))
            {
                lStreamWriter.Write(lData);
                lStreamWriter.Close();
            }
            inRvtApplication.SharedParametersFilename = inSharedParameterFilePath;
            DefinitionFile lDefinitionFile = inRvtApplication.OpenSharedParameterFile();
            if (lDefinitionFile != null)
            {
                DefinitionGroup lDefinitionGroup = lDefinitionFile.Groups.ElementAt(0);
                if (lDefinitionGroup != null)
                {
                    foreach (ExternalDefinition lParam in lDefinitionGroup.Definitions)
                    {
                        if (lParam.GUID.ToString() == inMappingKey)
                        {
                            lRet = lParam;
                            break;
                        }
                    }
                }
            }
            return lRet;
        }
        public static ExternalDefinition CreateDefaultSharedParameter(Autodesk.Revit.ApplicationServices.Application                    inRvtApplication,
                                                                      string                                                           inSharedParameterFilePath,
                                                                      BACObjectCreation.Property inVelbeRexProperty)
        {
            return CreateDefaultSharedParameter(inRvtApplication,
                                                inSharedParameterFilePath,
                                                inVelbeRexProperty.MappingKey,
                                                inVelbeRexProperty.Name,
                                                inVelbeRexProperty.CAOParameterTypeName);
        }
        public static ExternalDefinition FindDefinitionByGuid(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inSharedParameterFilePath, string inGuid)
        {
            if (string.IsNullOrEmpty(inSharedParameterFilePath))
            {
                return null;
            }
            ExternalDefinition lRetExDef = null;
            inRvtApplication.SharedParametersFilename = inSharedParameterFilePath;
            DefinitionFile lSharedParamsDefFile = inRvtApplication.OpenSharedParameterFile();
            if (lSharedParamsDefFile != null)
            {
                foreach (DefinitionGroup lDefinitionGroup in lSharedParamsDefFile.Groups)
                {
                    foreach (ExternalDefinition lParam in lDefinitionGroup.Definitions)
                    {
                        if (lParam.GUID.ToString() == inGuid)
                        {
                            lRetExDef = lParam;
                            break;
                        }
                    }
                }
            }
            return lRetExDef;
        }
        public static ExternalDefinition FindDefinitionByName(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inSharedParameterFilePath, string inName)
        {
            if (string.IsNullOrEmpty(inSharedParameterFilePath))
            {
                return null;
            }
            ExternalDefinition lRetExDef = null;
            inRvtApplication.SharedParametersFilename = inSharedParameterFilePath;
            DefinitionFile lSharedParamsDefFile = inRvtApplication.OpenSharedParameterFile();
            if (lSharedParamsDefFile != null)
            {
                foreach (DefinitionGroup lDefinitionGroup in lSharedParamsDefFile.Groups)
                {
                    foreach (ExternalDefinition lParam in lDefinitionGroup.Definitions)
                    {
                        if (lParam.Name == inName)
                        {
                            lRetExDef = lParam;
                            break;
                        }
                    }
                }
            }
            return lRetExDef;
        }
        public static bool FindOrCreateStandardParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, VelbeRexDefaultParameter inVelbeRexProperty, string inParamValue, BaseRevitObject inRevitObject)
        {
            BaseRevitParameter foundParameter = inRevitObject.FindParameterByName(inVelbeRexProperty.Name);
            if (foundParameter == null)
            {
                foundParameter = inRevitObject.CreateSharedParameter(inRvtApplication,
                               inVelbeRexProperty.Name, 
                               BACStandardSharedParametersFilePath, 
                               BuiltInParameterGroup.PG_DATA,
                               false);
            }
            if (foundParameter != null)
            {
                foundParameter.SetValue(inVelbeRexProperty, inParamValue, null);
                return true;
            }
            return false;
        }
        public static BaseRevitParameter CreateParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, 
                                                         BACObjectCreation.Property                    inVelbeRexProperty,
                                                         BaseRevitObject                                            inRevitObject,
                                                         string                                                     inSharedParameterDefaultFilePath,
                                                         string                                                     inSharedParameterUnknowFilePath)
        {
            bool lIsInstance = false;
            string lIsInstancePropertyValue = inVelbeRexProperty?.CustomData?.FindCustomData(ParametersMgr.sParamIsInstanceCustomDataName);
            if (string.IsNullOrEmpty(lIsInstancePropertyValue))
            {
                lIsInstancePropertyValue = inVelbeRexProperty.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName);
            }
            if (!string.IsNullOrEmpty(lIsInstancePropertyValue) && lIsInstancePropertyValue == ParametersMgr.sParamIsInstanceName)
            {
                lIsInstance = true;
            }
            string lSharedParamFile = inSharedParameterDefaultFilePath;
            ExternalDefinition lParamDef = FindDefinitionByGuid(inRvtApplication, inSharedParameterDefaultFilePath, inVelbeRexProperty.MappingKey);
            if (lParamDef == null)
            {
                lParamDef = FindDefinitionByName(inRvtApplication, inSharedParameterDefaultFilePath, inVelbeRexProperty.Name);
                if (lParamDef == null)
                {
                    lSharedParamFile = inSharedParameterUnknowFilePath;
                    lParamDef = CreateDefaultSharedParameter(inRvtApplication,
                                                             inSharedParameterUnknowFilePath,
                                                             inVelbeRexProperty);

                }
            }
            BuiltInParameterGroup lParameterGroup = BuiltInParameterGroup.INVALID;
            if(!string.IsNullOrEmpty(inVelbeRexProperty.CAOParameterGroup))
            {
                Enum.TryParse(inVelbeRexProperty.CAOParameterGroup, out lParameterGroup);
            }
            if (lParamDef == null)
            {
                return null;
            }
            return inRevitObject.CreateSharedParameter(inRvtApplication,
                                                       lParamDef.Name,
                                                       lSharedParamFile,
                                                       lParameterGroup,
                                                       lIsInstance);
        }
        public static bool RemoveParameter(Autodesk.Revit.ApplicationServices.Application       inRvtApplication, 
                                           BACObjectCreation.Property                          inVelbeRexProperty,
                                           BaseRevitObject                                     inRevitObject,
                                           BaseRevitVariant                                    inRevitVariant)
        {
            try
            {
                BaseRevitParameter theParameterToRemove = inRevitObject.FindParameterByMappingKey(inVelbeRexProperty.MappingKey);
                if(theParameterToRemove != null)
                {
                    return inRevitObject.RemoveSharedParameter(inRvtApplication, theParameterToRemove);
                }
            }
            catch (Exception )
            {
            }
            return false;
        }
        public static BaseRevitParameter ReplaceParameter(Autodesk.Revit.ApplicationServices.Application             inRvtApplication,
                                                   BACObjectCreation.Property                inVelbeRexPropertyFrom,
                                                   BACObjectCreation.Property                inVelbeRexPropertyTo,
                                                   BaseRevitObject                                          inRevitObject,
                                                   BaseRevitVariant                                         inRevitVariant,
                                                   string                                                   inSharedParameterDefaultFilePath, 
                                                   string                                                   inSharedParameterUnknowFilePath,
                                                   BACObjectCreation                                        oCrea,
                                                   Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            try
            {
                BaseRevitParameter theParameterToReplace = inRevitObject.FindParameterByMappingKey(inVelbeRexPropertyFrom.MappingKey);
                if(theParameterToReplace != null)
                {
                    bool lIsInstance = false;
                    string lIsInstancePropertyValue = inVelbeRexPropertyTo.CustomData.FindCustomData(ParametersMgr.sParamIsInstanceCustomDataName);
                    if (!string.IsNullOrEmpty(lIsInstancePropertyValue) && lIsInstancePropertyValue == ParametersMgr.sParamIsInstanceName)
                    {
                        lIsInstance = true;
                    }
                    if (string.IsNullOrWhiteSpace(lIsInstancePropertyValue))
                    {
                        lIsInstancePropertyValue = inVelbeRexPropertyTo.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName);
                        if (!string.IsNullOrEmpty(lIsInstancePropertyValue) && lIsInstancePropertyValue == ParametersMgr.sParamIsInstanceName)
                        {
                            lIsInstance = true;
                        }
                    }

                    // Findorcreate parameter ExternalDefinition
                    ExternalDefinition lParamDef = null;
                    if (!string.IsNullOrWhiteSpace(inSharedParameterDefaultFilePath))
                    {
                        lParamDef = FindDefinitionByGuid(inRvtApplication, inSharedParameterDefaultFilePath, inVelbeRexPropertyTo.MappingKey);
                    }
                    if (lParamDef == null)
                    {
                        lParamDef = CreateDefaultSharedParameter(inRvtApplication,
                                                                 inSharedParameterUnknowFilePath,
                                                                 inVelbeRexPropertyTo);
                    }

                    // Find parameter group
                    BuiltInParameterGroup lParameterGroup = theParameterToReplace.RvtDefinition.ParameterGroup;

                    return inRevitObject.ReplaceSharedParameter(inRvtApplication,
                                                                theParameterToReplace,
                                                                lParamDef,
                                                                lParameterGroup,
                                                                lIsInstance,
                                                                oCrea,
                                                                parameterNamestoReplaceInFormulas);
                }
            }
            catch(Exception )
            {
            }
            return null;
        }
        // Shared param for project
        public static Parameter CreateProjectSharedParameter(Element             inRvtSystemFamily, 
                                                             ElementType         inRvtSystemFamilyType, 
                                                             BuiltInCategory     inRvtBuiltinCategory,
                                                             ExternalDefinition  inRvtDefinition, 
                                                             bool isInstance,
                                                             BuiltInParameterGroup inRvtParameterGroup = BuiltInParameterGroup.INVALID)
        {
            Document lRvtDocument = null;
            if (inRvtSystemFamily != null)
            {
                lRvtDocument = inRvtSystemFamily.Document;
            }
            if (inRvtSystemFamilyType != null)
            {
                lRvtDocument = inRvtSystemFamilyType.Document;
            }
            Category lCategory = lRvtDocument.Settings.Categories.get_Item(inRvtBuiltinCategory);
            bool     lInserted = false;
            BindingMap lBindingMap = lRvtDocument.ParameterBindings;
            if (lBindingMap.Contains(inRvtDefinition))
            {
                var lBinding = lBindingMap[inRvtDefinition];
                if (lBinding is ElementBinding)
                {
                    ElementBinding lElementBinding = lBinding as ElementBinding;
                    lElementBinding.Categories.Insert(lCategory);
                    lInserted = lBindingMap.ReInsert(inRvtDefinition, lElementBinding, inRvtParameterGroup);
                }
            }
            else
            {
                CategorySet lCategorySet = lRvtDocument.Application.Create.NewCategorySet();
                lCategorySet.Insert(lCategory);
                Binding lBinding = null;
                if (isInstance)
                {
                    lBinding = lRvtDocument.Application.Create.NewInstanceBinding(lCategorySet);
                }
                else
                {
                    lBinding = lRvtDocument.Application.Create.NewTypeBinding(lCategorySet);
                }
                if (inRvtParameterGroup != BuiltInParameterGroup.INVALID)
                    lInserted = lBindingMap.Insert(inRvtDefinition, lBinding, inRvtParameterGroup);
                else
                    lInserted = lBindingMap.Insert(inRvtDefinition, lBinding);
            }
            if(inRvtSystemFamilyType == null)
            {
                inRvtSystemFamilyType = inRvtSystemFamily.Document.GetElement(inRvtSystemFamily.GetTypeId()) as ElementType;
            }
            if (lInserted)
            {
                foreach (Parameter lRevitParameter in (inRvtSystemFamilyType == null) ? inRvtSystemFamily.Parameters : inRvtSystemFamilyType.Parameters)
                {
                    if (lRevitParameter.Definition.Name == inRvtDefinition.Name)
                    {
                        return lRevitParameter;
                    }
                }
            }
            return null;
        }

        public static void AddOrUpdateBACIdentifier(Document doc, string bacIdentifier, string inValue, ElementType type = null)
        {
            if (type == null)
            {
                FamilyParameter foundFamParam = FindSharedParameterByName(doc, bacIdentifier);
                if (foundFamParam == null)
                {
                    ExternalDefinition defFound = GetExternalDefinitionByName(bacIdentifier, BACStandardSharedParametersFilePath);
                    if (defFound != null)
                    {
                        foundFamParam = doc.FamilyManager.AddParameter(defFound, BuiltInParameterGroup.PG_DATA, false);

                    }
                }
                if (foundFamParam != null)
                {
                    SetParameterValue(doc, foundFamParam, inValue);
                }
            }
            else
            {
                Parameter revitParam = FindSharedParameterByNameSF(bacIdentifier,type);
                if(revitParam == null)
                {
                    revitParam = CreateSharedParameter(type, bacIdentifier, BuiltInParameterGroup.PG_DATA,
                                                      false, BACStandardSharedParametersFilePath);

                }
                if (revitParam != null)
                {
                    SetParameterValueSF(revitParam, inValue);
                }
            }
        }
        private static void SetParameterValueSF(Parameter inParameter, string inValue)
        {
            if (inParameter != null)
            {
                if (inParameter.IsReadOnly )
                {
                    return;
                }
                if(inParameter.StorageType!= StorageType.String)
                {
                    inValue = inValue?.Replace(',', '.');
                }
                
                try
                {
                    if(inParameter.AsValueString() == inValue)
                    {
                        return;
                    }
                    if (inParameter.SetValueString(inValue))
                    {
                        return;
                    }
                }
                catch(Exception )
                {
                }
                try
                {
                    StorageType lStorageType = inParameter.StorageType;
                    switch (lStorageType)
                    {
                        case StorageType.String:
                            inParameter.Set(inValue);
                            break;
                        case StorageType.Double:
                            double lValueDouble = Convert.ToDouble(inValue);
                            inParameter.Set(lValueDouble);
                            break;
                        case StorageType.Integer:
                            int lValueInt = Convert.ToInt32(inValue);
                            inParameter.Set(lValueInt);
                            break;
                        default:
                            inParameter.Set(inValue);
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        private static FamilyParameter FindSharedParameterByName(Document doc, string inName)
        {
            foreach (FamilyParameter lFamParam in doc.FamilyManager.Parameters)
            {
                try
                {
                    if (lFamParam.Definition.Name == inName)
                    {
                        return lFamParam;
                    }
                }
                catch
                {
                }
            }
            return null;
        }
        private static Parameter FindSharedParameterByNameSF(string inName, ElementType type)
        {
            foreach (Parameter lFamParam in type.Parameters)
            {
                try
                {
                    if (lFamParam.Definition.Name == inName)
                    {
                        return lFamParam;
                    }
                }
                catch
                {
                }
            }
            return null;
        }
        private static void SetParameterValue(Document doc, FamilyParameter inParameter, string inValue)
        {
            if (doc != null && inParameter != null)
            {
                if (inParameter.IsReadOnly || inParameter.IsReporting)
                {
                    return;
                }
                if (inParameter.IsDeterminedByFormula)
                {
                    return;
                }
                if (inParameter.StorageType != StorageType.String)
                {
                    inValue = inValue?.Replace(',', '.');
                }
                try
                {
                    if (doc.FamilyManager.CurrentType.AsValueString(inParameter) == inValue)
                    {
                        return;
                    }
                    doc.FamilyManager.SetValueString(inParameter, inValue);
                }
                catch (Exception)
                {
                    try
                    {
                        StorageType lStorageType = inParameter.StorageType;
                        switch (lStorageType)
                        {
                            case StorageType.String:
                                doc.FamilyManager.Set(inParameter, inValue);
                                break;
                            case StorageType.Double:
                                double lValueDouble = Convert.ToDouble(inValue);
                                doc.FamilyManager.Set(inParameter, lValueDouble);
                                break;
                            case StorageType.Integer:
                                int lValueInt = Convert.ToInt32(inValue);
                                doc.FamilyManager.Set(inParameter, lValueInt);
                                break;
                            default:
                                doc.FamilyManager.Set(inParameter, inValue);
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        private static ExternalDefinition GetExternalDefinitionByName(string inName, string inSharedParameterFilePath)
        {
            ExternalDefinition lExternalDefinitionFound = null;
            GlobalApplication.sUIApp.Application.SharedParametersFilename = inSharedParameterFilePath;
            DefinitionFile lSharedParamsDefFile = GlobalApplication.sUIApp.Application.OpenSharedParameterFile();
            if (lSharedParamsDefFile != null)
            {
                DefinitionGroup lDefinitionGroup = lSharedParamsDefFile.Groups.ElementAt(0);
                if (lDefinitionGroup != null)
                {
                    foreach (ExternalDefinition lParam in lDefinitionGroup.Definitions)
                    {
                        if (lParam.Name == inName)
                        {
                            lExternalDefinitionFound = lParam;
                            break;
                        }
                    }
                }
            }
            return lExternalDefinitionFound;
        }
        private static Parameter CreateSharedParameter(ElementType type, string inParamName, BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance, string inSharedParameterFilePath)
        {
            ExternalDefinition lParamDef = GetExternalDefinitionByName(inParamName, inSharedParameterFilePath);
            if (lParamDef != null && type != null)
            {
                BuiltInCategory lRvtCAOBuiltInCategory = (BuiltInCategory)type.Category.Id.IntegerValue;
                Category lRvtBuiltInCategory = type.Document.Settings.Categories.get_Item(lRvtCAOBuiltInCategory);
                bool lIsInsert = false;
                BindingMap lBindingMap = type.Document.ParameterBindings;
                if (lBindingMap.Contains(lParamDef))
                {
                    var lBinding = lBindingMap[lParamDef];
                    if (lBinding is ElementBinding)
                    {
                        ElementBinding lElementBinding = lBinding as ElementBinding;
                        lElementBinding.Categories.Insert(lRvtBuiltInCategory);
                        lIsInsert = lBindingMap.ReInsert(lParamDef, lElementBinding, inRvtParameterGroup);
                    }
                }
                else
                {
                    CategorySet lCategorySet = type.Document.Application.Create.NewCategorySet();
                    lCategorySet.Insert(lRvtBuiltInCategory);
                    Binding lBinding;
                    if (inIsInstance)
                    {
                        lBinding = type.Document.Application.Create.NewInstanceBinding(lCategorySet);
                    }
                    else
                    {
                        lBinding = type.Document.Application.Create.NewTypeBinding(lCategorySet);
                    }
                    if (inRvtParameterGroup != BuiltInParameterGroup.INVALID)
                        lIsInsert = lBindingMap.Insert(lParamDef, lBinding, inRvtParameterGroup);
                    else
                        lIsInsert = lBindingMap.Insert(lParamDef, lBinding);
                }
                if (lIsInsert)
                {
                    foreach (Parameter lParam in type.Parameters)
                    {
                        if (lParam.Definition.Name == lParamDef.Name)
                        {
                            return lParam;
                        }
                    }
                }
            }
            return null;
        }
    }
}
