// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the host configuration, the
// creation tools and the developer tools with the engine log that LogWindow reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace BACManaged
{
    public class BACCaoConfig
    {
        private string mCaoName, mCaoVersion, mCaoLanguage;
        private bool mNeedIdlingCAO, mPseudoSyncMode;
        internal readonly List<string[]> SupportedFiles = new List<string[]>();

        internal BACCaoConfig(string inName, string inVersion, string inLanguage)
        {
            mCaoName = inName;
            mCaoVersion = inVersion;
            mCaoLanguage = inLanguage;
        }

        public string GetCaoName() { return mCaoName; }
        public void SetCaoName(string inValue) { mCaoName = inValue; }
        public string GetCaoVersion() { return mCaoVersion; }
        public void SetCaoVersion(string inValue) { mCaoVersion = inValue; }
        public string GetCaoLanguage() { return mCaoLanguage; }
        public void SetCaoLanguage(string inValue) { mCaoLanguage = inValue; }
        public void AddSupportedFileDefinition(string inExtension, string inDescription, bool inCanRead, bool inCanWrite)
        {
            SupportedFiles.Add(new[] { inExtension, inDescription, inCanRead.ToString(), inCanWrite.ToString() });
        }
        public bool GetNeedIdlingCAO() { return mNeedIdlingCAO; }
        public void SetNeedIdlingCAO(bool inValue) { mNeedIdlingCAO = inValue; }
        public bool GetPseudoSyncMode() { return mPseudoSyncMode; }
        public void SetPseudoSyncMode(bool inValue) { mPseudoSyncMode = inValue; }
    }

    /// <summary>Makes the engine objects a host fills itself and keeps them until destroyed.</summary>
    public class BACCreationTools
    {
        internal readonly List<object> Created = new List<object>();

        public BACObjectProperty CreateBACObjectProperty()
        {
            var property = new BACObjectProperty();
            lock (Created) Created.Add(property);
            return property;
        }
        public BACObjectCreationProperty CreateBACObjectCreationProperty()
        {
            var property = new BACObjectCreationProperty();
            lock (Created) Created.Add(property);
            return property;
        }
    }

    public class BACDeveloperTools
    {
        private readonly IBACMgr mMgr;
        internal BACDeveloperTools(IBACMgr inMgr) { mMgr = inMgr; }

        /// <summary>Reads a bundle file at once into a download signal (type kOpenFile 8).</summary>
        public DownloadIsReadySignal ReadBundleCAO(string inBundlePath)
        {
            var creations = new List<BACObjectCreation>();
            creations.Add(Catalogue.ReadBundleFile(inBundlePath));
            EngineLog.Write(EngineLog.kMessage, "ReadBundleCAO", "Path", inBundlePath);
            return new DownloadIsReadySignal(creations, IBACMgr.kOpenFile);
        }
        public string GetVelbeRexPath() { return Catalogue.DataFolder; }
        public string GetVelbeRexLastPath() { return mMgr.LastPath ?? Catalogue.DataFolder; }
        public string GetCurrentLogPath() { return EngineLog.LogPath; }
        /// <summary>kStandard 0, kPrecise 1 (engine calls logged), kFull 2 (with their parameters).</summary>
        public int GetLogPrecision() { return EngineLog.Precision; }
        public void SetLogPrecision(int inPrecision) { EngineLog.Precision = inPrecision; }
        public void ClearCurrentLog() { EngineLog.Clear(); }
        /// <summary>kMessage 0, kWarning 1, kError 2.</summary>
        public void AddLogEntry(int inEntryType, string inMsg)
        {
            EngineLog.Write(inEntryType == 2 ? EngineLog.kError : inEntryType == 1 ? EngineLog.kWarning : EngineLog.kMessage, inMsg);
        }
        public void StartGlobalCommand(string inCmdName) { EngineLog.StartGlobalCommand(inCmdName); }
        public void StopGlobalCommand() { EngineLog.StopGlobalCommand(); }
    }

    /// <summary>
    /// The engine log, <data>/log.xml: a root element holding Message elements (Type, ThreadId,
    /// Value, optional Parameter children) and GlobalCommand elements (Name) wrapping the messages
    /// written while that command ran. Written without an XML declaration.
    /// </summary>
    internal static class EngineLog
    {
        internal const string kMessage = "Message", kWarning = "Warning", kError = "Error", kFunctionEntry = "FunctionEntry";
        private static readonly object sLock = new object();
        private static bool sInGlobalCommand;
        internal static int Precision;

        internal static string LogPath => Path.Combine(Catalogue.DataFolder, "log.xml");

        /// <summary>Writes one entry; inParameters are name/value pairs.</summary>
        internal static void Write(string inType, string inValue, params string[] inParameters)
        {
            lock (sLock)
            {
                XmlDocument doc = Load();
                XmlElement parent = doc.DocumentElement;
                if (sInGlobalCommand && parent.LastChild is XmlElement last && last.Name == "GlobalCommand")
                    parent = last;
                XmlElement message = doc.CreateElement("Message");
                message.SetAttribute("Type", inType);
                message.SetAttribute("ThreadId", Thread.CurrentThread.ManagedThreadId.ToString());
                message.SetAttribute("Value", String.IsNullOrWhiteSpace(inValue) ? "(empty)" : inValue);
                for (int i = 0; i + 1 < inParameters.Length; i += 2)
                {
                    XmlElement parameter = doc.CreateElement("Parameter");
                    parameter.SetAttribute("Name", inParameters[i]);
                    parameter.SetAttribute("Value", inParameters[i + 1] ?? "");
                    message.AppendChild(parameter);
                }
                parent.AppendChild(message);
                Save(doc);
            }
        }

        /// <summary>An engine call: logged from kPrecise on, with its parameters at kFull.</summary>
        internal static void Function(string inName, params string[] inParameters)
        {
            if (Precision >= 1)
                Write(kFunctionEntry, inName, Precision >= 2 ? inParameters : new string[0]);
        }

        internal static void StartGlobalCommand(string inName)
        {
            lock (sLock)
            {
                XmlDocument doc = Load();
                XmlElement command = doc.CreateElement("GlobalCommand");
                command.SetAttribute("Name", inName);
                doc.DocumentElement.AppendChild(command);
                Save(doc);
                sInGlobalCommand = true;
            }
        }

        /// <summary>A new engine starts at standard precision, outside any command.</summary>
        internal static void Reset()
        {
            lock (sLock)
            {
                Precision = 0;
                sInGlobalCommand = false;
            }
        }

        internal static void StopGlobalCommand()
        {
            lock (sLock) sInGlobalCommand = false;
        }

        internal static void Clear()
        {
            lock (sLock)
            {
                sInGlobalCommand = false;
                Save(NewLog());
            }
        }

        private static XmlDocument NewLog()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("root"));
            return doc;
        }

        /// <summary>The log on disk, or a new one when it is missing or unreadable.</summary>
        private static XmlDocument Load()
        {
            var doc = new XmlDocument();
            try
            {
                using (var stream = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    doc.Load(stream);
                if (doc.DocumentElement != null)
                    return doc;
            }
            catch (Exception) { }
            return NewLog();
        }

        private static void Save(XmlDocument inDoc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, Encoding = new UTF8Encoding(false) };
            using (var stream = new FileStream(LogPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
                inDoc.Save(writer);
        }
    }
}
