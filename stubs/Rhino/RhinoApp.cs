// Stand-in for the application and document classes of the Rhino namespace in RhinoCommon.dll:
// RhinoApp, RhinoDoc and its events, units and the appearance settings. The document is a plain
// in-memory list of objects; Rhino's own window, views and built-in commands are not here.
using System;
using System.Collections.Generic;
using System.Globalization;
using Rhino.Commands;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>Major version of the Rhino this stand-in plays.</summary>
        public static int ExeVersion { get { return 7; } }

        public static event EventHandler Idle;
        public static event EventHandler Closing;

        /// <summary>
        /// Runs the command named by the script's first word (leading "_" and "-" are Rhino's
        /// English-name and no-dialog prefixes). Only plug-in commands are known here, so Rhino's
        /// built-in commands (_-Insert, _-ExportWithOrigin, ...) answer false.
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            string[] words = (script ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return false;
            string name = words[0].TrimStart('_', '-');
            Command command;
            lock (Command.sRegistered)
            {
                if (!Command.sRegistered.TryGetValue(name, out command))
                    return false;
            }
            if (echo)
                Console.WriteLine("Command: " + words[0]);
            RunMode mode = words[0].Contains("-") ? RunMode.Scripted : RunMode.Interactive;
            return command.RunCommand(RhinoDoc.ActiveDoc, mode) == Result.Success;
        }

        internal static void OnIdle() { Idle?.Invoke(null, EventArgs.Empty); }
        internal static void OnClosing() { Closing?.Invoke(null, EventArgs.Empty); }
        internal static void Reset() { Idle = null; Closing = null; }
    }

    public class RhinoDoc
    {
        static uint sNextSerialNumber = 1;
        static readonly List<RhinoDoc> sOpenDocuments = new List<RhinoDoc>();

        internal RhinoDoc(string name)
        {
            lock (sOpenDocuments)
            {
                RuntimeSerialNumber = sNextSerialNumber++;
                sOpenDocuments.Add(this);
            }
            Name = name;
            Objects = new ObjectTable(this);
            Views = new ViewTable();
        }

        public static RhinoDoc ActiveDoc { get; set; }

        /// <summary>The open document with this serial number, or null.</summary>
        public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber)
        {
            lock (sOpenDocuments)
                return sOpenDocuments.Find(d => d.RuntimeSerialNumber == serialNumber);
        }

        public static event EventHandler<DocumentEventArgs> CloseDocument;

        public uint RuntimeSerialNumber { get; private set; }
        /// <summary>File name of the document, e.g. "House.3dm".</summary>
        public string Name { get; private set; }
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
        public ObjectTable Objects { get; private set; }
        public ViewTable Views { get; private set; }

        internal static void Reset()
        {
            CloseDocument = null;
            lock (sOpenDocuments)
                sOpenDocuments.Clear();
            ActiveDoc = null;
        }

        internal void Close()
        {
            CloseDocument?.Invoke(null, new DocumentEventArgs(this));
            lock (sOpenDocuments)
                sOpenDocuments.Remove(this);
            if (ActiveDoc == this)
                ActiveDoc = null;
        }
    }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; private set; }
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        internal DocumentOpenEventArgs(RhinoDoc doc) : base(doc) { }
    }

    public enum UnitSystem
    {
        Millimeters,
        Meters
    }

    public static class RhinoMath
    {
        public static double UnitScale(UnitSystem from, UnitSystem to) { throw new NotImplementedException(); }
    }
}

namespace Rhino.ApplicationSettings
{
    public static class AppearanceSettings
    {
        /// <summary>LCID of Rhino's interface language; here the user interface culture of the process.</summary>
        public static int LanguageIdentifier { get; set; } = CultureInfo.CurrentUICulture.LCID;
    }
}
