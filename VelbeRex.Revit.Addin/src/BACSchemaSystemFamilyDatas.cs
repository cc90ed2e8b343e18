/*
 * Keeps a family name and category on a project document as an extensible-storage entity attached
 * to its ProjectInformation element, under a fixed schema name and GUID. Set looks up that schema
 * among those loaded in the session, builds it with two public string fields if it is absent, and
 * writes both values. Get finds the schema in a similar way but reads back only the family-name
 * field. Both do nothing for family documents, and Get returns null there.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace VelbeRex.Revit.Addin
{
    public class BACSchemaSystemFamilyDatas
    {
        #region members
        /// <summary>
        /// The schema name, field names and GUID are what identify data already stored in
        /// documents, so changing any of them means existing entities are no longer matched by this
        /// code.
        /// </summary>
        public static String sSchemaName = "VelbeRexSchema";
        public static string sFamilyNameVariableName = "FamilyName";
        public static string sFamilyCategoryVariableName = "FamilyCategory";
        public static String sSchemaUUIDVersion1Str = "1023f042-a41a-4b5d-ac1e-8912218ce96e";
        public static Guid sSchemaUUIDVersion1 = new Guid(sSchemaUUIDVersion1Str); //v1 the first delivery
        #endregion

        #region accessors
        public static string Get(Document inDocument)
        {
            if (inDocument.IsFamilyDocument)
            {
                return null;
            }

            // The first listed schema with the matching name decides the result: if its GUID
            // differs, null is returned without looking at later schemas, whereas Set requires
            // both name and GUID to match.
            foreach (Schema item in Schema.ListSchemas())
            {
                if (item.SchemaName == sSchemaName)
                {
                    if (item.GUID == sSchemaUUIDVersion1)
                    {
                        Entity lEntity = inDocument.ProjectInformation.GetEntity(item);
                        // GetEntity yields an invalid entity when the element carries no data for
                        // this schema, for example before any Set call, hence the IsValid check.
                        if (lEntity != null && lEntity.IsValid() == true)
                        {
                            return lEntity.Get<String>(sFamilyNameVariableName);
                        }
                        return null;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return null;
        }
        #endregion

        #region functions
        public static void Set(Document inDocument, string inCategory, string inFamilyName)
        {
            if (inDocument.IsFamilyDocument == true)
            {
                return;
            }

            Schema lFvRvtSchema = null;

            // Search for the schema
            foreach (Schema item in Schema.ListSchemas())
            {
                if (item.SchemaName == sSchemaName && item.GUID == sSchemaUUIDVersion1)
                {
                    lFvRvtSchema = item;
                    break;
                }
            }

            // The schema is built only when it is not yet in the session, and later calls find it
            // through ListSchemas.
            if (lFvRvtSchema == null)
            {
                //create new
                SchemaBuilder lSB = new SchemaBuilder(sSchemaUUIDVersion1);
                //set permissions
                lSB.SetReadAccessLevel(AccessLevel.Public);
                // Public read and write access lets any add-in read or overwrite these fields.
                lSB.SetWriteAccessLevel(AccessLevel.Public);
                //name
                lSB.SetSchemaName(sSchemaName);
                //now the variable names
                lSB.AddSimpleField(sFamilyNameVariableName, typeof(string));
                lSB.AddSimpleField(sFamilyCategoryVariableName, typeof(string));

                //make the final schema
                lFvRvtSchema = lSB.Finish();
            }

            if (lFvRvtSchema != null)
            {
                // Create a new Entity string variable within the schema  
                Entity lEntity = new Entity(lFvRvtSchema);
                // Set the data of the entity
                lEntity.Set<String>(sFamilyNameVariableName, inFamilyName);
                lEntity.Set<String>(sFamilyCategoryVariableName, inCategory);
                // Put the Entity On the Element
                inDocument.ProjectInformation.SetEntity(lEntity);
            }
        }
        #endregion
    }
}
