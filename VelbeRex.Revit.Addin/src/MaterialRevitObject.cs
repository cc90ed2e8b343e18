/*
 * Wraps a Revit Material as a system-family object and exposes the parameters of its structural
 * asset, its thermal asset and the material itself as one cached list, which FillUboProperties
 * writes into a single current variant. On export, FillUboModelInfos first writes a JSON map that
 * links each bitmap path in the appearance asset to a file found on disk, and GetPreview returns a
 * base64 thumbnail taken from the temp folders or the shared material folders, or else a resource
 * image. On import, AddToDocument copies the material into the target document inside one
 * transaction, reapplies the first variant's properties, deletes at most one material whose id
 * repeats an earlier one, and commits. After that commit, AdaptDownloadTextures copies the files
 * that sit beside the model and repoints the bitmap paths in a second transaction. The parameter
 * list is built on the first GetParameters call and reused for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Visual;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;

using VelbeRex.Revit.Addin.Tools;
using Newtonsoft.Json;
using Material = Autodesk.Revit.DB.Material;
using Autodesk.Revit.ApplicationServices;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Material-specific system-family object. It has exactly one variant, and it does not support
    /// family-parameter operations.
    /// </summary>
    public class MaterialRevitObject : DefaultSystemFamilyRevitObject
    {
        /// <summary>
        /// Parameter cache. It stays null until the first GetParameters call, and after that every
        /// lookup method reads this same list.
        /// </summary>
        List<BaseRevitParameter> mRevitParameters;
        /// <summary>
        /// Wrapped material. Its Document is used for asset lookups, for the transactions this
        /// class opens and for Close.
        /// </summary>
        Material mRvtMaterial;
        /// <summary>
        /// Passes null as the second base argument. RvtDefinitionId and RvtId both get the element
        /// id's integer as text, so an id of 12345 becomes "12345" for both.
        /// </summary>
        public MaterialRevitObject(Material inMaterial) : base(inMaterial, null)
        {
            mRvtMaterial = inMaterial;
            Name = inMaterial.Name;
            Description = "";
            RvtDefinitionId = inMaterial.Id.IntegerValue.ToString();
            RvtId = RvtDefinitionId;
            // Builds the only variant, named after the material. GetAvailablesTypes returns it on
            // its own, and FillUboProperties reads its name and linked ids.
            CurrentType = new SystemFamilyRevitVariant(mRvtMaterial, this);
            CurrentType.Name = inMaterial.Name;
            CurrentType.VelbeRexId = "";
            CurrentType.Parent = this;
            // Starting with an empty string means FillUboProperties adds no linked variants until
            // a caller sets a semicolon-separated list here.
            CurrentType.VelbeRexLinkedVariantIds = "";
            // The category comes straight from the material, so callers read the material's own
            // category for this object.
            RvtCategory = inMaterial.Category;
        }


        /// <summary>
        /// The first call builds the list in a fixed order: structural asset parameters, then
        /// thermal asset parameters, then material-level parameters, then the base class's
        /// parameters. Every later call returns the same cached list, whatever inElementType is,
        /// and inElementType is only forwarded to the base call on that first build.
        /// </summary>
        public override List<BaseRevitParameter> GetParameters(string inElementType)
        {
            if (mRevitParameters != null)
                return mRevitParameters;

            mRevitParameters = new List<BaseRevitParameter>();

            // A null or invalid structural asset id skips the whole structural block. The
            // material-level parameters further down are still collected.
            if (mRvtMaterial.StructuralAssetId != null && mRvtMaterial.StructuralAssetId!= ElementId.InvalidElementId)
            {
                // The `as` cast gives null when the element is not a PropertySetElement, and then
                // nothing from this asset is added.
                var element = mRvtMaterial.Document.GetElement(mRvtMaterial.StructuralAssetId) as PropertySetElement;
                if (element != null)
                {
                    // Each built-in is read from the asset element and wrapped only when
                    // get_Parameter returns non-null, so assets that lack a property simply
                    // contribute fewer entries.
                    var rvtRayleighDamping = element.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_KEY_RAYLEIGH_DAMP);
                    if (rvtRayleighDamping != null)
                    {
                        // Every wrapper is bound to the material's document, with this object as
                        // its owner, and the same constructor arguments are used for all the
                        // parameters below.
                        SystemFamilyRevitParameter revStructuRayleighDamping = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtRayleighDamping, false, this);
                        mRevitParameters.Add(revStructuRayleighDamping);
                    }
                    var rvtDensity= element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_STRUCTURAL_DENSITY);
                    if (rvtDensity != null)
                    {
                        SystemFamilyRevitParameter revStructuDensity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtDensity, false, this);
                        mRevitParameters.Add(revStructuDensity);
                    }
                    var rvtYoungModulus = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_YOUNG_MODULUS_X);
                    if (rvtYoungModulus != null)
                    {
                        SystemFamilyRevitParameter revStructuYoungModulus = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtYoungModulus, false, this);
                        mRevitParameters.Add(revStructuYoungModulus);
                    }
                    var rvtPoisson= element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_POISSON_X);
                    if (rvtPoisson != null)
                    {
                        SystemFamilyRevitParameter revStructuPoisson = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtPoisson, false, this);
                        mRevitParameters.Add(revStructuPoisson);
                    }
                    var rvtShearModulus= element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_SHEAR_MODULUS_XY);
                    if (rvtShearModulus != null)
                    {
                        SystemFamilyRevitParameter revStructuShearModulus = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtShearModulus, false, this);
                        mRevitParameters.Add(revStructuShearModulus);
                    }
                    var rvtFriction = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_FRICTION_COEFF);
                    if (rvtFriction != null)
                    {
                        SystemFamilyRevitParameter revStructuFriction = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtFriction, false, this);
                        mRevitParameters.Add(revStructuFriction);
                    }
                    var rvtThermalExpansion = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_THERMAL_CONDUCTIVITY);
                    if (rvtThermalExpansion != null)
                    {
                        SystemFamilyRevitParameter revStructuThermalConductivity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtThermalExpansion, false, this);
                        mRevitParameters.Add(revStructuThermalConductivity);
                    }
                    var rvtSpecificHeat = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_SPECIFIC_HEAT_CAPACITY);
                    if (rvtSpecificHeat != null)
                    {
                        SystemFamilyRevitParameter revStructuSpecificHeatCapacity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtSpecificHeat, false, this);
                        mRevitParameters.Add(revStructuSpecificHeatCapacity);
                    }
                    var rvtThermalExpansion_model = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_THERMAL_EXPANSION_X);
                    if (rvtThermalExpansion_model != null)
                    {
                        SystemFamilyRevitParameter revStructuThermalExpansion = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtThermalExpansion_model, false, this);
                        mRevitParameters.Add(revStructuThermalExpansion);
                    }
                    var rvtResistivity = element.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_RESISTIVITY);
                    if (rvtResistivity != null)
                    {
                        SystemFamilyRevitParameter revStructuResistivity= new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtResistivity, false, this);
                        mRevitParameters.Add(revStructuResistivity);
                    }
                    var rvtCritTemp = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_CRIT_TEMP);
                    if (rvtCritTemp != null)
                    {
                        SystemFamilyRevitParameter revStructuCriticalTemp= new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtCritTemp, false, this);
                        mRevitParameters.Add(revStructuCriticalTemp);
                    }
                    var rvtGrossBearingCapacity = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_GROSS_BEARING_CAPACITY);
                    if (rvtGrossBearingCapacity != null)
                    {
                        SystemFamilyRevitParameter revStructuGrossBearingCapacity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtGrossBearingCapacity, false, this);
                        mRevitParameters.Add(revStructuGrossBearingCapacity);
                    }
                    var rvtAxialCoefficient = element.get_Parameter(BuiltInParameter.STRUCTURAL_COEFF_MODULUS_OF_SUBGRADE_REACTION_SPECIFIC);
                    if (rvtAxialCoefficient != null)
                    {
                        SystemFamilyRevitParameter revStructuAxialCoefficient = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtAxialCoefficient, false, this);
                        mRevitParameters.Add(revStructuAxialCoefficient);
                    }

                }
            }

            // The thermal asset is handled like the structural one: no valid id or no
            // PropertySetElement means none of its parameters are added.
            if (mRvtMaterial.ThermalAssetId != null && mRvtMaterial.ThermalAssetId != ElementId.InvalidElementId)
            {
                var element = mRvtMaterial.Document.GetElement(mRvtMaterial.ThermalAssetId) as PropertySetElement;
                if (element != null)
                {
                    var rvtFuseResistanceMaterial = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_DERATING_FACTOR_OF_REINFORCING_FABRIC);
                    if (rvtFuseResistanceMaterial != null)
                    {
                        SystemFamilyRevitParameter revThermalFuseResistanceMaterial = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtFuseResistanceMaterial, false, this);
                        mRevitParameters.Add(revThermalFuseResistanceMaterial);
                    }
                    var rvtTransparency = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_THERMAL_CONDUCTIVITY);
                    if (rvtTransparency != null)
                    {
                        SystemFamilyRevitParameter revThermalTransparency = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtTransparency, false, this);
                        mRevitParameters.Add(revThermalTransparency);
                    }
                    var rvtHeatTransfer = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_HEAT_TRANSFER);
                    if (rvtHeatTransfer != null)
                    {
                        SystemFamilyRevitParameter revThermalHeatTransfer = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtHeatTransfer, false, this);
                        mRevitParameters.Add(revThermalHeatTransfer);
                    }
                    var rvtFilmDevice = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_FILM_FACTOR);
                    if (rvtFilmDevice != null)
                    {
                        SystemFamilyRevitParameter revThermalFilmDevice = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtFilmDevice, false, this);
                        mRevitParameters.Add(revThermalFilmDevice);
                    }
                    var rvtUniform= element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_UNIFORM_COLOR);
                    if (rvtUniform != null)
                    {
                        SystemFamilyRevitParameter revThermalUniformColor= new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtUniform, false, this);
                        mRevitParameters.Add(revThermalUniformColor);
                    }
                    var rvtEmissivity = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_EMISSIVITY);
                    if (rvtEmissivity != null)
                    {
                        SystemFamilyRevitParameter revThermalEmissivity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtEmissivity, false, this);
                        mRevitParameters.Add(revThermalEmissivity);
                    }
                    var rvtDensity = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_STRUCTURAL_DENSITY);
                    // Density is added from the thermal asset only when no wrapper already has the
                    // mapping key PHY_MATERIAL_PARAM_STRUCTURAL_DENSITY. When both assets carry
                    // density, the structural one, added earlier, is the only one kept. This check
                    // depends on MappingKey holding the built-in's name.
                    if (rvtDensity != null && mRevitParameters.Find(x => { return x.VelbeRexProperty.MappingKey == "PHY_MATERIAL_PARAM_STRUCTURAL_DENSITY"; }) == null)
                    {
                        SystemFamilyRevitParameter revThermalDensity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtDensity, false, this);
                        mRevitParameters.Add(revThermalDensity);
                    }
                    var rvtCondensationResistance = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_CONDENSATION_RESISTANCE);
                    if (rvtCondensationResistance != null)
                    {
                        SystemFamilyRevitParameter revThermalCondensResistance= new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtCondensationResistance, false, this);
                        mRevitParameters.Add(revThermalCondensResistance);
                    }
                    var rvtPrecipitatedWaterResistance = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_PRECIPITATED_WATER_RESISTANCE);
                    if (rvtPrecipitatedWaterResistance != null)
                    {
                        SystemFamilyRevitParameter revThermalPrecipitatedWater = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtPrecipitatedWaterResistance, false, this);
                        mRevitParameters.Add(revThermalPrecipitatedWater);
                    }
                    var rvtInitialWaterConcentration = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_INITIAL_WATER_CONCENTRATION);
                    if (rvtInitialWaterConcentration != null)
                    {
                        SystemFamilyRevitParameter revThermalInitialWater = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtInitialWaterConcentration, false, this);
                        mRevitParameters.Add(revThermalInitialWater);
                    }
                    var rvtHygroscopicConcentration = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_HYGROSCOPIC_CONCENTRATION);
                    if (rvtHygroscopicConcentration != null)
                    {
                        SystemFamilyRevitParameter revThermalHygroscopic = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtHygroscopicConcentration, false, this);
                        mRevitParameters.Add(revThermalHygroscopic);
                    }
                    var rvtMaximumConcentration = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_MAXIMUM_CONCENTRATION);
                    if (rvtMaximumConcentration != null)
                    {
                        SystemFamilyRevitParameter revThermalMaximumConcentration = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtMaximumConcentration, false, this);
                        mRevitParameters.Add(revThermalMaximumConcentration);
                    }
                    var rvtWaterAbsorption = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_WATER_ABSORPTION);
                    if (rvtWaterAbsorption != null)
                    {
                        SystemFamilyRevitParameter revThermalWaterAbsorption = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtWaterAbsorption, false, this);
                        mRevitParameters.Add(revThermalWaterAbsorption);
                    }
                    var rvtDiffusionResistance = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_VAPOR_DIFFUSION_RESISTANCE);
                    if (rvtDiffusionResistance != null)
                    {
                        SystemFamilyRevitParameter revThermalVaporDiffusionResistance = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtDiffusionResistance, false, this);
                        mRevitParameters.Add(revThermalVaporDiffusionResistance);
                    }
                    var rvtOpenPorosity = element.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_OPEN_POROSITY);
                    if (rvtOpenPorosity != null)
                    {
                        SystemFamilyRevitParameter revThermalOpenPorosity = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtOpenPorosity, false, this);
                        mRevitParameters.Add(revThermalOpenPorosity);
                    }

                }


            }
            // The following parameters are read from the material element itself rather than from
            // an asset, so they are collected even when the material has no structural or thermal
            // asset.
            var rvtColorParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_MATERIAL_COLOR);
            if (rvtColorParameter != null)
            {
                SystemFamilyRevitParameter revColorParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtColorParameter, false, this);
                mRevitParameters.Add(revColorParameter);
            }
            
            var rvtClassParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_MATERIAL_CLASS);
            if (rvtClassParameter != null)
            {
                SystemFamilyRevitParameter revClassParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtClassParameter, false, this);
                mRevitParameters.Add(revClassParameter);
            }
            
            // The lookup is made again with the same built-in when the first one returns null, and
            // the parameter is added only if one of the two calls finds it.
            var rvtAuthorParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_AUTHOR);
            if (rvtAuthorParameter == null)
                rvtAuthorParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_AUTHOR);
            if (rvtAuthorParameter != null)
            {
                SystemFamilyRevitParameter revAuthorParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtAuthorParameter, false, this);
                mRevitParameters.Add(revAuthorParameter);
            }
            var rvtDescriptionParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_MATERIAL_DESCRIPTION);
            if (rvtDescriptionParameter != null)
            {
                SystemFamilyRevitParameter revDescriptionParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtDescriptionParameter, false, this);
                mRevitParameters.Add(revDescriptionParameter);
            }
            
            var rvtKeyWordParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_KEYWORD);
            if (rvtKeyWordParameter != null)
            {
                SystemFamilyRevitParameter revKeywordParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtKeyWordParameter, false, this);
                mRevitParameters.Add(revKeywordParameter);
            }
            
            var rvtImageParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_IMAGE);
            if (rvtImageParameter != null)
            {
                SystemFamilyRevitParameter revImageParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtImageParameter, false, this);
                mRevitParameters.Add(revImageParameter);
            }
            
            var rvtUrlParameter = mRvtMaterial.get_Parameter(BuiltInParameter.ALL_MODEL_URL);
            if (rvtUrlParameter != null)
            {
                SystemFamilyRevitParameter revUrlParameter = new SystemFamilyRevitParameter(mRvtMaterial.Document, rvtUrlParameter, false, this);
                mRevitParameters.Add(revUrlParameter);
            }

            // Base parameters are appended last. Because the Find-based lookups return the first
            // match, an asset or material parameter hides a base parameter that has the same name
            // or mapping key.
            mRevitParameters.AddRange(base.GetParameters(inElementType));
            // The cache itself is returned rather than a copy, so anything a caller adds to or
            // removes from it shows up in every later lookup.
            return mRevitParameters;

        }

        /// <summary>
        /// Empty override, so initialising from a definition has no effect on a material.
        /// </summary>
        public override void InitialiseWithUboDefinition(BACUboDefinition inVelbeRexUboDefinition)
        {

        }
        /// <summary>
        /// FillUboDefinition also writes this kind string.
        /// </summary>
        public override string GetUboKind()
        {
            return "Material";
        }
        /// <summary>
        /// Writes one variant, marked current, with one property for each cached parameter, in list
        /// order. inRequestAllTypes is not read because a material has only one type.
        /// </summary>
        public override void FillUboProperties(BACObjectInfo inObjectInfo, bool inRequestAllTypes)
        {
            // This may build the parameter cache if no earlier call has done so.
            List<BaseRevitParameter> typeParameters = this.GetParameters("");
            BACObjectVariant typeVariant = inObjectInfo.Variants.Add();
            typeVariant.Name = this.CurrentType.Name;
            typeVariant.IsCurrent = true;            
            // Linked ids are split on ';'. For example, "a;b" adds two linked entries, and "a;;b"
            // adds three, the middle one with an empty id.
            if (!string.IsNullOrEmpty(this.CurrentType.VelbeRexLinkedVariantIds))
                foreach (string linkedVarId in this.CurrentType.VelbeRexLinkedVariantIds.Split(';').ToList())
                    typeVariant.LinkedVariants.Add().Id = linkedVarId;

            foreach (BaseRevitParameter revParam in typeParameters)
            {
                // A new property is added to the variant and then filled from the parameter's
                // property via CopyTo.
                BACObjectProperty boProp = typeVariant.Properties.Add();
                revParam.VelbeRexProperty.CopyTo(boProp);
            }

        }
        /// <summary>
        /// The image map is written before the base class fills the model infos.
        /// WriteMaterialImages has no catch, so an I/O error there propagates and skips the base
        /// call.
        /// </summary>
        public override void FillUboModelInfos(BACObjectInfo inObjectInfo, BACCallback.BACGetModelSignal inSignal)
        {
            WriteMaterialImages();

            base.FillUboModelInfos(inObjectInfo, inSignal);
        }

        /// <summary>
        /// For each bitmap in the appearance asset, the path is resolved by trying, in order: the
        /// path as stored; the Materials\Textures folder under the x86 common program files; each
        /// configured render appearance path; and finally a recursive search under the common
        /// program files Materials folder. The result is saved as JSON named after the material id.
        /// </summary>
        void WriteMaterialImages()
        {
            // The path is built with backslashes, so it assumes Windows path separators under the
            // roaming application data folder.
            string exchangeFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Velberex\\BACEngine\\Exchange";
            // CreateDirectory does nothing when the folder already exists, so this is safe to run
            // on every export.
            System.IO.Directory.CreateDirectory(exchangeFolder + "\\Revit");
            // Keys are the cleaned stored paths and values are the resolved paths, or an empty
            // string when no candidate file exists.
            Dictionary<string, string> witnessDico = new Dictionary<string, string>();
            // If no appearance asset element is found, the dictionary stays empty and an empty
            // JSON object is still written below.
            var appearanceAssetElem = mRvtMaterial.Document.GetElement(mRvtMaterial.AppearanceAssetId) as AppearanceAssetElement;
            if (appearanceAssetElem != null)
            {
                var asset = appearanceAssetElem.GetRenderingAsset();
                // Every top-level property is visited, along with every asset connected to it,
                // because bitmaps live in connected assets rather than in the top-level
                // properties.
                for (int i = 0; i < asset.Size; ++i)
                {
                    AssetProperty aProperty = asset[i];
                    int numConnectProperties = aProperty.NumberOfConnectedProperties;
                    for (int n = 0; n < numConnectProperties; ++n)
                    {
                        // Both paths are reset for each connected property. A connection that is
                        // not a unified bitmap therefore records the key "" with the value "",
                        // once.
                        string initialImagePath = string.Empty;
                        string cleanedImgPath = string.Empty;
                        var tryConnectedProperty = aProperty.GetConnectedProperty(n) as Asset;
                        if (tryConnectedProperty != null)
                        {
                            if (tryConnectedProperty.Name == "UnifiedBitmapSchema")
                            {
                                var imageFileProperty = tryConnectedProperty.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString;
                                // The stored value is cleaned before use. For example,
                                // "\"C:\\t\\wood.png|x\"" becomes "C:\\t\\wood.png".
                                initialImagePath = CleanSimplifyPath(imageFileProperty.Value);
                                // First attempt: the path as stored, whether it is absolute or
                                // relative to the current directory.
                                if (System.IO.File.Exists(initialImagePath))
                                {
                                    cleanedImgPath = initialImagePath;
                                }
                                else
                                {
                                    // Second attempt. Path.Combine returns initialImagePath
                                    // unchanged when it is rooted, so in practice only relative
                                    // names are placed under this folder.
                                    string entirePath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFilesX86), "Autodesk Shared", "Materials", "Textures", initialImagePath);
                                    if (System.IO.File.Exists(entirePath))
                                    {
                                        cleanedImgPath = entirePath;
                                    }
                                    else
                                    {
                                        // Third attempt: the configured folders are tried in
                                        // order, and the first one that holds the file wins.
                                        foreach (var item in GlobalApplication.sConfig.mRenderAppearancePaths)
                                        {
                                            entirePath = System.IO.Path.Combine(item, initialImagePath);
                                            if (System.IO.File.Exists(entirePath))
                                            {
                                                cleanedImgPath = entirePath;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The last resort runs only when the stored path is non-empty and
                                // every earlier attempt failed.
                                if (string.IsNullOrEmpty(cleanedImgPath) && !string.IsNullOrEmpty(initialImagePath))
                                {
                                    string fileName = System.IO.Path.GetFileName(initialImagePath);
                                    // For "1\\Mats\\wood.png" this gives fileName "wood.png" and
                                    // folderName "Mats". A bare file name gives an empty
                                    // folderName, so the search then matches the file directly
                                    // inside any folder.
                                    string folderName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(initialImagePath));
                                    string baseFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles), "Autodesk Shared", "Materials");
                                    List<string> possibleFilesPaths = new List<string>();
                                    GetImageRecursively(baseFolderPath, folderName, fileName, possibleFilesPaths);
                                    if (possibleFilesPaths.Any())
                                    {
                                        // The first hit in depth-first directory order is used.
                                        cleanedImgPath = possibleFilesPaths[0];
                                    }
                                }
                            }
                        }
                        // Only the first occurrence of a stored path is recorded, so repeated
                        // bitmaps add one entry.
                        if (!witnessDico.Keys.Contains(initialImagePath))
                        {
                            witnessDico[initialImagePath] = cleanedImgPath;
                        }
                    }
                }
            }
            string json = JsonConvert.SerializeObject(witnessDico);
            // The file name includes the material id, for example MaterialImages_12345.json, and
            // each export overwrites it.
            System.IO.File.WriteAllText(exchangeFolder + "\\Revit" + "\\MaterialImages_" + mRvtMaterial.Id + ".json", json);
        }

        /// <summary>
        /// Only the kind is set here; properties and model infos are filled by the other overrides.
        /// </summary>
        public override void FillUboDefinition(BACObjectInfo inObjectInfo)
        {
            inObjectInfo.UboKind = GetUboKind();
        }

        /// <summary>
        /// Searches the rendering asset for a property named "thumbnail" and returns the matching
        /// file as base64. It tries the newest copy under the local Temp subfolders first, then the
        /// shared material folders, and falls back to the MaterialThumbnail resource image when
        /// nothing is found.
        /// </summary>
        public override string GetPreview()
        {
            var appearanceAssetElem = mRvtMaterial.Document.GetElement(mRvtMaterial.AppearanceAssetId) as AppearanceAssetElement;
            if (appearanceAssetElem != null)
            {
                var asset = appearanceAssetElem.GetRenderingAsset();
                for (int i = 0; i < asset.Size; ++i)
                {
                    AssetProperty aProperty = asset[i];
                    if (aProperty.Name == "thumbnail")
                    {
                        // Value is read through reflection because AssetProperty itself does not
                        // expose it. The index-parameter check excludes indexers, which would need
                        // arguments.
                        System.Reflection.PropertyInfo pi = aProperty.GetType().GetProperty("Value");
                        if (pi != null && pi.GetIndexParameters().Length == 0)
                        {
                            // The "tmp:?" marker is removed before the text is used as a path.
                            string val = pi.GetValue(aProperty).ToString().Replace("tmp:?", "");

                            string fileName = System.IO.Path.GetFileName(val);
                            // For "x\\Thumbs\\t.png", fileName is "t.png" and folderName is
                            // "Thumbs". These are then joined onto each Temp subfolder.
                            string folderName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(val));
                            var tempFolder = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Temp");

                            bool tmpFolderFound = false;

                            if (System.IO.Directory.Exists(tempFolder))
                            {
                                // Collects every Temp subfolder that contains
                                // folderName\\fileName, together with the file's last write time.
                                var pathesTimesList = new List<(string, DateTime)>();
                                foreach (var subFolder in System.IO.Directory.GetDirectories(tempFolder))
                                {
                                    var previewInTmp = System.IO.Path.Combine(subFolder, folderName, fileName);
                                    if (System.IO.File.Exists(previewInTmp))
                                    {
                                        tmpFolderFound = true;
                                        pathesTimesList.Add((previewInTmp, System.IO.File.GetLastWriteTime(previewInTmp)));
                                    }
                                }
                                if (tmpFolderFound)
                                {
                                    // The newest copy wins. When two files have the same time,
                                    // FindIndex returns the earlier one in enumeration order.
                                    var mostRecentDate = pathesTimesList.Max(x => x.Item2);
                                    var indexOfMostRecentDate = pathesTimesList.FindIndex(x => x.Item2 == mostRecentDate);
                                    return System.Convert.ToBase64String(System.IO.File.ReadAllBytes(pathesTimesList[indexOfMostRecentDate].Item1));
                                }
                            }
                            // If nothing is found in Temp, the first match anywhere under the
                            // shared Materials folder is used.
                            if (!tmpFolderFound)
                            {
                                string baseFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles), "Autodesk Shared", "Materials");
                                List<string> possibleFilesPaths = new List<string>();
                                GetImageRecursively(baseFolderPath, folderName, fileName, possibleFilesPaths);
                                if (possibleFilesPaths.Any())
                                {
                                    return System.Convert.ToBase64String(System.IO.File.ReadAllBytes(possibleFilesPaths[0]));
                                }
                            }
                        }
                    }
                }
            }
            // This is reached when there is no appearance asset, no thumbnail property or no
            // matching file. If a thumbnail's file is not found, the loop first goes on checking
            // the remaining properties.
            return System.Convert.ToBase64String(System.IO.File.ReadAllBytes(ExternalApplication.GetResourceImagePath("MaterialThumbnail")));
        }

        /// <summary>
        /// Depth-first search. A folder that contains folder\\file adds that path and is not
        /// descended into, but sibling folders are still searched, so the list can hold several
        /// hits. An access error on any subfolder propagates out.
        /// </summary>
        private void GetImageRecursively(string initialFolder,string folder, string file, List<string> filePaths)
        {
            var tryFile = System.IO.Path.Combine(initialFolder, folder, file);
            if (System.IO.File.Exists(tryFile))
            {
                filePaths.Add(tryFile);
                return;
            }
            foreach (var subDir in System.IO.Directory.GetDirectories(initialFolder))
            {
                GetImageRecursively(subDir, folder, file, filePaths);
            }
        }
        /// <summary>
        /// A material has only its single variant, so no other types are offered.
        /// </summary>
        public override List<BaseRevitVariant> GetAvailablesTypes()
        {
            return new List<BaseRevitVariant>() { CurrentType };
        }
        /// <summary>
        /// The transaction targets the material's own document.
        /// </summary>
        public override BACTransaction OpenTransaction(string inTransactionName, bool inSilentMode)
        {
            return new BACTransaction(mRvtMaterial.Document, inTransactionName, inSilentMode);
        }
        public override BaseRevitVariant CreateVariant(string inVariantName)
        {
            return base.CreateVariant(inVariantName);
        }
        public override BaseRevitVariant FindOrCreateVariant(BACObjectCreation.Variant inVelbeRexVariant, BACObjectCreation inVelbeRexObject, out bool isNewVariant, bool inCreateIfNotFound = true, bool inAddVelbeRexParameters = true)
        {
            return base.FindOrCreateVariant(inVelbeRexVariant, inVelbeRexObject, out isNewVariant, inCreateIfNotFound, inAddVelbeRexParameters);
        }
        /// <summary>
        /// The inCaoId argument is not used. The base call always receives RvtCurrentInstanceId.
        /// </summary>
        public override void SynchroniseWithInstanceId(string inCaoId)
        {
            base.SynchroniseWithInstanceId(RvtCurrentInstanceId);
        }
        /// <summary>
        /// Returns the first cached parameter whose property name matches, building the cache if
        /// needed, or null when there is none.
        /// </summary>
        public override BaseRevitParameter FindParameterByName(string inParameterName)
        {
            return this.GetParameters("").Find(x => x.VelbeRexProperty.Name == inParameterName);
        }
        public override BaseRevitParameter FindParameterByMappingKey(string inParameterMappingKey)
        {
            // This lookup works like FindParameterByName but compares mapping keys.
            return this.GetParameters("").Find(x => x.VelbeRexProperty.MappingKey == inParameterMappingKey);
        }
        public override BaseRevitParameter FindParameterByBuiltIn(BACObjectCreation.Property inVelbeRexProperty, BuiltInParameter inRvtBuiltinParameter)
        {
            // Compares against the enum name, for example "PHY_MATERIAL_PARAM_YOUNG_MODULUS_X".
            // inVelbeRexProperty is not read.
            return this.GetParameters("").Find(x => x.VelbeRexProperty.MappingKey == inRvtBuiltinParameter.ToString());
        }
        /// <summary>
        /// A material reports no sub-material ids.
        /// </summary>
        public override List<ElementId> GetMaterialsIds()
        {
            return new List<ElementId>();
        }
        public override BaseRevitParameter CreateSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inParamName, string inSharedParametersFilePath, BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance)
        {
            // The caller's flag is overwritten, so shared parameters on a material are always
            // created as instance parameters.
            inIsInstance = true;
            return base.CreateSharedParameter(inRvtApplication, inParamName, inSharedParametersFilePath, inRvtParameterGroup, inIsInstance);
        }
        public override BaseRevitParameter ReplaceSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToReplace, Definition inNewDefinition, BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance, BACObjectCreation oCrea, Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            return base.ReplaceSharedParameter(inRvtApplication, inParameterToReplace, inNewDefinition, inRvtParameterGroup, inIsInstance, oCrea, parameterNamestoReplaceInFormulas);
        }
        public override bool RemoveSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToRemove)
        {
            return base.RemoveSharedParameter(inRvtApplication, inParameterToRemove);
        }
        /// <summary>
        /// Family-parameter creation is not supported for materials, so callers get null.
        /// </summary>
        public override BaseRevitParameter CreateFamilyParameter(Application inRvtApplication, string inParamName,ForgeTypeId inRvtParameterGroup, ForgeTypeId inRvtParameterType, bool inIsInstance)
        {
            return null;
        }
        /// <summary>
        /// Family-parameter replacement is not supported either and likewise returns null.
        /// </summary>
        public override BaseRevitParameter ReplaceFamilyParameter(Application inRvtApplication, BaseRevitParameter inParameterToReplace, string inNewName, bool inIsInstance)
        {
            return null;
        }
        /// <summary>
        /// Family-parameter removal and built-in removal both report failure with false.
        /// </summary>
        public override bool RemoveFamilyParameter(Application inRvtApplication, BACObjectCreation.Property inProperty)
        {
            return false;
        }
        public override bool RemoveBuiltInParameter(BuiltInParameter inRvtBuiltinParameter)
        {
            return false;
        }
        /// <summary>
        /// Copies the material from its source document into the target document, reapplies the
        /// first variant's properties, deletes at most one material with a repeated id, commits,
        /// and then adapts the textures. Any exception is logged and turned into a false return.
        /// </summary>
        public override bool AddToDocument(UIDocument inRvtUIDocument, bool inDisplayRevitUILoadOptions, bool inInstanciateInProject, BACObjectCreation inVelbeRexObjectCreation, BACCallback.DownloadType inDownloadType, Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            try
            {
                var materialIds = new List<ElementId>() { mRvtMaterial.Id };
                // This transaction wraps the copy, the reassignment and the duplicate deletion so
                // that they commit together.
                BACTransaction loadTrans = new BACTransaction(inRvtUIDocument.Document, RennoTor.Resources.TransactionBACLoadSystemFamily);
                loadTrans.Start();
                CopyPasteOptions copyPasteOption = new CopyPasteOptions();
                // The handler decides what happens when the copied material's type name already
                // exists in the target document.
                copyPasteOption.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                // The source is mRvtSystemFamilyElement.Document, so the element set up by the
                // base class decides which document the material is copied from.
                var newMaterialsIds = ElementTransformUtils.CopyElements(mRvtSystemFamilyElement.Document, materialIds, inRvtUIDocument.Document, Transform.Identity, copyPasteOption);
                Material newCreatedMaterial = null; 
                // CopyElements can return several ids. The first one that resolves to a Material
                // is taken as the new material.
                foreach (var newId in newMaterialsIds)
                {
                    var newElement = inRvtUIDocument.Document.GetElement(newId);
                    if (newElement is Material)
                    {
                        newCreatedMaterial = newElement as Material;
                        break;
                    }
                }
                #region ReassignNewValues
                // Only the first variant's properties are reapplied, and only when the copy
                // produced a Material.
                if (inVelbeRexObjectCreation.Variants.Count > 0 && newCreatedMaterial!= null)
                {
                    // A fresh wrapper is built around the copied material so that parameter
                    // lookups run against the target document.
                    MaterialRevitObject newMatRevitObj = new MaterialRevitObject(newCreatedMaterial);
                    string sharedParameterFile = SharedParameterMgr.CreateNewDefaultSharedParameterFile("");
                    // Passing false for inCreateIfNotFound means only an existing variant is used,
                    // and a null result skips the reassignment.
                    BaseRevitVariant newVariant = newMatRevitObj.FindOrCreateVariant(inVelbeRexObjectCreation.Variants[0], inVelbeRexObjectCreation, out var dummyOut, false);
                    if (newVariant != null)
                    {
                        foreach (var propToReassign in inVelbeRexObjectCreation.Variants[0].Properties)
                        {
                            // Each property is tried on its own, and a failure is swallowed so
                            // that the remaining properties are still applied.
                            try
                            {
                                var rvtParam = newVariant.FindOrCreateParameter(inRvtUIDocument.Application.Application, propToReassign, string.Empty, sharedParameterFile, parameterNamestoReplaceInFormulas);
                                if (rvtParam != null)
                                {
                                    rvtParam.SetValue(propToReassign, null);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                #endregion
                //Check VelbeRex ID and delete if already exists
                var allRevitMats = new FilteredElementCollector(inRvtUIDocument.Document).OfCategory(BuiltInCategory.OST_Materials).ToElements();
                // Collects the non-empty ids seen so far. The first material whose id repeats an
                // earlier one is deleted and the loop stops, so one call deletes at most one
                // material. Empty ids are never added, so they never cause a deletion.
                List<string> allIds = new List<string>();
                foreach (var allMaterialFound in allRevitMats)
                {
                    var materialRevitObject = RevitObjectFactory.MakeRevitObject(allMaterialFound);
                    if (allIds.Contains(materialRevitObject.VelbeRexId))
                    {
                        inRvtUIDocument.Document.Delete(allMaterialFound.Id);
                        break;
                    }
                    if (!string.IsNullOrEmpty(materialRevitObject.VelbeRexId))
                        allIds.Add(materialRevitObject.VelbeRexId);
                }
                // Committing here is needed before AdaptDownloadTextures starts its own
                // Transaction on the document, since Revit does not allow a second transaction to
                // start while one is open.
                loadTrans.Commit();
                // The texture copy and path rewrite are skipped for the kObjectUpdate2 download
                // type.
                if (inDownloadType != BACCallback.DownloadType.kObjectUpdate2) 
                {
                    AdaptDownloadTextures(newCreatedMaterial, inVelbeRexObjectCreation);
                }
            }
            catch (Exception ex)
            {
                // The exception message is logged, and false tells the caller the load failed.
                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError,"Error in MaterialRevitObject.AddToDocument : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies every file that sits beside the downloaded model, except .rvt and .json files,
        /// into the Textures folder under roaming application data, overwriting any existing file.
        /// Each unified bitmap path in the material's appearance asset is then repointed to the
        /// copied file with the same name.
        /// </summary>
        void AdaptDownloadTextures(Material material, BACObjectCreation inVelbeRexObjectCreation)
        {
            var dirInfo = System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Velberex\\Textures");
            // The extension check is case-sensitive, so a file ending in ".RVT" is copied as well.
            foreach (var file in System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(inVelbeRexObjectCreation.ModelPath)))
            {
                if (System.IO.Path.GetExtension(file) != ".rvt" && System.IO.Path.GetExtension(file) != ".json")
                {
                    System.IO.File.Copy(file, dirInfo.FullName + "\\" + System.IO.Path.GetFileName(file), true);
                }
            }

            // The edit scope is started and committed only when an appearance asset exists, inside
            // the transaction.
            var appearanceAssetElem = material.Document.GetElement(material.AppearanceAssetId) as AppearanceAssetElement;

            // This transaction is committed even when the material has no appearance asset, in
            // which case nothing is changed.
            using (Transaction t = new Transaction(material.Document, "Change material bitmaps paths"))
            {
                t.Start();
                using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(material.Document))
                {
                    if (appearanceAssetElem != null)
                    {
                        // Start returns an editable asset, and the bitmap paths are changed on
                        // that asset.
                        var asset = editScope.Start(appearanceAssetElem.Id);

                        for (int i = 0; i < asset.Size; ++i)
                        {
                            AssetProperty aProperty = asset[i];
                            int numConnectProperties = aProperty.NumberOfConnectedProperties;
                            for (int n = 0; n < numConnectProperties; ++n)
                            {
                                var tryConnectedProperty = aProperty.GetConnectedProperty(n) as Asset;
                                if (tryConnectedProperty != null)
                                {
                                    if (tryConnectedProperty.Name == "UnifiedBitmapSchema")
                                    {
                                        try
                                        {
                                             var imageFileProperty = tryConnectedProperty.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString;
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "Path retrieved by Revit API");
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, imageFileProperty.Value                                      );
                                            // Only the file name of the cleaned path is kept, so
                                            // "C:\\old\\wood.png|x" becomes the wood.png file in
                                            // the Textures folder.
                                            var cleanedPath = CleanSimplifyPath(imageFileProperty.Value);
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "Clean path");
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, cleanedPath);
                                            var imageName = System.IO.Path.GetFileName(cleanedPath);
                                            var pathToInsert = System.IO.Path.Combine(dirInfo.FullName, imageName);
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "Path to insert");
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, pathToInsert);
                                            // The path is replaced only when Revit accepts the
                                            // value and the copied file exists. Otherwise the old
                                            // path stays and "Path NOT inserted" is logged.
                                            if (imageFileProperty.IsValidValue(pathToInsert) && System.IO.File.Exists(pathToInsert))
                                            {
                                                imageFileProperty.Value = pathToInsert;
                                                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "Path INSERTED");
                                            }
                                            else
                                            {
                                                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "Path NOT inserted");

                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure on one bitmap is logged, and the loop goes
                                            // on to the next connected asset.
                                            GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "Error reassigning texture path values: " + ex.Message);
                                        }
                                    }
                                }
                            }
                        }
                        // Commits the asset edits. This is reached only when an appearance asset
                        // was started above.
                        editScope.Commit(true);
                    }
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Closes the material's document without saving, and swallows any exception the close
        /// throws.
        /// </summary>
        public override void Close()
        {
            try
            {
                mRvtMaterial.Document.Close(false);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removes every double quote and keeps the text before the first '|'. For example,
        /// "\"a\\b.png|1\"" gives "a\\b.png", and a string with no '|' is returned with only its
        /// quotes removed.
        /// </summary>
        string CleanSimplifyPath(string path)
        {
            return path.Replace("\"", "").Split('|')[0];
        }
    }
}
