/*
 * Connects AutoCAD block definitions with the VelbeRex BAC object model. Blocks come either from
 * the user's pick-first selection or from the whole block table. A block can become a read-only
 * BAC property, be written to its own DWG file, or be read back from one into the active drawing.
 * A block can then be dragged into model space, with a prompt for each non-constant attribute.
 * Each placed reference gets four hidden id attributes from the BAC object, on a locked layer
 * created on demand. Replacing old ids unlocks that layer, so LockVelberexLayer has to run
 * afterwards to lock it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows.Data;
using VelbeRex;

namespace AutoCAD.Utils
{
    public class AutoCADTools
    {
        /// <summary>
        /// Type string that BACDataTypeFromAutoCADDataType maps to the string data type; any other
        /// type string maps to numerical. It is also the default type for AddPropertyToVariant.
        /// </summary>
        private const string BacParameterType = "AutoCAD_Text";
        /// <summary>
        /// Prefix joined to each property name to form its mapping key, e.g. a property named
        /// "Width" gets the key "AutoCAD_MappingKey_Width".
        /// </summary>
        private const string MappingKey = "AutoCAD_MappingKey_";
        private const string customMappingType = "AutoCADParameter";
        /// <summary>
        /// Layer that every id attribute is placed on; InsertLockedLayer creates it already locked
        /// the first time ids are written.
        /// </summary>
        private const string LayerName = "VELBEREX_IDS_LAYER";
        /// <summary>
        /// These four tags are written on each placed reference; SetBlockAttribute recognises them
        /// by exact string match and takes their values from the BAC object.
        /// </summary>
        private const string VelbeRexObjectId = "BC_OBJECT_ID";
        private const string VelbeRexModelId = "BC_MODEL_ID";
        private const string VelbeRexVersionId = "BC_VERSION_ID";
        private const string VelbeRexVariantId = "BC_VARIANT_ID";

        /// <summary>
        /// While true, CreatePreview generates no icons, even for blocks without one, and only
        /// returns an existing icon or an empty string.
        /// </summary>
        public static bool ArePreviewsCreated = false;

        public AutoCADTools()
        {
            
        }

        /// <summary>
        /// Turns the distinct ordinary block definitions behind the pick-first selection into
        /// ObjectId strings. The list is empty when nothing was selected beforehand or when an
        /// error has been shown.
        /// </summary>
        public static List<string> GetSelectedBlockIds(Document document)
        {
            List<string> blockIdList = new List<string>();

            try
            {
                var blockTableRecordList = GetSelectedBlocks(document, OpenMode.ForRead);

                if (blockTableRecordList != null)
                {
                    blockIdList = blockTableRecordList.Select(b => b.ObjectId.ToString()).ToList();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Exception in GetSelectedObjects : " + ex.Message.ToString());
            }

            return blockIdList;
        }

        /// <summary>
        /// Adds a single property: the block name under the default object name tag, in the
        /// "Identification" group, typed as a string because BacParameterType is passed.
        /// </summary>
        public static void BlockToBacObject(BlockTableRecord block, ref BACObjectVariant outVariant)
        {
            AddPropertyToVariant(Properties.Resources.DefaultObjectName, block.Name, ref outVariant,
                BacParameterType, "Identification");
        }

        /// <summary>
        /// Reads the attribute references of the first direct reference of the block only, so the
        /// list is empty when the block has never been placed. The lookup uses the active
        /// document's database.
        /// </summary>
        static List<AttributeReference> GetBlockAttributes(BlockTableRecord block)
        {
            List<AttributeReference> attributes = new List<AttributeReference>();
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectIdCollection blockRefIds = block.GetBlockReferenceIds(true, true);

            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId blockRefId in blockRefIds)
                {
                    BlockReference blockReference = (BlockReference)tr.GetObject(blockRefId, OpenMode.ForRead);

                    foreach (ObjectId attId in blockReference.AttributeCollection)
                    {
                        AttributeReference att = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                        attributes.Add(att);
                    }

                    // we just need one block ref to get the attributes
                    // other ones are the same
                    break;
                }
            }

            return attributes;
        }

        /// <summary>
        /// Appends one new property to outVariant. Every property built here is read-only, gets the
        /// prefixed mapping key, and takes its data type from the type string. Each one is also
        /// tagged with the "CAD_MappingType" custom data.
        /// </summary>
        static void AddPropertyToVariant(string tag, string value, ref BACObjectVariant outVariant,
            string type = BacParameterType, string category = "AutoCAD Attributes")
        {
            BACObjectProperty property = outVariant.Properties.Add();
            property.Name = tag;
            property.InternalValue = value;
            property.MappingKey = MappingKey + property.Name;
            property.IsReadOnly = true;
            property.CAOParameterGroupName = category;
            property.DataType = BACDataTypeFromAutoCADDataType(type);
            property.CAOTypeName = type;
            property.PlatformSpecificCAOData.AddCustomData("CAD_MappingType", customMappingType);
        }

        /// <summary>
        /// Exact, case-sensitive comparison: "AutoCAD_Text" yields kDTString, and every other
        /// value, including null, yields kDTNumerical.
        /// </summary>
        static BACObjectProperty.EDataType BACDataTypeFromAutoCADDataType(string inAutoCADParameterType)
        {
            if (inAutoCADParameterType == BacParameterType)
            {
                return BACObjectProperty.EDataType.kDTString;
            }
            else
            {
                return BACObjectProperty.EDataType.kDTNumerical;
            }
        }

        /// <summary>
        /// The attribute lets the catch below also handle corrupted-state exceptions from native
        /// code under .NET Framework, so they end in the message box instead of ending the process.
        /// The method writes the definition to a fresh DWG, plus one reference when the block has
        /// been placed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static void ExportToFile(Document document, BlockTableRecord block, string filePath)
        {
            try
            {
                ObjectIdCollection objectIds = new ObjectIdCollection();
                objectIds.Add(block.ObjectId);

                // The definition and the block reference have different owners, so they are kept in
                // separate collections and written out separately.
                ObjectIdCollection clonedObjectIds = new ObjectIdCollection();
                // Only the first direct reference is used, so the exported drawing holds at most
                // one instance.
                ObjectIdCollection blockReferenceIds = block.GetBlockReferenceIds(true, true);

                if (blockReferenceIds.Count > 0)
                {
                    clonedObjectIds.Add(blockReferenceIds[0]);
                }

                if (objectIds.Count > 0)
                {
                    // Built with default content so the new database already has a block table to
                    // receive the cloned definition; disposing it releases it after saving.
                    using (Database newDatabase = new Database(true, false))
                    {
                        // Replace overwrites any same-named record in the target, and
                        // deferTranslation false resolves the id mapping immediately.
                        document.Database.WblockCloneObjects(objectIds, newDatabase.BlockTableId, new IdMapping(),
                            DuplicateRecordCloning.Replace, false);

                        if (clonedObjectIds.Count > 0)
                        {
                            // Wblock brings the chosen reference, and the definition it needs,
                            // into the new database, using the origin as base point.
                            document.Database.Wblock(newDatabase, clonedObjectIds, Point3d.Origin,
                                DuplicateRecordCloning.Replace);
                        }
                        // Saved in the current DWG format of the running AutoCAD.
                        newDatabase.SaveAs(filePath, DwgVersion.Current);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Exception in ExportToFile : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Non-empty names are returned as they are. A null or empty name becomes
        /// "&lt;suffix&gt;-&lt;ObjectId string&gt;" when a file name is wanted, so unnamed blocks
        /// get distinct names. Otherwise it becomes the default object name.
        /// </summary>
        public static string GetAutoCADBlockName(BlockTableRecord block, bool sanitizeFileName = false)
        {
            string name = block.Name;

            if (name == null || name == "")
            {
                if (sanitizeFileName)
                {
                    name = Properties.Resources.DefaultFileNameSuffix + "-" + block.ObjectId.ToString();
                }
                else
                {
                    name = Properties.Resources.DefaultObjectName;
                }
            }

            return name;
        }

        /// <summary>
        /// Works only on the implied selection, i.e. what was selected before the command ran. It
        /// resolves each selected reference to its definition, keeping each definition once and
        /// dropping layout and anonymous ones. Records are opened in the given mode.
        /// </summary>
        public static List<BlockTableRecord> GetSelectedBlocks(Document document, OpenMode mode)
        {
            List<BlockTableRecord> blockTableRecordList = new List<BlockTableRecord>();

            PromptSelectionResult selectedObjects = document?.Editor.SelectImplied();
            // Status is not OK when there is no pick-first selection, which gives an empty list.
            if (selectedObjects.Status != PromptStatus.OK)
            {
                return blockTableRecordList;
            }

            using (Transaction transaction = document?.Database.TransactionManager.StartTransaction())
            {
                foreach (SelectedObject selectedObject in selectedObjects.Value)
                {
                    DBObject dbObject = transaction.GetObject(selectedObject.ObjectId, mode);

                    // Exact type comparison, so objects of types derived from BlockReference are
                    // skipped along with all other entities.
                    if (dbObject == null || dbObject.GetType() != typeof(BlockReference))
                    {
                        continue;
                    }

                    BlockReference blockReference = (BlockReference)dbObject;
                    BlockTableRecord block =
                        (BlockTableRecord)transaction.GetObject(blockReference.BlockTableRecord, mode);

                    // Many references can share one definition; the linear scan by ObjectId keeps
                    // just the first occurrence.
                    if (!blockTableRecordList.Any(b => b.ObjectId == block.ObjectId) && !block.IsLayout &&
                        !block.IsAnonymous)
                    {
                        blockTableRecordList.Add(block);
                    }
                }
            }

            return blockTableRecordList;
        }

        /// <summary>
        /// Walks the working database's block table. It keeps only ordinary definitions: not model
        /// or paper space layouts, not anonymous, not xref-dependent and not an xref itself. With
        /// ForRead the commit changes nothing; with ForWrite the records are opened writable.
        /// </summary>
        public static List<BlockTableRecord> GetBlockTableRecords(OpenMode mode)
        {
            List<BlockTableRecord> blockTableRecordList = new List<BlockTableRecord>();
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId blockId in (BlockTable)transaction.GetObject(db.BlockTableId, mode))
                {
                    BlockTableRecord block = (BlockTableRecord)transaction.GetObject(blockId, mode);

                    if (!blockTableRecordList.Any(b => b.ObjectId == block.ObjectId) &&
                        !block.IsLayout &&
                        !block.IsAnonymous &&
                        !block.IsDependent &&
                        !block.IsFromExternalReference)
                    {
                        blockTableRecordList.Add(block);
                    }
                }

                transaction.Commit();
            }

            return blockTableRecordList;
        }

        /// <summary>
        /// Picks one definition from a DWG file, clones it into the active drawing and returns that
        /// drawing's matching record, or null on failure. The same name rule is used in both
        /// databases. Then it falls back to the last ordinary record in table order.
        /// </summary>
        public static BlockTableRecord ImportFromFile(string filePath, BACObjectCreation bacObject)
        {
            BlockTableRecord importedBlock = null;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // No default content is built because the file's content replaces it. The database is
            // not tied to an open document and is disposed in finally, which releases the file.
            Database sourceDatabase = new Database(false, true);

            try
            {
                // FileShare.Read lets others read the file while it is open; code-page conversion
                // is allowed and no password is given.
                sourceDatabase.ReadDwgFile(filePath, FileShare.Read, true, string.Empty);
                ObjectIdCollection sourceIds = new ObjectIdCollection();
                Autodesk.AutoCAD.DatabaseServices.TransactionManager transactionManager = sourceDatabase.TransactionManager;

                using (var tr = transactionManager.StartTransaction())
                {
                    BlockTable sourceBlocks =
                        (BlockTable)transactionManager.GetObject(sourceDatabase.BlockTableId, OpenMode.ForRead);

                    foreach (ObjectId blockId in sourceBlocks)
                    {
                        BlockTableRecord block = (BlockTableRecord)transactionManager.GetObject(blockId,
                            OpenMode.ForRead);

                        // Exact type check, so record types derived from BlockTableRecord are not
                        // considered.
                        if (block.GetType() == typeof(BlockTableRecord))
                        {
                            // E.g. for "Door.dwg" and a BAC object named "Door-01", a non-layout,
                            // non-anonymous record named "Door-01" or "Door" matches; the first
                            // match in table order wins.
                            if ((block.Name == bacObject.Name ||
                                 block.Name == Path.GetFileNameWithoutExtension(filePath)) &&
                                (!block.IsLayout &&
                                 !block.IsAnonymous))
                            {
                                sourceIds.Add(blockId);
                                break;
                            }
                        }
                    }

                    // Fallback when no name matched: with a table order of *Model_Space,
                    // *Paper_Space, A, B, the layouts are skipped and B, the last remaining
                    // record, is taken.
                    if (sourceIds.Count < 1)
                    {
                        List<BlockTableRecord> blocks = new List<BlockTableRecord>();

                        foreach (ObjectId blockId in sourceBlocks)
                        {
                            BlockTableRecord block = (BlockTableRecord)transactionManager.GetObject(blockId,
                                OpenMode.ForRead);

                            if (!block.IsLayout &&
                                !block.IsAnonymous)
                            {
                                blocks.Add(block);
                            }
                        }

                        if (blocks.Any())
                        {
                            // Only this one id is cloned, so only that definition and whatever it
                            // depends on is copied.
                            sourceIds.Add(blocks.LastOrDefault().Id);
                        }
                    }
                }

                IdMapping mapping = new IdMapping();
                // Ignore keeps a same-named record already in the active drawing, so an existing
                // block is not overwritten and the search below finds the existing one.
                sourceDatabase.WblockCloneObjects(sourceIds, db.BlockTableId, mapping, DuplicateRecordCloning.Ignore,
                    false);

                // The returned record comes from this search of the active drawing; the fallback
                // returns the last ordinary record of the active drawing's table.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable destinationBlocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite, false);

                    foreach (ObjectId blockId in destinationBlocks)
                    {
                        BlockTableRecord block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForWrite, false);

                        if (block.GetType() == typeof(BlockTableRecord))
                        {
                            if ((block.Name == bacObject.Name ||
                                 block.Name == Path.GetFileNameWithoutExtension(filePath)) &&
                                (!block.IsLayout &&
                                 !block.IsAnonymous))
                            {
                                importedBlock = block;
                                break;
                            }
                        }
                    }

                    if (importedBlock == null)
                    {
                        List<BlockTableRecord> blocks = new List<BlockTableRecord>();

                        foreach (ObjectId blockId in destinationBlocks)
                        {
                            BlockTableRecord block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead, false);

                            if (!block.IsLayout &&
                                !block.IsAnonymous)
                            {
                                blocks.Add(block);
                            }
                        }

                        if (blocks.Any())
                        {
                            importedBlock = blocks.LastOrDefault();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Exception in ImportFromFile : " + ex.Message.ToString());
            }
            finally
            {
                sourceDatabase.Dispose();
            }

            return importedBlock;
        }

        /// <summary>
        /// Returns without changing anything when the drag is not confirmed. Otherwise it adds a
        /// reference to model space at the chosen point, prompts for each non-constant attribute in
        /// definition order, and appends the four id attributes before a single commit.
        /// </summary>
        public static void InsertBlockReferenceWithDragAndDrop(BlockTableRecord block, BACObjectCreation bacObject)
        {
            BlockJIG blockJig = new BlockJIG();
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = document.Database;
            Point3d insertionPoint;

            if (blockJig.DragMe(block.ObjectId, out insertionPoint).Status != PromptStatus.OK)
            {
                return;
            }

            // The document lock is needed to change the drawing when this runs outside a command,
            // for example from a palette.
            using (document.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord currentSpace;
                    // Always model space, whatever space is current.
                    currentSpace =
                        (BlockTableRecord)(((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[
                            BlockTableRecord.ModelSpace]).GetObject(OpenMode.ForWrite);

                    // After the reference is handed to the database and transaction, disposing the
                    // wrapper here does not undo the insertion; the commit below keeps it.
                    using (BlockReference newBlockRef = new BlockReference(insertionPoint, block.ObjectId))
                    {
                        currentSpace.AppendEntity(newBlockRef);
                        tr.AddNewlyCreatedDBObject(newBlockRef, true);

                        foreach (ObjectId objectId in block)
                        {
                            AttributeDefinition attDef = objectId.GetObject(OpenMode.ForRead) as AttributeDefinition;

                            // Constant attributes exist only in the definition and get no
                            // per-reference copy.
                            if (attDef == null || attDef.Constant)
                            {
                                continue;
                            }

                            using (AttributeReference attRef = new AttributeReference())
                            {
                                // The attribute tag is used as the prompt text, and spaces are
                                // allowed so multi-word values can be typed.
                                PromptStringOptions promptStringOptions = new PromptStringOptions(attDef.Tag);
                                promptStringOptions.AllowSpaces = true;
                                PromptResult result = document.Editor.GetString(promptStringOptions);

                                // Copies the definition's settings and transforms its position by
                                // the reference's BlockTransform, so the text lands relative to
                                // the insertion point.
                                attRef.SetAttributeFromBlock(attDef, newBlockRef.BlockTransform);
                                attRef.TextString = result.StringResult;
                                newBlockRef.AttributeCollection.AppendAttribute(attRef);
                                tr.AddNewlyCreatedDBObject(attRef, true);
                            }
                        }

                        // Runs after the user attributes, so the id attributes are appended last,
                        // inside the same transaction.
                        SetVelbeRexIds(tr, newBlockRef, bacObject);
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Creates the id layer in the active drawing only if it is missing, already locked; an
        /// existing layer is left in whatever lock state it has. It then asks the layer palette to
        /// refresh.
        /// </summary>
        static void InsertLockedLayer()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = (LayerTable)transaction.GetObject(db.LayerTableId, OpenMode.ForRead);

                if (!layerTable.Has(LayerName))
                {
                    LayerTableRecord layer = new LayerTableRecord()
                    {
                        Name = LayerName,
                        Color = Color.FromColor(System.Drawing.Color.Transparent),
                        IsLocked = true
                    };

                    // The table is opened for read and only upgraded to write when a layer really
                    // has to be added.
                    layerTable.UpgradeOpen();
                    layerTable.Add(layer);
                    transaction.AddNewlyCreatedDBObject(layer, true);
                }

                transaction.Commit();
            }

            RefreshLayerManager();
        }

        /// <summary>
        /// SendStringToExecute queues the command to run when AutoCAD is idle, and the trailing
        /// space acts as Enter; nothing is sent unless the system variable reads 1.
        /// </summary>
        static void RefreshLayerManager()
        {
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LAYERMANAGERSTATE") == 1)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument
                    .SendStringToExecute("layerpalette ", true, false, false);
            }
        }

        /// <summary>
        /// Locks the id layer again after RemoveBlockAttribute unlocked it. Does nothing when there
        /// is no active document or the layer does not exist.
        /// </summary>
        public static void LockVelberexLayer()
        {
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (document != null)
            {
                using (Transaction transaction = document.Database.TransactionManager.StartTransaction())
                {
                    LockLayer(transaction, document);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Passing false unlocks the layer. The record is reopened for write only when its state
        /// differs, so a repeated call changes nothing and does not trigger another palette
        /// refresh.
        /// </summary>
        static void LockLayer(Transaction transaction, Document document, bool isLocked = true)
        {
            LayerTable layerTable = (LayerTable)transaction.GetObject(document.Database.LayerTableId, OpenMode.ForRead);

            if (!layerTable.Has(LayerName))
            {
                return;
            }

            using (document.LockDocument())
            {
                LayerTableRecord layer =
                    (LayerTableRecord)transaction.GetObject(layerTable[LayerName], OpenMode.ForRead);

                if (layer.Name == LayerName && (layer.IsLocked != isLocked))
                {
                    LayerTableRecord modifiableLayer = (LayerTableRecord)transaction.GetObject(
                        layerTable[LayerName], OpenMode.ForWrite);
                    modifiableLayer.IsLocked = isLocked;

                    RefreshLayerManager();
                }
            }
        }

        /// <summary>
        /// Makes sure the id layer exists. If any id tag is already present, every attribute with
        /// any of the four tags is erased, and then four new ones are appended. Repeated calls
        /// therefore replace ids instead of duplicating them. The empty value passed is overridden
        /// in SetBlockAttribute.
        /// </summary>
        static void SetVelbeRexIds(Transaction transaction, BlockReference blockReference,
            BACObjectCreation bacObject)
        {
            InsertLockedLayer();

            List<string> list = new List<string>
            {
                VelbeRexObjectId, VelbeRexModelId, VelbeRexVersionId, VelbeRexVariantId
            };

            // Removal unlocks the id layer and leaves it unlocked.
            if (HasVelbeRexIds(transaction, blockReference))
            {
                foreach (var key in list)
                {
                    RemoveBlockAttribute(transaction, blockReference, key);
                }
            }

            foreach (var key in list)
            {
                SetBlockAttribute(transaction, blockReference, key, "", false, bacObject);
            }
        }

        /// <summary>
        /// Writes fresh ids on every reference of this definition found by SelectAll. It returns
        /// early when the selection fails. References are collected first and only stamped
        /// afterwards, all in one transaction.
        /// </summary>
        public static void SetVelbeRexIdsForAllReferences(BlockTableRecord block, BACObjectCreation bacObject)
        {
            List<BlockReference> allReferences = new List<BlockReference>();
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = document.Database;

            PromptSelectionResult selectedObjects = document.Editor.SelectAll();
            if (selectedObjects.Status != PromptStatus.OK)
            {
                return;
            }

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (SelectedObject selectedObject in selectedObjects.Value)
                {
                    // Erased objects are not opened, and forceOpenOnLockedLayer lets references on
                    // locked layers be opened for write.
                    DBObject dbObject = transaction.GetObject(selectedObject.ObjectId, OpenMode.ForWrite, false, true);

                    if (dbObject == null || dbObject.GetType() != typeof(BlockReference))
                    {
                        continue;
                    }

                    BlockReference blockReference = (BlockReference)dbObject;

                    // Matching is by definition id, so only references whose definition is exactly
                    // this record are included.
                    if (block.ObjectId == blockReference.BlockTableRecord)
                    {
                        allReferences.Add(blockReference);
                    }
                }

                foreach (BlockReference blockReference in allReferences)
                {
                    SetVelbeRexIds(transaction, blockReference, bacObject);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// For the four id tags, the value and flags come from bacObject, which those cases read
        /// from, and any passed value is overridden. The version id keeps the passed isConstant
        /// flag, false when called from SetVelbeRexIds, while the other three are made constant.
        /// Other keys keep the given value and the default layer.
        /// </summary>
        static void SetBlockAttribute(Transaction transaction,
            BlockReference blockReference,
            string key,
            string value = "",
            bool isConstant = false,
            BACObjectCreation bacObject = null)
        {
            bool isVelbeRexId = false;

            switch (key)
            {
                case VelbeRexObjectId:
                    value = bacObject.BACId;
                    isConstant = true;
                    isVelbeRexId = true;
                    break;
                case VelbeRexModelId:
                    value = bacObject.BACModelId;
                    isConstant = true;
                    isVelbeRexId = true;
                    break;
                case VelbeRexVersionId:
                    value = bacObject.BACRevision;
                    isVelbeRexId = true;
                    break;
                case VelbeRexVariantId:
                    ResourcesUtils.GetLocales();
                    // Uses the Id of the first variant of the BAC object.
                    value = bacObject.Variants.FirstOrDefault().Id;
                    isConstant = true;
                    isVelbeRexId = true;
                    break;
            }

            if (null != blockReference)
            {
                AttributeDefinition attDef = null;

                if (isVelbeRexId)
                {
                    // The definition is a temporary template that is never added to the database.
                    // It is invisible and at the origin, which BlockTransform moves to the
                    // reference's insertion point, and it sits on the id layer.
                    attDef = new AttributeDefinition()
                    {
                        Invisible = true,
                        Position = Point3d.Origin,
                        Tag = key,
                        TextString = value,
                        Constant = isConstant,
                        Layer = LayerName
                    };
                }
                else
                {
                    attDef = new AttributeDefinition()
                    {
                        Invisible = true,
                        Position = Point3d.Origin,
                        Tag = key,
                        TextString = value,
                        Constant = isConstant
                    };
                }

                if (attDef != null)
                {
                    // Only the attribute reference joins the database, appended to the reference's
                    // collection and registered with the transaction.
                    using (AttributeReference attRef = new AttributeReference())
                    {
                        attRef.SetAttributeFromBlock(attDef, blockReference.BlockTransform);
                        blockReference.AttributeCollection.AppendAttribute(attRef);
                        transaction.AddNewlyCreatedDBObject(attRef, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first non-erased attribute whose tag equals one of the four id tags.
        /// The comparison is ordinal and case-sensitive. Returns false otherwise, including for a
        /// null reference.
        /// </summary>
        static bool HasVelbeRexIds(Transaction transaction, BlockReference blockReference)
        {
            bool hasVelbeRexIds = false;

            if (null != blockReference)
            {
                foreach (ObjectId objectId in blockReference.AttributeCollection)
                {
                    if (objectId.IsErased)
                    {
                        continue;
                    }

                    AttributeReference att = (AttributeReference)transaction.GetObject(objectId, OpenMode.ForRead);

                    if (att.Tag == VelbeRexObjectId ||
                        att.Tag == VelbeRexModelId ||
                        att.Tag == VelbeRexVersionId ||
                        att.Tag == VelbeRexVariantId)
                    {
                        return true;
                    }
                }
            }

            return hasVelbeRexIds;
        }

        /// <summary>
        /// Erases every non-erased attribute whose tag equals key, duplicates included. The id
        /// layer is unlocked before each erase and each match is reopened for write.
        /// </summary>
        static void RemoveBlockAttribute(Transaction transaction, BlockReference blockReference, string key)
        {
            if (null != blockReference)
            {
                foreach (ObjectId objectId in blockReference.AttributeCollection)
                {
                    if (objectId.IsErased)
                    {
                        continue;
                    }

                    AttributeReference att = (AttributeReference)transaction.GetObject(objectId, OpenMode.ForRead);

                    if (att.Tag == key)
                    {
                        // The id layer has to be unlocked before an attribute on it can be erased.
                        // It stays unlocked until LockVelberexLayer runs again.
                        LockLayer(transaction, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, false);
                        ((AttributeReference)transaction.GetObject(objectId, OpenMode.ForWrite)).Erase();
                    }
                }
            }
        }

        /// <summary>
        /// Generates a thumbnail only when the block has no icon and ArePreviewsCreated is false.
        /// The thumbnail is stored on the record in its own locked, committed transaction. Whether
        /// a new icon or none was made, the result is read from the passed block's PreviewIcon.
        /// </summary>
        public static string CreatePreview(BlockTableRecord block)
        {
            if (!block.HasPreviewIcon && !ArePreviewsCreated)
            {
                Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                using (document.LockDocument())
                {
                    using (Transaction tr = document.Database.TransactionManager.StartTransaction())
                    {
                        BlockTableRecord blockRecord = (BlockTableRecord)tr.GetObject(block.ObjectId, OpenMode.ForWrite);
                        BitmapSource bitmapSource =
                            (BitmapSource)CMLContentSearchPreviews.GetBlockTRThumbnail(blockRecord);
                        blockRecord.PreviewIcon = ConvertToBitmap(bitmapSource);
                        tr.Commit();
                    }
                }
            }

            // A missing icon gives null from the converter, which becomes an empty string here.
            return PreviewToBase64String(block.PreviewIcon) ?? "";
        }

        /// <summary>
        /// Encodes the bitmap as BMP bytes and then Base64; a null bitmap passes through as null.
        /// </summary>
        static string PreviewToBase64String(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);

                byte[] imageBytes = memoryStream.ToArray();
                return Convert.ToBase64String(imageBytes);
            }
        }

        /// <summary>
        /// Stride is the byte count of one row, with bits per pixel rounded up to whole bytes. E.g.
        /// 64 px wide at 32 bpp: (32 + 7) / 8 = 4, so 256 bytes per row, and 64 rows need 16384
        /// bytes. The Bitmap reads its 32bpp premultiplied ARGB pixels straight from that unmanaged
        /// buffer.
        /// </summary>
        static System.Drawing.Bitmap ConvertToBitmap(BitmapSource bitmapSource)
        {
            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            var stride = width * ((bitmapSource.Format.BitsPerPixel + 7) / 8);
            var ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(height * stride);
            // Copies the whole image, row by row, into the buffer at the computed stride.
            bitmapSource.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptr, height * stride, stride);
            return new System.Drawing.Bitmap(width, height, stride,
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ptr);
        }
    }
}
