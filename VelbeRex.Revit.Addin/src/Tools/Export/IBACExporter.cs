using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin.Tools.Export
{
    /// <summary>
    /// Writes the geometry that BACExportContext walks through to a file format. The context hands
    /// over the points and normals already placed in model coordinates, so an exporter only deals
    /// with its own format.
    /// </summary>
    public interface IBACExporter
    {
        /// <summary>
        /// Called once before any geometry. Returning false stops the export.
        /// </summary>
        bool Start(string inFilename, string inTextureFolder, double inScale);

        /// <summary>
        /// Called once after all geometry; the files are complete when it returns.
        /// </summary>
        void Finish();

        /// <summary>
        /// Every polymesh received between BeginElement and EndElement belongs to that element.
        /// </summary>
        void BeginElement(string inName);
        void EndElement();

        /// <summary>
        /// The material of the polymeshes that follow. inTexturePath is empty when the material has
        /// no texture file.
        /// </summary>
        void SetMaterial(string inName, Color inColor, double inTransparency, string inTexturePath);

        /// <summary>
        /// One triangulated mesh. inFacets holds three point indices per triangle; inUVs has one entry
        /// per point, and inNormals is laid out as inDistribution says (per point, one for the
        /// whole mesh, or per triangle).
        /// </summary>
        void AddPolymesh(IList<XYZ> inPoints, IList<XYZ> inNormals, IList<UV> inUVs, IList<int> inFacets, DistributionOfNormals inDistribution);
    }
}
