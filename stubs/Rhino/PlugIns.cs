// Stand-in for Rhino.PlugIns and Rhino.Commands of RhinoCommon.dll: the plug-in and command base
// classes Rhino instantiates, and their enums.
using System;
using System.Collections.Generic;

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
        internal static readonly List<Guid> sLoaded = new List<Guid>();

        protected PlugIn() { }

        public System.Reflection.Assembly Assembly { get { return GetType().Assembly; } }

        public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.WhenNeeded; } }

        protected internal virtual LoadReturnCode OnLoad(ref string errorMessage) { return LoadReturnCode.Success; }

        /// <summary>
        /// True when a plug-in with this id is installed; here the installed plug-ins are those the
        /// host has loaded.
        /// </summary>
        public static bool PlugInExists(Guid id, out bool loaded, out bool loadProtected)
        {
            lock (sLoaded)
                loaded = sLoaded.Contains(id);
            loadProtected = false;
            return loaded;
        }
    }

    public enum PlugInLoadTime
    {
        WhenNeeded,
        AtStartup
    }

    public enum LoadReturnCode
    {
        Success,
        ErrorShowDialog,
        ErrorNoDialog
    }
}

namespace Rhino.Commands
{
    public abstract class Command
    {
        /// <summary>Commands of the loaded plug-ins by English name.</summary>
        internal static readonly Dictionary<string, Command> sRegistered = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        protected Command() { }

        public abstract string EnglishName { get; }

        protected internal abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    }

    public enum Result
    {
        Success,
        Cancel,
        Nothing,
        Failure
    }

    public enum RunMode
    {
        Interactive,
        Scripted
    }

    [Flags]
    public enum Style
    {
        None = 0,
        ScriptRunner = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { Styles = styles; }
        public Style Styles { get; private set; }
    }
}
