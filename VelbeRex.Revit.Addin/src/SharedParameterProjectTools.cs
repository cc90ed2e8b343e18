using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.Tools;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Binds shared parameters to the active project for the engine's "createsharedparametersproject"
    /// and "updatesharedparametersproject" signals. The signal's first string is the shared
    /// parameter file; the others name the parameters of that file (by name or GUID) to bind, all
    /// of them when none is named. They are bound as instance parameters of every category that
    /// takes bound parameters, in the Data group.
    /// </summary>
    public static class SharedParameterProjectTools
    {
        /// <summary>
        /// Binds the parameters not bound yet; those already bound are left as they are.
        /// </summary>
        public static void CreateSharedParametersProject(UIApplication uiApp, List<string> inParameters)
        {
            BindSharedParameters(uiApp, inParameters, false);
        }

        /// <summary>
        /// Binds the parameters not bound yet and binds the others again to every category.
        /// </summary>
        public static void UpdateSharedParametersProject(UIApplication uiApp, List<string> inParameters)
        {
            BindSharedParameters(uiApp, inParameters, true);
        }

        private static void BindSharedParameters(UIApplication uiApp, List<string> inParameters, bool inRebindExisting)
        {
            Document doc = uiApp.ActiveUIDocument?.Document;
            if (doc == null || doc.IsFamilyDocument)
                return;

            string sharedParameterFile = inParameters[0];
            List<ExternalDefinition> definitions = new List<ExternalDefinition>();
            if (inParameters.Count == 1)
            {
                uiApp.Application.SharedParametersFilename = sharedParameterFile;
                DefinitionFile definitionFile = uiApp.Application.OpenSharedParameterFile();
                if (definitionFile != null)
                {
                    foreach (DefinitionGroup group in definitionFile.Groups)
                        foreach (ExternalDefinition definition in group.Definitions)
                            definitions.Add(definition);
                }
            }
            for (int i = 1; i < inParameters.Count; i++)
            {
                ExternalDefinition definition = SharedParameterMgr.FindDefinitionByGuid(uiApp.Application, sharedParameterFile, inParameters[i])
                                                ?? SharedParameterMgr.FindDefinitionByName(uiApp.Application, sharedParameterFile, inParameters[i]);
                if (definition != null)
                    definitions.Add(definition);
            }
            if (definitions.Count == 0)
                return;

            CategorySet categories = uiApp.Application.Create.NewCategorySet();
            foreach (Category category in doc.Settings.Categories)
            {
                if (category.AllowsBoundParameters)
                    categories.Insert(category);
            }

            using (BACTransaction transaction = new BACTransaction(doc, "VelbeRex shared parameters", true))
            {
                transaction.Start();
                BindingMap bindingMap = doc.ParameterBindings;
                foreach (ExternalDefinition definition in definitions)
                {
                    if (!bindingMap.Contains(definition))
                        bindingMap.Insert(definition, uiApp.Application.Create.NewInstanceBinding(categories), BuiltInParameterGroup.PG_DATA);
                    else if (inRebindExisting)
                        bindingMap.ReInsert(definition, uiApp.Application.Create.NewInstanceBinding(categories), BuiltInParameterGroup.PG_DATA);
                }
                transaction.Commit();
            }
        }
    }
}
