using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace AutoCAD.Utils
{
    /// <summary>
    /// Lets the user drag a preview of a block to its insertion point. The preview reference is
    /// never added to the drawing.
    /// </summary>
    public class BlockJIG : EntityJig
    {
        private Point3d mInsertionPoint = Point3d.Origin;

        public BlockJIG() : base(new BlockReference(Point3d.Origin, ObjectId.Null))
        {
        }

        /// <summary>
        /// The result's status is OK once the user has picked a point, which is then returned in
        /// point.
        /// </summary>
        public PromptResult DragMe(ObjectId blockId, out Point3d point)
        {
            ((BlockReference)Entity).BlockTableRecord = blockId;

            PromptResult result = Application.DocumentManager.MdiActiveDocument.Editor.Drag(this);

            point = mInsertionPoint;
            Entity.Dispose();

            return result;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options = new JigPromptPointOptions("\n" + Properties.Resources.SelectInsertionPoint);
            options.UserInputControls = UserInputControls.Accept3dCoordinates;

            PromptPointResult result = prompts.AcquirePoint(options);

            if (result.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            // An unmoved cursor needs no redraw.
            if (result.Value == mInsertionPoint)
            {
                return SamplerStatus.NoChange;
            }

            mInsertionPoint = result.Value;

            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            ((BlockReference)Entity).Position = mInsertionPoint;

            return true;
        }
    }
}
