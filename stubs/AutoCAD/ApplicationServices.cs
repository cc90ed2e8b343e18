// Stand-in for Autodesk.AutoCAD.ApplicationServices (acmgd.dll) and its Core namespace (accoremgd.dll):
// the application, its one collection of open documents and the documents. A document is an in-memory
// drawing (a Database) with an editor; its command line runs the commands plug-ins register.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get { return DocumentCollection.sInstance; } }

        public static object GetSystemVariable(string name) { throw new NotImplementedException(); }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        /// <summary>The same collection as Core.Application.DocumentManager.</summary>
        public static DocumentCollection DocumentManager { get { return DocumentCollection.sInstance; } }

        /// <summary>Release of the AutoCAD this stand-in plays.</summary>
        public static Version Version { get { return new Version(24, 3); } }

        public static event EventHandler Idle;

        internal static void OnIdle() { Idle?.Invoke(null, EventArgs.Empty); }
    }

    public class DocumentCollection : IEnumerable
    {
        internal static readonly DocumentCollection sInstance = new DocumentCollection();
        private readonly List<Document> mDocuments = new List<Document>();
        private Document mActive;

        private DocumentCollection() { }

        public int Count { get { lock (mDocuments) return mDocuments.Count; } }

        /// <summary>Switching documents also switches the working database, as in AutoCAD.</summary>
        public Document MdiActiveDocument
        {
            get { return mActive; }
            set
            {
                mActive = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
            }
        }

        /// <summary>A new drawing (named DrawingN.dwg; the template is not read) made the active document.</summary>
        public Document Add(string templateFileName)
        {
            Document document;
            lock (mDocuments)
            {
                document = new Document("Drawing" + (mDocuments.Count + 1) + ".dwg");
                mDocuments.Add(document);
            }
            MdiActiveDocument = document;
            return document;
        }

        public IEnumerator GetEnumerator()
        {
            lock (mDocuments) return mDocuments.ToArray().GetEnumerator();
        }
    }

    public class Document
    {
        internal Document(string name)
        {
            Name = name;
            Database = new Database(true, false);
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }

        public DocumentLock LockDocument() { return new DocumentLock(); }

        /// <summary>
        /// The command line: each word of the text (ended by a space or a new line, as AutoCAD
        /// needs) runs the command of that name on this document, made the active one.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            string[] words = (command ?? "").Split(new[] { ' ', '\n', '\r' });
            // The last part has no space or new line after it, so it is still being typed.
            for (int i = 0; i < words.Length - 1; i++)
            {
                if (words[i] == "")
                    continue;
                if (echoCommand)
                    Console.WriteLine("Command: " + words[i]);
                Application.DocumentManager.MdiActiveDocument = this;
                if (!StandInHost.RunCommand(words[i]))
                    Console.WriteLine("Unknown command \"" + words[i].ToUpperInvariant() + "\".");
            }
        }
    }

    /// <summary>Documents are only used from one thread here, so the lock holds nothing.</summary>
    public class DocumentLock : IDisposable
    {
        internal DocumentLock() { }

        public void Dispose() { }
    }
}
