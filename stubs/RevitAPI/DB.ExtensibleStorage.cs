// Stand-in for Autodesk.Revit.DB.ExtensibleStorage in Autodesk's RevitAPI.dll: Revit extensible storage (schemas and entities).
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public,
    }

    public class Entity
    {
        public Entity(Schema s) { }
        public bool IsValid() { throw new NotImplementedException(); }
        public T Get<T>(string field) { throw new NotImplementedException(); }
        public void Set<T>(string field, T value) { throw new NotImplementedException(); }
    }

    public class Schema
    {
        public Guid GUID { get; }
        public string SchemaName { get; }
        public static IList<Schema> ListSchemas() { throw new NotImplementedException(); }
    }

    public class SchemaBuilder
    {
        public SchemaBuilder(Guid g) { }
        public FieldBuilder AddSimpleField(string name, Type t) { throw new NotImplementedException(); }
        public Schema Finish() { throw new NotImplementedException(); }
        public SchemaBuilder SetReadAccessLevel(AccessLevel l) { throw new NotImplementedException(); }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel l) { throw new NotImplementedException(); }
        public SchemaBuilder SetSchemaName(string n) { throw new NotImplementedException(); }
    }

    public class FieldBuilder
    {
    }
}
