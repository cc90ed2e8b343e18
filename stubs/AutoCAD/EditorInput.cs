// Stand-in for Autodesk.AutoCAD.EditorInput (accoremgd.dll): the editor's selections, prompts and jigs.
// Plain declarations: only the plug-in's upload selection and drawing tasks prompt, and those need WPF.
using System;
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The members count from 0 here, unlike AutoCAD's own numeric values, so a number cast from
    /// this enum means something else there.
    /// </summary>
    public enum PromptStatus { None, OK, Cancel, Error, Keyword, Other }

    public class Editor
    {
        internal Editor(Document document) { Document = document; }

        public Document Document { get; }

        public PromptSelectionResult SelectImplied() { throw new NotImplementedException(); }
        public PromptSelectionResult SelectAll() { throw new NotImplementedException(); }
        public PromptResult GetString(PromptStringOptions options) { throw new NotImplementedException(); }
        public PromptResult Drag(Jig jig) { throw new NotImplementedException(); }
    }

    public class PromptResult
    {
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        public Point3d Value { get; }
    }

    public class PromptSelectionResult
    {
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectionSet : IEnumerable
    {
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }

    public class SelectedObject
    {
        public ObjectId ObjectId { get; }
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message) { Message = message; }

        public string Message { get; set; }
        public bool AllowSpaces { get; set; }
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 1,
        NullResponseAccepted = 2,
    }

    public enum SamplerStatus { OK, NoChange, Cancel }

    public class JigPromptPointOptions
    {
        public JigPromptPointOptions(string messageAndKeywords) { Message = messageAndKeywords; }

        public string Message { get; set; }
        public UserInputControls UserInputControls { get; set; }
    }

    public abstract class JigPrompts
    {
        public abstract PromptPointResult AcquirePoint(JigPromptPointOptions options);
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }

        protected Entity Entity { get; }

        protected abstract bool Update();
    }
}
