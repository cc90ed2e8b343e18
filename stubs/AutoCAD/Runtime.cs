// Stand-in for Autodesk.AutoCAD.Runtime (accoremgd.dll): the plug-in interface and the command attribute,
// plus StandInHost, the part of acad.exe that loads a plug-in (NETLOAD), keeps its commands, runs what is
// typed at the command line and raises the idle event. StandInHost is no AutoCAD API; the host example
// and the tests drive AutoCAD through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>The stand-in's own bits; only distinct values matter here.</summary>
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
        Redraw = 4,
        Session = 8,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    public static class StandInHost
    {
        private static readonly Dictionary<string, MethodInfo> sCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>AutoCAD makes one instance of a command class per document, on first use.</summary>
        private static readonly Dictionary<Tuple<Document, Type>, object> sCommandObjects = new Dictionary<Tuple<Document, Type>, object>();
        private static readonly List<IExtensionApplication> sApplications = new List<IExtensionApplication>();

        /// <summary>
        /// Loads a plug-in as NETLOAD does: registers every public [CommandMethod] of its public
        /// classes by global name, then creates its IExtensionApplication class and calls Initialize.
        /// </summary>
        public static IExtensionApplication LoadExtension(string assemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            foreach (Type type in assembly.GetExportedTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                    foreach (CommandMethodAttribute command in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                        lock (sCommands)
                            sCommands[command.GlobalName] = method;

            Type applicationType = assembly.GetExportedTypes().FirstOrDefault(t => !t.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(t));
            if (applicationType == null)
                return null;
            IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(applicationType);
            lock (sApplications)
                sApplications.Add(application);
            application.Initialize();
            return application;
        }

        /// <summary>
        /// Runs a registered command on the active document, as typing its name does; false when no
        /// plug-in registered that name (AutoCAD's own commands are not here).
        /// </summary>
        public static bool RunCommand(string name)
        {
            MethodInfo method;
            lock (sCommands)
            {
                if (!sCommands.TryGetValue(name ?? "", out method))
                    return false;
            }
            object target = null;
            if (!method.IsStatic)
            {
                var key = Tuple.Create(Application.DocumentManager.MdiActiveDocument, method.DeclaringType);
                lock (sCommandObjects)
                {
                    if (!sCommandObjects.TryGetValue(key, out target))
                        sCommandObjects[key] = target = Activator.CreateInstance(method.DeclaringType);
                }
            }
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return true;
        }

        /// <summary>Raises Application.Idle once, as AutoCAD does whenever it waits for input.</summary>
        public static void RaiseIdle() { Application.OnIdle(); }

        /// <summary>AutoCAD's exit: Terminate on every loaded plug-in, which are then forgotten.</summary>
        public static void Quit()
        {
            List<IExtensionApplication> applications;
            lock (sApplications)
            {
                applications = sApplications.ToList();
                sApplications.Clear();
            }
            foreach (IExtensionApplication application in applications)
                application.Terminate();
        }
    }
}
