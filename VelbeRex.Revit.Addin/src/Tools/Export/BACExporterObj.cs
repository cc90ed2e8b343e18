using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin.Tools.Export
{
    /// <summary>
    /// Writes a Wavefront OBJ file and its MTL material library (same name, ".mtl"). Texture files
    /// are copied into the texture folder and the MTL names them by file name only, so the
    /// folder is expected to be the one holding the OBJ, as GenerateObj does.
    /// </summary>
    public class BACExporterObj : IBACExporter
    {
        private Document mDocument;
        private StreamWriter mObjWriter;
        private string mMtlFilename;
        private string mTextureFolder;
        private double mScale = 1;

        // OBJ numbers "v", "vt" and "vn" from 1 over the whole file, so each mesh's indices are
        // shifted by the counts written before it.
        private int mPointCount;
        private int mUVCount;
        private int mNormalCount;

        // Each material is written once to the MTL; "usemtl" is written only when the material
        // of the next mesh differs from the last one written in the current element.
        private StringBuilder mMaterials = new StringBuilder();
        private HashSet<string> mMaterialNames = new HashSet<string>();
        private string mCurrentMaterial;
        private string mWrittenMaterial;

        public BACExporterObj(Document inDocument)
        {
            mDocument = inDocument;
        }

        public bool Start(string inFilename, string inTextureFolder, double inScale)
        {
            mScale = inScale;
            mMtlFilename = Path.ChangeExtension(inFilename, ".mtl");
            mTextureFolder = string.IsNullOrEmpty(inTextureFolder) ? Path.GetDirectoryName(Path.GetFullPath(inFilename)) : inTextureFolder;
            mObjWriter = new StreamWriter(inFilename, false);
            mObjWriter.WriteLine("# " + (mDocument != null ? mDocument.Title : "Revit"));
            mObjWriter.WriteLine("mtllib " + Path.GetFileName(mMtlFilename));
            return true;
        }

        public void Finish()
        {
            if (mObjWriter == null)
            {
                return;
            }
            mObjWriter.Close();
            mObjWriter = null;
            File.WriteAllText(mMtlFilename, mMaterials.ToString());
        }

        public void BeginElement(string inName)
        {
            mObjWriter.WriteLine("o " + ToObjName(inName));
            mWrittenMaterial = null;
        }

        public void EndElement()
        {
        }

        public void SetMaterial(string inName, Color inColor, double inTransparency, string inTexturePath)
        {
            string name = ToObjName(inName);
            if (mMaterialNames.Add(name))
            {
                mMaterials.AppendLine("newmtl " + name);
                if (inColor != null)
                {
                    mMaterials.AppendLine("Kd " + ToObj(inColor.Red / 255.0) + " " + ToObj(inColor.Green / 255.0) + " " + ToObj(inColor.Blue / 255.0));
                }
                mMaterials.AppendLine("d " + ToObj(1 - inTransparency));
                string texture = CopyTexture(inTexturePath);
                if (texture != null)
                {
                    mMaterials.AppendLine("map_Kd " + texture);
                }
            }
            mCurrentMaterial = name;
        }

        public void AddPolymesh(IList<XYZ> inPoints, IList<XYZ> inNormals, IList<UV> inUVs, IList<int> inFacets, DistributionOfNormals inDistribution)
        {
            if (mCurrentMaterial != null && mCurrentMaterial != mWrittenMaterial)
            {
                mObjWriter.WriteLine("usemtl " + mCurrentMaterial);
                mWrittenMaterial = mCurrentMaterial;
            }
            foreach (XYZ point in inPoints)
            {
                mObjWriter.WriteLine("v " + ToObj(point.X * mScale) + " " + ToObj(point.Y * mScale) + " " + ToObj(point.Z * mScale));
            }
            // Revit gives one UV per point; other counts are left out rather than misnumbered.
            bool hasUVs = inUVs != null && inUVs.Count == inPoints.Count;
            if (hasUVs)
            {
                foreach (UV uv in inUVs)
                {
                    mObjWriter.WriteLine("vt " + ToObj(uv.U) + " " + ToObj(uv.V));
                }
            }
            bool hasNormals = inNormals != null && inNormals.Count > 0;
            if (hasNormals)
            {
                foreach (XYZ normal in inNormals)
                {
                    mObjWriter.WriteLine("vn " + ToObj(normal.X) + " " + ToObj(normal.Y) + " " + ToObj(normal.Z));
                }
            }
            // A corner is written "v", "v/vt", "v//vn" or "v/vt/vn" depending on what the mesh has.
            for (int i = 0; i + 2 < inFacets.Count; i += 3)
            {
                StringBuilder face = new StringBuilder("f");
                for (int k = 0; k < 3; k++)
                {
                    int point = inFacets[i + k];
                    int normal = inDistribution == DistributionOfNormals.AtEachPoint ? point : inDistribution == DistributionOfNormals.OnEachFacet ? i / 3 : 0;
                    face.Append(" ").Append(mPointCount + point + 1);
                    if (hasUVs || hasNormals)
                    {
                        face.Append("/").Append(hasUVs ? (mUVCount + point + 1).ToString() : "");
                    }
                    if (hasNormals)
                    {
                        face.Append("/").Append(mNormalCount + normal + 1);
                    }
                }
                mObjWriter.WriteLine(face.ToString());
            }
            mPointCount += inPoints.Count;
            mUVCount += hasUVs ? inUVs.Count : 0;
            mNormalCount += hasNormals ? inNormals.Count : 0;
        }

        /// <summary>
        /// Returns the file name the MTL refers to, or null when the texture file does not exist.
        /// </summary>
        private string CopyTexture(string inTexturePath)
        {
            if (string.IsNullOrEmpty(inTexturePath) || !File.Exists(inTexturePath))
            {
                return null;
            }
            string fileName = Path.GetFileName(inTexturePath);
            string target = Path.Combine(mTextureFolder, fileName);
            if (!string.Equals(Path.GetFullPath(target), Path.GetFullPath(inTexturePath), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(inTexturePath, target, true);
            }
            return fileName;
        }

        /// <summary>
        /// OBJ and MTL names end at the first blank, so blanks become underscores.
        /// </summary>
        private static string ToObjName(string inName)
        {
            if (string.IsNullOrWhiteSpace(inName))
            {
                return "unnamed";
            }
            return string.Join("_", inName.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        private static string ToObj(double inValue)
        {
            return inValue.ToString("0.######", CultureInfo.InvariantCulture);
        }
    }
}
