/*
 * Stores and reads a mapping from parameter names to a GUID and a property id as one XML string in
 * Revit extensible storage. The string is attached to the owner family in a family document, or to
 * the project information element otherwise. Set registers the schema on first use, merges one
 * mapping into the stored XML and writes the whole string back. Get and GetInitialMappingKey read
 * the string, parse it with ParseMappings and search the resulting name/value pairs. The XML has
 * the form <root><Mapping><Name/><Guid/><PropertyId/></Mapping>...</root>.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using System.Xml;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.ElectricalAnalysis;

namespace VelbeRex.Revit.Addin
{
    public class BACSchemaFamilyParameterMapping
    {
        /// <summary>
        /// The schema name and GUID together identify the storage schema, and a lookup needs both
        /// to match; the field named here holds the entire XML string.
        /// </summary>
        public static string sSchemaName = "VelbeRexSchemaFamilyParameterMapping";
        public static Guid sSchemaUUIDVersion1 = new Guid("{9899b9cd-9135-47d7-be71-f6af21043ebd}");
        public static string sVariableName = "MappingXML";

        

        /// <summary>
        /// Chooses where mappings live: the family element in a family document, otherwise the
        /// project information element. It returns null when neither exists, and every caller then
        /// does nothing.
        /// </summary>
        private static Element GetConcernedElement(Document inDocument)
        {
            Element concernedElement = null;
            if (inDocument.IsFamilyDocument && inDocument.OwnerFamily != null)
            {
                concernedElement = inDocument.OwnerFamily;
            }
            else if (inDocument.ProjectInformation != null)
            {
                concernedElement = inDocument.ProjectInformation;
            }
            return concernedElement;
        }

        /// <summary>
        /// Returns one pair per Mapping element, keyed by its Name, with the value list [Guid,
        /// PropertyId]. A missing child leaves its slot empty, and mappings with an empty Name are
        /// dropped. Duplicate names are all kept in document order. Malformed or null XML throws
        /// inside LoadXml, so the result is an empty list.
        /// </summary>
        public static List<KeyValuePair<string, List<string>>> ParseMappings(string inXmlData)
        {
            List<KeyValuePair<string, List<string>>> toreturn = new List<KeyValuePair<string, List<string>>>();
            try
            {



                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(inXmlData);
                // GetElementsByTagName matches Mapping elements at any depth, not only those
                // directly under the root.
                var mappingNodeList = xmlDoc.GetElementsByTagName("Mapping");
                foreach (XmlNode mappingNode in mappingNodeList)
                {
                    string Name = "";
                    string Guid = "";
                    string PropertyId = "";
                    foreach (XmlNode node in mappingNode.ChildNodes)
                    {
                        if (node.Name == "Name")
                        {
                            Name = node.InnerText;
                        }
                        if (node.Name == "Guid")
                        {
                            Guid = node.InnerText;
                        }
                        if (node.Name == "PropertyId")
                        {
                            PropertyId = node.InnerText;
                        }
                    }
                    
                    List<string> valToAdd = new List<string>(new string[] { Guid, PropertyId });
                    if (!string.IsNullOrEmpty(Name) && valToAdd.Count() == 2)
                    {
                        toreturn.Add(new KeyValuePair<string, List<string>>(Name,valToAdd));
                    }
                }
            }
            catch (Exception)
            {
                //Just don't do anything
            }
            return toreturn;

        }

        /// <summary>
        /// Searches the schemas Revit has in memory one by one and returns null when none matches
        /// both the name and the GUID.
        /// </summary>
        public static Schema FindSchema(string inSchemaName, Guid inSchemaGuid)
        {
            foreach (var item in Schema.ListSchemas())
            {
                if (item.SchemaName == inSchemaName && item.GUID == inSchemaGuid)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup: returns the Name of the first mapping whose Guid or PropertyId equals
        /// the given string, or null when there is none. Example: with a stored mapping Name
        /// "Width", Guid "g1", passing "g1" returns "Width".
        /// </summary>
        public static string GetInitialMappingKey(Document inDocument, string inBACParameterGuid)
        {
            Element concernedElement = GetConcernedElement(inDocument);
            if (concernedElement != null)
            {
                Schema sch = FindSchema(sSchemaName, sSchemaUUIDVersion1);
                if (sch != null)
                {
                    Entity ent = concernedElement.GetEntity(sch);
                    if (ent != null && ent.IsValid())
                    {
                        string xmlData = ent.Get<string>(sVariableName);
                        if (!string.IsNullOrEmpty(xmlData))
                        {
                            var parsed = ParseMappings(xmlData);
                            foreach (KeyValuePair<string, List<string>> curpair in parsed)
                            {
                                // Contains checks both slots of the value list, so a string equal
                                // to a PropertyId also matches.
                                if (curpair.Value.Contains(inBACParameterGuid))
                                {
                                    return curpair.Key;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the Guid and PropertyId of the mapping named inFamilyParameterName into the ref
        /// arguments. If several mappings share the name, the last one wins. With no match, missing
        /// storage or no target element, the arguments keep their incoming values.
        /// </summary>
        public static void Get(Document inDocument, string inFamilyParameterName, ref string outGuid, ref string outPropertyId)
        {
            Element concernedElement = GetConcernedElement(inDocument);
            if (concernedElement != null)
            {
                
                Schema sch = FindSchema(sSchemaName, sSchemaUUIDVersion1);
                if (sch != null)
                {
                    Entity ent = concernedElement.GetEntity(sch);
                    if (ent != null && ent.IsValid())
                    {
                        string xmlData = ent.Get<string>(sVariableName);
                        if (!string.IsNullOrEmpty(xmlData))
                        {
                            var parsed = ParseMappings(xmlData);
                            foreach (KeyValuePair<string, List<string>> curpair in parsed)
                            {
                                if (curpair.Key == inFamilyParameterName)
                                {
                                    outGuid = curpair.Value.ElementAt(0);
                                    outPropertyId = curpair.Value.ElementAt(1);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates one mapping and rewrites the stored entity. If the stored XML cannot be
        /// parsed, the method returns without writing, so the existing string stays as it is.
        /// SetEntity modifies the document, so in Revit the call must run inside an open
        /// transaction.
        /// </summary>
        public static void Set(Document inDocument, string inParameterName, string inGUID, string inPropertyId)
        {
            Element concernedElement = GetConcernedElement(inDocument);
            if (concernedElement != null)
            {
                Schema sch = null;
                foreach (var item in Schema.ListSchemas())
                {
                    if (item.SchemaName == sSchemaName && item.GUID== sSchemaUUIDVersion1)
                    {
                        sch = item;
                        break;
                    }
                }

                XmlDocument xmlDoc = new XmlDocument();
                
                XmlNode rootNode = null;
                // When the schema is not registered yet, it is built with public read and write
                // access and a single string field, and the XML starts from a new root below.
                if (sch == null)
                {
                    SchemaBuilder schemaBuilder = new SchemaBuilder(sSchemaUUIDVersion1);
                    schemaBuilder.SetReadAccessLevel(AccessLevel.Public); // allow anyone to read the object
                    schemaBuilder.SetWriteAccessLevel(AccessLevel.Public); // allow anyone to write the object
                    schemaBuilder.SetSchemaName(sSchemaName);
                    schemaBuilder.AddSimpleField(sVariableName, typeof(string));

                    // finalize the schema.
                    sch = schemaBuilder.Finish();
                }
                else
                {
                    Entity ent = concernedElement.GetEntity(sch);
                    if (ent != null && ent.IsValid())
                    {
                        string xmlData = ent.Get<string>(sVariableName);
                        if (!string.IsNullOrEmpty(xmlData))
                        {
                            try
                            {
                                xmlDoc.LoadXml(xmlData);
                                // The first child is taken as the root that new Mapping elements
                                // are appended to.
                                rootNode = xmlDoc.FirstChild;
                            }
                            catch (Exception)
                            {
                                return;
                            }
                        }
                    }
                }
                // Reached when the schema was just built, or when no usable entity or stored
                // string was found.
                if (rootNode == null)
                {
                    rootNode = xmlDoc.CreateElement("root");
                    xmlDoc.AppendChild(rootNode);
                }

                XmlNode mappingNode = null;
                var mappingNodeList = xmlDoc.GetElementsByTagName("Mapping");
                // Finds the mapping whose Name equals inParameterName; if several match, the last
                // one is the one updated.
                foreach (XmlNode node in mappingNodeList)
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if(childNode.Name == "Name" && childNode.InnerText == inParameterName)
                        {
                            mappingNode = node;
                        }
                    }
                }
                if (mappingNode == null)
                {
                    // A new mapping gets empty Name, Guid and PropertyId children, so the loop
                    // below fills all three.
                    mappingNode = xmlDoc.CreateElement("Mapping");
                    rootNode.AppendChild(mappingNode);
                    XmlElement el1 = xmlDoc.CreateElement("Name");
                    mappingNode.AppendChild(el1);
                    XmlElement el2 = xmlDoc.CreateElement("Guid");
                    mappingNode.AppendChild(el2);
                    XmlElement el3 = xmlDoc.CreateElement("PropertyId");
                    mappingNode.AppendChild(el3);
                }
                if (mappingNode != null)
                {
                    // Overwrites all three values, so calling Set again with the same name
                    // replaces the earlier Guid and PropertyId. Example: Set(doc, "Width", "g2",
                    // "p2") on a stored Width/g1/p1 leaves a single Width/g2/p2 mapping.
                    foreach (XmlNode node in mappingNode.ChildNodes)
                    {
                        if (node.Name == "Name")
                        {
                            node.InnerText = inParameterName;
                        }
                        if (node.Name == "Guid")
                        {
                            node.InnerText = inGUID;
                        }
                        if (node.Name == "PropertyId")
                        {
                            node.InnerText = inPropertyId;
                        }
                    }
                }

                
                if (sch != null)
                {
                    // A fresh entity carrying the full serialized XML replaces whatever entity of
                    // this schema the element held before.
                    Entity ent = new Entity(sch);
                    ent.Set<string>(sVariableName, xmlDoc.InnerXml);
                    concernedElement.SetEntity(ent);
                }


            }
        }
    }
}
