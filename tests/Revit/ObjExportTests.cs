/*
 * Drives BACExporterObj through IBACExporter in the order an export context would: Start,
 * BeginElement, SetMaterial, two AddPolymesh calls, EndElement and Finish. It then reads the
 * written .obj and .mtl as text. The assertions cover scaling by the factor given to Start, spaces
 * in names becoming underscores, and vertex, UV and normal indices that keep counting across
 * meshes. They also cover the material's colour, its opacity derived from transparency, and the
 * copy of its texture into the output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using VelbeRex.Revit.Addin.Tools.Export;
using Xunit;

namespace VelbeRex.Tests
{
    /// <summary>
    /// The OBJ writer GenerateObj hands to BACExportContext, fed as the context feeds it: meshes in
    /// model coordinates, between element and material calls.
    /// </summary>
    public class ObjExportTests
    {
        [Fact]
        public void ObjExporterWritesScaledMeshesWithFileWideIndicesAndCopiesTextures()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ObjExportTests_" + Guid.NewGuid().ToString("N"));
            // The texture sits in a sibling _src folder, so finding brick.png in the output folder
            // later proves the exporter copied it.
            string texture = Path.Combine(Directory.CreateDirectory(folder + "_src").FullName, "brick.png");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(texture, new byte[] { 1, 2, 3 });
            List<XYZ> points = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0) };
            List<UV> uvs = new List<UV> { new UV(0, 0), new UV(1, 0), new UV(0, 1) };

            IBACExporter exporter = new BACExporterObj(null);
            // The third argument scales coordinates: the point (1, 0, 0) is written as "v 2 0 0".
            Assert.True(exporter.Start(Path.Combine(folder, "Door.obj"), folder, 2));
            exporter.BeginElement("Frame 12");
            // The colour channels are divided by 255, so 255, 0, 0 becomes "Kd 1 0 0";
            // transparency 0.25 becomes opacity "d 0.75", that is 1 − 0.25.
            exporter.SetMaterial("Oak wood", new Color(255, 0, 0), 0.25, texture);
            // OnePerFace supplies a single normal, so each corner of this face refers to normal 1.
            exporter.AddPolymesh(points, new List<XYZ> { new XYZ(0, 0, 1) }, uvs, new List<int> { 0, 1, 2 }, DistributionOfNormals.OnePerFace);
            // AtEachPoint supplies one normal per point, three here, and the reversed winding 0,
            // 2, 1 shows the face order is kept as given.
            exporter.AddPolymesh(points, points, uvs, new List<int> { 0, 2, 1 }, DistributionOfNormals.AtEachPoint);
            exporter.EndElement();
            exporter.Finish();

            List<string> obj = new List<string>(File.ReadAllLines(Path.Combine(folder, "Door.obj")));
            Assert.Contains("mtllib Door.mtl", obj);
            Assert.Contains("o Frame_12", obj);
            // Both meshes share the material, yet usemtl must be written only once.
            Assert.Single(obj.FindAll(x => x == "usemtl Oak_wood"));
            Assert.Contains("v 2 0 0", obj);
            Assert.Contains("f 1/1/1 2/2/1 3/3/1", obj);
            // Second mesh: points and UVs follow the first mesh's 3, normals its 1.
            Assert.Contains("f 4/4/2 6/6/4 5/5/3", obj);
            string mtl = File.ReadAllText(Path.Combine(folder, "Door.mtl"));
            Assert.Contains("newmtl Oak_wood", mtl);
            Assert.Contains("Kd 1 0 0", mtl);
            Assert.Contains("d 0.75", mtl);
            Assert.Contains("map_Kd brick.png", mtl);
            Assert.True(File.Exists(Path.Combine(folder, "brick.png")));
            Directory.Delete(folder, true);
            Directory.Delete(folder + "_src", true);
        }
    }
}
