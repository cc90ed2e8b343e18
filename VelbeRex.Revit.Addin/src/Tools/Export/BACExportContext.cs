using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace VelbeRex.Revit.Addin.Tools.Export
{
    /// <summary>
    /// Revit calls this context for each element, instance, material and triangulated mesh of the
    /// view given to CustomExporter.Export. It places the meshes in model coordinates through the
    /// nested instance and link transforms and hands everything on to the IBACExporter.
    /// Filename, TextureFolder and Scale must be set before the export starts.
    /// </summary>
    public class BACExportContext : IExportContext
    {
        private IBACExporter mExporter;
        // The top of each stack is the transform and document of the geometry being received.
        private Stack<Transform> mTransforms = new Stack<Transform>();
        private Stack<Document> mDocuments = new Stack<Document>();

        public string Filename { get; set; }
        public string TextureFolder { get; set; }
        public double Scale { get; set; }

        public BACExportContext(Document inDocument, IBACExporter inExporter)
        {
            mDocuments.Push(inDocument);
            mExporter = inExporter;
            Scale = 1;
        }

        public bool Start()
        {
            mTransforms.Push(Transform.Identity);
            return mExporter.Start(Filename, TextureFolder, Scale);
        }

        public void Finish()
        {
            mExporter.Finish();
        }

        public bool IsCanceled()
        {
            return false;
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnViewEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            Element element = mDocuments.Peek().GetElement(elementId);
            string name = element != null && !string.IsNullOrEmpty(element.Name) ? element.Name : "Element";
            mExporter.BeginElement(name + "_" + elementId.IntegerValue);
            return RenderNodeAction.Proceed;
        }

        public void OnElementEnd(ElementId elementId)
        {
            mExporter.EndElement();
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            mTransforms.Push(mTransforms.Peek().Multiply(node.GetTransform()));
            return RenderNodeAction.Proceed;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
            mTransforms.Pop();
        }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            mTransforms.Push(mTransforms.Peek().Multiply(node.GetTransform()));
            mDocuments.Push(node.GetDocument());
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
            mTransforms.Pop();
            mDocuments.Pop();
        }

        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        // RPC content and lights carry no mesh of their own: nothing is written for them.
        public void OnRPC(RPCNode node)
        {
        }

        public void OnLight(LightNode node)
        {
        }

        public void OnMaterial(MaterialNode node)
        {
            Color color = node.Color != null && node.Color.IsValid ? node.Color : null;
            Material material = node.MaterialId != ElementId.InvalidElementId ? mDocuments.Peek().GetElement(node.MaterialId) as Material : null;
            string name = material != null ? material.Name : (color != null ? "Color_" + color.Red + "_" + color.Green + "_" + color.Blue : "Default");
            mExporter.SetMaterial(name, color, node.Transparency, GetTexturePath(node));
        }

        public void OnPolymesh(PolymeshTopology node)
        {
            Transform transform = mTransforms.Peek();
            List<XYZ> points = node.GetPoints().Select(x => transform.OfPoint(x)).ToList();
            List<XYZ> normals = node.GetNormals().Select(x => transform.OfVector(x)).ToList();
            // A mirrored instance turns the triangles inside out unless their order is reversed.
            List<int> facets = new List<int>();
            foreach (PolymeshFacet facet in node.GetFacets())
            {
                facets.Add(facet.V1);
                facets.Add(transform.HasReflection ? facet.V3 : facet.V2);
                facets.Add(transform.HasReflection ? facet.V2 : facet.V3);
            }
            mExporter.AddPolymesh(points, normals, node.GetUVs(), facets, node.DistributionOfNormals);
        }

        /// <summary>
        /// The file of the first unified bitmap connected to the material's appearance, the same
        /// lookup MaterialRevitObject uses to relink downloaded textures; "" when there is none.
        /// </summary>
        private string GetTexturePath(MaterialNode inNode)
        {
            try
            {
                Asset asset = inNode.HasOverriddenAppearance ? inNode.GetAppearanceOverride() : inNode.GetAppearance();
                for (int i = 0; asset != null && i < asset.Size; ++i)
                {
                    AssetProperty property = asset[i];
                    for (int n = 0; n < property.NumberOfConnectedProperties; ++n)
                    {
                        Asset connected = property.GetConnectedProperty(n) as Asset;
                        if (connected != null && connected.Name == "UnifiedBitmapSchema")
                        {
                            AssetPropertyString file = connected.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString;
                            if (file != null && !string.IsNullOrEmpty(file.Value))
                            {
                                // "a.png|b.png" lists alternatives: the first one is used. A library
                                // texture is stored relative to the shared textures folder or to a
                                // render appearance path, where it is looked for as MaterialRevitObject does.
                                string path = file.Value.Replace("\"", "").Split('|')[0];
                                List<string> folders = new List<string>() { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "Autodesk Shared", "Materials", "Textures") };
                                folders.AddRange(GlobalApplication.sConfig.mRenderAppearancePaths);
                                return File.Exists(path) ? path : folders.Select(x => Path.Combine(x, path)).FirstOrDefault(File.Exists) ?? path;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A material whose appearance cannot be read is exported without a texture.
            }
            return "";
        }
    }
}
