// Stand-in for the part of Rhino.exe that RhinoCommon leaves to the application: loading a plug-in
// assembly, opening a document, and raising the idle, document-closing and closing events. Not a
// RhinoCommon API; the host example and the tests drive Rhino through it.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
    public static class StandInHost
    {
        /// <summary>
        /// Loads a plug-in as Rhino does: the assembly must carry a Guid; its single PlugIn class and
        /// every public command class are created, the commands are registered by English name,
        /// then OnLoad runs.
        /// </summary>
        public static LoadReturnCode LoadPlugIn(string assemblyPath, out string errorMessage)
        {
            errorMessage = "";
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            GuidAttribute id = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), false).FirstOrDefault();
            if (id == null)
            {
                errorMessage = assembly.GetName().Name + " has no assembly Guid, Rhino cannot load it.";
                return LoadReturnCode.ErrorShowDialog;
            }
            Type[] plugInTypes = assembly.GetExportedTypes().Where(t => !t.IsAbstract && typeof(PlugIn).IsAssignableFrom(t)).ToArray();
            if (plugInTypes.Length != 1)
            {
                errorMessage = assembly.GetName().Name + " must hold exactly one PlugIn class.";
                return LoadReturnCode.ErrorShowDialog;
            }
            PlugIn plugIn = (PlugIn)Activator.CreateInstance(plugInTypes[0]);
            foreach (Type t in assembly.GetExportedTypes().Where(t => !t.IsAbstract && typeof(Command).IsAssignableFrom(t)))
            {
                Command command = (Command)Activator.CreateInstance(t);
                lock (Command.sRegistered)
                    Command.sRegistered[command.EnglishName] = command;
            }
            LoadReturnCode result = plugIn.OnLoad(ref errorMessage);
            if (result == LoadReturnCode.Success)
                lock (PlugIn.sLoaded)
                    PlugIn.sLoaded.Add(new Guid(id.Value));
            return result;
        }

        /// <summary>Opens a new, empty document with this file name and makes it the active one.</summary>
        public static RhinoDoc OpenDocument(string name)
        {
            RhinoDoc doc = new RhinoDoc(name);
            RhinoDoc.ActiveDoc = doc;
            return doc;
        }

        /// <summary>Raises RhinoDoc.CloseDocument for the document and closes it.</summary>
        public static void CloseDocument(RhinoDoc doc) { doc.Close(); }

        /// <summary>Raises RhinoApp.Idle once, as Rhino does whenever it is waiting for input.</summary>
        public static void RaiseIdle() { RhinoApp.OnIdle(); }

        /// <summary>
        /// Rhino exits: raises RhinoApp.Closing, then forgets the loaded plug-ins, their commands and
        /// event handlers and the open documents, so that a new session can start in this process.
        /// </summary>
        public static void Exit()
        {
            RhinoApp.OnClosing();
            RhinoApp.Reset();
            RhinoDoc.Reset();
            lock (Command.sRegistered)
                Command.sRegistered.Clear();
            lock (PlugIn.sLoaded)
                PlugIn.sLoaded.Clear();
        }
    }
}
