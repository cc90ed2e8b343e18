// Stand-in for Autodesk.Revit.ApplicationServices in Autodesk's RevitAPI.dll: the Revit application services (the running Revit session).
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string SharedParametersFilename { get; set; }
        /// <summary>
        /// Create and VersionNumber stay null and the methods below throw, unlike in a Revit
        /// session.
        /// </summary>
        public Autodesk.Revit.Creation.Application Create { get; }
        public string DefaultProjectTemplate { get; }
        public string VersionNumber { get; }
        public Autodesk.Revit.DB.DefinitionFile OpenSharedParameterFile() { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.Document OpenDocumentFile(string path) { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.Document NewProjectDocument(Autodesk.Revit.DB.UnitSystem u) { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.Document NewProjectDocument(string template) { throw new NotImplementedException(); }
        public event EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<Autodesk.Revit.DB.Events.DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<Autodesk.Revit.DB.Events.DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<Autodesk.Revit.DB.Events.ElementTypeDuplicatedEventArgs> ElementTypeDuplicated;
        public event EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs> FailuresProcessing;
    }

    public class ControlledApplication
    {
        public string VersionNumber { get; }
        /// <summary>
        /// Language is always English_USA here, the enum's zero value; Revit gives its interface
        /// language.
        /// </summary>
        public LanguageType Language { get; }
    }

    public enum LanguageType
    {
        Unknown = -1,
        English_USA,
        German,
        Spanish,
        French,
        Italian,
        Dutch,
        Brazilian_Portuguese,
        English_GB,
    }
}
